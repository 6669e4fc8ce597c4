/*
 * Settings window for the main application: it loads the shared settings singleton into
 * checkboxes, combo boxes and a hotkey field when loaded, and writes each change back through
 * SaveXntSystemSetting as soon as the user makes it. Three side labels switch between a settings
 * pane, an about pane and a change-user pane. The screenshot hotkey is captured in Key1 to Key3,
 * either by typing into txtScreen or through ScreenKeySettingWin. It is then registered against
 * the main window handle under the fixed id 7891, and the previous combination is re-registered if
 * that fails. The window also runs the update check, user switching and application exit.
 */
namespace DrariBex.SysMenu
{
    using agsXMPP;
    using System;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Telerik.Windows.Controls;
    using DrariBex.Common;
    using DrariBex.Common.Helper;
    using DrariBex.Common.TipWindow;
    using DrariBex.Contacts.ViewModel;
    using DrariBex.Core;
    using DrariBex.Core.GardaVia;
    using DrariBex.Core.SystemSetting;
    using DrariBex.Core.XMessage;
    using DrariBex.CustomizationReourses;
    using DrariBex.History;
    using DrariBex.Login.ViewModel;
    using DrariBex.SysMenu;
    using DrariBex.SysMenu.View;
    using DrariBex.SysMenu.ViewModel;
    using DrariBex.DrariBexRemoteUserControl;

    public partial class SystemSetting : System.Windows.Window
    {
        /// <summary>
        /// Reference to the shared settings object, refreshed from XntSystemSetting.SysSetting at
        /// the start of each handler and cleared when the window closes.
        /// </summary>
        private XntSystemSetting vm;

        public SystemSetting()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Detaches the owner and drops the cached settings reference, so the closed window keeps
        /// no link to the owner window through these two references.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Owner = null;
            if (vm != null)
            {
                vm = null;
            }
        }

        /// <summary>
        /// Copies every stored setting into its control, fills the screenshot hotkey display, loads
        /// the user's avatar, name and version text, and subscribes to update-check results. If the
        /// settings singleton is null, it returns before any control is filled and before the
        /// update subscription is made.
        /// </summary>
        private void RadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            vm = XntSystemSetting.SysSetting;
            if (vm == null)
            {
                return;
            }
            //开机自启动
            if (vm.Useful.AutoSetup)
            {
                chkAutoSetup.IsChecked = true;
            }
            else
            {
                chkAutoSetup.IsChecked = false;
            }

            //窗口置顶
            if (vm.Useful.MainViewTopmost)
            {
                chkTopMost.IsChecked = true;
            }
            else
            {
                chkTopMost.IsChecked = false;
            }

            //启动时检查更新
            if (vm.Useful.CheckUpdateWhenSetup)
            {
                chkUpdate.IsChecked = true;
            }
            else
            {
                chkUpdate.IsChecked = false;
            }

            //系统消息显示效果
            if (vm.Useful.SysMsgViewLiveTime == -1)
            {
                cmbSysViewTime.SelectedIndex = 3;
            }
            else if (vm.Useful.SysMsgViewLiveTime == 30)
            {
                cmbSysViewTime.SelectedIndex = 0;
            }
            else if (vm.Useful.SysMsgViewLiveTime == 60)
            {
                cmbSysViewTime.SelectedIndex = 1;
            }
            else if (vm.Useful.SysMsgViewLiveTime == 90)
            {
                cmbSysViewTime.SelectedIndex = 2;
            }
            else
            {
                cmbSysViewTime.SelectedIndex = 3;
            }

            //发送消息模式
            if (vm.Useful.SendMsgForEnter)
            {
                cmbSendMsgMode.SelectedIndex = 0;
            }
            else
            {
                cmbSendMsgMode.SelectedIndex = 1;
            }

            //是否开启声音提示
            if (vm.Useful.OpenSound)
            {
                cmbSound.SelectedIndex = 0;
            }
            else
            {
                cmbSound.SelectedIndex = 1;
            }

