/*
 * Stores and shows an unrecognised message through the inherited NormalMessageHandle path, with no
 * handling of its own.
 */
using DrariBex.Core.GardaVia;
using DrariBex.Core.IM;

namespace DrariBex.GardaVia.MessageHandle
{
    /// <summary>
    /// 不能识别的消息：同聊天消息存入并显示（显示为不能识别的消息）
    /// </summary>
    public class UnrecoMessageHandle : NormalMessageHandle
    {
        public UnrecoMessageHandle(RawMessage msg, GardaViaMsgRecord record, string msgJson, bool isGroup, string groupId, string groupName)
            : base(msg, record, msgJson, isGroup, groupId, groupName)
        {
        }
    }
}
