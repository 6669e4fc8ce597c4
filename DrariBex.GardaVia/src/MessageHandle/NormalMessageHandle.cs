/*
 * Processes a chat message. It always queues the message for the history database. If the contact
 * or group is known locally, it also adds the message to the chat view model, counts it as unread,
 * plays a sound and refreshes the recent-contacts list.
 */
using DrariBex.Contacts.ViewModel;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.GardaVia;
using DrariBex.Core.Helpers;
using DrariBex.Core.IM;
using DrariBex.Core.Node;
using DrariBex.Core.SystemSetting;

namespace DrariBex.GardaVia.MessageHandle
{
    /// <summary>
    /// 聊天消息：存入聊天记录，加入与对方的会话，刷新最近联系人
    /// </summary>
    public class NormalMessageHandle : MessageHandleBase
    {
        public NormalMessageHandle(RawMessage msg, GardaViaMsgRecord record, string msgJson, bool isGroup, string groupId, string groupName)
            : base(msg, record, msgJson, isGroup, groupId, groupName)
        {
        }

        public override void Handle()
        {
            string time = DateTimeConverterHelper.DataBaseTimeFormate(Msg.GetTime);
            string senderBare = Msg.From.Bare;
            // A group is looked up by its bare address; a direct contact lookup also passes the
            // sender's user name.
            ContactNodeBase contact = isGroup ? (ContactNodeBase)GardaViaUserManager.GardaViaMnger.GetGroup(ContactBare)
                : GardaViaUserManager.GardaViaMnger.GetImUser(ContactBare, Record.userName);
            // When no local contact exists, the name falls back to the group name or the sender
            // name from the message.
            string contactName = contact == null ? (isGroup ? groupName : Record.userName) : contact.Name;
            DT_MessageHistoryRecord dt = RecordConvertHelper.SycmrToDTRecord(Record, time, IsSend, senderBare, Record.userName, Msg.UUID, isGroup, ContactBare, msgJson, contactName);
            // The row is queued before the null check, so messages from unknown contacts are still
            // stored.
            DataBaseManager.AddHistoryRecordToQueue(DataType.AddToNormalMessage, dt);
            if (contact == null)
            {
                return;
            }
            contact.ChartVM.AddMessage(Record, time, IsSend, senderBare, Record.userName, Msg.UUID, isGroup);
            // Only messages from others raise the unread count, and only while that chat window is
            // not open.
            if (!IsSend && !contact.ChartVM.IsViewOpen)
            {
                contact.UnreadNewMessage++;
            }
            // The sound plays for incoming messages whenever it is enabled, even if the chat
            // window is open.
            if (!IsSend && XntSystemSetting.SysSetting.Useful.OpenSound)
            {
                XntSystemSetting.SysSetting.SoundCfg.ChartMsgSound.PlaySound();
            }
            // Passes the updated unread count and the latest message so the recent list shows
            // both.
            CurrentContactViewModel.CurrentContactVM.FreshCurrentContacts(contactName, ContactBare, isGroup, Msg.GetTime, contact.ChartVM.CurrentMsg, contact.UnreadNewMessage);
        }
    }
}
