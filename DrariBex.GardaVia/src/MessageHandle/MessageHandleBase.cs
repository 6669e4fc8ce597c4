/*
 * Base class for every per-message handler. It holds the raw message, its parsed record and, for
 * chat-style handlers, the message json and group details, and from these it works out who the
 * conversation is with. MessageFactory creates one subclass per message type, and IM_OnMessage
 * calls Handle on the UI thread.
 */
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;
using DrariBex.Core.IM;

namespace DrariBex.GardaVia.MessageHandle
{
    /// <summary>
    /// 收到的一条消息的处理：MessageFactory 按消息类型创建，Handle 施行其效果
    /// </summary>
    public abstract class MessageHandleBase
    {
        /// <summary>
        /// 收到的原始消息
        /// </summary>
        public RawMessage Msg { get; private set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public GardaViaMsgRecord Record { get; private set; }

        /// <summary>
        /// 消息json（群消息已去掉群标识）
        /// </summary>
        protected string msgJson;

        protected bool isGroup;

        protected string groupId;

        protected string groupName;

        /// <summary>
        /// The short constructor leaves isGroup false and groupId and groupName null, and uses the
        /// raw body as msgJson.
        /// </summary>
        protected MessageHandleBase(RawMessage msg, GardaViaMsgRecord record = null)
        {
            Msg = msg;
            Record = record;
            msgJson = msg.Body;
        }

        protected MessageHandleBase(RawMessage msg, GardaViaMsgRecord record, string msgJson, bool isGroup, string groupId, string groupName)
            : this(msg, record)
        {
            // The long constructor first runs the short one and then overwrites msgJson with the
            // given json.
            this.msgJson = msgJson;
            this.isGroup = isGroup;
            this.groupId = groupId;
            this.groupName = groupName;
        }

        /// <summary>
        /// 是否是自己（在其他端）发出的消息
        /// </summary>
        protected bool IsSend
        {
            // True when the sender's user part equals the logged-in IM user id, that is, when
            // another client of this account sent the message.
            get { return Msg.From != null && Msg.From.User == GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId; }
        }

        /// <summary>
        /// 会话对方的IM用户ID（群消息为群ID）
        /// </summary>
        protected string ContactId
        {
            // Returns the group id for group messages. For direct messages it returns the
            // recipient when we sent the message and the sender otherwise; for example, IsSend
            // true with To user B gives B.
            get { return isGroup ? groupId : (IsSend ? Msg.To.User : Msg.From.User); }
        }

        /// <summary>
        /// 会话的地址，聊天记录按它保存
        /// </summary>
        protected string ContactBare
        {
            // Turns the id into a JID through XFMainConfig.GetJid and keeps its bare form, which
            // is the key for chat history.
            get { return XFMainConfig.GetJid(ContactId).Bare; }
        }

        /// <summary>
        /// 处理消息
        /// </summary>
        public abstract void Handle();
    }
}
