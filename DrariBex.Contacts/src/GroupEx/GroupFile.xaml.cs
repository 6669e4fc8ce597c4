/*
 * Hosts a group's file library page in an embedded Chromium browser and keeps a list of downloads
 * the user starts from that page. Init builds the page URL and opens a per-user cookie store. When
 * that store is ready, the completion callback moves work onto the UI thread, where AddViewMethod
 * creates the browser and places it in the grid. After each page load, a scrollbar style sheet is
 * injected and the browser is revealed. When the browser is unloaded, it is torn down and Init is
 * allowed to run again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Windows.Resources;
using System.Windows.Media.Animation;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Threading;
using System.ComponentModel;
using Microsoft.Win32;
using Telerik.Windows.Controls;

using DrariBex.Common;
using Telerik.Windows.Controls.TreeView;
using DrariBex.Core;
using DrariBex.Contacts;
using Xilium.CefGlue.WPF;
using Xilium.CefGlue;
using DrariBex.Core.GardaVia;

namespace DrariBex.Contacts.GroupEx
{
  public partial class GroupFile : UserControl
  {
    /// <summary>
    /// Created lazily in AddViewMethod. It is set back to null in browser_Unloaded, so every use
    /// has to allow for null.
    /// </summary>
    private WpfCefBrowser browser;
    /// <summary>
    /// Set by Init and cleared by browser_Unloaded, so repeated Init calls do nothing until the
    /// browser has been torn down.
    /// </summary>
    private bool isInit;
    /// <summary>
    /// Style sheet for the page's scrollbars. It can sit inside the double-quoted JavaScript
    /// literal only because it contains no double quote and its line breaks are stripped in
    /// browser_LoadEnd.
    /// </summary>
    private string cssStr = "\r\n                        /*滚动条宽度*/  \r\n                        ::-webkit-scrollbar {  \r\n                        width: 10px;  \r\n                        height: 10px;\r\n                        }  \r\n   \r\n                        /* 轨道样式 */  \r\n                        ::-webkit-scrollbar-track {  \r\n                        background-color: #FFFFFF; \r\n                        }  \r\n   \r\n                        /* Handle样式 */  \r\n                        ::-webkit-scrollbar-thumb {  \r\n                        border-radius: 10px;  \r\n                        background: rgba(0,0,0,0.2);   \r\n                        }  \r\n  \r\n                        /*当前窗口未激活的情况下*/  \r\n                        ::-webkit-scrollbar-thumb:window-inactive {  \r\n                        background: rgba(0,0,0,0.1);   \r\n                        }  \r\n  \r\n                        /*hover到滚动条上*/  \r\n                        ::-webkit-scrollbar-thumb:vertical:hover{  \r\n                        background-color: rgba(0,0,0,0.3);  \r\n                        } \r\n                        ::-webkit-scrollbar-thumb:horizontal:hover{  \r\n                        background-color: rgba(0,0,0,0.3);  \r\n                        }   \r\n                        /*滚动条按下*/  \r\n                        ::-webkit-scrollbar-thumb:vertical:active{  \r\n                        background-color: rgba(0,0,0,0.7);  \r\n                        }\r\n                        ::-webkit-scrollbar-thumb:horizontal:active{  \r\n                        background-color: rgba(0,0,0,0.7);  \r\n                        }";
    /// <summary>
    /// Opening of the injected script. The script adds a style element with id clientCss only if
    /// one is not already present, so running it again on the same document adds nothing.
    /// </summary>
    private string loadCssStrStart = "var findref = document.getElementById(\"clientCss\");\r\n                            if(!findref){\r\n                            var fileref = document.createElement('style');\r\n                            fileref.setAttribute(\"type\",\"text/css\");\r\n                            fileref.setAttribute(\"id\",\"clientCss\");\r\n                            fileref.innerHTML=\"";
    private string loadCssStrEnd = "\";\r\n                            document.getElementsByTagName(\"head\")[0].appendChild(fileref);}";
    private string startUrl = "";
    /// <summary>
    /// A single callback instance serves every cookie-store creation this control starts.
    /// </summary>
    private MyCefCompletionCallback cefCompletionCallback = new MyCefCompletionCallback();
    /// <summary>
    /// Bound as the control's DataContext, so the download popup lists the items added in
    /// browser_BeforceDownloaded.
    /// </summary>
    private WebDownloadViewModel downlistVM = new WebDownloadViewModel();
    /// <summary>
    /// Stays 1 until browser_Loaded derives it from the monitor scale.
    /// </summary>
    private double zoomLevel = 1;
    public GroupFile()
    {
      this.InitializeComponent();
      // Subscribing here lets a completed cookie store create the view.
      this.cefCompletionCallback.CreatComplete += new Action(this.cefCompletionCallback_CreatComplete);
      this.DataContext = (object) this.downlistVM;
    }

    public void Init(string strGroupId, int ifieldId)
    {
      if (this.isInit)
        return;
      this.isInit = true;
      // Requests page type 2 and appends "?tab=lib" to open the library tab.
      this.startUrl = GardaViaURLConfig.GetGroupSapceURL(strGroupId, ifieldId.ToString(), 2, true)+"?tab=lib";
      // Removing before adding leaves exactly one subscription. Delegate.Remove ignores a handler
      // that is absent, and this restores the handler after ClearEvent has emptied the event.
      this.cefCompletionCallback.CreatComplete -= new Action(this.cefCompletionCallback_CreatComplete);
      this.cefCompletionCallback.CreatComplete += new Action(this.cefCompletionCallback_CreatComplete);
      // The cookie store is rooted in a folder named after the logged-in user. Its completion
      // reaches cefCompletionCallback_CreatComplete through the callback.
      CefCookieManager.Create(ApplicationDataCacheDir.WebCacheDir + "\\glue\\" + GardaViaUserManager.GardaViaMnger.LoginInfo.fleafUid, false, (CefCompletionCallback) this.cefCompletionCallback);
    }

    private void cefCompletionCallback_CreatComplete()
    {
      try
      {
        // The completion may not arrive on the UI thread, so creating the browser is queued to
        // this control's dispatcher. Any exception from queuing is swallowed.
        this.Dispatcher.BeginInvoke((Delegate) new GroupFile.AddViewDelegate(this.AddViewMethod), (object) this.startUrl);
      }
      catch
      {
      }
    }

    private void AddViewMethod(string url)
    {
      CefCookieManager global = CefCookieManager.GetGlobal((CefCompletionCallback) null);
      // Passing no URL and no cookie name asks CEF to delete every cookie in the global store
      // before the page loads.
      global.DeleteCookies((string) null, (string) null, (CefDeleteCookiesCallback) null);
      if (this.browser == null)
      {
        this.browser = new WpfCefBrowser(true);
        // Nearly invisible, with the busy indicator shown, until ResetOpacity runs after the load
        // ends.
        this.browser.Opacity = 0.01;
        this.rbiLoader.IsBusy = true;
        this.browser.Unloaded += new RoutedEventHandler(this.browser_Unloaded);
        this.browser.LoadStart += new LoadStartEventHandler(this.browser_LoadStart);
        this.browser.OnNewWindow += new NewWindowEventHandler(this.browser_OnNewWindow);
        this.browser.LoadStart += new LoadStartEventHandler(this.browser_LoadStart);
        this.browser.Loaded += new RoutedEventHandler(this.browser_Loaded);
        this.browser.LoadEnd += new LoadEndEventHandler(this.browser_LoadEnd);
        this.browser.ContextMenuOpening += new ContextMenuEventHandler(this.browser_ContextMenuOpening);
      }
      // Registers the browser in the shared list. browser_Unloaded removes it again.
      CefListManager.browserList.Add(this.browser);
      this.browser.StartUrl = url;
      this.grdWeb.Children.Add((UIElement) this.browser);
      Grid.SetRow((UIElement) this.browser, 0);
      // Dropping all handlers keeps later completions from adding the browser a second time. Init
      // subscribes again on its next real run.
      this.cefCompletionCallback.ClearEvent();
    }

    private void browser_ContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
      // Marking the event handled suppresses the WPF context menu over the page.
      e.Handled = true;
    }

    private void browser_BeforceDownloaded(string url, string filename, long totalsize)
    {
      // A download that has no file name or no URL is ignored.
      if (string.IsNullOrWhiteSpace(filename) || string.IsNullOrWhiteSpace(url))
        return;
      // The save dialog must run on the UI thread.
      Application.Current.Dispatcher.BeginInvoke((Action) (() =>
      {
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        saveFileDialog.FileName = filename;
        // For a name such as "a.pdf", the dialog's filter offers only *.pdf.
        if (Path.HasExtension(filename))
        {
          string extension = Path.GetExtension(filename);
          saveFileDialog.Filter = "文件类型(*" + extension + ")|*" + extension;
        }
	bool? nullable = saveFileDialog.ShowDialog((Window)Application.Current.MainWindow);
        bool flag;
        bool? nullable1;
        // Tracing the result: null takes the else branch with flag false, false takes the first
        // branch with flag false, and true gives flag true. The download is queued only when the
        // user pressed Save.
        if ((nullable.GetValueOrDefault() ? 0 : (nullable.HasValue ? 1 : 0)) != 0)
        {
          nullable1 = nullable;
          flag = false;
        }
        else
        {
          nullable1 = nullable;
          flag = nullable1.GetValueOrDefault();
        }
        if (!(flag && nullable1.HasValue))
          return;
        string fileName = saveFileDialog.FileName;
        // Queues a download of the page's URL to the path the user chose, carrying the size that
        // the page reported.
        HttpDownloadModel httpDownloadModel = new HttpDownloadModel(url, fileName);
        httpDownloadModel.TotalSize = totalsize;
        HttpDownloadModel model = httpDownloadModel;
        this.downlistVM.AddDownloadItem(model);
      }));
    }

    private void browser_Loaded(object sender, RoutedEventArgs e)
    {
      PresentationSource presentationSource = PresentationSource.FromVisual((Visual) this.browser);
      if (presentationSource != null)
      {
        Matrix transformToDevice = presentationSource.CompositionTarget.TransformToDevice;
        // At 150% display scaling, M11 is 1.5, so the scale factor is about 0.667. This undoes
        // WPF's DPI enlargement of the browser.
        ScaleTransform scaleTransform = new ScaleTransform(1.0 / transformToDevice.M11, 1.0 / transformToDevice.M22);
        if (scaleTransform.CanFreeze)
          scaleTransform.Freeze();
        this.browser.LayoutTransform = (Transform) scaleTransform;
        // Solves 1.2^level = M11. For a scale of 1.5, the level is ln1.5 / ln1.2 ≈ 2.22.
        this.zoomLevel = Math.Log(transformToDevice.M11) / Math.Log(1.2);
      }
      this.browser.BeforceDownloaded += new Action<string, string, long>(this.browser_BeforceDownloaded);
    }

    private void browser_LoadEnd(object sender, LoadEndEventArgs e)
    {
      // The JavaScript string literal cannot span lines, so all CRLFs are removed before the
      // script runs.
      string js = (this.loadCssStrStart + this.cssStr + this.loadCssStrEnd).Replace("\r\n", "");
      this.browser.ExecuteJavaScript(js, (string) null, 0);
      // A separate thread waits, so the UI thread is not blocked during the delay.
      new System.Threading.Thread(new System.Threading.ThreadStart(this.ResetOpacity)).Start();
    }

    private void ResetOpacity()
    {
      // Gives the injected style time to apply before the page is shown.
      System.Threading.Thread.Sleep(500);
      // Invoke waits for the UI thread. The null check covers a browser_Unloaded that ran during
      // the sleep, and the busy indicator is cleared in either case.
      this.Dispatcher.Invoke((Delegate) new System.Action((() =>
      {
        if (this.browser != null)
          this.browser.Opacity = 1.0;
        this.rbiLoader.IsBusy = false;
      })), new object[0]);
    }

    private void browser_OnNewWindow(string targetUrl, System.ComponentModel.CancelEventArgs e)
    {
      try
      {
        // Pages that try to open a new window load in this browser instead. If NavigateTo throws,
        // Cancel stays unset.
        this.browser.NavigateTo(targetUrl);
        e.Cancel = true;
      }
      catch
      {
      }
    }

    private void browser_LoadStart(object sender, LoadStartEventArgs e)
    {
    }

    private void browser_Unloaded(object sender, RoutedEventArgs e)
    {
      this.cefCompletionCallback.ClearEvent();
            if (this.browser == null)
                return;
            // Loads a blank page first, then removes, disposes and detaches the browser. Clearing
            // isInit lets the next Init build a fresh one.
            this.browser.NavigateTo("about:blank");
            if (CefListManager.browserList.Contains((WpfCefBrowser)this.browser))
                CefListManager.browserList.Remove((WpfCefBrowser)this.browser);
            this.browser.Dispose();
            this.grdWeb.Children.Remove((UIElement)this.browser);
            this.browser = null;
            this.isInit = false;
    }

    private void btnRefresh_Click(object sender, RoutedEventArgs e)
    {
      if (this.browser == null)
        return;
      // Reloads the start URL, not the page currently shown.
      this.browser.NavigateTo(this.startUrl);
    }

    private void btnDownList_Click(object sender, RoutedEventArgs e)
    {
            // The popup comes from resources and opens above grdDown. If the resource is not a
            // Popup, nothing happens.
            if (!(this.FindResource("downlistPop") is System.Windows.Controls.Primitives.Popup popup))
                return;
            popup.PlacementTarget = (UIElement)this.grdDown;
            popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            popup.IsOpen = true;
    }

    private void btnOpen_Click(object sender, RoutedEventArgs e)
    {
      // Each download row's button has its HttpDownloadModel as DataContext.
      if (!(sender is Button button))
        return;
      (button.DataContext as HttpDownloadModel).OpenFolder();
    }

    /// <summary>
    /// Signature used to queue AddViewMethod through Dispatcher.BeginInvoke.
    /// </summary>
    private delegate void AddViewDelegate(string url);
  }
}
