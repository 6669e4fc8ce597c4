/*
 * Hosts an Awesomium WebControl that shows an HTML chat page and turns page events into .NET
 * callbacks. On Loaded the WebControl is created and pointed at the template page. Once the
 * document is ready, and only if DocumentComplete has been set, it runs page script, binds the
 * global jsobject, fires DocumentComplete once, hooks mouse, key and context-menu handlers and
 * builds the menu. Page notify strings pass through JsHandle_Notify, which picks a public Action
 * by exact match, infix or suffix and hands it the id or payload. Ctrl+C and the right-click menu
 * turn the HTML selection into a JSON list of text, img and br entries, which goes to the
 * clipboard or, via ContextMenu.Tag, to the Copy, Save and Forward items.
 */
using Awesomium.Core;
using Awesomium.Windows.Controls;
using HtmlAgilityPack;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Web;
using WebChartLibrary;

namespace DrariBex.Core.Helpers
{
    /// <summary>
    /// WebChartBrowser.xaml 的交互逻辑
    /// </summary>
    public partial class WebChartBrowser : UserControl
    {
        /// <summary>
        /// One-shot callback: browser_DocumentReady invokes it the first time the page is ready and
        /// then sets it to null. While it is null the ready handler does nothing at all, including
        /// wiring input handlers and building the context menu, so it must be assigned before the
        /// page finishes loading, and assigned again after a reload.
        /// </summary>
        public Action DocumentComplete;
        /// <summary>
        /// Raised by the Forward menu item with the JSON selection string held in ContextMenu.Tag;
        /// UserControl_Unloaded drops all subscribers.
        /// </summary>
        public event Action<string> ForwardMethod;

        #region 页面回调（SetJsHandle 后由 jsobject.notify 分发，参数为消息id）

        /// <summary>
        /// 右键消息：显示该消息的菜单
        /// </summary>
        public Action<string> ShowMenu;
        /// <summary>
        /// 右键选中的内容：只显示复制
        /// </summary>
        public Action ShowMultipleMenu;
        /// <summary>
        /// 点击消息内容（图片、语音、链接、合并转发）
        /// </summary>
        public Action<string> Message_Click;
        /// <summary>
        /// These actions get the message id that JsHandle_Notify cuts from the front of a notify
        /// string by removing the matching suffix; for example '42_UploadFileFail' calls
        /// FileReUpload with '42'. An action left null is skipped by CallBack.
        /// </summary>
        public Action<string> FileReUpload;
        public Action<string> ImageReDownload;
        public Action<string> DownloadFile;
        public Action<string> OpenSkyDrive;
        public Action<string> OpenFile;
        public Action<string> OpenFolder;
        public Action<string> CancleDownload;
        /// <summary>
        /// 点击文字中的网址，参数为网址
        /// </summary>
        public Action<string> UrlClick;
        /// <summary>
        /// 点击“查看更多消息”
        /// </summary>
        public Action<string> GetMoreMessage;
        public Action<string> WithDrawAndEdit;
        /// <summary>
        /// Called with the literal 'scrollToRead' rather than an id, because JsHandle_Notify
        /// forwards the whole string for that exact match.
        /// </summary>
        public Action<string> ScrollToRead;
        /// <summary>
        /// MsgReSend, CharWith, ShowWhoMissedMsg and His_BeforeAfter get the text before their
        /// suffix, while ShowHeaderMenu gets the text before the first '_Header_' found anywhere in
        /// the string.
        /// </summary>
        public Action<string> MsgReSend;
        public Action<string> CharWith;
        public Action<string> ShowHeaderMenu;
        public Action<string> ShowWhoMissedMsg;
        public Action<string> His_BeforeAfter;
        /// <summary>
        /// 页面回传的滚动位置
        /// </summary>
        public Action<string> His_ScrollPos;

        /// <summary>
        /// Set by SetJsHandle; when non-null, browser_DocumentReady binds it to the page so that
        /// notify calls arrive in JsHandle_Notify.
        /// </summary>
        private UserJSObject jsHandle;

        #endregion

        /// <summary>
        /// RenderOptions.ProcessRenderMode is a static, process-wide WPF setting, so constructing
        /// any instance switches rendering to software for every window in the application, not
        /// only for this control.
        /// </summary>
        public WebChartBrowser()
        {
            InitializeComponent();
            //解决webkit出现dump问题
            RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
        }

