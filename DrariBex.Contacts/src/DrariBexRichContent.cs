/*
 * Holds one node of a content tree: text or an image, nested child nodes, and a kind tag.
 */
namespace DrariBex.Contacts
{
    using System.Collections.Generic;
    using System.Windows.Media;

    public class DrariBexRichContent
    {
        public string Content;
        public ImageSource ImageContent;
        /// <summary>
        /// Starts as an empty list, so children can be added without creating it first.
        /// </summary>
        public List<DrariBexRichContent> InnerContent = new List<DrariBexRichContent>();
        public RichType ContentType = RichType.txt;
    }
}
