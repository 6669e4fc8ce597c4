/*
 * Stores and shows a group notice through the normal-message path. When the record's sysType is
 * groupRemove, it also asks for the group to be removed.
 */
using DrariBex.Core.GardaVia;
using DrariBex.Core.IM;
using DrariBex.Core.XMessage;

namespace DrariBex.GardaVia.MessageHandle
{
    /// <summary>
    /// 群通知（新公告、成员变动、群解散等）：作为通知存入群的聊天记录并显示；群解散时移除该群
    /// </summary>
    public class GroupNoticeMsgMessageHandle : NormalMessageHandle
    {
        public GroupNoticeMsgMessageHandle(RawMessage msg, GardaViaMsgRecord record, string msgJson, bool isGroup, string groupId, string groupName)
            : base(msg, record, msgJson, isGroup, groupId, groupName)
        {
        }

        public override void Handle()
        {
            // The notice's history row is queued before the removal is requested.
            base.Handle();
            if (Record.sysType == GardaViaSysType.groupRemove)
            {
                XMessageManager.MessageMnger.SendMsg_RemoveGroup(groupId);
            }
        }
    }
}