        /// <summary>
        /// Created in UserControl_Loaded and disposed and nulled in UserControl_Unloaded. The key
        /// and menu handlers that use it are only hooked after the page is ready.
        /// </summary>
        public WebControl browser = null;
        /// <summary>
        /// Public helper built around the same WebControl instance each time the control loads.
        /// </summary>
        public WebChartHelper vmHelper;
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Any failure while creating or attaching the WebControl is swallowed, which can leave
            // browser null or outside the visual tree; SetJsHandle and SetCheckBoxVisible check
            // for null before using it.
            try
            {
                // A fresh WebControl is made on every Loaded. A control that is unloaded and
                // loaded again therefore gets a new page, with bInit already reset by Unloaded,
                // but DocumentComplete must be set again for that page to finish its wiring.
                browser = new WebControl();
                vmHelper = new WebChartHelper(browser);

                griWebChart.Children.Add(browser);
                // DocumentReady is subscribed before Source is set, so the handler is in place
                // before the template page starts loading.
                browser.DocumentReady += browser_DocumentReady;
                browser.Source = new Uri(WebChartLibrary.Template.HtmlTextHelper.HtmlTemplatePath);
            }
            catch
            { }
        }

        void browser_DocumentReady(object sender, DocumentReadyEventArgs e)
        {
            // Work happens only while DocumentComplete is non-null and the browser reports the
            // document ready. Clearing DocumentComplete below turns every later DocumentReady into
            // a no-op, so input handlers and the menu are wired once per assignment.
            if (DocumentComplete != null && browser.IsDocumentReady)
            {
                // Calls a function defined by the template page, before jsobject is bound and
                // before DocumentComplete runs.
                browser.ExecuteJavascript("scrollAddHidden();");
                // Binds the global jsobject when SetJsHandle ran before the page was ready.
                // SetJsHandle binds it directly when it is called later, and bInit in LoadJs
                // prevents a second bind.
                if (jsHandle != null)
                {
                    LoadJs(jsHandle);
                }
                // Runs before the input handlers and the menu exist, so code in DocumentComplete
                // finds itemCopy, itemSave and itemForward still null.
                DocumentComplete();
                DocumentComplete = null;

                browser.MouseEnter += browser_MouseEnter;
                browser.MouseLeave += browser_MouseLeave;
                browser.ShowContextMenu += webControl_ShowContextMenu;
                browser.PreviewKeyDown += browser_PreviewKeyDown;

                // Fills the menu fields that webControl_ShowContextMenu and the click handlers
                // read; both are set up in this same call, before any right-click can be handled.
                createContext();
            }
        }

