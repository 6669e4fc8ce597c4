/*
 * Code-behind for the main window: restores the saved size and maximized flag at startup, binds to
 * the shared main view model, and handles the custom title-bar buttons, edge-thumb resizing with a
 * 926 by 644 minimum, the skin picker and the app download link. Maximizing is done by sizing the
 * window to a working area while WindowState stays Normal; the b fields keep the bounds to
 * restore, and the maximize buttons' tooltip text marks the state. Closing only hides the window
 * until message 2048 arrives; a real close stops uploads and sends the OpenId to running child
 * apps via WM_COPYDATA.
 */
using AutoLoginDemo.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using DrariBex.Core;
using MessageBox = System.Windows.MessageBox;
using DrariBex.Core.Config;
using DrariBex.Core.XMessage;
using DrariBex.ResourceDictionary;
using DrariBex.Login.UserControls;
using MeldeVel.ViewModel;
using ControlPages = MeldeVel.ViewModel.MainViewModel.ControlPageType;
using DrariBex.Core.SystemSetting;
using MeldeVel.Work;
using DrariBex.CustomizationReourses;
using DrariBex.ResLibUploadControl.ResLib;
using DrariBex.Common.TipWindow;
using DrariBex.SysMenu.ViewModel;
using DrariBex.QuickLink.ViewModel;
using DrariBex.Common;
using System.Xml.Serialization;
using LoggerHelper;
using DrariBex.Core.FensaVio.Config;

