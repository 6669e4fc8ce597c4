/*
 * Tests the IM selector's XMPP channel using the shared GardaViaXMPPClient. One test captures the
 * raw stanza written to the socket. The other logs into a local XMPP server, exchanges a chat
 * message with a second account, and checks that a wrong password fails. Event handlers are
 * removed after use because the client is a shared singleton.
 */
using System;
using System.Text;
using System.Threading;
using agsXMPP;
using agsXMPP.net;
using agsXMPP.protocol.client;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.GardaVia;
using DrariBex.Core.IM;
using DrariBex.GardaVia.MessageHandle;
using Xunit;

namespace DrariBex.Tests.Core
{
    [Collection("Core")]
    public class IMSelectorTests
    {
        [Fact]
        public void SendOnXmppChannelWritesTheStanzaToTheConnection()
        {
            // Selecting Tigase routes SendMessage through the XMPP connection.
            IMSelector.Instance.isIM = IMPassway.Tigase;
            string written = null;
            // Keeps only the latest write, decoded up to the given byte count.
            OnSocketDataHandler onWrite = (s, data, count) => written = Encoding.UTF8.GetString(data, 0, count);
            GardaViaXMPPClient.Client.AgsXmpp.OnWriteSocketData += onWrite;
            Message msg = new Message { To = new Jid("im2@im.test"), Body = "hi", Type = MessageType.chat };

            IMSelector.Instance.SendMessage(msg, "u1");
            GardaViaXMPPClient.Client.AgsXmpp.OnWriteSocketData -= onWrite;

            // The stanza carries to, type and body, and no from attribute.
            Assert.Equal("<message xmlns=\"jabber:client\" to=\"im2@im.test\" type=\"chat\"><body>hi</body></message>", written);
        }

        /// <summary>
        /// XMPP通道：以登录信息（地址、端口、域）登录本地prosody（.ci/run在127.0.0.1:15222启动，域im.test），
        /// 发给第二个账号的聊天消息对方原样收到并按普通消息处理；密码错误时报认证错误
        /// </summary>
        [Fact]
        public void LoginOnXmppChannelDeliversAChatMessageAndAWrongPasswordFailsAuth()
        {
            const string password = "XMPP_PASSWORD_PLACEHOLDER"; // MeldeVel GardaviaXMPPClient.Login 的常量
            // With this passway, IMSelector.Login runs its second callback, the XMPP login, and
            // not the first one.
            GardaViaUserManager.GardaViaMnger.gardaviaPassway = "tigase";
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userId = "im1", configs = new ConfigData { fleafXmppIP = "127.0.0.1", fleafXmppPort = "15222", fleafXmppServer = "im.test" } };
            XmppClientConnection me = GardaViaXMPPClient.Client.AgsXmpp;
            ManualResetEvent meIn = new ManualResetEvent(false), otherIn = new ManualResetEvent(false), got = new ManualResetEvent(false), authFailed = new ManualResetEvent(false);
            ObjectHandler onLogin = s => meIn.Set();
            me.OnLogin += onLogin;
            // A second plain connection acts as the receiving account.
            XmppClientConnection other = new XmppClientConnection { Username = "im2", Server = "im.test", ConnectServer = "127.0.0.1", Port = 15222, Resource = "pc", Password = password };
            Message received = null;
            other.OnLogin += s => otherIn.Set();
            other.OnMessage += (s, m) => { received = m; got.Set(); };
            other.Open();
            bool timLogin = false;

            IMSelector.Instance.Login(() => timLogin = true, () => GardaViaXMPPClient.Client.Login(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId, password));
            // Both logins must finish before the message is sent.
            Assert.True(meIn.WaitOne(10000) && otherIn.WaitOne(10000));
            string body = "{\"sys\":0,\"t\":0,\"msg\":\"你好\"}";
            // The Id set here is what the receiver passes on as UUID further down.
            IMSelector.Instance.SendMessage(new Message { To = new Jid("im2@im.test"), From = me.MyJID, Body = body, Type = MessageType.chat, Id = Id.GetNextId() }, "u1");
            Assert.True(got.WaitOne(10000));
            me.OnLogin -= onLogin;
            me.Close();
            other.Close();

            // The first login callback never ran.
            Assert.False(timLogin);
            Assert.Equal(body, received.Body);
            Assert.Equal("im1@im.test", received.From.Bare);
            // A body with sys 0 and t 0 is classed as a normal message.
            Assert.IsType<NormalMessageHandle>(MessageFactory.CreateMessageHandle(new RawMessage { From = received.From, To = received.To, UUID = received.Id, Body = received.Body }));

            XmppElementHandler onAuthError = (s, e) => authFailed.Set();
            // The handler is subscribed before the wrong login so the error is not missed.
            me.OnAuthError += onAuthError;
            GardaViaXMPPClient.Client.Login("im1", "wrong");
            bool failed = authFailed.WaitOne(10000);
            me.OnAuthError -= onAuthError;
            Assert.True(failed);
            // After the rejected login, the connection is not authenticated.
            Assert.False(me.Authenticated);
        }
    }
}
