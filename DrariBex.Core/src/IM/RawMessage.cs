using System;
using agsXMPP;

namespace DrariBex.Core.IM
{
    /// <summary>
    /// 收到的原始消息（XMPP或腾讯IM）
    /// </summary>
    public class RawMessage
    {
        /// <summary>
        /// From and To are agsXMPP Jids even for messages that arrive over Tencent IM.
        /// </summary>
        public Jid From { get; set; }

        public Jid To { get; set; }

        /// <summary>
        /// 消息唯一ID
        /// </summary>
        public string UUID { get; set; }

        /// <summary>
        /// 消息体（json，群消息后附群标识）
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// 服务器时间
        /// </summary>
        public DateTime GetTime { get; set; }

        /// <summary>
        /// 是否是离线（延迟送达）消息
        /// </summary>
        public bool HasDelay { get; set; }
    }
}
