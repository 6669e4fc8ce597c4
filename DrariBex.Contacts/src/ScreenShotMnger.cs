/*
 * Registers a global screenshot hotkey on the main window and runs a screen capture when it fires.
 * StartKeyBoardHook reads the configured keys, registers hotkey id 7891 and hooks the window's
 * message loop. WndPrc posts callScreenShot to the dispatcher, but only while IsEnable is true.
 * callScreenShot opens at most one ScreenShotWindow at a time. When the capture window reports a
 * result, win_ClickAction either sends the image to an open chat with a current contact or copies
 * it to the clipboard and shows a ScreenTip. The static ScreenShot field is shared state: it is
 * cleared to allow the next capture.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using DrariBex.Common;
using DrariBex.Common.Helper;
using DrariBex.ScreenShot;
using DrariBex.DrariBexRemoteControl.Models;
using WCF = System.Windows.Forms;
using DrariBex.Core.SystemSetting;
using DrariBex.Core.XMessage;
using DrariBex.Core.Node;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;
using DrariBex.Core;

namespace DrariBex.Contacts
{
    public static class ScreenShotMnger
    {
        /// <summary>
        /// Handle of the window the hotkey was registered on; also used to choose the screen whose
        /// size scales the mouse coordinates.
        /// </summary>
        private static IntPtr hwnd;

        #region 模拟鼠标点击事件

        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void mouse_event(int flags, int dx, int dy, int dwData, int dwExtraInfo);
        [DllImport("User32")]
        public static extern void SetCursorPos(int x, int y); // 引用  
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="x">X坐标值</param>
            /// <param name="y">Y坐标值</param>
            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }

            public int X;
            public int Y;
        }

        /// <summary>
        /// 获取当前鼠标位置
        /// </summary>
        /// <param name="pt">包含鼠标位置的信息</param>
        /// <returns>true表示成功，false表示失败</returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern bool GetCursorPos(out POINT pt); // 引用 
        #endregion
        /// <summary>
        /// Non-null while a capture window is open; callScreenShot refuses to open another until it
        /// is reset to null.
        /// </summary>
        public static ScreenShotWindow ScreenShot = null;
        public static ScreenTip ScreentTip = null;

        static ScreenShotMnger()
        {
            // Hotkey presses are ignored until some caller sets IsEnable to true.
            IsEnable = false;
        }

        /// <summary>
        /// 热键是否启用
        /// </summary>
        public static bool IsEnable { get; set; }
        /// <summary>
        /// 开启自动截图监听
        /// </summary>
        public static void StartKeyBoardHook()
        {
            try
            {
                string Keys = XntSystemSetting.SysSetting.ToString();
                // With all three keys set, the hotkey is Ctrl+Alt plus SKey3. SKey1 and SKey2 only
                // need to be non-blank and are not parsed.
                if (!String.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey1) &&
                    !String.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey2) &&
                    !String.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey3))
                {
                    WCF.KeysConverter wcf = new WCF.KeysConverter();
                    WCF.Keys desk = (WCF.Keys)wcf.ConvertFromString(XntSystemSetting.SysSetting.Useful.SKey3);
                    hwnd = new WindowInteropHelper(Application.Current.MainWindow).Handle;
                    // The message hook and the Closed handler are attached only when registration
                    // succeeds.
                    if (Win32API.RegisterHotKey(hwnd, 7891, KeyModifiers.Control | KeyModifiers.Alt, desk))
                    {
                        //windows消息钩子
                        HwndSource.FromHwnd(hwnd).AddHook(WndPrc);
                        if (Application.Current.MainWindow != null)
                        {
                            Application.Current.MainWindow.Closed += MainWindow_Closed;
                        }
                    }
                }
                else if (!String.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey1) &&
                    !String.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey2) &&
                    String.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey3))
                {
                    // With only two keys set, SKey1's text picks the modifier: "ctrl" wins over
                    // "alt", and anything else gives no modifier. For example, SKey1 "Ctrl" and
                    // SKey2 "A" register Ctrl+A.
                    KeyModifiers ke = KeyModifiers.None;
                    if (XntSystemSetting.SysSetting.Useful.SKey1.ToLower().Contains("ctrl"))
                    {
                        ke = KeyModifiers.Control;
                    }
                    else if (XntSystemSetting.SysSetting.Useful.SKey1.ToLower().Contains("alt"))
                    {
                        ke = KeyModifiers.Alt;
                    }
                    WCF.KeysConverter wcf = new WCF.KeysConverter();
                    WCF.Keys desk = (WCF.Keys)wcf.ConvertFromString(XntSystemSetting.SysSetting.Useful.SKey2);
                    hwnd = new WindowInteropHelper(Application.Current.MainWindow).Handle;
                    if (Win32API.RegisterHotKey(hwnd, 7891, ke, desk))
                    {
                        //windows消息钩子
                        HwndSource.FromHwnd(hwnd).AddHook(WndPrc);
                        if (Application.Current.MainWindow != null)
                        {
                            Application.Current.MainWindow.Closed += MainWindow_Closed;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, such as key text that KeysConverter cannot parse, is logged, and no
                // hotkey is registered.
                NewLog.Instance.WriteCommon_log("热键注册失败，原因如下：", e);
            }
        }

        /// <summary>
        /// Unregisters id 7891 from the current main window's handle, the same window
        /// StartKeyBoardHook registered on.
        /// </summary>
        public static void UnRegisterHotKey()
        {
            if (Application.Current.MainWindow != null)
            {
                Win32API.UnregisterHotKey(new WindowInteropHelper(Application.Current.MainWindow).Handle, 7891);
            }
        }
        static void MainWindow_Closed(object sender, EventArgs e)
        {
            if (Application.Current.MainWindow != null)
            {
                Win32API.UnregisterHotKey(new WindowInteropHelper(Application.Current.MainWindow).Handle, 7891);
            }
        }

        //过滤消息
        private static IntPtr WndPrc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The hotkey id arrives in wParam and is compared as text. The capture is posted with
            // BeginInvoke so the message hook returns at once.
            if (wParam.ToString() == "7891" && IsEnable)
            {
                Application.Current.Dispatcher.BeginInvoke(new CallScreenShot(callScreenShot));
            }

            // handled is left false and zero is returned, so the message keeps flowing to the
            // window's other handlers.
            return IntPtr.Zero;
        }

        private delegate void CallScreenShot();
        private static void callScreenShot()
        {
            if (ScreenShot == null)
            {
                ScreenShot = new ScreenShotWindow();
                // If taking the virtual-screen image fails, the field is reset so the next hotkey
                // press can try again.
                if (ScreenShot.InitImage(ScreenCapture.GetVirtualScreenImage()))
                {
                    WCF.Screen topScreen = WCF.Screen.FromHandle(hwnd);
                    Window desktopWindow = Application.Current.MainWindow;
                    // When the main window is active, a click is simulated just inside its
                    // top-left corner, and then the cursor is moved back.
                    if (desktopWindow != null && desktopWindow.IsActive)
                    {
                        POINT lpPoint;
                        GetCursorPos(out lpPoint);
                        // mouse_event absolute coordinates run from 0 to 65535 across the screen.
                        // For example, Left 99 on a 1920-wide screen gives (99 + 1) * 65535 / 1920
                        // = 3413.
                        mouse_event(0x8001, ((int)desktopWindow.Left + 1) * 65535 / topScreen.Bounds.Width, ((int)desktopWindow.Top + 1) * 65535 / topScreen.Bounds.Height, 0, 0);//鼠标移动到目标点 
                        mouse_event(0x0002, 0, 0, 0, 0);//鼠标按下
                        mouse_event(0x0004, 0, 0, 0, 0);//鼠标抬起
                        mouse_event(0x8001, lpPoint.X * 65535 / topScreen.Bounds.Width, lpPoint.Y * 65535 / topScreen.Bounds.Height, 0, 0);//鼠标移回原位置
                    }
                    
                    ScreenShot.ClickAction += win_ClickAction;
                    ScreenShot.Show();
                    ScreenShot.Activate();
                }
                else
                {
                    ScreenShot = null;
                }
            }
        }

        private static void win_ClickAction(int arg1, Bitmap arg2, Window arg3)
        {
            // Action code 0 with a bitmap delivers the image. Other codes only reach the cleanup
            // below.
            if (arg1 == 0 && arg2 != null)
            {
                // The first current contact whose chat view is open receives the image, and the
                // clipboard is skipped. Only person and group contacts are looked up, by the bare
                // JID of their id.
                if (ViewModel.CurrentContactViewModel.CurrentContactVM.CurrentContacts != null)
                {
                    foreach (ViewModel.CheckeMsgModel item in ViewModel.CurrentContactViewModel.CurrentContactVM.CurrentContacts)
                    {
                        NodeBase node = null;
                        if (item.MsgType == ViewModel.ContactType.GardaViaPerson)
                        {
                            node = GardaViaUserManager.GardaViaMnger.GetUser(XFMainConfig.GetJid(item.Id).Bare);
                        }
                        else if (item.MsgType == ViewModel.ContactType.GardaViaGroup)
                        {
                            node = GardaViaUserManager.GardaViaMnger.GetGroup(XFMainConfig.GetJid(item.Id).Bare);
                        }
                        if (node != null && node.GetChartView().IsViewOpen)
                        {
                            XMessageManager.MessageMnger.SendMsg_GetImageCapture(arg2);
                            // Detaching and clearing here lets the next hotkey press open a new
                            // capture window.
                            ScreenShot.ClickAction -= win_ClickAction;
                            ScreenShot = null;
                            return;
                        }
                    }
                }
                
                // The main window is brought forward unless it is minimized.
                if (Application.Current.MainWindow.WindowState != WindowState.Minimized)
                {
                    Application.Current.MainWindow.Show();
                    Application.Current.MainWindow.Activate();
                }
                WCF.Clipboard.SetImage(arg2);
                ScreentTip = new ScreenTip();
                ScreentTip.Show();
            }
            // Every code except 2 ends the capture session. With code 2, the handler stays
            // attached and the capture window stays referenced.
            if (arg1 != 2)
            {
                ScreenShot.ClickAction -= win_ClickAction;
                ScreenShot = null;
            }
        }
    }
}
