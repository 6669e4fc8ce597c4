// Stand-in for Xilium.CefGlue.WPF (the WPF browser control of CefGlue, in the build this program used),
// which no registry serves. A plain stand-in: the control keeps the address it was given and raises
// LoadStart and LoadEnd for it; it renders nothing and runs no JavaScript.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Xilium.CefGlue.WPF
{
    public delegate void LoadStartEventHandler(object sender, LoadStartEventArgs e);

    public delegate void LoadEndEventHandler(object sender, LoadEndEventArgs e);

    public delegate void NewWindowEventHandler(string targetUrl, CancelEventArgs e);

    public delegate void ContextMenuShowEventHandler(object sender, string url);

    /// <summary>
    /// 开始加载页面事件的参数
    /// </summary>
    public class LoadStartEventArgs : EventArgs
    {
    }

    /// <summary>
    /// 页面加载完成事件的参数
    /// </summary>
    public class LoadEndEventArgs : EventArgs
    {
    }

    /// <summary>
    /// 浏览器控件：保存所给地址，导航时依次触发 LoadStart、LoadEnd
    /// </summary>
    public class WpfCefBrowser : ContentControl, IDisposable
    {
        public event LoadStartEventHandler LoadStart;

        public event LoadEndEventHandler LoadEnd;

        public event NewWindowEventHandler OnNewWindow;

        public event ContextMenuShowEventHandler OnContextMenuShow;

        public event Action<string, string, long> BeforceDownloaded;

        public WpfCefBrowser(bool flag)
        {
            Loaded += WpfCefBrowser_Loaded;
        }

        /// <summary>
        /// 控件加载后打开的地址
        /// </summary>
        public string StartUrl { get; set; }

        private string address;

        private void WpfCefBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            if (address == null && !string.IsNullOrEmpty(StartUrl))
            {
                NavigateTo(StartUrl);
            }
        }

        public void NavigateTo(string url)
        {
            address = url;
            if (LoadStart != null)
            {
                LoadStart(this, new LoadStartEventArgs());
            }
            if (LoadEnd != null)
            {
                LoadEnd(this, new LoadEndEventArgs());
            }
        }

        public void ExecuteJavaScript(string code, string url = null, int line = 0)
        {
        }

        public void SetZoomLevel(double zoomLevel)
        {
        }

        public void Dispose()
        {
        }
    }
}
