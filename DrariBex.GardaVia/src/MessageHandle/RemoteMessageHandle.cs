/*
 * Reacts to a remote-assistance request by sending a message that carries the requesting user, who
 * is looked up by the sender's bare address and name.
 */
using DrariBex.Core.GardaVia;
using DrariBex.Core.IM;
using DrariBex.Core.XMessage;

namespace DrariBex.GardaVia.MessageHandle
{
    /// <summary>
    /// 远程协助请求：发出收到远程请求的消息
    /// </summary>
    public class RemoteMessageHandle : MessageHandleBase
    {
        public RemoteMessageHandle(RawMessage msg, GardaViaMsgRecord record)
            : base(msg, record)
        {
        }

        public override void Handle()
        {
            XMessageManager.MessageMnger.SendMsg_SendGetRemoteRequestMessage(GardaViaUserManager.GardaViaMnger.GetImUser(Msg.From.Bare, Record.userName));
        }
    }
}
