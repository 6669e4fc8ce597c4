/*
 * Holds one app-wide list of popup windows. Nothing here adds entries or removes them.
 */
using System.Collections.Generic;
using System.Windows;

namespace DrariBex.Common
{
    /// <summary>
    /// 弹出窗口管理类
    /// </summary>
    public static class PopWindowManager
    {
        public static List<Window> AllPopWindows = new List<Window>();
    }
}
