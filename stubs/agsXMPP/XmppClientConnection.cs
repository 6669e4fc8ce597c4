// Stands in for the agsXMPP library (ag-software), which no registry serves.
// Does the real work for the members the program calls: a client connection over plain TCP (no TLS):
// stream, SASL PLAIN, resource binding, session, presence; a reader thread raises the events for what
// the server sends (messages, stream errors, auth failure, socket faults, end of stream).
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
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
    /// XMPP客户端连接（明文TCP，不加密）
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

        private readonly object writeLock = new object();
        private TcpClient client;
        private NetworkStream stream;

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
            // The JID is built from the settings on each call, not from the server's reply to the
            // bind request. With an empty Resource, or a resource the server assigns itself, it
            // differs from the bound JID, whereas agsXMPP sets MyJID from the JID in that reply.
            get { return new Jid(Username, Server, Resource); }
        }

        /// <summary>
        /// 打开连接：在读线程里连接服务器、认证、绑定资源、开始会话，成功后触发OnLogin
        /// </summary>
        public void Open()
        {
            XmppConnectionState = XmppConnectionState.Connecting;
            Authenticated = false;
            TcpClient c = new TcpClient();
            client = c;
            Thread reader = new Thread(() => Run(c));
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>
        /// 发送报文：写到服务器并交给写出数据的事件
        /// </summary>
        public void Send(Element e)
        {
            Write(e.ToString());
        }

        /// <summary>
        /// 结束流并关闭连接
        /// </summary>
        public void Close()
        {
            if (stream != null)
            {
                Write("</stream:stream>");
            }
            SocketDisconnect();
        }

        /// <summary>
        /// 关闭套接字：读线程随之结束并触发OnClose
        /// </summary>
        public void SocketDisconnect()
        {
            TcpClient c = client;
            client = null;
            stream = null;
            XmppConnectionState = XmppConnectionState.Disconnected;
            Authenticated = false;
            if (c != null)
            {
                c.Close();
            }
        }

        private void Run(TcpClient c)
        {
            bool connected = false;
            try
            {
                c.Connect(string.IsNullOrEmpty(ConnectServer) ? Server : ConnectServer, Port);
                connected = true;
                stream = c.GetStream();
                XmppConnectionState = XmppConnectionState.Connected;
                XmlReader reader = OpenStream();
                Element e;
                while ((e = ReadStanza(reader)) != null)
                {
                    // OnReadSocketData gets the stanza serialised again, not the bytes read from
                    // the socket. Stream headers, whitespace and the server's own formatting are
                    // not passed on, while agsXMPP hands over the raw data it received.
                    byte[] data = Encoding.UTF8.GetBytes(e.ToString());
                    OnSocketDataHandler onRead = OnReadSocketData;
                    if (onRead != null)
                    {
                        onRead(this, data, data.Length);
                    }
                    if (Handle(e))
                    {
                        reader = OpenStream();
                    }
                }
            }
            catch (Exception ex)
            {
                if (client == c)
                {
                    ErrorHandler handler = ex is XmlException ? OnError : OnSocketError;
                    if (handler != null)
                    {
                        handler(this, ex);
                    }
                }
            }
            if (client == c)
            {
                SocketDisconnect();
            }
            c.Close();
            ObjectHandler onClose = OnClose;
            if (connected && onClose != null)
            {
                onClose(this);
            }
        }

        /// <summary>
        /// 处理收到的报文；返回true时需重新开始流（认证成功后）
        /// </summary>
        private bool Handle(Element e)
        {
            switch (e.TagName)
            {
                case "stream:features":
                    if (!Authenticated)
                    {
                        XmppConnectionState = XmppConnectionState.Authenticating;
                        // PLAIN is sent whatever mechanisms the server's features list. agsXMPP
                        // chooses among the offered mechanisms, such as DIGEST-MD5.
                        string plain = Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + Username + "\0" + Password));
                        Write("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"PLAIN\">" + plain + "</auth>");
                    }
                    else
                    {
                        XmppConnectionState = XmppConnectionState.Binding;
                        Element bind = new Element("bind");
                        bind.Namespace = "urn:ietf:params:xml:ns:xmpp-bind";
                        if (!string.IsNullOrEmpty(Resource))
                        {
                            bind.AddChild(new Element("resource", Resource));
                        }
                        Send(Iq("bind", bind));
                    }
                    break;
                case "success":
                    Authenticated = true;
                    XmppConnectionState = XmppConnectionState.Authenticated;
                    return true;
                case "failure":
                    Close();
                    XmppElementHandler onAuthError = OnAuthError;
                    if (onAuthError != null)
                    {
                        onAuthError(this, e);
                    }
                    break;
                case "stream:error":
                    XmppElementHandler onStreamError = OnStreamError;
                    if (onStreamError != null)
                    {
                        onStreamError(this, e);
                    }
                    break;
                case "message":
                    MessageHandler onMessage = OnMessage;
                    if (onMessage != null)
                    {
                        onMessage(this, (Message)e);
                    }
                    break;
                case "iq":
                    if (e.GetAttribute("id") == "bind" && e.GetAttribute("type") == "result")
                    {
                        XmppConnectionState = XmppConnectionState.StartSession;
                        Element session = new Element("session");
                        session.Namespace = "urn:ietf:params:xml:ns:xmpp-session";
                        Send(Iq("session", session));
                    }
                    else if (e.GetAttribute("id") == "session" && e.GetAttribute("type") == "result")
                    {
                        XmppConnectionState = XmppConnectionState.SessionStarted;
                        // Presence goes out as soon as the session starts, and no roster is
                        // requested. With its default settings (AutoRoster, AutoPresence), agsXMPP
                        // first asks for the roster and sends presence once the roster arrives.
                        Send(new Element("presence"));
                        ObjectHandler onLogin = OnLogin;
                        if (onLogin != null)
                        {
                            onLogin(this);
                        }
                    }
                    break;
            }
            return false;
        }

        private static Element Iq(string id, Element query)
        {
            Element iq = new Element("iq");
            iq.SetAttribute("type", "set");
            iq.SetAttribute("id", id);
            iq.AddChild(query);
            return iq;
        }

        /// <summary>
        /// 开始（或重新开始）流，读到服务器的流头为止
        /// </summary>
        private XmlReader OpenStream()
        {
            Write("<?xml version=\"1.0\"?><stream:stream to=\"" + Server + "\" xmlns=\"jabber:client\" xmlns:stream=\"http://etherx.jabber.org/streams\" version=\"1.0\">");
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CloseInput = false;
            XmlReader reader = XmlReader.Create(stream, settings);
            reader.MoveToContent();
            return reader;
        }

        /// <summary>
        /// 读下一个报文（流的一级子元素），流结束时返回null；不向后多读，以免等待服务器的下一个报文
        /// </summary>
        private static Element ReadStanza(XmlReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    return ReadElement(reader, "jabber:client");
                }
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    return null;
                }
            }
            return null;
        }

        private static Element ReadElement(XmlReader reader, string parentNamespace)
        {
            // Only message gets its own class here, so presence and iq stay plain Element objects.
            // agsXMPP builds received elements through its element factory, which gives them their
            // typed classes such as Presence and IQ.
            Element e = reader.Name == "message" ? new Message() : new Element(reader.Name);
            string ns = reader.NamespaceURI;
            if (ns != parentNamespace)
            {
                e.Namespace = ns;
            }
            bool empty = reader.IsEmptyElement;
            while (reader.MoveToNextAttribute())
            {
                if (reader.Name != "xmlns" && reader.Prefix != "xmlns")
                {
                    e.SetAttribute(reader.Name, reader.Value);
                }
            }
            while (!empty && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        e.AddChild(ReadElement(reader, ns));
                        break;
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                        e.Value += reader.Value;
                        break;
                    case XmlNodeType.EndElement:
                        return e;
                }
            }
            if (!empty)
            {
                throw new EndOfStreamException();
            }
            return e;
        }

        private void Write(string xml)
        {
            byte[] data = Encoding.UTF8.GetBytes(xml);
            NetworkStream s = stream;
            if (s != null)
            {
                try
                {
                    lock (writeLock)
                    {
                        s.Write(data, 0, data.Length);
                    }
                }
                catch (Exception ex)
                {
                    if (ex is IOException || ex is ObjectDisposedException)
                    {
                        ErrorHandler onSocketError = OnSocketError;
                        if (onSocketError != null)
                        {
                            onSocketError(this, ex);
                        }
                        return;
                    }
                    throw;
                }
            }
            OnSocketDataHandler handler = OnWriteSocketData;
            if (handler != null)
            {
                handler(this, data, data.Length);
            }
        }
    }
}
