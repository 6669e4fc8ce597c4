/*
 * Checks that MessageFactory chooses the handler class from a raw IM message body, and that the
 * withdraw handler marks a stored history record as withdrawn. Raw builds the RawMessage that each
 * case uses.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using agsXMPP;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.GardaVia;
using DrariBex.Core.IM;
using DrariBex.GardaVia.MessageHandle;
using DrariBex.Tests.Core;
using Xunit;

namespace DrariBex.Tests.SysMenu
{
    [Collection("Core")]
    public class MessageFactoryTests
    {
        /// <summary>
        /// Sender, recipient and time are fixed; only the body and the uuid vary between cases.
        /// </summary>
        static RawMessage Raw(string body, string uuid = "x1")
        {
            return new RawMessage { From = new Jid("im2@im.test/pc"), To = new Jid("me@im.test/pc"), UUID = uuid, Body = body, GetTime = new DateTime(2024, 5, 2, 9, 0, 0) };
        }

        [Fact]
        public void EachServerMessageTypeGetsItsHandler()
        {
            // Maps each body to its expected handler. sys 0 is a chat message, with or without a
            // trailing group tag, and sys 2 is a receipt. sys 1 is chosen by a sysType at top
            // level or inside extras, or is a pop-up when it has only extras.url. sys 7 is
            // unrecognized, and text that is not JSON goes to the exception handler.
            Dictionary<string, Type> cases = new Dictionary<string, Type>
            {
                { "{\"sys\":0,\"t\":0,\"msg\":\"你好\"}", typeof(NormalMessageHandle) },
                { "{\"sys\":0,\"t\":0,\"msg\":\"你好\"}[$#g1[#$#]一班#$]", typeof(NormalMessageHandle) },
                { "{\"sys\":2,\"msg\":\"m1\"}", typeof(RecepitMessageHandle) },
                { "{\"sys\":1,\"sysType\":\"forbidLogin\",\"msg\":\"禁止登录\"}", typeof(ForbidLoginMessageHandle) },
                { "{\"sys\":1,\"sysType\":\"newGroupNotice\",\"groupId\":\"g1\",\"groupName\":\"一班\"}", typeof(GroupNoticeMsgMessageHandle) },
                { "{\"sys\":1,\"sysType\":\"shake\"}", typeof(ShakeMsgMessageHandle) },
                { "{\"sys\":1,\"extras\":{\"sysType\":\"withdraw\",\"uuid\":\"m1\"}}", typeof(WithdrawMsgMessageHandle) },
                { "{\"sys\":1,\"extras\":{\"sysType\":\"managerwithdraw\",\"uuid\":\"m1\"}}", typeof(WithdrawMsgMessageHandle) },
                { "{\"sys\":1,\"msg\":\"新通知\",\"extras\":{\"url\":\"http://127.0.0.1/n\"}}", typeof(PopMessageHandle) },
                { "{\"sys\":1,\"sysType\":\"syncMsgSet\"}", typeof(SyncMsgSetHandle) },
                { "{\"sys\":1,\"sysType\":\"groupForbidden\"}", typeof(GroupForbiddenHandle) },
                { "{\"sys\":1,\"sysType\":\"remote\"}", typeof(RemoteMessageHandle) },
                { "{\"sys\":1,\"sysType\":\"newApply\"}", typeof(NotDealMessageHandle) },
                { "{\"sys\":7}", typeof(UnrecoMessageHandle) },
                { "不是json", typeof(ExceptionMessageHandle) },
            };
            foreach (KeyValuePair<string, Type> c in cases)
            {
                // IsType requires the exact type, not a subclass.
                Assert.IsType(c.Value, MessageFactory.CreateMessageHandle(Raw(c.Key)));
            }
        }

        [Fact]
        public void WithdrawMarksTheMessageWithdrawnInHistory()
        {
            CoreDatabase.Open();
            ManualResetEvent stored = new ManualResetEvent(false);
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { imUserId = "me", configs = new ConfigData { fleafXmppServer = "im.test" } };
            // Records go through a queue; the callback sets stored once the insert finishes, and
            // the wait allows 5 s.
            DataBaseManager.AddHistoryRecordToQueue(DataType.AddToNormalMessage, new DT_MessageHistoryRecord
            {
                UUID = "w1", UserBare = "im2@im.test", ToUserBare = "im2@im.test", Message = "说错了", MessageType = "0", ReceivedTimestamp = "2024-05-02 08:59:00.000"
            }, e => stored.Set());
            Assert.True(stored.WaitOne(5000));

            // The withdraw message targets uuid w1 and carries its own uuid, x2, so it is not
            // confused with the stored record.
            MessageFactory.CreateMessageHandle(Raw("{\"sys\":1,\"userName\":\"李四\",\"extras\":{\"sysType\":\"withdraw\",\"uuid\":\"w1\"}}", "x2")).Handle();

            // After Handle, the stored record's WithdrawMsg equals WithdrawInfo.withdrawInfo.
            Assert.Equal(WithdrawInfo.withdrawInfo, DataBaseManager.GetHistoryMessageByID("w1").WithdrawMsg);
        }
    }
}
