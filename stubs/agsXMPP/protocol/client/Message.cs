// Stands in for the agsXMPP library (ag-software), which no registry serves.
// Does the real work: the <message/> stanza with its type, body and XHTML part.
using agsXMPP.protocol.Base;
using agsXMPP.protocol.extensions.html;

namespace agsXMPP.protocol.client
{
    public enum MessageType
    {
        normal = -1,
        error,
        chat,
        groupchat,
        headline
    }

    public delegate void MessageHandler(object sender, Message msg);

    /// <summary>
    /// 消息报文
    /// </summary>
    public class Message : Stanza
    {
        public Message()
            : base("message")
        {
            Namespace = "jabber:client";
        }

        public MessageType Type
        {
            get
            {
                string type = GetAttribute("type");
                MessageType t;
                return type != null && System.Enum.TryParse(type, out t) ? t : MessageType.normal;
            }
            set { SetAttribute("type", value == MessageType.normal ? null : value.ToString()); }
        }

        public string Body
        {
            get { return GetTag("body"); }
            set
            {
                if (value == null)
                {
                    RemoveTag("body");
                }
                else
                {
                    SetTag("body", value);
                }
            }
        }

        public Html Html
        {
            get { return SelectSingleElement("html") as Html; }
            set
            {
                RemoveTag("html");
                if (value != null)
                {
                    AddChild(value);
                }
            }
        }
    }
}
