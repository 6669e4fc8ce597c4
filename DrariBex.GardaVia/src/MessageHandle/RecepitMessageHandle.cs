/*
 * Passes a read receipt to GardaViaReturnReceiptManager together with the conversation and message
 * details.
 */
using DrariBex.Core.GardaVia;
using DrariBex.Core.IM;

namespace DrariBex.GardaVia.MessageHandle
{
    /// <summary>
    /// 已读回执：标记自己发出的消息已读
    /// </summary>
    public class RecepitMessageHandle : MessageHandleBase
    {
        public RecepitMessageHandle(RawMessage msg, GardaViaMsgRecord record, string msgJson, bool isGroup, string groupId, string groupName)
            : base(msg, record, msgJson, isGroup, groupId, groupName)
        {
        }

        public override void Handle()
        {
            // ContactId supplies the group id or peer id the receipt belongs to, and the receipt
            // sender's user id is passed separately.
            GardaViaReturnReceiptManager.Mnger.DealWithSendReturnReceipt(ContactId, isGroup, Record, Msg.UUID, false, Msg.GetTime, IsSend, msgJson, Msg.From.User);
        }
    }
}
