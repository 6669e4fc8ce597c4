/*
 * Treats a shake message exactly like a chat message: it inherits NormalMessageHandle.Handle
 * unchanged, so it is stored and shown the same way.
 */
using DrariBex.Core.GardaVia;
using DrariBex.Core.IM;

namespace DrariBex.GardaVia.MessageHandle
{
    /// <summary>
    /// 抖动消息：同聊天消息存入并显示
    /// </summary>
    public class ShakeMsgMessageHandle : NormalMessageHandle
    {
        public ShakeMsgMessageHandle(RawMessage msg, GardaViaMsgRecord record, string msgJson, bool isGroup, string groupId, string groupName)
            : base(msg, record, msgJson, isGroup, groupId, groupName)
        {
        }
    }
}
