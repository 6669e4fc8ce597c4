/*
 * Handles a group-wide mute or unmute: saves the new state, stores and shows the notice as a
 * normal message, then notifies the group chat window.
 */
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using DrariBex.Core.IM;
using DrariBex.Core.XMessage;

namespace DrariBex.GardaVia.MessageHandle
{
    /// <summary>
    /// 群全员禁言 / 取消禁言：记下群的禁言状态，通知存入群聊天记录，通知群聊天窗口
    /// </summary>
    public class GroupForbiddenHandle : NormalMessageHandle
    {
        private readonly bool forbidden;

        public GroupForbiddenHandle(RawMessage msg, GardaViaMsgRecord record, string msgJson, bool isGroup, string groupId, string groupName, bool forbidden)
            : base(msg, record, msgJson, isGroup, groupId, groupName)
        {
            this.forbidden = forbidden;
        }

        public override void Handle()
        {
            // The mute state is saved first, so it is already recorded when the notice is stored
            // and the window is notified.
            new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).AddOrUpdateAllForbiddenSet(groupId, forbidden);
            base.Handle();
            // The notification goes out last, after base.Handle has stored the notice and
            // refreshed the contact.
            XMessageManager.MessageMnger.SendMsg_ForbiddenMsg(groupId);
        }
    }
}
