// Stands in for the agsXMPP library (ag-software), which no registry serves.
// Does the real work: the to/from/id attributes every stanza carries.
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.Base
{
    /// <summary>
    /// 报文基类
    /// </summary>
    public class Stanza : Element
    {
        public Stanza(string tagName)
            : base(tagName)
        {
        }

        public Jid To
        {
            get { string to = GetAttribute("to"); return to == null ? null : new Jid(to); }
            set { SetAttribute("to", value == null ? null : value.ToString()); }
        }

        public Jid From
        {
            get { string from = GetAttribute("from"); return from == null ? null : new Jid(from); }
            set { SetAttribute("from", value == null ? null : value.ToString()); }
        }

        public string Id
        {
            get { return GetAttribute("id"); }
            set { SetAttribute("id", value); }
        }
    }
}