namespace MeldeVel
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Win32 SendMessage taking a COPYDATASTRUCT by reference, used in Window_Closing to post a
        /// WM_COPYDATA message to other processes' main windows.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Native handle of this window, set in Window_Loaded only when this window is the
        /// application's main window; until then it stays IntPtr.Zero. SetReSize and
        /// btnLoginMax_Click pass it to Screen.FromHandle to find the current monitor.
        /// </summary>
        private IntPtr hwnd = IntPtr.Zero;

        /// <summary>
        /// Static reference set in the constructor so other code can reach this window instance.
        /// </summary>
        public static Window AppMainWindow = null;
        public MainWindow()
        {
            // Loads the system settings before the saved page size is read below.
            InitializeComponent();
            XntSystemSetting.SysSetting.UpdateXntSystemSetting();
            // When a saved page size exists, it is applied first. If it is flagged maximized,
            // SetMax then captures that saved size as the bounds to restore to.
            if (XntSystemSetting.UserPageSize != null)
            {
                this.Height = XntSystemSetting.UserPageSize.PageHeight;
                this.Width = XntSystemSetting.UserPageSize.PageWidth;
                if (XntSystemSetting.UserPageSize.IsMax)
                {
                    SetMax();
                }
            }
            // All instances share the single MainViewModel.MainVM, which also holds the CanDrag
            // flag this class toggles.
            this.DataContext = MainViewModel.MainVM;
            AppMainWindow = this;
            this.Title= SettingsFactory.CurrentSettings.AppName;
            txtCompany.Text = SettingsFactory.CurrentSettings.SchoolName;
            // The custom login background is loaded only if the setting is non-empty and the file
            // exists; otherwise the image keeps its XAML source.
            if (!string.IsNullOrWhiteSpace(SettingsFactory.CurrentSettings.Login_Background) && File.Exists(SettingsFactory.CurrentSettings.Login_Background))
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(SettingsFactory.CurrentSettings.Login_Background, UriKind.RelativeOrAbsolute);
                bitmap.EndInit();
                imgloginback.Source = bitmap;
            }
            // Hands the main page a callback so a double-click on its title toggles maximize the
            // same way as the maximize button.
            XXMainPage.Title_DoubleCLick = TitleDoubleClick;
        }

        /// <summary>
        /// Passes null sender and args; btnMax_Click reads only the tooltip, so neither is used.
        /// </summary>
        private void TitleDoubleClick()
        {
            //双击最大化
            btnMax_Click(null, null);
        }
        /// <summary>
        /// 开始界面动效
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Topmost is applied after the first render rather than in the constructor, and only
            // when the setting asks for it.
            if (XntSystemSetting.SysSetting.Useful.MainViewTopmost)
            {
                this.Topmost = true;
            }
        }
        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 打开系统设置（设置、检查更新、切换用户、退出）
        /// </summary>
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            // Opens the system menu control inside a host popup; HostPopup.IsFullScreen, set by
            // SetMax and SetReSize, is shared popup state.
            HostPopup hostPopup = new HostPopup();
            hostPopup.InitChild(new DrariBex.SysMenu.View.SystemSettingCtrl());
            hostPopup.ShowHost();
        }

        /// <summary>
        /// 打开资源库上传窗口（学校设置 ShowResUploadTool 开启时）
        /// </summary>
        private void btnResUpload_Click(object sender, RoutedEventArgs e)
        {
            ResLibUploadMnger.Mnger.ShowUploadWindow();
        }
      
        /// <summary>
        /// 隐藏窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The window is minimized before hiding, so Window_StateChanged runs its minimized
            // branch (opacity 0, session state false) before the window disappears.
            this.WindowState = WindowState.Minimized;
            this.Hide();
        }

        /// <summary>
        /// 最大化按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            // The tooltip text is the only record of maximize state: SetMax writes the restore
            // text and SetReSize the maximize text to both buttons, so each click takes the
            // opposite branch of the last one. Any other tooltip value does nothing.
            if (btnMax.ToolTip.ToString() == "最大化")
            {
                SetMax();
                if (XntSystemSetting.UserPageSize != null)
                {
                    // IsMax is persisted so the next start reopens maximized; UserPageSize is
                    // null-checked because the settings may not provide it.
                    XntSystemSetting.UserPageSize.IsMax = true;
                }
            }
            else if (btnMax.ToolTip.ToString() == "还原")
            {
                SetReSize();
                if (XntSystemSetting.UserPageSize != null)
                {
                    XntSystemSetting.UserPageSize.IsMax = false;
                }
            }
        }

        /// <summary>
        /// Bounds captured just before maximizing (by SetMax or the login maximize branch) and read
        /// back on restore. They are shared by both maximize buttons, so whichever button
        /// maximized, either one can restore.
        /// </summary>
        double bWidth;
        double bHeight;
        double bX;
        double bY;
        /// <summary>
        /// 窗体大小
        /// </summary>
        private void SetReSize()
        {
            // Reverses SetMax: restores the 12-unit border margin, the saved width and height,
            // both restore icons and dragging.
            HostPopup.IsFullScreen = false;
            bdMain.Margin = new Thickness(12);
            this.WindowState = WindowState.Normal;
            this.ResizeMode = ResizeMode.NoResize;
            btnMax.ToolTip = "最大化";
            this.btnLoginMax.ToolTip = "最大化";
            this.Width = bWidth;
            this.Height = bHeight;
            // If the saved position is NaN, the window is centred on the monitor holding hwnd
            // instead. Example: WorkingArea.Right 1920 and bWidth 1000 give Left = (1920 − 1000) ×
            // 0.5 = 460.
            if (double.IsNaN(bX) || double.IsNaN(bY))
            {
                Screen currentScreen = System.Windows.Forms.Screen.FromHandle(
                                                                 hwnd);
                this.Left = (currentScreen.WorkingArea.Right - bWidth) * 0.5;
                this.Top = (currentScreen.WorkingArea.Bottom - bHeight) * 0.5;
            }
            else
            {
                this.Left = bX;
                this.Top = bY;
            }
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            // Both the main view and the login view icons are switched, so the two maximize
            // buttons always show the same state.
            bitmap.UriSource = new Uri("/DrariBex.Common;component/CustomResources/mainview/放大.png", UriKind.RelativeOrAbsolute);
            bitmap.EndInit();
            this.imgMax.Source = bitmap;

       

            BitmapImage bitmap2 = new BitmapImage();
            bitmap2.BeginInit();
            bitmap2.UriSource = new Uri("/DrariBex.Common;component/CustomResources/login/放大.png", UriKind.RelativeOrAbsolute);
            bitmap2.EndInit();
            this.imgLoginMax.Source = bitmap2;
            // Re-enables title-bar dragging, which grdTitle_MouseLeftButtonDown checks.
            MainViewModel.MainVM.CanDrag = true;
        }

        private void SetMax()
        {
            // The current bounds are saved before the size changes; reversing these steps would
            // store the maximized size as the restore size.
            HostPopup.IsFullScreen = true;
            bdMain.Margin = new Thickness(0);
            bWidth = this.Width;
            bHeight = this.Height;
            bX = this.Left;
            bY = this.Top;
            // The window is not truly maximized: WindowState stays Normal with NoResize, and the
            // size is set by hand to SystemParameters.WorkArea, which leaves the taskbar visible.
            this.WindowState = WindowState.Normal;
            this.ResizeMode = ResizeMode.NoResize;
            btnMax.ToolTip = "还原";
            this.btnLoginMax.ToolTip = "还原";
            System.Windows.Rect SR = System.Windows.SystemParameters.WorkArea;
            this.Width = SR.Width;
            this.Height = SR.Height;
            this.Left = SR.Left;
            this.Top = SR.Top;
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri("/DrariBex.Common;component/CustomResources/mainview/还原.png", UriKind.RelativeOrAbsolute);
            bitmap.EndInit();
            this.imgMax.Source = bitmap;

            BitmapImage bitmap2 = new BitmapImage();
            bitmap2.BeginInit();
            bitmap2.UriSource = new Uri("/DrariBex.Common;component/CustomResources/login/还原.png", UriKind.RelativeOrAbsolute);
            bitmap2.EndInit();
            this.imgLoginMax.Source = bitmap2;

            // Dragging is turned off while the window fills the work area.
            MainViewModel.MainVM.CanDrag = false;
        }

        /// <summary>
        /// Same toggle as btnMax_Click but written out inline. It does not set
        /// HostPopup.IsFullScreen or UserPageSize.IsMax, and it sizes to the working area of the
        /// screen holding hwnd rather than SystemParameters.WorkArea.
        /// </summary>
        private void btnLoginMax_Click(object sender, RoutedEventArgs e)
        {
            if (btnLoginMax.ToolTip.ToString() == "最大化")
            {
                bdMain.Margin = new Thickness(0);
                bWidth = this.Width;
                bHeight = this.Height;
                bX = this.Left;
                bY = this.Top;
                this.WindowState = WindowState.Normal;
                this.ResizeMode = ResizeMode.NoResize;
                btnLoginMax.ToolTip = "还原";
                btnMax.ToolTip = "还原";
                System.Windows.Forms.Screen currentScreen = System.Windows.Forms.Screen.FromHandle(hwnd);
                this.Left = currentScreen.WorkingArea.Left;
                this.Top = currentScreen.WorkingArea.Top;
                this.Width = currentScreen.WorkingArea.Width;
                this.Height = currentScreen.WorkingArea.Height;
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri("/DrariBex.Common;component/CustomResources/login/还原.png", UriKind.RelativeOrAbsolute);
                bitmap.EndInit();
                this.imgLoginMax.Source = bitmap;

                BitmapImage bitmap2 = new BitmapImage();
                bitmap2.BeginInit();
                bitmap2.UriSource = new Uri("/DrariBex.Common;component/CustomResources/mainview/还原.png", UriKind.RelativeOrAbsolute);
                bitmap2.EndInit();
                this.imgMax.Source = bitmap2;
                MainViewModel.MainVM.CanDrag = false;
            }
            else if (btnLoginMax.ToolTip.ToString() == "还原")
            {
                bdMain.Margin = new Thickness(12);
                this.WindowState = WindowState.Normal;
                this.ResizeMode = ResizeMode.NoResize;
                btnLoginMax.ToolTip = "最大化";
                btnMax.ToolTip = "最大化";
                this.Width = bWidth;
                this.Height = bHeight;
                this.Left = bX;
                this.Top = bY;
                BitmapImage bitmap2 = new BitmapImage();
                bitmap2.BeginInit();
                bitmap2.UriSource = new Uri("/DrariBex.Common;component/CustomResources/login/放大.png", UriKind.RelativeOrAbsolute);
                bitmap2.EndInit();
                this.imgLoginMax.Source = bitmap2;

                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri("/DrariBex.Common;component/CustomResources/mainview/放大.png", UriKind.RelativeOrAbsolute);
                bitmap.EndInit();
                this.imgMax.Source = bitmap;
                MainViewModel.MainVM.CanDrag = true;
            }
        }
        /// <summary>
        /// Static flag others can read: true only while the window is minimized, reset on every
        /// state change.
        /// </summary>
        public static bool bMinSize = false;
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Opacity drops to 0 while minimized and returns to 1 otherwise.
            if (this.WindowState == WindowState.Minimized)
            {
                this.Opacity = 0;
            }
            else
            {
                this.Opacity = 1;
            }
            bMinSize = false;
            // The session state message is sent false on minimize and true on a return to Normal,
            // but only while the message page is shown. A change to Maximized sends nothing;
            // SetMax never uses that state.
            if (this.WindowState == WindowState.Minimized)
            {
                bMinSize = true;
                XMessageManager.MessageMnger.SendMsg_ChangedHuihuaState(false);
            }
            //当窗口恢复正常大小时，且当前页面是消息页面时，那么执行重新加载
            else if (this.WindowState == WindowState.Normal && MainViewModel.MainVM.CurrentControlPage == ControlPages.MessagePage)
            {
                XMessageManager.MessageMnger.SendMsg_ChangedHuihuaState(true);
            }
            // A negative Left after a state change is clamped to 0 so the window is not left
            // partly off the left edge.
            Window w = sender as Window;
            if (w != null)
            {
                if (w.Left <= 0)
                {
                    w.Left = 0;
                }
            }
        }

        /// <summary>
        /// 拖动窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // CanDrag is false while maximized (SetMax and the login maximize branch), so the
            // title bar cannot move a window that fills the work area.
            if (!MainViewModel.MainVM.CanDrag)
                return;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// 窗口加载完毕后挂接窗口消息处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //只有登陆到主界面时，还需要判断是否为 新聊之间已在运行的时候开启的
            if (System.Windows.Application.Current.MainWindow == this)
            {
                // The hook is installed only on the application's main window, so only that
                // instance gets WndPrc and a non-zero hwnd.
                hwnd = new WindowInteropHelper(this).Handle;
                HwndSource.FromHwnd(hwnd).AddHook(new HwndSourceHook(WndPrc));
            }
            if (SettingsFactory.CurrentSettings.ShowResUploadTool)
            {
                this.btnResUpload.Visibility = System.Windows.Visibility.Visible;
            }
            // Specific school codes change the visible controls: one shows the skin button, two
            // hide the app download entry, and one swaps the download image. Other codes keep the
            // XAML defaults.
            if (SettingsFactory.CurrentSettings.SchoolNo == "cd_sszx")
            {
                this.btnSkin.Visibility = System.Windows.Visibility.Visible;
            }
            else if (SettingsFactory.CurrentSettings.SchoolNo == "dx" || SettingsFactory.CurrentSettings.SchoolNo == "lorsaren")
            {
                this.stpDownloadApp.Visibility = System.Windows.Visibility.Hidden;
                this.brDownloadApp.Visibility = System.Windows.Visibility.Hidden;
            }
            else if (SettingsFactory.CurrentSettings.SchoolNo == "ftypt")
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri("/DrariBex.Common;component/CustomResources/login/ftyptdownload.png", UriKind.RelativeOrAbsolute);
                bitmap.EndInit();
                this.imgAppDownload.Source = bitmap;
            }
            // Fills the skin popup's list with the theme URIs; listbox_MouseUp applies the choice.
            this.listbox.ItemsSource = CustomThemeSettings.ThemeEx.SkinVM.URILst;
            //主界面打开后检查一次更新（按“启动时检查更新”设置，强制更新总会进行）
            DrariBex.Login.ViewModel.UpdataManager.StartUpUpdateApp(false, false);
        }

        /// <summary>
        /// 监听退出消息
        /// </summary>
        private IntPtr WndPrc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Message 2048 is the only message acted on. It sets Tag to "True", the marker
            // Window_Closing needs to allow a real close instead of hiding. Returning zero without
            // setting handled passes every message on to normal processing.
            if (msg == 2048)
            {
                this.Tag = "True";
                this.Close();
            }
            return IntPtr.Zero;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The page size is saved on every close attempt, including those that only hide the
            // window.
            XntSystemSetting.UserPageSize.SavePageSize(true);
            // Without the "True" tag the close is cancelled and the window is minimized and
            // hidden, so the close button and Alt+F4 keep the app running. Only the WndPrc path
            // closes it.
            if (this.Tag == null || this.Tag.ToString() != "True")
            {
                this.WindowState = WindowState.Minimized;
                this.Hide();
                e.Cancel = true;
            }
            else
            {
                //打开的子应用都关闭
                if (ResLibUploadMnger.Mnger.Window != null && ResLibUploadMnger.Mnger.Window.ExistUploading())
                {
                    ResLibUploadMnger.Mnger.Window.StopUpload();
                }
                if (MoreAppViewModel.OpenedApp != null)
                {
                    //退出TMD子应用
                    if (!string.IsNullOrEmpty(SettingsFactory.CurrentSettings.OpenId))
                    {
                        foreach (string item in MoreAppViewModel.OpenedApp)
                        {
                            string realAppName = "";
                            // A trailing ".exe" is stripped because GetProcessesByName takes names
                            // without the extension. Example: "Foo.exe" becomes "Foo", while
                            // "Foo.exe.bak" is left as is since ".exe" is not at the end.
                            if (item.Contains(".exe") && item.LastIndexOf(".exe") == (item.Length - 4))
                            {
                                realAppName = item.Remove(item.Length - 4);
                            }
                            else
                            {
                                realAppName = item;
                            }
                            System.Diagnostics.Process[] controlProcesses = System.Diagnostics.Process.GetProcessesByName(realAppName);
                            if (controlProcesses != null && controlProcesses.Length > 0)
                            {
                                // One JSON payload holding the OpenId is built per app name and
                                // sent to every process with that name.
                                SendMessageClass sendmessage = new SendMessageClass() { OpenID = SettingsFactory.CurrentSettings.OpenId };
                                string messageInfo = MessageParse.MessageToJson(sendmessage);
                                foreach (System.Diagnostics.Process item2 in controlProcesses)
                                {
                                    try
                                    {
                                        IntPtr mainWindowHand = item2.MainWindowHandle;
                                        // cbData is the Encoding.Default byte length plus one for
                                        // the terminating null.
                                        var len = Encoding.Default.GetBytes(messageInfo).Length;
                                        COPYDATASTRUCT cp;
                                        cp.dwData = (IntPtr)2; //随便一个应用标志  
                                        cp.cbData = len + 1; //包含最后一个\0。
                                        cp.lpData = messageInfo; //内容                                      
                                        // 0x004A is WM_COPYDATA. SendMessage blocks until the
                                        // target window handles it. Errors for one process are
                                        // swallowed so the rest still receive the message.
                                        SendMessage(mainWindowHand, 0x004A, 0, ref cp);
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The login background image also drags the window, with no CanDrag check.
        /// </summary>
        private void imgloginback_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        /// <summary>
        /// 鼠标移入鼠标移出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stpDownloadApp_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hover shows white text, the highlighted icon and the download popup; MouseLeave
            // reverses all three.
            this.txtDownloadApp.Foreground = Brushes.White;
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri("/DrariBex.Common;component/CustomResources/login/app下载图标_h.png", UriKind.RelativeOrAbsolute);
            bitmap.EndInit();
            this.imgDownloadApp.Source = bitmap;
            if (!this.AddDownloadImg.IsOpen)
            {
                this.AddDownloadImg.IsOpen = true;
            }
        }

        private void stpDownloadApp_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Restores the original text colour from its hex value and closes the popup.
            this.txtDownloadApp.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffbad4ff");
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri("/DrariBex.Common;component/CustomResources/login/app下载图标.png", UriKind.RelativeOrAbsolute);
            bitmap.EndInit();
            this.imgDownloadApp.Source = bitmap;
            this.AddDownloadImg.IsOpen = false;
        }

        private void stpDownloadApp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Uri uri = null;
                // The URL defaults to XFMainConfig.AppDownLoadPageUrl; a few school codes replace
                // it with their own addresses.
                string ii = XFMainConfig.AppDownLoadPageUrl;
                if (SettingsFactory.CurrentSettings.SchoolNo == "cyjxt" || SettingsFactory.CurrentSettings.SchoolNo == "szjxt")
                {
                    ii = "http://j.vendor-portal.example";
                }
                else if (SettingsFactory.CurrentSettings.SchoolNo == "bjbz")
                {
                    ii = "http://www.school-portal.example/downloadApp/showDownload.do";
                }
                // The click is logged only when the logger asks for this event, using a page id
                // derived from the chosen URL.
                if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.ClickAppDownloadUrl))
                {
                    string pageId = BigDataLogger.LoggerInstance.GetPageUrlData(ii);
                    BigDataLogger.LoggerInstance.DoLog(EventIds.ClickAppDownloadUrl,
                        ModuleIds.ToolBar, "", "", "", "", pageId);
                }
                // TryCreate may leave uri null; the resulting exception lands in the outer empty
                // catch.
                System.Uri.TryCreate(ii, System.UriKind.RelativeOrAbsolute, out uri);
                try
                {
                    System.Diagnostics.Process.Start(uri.ToString());
                }
                catch (Exception ex)
                {
                    DrariBex_Core_Log.WriteLog(ex, "stpDownloadApp_MouseLeftButtonDown方法异常", "", true);
                    try
                    {
                        System.Diagnostics.Process.Start("http://" + uri.ToString());
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }
        #region 改变窗口大小
        /// <summary>
        /// Top and bottom edge thumbs. Height never drops below 644 through a drag, and a height
        /// already below 644 is snapped to 644 on the first drag.
        /// </summary>
        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Thumb t1 = sender as Thumb;
            if (t1 != null)
            {
                if (t1.Name == "thTop")
                {
                    // The top edge moves Top and grows Height by the same amount so the bottom
                    // edge stays put. Example: Height 700, Top 100, VerticalChange −20 gives mtTop
                    // 80 and cha 20, so Height 720 and Top 80. A +60 drag would give 640, which is
                    // not above 644, so nothing changes.
                    if (this.Height >= 644)
                    {
                        double currTop = this.Top;
                        double mtTop = currTop + e.VerticalChange;
                        double cha = (currTop - mtTop);
                        if (this.Height + (currTop - mtTop) > 644)
                        {
                            this.Height += cha;
                            this.Top = mtTop;
                        }
                    }
                    else
                    {
                        this.Height = 644;
                    }

                }
                else if (t1.Name == "thBotm")
                {
                    if (this.Height >= 644)
                    {
                        if (this.Height + e.VerticalChange >= 644)
                        {
                            this.Height += e.VerticalChange;
                        }
                    }
                    else
                    {
                        this.Height = 644;
                    }
                }
                // Every drag writes the new height to UserPageSize so Window_Closing saves it.
                XntSystemSetting.UserPageSize.PageHeight = this.Height;
            }
        }

        /// <summary>
        /// Left and right edge thumbs, with a minimum width of 926 applied the same way as the
        /// height rules.
        /// </summary>
        private void Thumb_DragDelta_1(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Thumb t1 = sender as Thumb;
            if (t1 != null)
            {
                if (t1.Name == "thleft")
                {
                    // The left edge shifts Left and adjusts Width by the opposite amount, keeping
                    // the right edge fixed. Example: Width 1000, Left 200, HorizontalChange 50
                    // gives Width 950 and Left 250; a change of 80 would give 920, below 926, so
                    // it is ignored.
                    if (this.Width >= 926)
                    {
                        double currLeft = this.Left;
                        double mewLeft = currLeft + e.HorizontalChange;
                        if (this.Width + (currLeft - mewLeft) >= 926)
                        {
                            this.Width += (currLeft - mewLeft);
                            this.Left = mewLeft;
                        }
                    }
                    else
                    {
                        this.Width = 926;
                    }
                }
                else if (t1.Name == "thright")
                {
                    if (this.Width >= 926)
                    {
                        if (this.Width + e.HorizontalChange >= 926)
                        {
                            this.Width += e.HorizontalChange;
                        }
                    }
                    else
                    {
                        this.Width = 926;
                    }
                }
                XntSystemSetting.UserPageSize.PageWidth = this.Width;
            }
        }

        /// <summary>
        /// Corner thumbs combine the edge rules: top-left, left-bottom, right-top and right-bottom
        /// each apply the matching width and height logic from the two edge handlers, then store
        /// both dimensions.
        /// </summary>
        private void Thumb_DragDelta_2(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Thumb t1 = sender as Thumb;
            if (t1 != null)
            {
                if (t1.Name == "thlt")
                {
                    if (this.Width >= 926)
                    {
                        double currLeft = this.Left;
                        double mewLeft = currLeft + e.HorizontalChange;
                        if (this.Width + (currLeft - mewLeft) >= 926)
                        {
                            this.Width += (currLeft - mewLeft);
                            this.Left = mewLeft;
                        }
                    }
                    else
                    {
                        this.Width = 926;
                    }
                    if (this.Height >= 644)
                    {
                        double currTop = this.Top;
                        double mtTop = currTop + e.VerticalChange;
                        if (this.Height + (currTop - mtTop) > 644)
                        {
                            this.Height += (currTop - mtTop);
                            this.Top = mtTop;
                        }
                    }
                    else
                    {
                        this.Height = 644;
                    }
                }
                else if (t1.Name == "thlb")
                {
                    if (this.Width >= 926)
                    {
                        double currLeft = this.Left;
                        double mewLeft = currLeft + e.HorizontalChange;
                        if (this.Width + (currLeft - mewLeft) >= 926)
                        {
                            this.Width += (currLeft - mewLeft);
                            this.Left = mewLeft;
                        }
                    }
                    else
                    {
                        this.Width = 926;
                    }
                    if (this.Height >= 644)
                    {
                        if (this.Height + e.VerticalChange >= 644)
                        {
                            this.Height += e.VerticalChange;
                        }
                    }
                    else
                    {
                        this.Height = 644;
                    }
                }
                else if (t1.Name == "thrt")
                {
                    if (this.Width >= 926)
                    {
                        if (this.Width + e.HorizontalChange >= 926)
                        {
                            this.Width += e.HorizontalChange;
                        }
                    }
                    else
                    {
                        this.Width = 926;
                    }
                    if (this.Height >= 644)
                    {
                        double currTop = this.Top;
                        double mtTop = currTop + e.VerticalChange;
                        if (this.Height + (currTop - mtTop) > 644)
                        {
                            this.Height += (currTop - mtTop);
                            this.Top = mtTop;
                        }
                    }
                    else
                    {
                        this.Height = 644;
                    }
                }
                else if (t1.Name == "thrb")
                {
                    if (this.Height >= 644)
                    {
                        if (this.Height + e.VerticalChange >= 644)
                        {
                            this.Height += e.VerticalChange;
                        }
                    }
                    else
                    {
                        this.Height = 644;
                    }
                    if (this.Width >= 926)
                    {
                        if (this.Width + e.HorizontalChange >= 926)
                        {
                            this.Width += e.HorizontalChange;
                        }
                    }
                    else
                    {
                        this.Width = 926;
                    }
                }
                // Both dimensions are written even if only one changed or the thumb name matched
                // no branch.
                XntSystemSetting.UserPageSize.PageHeight = this.Height;
                XntSystemSetting.UserPageSize.PageWidth = this.Width;
            }
        }
        #endregion

        /// <summary>
        /// Disposes the tray notify icon; callers use it before the app exits.
        /// </summary>
        public void DisposeNotifyIcon()
        {
            this.notifyIcon.Dispose();
        }

        private void btnSkin_Click(object sender, RoutedEventArgs e)
        {
            this.skinpop.IsOpen = true;
        }

        private void RadListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Marking mouse-down handled stops it from bubbling further; the selection is applied on
        /// mouse-up instead.
        /// </summary>
        private void listbox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void listbox_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The selected item is cast to SkinItemViewModel and passed to SetTheme; the popup
            // closes whatever the result.
            DrariBex.ResourceDictionary.SkinItemViewModel selectModel = this.listbox.SelectedItem as DrariBex.ResourceDictionary.SkinItemViewModel;
            DrariBex.ResourceDictionary.CustomThemeSettings.ThemeEx.SetTheme(selectModel);
            this.skinpop.IsOpen = false;
        }



        /// <summary>
        /// 临时  提示主界面当前使用的连接通道
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTongdao_Click(object sender, RoutedEventArgs e)
        {
            // Shows a warning tip naming the connection channel: IM when IMSelector reports
            // IMPassway.IM, the other channel text for any other value.
            string tipstr = "";
            if (DrariBex.Core.IMSelector.Instance.isIM == DrariBex.Core.IMPassway.IM)
            {
                tipstr = "使用IM通道";
            }
            else
            {
                tipstr = "使用Tigeas通道";
            }
            DrariBex.Common.TipWindow.TipAlert.WarnningTipAlert(tipstr, System.Windows.Application.Current.MainWindow);
        }
    }
}