            //屏幕截图
            this.Key1 = XntSystemSetting.SysSetting.Useful.SKey1;
            // Key1 to Key3 start as the saved combination, so leaving txtScreen untouched and
            // losing focus re-registers the saved keys through ReHotKey.
            this.Key2 = XntSystemSetting.SysSetting.Useful.SKey2;
            this.Key3 = XntSystemSetting.SysSetting.Useful.SKey3;
            // Three non-blank parts show as "A + B + C" in the text box and "A+B+C" on the button.
            // Two parts with a blank third show as "A + B". Any other mix, including a saved
            // single key such as "无", shows the "<无>" placeholder.
            if (!string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey1) &&
                !string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey2) &&
                !string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey3))
            {
                this.txtScreen.Text = Key1 + " + " + Key2 + " + " + Key3;
                this.btnScreen.Content = XntSystemSetting.SysSetting.Useful.SKey1 + "+" + XntSystemSetting.SysSetting.Useful.SKey2 + "+" + XntSystemSetting.SysSetting.Useful.SKey3;
            }
            else if (!string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey1) &&
                !string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey2) &&
                string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey3))
            {
                this.txtScreen.Text = Key1 + " + " + Key2;
                this.btnScreen.Content = XntSystemSetting.SysSetting.Useful.SKey1 + "+" + XntSystemSetting.SysSetting.Useful.SKey2;
            }
            else
            {
                this.txtScreen.Text = "<无>";
                this.btnScreen.Content = "<无>";
            }

            // The avatar lookup is keyed by the bare JID built from the logged-in user's id; when
            // no local file is found, the bundled default image under the application's startup
            // folder is used.
            GardaViaUserHeaderManager userHeaderMng = new GardaViaUserHeaderManager(GardaViaURLConfig.GetJid(GardaViaUserManager.GardaViaMnger.LoginInfo.fleafUid).Bare);
            string userHeader = userHeaderMng.GetLocalUserHeader();
            if (string.IsNullOrWhiteSpace(userHeader))
            {
                userHeader = System.Windows.Forms.Application.StartupPath + "\\Images\\defaultheader\\userheader.png";
            }
            // BeginInit and EndInit bracket the UriSource assignment; RelativeOrAbsolute accepts
            // both the absolute default path and whatever form GetLocalUserHeader returns.
            BitmapImage bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new Uri(userHeader, UriKind.RelativeOrAbsolute);
            bmp.EndInit();
            this.imgUserHeader.Source = bmp;

            this.txtUserName.Text = GardaViaUserManager.GardaViaMnger.LoginInfo.userName;

            this.txtVerInfo.Text = string.Format("当前版本{0}", SettingsFactory.CurrentSettings.ClientVersion);
            this.txtVerOwner.Text = string.Format("版权所有©{0}", SettingsFactory.CurrentSettings.SchoolName);

            // The about label's text depends only on whether the current SchoolNo is one of the
            // two listed codes.
            if (SettingsFactory.CurrentSettings.SchoolNo == "cyjxt" || SettingsFactory.CurrentSettings.SchoolNo == "szjxt")
            {
                this.txtAbout.Text = "关于示例平台";
            }
            else
            {
                this.txtAbout.Text = "关于示例校信";
            }
            // Subscribes CheckUpdateMsg to SettingsUpdate messages; Window_Unloaded removes the
            // same subscription, so the two calls must stay paired.
            XMessageManager.MessageMnger.XRegister<string>(this, XMessageType.SettingsUpdate, CheckUpdateMsg);
        }

        /// <summary>
        /// Lets the borderless window be dragged by its border; DragMove is only called while the
        /// left button is actually down.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Tab switching for the three side labels. The active label is marked by a right border of
        /// thickness 2 in the accent colour, and the other two get no border and black text.
        /// Exactly one of grdSet, grdAbout and grdChangUser is made visible. Clicking the label
        /// that is already active does nothing, because its right border is already 2.
        /// </summary>
        private void lbSet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.Label lb = sender as System.Windows.Controls.Label;
            if (lb != null)
            {
                if (lb.Name == "lbSet")
                {
                    if (lb.BorderThickness.Right != 2)
                    {
                        lbSet.BorderThickness = new Thickness(0, 0, 2, 0);
                        lbAbout.BorderThickness = new Thickness(0);
                        lbChangeUser.BorderThickness = new Thickness(0);
                        lbSet.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FF4B8DE4")));
                        lbAbout.BorderBrush = System.Windows.Media.Brushes.Transparent;
                        lbChangeUser.BorderBrush = System.Windows.Media.Brushes.Transparent;
                        lbSet.Foreground = new SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FF4B8DE4")));
                        lbAbout.Foreground = System.Windows.Media.Brushes.Black;
                        lbChangeUser.Foreground = System.Windows.Media.Brushes.Black;
                        grdSet.Visibility = Visibility.Visible;
                        grdAbout.Visibility = Visibility.Collapsed;
                        grdChangUser.Visibility = Visibility.Collapsed;
                        return;
                    }
                }
                else if (lb.Name == "lbAbout")
                {
                    if (lb.BorderThickness.Right != 2)
                    {
                        lbSet.BorderThickness = new Thickness(0);
                        lbAbout.BorderThickness = new Thickness(0, 0, 2, 0);
                        lbChangeUser.BorderThickness = new Thickness(0);
                        lbSet.BorderBrush = System.Windows.Media.Brushes.Transparent;
                        lbAbout.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FF4B8DE4")));
                        lbChangeUser.BorderBrush = System.Windows.Media.Brushes.Transparent;

                        lbSet.Foreground = System.Windows.Media.Brushes.Black;
                        lbAbout.Foreground = new SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FF4B8DE4")));
                        lbChangeUser.Foreground = System.Windows.Media.Brushes.Black;
                        grdSet.Visibility = Visibility.Collapsed;
                        grdAbout.Visibility = Visibility.Visible;
                        grdChangUser.Visibility = Visibility.Collapsed;
                        return;
                    }
                }
                else if (lb.Name == "lbChangeUser")
                {
                    if (lb.BorderThickness.Right != 2)
                    {
                        lbSet.BorderThickness = new Thickness(0);
                        lbAbout.BorderThickness = new Thickness(0);
                        lbChangeUser.BorderThickness = new Thickness(0, 0, 2, 0);
                        lbSet.BorderBrush = System.Windows.Media.Brushes.Transparent;
                        lbAbout.BorderBrush = System.Windows.Media.Brushes.Transparent;
                        lbChangeUser.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FF4B8DE4")));

                        lbSet.Foreground = System.Windows.Media.Brushes.Black;
                        lbAbout.Foreground = System.Windows.Media.Brushes.Black;
                        lbChangeUser.Foreground = new SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FF4B8DE4")));
                        grdSet.Visibility = Visibility.Collapsed;
                        grdAbout.Visibility = Visibility.Collapsed;
                        grdChangUser.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Hover highlight. It colours an inactive label with the accent colour; the active label,
        /// recognised by its right border of 2, is left alone.
        /// </summary>
        private void lbSet_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Controls.Label lb = sender as System.Windows.Controls.Label;
            if (lb != null)
            {
                if (lb.Name == "lbSet")
                {
                    if (lb.BorderThickness.Right != 2)
                    {
                        lb.Foreground = new SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FF4B8DE4")));
                        return;
                    }
                }
                else if (lb.Name == "lbAbout")
                {
                    if (lb.BorderThickness.Right != 2)
                    {
                        lb.Foreground = new SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FF4B8DE4")));
                        return;
                    }
                }
                else if (lb.Name == "lbChangeUser")
                {
                    if (lb.BorderThickness.Right != 2)
                    {
                        lb.Foreground = new SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FF4B8DE4")));
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the hover highlight by turning an inactive label black again; the active label
        /// keeps its accent colour.
        /// </summary>
        private void lbSet_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Controls.Label lb = sender as System.Windows.Controls.Label;
            if (lb != null)
            {
                if (lb.Name == "lbSet")
                {
                    if (lb.BorderThickness.Right != 2)
                    {
                        lb.Foreground = System.Windows.Media.Brushes.Black;
                        return;
                    }
                }
                else if (lb.Name == "lbAbout")
                {
                    if (lb.BorderThickness.Right != 2)
                    {
                        lb.Foreground = System.Windows.Media.Brushes.Black;
                        return;
                    }
                }
                else if (lb.Name == "lbChangeUser")
                {
                    if (lb.BorderThickness.Right != 2)
                    {
                        lb.Foreground = System.Windows.Media.Brushes.Black;
                    }
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Starts an update check for the current school id. The button stays disabled and the tip
        /// shows grey progress text until CheckUpdateMsg receives a non-blank result.
        /// </summary>
        private void btnCheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            btnCheckUpdate.IsEnabled = false;
            this.txtUpdateTip.Text = "正在检查更新...";
            this.txtUpdateTip.Foreground = new SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#ff666666")));
            this.txtUpdateTip.Visibility = Visibility.Visible;
            UpdataManager.StartUpUpdateApp(SchoolListViewModel.SchoolVM.CusSchool.SchoolId, true);
        }

        /// <summary>
        /// Handles SettingsUpdate messages and can run on any thread, so all control updates are
        /// marshalled to the UI dispatcher with BeginInvoke. A blank message is ignored outright
        /// and leaves the check button disabled.
        /// </summary>
        public void CheckUpdateMsg(string msg)
        {
            if (string.IsNullOrWhiteSpace(msg))
            {
                return;
            }
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Messages containing "最新版本" keep the grey colour set by btnCheckUpdate_Click; any
                // other text turns red and stays red until the next check resets it to grey.
                if (!msg.Contains("最新版本"))
                {
                    this.txtUpdateTip.Foreground = System.Windows.Media.Brushes.Red;
                }
                btnCheckUpdate.IsEnabled = true;
                this.txtUpdateTip.Text = msg;
                this.txtUpdateTip.Visibility = Visibility.Visible;
            })
            );
        }

        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Switches user after one confirmation, plus a second one if a remote session is running;
        /// cancelling either dialog leaves everything untouched.
        /// </summary>
        private void btnChangeUser_Click(object sender, RoutedEventArgs e)
        {
            TipAlert tipAlert = new TipAlert(MessageBoxState.WARNING, "切换用户后当前用户将下线, 确定要这样做吗?", System.Windows.Application.Current.MainWindow);
            tipAlert.ShowDialog();
            if (tipAlert.DialogResult == true)
            {
                if (RemoteDisplayControl.IsRunning == true)
                {
                    tipAlert = new TipAlert(MessageBoxState.WARNING, "目前存在一个远程会话，将关闭此远程连接，继续吗?", System.Windows.Application.Current.MainWindow);
                    tipAlert.ShowDialog();
                    // A null DialogResult, such as a dialog closed without choosing, counts as a
                    // refusal, just like false.
                    if (tipAlert.DialogResult == false || tipAlert.DialogResult == null)
                    {
                        return;
                    }
                }

                // The teardown runs in this order: drop the XMPP socket, save the login config for
                // the current account, broadcast the user change, clear the user manager's data
                // and the contact view model, empty and hide the notification area, close the
                // system message tip, notify the SkyDrive component, then close this window.
                GardaViaXMPPClient.Client.AgsXmpp.SocketDisconnect();
                LoginManager lm = new LoginManager();
                lm.SaveLoginConfig(GardaViaUserManager.GardaViaMnger.LoginInfo.accountId, GardaViaUserManager.GardaViaMnger.LoginInfo.password, true, false);
                XMessageManager.MessageMnger.SendMsg_ChangedUser(null);
                GardaViaUserManager.GardaViaMnger.ClearDataWhenChangeUser();
                CurrentContactViewModel.CurrentContactVM.Cleanup();
                NotifyIconViewModel.NotifyVM.MsgItems.Clear();
                SystemMsgTipWindow.Tip.Close();
                NotifyIconViewModel.NotifyVM.Visible = System.Windows.Visibility.Collapsed;
                SkyDriveMnger.SendMsgToSkyDrive(GardaViaUserManager.GardaViaMnger.LoginInfo.accountId, GardaViaUserManager.GardaViaMnger.LoginInfo.password, null, null, false, true, false);
                this.Close();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Shuts the whole application down. Only a refused remote-session prompt cancels the exit.
        /// Any exception from the remote check or the SkyDrive sign-out is logged and the shutdown
        /// still goes ahead.
        /// </summary>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.Application.Current != null)
            {
                try
                {
                    if (RemoteDisplayControl.IsRunning == true)
                    {
                        TipAlert tipAlert = new TipAlert(MessageBoxState.WARNING, "目前存在一个远程会话，将关闭此远程连接，继续吗?", System.Windows.Application.Current.MainWindow);
                        tipAlert.ShowDialog();
                        if (tipAlert.DialogResult == false || tipAlert.DialogResult == null)
                        {
                            return;
                        }
                    }

                    // The SkyDrive message is only sent when login info exists, so exiting before
                    // a login skips it instead of dereferencing null.
                    if (GardaViaUserManager.GardaViaMnger.LoginInfo != null)
                    {
                        SkyDriveMnger.SendMsgToSkyDrive(GardaViaUserManager.GardaViaMnger.LoginInfo.accountId, GardaViaUserManager.GardaViaMnger.LoginInfo.password, null, null, false, true, false);
                    }
                }
                catch (Exception ex)
                {
                    DrariBex_Core_Log.WriteLog("退出网盘失败, 原因如下:" + ex.ToString());
                }
                // The main window's Tag is set to the string "True" just before
                // Application.Shutdown.
                System.Windows.Application.Current.MainWindow.Tag = "True";
                System.Windows.Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Index 0 turns sounds on and index 1 turns them off. Saving happens only when the choice
        /// differs from the stored flag, so re-selecting the stored option writes nothing.
        /// </summary>
        private void cmbSound_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            vm = XntSystemSetting.SysSetting;
            if (vm == null)
            {
                return;
            }
            if (cmbSound.SelectedIndex == 0)
            {
                if (vm.Useful.OpenSound == false)
                {
                    vm.Useful.OpenSound = true;
                    vm.SaveXntSystemSetting();
                }
            }
            else if (cmbSound.SelectedIndex == 1)
            {
                if (vm.Useful.OpenSound == true)
                {
                    vm.Useful.OpenSound = false;
                    vm.SaveXntSystemSetting();
                }
            }
        }

        /// <summary>
        /// Index 0 stores SendMsgForEnter = true and index 1 stores false, saving when the value
        /// changes. Afterwards every call broadcasts SystemSettingChanged and saves again, even
        /// when nothing changed.
        /// </summary>
        private void cmbSendMsgMode_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            vm = XntSystemSetting.SysSetting;
            if (vm == null)
            {
                return;
            }
            if (cmbSendMsgMode.SelectedIndex == 0)
            {
                if (vm.Useful.SendMsgForEnter == false)
                {
                    vm.Useful.SendMsgForEnter = true;
                    vm.SaveXntSystemSetting();
                }
            }
            else if (cmbSendMsgMode.SelectedIndex == 1)
            {
                if (vm.Useful.SendMsgForEnter == true)
                {
                    vm.Useful.SendMsgForEnter = false;
                    vm.SaveXntSystemSetting();
                }
            }

            //свя╒ок╣
            XMessageManager.MessageMnger.SendMsg_SystemSettingChanged(null);
            // This save runs on every selection change, unlike the conditional saves above.
            vm.SaveXntSystemSetting();
        }

        /// <summary>
        /// Maps the combo index to the system message display time: 0→30, 1→60, 2→90, 3→-1. This is
        /// the reverse of the mapping in RadWindow_Loaded, and each value is only written and saved
        /// when it differs from the stored one.
        /// </summary>
        private void cmbSysViewTime_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            vm = XntSystemSetting.SysSetting;
            if (vm == null)
            {
                return;
            }
            if (cmbSysViewTime.SelectedIndex == 0)
            {
                if (vm.Useful.SysMsgViewLiveTime != 30)
                {
                    vm.Useful.SysMsgViewLiveTime = 30;
                    vm.SaveXntSystemSetting();
                }
            }
            else if (cmbSysViewTime.SelectedIndex == 1)
            {
                if (vm.Useful.SysMsgViewLiveTime != 60)
                {
                    vm.Useful.SysMsgViewLiveTime = 60;
                    vm.SaveXntSystemSetting();
                }
            }
            else if (cmbSysViewTime.SelectedIndex == 2)
            {
                if (vm.Useful.SysMsgViewLiveTime != 90)
                {
                    vm.Useful.SysMsgViewLiveTime = 90;
                    vm.SaveXntSystemSetting();
                }
            }
            else if (cmbSysViewTime.SelectedIndex == 3)
            {
                if (vm.Useful.SysMsgViewLiveTime != -1)
                {
                    vm.Useful.SysMsgViewLiveTime = -1;
                    vm.SaveXntSystemSetting();
                }
            }
        }

        /// <summary>
        /// Stores whether updates are checked at start-up. An indeterminate checkbox state compares
        /// unequal to true and is stored as false.
        /// </summary>
        private void chkUpdate_Click(object sender, RoutedEventArgs e)
        {
            vm = XntSystemSetting.SysSetting;
            if (vm == null)
            {
                return;
            }
            if (chkUpdate.IsChecked == true)
            {
                vm.Useful.CheckUpdateWhenSetup = true;
            }
            else
            {
                vm.Useful.CheckUpdateWhenSetup = false;
            }
            vm.SaveXntSystemSetting();
        }

        /// <summary>
        /// Auto-start is applied through the settings object's SetRegistryKey or DeleteRegistryKey,
        /// not by setting Useful.AutoSetup here, and the settings are saved afterwards.
        /// </summary>
        private void chkAutoSetup_Click(object sender, RoutedEventArgs e)
        {
            vm = XntSystemSetting.SysSetting;
            if (vm == null)
            {
                return;
            }
            if (chkAutoSetup.IsChecked == true)
            {
                vm.SetRegistryKey();
            }
            else
            {
                vm.DeleteRegistryKey();
            }
            vm.SaveXntSystemSetting();
        }

        /// <summary>
        /// Applies the topmost choice to the running main window immediately as well as storing it,
        /// so no restart is needed for it to take effect.
        /// </summary>
        private void chkTopMost_Click(object sender, RoutedEventArgs e)
        {
            vm = XntSystemSetting.SysSetting;
            if (vm == null)
            {
                return;
            }
            if (chkTopMost.IsChecked == true)
            {
                vm.Useful.MainViewTopmost = true;
                System.Windows.Application.Current.MainWindow.Topmost = true;
            }
            else
            {
                vm.Useful.MainViewTopmost = false;
                System.Windows.Application.Current.MainWindow.Topmost = false;
            }
            XntSystemSetting.SysSetting.SaveXntSystemSetting();
        }

        //屏幕截图设置
        private void btnScreen_Click(object sender, RoutedEventArgs e)
        {
            // Dialog-based hotkey editor, seeded with the saved keys. Its result follows the same
            // rules as ReHotKey, but reads win.Key1 to Key3 and only updates btnScreen, not
            // txtScreen.
            ScreenKeySettingWin win = new ScreenKeySettingWin();
            win.Owner = this;
            win.InitData(DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1, DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2, DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey3);
            win.ShowDialog();
            if (win.DialogResult == true)
            {
                if (!string.IsNullOrWhiteSpace(win.Key1) && !string.IsNullOrWhiteSpace(win.Key2) && !string.IsNullOrWhiteSpace(win.Key3))
                {
                    System.Windows.Forms.KeysConverter k = new System.Windows.Forms.KeysConverter();
                    // With three parts, the third part is parsed by the WinForms KeysConverter and
                    // registered with Alt|Control fixed, whatever text Key1 and Key2 hold; for
                    // example "Ctrl", "Alt", "A" registers Ctrl+Alt+A.
                    System.Windows.Forms.Keys Keyvalue = (System.Windows.Forms.Keys)k.ConvertFromString(win.Key3);
                    IntPtr handle = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
                    // The old registration under id 7891 is removed first, so a failed attempt
                    // leaves no hotkey until RestoreHotKey puts the saved one back.
                    Win32API.UnregisterHotKey(handle, 7891);
                    bool isRegSuccess = Win32API.RegisterHotKey(handle, 7891, KeyModifiers.Alt | KeyModifiers.Control, Keyvalue);

                    // Settings are only changed and saved after the OS registration succeeds, so
                    // the stored keys always describe the last combination that registered.
                    if (isRegSuccess == true)
                    {
                        DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1 = win.Key1;
                        DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2 = win.Key2;
                        DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey3 = win.Key3;
                        this.btnScreen.Content = DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1 + "+" + DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2 + "+" + DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey3;
                        DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.SaveXntSystemSetting();
                    }
                    else
                    {
                        RestoreHotKey(handle);
                        // The hotKeyName shown in the error is built from the saved keys, which
                        // RestoreHotKey has just re-registered.
                        string hotKeyName = DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1 + "+" + DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2 + "+" + DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey3;
                        TipAlert tipAlert = new TipAlert(MessageBoxState.ERROR, "热键" + hotKeyName + "注册失败, 可能原因是热键已被其他应用使用。", this);
                        tipAlert.ShowDialog();
                    }
                }
                else if (!string.IsNullOrWhiteSpace(win.Key1) && !string.IsNullOrWhiteSpace(win.Key2) && string.IsNullOrWhiteSpace(win.Key3))
                {
                    // With two parts, the modifier comes from Key1's text: anything containing
                    // "ctrl" maps to Control, otherwise anything containing "alt" maps to Alt, and
                    // any other text registers with no modifier.
                    KeyModifiers m = KeyModifiers.None;
                    if (win.Key1.ToLower().Contains("ctrl"))
                    {
                        m = KeyModifiers.Control;
                    }
                    else if (win.Key1.ToLower().Contains("alt"))
                    {
                        m = KeyModifiers.Alt;
                    }
                    IntPtr handle = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
                    System.Windows.Forms.KeysConverter k = new System.Windows.Forms.KeysConverter();
                    System.Windows.Forms.Keys Keyvalue = (System.Windows.Forms.Keys)k.ConvertFromString(win.Key2);
                    Win32API.UnregisterHotKey(handle, 7891);
                    bool isRegSuccess = Win32API.RegisterHotKey(handle, 7891, m, Keyvalue);
                    if (isRegSuccess == true)
                    {
                        DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1 = win.Key1;
                        DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2 = win.Key2;
                        DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey3 = win.Key3;
                        this.btnScreen.Content = DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1 + "+" + DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2;
                        DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.SaveXntSystemSetting();
                    }
                    else
                    {
                        RestoreHotKey(handle);
                        string hotKeyName = DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1 + "+" + DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2;
                        TipAlert tipAlert = new TipAlert(MessageBoxState.ERROR, "热键" + hotKeyName + "注册失败, 可能原因是热键已被其他应用使用。", this);
                        tipAlert.ShowDialog();
                    }
                }
                else if (!string.IsNullOrWhiteSpace(win.Key1) && string.IsNullOrWhiteSpace(win.Key2) && string.IsNullOrWhiteSpace(win.Key3))
                {
                    // With a single part, for example "无", the hotkey is only unregistered, and
                    // that text is saved as SKey1 so the window later shows the "<无>" placeholder.
                    IntPtr handle = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
                    Win32API.UnregisterHotKey(handle, 7891);

                    DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1 = win.Key1;
                    DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2 = win.Key2;
                    DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey3 = win.Key3;
                    this.btnScreen.Content = DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1;
                    DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.SaveXntSystemSetting();
                }
            }
        }

        /// <summary>
        /// Hotkey parts being edited in txtScreen, filled by txtScreen_PreviewKeyDown and
        /// btnDeafultHotKey_Click and consumed by ReHotKey; an empty or null part marks a shorter
        /// combination.
        /// </summary>
        public string Key1 { get; private set; }
        public string Key2 { get; private set; }
        public string Key3 { get; private set; }

        /// <summary>
        /// Selects the whole current text on focus, so the displayed combination reads as one unit
        /// while a new one is typed.
        /// </summary>
        private void txtScreen_GotFocus(object sender, RoutedEventArgs e)
        {
            this.txtScreen.SelectAll();
            e.Handled = true;
        }

        /// <summary>
        /// Leaving the field commits the captured keys through ReHotKey. If that returns false, the
        /// editor falls back to the "无" state without saving it, and the previous hotkey stays
        /// registered through RestoreHotKey.
        /// </summary>
        private void txtScreen_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ReHotKey() == false)
            {
                this.Key1 = "无";
                this.Key2 = "";
                this.Key3 = "";
                this.txtScreen.Text = "<" + Key1 + ">";
                this.txtScreen.Foreground = System.Windows.Media.Brushes.Black;
            }
        }

        /// <summary>
        /// A mouse press anywhere in the window moves focus out of txtScreen, which raises
        /// txtScreen_LostFocus and so commits or rejects the captured combination.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.txtScreen.IsFocused)
            {
                this.txtScreen.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
            }
        }

        /// <summary>
        /// Builds Key1 to Key3 from the keys held at the moment of each key press, instead of
        /// letting text be typed; every press is marked handled. Only the left Ctrl and Alt keys
        /// are checked as modifiers, and Shift presses are swallowed without changing anything.
        /// </summary>
        private void txtScreen_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift || e.SystemKey == Key.RightShift || e.SystemKey == Key.LeftShift)
            {
                e.Handled = true;
                return;
            }
            // Left Ctrl and left Alt held together give a three-part combination. For example,
            // holding both and pressing A sets "Ctrl", "Alt", "A" and shows "Ctrl + Alt + A" in
            // black. If the key pressed is one of the modifiers themselves, the text ends in "+ "
            // in red and Key3 is left empty.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                this.Key1 = "Ctrl";
                this.Key2 = "Alt";

                if (e.Key != Key.LeftAlt && e.Key != Key.LeftCtrl)
                {
                    this.Key3 = e.Key.ToString();
                    txtScreen.Text = Key1 + " + " + Key2 + " + " + Key3;
                    this.txtScreen.Foreground = System.Windows.Media.Brushes.Black;
                }
                else
                {
                    this.txtScreen.Text = Key1 + " + " + Key2 + " + ";
                    this.Key3 = "";
                    this.txtScreen.Foreground = System.Windows.Media.Brushes.Red;
                }
            }
            else if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                // Ctrl alone gives the two-part form, for example Ctrl+F1 gives "Ctrl" and "F1". A
                // modifier press shows the unfinished "Ctrl + " in red with Key2 and Key3 cleared.
                this.Key1 = "Ctrl";
                if (e.Key != Key.LeftAlt && e.Key != Key.LeftCtrl)
                {
                    this.Key2 = e.Key.ToString();
                    txtScreen.Text = Key1 + " + " + Key2;
                    this.Key3 = "";
                    this.txtScreen.Foreground = System.Windows.Media.Brushes.Black;
                }
                else
                {
                    this.txtScreen.Text = Key1 + " + ";
                    this.Key2 = "";
                    this.Key3 = "";
                    this.txtScreen.Foreground = System.Windows.Media.Brushes.Red;
                }
            }
            else if (Keyboard.IsKeyDown(Key.LeftAlt))
            {
                // While Alt is held, WPF reports the real key in SystemKey with Key set to
                // Key.System, so the second part is read from SystemKey. For example, Alt+S gives
                // "Alt" and "S"; anything else leaves the unfinished red "Alt + ".
                this.Key1 = "Alt";
                if (e.Key != Key.LeftAlt && e.Key != Key.LeftCtrl)
                {
                    if (e.Key == Key.System && e.SystemKey != Key.LeftAlt)
                    {
                        this.Key2 = e.SystemKey.ToString();
                        txtScreen.Text = Key1 + " + " + Key2;
                        this.Key3 = "";
                        this.txtScreen.Foreground = System.Windows.Media.Brushes.Black;
                    }
                    else
                    {
                        this.txtScreen.Text = Key1 + " + ";
                        this.Key2 = "";
                        this.Key3 = "";
                        this.txtScreen.Foreground = System.Windows.Media.Brushes.Red;
                    }
                }
                else
                {
                    this.txtScreen.Text = Key1 + " + ";
                    this.Key2 = "";
                    this.Key3 = "";
                    this.txtScreen.Foreground = System.Windows.Media.Brushes.Red;
                }
            }
            else if (e.Key == Key.Escape || e.Key == Key.Back)
            {
                this.Key1 = "无";
                this.Key2 = "";
                this.Key3 = "";
                this.txtScreen.Text = "<" + Key1 + ">";
                this.txtScreen.Foreground = System.Windows.Media.Brushes.Black;
            }

            e.Handled = true;
            if (!string.IsNullOrWhiteSpace(this.txtScreen.Text))
            {
                // Keeps the caret after the last character of the rebuilt text.
                txtScreen.CaretIndex = this.txtScreen.Text.Length;
            }
        }

        /// <summary>
        /// Restores the default Alt+S hotkey through ReHotKey with bdefault set, which selects the
        /// default-specific error message on failure. The text box is only refreshed when
        /// registration succeeds.
        /// </summary>
        private void btnDeafultHotKey_Click(object sender, RoutedEventArgs e)
        {
            this.Key1 = "Alt";
            this.Key2 = "S";
            this.Key3 = null;
            bool isReSet = ReHotKey(true);
            if (isReSet == true)
            {
                // The format is chosen from the just-saved settings, which now equal Key1 to Key3;
                // with the default, Key3 is null, so this shows "Alt + S".
                if (!string.IsNullOrWhiteSpace(DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1) &&
                !string.IsNullOrWhiteSpace(DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2) &&
                !string.IsNullOrWhiteSpace(DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey3))
                {
                    this.txtScreen.Text = Key1 + " + " + Key2 + " + " + Key3;
                }
                else if (!string.IsNullOrWhiteSpace(DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1) &&
                    !string.IsNullOrWhiteSpace(DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2) &&
                    string.IsNullOrWhiteSpace(DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey3))
                {
                    this.txtScreen.Text = Key1 + " + " + Key2;
                }
                else
                {
                    this.txtScreen.Text = "<无>";
                }
            }
        }

        /// <summary>
        /// Registers the combination in Key1 to Key3 under id 7891 and returns true when the
        /// settings were saved. It returns false when registration fails, or when no branch
        /// applies, for example Key2 blank but Key3 set. The branch is chosen by which parts are
        /// non-blank, with the same modifier rules as btnScreen_Click. On failure, the saved
        /// combination is re-registered and an error dialog is shown.
        /// </summary>
        public bool ReHotKey(bool bdefault = false)
        {
            bool res = false;
            if (!string.IsNullOrWhiteSpace(Key1) && !string.IsNullOrWhiteSpace(Key2) && !string.IsNullOrWhiteSpace(Key3))
            {
                System.Windows.Forms.KeysConverter k = new System.Windows.Forms.KeysConverter();
                // KeysConverter turns the captured key name, such as "A" or "F1", into a WinForms
                // Keys value; a name it cannot parse makes ConvertFromString throw, and nothing
                // here catches that.
                System.Windows.Forms.Keys Keyvalue = (System.Windows.Forms.Keys)k.ConvertFromString(Key3);
                IntPtr handle = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
                Win32API.UnregisterHotKey(handle, 7891);
                bool isRegSuccess = Win32API.RegisterHotKey(handle, 7891, KeyModifiers.Alt | KeyModifiers.Control, Keyvalue);
                if (isRegSuccess == true)
                {
                    DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1 = Key1;
                    DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2 = Key2;
                    DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey3 = Key3;
                    this.btnScreen.Content = DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1 + "+" + DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2 + "+" + DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey3;
                    DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.SaveXntSystemSetting();
                    res = true;
                }
                else
                {
                    RestoreHotKey(handle);
                    string hotKeyName = DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1 + "+" + DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2 + "+" + DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey3;
                    TipAlert tipAlert = new TipAlert(MessageBoxState.FALSE, "无法设置热键" + hotKeyName + ", 可能被其他应用占用", this);
                    tipAlert.ShowDialog();
                }
            }
            else if (!string.IsNullOrWhiteSpace(Key1) && !string.IsNullOrWhiteSpace(Key2) && string.IsNullOrWhiteSpace(Key3))
            {
                KeyModifiers m = KeyModifiers.None;
                if (Key1.ToLower().Contains("ctrl"))
                {
                    m = KeyModifiers.Control;
                }
                else if (Key1.ToLower().Contains("alt"))
                {
                    m = KeyModifiers.Alt;
                }
                IntPtr handle = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
                System.Windows.Forms.KeysConverter k = new System.Windows.Forms.KeysConverter();
                System.Windows.Forms.Keys Keyvalue = (System.Windows.Forms.Keys)k.ConvertFromString(Key2);
                Win32API.UnregisterHotKey(handle, 7891);
                bool isRegSuccess = Win32API.RegisterHotKey(handle, 7891, m, Keyvalue);
                if (isRegSuccess == true)
                {
                    DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1 = Key1;
                    DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2 = Key2;
                    DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey3 = Key3;
                    this.btnScreen.Content = DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1 + "+" + DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2;
                    DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.SaveXntSystemSetting();
                    res = true;
                }
                else
                {
                    RestoreHotKey(handle);
                    string hotKeyName = DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1 + "+" + DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2;
                    if (bdefault == true)
                    {
                        TipAlert tipAlert = new TipAlert(MessageBoxState.ERROR, "默认截图热键可能被其他应用占用，暂时无法恢复", this);
                        tipAlert.ShowDialog();
                    }
                    else
                    {
                        TipAlert tipAlert = new TipAlert(MessageBoxState.ERROR, "无法设置热键" + hotKeyName + ", 可能被其他应用占用", this);
                        tipAlert.ShowDialog();
                    }      
                }
            }
            else if (string.IsNullOrWhiteSpace(Key2) && string.IsNullOrWhiteSpace(Key3))
            {
                IntPtr handle = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
                Win32API.UnregisterHotKey(handle, 7891);
                DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1 = Key1;
                DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey2 = Key2;
                DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey3 = Key3;
                this.btnScreen.Content = DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.SKey1;
                DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.SaveXntSystemSetting();
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Re-registers the combination saved in Useful after a failed attempt, because the caller
        /// already unregistered id 7891. It uses the same three-part and two-part rules, ignores
        /// the result, and registers nothing when only SKey1 is saved.
        /// </summary>
        private void RestoreHotKey(IntPtr handle)
        {
            var useful = XntSystemSetting.SysSetting.Useful;
            System.Windows.Forms.KeysConverter k = new System.Windows.Forms.KeysConverter();
            if (!string.IsNullOrWhiteSpace(useful.SKey1) && !string.IsNullOrWhiteSpace(useful.SKey2) && !string.IsNullOrWhiteSpace(useful.SKey3))
            {
                Win32API.RegisterHotKey(handle, 7891, KeyModifiers.Alt | KeyModifiers.Control, (System.Windows.Forms.Keys)k.ConvertFromString(useful.SKey3));
            }
            else if (!string.IsNullOrWhiteSpace(useful.SKey1) && !string.IsNullOrWhiteSpace(useful.SKey2))
            {
                KeyModifiers m = KeyModifiers.None;
                if (useful.SKey1.ToLower().Contains("ctrl"))
                {
                    m = KeyModifiers.Control;
                }
                else if (useful.SKey1.ToLower().Contains("alt"))
                {
                    m = KeyModifiers.Alt;
                }
                Win32API.RegisterHotKey(handle, 7891, m, (System.Windows.Forms.Keys)k.ConvertFromString(useful.SKey2));
            }
        }

        /// <summary>
        /// Removes the SettingsUpdate subscription made in RadWindow_Loaded, so CheckUpdateMsg no
        /// longer runs for this window.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            XMessageManager.MessageMnger.XUnregister<string>(this, XMessageType.SettingsUpdate, CheckUpdateMsg);
        }
        
    }
}
