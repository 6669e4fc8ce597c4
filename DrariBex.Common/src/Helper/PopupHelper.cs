/*
 * Switches a WPF popup's native window between topmost and non-topmost Z-order.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace DrariBex.Common.Helper
{
    public static class PopupHelper
    {
        private const int HWND_TOPMOST = -1;
        private const int HWND_NOTOPMOST = -2;
        private const int SWP_NOACTIVATE = 16;

        public static void UpdateWindow(Popup pop, bool topmost)
        {
            try
            {
                // The popup's child gives the HwndSource of the popup window; when it has none
                // yet, the empty catch swallows the error and nothing changes.
                var hwnd = ((HwndSource)PresentationSource.FromVisual(pop.Child)).Handle;
                RECT win = new RECT();

                if (Win32API.GetWindowRect(hwnd, ref win))
                {
                    // Position is kept from GetWindowRect while the size comes from pop.Width and
                    // pop.Height; SWP_NOACTIVATE avoids taking focus.
                    Win32API.SetWindowPos(hwnd, topmost ? HWND_TOPMOST : HWND_NOTOPMOST,
                        win.Left, win.Top, (int)pop.Width, (int)pop.Height, SWP_NOACTIVATE);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
