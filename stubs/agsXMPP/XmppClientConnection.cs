// Stands in for the agsXMPP library (ag-software), which no registry serves.
// Plain stand-in for the connection: no XMPP server runs here, so Open() reports a failed
// connection through OnSocketError and the state stays Disconnected. Send() hands the stanza's
// XML to OnWriteSocketData, as the real connection does with the data it writes.
using System;
using System.Net.Sockets;
using System.Text;
using agsXMPP.net;
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace agsXMPP
{
    public enum XmppConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Authenticating,
        Authenticated,
        Binding,
        Binded,
        StartSession,
        StartCompression,
        Compressed,
        SessionStarted,
        Securing,
        Registering,
        Registered
    }

    public delegate void ObjectHandler(object sender);

    public delegate void ErrorHandler(object sender, Exception ex);

    public delegate void XmppElementHandler(object sender, Element e);

    /// <summary>
    /// XMPP客户端连接（替身）
    /// </summary>
    public class XmppClientConnection
    {
        public event MessageHandler OnMessage;

        public event ObjectHandler OnLogin;

        public event ObjectHandler OnClose;

        public event ErrorHandler OnError;

        public event ErrorHandler OnSocketError;

        public event XmppElementHandler OnAuthError;

        public event XmppElementHandler OnStreamError;

        public event OnSocketDataHandler OnReadSocketData;

        public event OnSocketDataHandler OnWriteSocketData;

        public XmppClientConnection()
        {
            Port = 5222;
            XmppConnectionState = XmppConnectionState.Disconnected;
        }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Server { get; set; }

        public string ConnectServer { get; set; }

        public int Port { get; set; }

        public string Resource { get; set; }

        public XmppConnectionState XmppConnectionState { get; private set; }

        public bool Authenticated { get; private set; }

        /// <summary>
        /// 登录后自己的Jid
        /// </summary>
        public Jid MyJID
        {
            get { return new Jid(Username, Server, Resource); }
        }

        /// <summary>
        /// 打开连接：没有服务器，报告连接失败
        /// </summary>
        public void Open()
        {
            XmppConnectionState = XmppConnectionState.Connecting;
            XmppConnectionState = XmppConnectionState.Disconnected;
            Authenticated = false;
            ErrorHandler handler = OnSocketError;
            if (handler != null)
            {
                handler(this, new SocketException((int)SocketError.ConnectionRefused));
            }
        }

        /// <summary>
        /// 发送报文：交给写出数据的事件
        /// </summary>
        public void Send(Element e)
        {
            byte[] data = Encoding.UTF8.GetBytes(e.ToString());
            OnSocketDataHandler handler = OnWriteSocketData;
            if (handler != null)
            {
                handler(this, data, data.Length);
            }
        }

        public void Close()
        {
            SocketDisconnect();
        }

        public void SocketDisconnect()
        {
            bool wasOpen = XmppConnectionState != XmppConnectionState.Disconnected;
            XmppConnectionState = XmppConnectionState.Disconnected;
            Authenticated = false;
            ObjectHandler handler = OnClose;
            if (wasOpen && handler != null)
            {
                handler(this);
            }
        }
    }
}
