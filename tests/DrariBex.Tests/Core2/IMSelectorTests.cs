using System;
using System.Text;
using agsXMPP;
using agsXMPP.net;
using agsXMPP.protocol.client;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.GardaVia;
using Xunit;

namespace DrariBex.Tests.Core2
{
    [Collection("Core")]
    public class IMSelectorTests
    {
        [Fact]
        public void SendOnXmppChannelWritesTheStanzaToTheConnection()
        {
            IMSelector.Instance.isIM = IMPassway.Tigase;
            string written = null;
            OnSocketDataHandler onWrite = (s, data, count) => written = Encoding.UTF8.GetString(data, 0, count);
            GardaViaXMPPClient.Client.AgsXmpp.OnWriteSocketData += onWrite;
            Message msg = new Message { To = new Jid("im2@im.test"), Body = "hi", Type = MessageType.chat };

            IMSelector.Instance.SendMessage(msg, "u1");
            GardaViaXMPPClient.Client.AgsXmpp.OnWriteSocketData -= onWrite;

            Assert.Equal("<message xmlns=\"jabber:client\" to=\"im2@im.test\" type=\"chat\"><body>hi</body></message>", written);
        }

        [Fact]
        public void LoginOnTigaseChannelOpensXmppAndReportsTheFailedConnection()
        {
            GardaViaUserManager.GardaViaMnger.gardaviaPassway = "tigase";
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { configs = new ConfigData { fleafXmppServer = "im.test", fleafXmppPort = "5223" } };
            Exception error = null;
            ErrorHandler onError = (s, ex) => error = ex;
            GardaViaXMPPClient.Client.AgsXmpp.OnSocketError += onError;
            bool timLogin = false;

            IMSelector.Instance.Login(() => timLogin = true, () => GardaViaXMPPClient.Client.Login("im1", "pwd"));
            GardaViaXMPPClient.Client.AgsXmpp.OnSocketError -= onError;

            Assert.False(timLogin);
            Assert.Equal(IMPassway.Tigase, IMSelector.Instance.isIM);
            Assert.Equal("im1@im.test", GardaViaXMPPClient.Client.AgsXmpp.MyJID.Bare);
            Assert.Equal(5223, GardaViaXMPPClient.Client.AgsXmpp.Port);
            Assert.NotNull(error);
            Assert.Equal(XmppConnectionState.Disconnected, GardaViaXMPPClient.Client.AgsXmpp.XmppConnectionState);
        }
    }
}
