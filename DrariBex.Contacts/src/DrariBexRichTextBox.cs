/*
 * Chat input box that keeps files out of the text: pasted or dropped file lists go to CopiedFiles
 * and are announced through FileCopyAction, while any other data takes the normal path. The static
 * methods flatten a FlowDocument into a list of text, image, line-break and paragraph items, and
 * GetSendBlockCount folds that list into outgoing message records, merging text and emoticon codes
 * and splitting off other images.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using DrariBex.Common;
using DrariBex.Core.GardaVia;

namespace DrariBex.Contacts
{
    /// <summary>
    /// 聊天输入用的富文本框：粘贴或拖入文件时不放进文本框，而是记下文件并通知（FileCopyAction）；
    /// 并把输入的内容转成要发送的消息
    /// </summary>
    public class DrariBexRichTextBox : RichTextBox
    {
        /// <summary>
        /// 粘贴或拖入了文件
        /// </summary>
        public event Action FileCopyAction;

        /// <summary>
        /// 最近一次粘贴或拖入的文件
        /// </summary>
        public string[] CopiedFiles { get; private set; }

        public DrariBexRichTextBox()
        {
            AllowDrop = true;
            DataObject.AddPastingHandler(this, OnPasting);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(DataFormats.FileDrop))
            {
                // Cancelling the paste keeps the file list out of the document; the paths go to
                // the listeners instead.
                e.CancelCommand();
                RaiseFileCopy(e.DataObject.GetData(DataFormats.FileDrop) as string[]);
            }
        }

        protected override void OnPreviewDrop(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Marking the drop handled and returning before the base call keeps the box from
                // inserting the dropped files; any other drag data falls through to the base
                // behaviour.
                e.Handled = true;
                RaiseFileCopy(e.Data.GetData(DataFormats.FileDrop) as string[]);
                return;
            }
            base.OnPreviewDrop(e);
        }

        private void RaiseFileCopy(string[] files)
        {
            // CopiedFiles is set before the event fires so handlers can read it; it is null if the
            // file-drop data is not a string array.
            CopiedFiles = files;
            FileCopyAction?.Invoke();
        }

        /// <summary>
        /// 取出文本框的内容：文字、图片（表情或插入的图片）、换行
        /// </summary>
        public static List<DrariBexRichContent> GetDocumentData(BlockCollection blocks)
        {
            List<DrariBexRichContent> data = new List<DrariBexRichContent>();
            AddBlocks(blocks, data);
            return data;
        }

        private static void AddBlocks(IEnumerable<Block> blocks, List<DrariBexRichContent> data)
        {
            foreach (Block block in blocks)
            {
                // A paragraph marker goes before every block except while nothing has been
                // collected, so the list never starts with one; e.g. paragraphs "hi" and "yo" give
                // txt, paragraph, txt.
                if (data.Count > 0)
                {
                    data.Add(new DrariBexRichContent() { ContentType = RichType.paragraph });
                }
                if (block is Paragraph)
                {
                    AddInlines((block as Paragraph).Inlines, data);
                }
                else if (block is Section)
                {
                    AddBlocks((block as Section).Blocks, data);
                }
                else if (block is List)
                {
                    foreach (ListItem item in (block as List).ListItems)
                    {
                        AddBlocks(item.Blocks, data);
                    }
                }
                else if (block is BlockUIContainer)
                {
                    AddImage((block as BlockUIContainer).Child as Image, data);
                }
            }
        }

        private static void AddInlines(InlineCollection inlines, List<DrariBexRichContent> data)
        {
            foreach (Inline inline in inlines)
            {
                if (inline is Run)
                {
                    data.Add(new DrariBexRichContent() { Content = (inline as Run).Text, ContentType = RichType.txt });
                }
                else if (inline is InlineUIContainer)
                {
                    AddImage((inline as InlineUIContainer).Child as Image, data);
                }
                else if (inline is LineBreak)
                {
                    data.Add(new DrariBexRichContent() { ContentType = RichType.lineBreak });
                }
                else if (inline is Span)
                {
                    // Spans such as bold or hyperlinks are flattened, so their formatting is
                    // dropped and only their inner runs, images and breaks are kept.
                    AddInlines((inline as Span).Inlines, data);
                }
            }
        }

        private static void AddImage(Image image, List<DrariBexRichContent> data)
        {
            // Only BitmapImage sources with a UriSource are kept, because the URI string becomes
            // the content used later for emoticon lookup and file paths; images from other sources
            // are skipped.
            BitmapImage bi = image == null ? null : image.Source as BitmapImage;
            if (bi != null && bi.UriSource != null)
            {
                data.Add(new DrariBexRichContent() { Content = bi.UriSource.ToString(), ImageContent = bi, ContentType = RichType.image });
            }
        }

        /// <summary>
        /// 把内容转成要发送的消息：相连的文字和表情为一条文字消息（思页草格式），
        /// 其他图片各为一条图片消息（msg为本地路径）
        /// </summary>
        /// <param name="data">文本框的内容</param>
        /// <param name="includeImages">是否发送表情以外的图片（群发不发图片）</param>
        public static List<GardaViaMsgRecord> GetSendBlockCount(List<DrariBexRichContent> data, bool includeImages)
        {
            List<GardaViaMsgRecord> records = new List<GardaViaMsgRecord>();
            string userName = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo == null ? null : GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName;
            StringBuilder text = new StringBuilder();
            foreach (DrariBexRichContent content in data)
            {
                string faceCode;
                if (content.ContentType == RichType.txt)
                {
                    // Text is HTML-escaped with the ampersand first, so the entities added after
                    // it are not escaped twice; e.g. "a <b>" becomes "a&nbsp;&lt;b&gt;".
                    text.Append(content.Content.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace(" ", "&nbsp;"));
                }
                else if (content.ContentType == RichType.lineBreak || content.ContentType == RichType.paragraph)
                {
                    text.Append("\r\n");
                }
                else if (GardaViaNewFaceDictionary.DicFace1Ex.TryGetValue(content.Content, out faceCode))
                {
                    text.Append(faceCode);
                }
                else if (includeImages)
                {
                    AddTextRecord(records, text, userName);
                    Uri uri = new Uri(content.Content, UriKind.RelativeOrAbsolute);
                    // A file URI is turned into a local path; relative or non-file URIs are sent
                    // as written.
                    string path = uri.IsAbsoluteUri && uri.IsFile ? uri.LocalPath : content.Content;
                    records.Add(new GardaViaMsgRecord() { t = 1, sys = 0, r = -1, msg = path, name = Path.GetFileName(path), userName = userName });
                }
            }
            AddTextRecord(records, text, userName);
            return records;
        }

        private static void AddTextRecord(List<GardaViaMsgRecord> records, StringBuilder text, string userName)
        {
            // Leading and trailing line breaks are trimmed, and the blank test turns &nbsp; back
            // into spaces, so input of only spaces or breaks produces no text record.
            string msg = text.ToString().Trim('\r', '\n');
            text.Clear();
            if (!string.IsNullOrWhiteSpace(msg.Replace("&nbsp;", " ")))
            {
                records.Add(new GardaViaMsgRecord() { t = 0, sys = 0, r = -1, msg = msg, userName = userName });
            }
        }
    }
}
