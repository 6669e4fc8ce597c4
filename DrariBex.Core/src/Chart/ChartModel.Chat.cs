/*
 * Holds the chat state for one contact or group and feeds its message list. LoadMessage and
 * AddMessage both index messages by UUID in DicAllMessagelist, append them to Messagelist and
 * update CurrentMsg and CurrentMsgTime through SetCurrentMsg, so the recent text reflects the last
 * item appended. SendMessage hands the records to a GardaViaSendQueue that receives this model.
 * SendsReadedMsg sends a read receipt over XMPP for a received message and removes its UUID from
 * UnReadUUID.
 */
using System;
using System.Collections.Generic;
using DrariBex.Common.Helper;
using DrariBex.Core.GardaVia;
using DrariBex.Core.XMessage;

namespace DrariBex.Core.Chart
{
    /// <summary>
    /// 与一个联系人（用户或群）的聊天数据：消息列表、最近消息、发送与已读回执
    /// </summary>
    public partial class ChartModel
    {
        /// <summary>
        /// Runs the bGroup constructor first, then sets Id.
        /// </summary>
        public ChartModel(string id, bool bGroup)
            : this(bGroup)
        {
            Id = id;
        }

        /// <summary>
        /// 已加载的全部消息（按UUID）
        /// </summary>
        public Dictionary<string, GardaViaMessageItemViewModel> DicAllMessagelist { get; } = new Dictionary<string, GardaViaMessageItemViewModel>();

        /// <summary>
        /// 未读消息的UUID
        /// </summary>
        public List<string> UnReadUUID { get; } = new List<string>();

        /// <summary>
        /// 新消息数
        /// </summary>
        public int MsgCount { get; set; }

        /// <summary>
        /// 最近一条消息的文字
        /// </summary>
        public string CurrentMsg { get; set; }

        /// <summary>
        /// 最近一条消息的时间
        /// </summary>
        public DateTime CurrentMsgTime { get; set; }

        /// <summary>
        /// 移除消息列表变化的全部监听
        /// </summary>
        public void ClearHanders()
        {
            // Assigning null drops every subscriber at once, so later list changes notify no one
            // until handlers are attached again.
            MsgCollectionChanged = null;
        }

        /// <summary>
        /// 把消息加入消息列表（界面通过MsgCollectionChanged显示）
        /// </summary>
        /// <param name="list">要加入的消息（时间顺序）</param>
        /// <param name="start">已显示的第一条消息</param>
        /// <param name="userBare">对方地址</param>
        /// <param name="lastUuid">已显示的最后一条消息</param>
        /// <param name="maxCount">最多加入的条数，0为不限；超出时在前面加“更多消息”</param>
        public void LoadMessage(IList<GardaViaMessageItemViewModel> list, GardaViaMessageItemViewModel start, string userBare, string lastUuid = null, int maxCount = 0)
        {
            // A null or empty list returns without touching the list or the recent-message fields.
            if (list == null || list.Count == 0)
            {
                return;
            }
            int first = 0;
            // When a limit is set and exceeded, only the last maxCount items are added and a "more
            // messages" marker goes to the front; for example, 30 items with maxCount 20 give
            // first = 10, so items 10 to 29 are added.
            if (maxCount > 0 && list.Count > maxCount)
            {
                first = list.Count - maxCount;
                AddMoreMessage();
            }
            for (int i = first; i < list.Count; i++)
            {
                GardaViaMessageItemViewModel item = list[i];
                // Skips null items and items whose UUID matches start or lastUuid, so messages
                // already on screen are not added twice; when lastUuid is null, an item with a
                // null UUID also compares equal and is skipped.
                if (item == null || (start != null && item.UUID == start.UUID) || item.UUID == lastUuid)
                {
                    continue;
                }
                // Items without a sender address take the conversation address.
                if (string.IsNullOrWhiteSpace(item.UserBare))
                {
                    item.UserBare = userBare;
                }
                // Only items with a non-empty UUID are indexed, and indexing replaces any earlier
                // entry with the same UUID.
                if (!string.IsNullOrEmpty(item.UUID))
                {
                    DicAllMessagelist[item.UUID] = item;
                }
                Messagelist.Add(item);
                // Each appended item updates the recent text, so after the loop it reflects the
                // last item added.
                SetCurrentMsg(item);
            }
        }

        /// <summary>
        /// 在消息列表最前面加“查看更多消息”
        /// </summary>
        public void AddMoreMessage()
        {
            // Stops a second marker from being added when the first item already is one, so
            // repeated loads keep a single marker.
            if (Messagelist.Count > 0 && Messagelist[0].Type == "moreMessage")
            {
                return;
            }
            // The marker gets a fresh GUID without dashes (32 hex characters), so it has a key
            // like a real message.
            Messagelist.Insert(0, new GardaViaMessageItemViewModel { Type = "moreMessage", UUID = Guid.NewGuid().ToString().Replace("-", "") });
        }

