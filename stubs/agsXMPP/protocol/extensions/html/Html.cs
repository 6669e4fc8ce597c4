// Stands in for the agsXMPP library (ag-software), which no registry serves.
// Does the real work: the XHTML-IM <html/> element of a message.
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.extensions.html
{
    /// <summary>
    /// XHTML-IM 元素
    /// </summary>
    public class Html : Element
    {
        public Html()
            : base("html")
        {
            Namespace = "http://jabber.org/protocol/xhtml-im";
        }
    }
}
