using DrariBex.Core;
using DrariBex.Core.XMessage;

namespace DrariBex.Core
{
    /// <summary>
    /// 消息IXFMessage
    /// </summary>
    public interface IXFMessage
    {
        /// <summary>
        /// 注册消息
        /// </summary>
        void RegisterXMessage();

        /// <summary>
        /// 取消注册消息
        /// </summary>
        void UnRegisterXMessage();

        /// <summary>
        /// This can be set as well as read, so callers may change the kind between the
        /// RegisterXMessage and UnRegisterXMessage calls.
        /// </summary>
        XMessageType MessageType { get; set; }
    }
}
