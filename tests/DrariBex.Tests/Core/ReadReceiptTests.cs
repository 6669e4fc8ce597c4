using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using agsXMPP.net;
using DrariBex.Common.Helper;
using DrariBex.Core;
using DrariBex.Core.Chart;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.GardaVia;
using Xunit;

namespace DrariBex.Tests.Core
{
    // GardaViaReturnReceiptManager 有 DispatcherTimer 字段，单例构造要用 Application.Current，Mono 下不能加载；
    // 这里测接收方的已读回执：它发出的 sys=2 记录正是该管理器按 msg 里的 UUID 标记“已读”的那种；
    // 群回执则测该管理器交给 DataBaseManager 的那条记录
    [Collection("Core")]
    public class ReadReceiptTests
    {
        [Fact]
        public void ReadingAnIncomingMessageSendsOneReceiptToItsSender()
        {
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userName = "张三" };
            IMSelector.Instance.isIM = IMPassway.Tigase;
            List<string> written = new List<string>();
            OnSocketDataHandler onWrite = (s, data, count) => written.Add(Encoding.UTF8.GetString(data, 0, count));
            // Every stanza written to the socket is captured. The handler is removed right after,
            // so later tests do not feed this list.
            GardaViaXMPPClient.Client.AgsXmpp.OnWriteSocketData += onWrite;
            ChartModel chart = new ChartModel("im2", false);
            GardaViaMessageItemViewModel incoming = new GardaViaMessageItemViewModel { UUID = "u1", UserBare = "im2@im.test" };

            // Reading the same message twice must send only one receipt.
            chart.SendsReadedMsg(incoming, "");
            chart.SendsReadedMsg(incoming, "");
            GardaViaXMPPClient.Client.AgsXmpp.OnWriteSocketData -= onWrite;

            // Assert.Single fails if the second call wrote another stanza.
            XElement stanza = XElement.Parse(Assert.Single(written));
            Assert.Equal("im2@im.test", (string)stanza.Attribute("to"));
            // The receipt is JSON inside the body element of the jabber:client namespace.
            GardaViaMsgRecord receipt = JsonHelper.FromJson<GardaViaMsgRecord>(stanza.Element(XName.Get("body", "jabber:client")).Value);
            // sys = 2 marks a read receipt. msg carries the UUID of the message that was read, and
            // userName comes from the login info.
            Assert.Equal(2, receipt.sys);
            Assert.Equal("u1", receipt.msg);
            Assert.Equal("张三", receipt.userName);
            // After reading, R on the incoming item is 0.
            Assert.Equal(0, incoming.R);
        }

        [Fact]
        public void GroupReadReceipts_AddEachReaderOnceAndLowerTheUnreadCount()
        {
            CoreDatabase.Open();
            // The group has three members, and the unread counts below follow from this list.
            DataBaseManager.SetGroupMemberByGroupId("g5", "[{\"imUserId\":\"im1\"},{\"imUserId\":\"im2\"},{\"imUserId\":\"im3\"}]");
            // 管理器收到群回执时写入的记录：已读的人、群、回执中的消息id
            foreach (string[] receipt in new[] { new[] { "im2", "gm1,gm2" }, new[] { "im2", "gm1" }, new[] { "im3", "gm1" } })
            {
                ManualResetEvent done = new ManualResetEvent(false);
                // The queue writes on another thread. Waiting for each callback keeps the three
                // writes in order.
                DataBaseManager.AddHistoryRecordToQueue(DataType.AddToGroupReceipt, new DT_MessageHistoryRecord { GroupId = "g5", UserBare = receipt[0], Extral = receipt[1] }, e => done.Set());
                Assert.True(done.WaitOne(5000));
            }

            GardaViaGroupReceiptRecord gm1 = DataBaseManager.GetGroupReceiptInfo("gm1");
            GardaViaGroupReceiptRecord gm2 = DataBaseManager.GetGroupReceiptInfo("gm2");
            // Worked example: im2 reads gm1 twice but is stored once, so gm1 has "im2,im3," with a
            // trailing comma and 0 unread. gm2, read only by im2, keeps 1 unread.
            Assert.Equal(new object[] { "im2,im3,", 0, "im2,", 1 }, new object[] { gm1.ReadedList, gm1.UnreadCount, gm2.ReadedList, gm2.UnreadCount });
            // 聊天窗口按这些刷新未读人数
            Assert.Equal(2, DataBaseManager.GetReceiptInfoByGroupID("g5").Count);
        }
    }
}
