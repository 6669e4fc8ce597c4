/*
 * Sends each record of a list, one after another on the calling thread, to one contact or group.
 * For each record it builds a display item, through the chart when one is given and standalone
 * otherwise. It wraps the item's JSON in an XMPP chat message carrying a receipt child keyed by a
 * fresh id, and registers a receipt view model under that id. It then hands the message to
 * IMSelector and saves the item to history. IsOrgMsg and WaitSend are copied into every receipt,
 * so they must be set before SendListSync runs.
 */
using System;
using System.Collections.Generic;
using agsXMPP.protocol.client;
using agsXMPP.protocol.extensions.html;
using DrariBex.Common.Helper;
using DrariBex.Core.Chart;
using DrariBex.Core.XMessage;

namespace DrariBex.Core.GardaVia
{
    /// <summary>
    /// 依次发送一组消息给同一个人（或群）：加入聊天消息列表、登记回执、发出并保存历史
    /// </summary>
    public class GardaViaSendQueue
    {
        private readonly List<GardaViaMsgRecord> recordList;
        private readonly string toUserBare;
        private readonly string dateTime;
        private readonly string groupBody;
        private readonly ChartModel chart;

        /// <param name="recordList">消息记录</param>
        /// <param name="toUserBare">对方（或群）地址</param>
        /// <param name="dateTime">发送时间</param>
        /// <param name="groupBody">群标识，非群消息为空</param>
        /// <param name="chart">对方的聊天数据</param>
        public GardaViaSendQueue(List<GardaViaMsgRecord> recordList, string toUserBare, string dateTime, string groupBody, ChartModel chart)
        {
            this.recordList = recordList;
            this.toUserBare = toUserBare;
            this.dateTime = dateTime;
            // A null group identifier becomes empty, so a group send is told apart from a
            // one-to-one send just by whether this string is empty, and the body concatenation
            // below never appends null.
            this.groupBody = groupBody ?? "";
            this.chart = chart;
        }

        /// <summary>
        /// 是否是组织架构群发消息（不通知回执界面）
        /// </summary>
        public bool IsOrgMsg { get; set; }

        /// <summary>
        /// 是否等待发送
        /// </summary>
        public bool WaitSend { get; set; }

        /// <summary>
        /// 在当前线程依次发送，全部发出返回true
        /// </summary>
        public bool SendListSync()
        {
            // A null list or a blank address sends nothing and returns false. An empty list skips
            // the loop and returns true.
            if (recordList == null || string.IsNullOrWhiteSpace(toUserBare))
            {
                return false;
            }
            try
            {
                bool isGroup = !string.IsNullOrEmpty(groupBody);
                foreach (GardaViaMsgRecord record in recordList)
                {
                    // The id is 32 lowercase hex characters with the dashes removed. The same
                    // value links the display item, the receipt child, the receipt-list entry and
                    // the send call.
                    string uuid = Guid.NewGuid().ToString().ToLower().Replace("-", "");
                    GardaViaMessageItemViewModel item;
                    // With a chart, the item is created and added to that chat's message list.
                    // Without one, it is only built, so nothing is shown but history and receipts
                    // still work.
                    if (chart != null)
                    {
                        item = chart.AddMessage(record, dateTime, true, toUserBare, record.userName, uuid, isGroup);
                    }
                    else
                    {
                        item = new GardaViaMessageItemViewModel(record, true) { DateTime = dateTime, UserBare = toUserBare, UserName = record.userName, UUID = uuid, IsGroupMsg = isGroup };
                    }
                    if (isGroup)
                    {
                        item.GroupBare = toUserBare;
                    }

                    Message msg = new Message();
                    msg.To = new agsXMPP.Jid(toUserBare);
                    msg.From = GardaViaXMPPClient.Client.AgsXmpp.MyJID;
                    // For group sends the group identifier is appended after the message JSON. For
                    // one-to-one sends groupBody is empty and the body is the JSON alone.
                    msg.Body = item.MessageJson + groupBody;
                    // The type stays chat even for groups. Group sends differ only by the appended
                    // identifier and the isGroup argument passed to SendMessage.
                    msg.Type = MessageType.chat;
                    msg.Html = new Html();
                    msg.Id = agsXMPP.Id.GetNextId();
                    msg.AddChild(GardaViaReturnReceiptManager.Mnger.AddReturnReceiptWithId(uuid));

                    GardaViaReturnReceiptViewModel receipt = new GardaViaReturnReceiptViewModel();
                    DateTime sendTime;
                    // If the given time string does not parse, the receipt falls back to the
                    // current server time.
                    receipt.SendTime = DateTime.TryParse(dateTime, out sendTime) ? sendTime : ServerTimer.Timer.CurrentTime;
                    receipt.SendMessage = msg;
                    receipt.ShowMessage = item;
                    receipt.ID = uuid;
                    receipt.IsOrgMsg = IsOrgMsg;
                    receipt.WaitSend = WaitSend;
                    // The indexer overwrites any entry with the same id. The entry is in place
                    // before the message is handed over for sending.
                    GardaViaReturnReceiptManager.Mnger.ReceiptList[uuid] = receipt;

                    IMSelector.Instance.SendMessage(msg, uuid, isGroup, GardaViaMsgTypeHelper.GetPushDesc(item));
                    XMessageManager.MessageMnger.SendMsg_SaveGardaViaHistory(item);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Records sent earlier in the loop stay sent, and their receipts stay registered.
                // The remaining records are not sent.
                DrariBex_Core_Log.WriteLog(ex, "发送消息失败：", toUserBare, true);
                return false;
            }
        }
    }
}
