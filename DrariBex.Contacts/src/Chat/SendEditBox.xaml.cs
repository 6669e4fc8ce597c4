/*
 * Runs the chat input box for the contact or group node in DataContext. Text, faces, images and @
 * mentions go into radRichTextBox2. SendMessage turns the document into records, clears the box
 * and sends the records in order on a background thread. Files that are picked or copied in go one
 * by one through SendLocalFile into the node's message list. InitSendBox has to run first, since
 * it sets the isGroup flag that SendLocalFile reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DrariBex.Common;
using DrariBex.Contacts.HTMLParse;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;
using DrariBex.Core.Node;
using DrariBex.Core.SystemSetting;

namespace DrariBex.Contacts.Chat
{
    /// <summary>
    /// 聊天输入框：文字、表情、图片、@某人，发送给当前聊天的联系人或群（DataContext）
    /// </summary>
    public partial class SendEditBox : UserControl
    {
        /// <summary>
        /// 插入的图片在输入框中的最大宽度
        /// </summary>
        private const double MaxImageWidth = 200;

        private bool isGroup;
        private GardaViaFacePopup facePopup;

        public SendEditBox()
        {
            InitializeComponent();
            // Copied files are not inserted as content; whenever the box raises FileCopyAction,
            // its CopiedFiles are sent straight away as file messages.
            radRichTextBox2.FileCopyAction += () => SendFiles(radRichTextBox2.CopiedFiles);
        }

        /// <summary>
        /// 初始化输入框
        /// </summary>
        /// <param name="isGroup">是否是群聊</param>
        public void InitSendBox(bool isGroup)
        {
            this.isGroup = isGroup;
            radRichTextBox2.FontSize = XntSystemSetting.SysSetting.Useful.FontSize;
            // Called with null arguments only to set the send button for the current content.
            radRichTextBox2_TextChanged(null, null);
        }

        /// <summary>
        /// 输入内容变化：没有内容时不能发送
        /// </summary>
        public void radRichTextBox2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (btnSend == null)
            {
                return;
            }
            btnSend.IsEnabled = GetSendRecords().Count > 0;
        }

        /// <summary>
        /// 把截图插入输入框
        /// </summary>
        public void InsertImage(System.Drawing.Bitmap bm)
        {
            if (bm == null)
            {
                return;
            }
            string fileName;
            // SaveBitmap writes the bitmap and returns its path through fileName; the image is
            // then inserted from that file like any picked image.
            new CaptureImageManager().SaveBitmap(bm, out fileName);
            InsertImage(fileName);
        }

        /// <summary>
        /// 在光标处插入"@某人 "
        /// </summary>
        public void InsertAtUser(string atText)
        {
            InsertText(atText + " ");
        }

        /// <summary>
        /// 撤回后重新编辑：把消息放回输入框
        /// </summary>
        public void EditWithdrawMsg(string str)
        {
            // The whole box is replaced by one paragraph. Faces come back as 24 by 24 images, line
            // breaks as LineBreak and everything else as plain runs. The caret ends after the last
            // item so the user can keep typing.
            radRichTextBox2.Document.Blocks.Clear();
            Paragraph paragraph = new Paragraph();
            foreach (DrariBexRichContent content in ConverteRichTextToGardaVia.GetRichContents(str))
            {
                if (content.ContentType == RichType.image)
                {
                    paragraph.Inlines.Add(new InlineUIContainer(new Image() { Source = content.ImageContent, Width = 24, Height = 24 }));
                }
                else if (content.ContentType == RichType.lineBreak)
                {
                    paragraph.Inlines.Add(new LineBreak());
                }
                else
                {
                    paragraph.Inlines.Add(new Run(content.Content));
                }
            }
            radRichTextBox2.Document.Blocks.Add(paragraph);
            radRichTextBox2.CaretPosition = radRichTextBox2.Document.ContentEnd;
            radRichTextBox2.Focus();
        }

        /// <summary>
        /// 未发送的草稿（思页草格式）
        /// </summary>
        public string GetDraftText()
        {
            string text;
            ConverteRichTextToGardaVia.GetGardaViaMsg(radRichTextBox2, out text);
            return text ?? "";
        }

        /// <summary>
        /// 在光标处插入文字（引用消息）
        /// </summary>
        public void AddTextIntoRichText(string str)
        {
            InsertText(str + Environment.NewLine);
            radRichTextBox2.Focus();
        }

        private void InsertText(string text)
        {
            // Writing to the selection replaces any selected text; moving the caret to the
            // selection end makes the next insertion follow the new text instead of landing before
            // it.
            radRichTextBox2.Selection.Text = text;
            radRichTextBox2.CaretPosition = radRichTextBox2.Selection.End;
        }

        private void InsertImage(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return;
            }
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            // OnLoad reads the whole file during EndInit, so the image does not keep the file open
            // afterwards.
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.UriSource = new Uri(path, UriKind.Absolute);
            bi.EndInit();
            // Wide images shrink to 200 units, and Uniform keeps their aspect ratio; a
            // 640-pixel-wide picture shows 200 wide, while a 120-pixel one keeps 120.
            Image image = new Image() { Source = bi, Width = Math.Min(MaxImageWidth, bi.PixelWidth), Stretch = System.Windows.Media.Stretch.Uniform };
            // This InlineUIContainer constructor inserts itself at the given position;
            // GetInsertionPosition moves the caret pointer to a spot where an inline may be
            // placed.
            new InlineUIContainer(image, radRichTextBox2.CaretPosition.GetInsertionPosition(LogicalDirection.Forward));
            radRichTextBox2.Focus();
        }

        private void btnFace_Click(object sender, RoutedEventArgs e)
        {
            if (facePopup == null)
            {
                facePopup = new GardaViaFacePopup();
                facePopup.PlacementTarget = btnFace;
                facePopup.Placement = PlacementMode.Top;
                facePopup.StaysOpen = false;
                facePopup.faceSelectedChanged = FaceSelected;
            }
            GardaViaFaceListViewModel vm = GardaViaFaceListViewModel._gardaViaFaceListViewModel;
            if (vm.FaceList.Count == 0 && vm.FaceType == FaceT.SysFace)
            {
                vm.SetSysFace();
            }
            facePopup.IsOpen = true;
        }

        private void FaceSelected(GardaViaFaceItemModel model)
        {
            if (model == null || string.IsNullOrEmpty(model.Src))
            {
                return;
            }
            // Names found in DicFace1 insert their Src as a fixed 24 by 24 image. Any other face
            // goes through InsertImage, which needs Src to be an existing file path and otherwise
            // inserts nothing.
            if (GardaViaNewFaceDictionary.DicFace1.ContainsKey(model.Name))
            {
                BitmapImage bi = new BitmapImage(new Uri(model.Src, UriKind.RelativeOrAbsolute));
                new InlineUIContainer(new Image() { Source = bi, Width = 24, Height = 24 }, radRichTextBox2.CaretPosition.GetInsertionPosition(LogicalDirection.Forward));
                radRichTextBox2.Focus();
            }
            else
            {
                InsertImage(model.Src);
            }
        }

        private void btnImage_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFile = new Microsoft.Win32.OpenFileDialog();
            openFile.Filter = "图片格式文件|*.png;*.jpg;*.jpeg;*.bmp;*.gif";
            if (openFile.ShowDialog() == true)
            {
                InsertImage(openFile.FileName);
            }
        }

        private void radRichTextBox2_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }
            // Enter sends when SendMsgForEnter is on or the settings are missing, and Ctrl+Enter
            // sends when it is off. Otherwise the key is left unhandled, so the box adds its own
            // line break. With the setting on, Enter gives true != false and sends; Ctrl+Enter
            // gives true != true and does not.
            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            bool sendForEnter = XntSystemSetting.SysSetting == null || XntSystemSetting.SysSetting.Useful == null || XntSystemSetting.SysSetting.Useful.SendMsgForEnter;
            if (sendForEnter != ctrl)
            {
                e.Handled = true;
                SendMessage();
            }
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            SendMessage();
        }

        /// <summary>
        /// 发送输入框中的内容：相连的文字（含表情、@）为一条文字消息，插入的每张图片为一条图片消息，按顺序发出
        /// </summary>
        private void SendMessage()
        {
            ContactNodeBase node = DataContext as ContactNodeBase;
            List<GardaViaMsgRecord> records = GetSendRecords();
            if (node == null || node.ChartVM == null || records.Count == 0)
            {
                return;
            }
            // Target, group body and a single timestamp are worked out once on the UI thread, so
            // every record from this send shares the same dateTime.
            string toBare = XFMainConfig.GetJid(node.ImUserId).Bare;
            string groupBody = node.GetGroupBody();
            string dateTime = DateTimeConverterHelper.DtWithMillSecs(ServerTimer.Timer.CurrentTime);
            Thread th = new Thread(() =>
            {
                foreach (GardaViaMsgRecord record in records)
                {
                    // Records whose t is 1 are queued as local files with type "1". Every other
                    // record goes out as its own one-record message after CheckLink, in the order
                    // it had in the box.
                    if (record.t == 1)
                    {
                        SendLocalFile(node, record, "1", toBare, dateTime);
                    }
                    else
                    {
                        node.ChartVM.SendMessage(new List<GardaViaMsgRecord>() { CheckLink(record) }, toBare, dateTime, groupBody, false, false);
                    }
                }
            });
            th.IsBackground = true;
            th.Start();
            // The records are already in the list, so the box is cleared right away, before the
            // thread has finished sending.
            radRichTextBox2.Document.Blocks.Clear();
            radRichTextBox2.Focus();
        }

        private List<GardaViaMsgRecord> GetSendRecords()
        {
            return DrariBexRichTextBox.GetSendBlockCount(DrariBexRichTextBox.GetDocumentData(radRichTextBox2.Document.Blocks), true);
        }

        /// <summary>
        /// 发送文件（离线文件）
        /// </summary>
        private void SendFiles(string[] files)
        {
            ContactNodeBase node = DataContext as ContactNodeBase;
            if (node == null || node.ChartVM == null || files == null)
            {
                return;
            }
            string toBare = XFMainConfig.GetJid(node.ImUserId).Bare;
            string userName = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName;
            foreach (string path in files)
            {
                // Folders are accepted as well as files; a path that is neither, such as one
                // deleted since it was picked, is skipped.
                bool isDirectory = Directory.Exists(path);
                if (!isDirectory && !File.Exists(path))
                {
                    continue;
                }
                // Trailing backslashes are trimmed first, so a folder path like C:\docs\ yields
                // the name docs rather than an empty string.
                GardaViaMsgRecord record = new GardaViaMsgRecord() { t = 3, sys = 0, r = -1, msg = path, name = Path.GetFileName(path.TrimEnd('\\')), isDirectory = isDirectory, userName = userName };
                if (!isDirectory)
                {
                    record.size = new FileInfo(path).Length.ToString();
                }
                SendLocalFile(node, record, "offlineFile", toBare, DateTimeConverterHelper.DtWithMillSecs(ServerTimer.Timer.CurrentTime));
            }
        }

        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFile = new Microsoft.Win32.OpenFileDialog();
            openFile.Multiselect = true;
            if (openFile.ShowDialog() == true)
            {
                SendFiles(openFile.FileNames);
            }
        }

        /// <summary>
        /// 文字消息只有一个网址时，取网页的标题、描述和图标，作为链接消息发出
        /// </summary>
        private static GardaViaMsgRecord CheckLink(GardaViaMsgRecord record)
        {
            string url = System.Net.WebUtility.HtmlDecode(record.msg).Trim();
            if (System.Text.RegularExpressions.Regex.IsMatch(url, @"^https?://\S+$"))
            {
                ParseResult page = HtmlParse.ParseHtml(url);
                if (page != null)
                {
                    record.msg = url;
                    record.extras.type = GardaViaSysType.Link;
                    record.extras.title = page.Title;
                    record.extras.description = page.Description;
                    record.extras.icon = page.ImgUrl;
                }
            }
            return record;
        }

        /// <summary>
        /// 发送图片或文件：加入消息列表，由消息处理上传后发出（msg为本地路径）
        /// </summary>
        private void SendLocalFile(ContactNodeBase node, GardaViaMsgRecord record, string type, string toBare, string dateTime)
        {
            // Image dimensions are read from the file into w and h; any error while loading is
            // ignored, so the record is still queued without them.
            if (record.t == 1)
            {
                try
                {
                    using (System.Drawing.Image img = System.Drawing.Image.FromFile(record.msg))
                    {
                        record.w = img.Width.ToString();
                        record.h = img.Height.ToString();
                    }
                }
                catch
                {
                }
            }
            GardaViaMessageItemViewModel item = new GardaViaMessageItemViewModel(record, true)
            {
                Type = type,
                DateTime = dateTime,
                UserBare = toBare,
                UserName = record.userName,
                UUID = Guid.NewGuid().ToString().ToLower().Replace("-", ""),
                IsGroupMsg = isGroup,
                LocalFilePath = record.msg,
            };
            // For a group, the target address is also recorded as GroupBare.
            if (isGroup)
            {
                item.GroupBare = toBare;
            }
            node.ChartVM.Messagelist.Add(item);
        }
    }
}
