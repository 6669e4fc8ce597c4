/*
 * Links a control to the window that hosts it, so that window can be found and closed. It also
 * keeps a static list of HostPopup windows shown through ShowHost, so CloseChildWindow can close
 * them all at once. A window leaves the list when it raises Closed.
 */
using System.Collections.Generic;
using System.Windows;

namespace DrariBex.Common
{
    /// <summary>
    /// 弹出窗口中的控件与其宿主窗口之间的操作
    /// </summary>
    public static class FrameworkElementEx
    {
        private static readonly List<Window> childWindows = new List<Window>();

        /// <summary>
        /// 控件所在的窗口（HostPopup/NormalPopup 放入控件时把自己记在 Tag 上）
        /// </summary>
        public static Window GetOwner(this FrameworkElement element)
        {
            return element.Tag as Window ?? Window.GetWindow(element);
        }

        /// <summary>
        /// 关闭控件所在的窗口
        /// </summary>
        public static void CloseOwner(this FrameworkElement element)
        {
            Window owner = GetOwner(element);
            if (owner != null)
            {
                owner.Close();
            }
        }

        /// <summary>
        /// 显示宿主窗口，并记下它以便统一关闭
        /// </summary>
        public static void ShowHost(this HostPopup hostPopup)
        {
            childWindows.Add(hostPopup);
            hostPopup.Closed += (s, e) => childWindows.Remove(hostPopup);
            hostPopup.Show();
        }

        /// <summary>
        /// 关闭所有显示中的宿主窗口（切换用户时）
        /// </summary>
        public static void CloseChildWindow()
        {
            // Loops over a copy because each Close raises Closed, whose handler removes the window
            // from childWindows; enumerating the list itself would fail on that change.
            foreach (Window window in childWindows.ToArray())
            {
                window.Close();
            }
        }
    }
}
