/*
 * Holds the single XMPP connection and fills in its account from a user ID before opening it. The
 * username, server and resource come from the JID built for that ID. The connect host and port are
 * overridden from the login info's config only when those values are present.
 */
using agsXMPP;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;

namespace DrariBex.Core
{
    /// <summary>
    /// XMPP聊天服务器连接
    /// </summary>
    public class GardaViaXMPPClient
    {
        public static readonly GardaViaXMPPClient Client = new GardaViaXMPPClient();

        private GardaViaXMPPClient()
        {
            AgsXmpp = new XmppClientConnection();
        }

        /// <summary>
        /// agsXMPP连接
        /// </summary>
        public XmppClientConnection AgsXmpp { get; private set; }

        /// <summary>
        /// 以用户ID登录聊天服务器（服务器地址、端口取自登录信息）
        /// </summary>
        public void Login(string userId, string password)
        {
            Jid jid = XFMainConfig.GetJid(userId);
            AgsXmpp.Username = jid.User;
            AgsXmpp.Server = jid.Server;
            AgsXmpp.Resource = jid.Resource;
            AgsXmpp.Password = password;
            // The host is replaced only for a non-blank value, and the port only when its text
            // parses as an integer. For example, "abc" leaves the existing Port untouched.
            FensaVio.Data.ConfigData configs = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.configs;
            if (!string.IsNullOrWhiteSpace(configs.fleafXmppIP))
            {
                AgsXmpp.ConnectServer = configs.fleafXmppIP;
            }
            int port;
            if (int.TryParse(configs.fleafXmppPort, out port))
            {
                AgsXmpp.Port = port;
            }
            AgsXmpp.Open();
        }

        /// <summary>
        /// 清除登录信息，断开后不再以原账号重连
        /// </summary>
        public void ClearLoginData()
        {
            // Does not close the connection; it only empties the credentials held on it.
            AgsXmpp.Username = null;
            AgsXmpp.Password = null;
        }
    }
}
