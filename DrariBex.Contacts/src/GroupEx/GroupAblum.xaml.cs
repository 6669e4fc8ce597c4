/*
 * Hosts a CEF browser in a WPF control to show a group's album page, with its own context menu for
 * copying or saving images and a list of downloads. Init builds the start URL and creates a cookie
 * manager whose completion callback hands off to AddViewMethod on the UI thread, which creates the
 * browser, wires its events and places it in grdWeb. The browser starts almost transparent behind
 * a busy indicator; after each page load, scrollbar CSS is injected, a DPI-based zoom is applied
 * and a background thread reveals the page 500 ms later. When the browser unloads it is disposed
 * and flagged as released, so the control's next Loaded event rebuilds it from the saved start
 * URL. Downloads started by the page go through a save dialog into the download view model that
 * serves as DataContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using SCM = DrariBex.Core.GardaVia.GardaViaUserManager;
using System.Windows.Media.Imaging;
using DrariBex.Core;
using System.Net;
using System.ComponentModel;
using Microsoft.Win32;

using Xilium.CefGlue;
using Xilium.CefGlue.WPF;
namespace DrariBex.Contacts.GroupEx
{
    /// <summary>
    /// GroupAblum.xaml 的交互逻辑
    /// </summary>
    public partial class GroupAblum : UserControl
    {
        /// <summary>
        /// The single browser instance; null until the cookie-manager callback has run, and null
        /// again after browser_Unloaded releases it.
        /// </summary>
        private WpfCefBrowser browser;
        /// <summary>
        /// Makes Init run once: later calls are ignored, so the start URL stays fixed at whatever
        /// the first call built.
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// Set by browser_Unloaded and read by GroupAblum_Loaded, which rebuilds the browser when
        /// the control is shown again.
        /// </summary>
        private bool browserReleased = false;

        /// <summary>
        /// Menu items and their icon pairs are all built in CreateContextMenu; each item swaps
        /// between its two images on mouse enter and leave.
        /// </summary>
        MenuItem itemCopy = null;
        MenuItem itemSave = null;

        Image imageCopy1 = null;
        Image imageCopy2 = null;

        Image imageSave1 = null;
        Image imageSave2 = null;

        /// <summary>
        /// Restyles the page's WebKit scrollbars; it is spliced between loadCssStrStart and
        /// loadCssStrEnd and injected after each page load.
        /// </summary>
        private string cssStr = @"
                        /*滚动条宽度*/  
                        ::-webkit-scrollbar {  
                        width: 10px;  
                        height: 10px;
                        }  
   
                        /* 轨道样式 */  
                        ::-webkit-scrollbar-track {  
                        background-color: #FFFFFF; 
                        }  
   
                        /* Handle样式 */  
                        ::-webkit-scrollbar-thumb {  
                        border-radius: 10px;  
                        background: rgba(0,0,0,0.2);   
                        }  
  
                        /*当前窗口未激活的情况下*/  
                        ::-webkit-scrollbar-thumb:window-inactive {  
                        background: rgba(0,0,0,0.1);   
                        }  
  
                        /*hover到滚动条上*/  
                        ::-webkit-scrollbar-thumb:vertical:hover{  
                        background-color: rgba(0,0,0,0.3);  
                        } 
                        ::-webkit-scrollbar-thumb:horizontal:hover{  
                        background-color: rgba(0,0,0,0.3);  
                        }   
                        /*滚动条按下*/  
                        ::-webkit-scrollbar-thumb:vertical:active{  
                        background-color: rgba(0,0,0,0.7);  
                        }
                        ::-webkit-scrollbar-thumb:horizontal:active{  
                        background-color: rgba(0,0,0,0.7);  
                        }";

        /// <summary>
        /// Adds a style element with id clientCss only when none exists, so repeated LoadEnd events
        /// on one document do not stack styles. The CSS goes straight into a double-quoted
        /// JavaScript literal, so it must contain no double quotes or backslashes, and
        /// browser_LoadEnd strips its line breaks.
        /// </summary>
        private string loadCssStrStart = @"var findref = document.getElementById(""clientCss"");
                            if(!findref){
                            var fileref = document.createElement('style');
                            fileref.setAttribute(""type"",""text/css"");
                            fileref.setAttribute(""id"",""clientCss"");
                            fileref.innerHTML=""";
        /// <summary>
        /// Closes the string literal and appends the style to head, still inside the if block.
        /// </summary>
        private string loadCssStrEnd = @""";
                            document.getElementsByTagName(""head"")[0].appendChild(fileref);}";
        /// <summary>
        /// Empty until Init; reused by AddViewMethod, the refresh button and the rebuild after
        /// unload.
        /// </summary>
        private string startUrl = "";
        /// <summary>
        /// Its CreatComplete event leads to the browser being built; AddViewMethod calls ClearEvent
        /// on it once the browser is in place.
        /// </summary>
        private MyCefCompletionCallback cefCompletionCallback = new MyCefCompletionCallback();
        private WebDownloadViewModel downlistVM = new WebDownloadViewModel();
        /// <summary>
        /// Replaced by a new instance in CreateContextMenu; its Tag carries the right-clicked image
        /// URL to both click handlers.
        /// </summary>
        private ContextMenu Image_ContextMenu = new ContextMenu();
        /// <summary>
        /// CEF zoom level computed from the display scale in browser_Loaded and reapplied on each
        /// LoadEnd; stays 1 until then.
        /// </summary>
        private double zoomLevel = 1;
        public GroupAblum()
        {
            InitializeComponent();
            // Subscribed in the constructor so the handler is already attached when Init creates
            // the cookie manager.
            cefCompletionCallback.CreatComplete += new Action(cefCompletionCallback_CreatComplete);
            this.DataContext = downlistVM;
            this.Loaded += new RoutedEventHandler(GroupAblum_Loaded);
        }
        private void GroupAblum_Loaded(object sender, RoutedEventArgs e)
        {
            // The first browser comes from the cookie-manager callback, so this branch only runs
            // after browser_Unloaded has released one.
            if (browserReleased && browser == null)
            {
                browserReleased = false;
                AddViewMethod(startUrl);
            }
        }
        public void Init(string strGroupId, int ifieldId)
        {
            if (!isInit)
            {
                isInit = true;
                // Selects the album tab by appending "?tab=album" to the group space URL for page
                // 1.
                startUrl = GardaViaURLConfig.GetGroupSapceURL(strGroupId, ifieldId.ToString(), 1, true) + "?" + "tab=album";
                // Each logged-in user gets its own cache directory, named by the uid under the web
                // cache's glue folder.
                String strCefCacheDir = ApplicationDataCacheDir.WebCacheDir + @"\glue\" + SCM.GardaViaMnger.LoginInfo.fleafUid;
                // The returned manager is not kept; what matters is that completion is reported
                // through cefCompletionCallback.
                CefCookieManager cookieMgr = CefCookieManager.Create(strCefCacheDir ,false,cefCompletionCallback);             
            }
        }
        private delegate void AddViewDelegate(string url);
        /// <summary>
        /// WPF elements must be created on the UI thread, so the build is queued with BeginInvoke;
        /// any exception while scheduling is swallowed.
        /// </summary>
        private void cefCompletionCallback_CreatComplete()
        {
            try
            {
                AddViewDelegate avd = new AddViewDelegate(AddViewMethod);
                this.Dispatcher.BeginInvoke(avd, new object[] { startUrl });
            }
            catch
            {
            }
        }
        private void AddViewMethod(string url)
        {
            // Cookies in the global manager are deleted each time this runs, before the browser is
            // created or re-added.
            CefCookieManager cookieMgr = CefCookieManager.GetGlobal();
            cookieMgr.DeleteCookies();
            if (browser == null)
            {
                browser = new WpfCefBrowser(true);
                // Opacity 0.01 keeps the page effectively invisible behind the busy indicator
                // until ResetOpacity sets it to 1.
                browser.Opacity = 0.01;
                rbiLoader.IsBusy = true;
                browser.Unloaded += new RoutedEventHandler(browser_Unloaded);
                browser.LoadStart += new LoadStartEventHandler(browser_LoadStart);
                browser.OnNewWindow += new NewWindowEventHandler(browser_OnNewWindow);
                browser.LoadStart += new LoadStartEventHandler(browser_LoadStart);
                browser.Loaded += new RoutedEventHandler(browser_Loaded);
                browser.LoadEnd += new LoadEndEventHandler(browser_LoadEnd);
                browser.ContextMenuOpening += new ContextMenuEventHandler(browser_ContextMenuOpening);
                browser.OnContextMenuShow += new ContextMenuShowEventHandler(browser_OnContextMenuShow);
                CreateContextMenu();
                // Opening of this menu by WPF is suppressed in browser_ContextMenuOpening; it is
                // opened by hand from ShowContextMenuMethod.
                browser.ContextMenu = Image_ContextMenu;
            }
            // browser_Unloaded removes the instance from this shared list again.
            CefListManager.browserList.Add(browser);
            browser.StartUrl = url;
            grdWeb.Children.Add(browser);
            Grid.SetRow(browser, 0);
            cefCompletionCallback.ClearEvent();
        }
        private void CreateContextMenu()
        {
            //右键菜单
            Image_ContextMenu = new ContextMenu();
            //复制
            itemCopy = new MenuItem();
            itemCopy.Header = "复制";

            // UriSource is set between BeginInit and EndInit so the image loads with that source.
            BitmapImage bi_itemCopy1 = new BitmapImage();
            bi_itemCopy1.BeginInit();
            bi_itemCopy1.UriSource = new Uri(@"pack://application:,,,/DrariBex.Common;component/CustomResources/ChartView/右键复制 (1).png", UriKind.RelativeOrAbsolute);
            bi_itemCopy1.EndInit();
            this.imageCopy1 = new Image();
            this.imageCopy1.Source = bi_itemCopy1;
            this.imageCopy1.Height = 12;
            this.imageCopy1.Width = 12;

            BitmapImage bi_itemCopy2 = new BitmapImage();
            bi_itemCopy2.BeginInit();
            bi_itemCopy2.UriSource = new Uri(@"pack://application:,,,/DrariBex.Common;component/CustomResources/ChartView/右键复制 (2).png", UriKind.RelativeOrAbsolute);
            bi_itemCopy2.EndInit();
            this.imageCopy2 = new Image();
            this.imageCopy2.Source = bi_itemCopy2;
            this.imageCopy2.Height = 12;
            this.imageCopy2.Width = 12;


            // The first image is the resting icon; itemCopy_MouseEnter swaps in the second.
            itemCopy.Icon = imageCopy1;
            Image_ContextMenu.Items.Add(itemCopy);
            itemCopy.Click += new RoutedEventHandler(itemCopy_Click);
            itemCopy.MouseEnter += new System.Windows.Input.MouseEventHandler(itemCopy_MouseEnter);
            itemCopy.MouseLeave += new System.Windows.Input.MouseEventHandler(itemCopy_MouseLeave);

            //保存
            itemSave = new MenuItem();
            itemSave.Header = "保存";
            BitmapImage bi_itemSave1 = new BitmapImage();
            bi_itemSave1.BeginInit();
            bi_itemSave1.UriSource = new Uri(@"pack://application:,,,/DrariBex.Common;component/CustomResources/ChartView/右键保存 (1).png", UriKind.RelativeOrAbsolute);
            bi_itemSave1.EndInit();
            this.imageSave1 = new Image();
            this.imageSave1.Source = bi_itemSave1;
            this.imageSave1.Height = 12;
            this.imageSave1.Width = 12;

            BitmapImage bi_itemSave2 = new BitmapImage();
            bi_itemSave2.BeginInit();
            bi_itemSave2.UriSource = new Uri(@"pack://application:,,,/DrariBex.Common;component/CustomResources/ChartView/右键保存 (2).png", UriKind.RelativeOrAbsolute);
            bi_itemSave2.EndInit();
            this.imageSave2 = new Image();
            this.imageSave2.Source = bi_itemSave2;
            this.imageSave2.Height = 12;
            this.imageSave2.Width = 12;


            itemSave.Icon = imageSave1;
            Image_ContextMenu.Items.Add(itemSave);
            itemSave.Click += new RoutedEventHandler(itemSave_Click);
            itemSave.MouseEnter += new System.Windows.Input.MouseEventHandler(itemSave_MouseEnter);
            itemSave.MouseLeave += new System.Windows.Input.MouseEventHandler(itemSave_MouseLeave);
        }
        /// <summary>
        /// Downloads the image synchronously on the UI thread from the URL stored in the menu Tag,
        /// decodes it with System.Drawing and puts it on the Windows Forms clipboard; any failure
        /// is only logged.
        /// </summary>
        private void itemCopy_Click(object sender,RoutedEventArgs e)
        {
            try
            {
                WebClient client = new WebClient();
                string url = (string)Image_ContextMenu.Tag;             
                byte[] bytes = client.DownloadData(url);
                MemoryStream ms = new MemoryStream(bytes);
                System.Drawing.Image img = System.Drawing.Image.FromStream(ms);
                System.Windows.Forms.Clipboard.SetImage(img);
                // Disposed only after SetImage has used the image and its stream.
                img.Dispose();
                ms.Dispose();
                client.Dispose();
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex.ToString());
            }
        }
        private void itemCopy_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            itemCopy.Icon = imageCopy2;
        }
        private void itemCopy_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            itemCopy.Icon = imageCopy1;
        }
        /// <summary>
        /// Offers a save dialog named after the image URL, then downloads the full URL
        /// asynchronously to the chosen path.
        /// </summary>
        private void itemSave_Click(object sender,RoutedEventArgs e)
        {
            try
            {
                WebClient client = new WebClient();
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
                string url = (string)Image_ContextMenu.Tag;
               
                string curl = url;
                // The query is cut so the name comes from the path alone: a URL ending in
                // /b.jpg?w=100 gives b.jpg and extension .jpg.
                if (url.Contains("?"))
                {
                    curl = url.Remove(url.IndexOf("?")); 
                }
                string savename = Path.GetFileName(curl);
                string extension = Path.GetExtension(savename);
               
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.FileName = savename;
                // Without an extension no filter is set.
                if (!string.IsNullOrWhiteSpace(extension))
                {
                    sfd.Filter = "文件类型(*" + extension + ")|*" + extension;
                }
                bool? b_ShowDialog = sfd.ShowDialog(Application.Current.MainWindow);
                if (b_ShowDialog == true)
                {
                    savename = sfd.FileName;
                    // The original URL, query included, is downloaded;
                    // client_DownloadFileCompleted disposes the client afterwards.
                    client.DownloadFileAsync(new Uri(url, UriKind.RelativeOrAbsolute), savename);
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// No progress handling; the handler exists so the completion handler has something to
        /// detach.
        /// </summary>
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            
        }
        /// <summary>
        /// Detaching with new delegate instances works because delegates compare equal by target
        /// and method; the client is then disposed.
        /// </summary>
        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if ((sender as WebClient) != null)
            {
                WebClient client = sender as WebClient;
                client.DownloadProgressChanged -= new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                client.DownloadFileCompleted -= new AsyncCompletedEventHandler(client_DownloadFileCompleted);
                client.CancelAsync();
                client.Dispose();
            }
        }
        private void itemSave_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            itemSave.Icon = imageSave2;
        }
        private void itemSave_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            itemSave.Icon = imageSave1;
        }
        /// <summary>
        /// Marks the event handled so WPF does not show the menu on every right click.
        /// </summary>
        private void browser_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
        }
        private delegate void ShowContextMenuDelegate(string url);
        /// <summary>
        /// An empty URL means no image was under the pointer, so no menu appears; otherwise opening
        /// is queued on the UI thread.
        /// </summary>
        private void browser_OnContextMenuShow(object sender, string url)
        {
            if (!string.IsNullOrWhiteSpace(url))
            {
                ShowContextMenuDelegate scmd = new ShowContextMenuDelegate(ShowContextMenuMethod);
                this.Dispatcher.BeginInvoke(scmd, new object[] { url } );
            }
        }
        private void ShowContextMenuMethod(string url)
        {
            // Tag is set before opening so the click handlers read this URL.
            Image_ContextMenu.Tag = url;
            Image_ContextMenu.IsOpen = true;
        }
        /// <summary>
        /// Download requests from the page, wired in browser_Loaded; both URL and file name are
        /// required. On confirmation an HttpDownloadModel with the reported total size joins
        /// downlistVM, the list shown in the download popup.
        /// </summary>
        private void browser_BeforceDownloaded(string url, string filename, long totalsize)
        {
            if ( !(string.IsNullOrWhiteSpace(filename) ||   string.IsNullOrWhiteSpace(url)) )
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                   {
                       SaveFileDialog sfd = new SaveFileDialog();
                       sfd.FileName = filename;
                       // Filter follows the suggested name, e.g. report.pdf gives a filter of
                       // *.pdf.
                       if (Path.HasExtension(filename))
                       {
                           string extension = Path.GetExtension(filename);
                           sfd.Filter = "文件类型(*" + extension + ")|*" + extension;
                       }        
                       bool? b = sfd.ShowDialog(Application.Current.MainWindow);
                       if (b == true)
                       {
                           filename = sfd.FileName;                       
                           HttpDownloadModel hdm = new HttpDownloadModel(url, filename);
                           hdm.TotalSize = totalsize;                      
                           downlistVM.AddDownloadItem(hdm);                         
                       }
                   }
                    ));
            }
        }
        /// <summary>
        /// Undoes WPF's DPI scaling and lets CEF scale instead. At 120 DPI, M11 is 1.25, so the
        /// element is shrunk by 1/1.25 = 0.8, and zoomLevel becomes log(1.25)/log(1.2) ≈ 1.22,
        /// since each CEF zoom step scales by 1.2.
        /// </summary>
        private void browser_Loaded(object sender, RoutedEventArgs e)
        {
            PresentationSource source = PresentationSource.FromVisual(browser);
            if (source != null)
            {
                Matrix InverseVisualTransform = source.CompositionTarget.TransformToDevice;
                ScaleTransform scaleRateTransform = new ScaleTransform(1 / InverseVisualTransform.M11, 1 / InverseVisualTransform.M22);
                if (scaleRateTransform.CanFreeze)
                {
                    // Frozen when possible so the transform is immutable.
                    scaleRateTransform.Freeze();
                }
                browser.LayoutTransform = scaleRateTransform;
                zoomLevel = Math.Log(InverseVisualTransform.M11) / Math.Log(1.2);

            }
            // Download prompts are wired here rather than at creation.
            browser.BeforceDownloaded += new Action<string, string, long>(browser_BeforceDownloaded);
        }
        private void browser_LoadEnd(object sender, LoadEndEventArgs e)
        {
            // Line breaks are removed because the CSS sits inside a JavaScript string literal,
            // which cannot span lines.
            string jsAddCssStr = (this.loadCssStrStart + this.cssStr + this.loadCssStrEnd).Replace("\r\n", "");
            browser.ExecuteJavaScript(jsAddCssStr);
            browser.SetZoomLevel(zoomLevel);
            // The delay runs on a separate thread so the UI thread is not blocked while waiting.
            Thread thread = new Thread(new ThreadStart(ResetOpacity));
            thread.Start();
        }
        private void ResetOpacity()
        {
            // After 500 ms, Invoke runs the reveal on the UI thread; the null check covers a
            // browser released during the wait.
            Thread.Sleep(500);
            this.Dispatcher.Invoke(new Action(() =>
                {
                    if (browser != null)
                        browser.Opacity = 1;
                    rbiLoader.IsBusy = false;
                }
                ));
        }
        /// <summary>
        /// Links that would open a new window load in this browser instead; Cancel is set only if
        /// NavigateTo did not throw.
        /// </summary>
        private void browser_OnNewWindow(string targetUrl, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                browser.NavigateTo(targetUrl);
                e.Cancel = true;
            }
            catch
            {
            }
        }
        private void browser_LoadStart(object sender, LoadStartEventArgs e)
        {
        }
        /// <summary>
        /// Blanks the page, unregisters, disposes and removes the browser, then flags it released
        /// so GroupAblum_Loaded can rebuild it.
        /// </summary>
        private void browser_Unloaded(object sender, RoutedEventArgs e)
        {
            cefCompletionCallback.ClearEvent();
            if (browser != null)
            {
                browser.NavigateTo("about:blank");
                if (CefListManager.browserList.Contains(browser))
                {
                    CefListManager.browserList.Remove(browser);
                }
                browser.Dispose();
                grdWeb.Children.Remove(browser);
                browser = null;
                browserReleased = true;
            }
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the album start URL.
            browser.NavigateTo(startUrl);
        }

        private void btnDownList_Click(object sender, RoutedEventArgs e)
        {
            // The popup is a resource of this control, shown above grdDown.
            Popup pop = this.FindResource("downlistPop") as Popup;
            if (pop != null)
            {
                pop.PlacementTarget = grdDown;
                pop.Placement = PlacementMode.Top;
                pop.IsOpen = true;
            }       
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                // The button lives in a download list item, so its DataContext is that item's
                // HttpDownloadModel.
                HttpDownloadModel hdm = btn.DataContext as HttpDownloadModel;
                hdm.OpenFolder();
            }
        }
    }
}
