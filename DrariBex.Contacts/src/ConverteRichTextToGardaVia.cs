/*
 * Converts a WPF RichTextBox document to a flat message string and back. Outbound, GetGardaViaMsg
 * hands the block collection to GetHtmlForBlocks, which walks paragraphs, sections and lists
 * (lists through GetHtmlForList, which recurses back into GetHtmlForBlocks). Along the way it
 * HTML-escapes run text, turns line breaks and paragraph boundaries into CRLF, and swaps each
 * embedded image for the code that DicFace1Ex maps its URI to. Inbound, GetRichContents splits a
 * message into lines and bracketed face codes, looking codes up in DicFace1, and produces text,
 * image and line-break items for rebuilding the box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DrariBex.Common;


namespace DrariBex.Contacts
{
    public class ConverteRichTextToGardaVia
    {
        /// <summary>
        /// 获取文本框中的文本(思页草的)
        /// </summary>
        /// <param name="radRichTextBox2"></param>
        /// <param name="strPh"></param>
        public static void GetGardaViaMsg(RichTextBox radRichTextBox2,
            out string strPh)
        {
            strPh = null;
            // The result stays null for a document with no blocks, because GetHtmlForBlocks starts
            // from null and only appends.
            GetHtmlForBlocks(radRichTextBox2.Document.Blocks, out strPh);
        }
        /// <summary>
        /// 递归获取整个文本框的文本
        /// </summary>
        /// <param name="blocks"></param>
        /// <param name="strPh"></param>
        private static void GetHtmlForBlocks(System.Windows.Documents.BlockCollection blocks,
            out string strPh)
        {
            strPh = null;
            // Any exception is logged and swallowed, so the caller receives whatever text was
            // appended to the out parameter before the failure.
            try
            {
                foreach (System.Windows.Documents.Block block in blocks)
                {
                    if (block is System.Windows.Documents.Paragraph)
                    {
                        // A CRLF separates a paragraph from any block before it in the same
                        // collection, so the first paragraph gets no leading break.
                        if (block.PreviousBlock != null)
                        {
                            strPh = strPh + "\r\n";
                        }
                        foreach (System.Windows.Documents.Inline inline in (block as System.Windows.Documents.Paragraph).Inlines)
                        {
                            if (inline is System.Windows.Documents.Run)
                            {
                                string runValue = (inline as System.Windows.Documents.Run).Text;
                                // The ampersand is escaped first; otherwise the entities added on
                                // the next lines would be escaped again (&lt; would become
                                // &amp;lt;). Example: "a <b" becomes "a&nbsp;&lt;b", which
                                // GetRichContents undoes with HtmlDecode.
                                runValue = runValue.Replace("&", "&amp;");
                                runValue = runValue.Replace("<", "&lt;");
                                runValue = runValue.Replace(">", "&gt;");
                                // Spaces become &nbsp;, which decodes to U+00A0; AddTextContent
                                // turns that back into an ordinary space.
                                runValue = runValue.Replace(" ", "&nbsp;");
                                strPh = strPh + runValue;
                            }
                            else if (inline is System.Windows.Documents.InlineUIContainer)
                            {
                                System.Windows.Media.Imaging.BitmapImage bi2 =
                                ((inline as System.Windows.Documents.InlineUIContainer).Child as Image).Source as System.Windows.Media.Imaging.BitmapImage;
                                // An image URI with no entry in DicFace1Ex yields null, and
                                // concatenating null appends nothing, so such images are left out
                                // of the message.
                                strPh = strPh + CreateGardaViaFaceImg(bi2.UriSource.ToString());
                            }
                            else if (inline is System.Windows.Documents.Span)
                            {
                                // Only runs and inline images directly inside the span are read;
                                // other inline kinds within it, such as line breaks or nested
                                // spans, contribute nothing.
                                foreach (System.Windows.Documents.Inline span_in in (inline as System.Windows.Documents.Span).Inlines)
                                {
                                    if (span_in is System.Windows.Documents.Run)
                                    {
                                        string runValue = (span_in as System.Windows.Documents.Run).Text;
                                        runValue = runValue.Replace("&", "&amp;");
                                        runValue = runValue.Replace("<", "&lt;");
                                        runValue = runValue.Replace(">", "&gt;");
                                        runValue = runValue.Replace(" ", "&nbsp;");
                                        strPh = strPh + runValue;
                                    }
                                    else if (span_in is System.Windows.Documents.InlineUIContainer)
                                    {
                                        System.Windows.Media.Imaging.BitmapImage bi2 =
                                        ((span_in as System.Windows.Documents.InlineUIContainer).Child as Image).Source as System.Windows.Media.Imaging.BitmapImage;
                                        strPh = strPh + CreateGardaViaFaceImg(bi2.UriSource.ToString());
                                    }
                                }
                            }
                            else if (inline is System.Windows.Documents.LineBreak)
                            {
                                // An explicit line break inside a paragraph produces the same CRLF
                                // as a paragraph boundary, so the two cannot be told apart in the
                                // output.
                                strPh = strPh + "\r\n";
                            }
                        }
                    }
                    else if (block is System.Windows.Documents.List)
                    {
                        string htmlStr = null;
                        // Each list item comes back with a trailing CRLF, and no CRLF is added
                        // before the list itself.
                        GetHtmlForList(block as System.Windows.Documents.List,
                            out htmlStr);
                        strPh = strPh + htmlStr;
                    }
                    else if (block is System.Windows.Documents.BlockUIContainer)
                    {
                        Image child = (block as System.Windows.Documents.BlockUIContainer).Child as Image;
                        // Block containers whose child is not an Image are skipped.
                        if (child != null)
                        {
                            System.Windows.Media.Imaging.BitmapImage bi2 = child.Source as System.Windows.Media.Imaging.BitmapImage;
                            strPh = strPh + CreateGardaViaFaceImg(bi2.UriSource.ToString());
                        }
                    }
                    else if (block is System.Windows.Documents.Section)
                    {
                        string htmlStrSection = null;
                        // Sections are flattened by recursion; the nested call's
                        // paragraph-separator check only sees siblings inside the section.
                        GetHtmlForBlocks((block as System.Windows.Documents.Section).Blocks, out htmlStrSection);
                        strPh = strPh + htmlStrSection;
                    }
                }
            }
            catch (Exception e)
            {
                NewLog.Instance.WriteCommon_log("GetHtmlForBlocks执行失败, 原因如下：", e);
            }
        }
        /// <summary>
        /// Returns the same string it writes to strPh. Example: items holding "a" and "b" yield
        /// "a\r\nb\r\n"; items with no blocks add nothing, not even a CRLF.
        /// </summary>
        private static string GetHtmlForList(System.Windows.Documents.List list,out string strPh)
        {
            strPh = null;
            if (list != null)
            {
                if (list.ListItems != null && list.ListItems.Count > 0)
                {
                    foreach (System.Windows.Documents.ListItem li in list.ListItems)
                    {
                        if (null != li)
                        {
                            System.Windows.Documents.ListItem itemTmp = li;
                            if (null != itemTmp.Blocks && 0 < itemTmp.Blocks.Count)
                            {
                                string strblock = null;
                                GetHtmlForBlocks(itemTmp.Blocks, out strblock);
                                strPh = strPh + strblock;

                                strPh = strPh + "\r\n";
                            }
                        }
                    }
                }
            }
            return strPh;
        }

        /// <summary>
        /// 把思页草格式的文字（转义的文字、表情代码、换行）拆成可放回文本框的内容：文字、表情图片、换行
        /// </summary>
        /// <param name="msg">思页草格式的文字</param>
        /// <returns></returns>
        public static List<DrariBexRichContent> GetRichContents(string msg)
        {
            List<DrariBexRichContent> contents = new List<DrariBexRichContent>();
            // A null or empty message gives an empty list rather than null.
            if (string.IsNullOrEmpty(msg))
            {
                return contents;
            }
            // CRLF is normalised to LF before splitting, and a lineBreak item goes between
            // consecutive lines, so "x\r\ny" gives text x, lineBreak, text y.
            string[] lines = msg.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                {
                    contents.Add(new DrariBexRichContent() { ContentType = RichType.lineBreak });
                }
                int index = 0;
                // Candidates are one to eight characters in square brackets with no brackets
                // inside. Only those found in DicFace1 become images; others are skipped without
                // moving index, so they stay in the surrounding text. Example: with "[x]" in the
                // table, "hi[x]there" yields text "hi", image "[x]", text "there".
                foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(lines[i], @"\[[^\[\]]{1,8}\]"))
                {
                    string path = null;
                    if (!GardaViaNewFaceDictionary.DicFace1.TryGetValue(m.Value, out path))
                    {
                        continue;
                    }
                    AddTextContent(contents, lines[i].Substring(index, m.Index - index));
                    contents.Add(new DrariBexRichContent()
                    {
                        Content = m.Value,
                        ImageContent = new System.Windows.Media.Imaging.BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute)),
                        ContentType = RichType.image
                    });
                    // index marks the end of the last consumed face, so the next text slice starts
                    // just after it.
                    index = m.Index + m.Length;
                }
                // The rest of the line after the last face, or the whole line if none matched, is
                // added as text.
                AddTextContent(contents, lines[i].Substring(index));
            }
            return contents;
        }

        private static void AddTextContent(List<DrariBexRichContent> contents, string text)
        {
            // Empty slices, such as between two adjacent faces, are not added. Decoding reverses
            // the outbound escaping, and the non-breaking spaces that &nbsp; decodes to become
            // plain spaces.
            if (!string.IsNullOrEmpty(text))
            {
                contents.Add(new DrariBexRichContent() { Content = System.Net.WebUtility.HtmlDecode(text).Replace('\u00A0', ' '), ContentType = RichType.txt });
            }
        }

        /// <summary>
        /// 创建加上思页草标识的表情
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        private static string CreateGardaViaFaceImg(string src)
        {
            // Returns the face code for an image URI, or null for a blank or unknown URI; callers
            // append the result directly, so null adds nothing.
            if (string.IsNullOrWhiteSpace(src)) return null;
            string gardaviaSrc = null;
            if (GardaViaNewFaceDictionary.DicFace1Ex.TryGetValue(src, out gardaviaSrc))
            {
                return gardaviaSrc;
            }
            return null;
        }
    }
}
