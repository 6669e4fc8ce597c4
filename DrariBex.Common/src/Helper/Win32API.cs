/*
 * Declares user32 functions called through P/Invoke for enumerating windows, reading and changing
 * window position and style, and registering system hot keys.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DrariBex.Common.Helper
{
    /// <summary>
    /// 调用的Windows API
    /// </summary>
    public static class Win32API
    {
        /// <summary>
        /// 枚举窗口的回调
        /// </summary>
        public delegate bool CallBack(int hwnd, int lParam);

        /// <summary>
        /// EnumWindows calls the CallBack once per top-level window, passing the second argument
        /// through as lParam; returning false from the callback stops the enumeration.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int EnumWindows(CallBack x, int y);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// lpRect is filled in place, so the caller passes its own RECT by ref and reads it after a
        /// true return.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);

        /// <summary>
        /// 注册系统热键
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, Keys vk);

        /// <summary>
        /// 注销系统热键
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
