// Stand-in for Xilium.CefGlue.WPF (the WPF browser control of CefGlue, in the build this program used),
// which no registry serves. Does the real work of its callers: the list of browser controls now open.
using System.Collections.Generic;

namespace Xilium.CefGlue.WPF
{
    /// <summary>
    /// 当前打开的浏览器控件列表
    /// </summary>
    public static class CefListManager
    {
        public static List<WpfCefBrowser> browserList = new List<WpfCefBrowser>();
    }
}
