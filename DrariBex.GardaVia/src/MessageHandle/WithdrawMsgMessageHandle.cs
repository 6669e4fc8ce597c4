/*
 * Handles a recall: marks the recalled message, found by extras.uuid, as withdrawn in the
 * conversation's history, then notifies chat windows with a display text built from the recall
 * record.
 */
using DrariBex.Core;
using DrariBex.Core.GardaVia;
using DrariBex.Core.IM;
using DrariBex.Core.XMessage;

namespace DrariBex.GardaVia.MessageHandle
{
    /// <summary>
    /// 撤回消息：在聊天记录中把被撤回的消息（extras.uuid）标为已撤回，通知聊天窗口
    /// </summary>
    public class WithdrawMsgMessageHandle : MessageHandleBase
    {
        public WithdrawMsgMessageHandle(RawMessage msg, GardaViaMsgRecord record, string msgJson, bool isGroup, string groupId, string groupName)
            : base(msg, record, msgJson, isGroup, groupId, groupName)
        {
        }

        public override void Handle()
        {
            // The recalled message's uuid comes from extras, not from the recall message's own id,
            // and is reused in the notification.
            string uuid = Record.extras.uuid;
            DataBaseManager.MarkMessageWithdrawn(ContactBare, Record.extras);
            // The notice names the peer through ContactId, and its text comes from the system
            // message type and the record's msg, with Record.userName as the actor.
            XMessageManager.MessageMnger.SendMsg_WithDrawState(new SendMsgReturnReceiptState
            {
                uuid = uuid,
                userid = ContactId,
                isgroup = isGroup,
                Msg = HtmlToStringHelper.GetGardaViaStringFromGardaViaMsg(GardaViaMsgTypeHelper.GetSysMsgType(Record), Record.msg, null, null, isGroup, Record.userName, IsSend, "", groupId, Record.userName)
            });
        }
    }
}
