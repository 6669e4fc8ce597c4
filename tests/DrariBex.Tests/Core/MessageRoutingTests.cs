/*
 * Registers a string and a bool handler on one message manager, then sends through the shared
 * sender, unregisters and sends again; the send after unregistering must not reach the handler.
 */
using DrariBex.Core;
using DrariBex.Core.XMessage;
using Xunit;

namespace DrariBex.Tests.Core
{
    public class MessageRoutingTests
    {
        [Fact]
        public void SentMessageReachesHandlerOfItsTypeUntilUnregistered()
        {
            string login = null;
            bool? orgSync = null;
            XFMessageManager messages = new XFMessageManager();
            // 接收方用 OnLogin / InitOrg 注册，发送方用 SendMsg_XMPPOnLogin / SyncGetOrg 发送
            messages.AddMessage<string>(this, XMessageType.OnLogin, s => login = s);
            messages.AddMessage<bool>(this, XMessageType.InitOrg, b => orgSync = b);

            XMessageManager.MessageMnger.SendMsg_XMPPOnLogin("ok");
            XMessageManager.MessageMnger.SendMsg_SyncGetOrg();
            messages.UnRegisterXMessage();
            XMessageManager.MessageMnger.SendMsg_XMPPOnLogin("again");

            // login still holds "ok" only if the "again" send after UnRegisterXMessage was not
            // delivered.
            Assert.Equal("ok", login);
            // SendMsg_SyncGetOrg takes no argument, yet the bool handler must have been called
            // with true.
            Assert.True(orgSync);
        }
    }
}
