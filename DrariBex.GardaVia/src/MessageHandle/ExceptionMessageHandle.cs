/*
 * Handles messages that could not be parsed by writing their raw body to the log, with no other
 * effect.
 */
using DrariBex.Core.IM;

namespace DrariBex.GardaVia.MessageHandle
{
    /// <summary>
    /// 无法解析的消息：记入日志
    /// </summary>
    public class ExceptionMessageHandle : MessageHandleBase
    {
        public ExceptionMessageHandle(RawMessage msg)
            : base(msg)
        {
        }

        public override void Handle()
        {
            DrariBex_GardaVia_Log.WriteLog("无法解析的消息：" + Msg.Body);
        }
    }
}