        void browser_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only Ctrl+C is taken over. Other keys, and a Ctrl+C whose conversion yields no
                // entries, reach the browser's own handling because e.Handled stays false.
                if (e.Key == Key.C)
                {
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        // The selection's HTML fragment is parsed with HtmlAgilityPack and only
                        // its top-level nodes are walked here; nested content is reached through
                        // getDivNode and parseDiv.
                        var doc = new HtmlDocument();
                        doc.LoadHtml(browser.Selection.HTML);
                        var nl = doc.DocumentNode.ChildNodes;

                        JavaScriptSerializer jss = new JavaScriptSerializer();

                        // Each entry has ClassType 'text', 'img' or 'br', and ClassContent holds
                        // the decoded text, the image src, or an empty string; the list is later
                        // serialized to JSON.
                        List<SerializableClass> datas = new List<SerializableClass>();

                        if (nl != null && nl.Count<HtmlNode>() > 0)
                        {
                            // preNode holds the parent of the last node that produced an entry. An
                            // extra 'br' is added when the list is already non-empty and the next
                            // producing node has a different parent.
                            HtmlNode preNode = null;

                            foreach (var node in nl)
                            {
                                if (node.Name == "#text")
                                {
                                    SerializableClass sbc = new SerializableClass();
                                    sbc.ClassType = "text";
                                    // HtmlDecode turns entities back into characters, so a text
                                    // node whose HTML is '&lt;b&gt;' is stored as '<b>'.
                                    sbc.ClassContent = HttpUtility.HtmlDecode(node.InnerHtml);

                                    if (datas.Count > 0 && preNode != node.ParentNode)
                                    {
                                        SerializableClass sbc_br = new SerializableClass();
                                        sbc_br.ClassType = "br";
                                        sbc_br.ClassContent = "";
                                        datas.Add(sbc_br);
                                    }
                                    datas.Add(sbc);
                                    preNode = node.ParentNode;
                                }
                                else if (node.Name == "img")
                                {
                                    // Only images whose class is exactly 'chat_content_image' are
                                    // kept. Other images, including ones that list more than one
                                    // class name, add nothing and leave preNode unchanged.
                                    var ImageClass = node.GetAttributeValue("class", "");
                                    if (ImageClass == "chat_content_image")
                                    {
                                        SerializableClass sbc = new SerializableClass();
                                        sbc.ClassType = "img";
                                        sbc.ClassContent = node.GetAttributeValue("src", "");
                                        if (datas.Count > 0 && preNode != node.ParentNode)
                                        {
                                            SerializableClass sbc_br = new SerializableClass();
                                            sbc_br.ClassType = "br";
                                            sbc_br.ClassContent = "";
                                            datas.Add(sbc_br);
                                        }
                                        datas.Add(sbc);
                                        preNode = node.ParentNode;
                                    }
                                }
                                else if (node.Name == "br")
                                {
                                    SerializableClass sbc = new SerializableClass();
                                    sbc.ClassType = "br";
                                    sbc.ClassContent = "";

                                    if (datas.Count > 0 && preNode != node.ParentNode)
                                    {
                                        SerializableClass sbc_br = new SerializableClass();
                                        sbc_br.ClassType = "br";
                                        sbc_br.ClassContent = "";
                                        datas.Add(sbc_br);
                                    }
                                    datas.Add(sbc);
                                    preNode = node.ParentNode;
                                }
                                else if (node.Name == "div")
                                {
                                    var divClass = node.GetAttributeValue("class", "");
                                    // A link block is flattened by getDivNode. Here the separator
                                    // is appended after the block's entries, and only if the block
                                    // produced something and the list was non-empty before it.
                                    if (divClass == "chat_content_url")
                                    {
                                        int count = datas.Count;
                                        getDivNode(datas, node);
                                        if (datas.Count > count && count > 0 && preNode != node.ParentNode)
                                        {
                                            SerializableClass sbc_br = new SerializableClass();
                                            sbc_br.ClassType = "br";
                                            sbc_br.ClassContent = "";
                                            datas.Add(sbc_br);
                                        }
                                        preNode = node.ParentNode;
                                    }
                                    else
                                    {
                                        // Any other div is searched by parseDiv, and the separator
                                        // goes in at the old count, before the div's entries.
                                        // Example: with 2 entries, a div that adds 3 brings the
                                        // count to 5, and 'br' is inserted at index 2, giving
                                        // text, text, br, then the 3 new entries.
                                        int count = datas.Count;
                                        parseDiv(datas, node);
                                        if (datas.Count > count && count > 0)
                                        {
                                            SerializableClass sbc_br = new SerializableClass();
                                            sbc_br.ClassType = "br";
                                            sbc_br.ClassContent = "";
                                            datas.Insert(count, sbc_br);
                                        }
                                        preNode = node.ParentNode;
                                    }
                                }
                            }
                            // Only a non-empty list replaces the browser's copy. The clipboard
                            // gets the raw selection HTML, its plain text and the JSON list under
                            // DataFormats.Serializable, so a reader asking for that format gets
                            // the entries while others use HTML or text.
                            if (datas.Count > 0)
                            {
                                try
                                {
                                    DataObject retobj = new DataObject();
                                    retobj.SetData(DataFormats.Html, browser.Selection.HTML);
                                    retobj.SetData(DataFormats.Text, browser.Selection.Text);
                                    retobj.SetData(DataFormats.Serializable, jss.Serialize(datas));
                                    // Clipboard calls raise ExternalException when another process
                                    // holds the clipboard. That case is swallowed before e.Handled
                                    // is set, so the browser's own copy can still run.
                                    Clipboard.Clear();
                                    Clipboard.SetDataObject(retobj);
                                    e.Handled = true;
                                }
                                catch (System.Runtime.InteropServices.ExternalException)
                                { }
                            }
                        }
                    }
                }
            }
            catch
            { }

        }

        private void webControl_ShowContextMenu(object sender, Awesomium.Core.ContextMenuEventArgs e)
        {
            // The event is marked handled before anything else, so it stays handled even when the
            // catch below returns early.
            e.Handled = true;

            try
            {
                WebContextMenuInfo info = e.Info;

                // For a right-click on an image, the JSON list holds one 'img' entry whose content
                // is the local path of the image URL, and Forward is offered.
                if (info.MediaType == MediaType.Image)
                {
                    string aa = e.Info.SourceURL.LocalPath;
                    FileInfo fi = new FileInfo(aa);

                    itemSave.Visibility = Visibility.Collapsed;

                    JavaScriptSerializer jss = new JavaScriptSerializer();
                    List<SerializableClass> datas = new List<SerializableClass>();
                    SerializableClass sbc = new SerializableClass();
                    sbc.ClassType = "img";
                    sbc.ClassContent = aa;
                    datas.Add(sbc);

                    // Tag carries the JSON from menu opening to the item click; the Copy and Save
                    // handlers clear it after use, while Forward leaves it.
                    browser.ContextMenu.Tag = jss.Serialize(datas);

                    itemForward.Visibility = Visibility.Visible;
                }
                else
                {
                    Awesomium.Core.Selection selection = browser.Selection;

                    // A non-blank selection is converted with the same rules as the Ctrl+C
                    // handler. A blank one hides all three items.
                    if (!string.IsNullOrWhiteSpace(selection.HTML))
                    {
                        var doc = new HtmlDocument();
                        doc.LoadHtml(browser.Selection.HTML);
                        var nl = doc.DocumentNode.ChildNodes;

                        JavaScriptSerializer jss = new JavaScriptSerializer();

                        List<SerializableClass> datas = new List<SerializableClass>();

                        if (nl != null && nl.Count<HtmlNode>() > 0)
                        {
                            HtmlNode preNode = null;

                            // Tag is cleared before conversion, so a value from an earlier
                            // right-click does not reach the item handlers when this selection
                            // produces no entries.
                            browser.ContextMenu.Tag = null;

                            foreach (var node in nl)
                            {
                                if (node.Name == "#text")
                                {
                                    SerializableClass sbc = new SerializableClass();
                                    sbc.ClassType = "text";
                                    sbc.ClassContent = HttpUtility.HtmlDecode(node.InnerHtml);

                                    if (datas.Count > 0 && preNode != node.ParentNode)
                                    {
                                        SerializableClass sbc_br = new SerializableClass();
                                        sbc_br.ClassType = "br";
                                        sbc_br.ClassContent = "";
                                        datas.Add(sbc_br);
                                    }
                                    datas.Add(sbc);
                                    preNode = node.ParentNode;
                                }
                                else if (node.Name == "img")
                                {
                                    var ImageClass = node.GetAttributeValue("class", "");
                                    if (ImageClass == "chat_content_image")
                                    {
                                        SerializableClass sbc = new SerializableClass();
                                        sbc.ClassType = "img";
                                        sbc.ClassContent = node.GetAttributeValue("src", "");
                                        if (datas.Count > 0 && preNode != node.ParentNode)
                                        {
                                            SerializableClass sbc_br = new SerializableClass();
                                            sbc_br.ClassType = "br";
                                            sbc_br.ClassContent = "";
                                            datas.Add(sbc_br);
                                        }
                                        datas.Add(sbc);
                                        preNode = node.ParentNode;
                                    }
                                }
                                else if (node.Name == "br")
                                {
                                    SerializableClass sbc = new SerializableClass();
                                    sbc.ClassType = "br";
                                    sbc.ClassContent = "";

                                    if (datas.Count > 0 && preNode != node.ParentNode)
                                    {
                                        SerializableClass sbc_br = new SerializableClass();
                                        sbc_br.ClassType = "br";
                                        sbc_br.ClassContent = "";
                                        datas.Add(sbc_br);
                                    }
                                    datas.Add(sbc);
                                    preNode = node.ParentNode;
                                }
                                else if (node.Name == "div")
                                {
                                    var divClass = node.GetAttributeValue("class", "");
                                    if (divClass == "chat_content_url")
                                    {
                                        int count = datas.Count;
                                        getDivNode(datas, node);
                                        if (datas.Count > count && count > 0 && preNode != node.ParentNode)
                                        {
                                            SerializableClass sbc_br = new SerializableClass();
                                            sbc_br.ClassType = "br";
                                            sbc_br.ClassContent = "";
                                            datas.Add(sbc_br);
                                        }
                                        preNode = node.ParentNode;
                                    }
                                    else
                                    {
                                        int count = datas.Count;
                                        parseDiv(datas, node);
                                        if (datas.Count > count && count > 0)
                                        {
                                            SerializableClass sbc_br = new SerializableClass();
                                            sbc_br.ClassType = "br";
                                            sbc_br.ClassContent = "";
                                            datas.Insert(count, sbc_br);
                                        }
                                        preNode = node.ParentNode;
                                    }
                                }
                            }
                            if (datas.Count > 0)
                            {
                                browser.ContextMenu.Tag = jss.Serialize(datas);

                                // Forward is offered only when the selection reduces to exactly
                                // one entry, such as a single text run or a single image; Copy is
                                // shown whenever there is at least one entry.
                                if (datas.Count == 1)
                                {
                                    itemForward.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    itemForward.Visibility = Visibility.Collapsed;
                                }

                                itemCopy.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                itemCopy.Visibility = Visibility.Collapsed;
                                itemForward.Visibility = Visibility.Collapsed;
                            }
                        }
                         
                        itemSave.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        itemCopy.Visibility = Visibility.Collapsed;
                        itemSave.Visibility = Visibility.Collapsed;
                        itemForward.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch { return; }
            // When ShowMultipleMenu is assigned, the WPF menu is never opened here: the host is
            // told only if Copy would be visible, and otherwise nothing is shown. Without that
            // callback, the built menu opens with the item visibility chosen above.
            if (ShowMultipleMenu != null)
            {
                if (itemCopy.Visibility == Visibility.Visible)
                {
                    ShowMultipleMenu();
                }
                return;
            }
            browser.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Climbs parent links until it reaches a node with no parent, the '#document' node, or a
        /// div whose class is exactly 'chat_content_self' or 'chat_content', and returns that node.
        /// </summary>
        private HtmlNode getRootParent(HtmlNode node)
        {
            if (node.ParentNode == null)
                return node;
            else if (node.ParentNode.Name == "#document")
                return node.ParentNode;
            else if (node.ParentNode.Name == "div")
            {
                string s = node.ParentNode.GetAttributeValue("class", "");
                if (s == "chat_content_self" || s == "chat_content")
                    return node.ParentNode;
            }
            return getRootParent(node.ParentNode);
        }

        /// <summary>
        /// Walks the subtree recursively. The first node on a path whose contenttype attribute
        /// equals 'msg' is handed whole to getDivNode, and its children are not visited again here.
        /// Nodes without that attribute add nothing themselves, so only content under a 'msg' node
        /// is collected.
        /// </summary>
        private void parseDiv(List<SerializableClass> sbcList, HtmlNode div)
        {
            string divstrategy = div.GetAttributeValue("contenttype", "");
            if (divstrategy == "msg")
            {
                getDivNode(sbcList, div);
                return;
            }
            if (div.ChildNodes != null)
            {
                foreach (HtmlNode node in div.ChildNodes)
                {
                    parseDiv(sbcList, node);
                }
            }
        }
        /// <summary>
        /// Visits every descendant in document order and appends text, chat images and br entries
        /// with no separators, so text nested in spans is picked up too. Nested 'chat_content_url'
        /// divs are walked through, but any other nested div returns at once, and nothing after it
        /// in document order is collected.
        /// </summary>
        private void getDivNode(List<SerializableClass> sbcList, HtmlNode div)
        {
            var eleNode = div.Descendants();
            if (eleNode != null && eleNode.Count<HtmlNode>() > 0)
            {
                foreach (var node in eleNode)
                {
                    if (node.Name == "#text")
                    {
                        SerializableClass sbc = new SerializableClass();
                        sbc.ClassType = "text";
                        sbc.ClassContent = HttpUtility.HtmlDecode(node.InnerHtml);
                        sbcList.Add(sbc);
                    }
                    else if (node.Name == "img")
                    {
                        var ImageClass = node.GetAttributeValue("class", "");
                        if (ImageClass == "chat_content_image")
                        {
                            SerializableClass sbc = new SerializableClass();
                            sbc.ClassType = "img";
                            sbc.ClassContent = node.GetAttributeValue("src", "");
                            sbcList.Add(sbc);
                        }
                    }
                    else if (node.Name == "br")
                    {
                        SerializableClass sbc = new SerializableClass();
                        sbc.ClassType = "br";
                        sbc.ClassContent = "";
                        sbcList.Add(sbc);
                    }
                    else if (node.Name == "div")
                    {
                        var divClass = node.GetAttributeValue("class", "");
                        if (divClass != "chat_content_url")
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new ContextMenu with Copy, Save and Forward items and assigns it to
        /// browser.ContextMenu. Each item carries a normal icon and a hover icon, both 12 by 12 and
        /// loaded from pack URIs in the WebChartLibrary assembly, and its MouseEnter and MouseLeave
        /// handlers swap between them.
        /// </summary>
        private void createContext()
        {
            ContextMenu cm = new ContextMenu();

            itemCopy = new MenuItem();
            BitmapImage bi3 = new BitmapImage();
            bi3.BeginInit();
            bi3.UriSource = new Uri("pack://application:,,,/WebChartLibrary;component/Images/右键复制 (1).png", UriKind.RelativeOrAbsolute);
            bi3.EndInit();
            imageCopy1 = new Image();
            imageCopy1.Source = bi3;
            imageCopy1.Height = 12;
            imageCopy1.Width = 12;

            BitmapImage bi2 = new BitmapImage();
            bi2.BeginInit();
            bi2.UriSource = new Uri("pack://application:,,,/WebChartLibrary;component/Images/右键复制 (2).png", UriKind.RelativeOrAbsolute);
            bi2.EndInit();
            imageCopy2 = new Image();
            imageCopy2.Source = bi2;
            imageCopy2.Height = 12;
            imageCopy2.Width = 12;

            itemCopy.Icon = imageCopy1;
            itemCopy.Header = "复制";
            cm.Items.Add(itemCopy);
            itemCopy.Click += itemCopy_Click;
            itemCopy.MouseEnter += itemCopy_MouseEnter;
            itemCopy.MouseLeave += itemCopy_MouseLeave;

            itemSave = new MenuItem();
            itemSave.Header = "保存";

            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri("pack://application:,,,/WebChartLibrary;component/Images/右键保存 (1).png", UriKind.RelativeOrAbsolute);
            bi.EndInit();
            imageSave1 = new Image();
            imageSave1.Source = bi;
            imageSave1.Height = 12;
            imageSave1.Width = 12;

            BitmapImage bi1 = new BitmapImage();
            bi1.BeginInit();
            bi1.UriSource = new Uri("pack://application:,,,/WebChartLibrary;component/Images/右键保存 (2).png", UriKind.RelativeOrAbsolute);
            bi1.EndInit();
            imageSave2 = new Image();
            imageSave2.Source = bi1;
            imageSave2.Height = 12;
            imageSave2.Width = 12;

            itemSave.Icon = imageSave1;
            cm.Items.Add(itemSave);
            itemSave.Click += itemSave_Click;

            itemSave.MouseEnter += itemSave_MouseEnter;
            itemSave.MouseLeave += itemSave_MouseLeave;

            itemForward = new MenuItem();

            BitmapImage bi4 = new BitmapImage();
            bi4.BeginInit();
            bi4.UriSource = new Uri("pack://application:,,,/WebChartLibrary;component/Images/右键转发_03.png", UriKind.RelativeOrAbsolute);
            bi4.EndInit();
            imageForward1 = new Image();
            imageForward1.Source = bi4;
            imageForward1.Height = 12;
            imageForward1.Width = 12;

            BitmapImage bi5 = new BitmapImage();
            bi5.BeginInit();
            bi5.UriSource = new Uri("pack://application:,,,/WebChartLibrary;component/Images/右键转发_05.png", UriKind.RelativeOrAbsolute);
            bi5.EndInit();
            imageForward2 = new Image();
            imageForward2.Source = bi5;
            imageForward2.Height = 12;
            imageForward2.Width = 12;

            itemForward.Icon = imageForward1;
            itemForward.Header = "转发";
            itemForward.Click += itemForward_Click;
            itemForward.MouseEnter += itemForward_MouseEnter;
            itemForward.MouseLeave += itemForward_MouseLeave;

            cm.Items.Add(itemForward);

            browser.ContextMenu = cm;
        }

        /// <summary>
        /// Created in createContext. webControl_ShowContextMenu sets their Visibility on every
        /// right-click, and that visibility decides what the menu or ShowMultipleMenu sees.
        /// </summary>
        private MenuItem itemCopy;
        private MenuItem itemSave;
        private MenuItem itemForward;
        /// <summary>
        /// Icon pairs: the image ending in 1 is shown normally and the one ending in 2 while the
        /// pointer is over the item.
        /// </summary>
        private Image imageCopy1;
        private Image imageCopy2;
        private Image imageSave1;
        private Image imageSave2;
        private Image imageForward1;
        private Image imageForward2;

        /// <summary>
        /// With a JSON string in Tag, copies the selection HTML and text plus that JSON under
        /// Serializable, then clears Tag in finally. With Tag null it copies HTML and text only and
        /// swallows any error.
        /// </summary>
        private void itemCopy_Click(object sender, RoutedEventArgs e)
        {
            if (browser.ContextMenu.Tag != null)
            {
                string data = null;
                try
                {
                    // A Tag that is not a string throws InvalidCastException here; the catch
                    // resets Tag and leaves data null, so nothing is copied.
                    data = (string)browser.ContextMenu.Tag;
                }
                catch
                {
                    browser.ContextMenu.Tag = null;
                }
                if (data == null)
                    return;
                try
                {
                    DataObject retobj = new DataObject();
                    // HTML and text are read from the browser's selection at click time, while the
                    // Serializable part is the JSON captured when the menu opened.
                    retobj.SetData(DataFormats.Html, browser.Selection.HTML);
                    retobj.SetData(DataFormats.Text, browser.Selection.Text);
                    retobj.SetData(DataFormats.Serializable, data);
                    Clipboard.Clear();
                    Clipboard.SetDataObject(retobj);

                }
                catch (System.Runtime.InteropServices.ExternalException)
                {
                }
                finally
                {
                    browser.ContextMenu.Tag = null;
                }
            }
            else
            {
                try
                {
                    DataObject retobj = new DataObject();
                    retobj.SetData(DataFormats.Html, browser.Selection.HTML);
                    retobj.SetData(DataFormats.Text, browser.Selection.Text);
                    Clipboard.Clear();
                    Clipboard.SetDataObject(retobj);
                }
                catch
                { }
            }
        }

        private void itemCopy_MouseEnter(object sender, MouseEventArgs e)
        {
            itemCopy.Icon = imageCopy2;
        }

        private void itemCopy_MouseLeave(object sender, MouseEventArgs e)
        {
            itemCopy.Icon = imageCopy1;
        }

        /// <summary>
        /// Loads the first JSON entry's content as an image URI, asks for a target file, copies the
        /// decoded pixels into a 32-bit premultiplied ARGB GDI+ bitmap and saves it. Tag is cleared
        /// in finally even when loading or saving throws.
        /// </summary>
        private void itemSave_Click(object sender, RoutedEventArgs e)
        {
            string data = null;
            try
            {
                data = (string)browser.ContextMenu.Tag;
            }
            catch
            {
                browser.ContextMenu.Tag = null;
            }
            if (data == null)
                return;

            JavaScriptSerializer jss = new JavaScriptSerializer();
            try
            {
                List<SerializableClass> datas = jss.Deserialize<List<SerializableClass>>(data);
                if (datas != null && datas.Count > 0)
                {
                    BitmapImage ImageSource = new BitmapImage();
                    ImageSource.BeginInit();
                    // On the image right-click path ClassContent is a local file path;
                    // UriKind.RelativeOrAbsolute lets an absolute path parse as a file URI.
                    ImageSource.UriSource = new Uri(datas[0].ClassContent, UriKind.RelativeOrAbsolute);
                    ImageSource.EndInit();

                    if (ImageSource != null)
                    {
                        SaveFileDialog saveFile = new SaveFileDialog();
                        saveFile.Title = "保存";
                        saveFile.Filter = "png|*.png";
                        // The default name is DateTime.Now.Ticks followed by '.png', so saves made
                        // a tick apart get different names.
                        saveFile.FileName = string.Format("{0}.png", DateTime.Now.Ticks);
                        if (saveFile.ShowDialog() == true)
                        {
                            Size containerSize = new Size(ImageSource.Width, ImageSource.Height);

                            var bmp = new System.Drawing.Bitmap(ImageSource.PixelWidth, ImageSource.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                            var data1 = bmp.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bmp.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                            // Int32Rect.Empty copies the whole image into the locked GDI+ buffer,
                            // sized as height times stride. Example: a 100 by 50 pixel image at 4
                            // bytes per pixel has a stride of 400 and a buffer of 20000 bytes.
                            ImageSource.CopyPixels(Int32Rect.Empty, data1.Scan0, data1.Height * data1.Stride, data1.Stride);
                            bmp.UnlockBits(data1);

                            bmp.Save(saveFile.FileName);
                            bmp.Dispose();
                        }
                    }
                }
            }
            finally
            {
                browser.ContextMenu.Tag = null;
            }
        }

        private void itemSave_MouseEnter(object sender, MouseEventArgs e)
        {
            itemSave.Icon = imageSave2;
        }

        private void itemSave_MouseLeave(object sender, MouseEventArgs e)
        {
            itemSave.Icon = imageSave1;
        }

        /// <summary>
        /// Passes the JSON from Tag to ForwardMethod; unlike Copy and Save, it does not clear Tag.
        /// </summary>
        private void itemForward_Click(object sender, RoutedEventArgs e)
        {
            string data = null;
            try
            {
                data = (string)browser.ContextMenu.Tag;
            }
            catch
            {
                browser.ContextMenu.Tag = null;
            }
            if (data == null)
                return;
            if (ForwardMethod != null)
                ForwardMethod(data);
        }

        private void itemForward_MouseEnter(object sender, MouseEventArgs e)
        {
            itemForward.Icon = imageForward2;
        }

        private void itemForward_MouseLeave(object sender, MouseEventArgs e)
        {
            itemForward.Icon = imageForward1;
        }

        /// <summary>
        /// Enter and leave make the same page script call; the guard skips it once the browser is
        /// disposed or while the page is not ready.
        /// </summary>
        private void browser_MouseEnter(object sender, MouseEventArgs e)
        {
            if (browser != null && browser.IsDocumentReady)
            {
                browser.ExecuteJavascript("scrollChange();");
            }
        }

        private void browser_MouseLeave(object sender, MouseEventArgs e)
        {
            if (browser != null && browser.IsDocumentReady)
            {
                browser.ExecuteJavascript("scrollChange();");
            }
        }

        /// <summary>
        /// True once the global jsobject exists on the current WebControl. UserControl_Unloaded
        /// resets it when that control is disposed, so a new browser gets the object again.
        /// </summary>
        bool bInit = false;
        /// <summary>
        /// Creates the page global named 'jsobject' once and passes it to the given UserJSObject,
        /// which hooks notify. Later calls do nothing, even with a different UserJSObject, until
        /// bInit is reset.
        /// </summary>
        public void LoadJs(DrariBex.Core.Helpers.UserJSObject jsobj)
        {
            if (!bInit)
            {
                var jsObj = (JSObject)browser.CreateGlobalJavascriptObject("jsobject");
                jsobj.BindObj(jsObj);
                bInit = true;
            }
        }
       
        /// <summary>
        /// 页面回调交给本控件分发：文档就绪时绑定 jsobject
        /// </summary>
        public void SetJsHandle()
        {
            // Each call builds a new UserJSObject and subscribes JsHandle_Notify. It binds at once
            // if the page is ready; otherwise browser_DocumentReady binds it later.
            jsHandle = new UserJSObject();
            jsHandle.JsNotify += JsHandle_Notify;
            if (browser != null && browser.IsDocumentReady)
            {
                LoadJs(jsHandle);
            }
        }

        /// <summary>
        /// 页面的 jsobject.notify：“消息id_动作”，按动作交给对应的回调
        /// </summary>
        private void JsHandle_Notify(string obj)
        {
            // Empty strings are ignored, and a string that matches none of the checks below is
            // dropped without a callback.
            if (string.IsNullOrEmpty(obj))
            {
                return;
            }
            // Exact strings are tested first; 'moreMessage' and 'scrollToRead' are passed on
            // unchanged.
            if (obj == "moreMessage")
            {
                CallBack(GetMoreMessage, obj);
                return;
            }
            if (obj == "scrollToRead")
            {
                CallBack(ScrollToRead, obj);
                return;
            }
            // 'ScrollPos_120' gives His_ScrollPos the string '120'.
            if (obj.StartsWith("ScrollPos_"))
            {
                CallBack(His_ScrollPos, obj.Substring("ScrollPos_".Length));
                return;
            }
            // Infix checks run before the suffix table, so a URL that ends in a suffix such as
            // '_Timeout' still goes to UrlClick. index > 0 requires at least one character before
            // '_Url_'; '42_Url_xyz_1' gives UrlClick 'xyz_1', the text after the first match.
            int index = obj.IndexOf("_Url_");
            if (index > 0)
            {
                CallBack(UrlClick, obj.Substring(index + "_Url_".Length));
                return;
            }
            // '7_Header_x' gives ShowHeaderMenu '7', the text before the first '_Header_'.
            index = obj.IndexOf("_Header_");
            if (index > 0)
            {
                CallBack(ShowHeaderMenu, obj.Substring(0, index));
                return;
            }
            // Suffixes are tried in array order and the first match wins, so '_Image_Timeout' must
            // stay ahead of '_Timeout', which it also ends with: '42_Image_Timeout' calls
            // ImageReDownload with '42', not MsgReSend. The array is rebuilt on each call from the
            // current delegate fields, so reassigned actions take effect at once.
            var handles = new KeyValuePair<string, Action<string>>[]
            {
                new KeyValuePair<string, Action<string>>("_Image_Timeout", ImageReDownload),
                new KeyValuePair<string, Action<string>>("_RightImage", ShowMenu),
                new KeyValuePair<string, Action<string>>("_Menu", ShowMenu),
                new KeyValuePair<string, Action<string>>("_Image", Message_Click),
                new KeyValuePair<string, Action<string>>("_sound", Message_Click),
                new KeyValuePair<string, Action<string>>("_Click", Message_Click),
                new KeyValuePair<string, Action<string>>("_Timeout", MsgReSend),
                new KeyValuePair<string, Action<string>>("_UploadFileFail", FileReUpload),
                new KeyValuePair<string, Action<string>>("_downloadfile", DownloadFile),
                new KeyValuePair<string, Action<string>>("_opfile", OpenFile),
                new KeyValuePair<string, Action<string>>("_opfolder", OpenFolder),
                new KeyValuePair<string, Action<string>>("_cancel", CancleDownload),
                new KeyValuePair<string, Action<string>>("_savetoSkyDrive", OpenSkyDrive),
                new KeyValuePair<string, Action<string>>("_WithDrawAndEdit", WithDrawAndEdit),
                new KeyValuePair<string, Action<string>>("_CharWith", CharWith),
                new KeyValuePair<string, Action<string>>("_WhoMissed", ShowWhoMissedMsg),
                new KeyValuePair<string, Action<string>>("_BeforeAfter", His_BeforeAfter)
            };
            foreach (var handle in handles)
            {
                if (obj.EndsWith(handle.Key))
                {
                    // The id is the string minus the matched suffix; '42_opfile' becomes '42' for
                    // OpenFile.
                    CallBack(handle.Value, obj.Substring(0, obj.Length - handle.Key.Length));
                    return;
                }
            }
        }

        /// <summary>
        /// Null actions are skipped, so a host need only assign the callbacks it uses.
        /// </summary>
        private static void CallBack(Action<string> action, string value)
        {
            if (action != null)
            {
                action(value);
            }
        }

        /// <summary>
        /// 多选：显示或隐藏每条消息前的勾选框（隐藏时取消勾选）
        /// </summary>
        public void SetCheckBoxVisible(bool isVisible)
        {
            if (browser != null && browser.IsDocumentReady)
            {
                // The doubled braces are string.Format escapes for the script's own braces. Every
                // element with class 'chat_check' gets display 'inline' or 'none' and is unchecked
                // in both cases.
                browser.ExecuteJavascript(string.Format("var checks=document.getElementsByClassName('chat_check');for(var i=0;i<checks.length;i++){{checks[i].style.display='{0}';checks[i].checked=false;}}", isVisible ? "inline" : "none"));
            }
        }

        /// <summary>
        /// 复制页面中选中的内容
        /// </summary>
        public void CopySelectContent()
        {
            // Passes null event args, which itemCopy_Click does not read. A JSON Tag left by a
            // right-click is used and cleared; otherwise only HTML and text are copied. Requires
            // the browser and its context menu to exist.
            itemCopy_Click(itemCopy, null);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Disposing the WebControl and resetting bInit lets the next Loaded bind jsobject on
            // the new browser. ForwardMethod is cleared, while the other callbacks and jsHandle
            // are kept for the next page.
            if (browser != null)
            {
                browser.Dispose();
                browser = null;
                bInit = false;
            }
            ForwardMethod = null;
        }
    }
}