        /// <summary>
        /// 由消息记录生成一条消息加入消息列表
        /// </summary>
        public GardaViaMessageItemViewModel AddMessage(GardaViaMsgRecord record, string dateTime, bool isSend, string userBare, string userName, string uuid, bool isGroupMsg)
        {
            GardaViaMessageItemViewModel item = new GardaViaMessageItemViewModel(record, isSend);
            item.DateTime = dateTime;
            item.UserBare = userBare;
            // Names for your own messages come from the record, and names for received messages
            // come from the caller.
            item.UserName = isSend ? record.userName : userName;
            item.UUID = uuid;
            item.IsGroupMsg = isGroupMsg;
            // The indexer replaces an existing entry with the same uuid, and a null uuid throws
            // ArgumentNullException.
            DicAllMessagelist[uuid] = item;
            Messagelist.Add(item);
            SetCurrentMsg(item);
            return item;
        }

        /// <summary>
        /// 发送消息：逐条加入消息列表并发出
        /// </summary>
        /// <param name="records">消息记录</param>
        /// <param name="toUserBare">对方（或群）地址</param>
        /// <param name="dateTime">发送时间</param>
        /// <param name="groupBody">群标识，非群消息为空</param>
        /// <param name="isOrgMsg">是否是组织架构群发消息</param>
        /// <param name="waitSend">是否等待发送</param>
        public bool SendMessage(List<GardaViaMsgRecord> records, string toUserBare, string dateTime, string groupBody, bool isOrgMsg, bool waitSend)
        {
            // IsOrgMsg and WaitSend are set on the queue before SendListSync runs, so the queue
            // reads them during the send.
            GardaViaSendQueue queue = new GardaViaSendQueue(records, toUserBare, dateTime, groupBody, this);
            queue.IsOrgMsg = isOrgMsg;
            queue.WaitSend = waitSend;
            return queue.SendListSync();
        }

        /// <summary>
        /// 收到需要回执的消息时，告诉发送方已读
        /// </summary>
        public void SendsReadedMsg(GardaViaMessageItemViewModel sycmi, string groupBody)
        {
            // A receipt goes out only for a received message that is still at R == -1, has a UUID,
            // and is not routed through IMPassway.IM; otherwise nothing is sent and no state
            // changes.
            if (sycmi == null || sycmi.IsSend || sycmi.R != -1 || string.IsNullOrWhiteSpace(sycmi.UUID) || IMSelector.Instance.isIM == IMPassway.IM)
            {
                return;
            }
            // The receipt body is the JSON of a record whose msg holds the original message's UUID
            // and whose userName is the logged-in user.
            GardaViaMsgRecord recepit = new GardaViaMsgRecord();
            recepit.sys = 2;
            recepit.msg = sycmi.UUID;
            recepit.userName = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName;
            // Group receipts go to the group address, and single-chat receipts go back to the
            // sender.
            string toBare = IsGroup ? sycmi.GroupBare : sycmi.UserBare;
            agsXMPP.protocol.client.Message msg = new agsXMPP.protocol.client.Message();
            msg.To = new agsXMPP.Jid(toBare);
            msg.From = GardaViaXMPPClient.Client.AgsXmpp.MyJID;
            // For groups, groupBody is appended after the JSON; for single chats the body is the
            // JSON alone.
            msg.Body = JsonHelper.ToJson(recepit) + (IsGroup ? groupBody : "");
            msg.Type = agsXMPP.protocol.client.MessageType.chat;
            msg.Id = agsXMPP.Id.GetNextId();
            // A fresh GUID without dashes is passed as the send id, separate from msg.Id.
            IMSelector.Instance.SendMessage(msg, Guid.NewGuid().ToString().Replace("-", ""), IsGroup, null);
            // Setting R to 0 makes a second call for the same message return early at the R != -1
            // check.
            sycmi.R = 0;
            UnReadUUID.Remove(sycmi.UUID);
        }

        private void SetCurrentMsg(GardaViaMessageItemViewModel item)
        {
            // The marker is not a real message, so it never becomes the recent text.
            if (item.Type == "moreMessage")
            {
                return;
            }
            CurrentMsg = HtmlToStringHelper.GetGardaViaStringFromGardaViaMsg(item.Type, item.Msg, item.extras == null ? null : item.extras.msg, item.Name, IsGroup, item.UserName, item.IsSend, item.WithdrawMsg);
            DateTime time;
            // When DateTime does not parse, CurrentMsgTime keeps its previous value while
            // CurrentMsg still changes.
            if (DateTime.TryParse(item.DateTime, out time))
            {
                CurrentMsgTime = time;
            }
        }
    }
}
