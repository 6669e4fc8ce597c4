/*
 * Handles message types that are processed elsewhere or deliberately ignored; Handle does nothing.
 */
using DrariBex.Core.GardaVia;
using DrariBex.Core.IM;

namespace DrariBex.GardaVia.MessageHandle
{
    /// <summary>
    /// 不在此处理的消息（好友消息由好友列表处理，班级相册等不处理）
    /// </summary>
    public class NotDealMessageHandle : MessageHandleBase
    {
        public NotDealMessageHandle(RawMessage msg, GardaViaMsgRecord record)
            : base(msg, record)
        {
        }

        public override void Handle()
        {
        }
    }
}
