/*
 * A WPF settings panel with three pages, system settings, about and change user, switched by radio
 * buttons that show one grid and collapse the other two. On load it copies the shared
 * XntSystemSetting.SysSetting object into the checkboxes, combo boxes and hotkey box. Each change
 * handler fetches that object again, updates one value and calls SaveXntSystemSetting, so handlers
 * still work after Unloaded has cleared the cached field. The screenshot hotkey is typed into a
 * text box as up to three key names and registered on the main window's handle under id 7891. If
 * registration fails, the previously saved combination is registered again. The change-user and
 * exit actions ask for confirmation, stop uploads and remote sessions, then tear down connections
 * and shared state.
 */
namespace DrariBex.SysMenu.View
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;

    using Microsoft.Win32;

    using Telerik.Windows.Controls;

    using DrariBex.ResLibUploadControl.ResLib;
    using DrariBex.Core.XMessage;
    using DrariBex.Core;
    using DrariBex.Common;
    using DrariBex.Common.TipWindow;
    using DrariBex.Core.SystemSetting;
    using DrariBex.DrariBexRemoteUserControl;
    using DrariBex.Core.GardaVia;
    using DrariBex.Login.ViewModel;
    using DrariBex.Common.Helper;
    using DrariBex.Contacts.ViewModel;
    using DrariBex.History;
    using DrariBex.Core.Node;
    using LoggerHelper;
    using DrariBex.CustomizationReourses;


    /// <summary>
    /// SystemSettingCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSettingCtrl : UserControl
    {
        /// <summary>
        /// Cached settings object. Loaded sets it, Unloaded sets it to null, and every handler
        /// reassigns it from XntSystemSetting.SysSetting before use, so it is never relied on
        /// across events.
        /// </summary>
        private XntSystemSetting vm;
        /// <summary>
        /// Holds the CheckUpdate subscription added at the end of Loaded. Window_Unloaded removes
        /// it through UnRegisterXMessage.
        /// </summary>
        XFMessageManager MessageManager = new XFMessageManager();

        public SystemSettingCtrl()
        {
            this.InitializeComponent();

            this.Loaded += new RoutedEventHandler(this.SystemSettingCtrl_Loaded);
            this.Unloaded += new RoutedEventHandler(this.SystemSettingCtrl_Unloaded);

            // The font-size choices are doubles. cmbFontSize_SelectionChanged parses the selected
            // item back into a double, and Loaded later replaces this selection with the saved
            // FontSize.
            List<double> sizeList = new List<double>() { 10, 14, 24, 32, 48 };
            this.cmbFontSize.ItemsSource = sizeList;
            this.cmbFontSize.SelectedItem = 14;
            // Makes the system settings page the starting page when the control is created.
            this.SyssetRadioButton.IsChecked = true;
        }

        /// <summary>
        /// Fills every control from the saved settings and the logged-in user's data, then
        /// subscribes to update-check results. The history border is shown or hidden by IM mode
        /// before anything else, so that happens even when the settings object is missing.
        /// </summary>
        private void SystemSettingCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // 如果是网盘转发的模式，将隐藏转发历史相关的选项

            if (IMSelector.Instance.isIM == IMPassway.Gardavia)
            {
                this.borderHistorySet.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.borderHistorySet.Visibility = Visibility.Visible;
            }

            // load the vm
            this.vm = XntSystemSetting.SysSetting;

            // restore the status
            if (this.vm == null)
            {
                // With no settings object, this return also skips the About section and the
                // CheckUpdate registration below.
                return;
            }

            // The registry entry decides the autostart state, and Useful.AutoSetup is overwritten
            // to match it. It is not saved here.
            if (this.vm.GetRegistryKey())
            {
                this.chkAutoSetup.IsChecked = true;
                this.vm.Useful.AutoSetup = true;
            }
            else
            {
                this.chkAutoSetup.IsChecked = false;
                this.vm.Useful.AutoSetup = false;
            }

            if (this.vm.Useful.MainViewTopmost)
            {
                this.chkTopMost.IsChecked = true;

            }
            else
            {
                this.chkTopMost.IsChecked = false;
            }

            if (this.vm.Useful.CheckUpdateWhenSetup)
            {
                this.chkUpdate.IsChecked = true;

            }
            else
            {
                this.chkUpdate.IsChecked = false;
            }

            if (this.vm.Useful.AutoEnterDigitalCampus)
            {
                this.chkAutoDigitalCampus.IsChecked = true;

            }
            else
            {
                this.chkAutoDigitalCampus.IsChecked = false;
            }

            if (this.vm.Useful.PopUpSystemTip)
            {
                this.chkPopUpSystemTip.IsChecked = true;
            }
            else
            {
                this.chkPopUpSystemTip.IsChecked = false;
            }

            // Maps the stored lifetime to a combo index: 30→0, 60→1, 90→2, and -1 or any other
            // value→3. For example, a stored 45 shows as index 3. The selection handler writes -1
            // back for index 3.
            if (this.vm.Useful.SysMsgViewLiveTime == -1)
            {
                this.cmbSysViewTime.SelectedIndex = 3;

            }
            else if (this.vm.Useful.SysMsgViewLiveTime == 30)
            {
                this.cmbSysViewTime.SelectedIndex = 0;
            }
            else if (this.vm.Useful.SysMsgViewLiveTime == 60)
            {
                this.cmbSysViewTime.SelectedIndex = 1;
            }
            else if (this.vm.Useful.SysMsgViewLiveTime == 90)
            {
                this.cmbSysViewTime.SelectedIndex = 2;
            }
            else
            {
                this.cmbSysViewTime.SelectedIndex = 3;
            }

            // Index 0 means Enter sends the message, and index 1 is the other send mode.
            if (this.vm.Useful.SendMsgForEnter)
            {
                this.cmbSendMsgMode.SelectedIndex = 0;
            }
            else
            {
                this.cmbSendMsgMode.SelectedIndex = 1;
            }

            // Index 0 means sound on, and index 1 means sound off.
            if (this.vm.Useful.OpenSound)
            {
                this.cmbSound.SelectedIndex = 0;
            }
            else
            {
                this.cmbSound.SelectedIndex = 1;
            }

            // Only a stored value of exactly 7 selects the 7-day button. Any other value shows the
            // 30-day option.
            if (this.vm.RoamingCfg.RoamingTime == 7)
            {
                this.roaming7day.IsChecked = true;
            }
            else
            {
                this.roaming30day.IsChecked = true;
            }

            this.cmbFontSize.SelectedItem = this.vm.Useful.FontSize;

            // Key1–Key3 start from the saved combination. A LostFocus without edits therefore
            // registers the same keys again.
            this.Key1 = XntSystemSetting.SysSetting.Useful.SKey1;
            this.Key2 = XntSystemSetting.SysSetting.Useful.SKey2;
            this.Key3 = XntSystemSetting.SysSetting.Useful.SKey3;


            // Builds the hotkey text from the saved keys. Three parts give "Ctrl + Alt + P", two
            // parts give "Alt + S", and anything else shows the "none" placeholder.
            if (!string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey1) && !string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey2) && !string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey3))
            {
                this.txtScreen.Text = Key1 + " + " + Key2 + " + " + Key3;
            }
            else if (!string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey1) && !string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey2) && string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey3))
            {
                this.txtScreen.Text = Key1 + " + " + Key2;
            }
            else
            {
                this.txtScreen.Text = "<无>";
            }

            #region 关于

            // Looks up the cached avatar path for the current user's bare JID. An empty result
            // falls back to the bundled default image under the startup folder.
            string headerpath = new GardaViaUserHeaderManager(Core.FensaVio.Config.XFMainConfig.GetJid(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId).Bare, false).GetLocalUserHeader();

            if (string.IsNullOrWhiteSpace(headerpath))
            {
                headerpath = System.Windows.Forms.Application.StartupPath + "\\Images\\defaultheader\\userheader.png";
            }

            // BeginInit/EndInit must surround the UriSource assignment. BitmapImage only applies
            // property changes made inside that block.
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(headerpath, UriKind.RelativeOrAbsolute);
            bi.EndInit();

            this.imgUserHeader.Source = bi;

            this.txtUserName.Text = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName;
            this.txtVerInfo.Text = string.Format("当前版本{0}", SettingsFactory.CurrentSettings.ClientVersion);
            this.txtVerOwner.Text = string.Format("版权所有©{0}", SettingsFactory.CurrentSettings.SchoolName);

            // LOGO
            if (SettingsFactory.CurrentSettings.SchoolNo == "dorronia" || SettingsFactory.CurrentSettings.SchoolNo == "lorsaren")
            {


                BitmapImage biLogo = new BitmapImage();
                biLogo.BeginInit();
                biLogo.UriSource = new Uri(SettingsFactory.CurrentSettings.ExtendResources["mainlogo1"], UriKind.RelativeOrAbsolute);
                biLogo.EndInit();

                this.imgLogo.Source = biLogo;
            }
            else
            {
                BitmapImage biLogo = new BitmapImage();
                biLogo.BeginInit();
                if (File.Exists(SettingsFactory.CurrentSettings.MainTitleURI))
                {
                    biLogo.UriSource = new Uri(SettingsFactory.CurrentSettings.MainTitleURI, UriKind.RelativeOrAbsolute);
                }
                else
                {
                    biLogo.UriSource = new Uri(@"pack://application:,,,/DrariBex.CustomizationReourses;component/default/mainlogo.png", UriKind.RelativeOrAbsolute);
                }
                biLogo.EndInit();

                this.imgLogo.Source = biLogo;
            }

            this.txtAppName.Text = SettingsFactory.CurrentSettings.AppName;

            #endregion

            // Registered last, after all fields are filled, so CheckUpdateMsg always finds the
            // controls populated.
            this.MessageManager.AddMessage<string>(this, XMessageType.CheckUpdate, CheckUpdateMsg);
        }

        /// <summary>
        /// Drops only the cached settings reference. The message subscription is removed separately
        /// in Window_Unloaded.
        /// </summary>
        private void SystemSettingCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.vm != null)
            {
                this.vm = null;
            }
        }

        #region 关于
        
        /// <summary>
        /// Logs the check if enabled, then disables the button and shows grey "checking" text. The
        /// button is enabled again only in CheckUpdateMsg, when a non-empty message arrives.
        /// </summary>
        private void btnCheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.CheckUpdate))
            {
                string data = BigDataLogger.LoggerInstance.GetVersionData(SettingsFactory.CurrentSettings.ClientVersion);
                BigDataLogger.LoggerInstance.DoLog(EventIds.CheckUpdate, ModuleIds.SettingModule, data);
            }
            this.btnCheckUpdate.IsEnabled = false;
            this.txtUpdateTip.Text = "正在检查更新...";
            this.txtUpdateTip.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff666666"));
            this.txtUpdateTip.Visibility = Visibility.Visible;
            UpdataManager.StartUpUpdateApp(true, false);
        }

        /// <summary>
        /// Handles CheckUpdate messages. Empty or whitespace text is ignored, so the button stays
        /// disabled. Other text is applied through the application dispatcher, so it can be called
        /// from any thread.
        /// </summary>
        public void CheckUpdateMsg(string msg)
        {
            if (string.IsNullOrWhiteSpace(msg))
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Any text without the "latest version" phrase is shown in red. The colour
                        // goes back to grey only on the next btnCheckUpdate_Click.
                        if (!msg.Contains("最新版本"))
                        {
                            this.txtUpdateTip.Foreground = Brushes.Red;
                        }
                        this.btnCheckUpdate.IsEnabled = true;
                        this.txtUpdateTip.Text = msg;
                        this.txtUpdateTip.Visibility = Visibility.Visible;
                    }));
        }

        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Switches user after up to three confirmations. Declining the first, the upload or the
        /// remote-session prompt returns before anything is torn down. After that, the steps stop
        /// network activity, save the login, clear shared caches and view models, and finally close
        /// the owner window.
        /// </summary>
        private void btnChangeUser_Click(object sender, RoutedEventArgs e)
        {
            //用户要求，切换用户前需要确定。
            BaseWindow bw = new TipAlert(MessageBoxState.YesNo, "切换用户后当前用户将下线, 确定要这样做吗?", Application.Current.MainWindow);
            // Each prompt is modal. DialogResult is read only after the dialog has closed.
            bw.ShowDialog();
            if (bw.DialogResult == true)
            {
                
                //上传资源库
                if (ResLibUploadMnger.Mnger.Window != null && ResLibUploadMnger.Mnger.Window.ExistUploading())
                {
                    BaseWindow uploadBw = new TipAlert(MessageBoxState.YesNo, "切换用户后将停止当前正在上传的任务, 您确定要这样做吗?", Application.Current.MainWindow);
                    uploadBw.ShowDialog();
                    if (uploadBw.DialogResult == true)
                    {
                        ResLibUploadMnger.Mnger.Window.StopUpload();
                    }
                    else
                    {
                        return;
                    }
                }

                //远程辅导检查
                if (RemoteDisplayControl.IsRunning)
                {
                    BaseWindow remoteBw = new TipAlert(MessageBoxState.YesNo, "目前存在一个远程会话，将关闭此远程连接，继续吗?", Application.Current.MainWindow);
                    remoteBw.ShowDialog();
                    if (remoteBw.DialogResult != true)
                    {
                        return;
                    }

                    // The remote session is marked as not running before it is stopped. It is then
                    // closed only if its window is open.
                    RemoteDisplayControl.IsRunning = false;
                    if (RemoteDisplayControl.RemoteControlInstent != null)
                    {
                        RemoteDisplayControl.RemoteControlInstent.Stop();
                        if (RemoteDisplayControl.IsOpen)
                        {
                            RemoteDisplayControl.RemoteControlInstent.Close();
                        }
                    }
                }

                // 退出日志
                if(BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.ChangeUser))
                {
                    BigDataLogger.LoggerInstance.DoLog(EventIds.ChangeUser, ModuleIds.SettingModule);
                }

                //1.停止所有线程
                Core.XMessage.XMessageManager.MessageMnger.SendMsg_CloseReconnectTimer(null);
                // Reconnection and online checks are stopped before the XMPP socket is
                // disconnected.
                CheckNode.CheckNodeIns.IsCheckOnline = false;
                Core.GardaViaXMPPClient.Client.AgsXmpp.SocketDisconnect();
                //2.清理系统通知
                SystemMessageWindow.ClearAllMessage();
                // Saves the current account and password as the login configuration before the
                // user data is cleared below.
                new LoginManager().SaveLoginConfig(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.accountId, GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.password, true, false);
                GardaViaUserHeaderManager.dicTask.Clear();
                GardaViaFaceListViewModel._gardaViaFaceListViewModel.ClearData();
                // Tags the main window "True", the same marker btnExit_Click sets before shutting
                // down.
                Application.Current.MainWindow.Tag = "True";

                // Broadcasts the user change before the per-user managers and view models below
                // are cleared.
                Core.XMessage.XMessageManager.MessageMnger.SendMsg_ChangedUser(null);
                Core.GardaVia.FileUpDownloadSocketManager.CloseAndClearAll();
                Core.GardaVia.GardaViaUserManager.GardaViaMnger.ClearDataWhenChangeUser();
                Contacts.ViewModel.CurrentContactViewModel.CurrentContactVM.Cleanup();
                DrariBex.SysMenu.ViewModel.NotifyIconViewModel.NotifyVM.MsgItems.Clear();
                DrariBex.SysMenu.ViewModel.NotifyIconViewModel.NotifyVM.Visible = Visibility.Collapsed;
                // Closing the hosting window is the last step, after all shared state has been
                // reset.
                this.CloseOwner();
            }
        }
        #endregion

        #region 系统设置

        /// <summary>
        /// Exits the application. Cancelling an upload or remote-session prompt returns from inside
        /// the try, so nothing shuts down. An exception in any earlier step is logged, and the tag
        /// and Shutdown still run.
        /// </summary>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            #region 停止各种操作
            // Without a current Application, the method does nothing.
            if (Application.Current != null)
            {
                try
                {
                    //上传资源库
                    if (ResLibUploadMnger.Mnger.Window != null && ResLibUploadMnger.Mnger.Window.ExistUploading())
                    {
                        BaseWindow bw = new TipAlert(MessageBoxState.YesNo, "目前有文件正在上传资源库，将停止该任务，继续吗?", Application.Current.MainWindow);
                        bw.ShowDialog();
                        if (bw.DialogResult == true)
                        {
                            ResLibUploadMnger.Mnger.Window.StopUpload();
                        }
                        else
                        {
                            return;
                        }
                    }
                    //远程辅导检查
                    if (RemoteDisplayControl.IsRunning)
                    {
                        BaseWindow bw = new TipAlert(MessageBoxState.YesNo, "目前存在一个远程会话，将关闭此远程连接，继续吗?", Application.Current.MainWindow);
                        bw.ShowDialog();
                        if (bw.DialogResult != true)
                        {
                            return;
                        }
                    }

                    // 退出日志
                    if(BigDataLogger.LoggerInstance.CheckIfNeedLog(LoggerHelper.EventIds.Quit))
                    {
                        BigDataLogger.LoggerInstance.DoLog(LoggerHelper.EventIds.Quit, ModuleIds.SettingModule);
                    }

                    //1.单例类FileUpDownloadSocketManager，离线保存上传文件。
                    Core.GardaVia.FileUpDownloadSocketManager.CloseAndClearAll();
                }
                catch (Exception ex)
                {
                    DrariBex_Core_Log.WriteLog(ex, "退出网盘失败");
                }
                Application.Current.MainWindow.Tag = "True";

                // Shutdown runs after the try/catch, so it runs whether or not the cleanup above
                // failed.
                Application.Current.Shutdown();

                #endregion

            }
        }

        /// <summary>
        /// Saves and logs only when the selection differs from the stored flag. Re-selecting the
        /// current option, or restoring it during Loaded, neither logs nor saves. Log data "1"
        /// means sound on and "0" means sound off.
        /// </summary>
        private void cmbSound_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.vm = XntSystemSetting.SysSetting;

            if (this.vm == null)
            {
                return;
            }

            if (this.cmbSound.SelectedIndex == 0)
            {
                if (!this.vm.Useful.OpenSound)
                {
                    if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.SetVoiceState))
                    {
                        string data = BigDataLogger.LoggerInstance.GetVoiceStateEncodeData("1");
                        BigDataLogger.LoggerInstance.DoLog(EventIds.SetVoiceState, ModuleIds.SettingModule, data);
                    }
                    this.vm.Useful.OpenSound = true;
                    this.vm.SaveXntSystemSetting();
                }
            }
            else if (this.cmbSound.SelectedIndex == 1)
            {
                if (this.vm.Useful.OpenSound)
                {
                    if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.SetVoiceState))
                    {
                        string data = BigDataLogger.LoggerInstance.GetVoiceStateEncodeData("0");
                        BigDataLogger.LoggerInstance.DoLog(EventIds.SetVoiceState, ModuleIds.SettingModule, data);
                    }
                    this.vm.Useful.OpenSound = false;
                    this.vm.SaveXntSystemSetting();                    
                }
            }
        }

        /// <summary>
        /// Saves on every selection, with no check for equality. A selected 24.0 becomes "24"
        /// through ToString and is parsed back to 24.0. A null selection is skipped.
        /// </summary>
        private void cmbFontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.vm = XntSystemSetting.SysSetting;

            if (this.vm == null)
            {
                return;
            }

            if (this.cmbFontSize.SelectedItem != null)
            {
                this.vm.Useful.FontSize = double.Parse(this.cmbFontSize.SelectedItem.ToString());
                this.vm.SaveXntSystemSetting();
            }
        }


        /// <summary>
        /// Like the sound handler, it logs and saves only on a real change. Log data "0" marks
        /// Enter-to-send and "1" marks the other mode.
        /// </summary>
        private void cmbSendMsgMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.vm = XntSystemSetting.SysSetting;

            // check
            if (this.vm == null)
            {
                return;
            }

            if (this.cmbSendMsgMode.SelectedIndex == 0)
            {
                if (!this.vm.Useful.SendMsgForEnter)
                {
                    if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.SetMessageSendType))
                    {
                        string data = BigDataLogger.LoggerInstance.GetSetSendTypeData("0");
                        BigDataLogger.LoggerInstance.DoLog(EventIds.SetMessageSendType, ModuleIds.SettingModule, data);
                    }
                    this.vm.Useful.SendMsgForEnter = true;
                    this.vm.SaveXntSystemSetting();
                }
            }
            else if (this.cmbSendMsgMode.SelectedIndex == 1)
            {
                if (this.vm.Useful.SendMsgForEnter)
                {
                    if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.SetMessageSendType))
                    {
                        string data = BigDataLogger.LoggerInstance.GetSetSendTypeData("1");
                        BigDataLogger.LoggerInstance.DoLog(EventIds.SetMessageSendType, ModuleIds.SettingModule, data);
                    }
                    this.vm.Useful.SendMsgForEnter = false;
                    this.vm.SaveXntSystemSetting();
                }
            }

            // This broadcast and the save below run on every selection, even when the stored value
            // did not change.
            Core.XMessage.XMessageManager.MessageMnger.SendMsg_SystemSettingChanged(null);

            this.vm.SaveXntSystemSetting();
        }

        /// <summary>
        /// Maps combo indexes to lifetimes of 30, 60, 90 or -1. It logs one SystemMsgWait event
        /// only when the value actually changed.
        /// </summary>
        private void cmbSysViewTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string data = "";
            bool isChanged = false;
            this.vm = XntSystemSetting.SysSetting;

            // checkPopup
            if (this.vm == null)
            {
                return;
            }

            // isChanged must be computed before the branches below overwrite SysMsgViewLiveTime.
            // Afterwards every comparison would be false. For example, stored 60 with index 2
            // selected gives true, then 90 is stored and logged.
            if ((this.cmbSysViewTime.SelectedIndex == 0 && this.vm.Useful.SysMsgViewLiveTime != 30) ||
                (this.cmbSysViewTime.SelectedIndex == 1 && this.vm.Useful.SysMsgViewLiveTime != 60) ||
                (this.cmbSysViewTime.SelectedIndex == 2 && this.vm.Useful.SysMsgViewLiveTime != 90) || 
                (this.cmbSysViewTime.SelectedIndex == 3 && this.vm.Useful.SysMsgViewLiveTime != -1)
                )
            {
                isChanged = true;
            }
            
            if (this.cmbSysViewTime.SelectedIndex == 0)
            {
                if (this.vm.Useful.SysMsgViewLiveTime != 30)
                {
                    data = BigDataLogger.LoggerInstance.GetSystemMsgWaitData("30");

                    this.vm.Useful.SysMsgViewLiveTime = 30;
                    this.vm.SaveXntSystemSetting();

                }
            }
            else if (this.cmbSysViewTime.SelectedIndex == 1)
            {
                if (this.vm.Useful.SysMsgViewLiveTime != 60)
                {
                    data = BigDataLogger.LoggerInstance.GetSystemMsgWaitData("60");

                    this.vm.Useful.SysMsgViewLiveTime = 60;
                    this.vm.SaveXntSystemSetting();
                }
            }
            else if (this.cmbSysViewTime.SelectedIndex == 2)
            {
                if (this.vm.Useful.SysMsgViewLiveTime != 90)
                {
                    data = BigDataLogger.LoggerInstance.GetSystemMsgWaitData("90");

                    this.vm.Useful.SysMsgViewLiveTime = 90;
                    this.vm.SaveXntSystemSetting();
                }
            }
            else if (this.cmbSysViewTime.SelectedIndex == 3)
            {
                if (this.vm.Useful.SysMsgViewLiveTime != -1)
                {
                    data = BigDataLogger.LoggerInstance.GetSystemMsgWaitData("-1");

                    // 不删除悬挂式窗体
                    this.vm.Useful.SysMsgViewLiveTime = -1;
                    this.vm.SaveXntSystemSetting();
                }
            }

            // If nothing changed, data stays empty, but logging is skipped then anyway.
            if(isChanged && BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.SystemMsgWait))
            {
                BigDataLogger.LoggerInstance.DoLog(EventIds.SystemMsgWait, ModuleIds.SettingModule, data);
            }
        }

        /// <summary>
        /// Copies the checkbox into CheckUpdateWhenSetup and logs a set or cancel event. An
        /// indeterminate (null) state counts as unchecked.
        /// </summary>
        private void chkUpdate_Click(object sender, RoutedEventArgs e)
        {
            this.vm = XntSystemSetting.SysSetting;

            // checkPopup
            if (this.vm == null)
            {
                return;
            }

            if (this.chkUpdate.IsChecked == true)
            {
                this.vm.Useful.CheckUpdateWhenSetup = true;
                //搜集日志数据
                if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.SetStartupCheck))
                {
                    BigDataLogger.LoggerInstance.DoLog(EventIds.SetStartupCheck, ModuleIds.SettingModule);
                }
            }
            else
            {
                this.vm.Useful.CheckUpdateWhenSetup = false;

                if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.CancelStartupCheck))
                {
                    BigDataLogger.LoggerInstance.DoLog(EventIds.CancelStartupCheck, ModuleIds.SettingModule);
                }
            }

            this.vm.SaveXntSystemSetting();
        }

        /// <summary>
        /// Creates or deletes the autostart registry entry. Afterwards the checkbox is reverted if
        /// Useful.AutoSetup still disagrees. For example, checking it while AutoSetup stays false
        /// unchecks it again, so the box shows the stored outcome rather than the click.
        /// </summary>
        private void chkAutoSetup_Click(object sender, RoutedEventArgs e)
        {
            this.vm = XntSystemSetting.SysSetting;

            if (this.vm == null)
            {
                return;
            }

            if (this.chkAutoSetup.IsChecked == true)
            {
                this.vm.SetRegistryKey();
                if (!this.vm.Useful.AutoSetup)
                {
                    this.chkAutoSetup.IsChecked = false;
                }
            }
            else
            {
                this.vm.DeleteRegistryKey();
                if (this.vm.Useful.AutoSetup)
                {
                    this.chkAutoSetup.IsChecked = true;
                }
            }
            this.vm.SaveXntSystemSetting();
        }
        /// <summary>
        /// Copies the checkbox straight into AutoEnterDigitalCampus and saves. Null counts as
        /// false.
        /// </summary>
        private void chkAutoDigitalCampus_Click(object sender, RoutedEventArgs e)
        {
            this.vm = XntSystemSetting.SysSetting;

            // checkPopup
            if (this.vm == null)
            {
                return;
            }

            if (this.chkAutoDigitalCampus.IsChecked == true)
            {
                this.vm.Useful.AutoEnterDigitalCampus = true;
            }
            else
            {
                this.vm.Useful.AutoEnterDigitalCampus = false;
            }

            this.vm.SaveXntSystemSetting();
        }

        /// <summary>
        /// Copies the checkbox into PopUpSystemTip and saves. Null counts as false.
        /// </summary>
        private void chkPopUpSystemTip_Click(object sender, RoutedEventArgs e)
        {
            this.vm = XntSystemSetting.SysSetting;

            // check
            if (this.vm == null)
            {
                return;
            }

            if (this.chkPopUpSystemTip.IsChecked == true)
            {
                this.vm.Useful.PopUpSystemTip = true;
            }
            else
            {
                this.vm.Useful.PopUpSystemTip = false;
            }

            this.vm.SaveXntSystemSetting();
        }

        /// <summary>
        /// Applies the topmost state to the main window at once, as well as storing it.
        /// </summary>
        private void chkTopMost_Click(object sender, RoutedEventArgs e)
        {
            this.vm = XntSystemSetting.SysSetting;

            // checkPopup
            if (this.vm == null)
            {
                return;
            }

            if (this.chkTopMost.IsChecked == true)
            {
                this.vm.Useful.MainViewTopmost = true;
                Application.Current.MainWindow.Topmost = true;

                if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.SetMainWindowTop))
                {
                    BigDataLogger.LoggerInstance.DoLog(EventIds.SetMainWindowTop, ModuleIds.SettingModule);
                }
            }
            else
            {
                this.vm.Useful.MainViewTopmost = false;
                Application.Current.MainWindow.Topmost = false;

                if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.CancelMainWindowTop))
                {
                    BigDataLogger.LoggerInstance.DoLog(EventIds.CancelMainWindowTop, ModuleIds.SettingModule);
                }
            }

            // Saves through the singleton directly. It is the same object just assigned to vm.
            XntSystemSetting.SysSetting.SaveXntSystemSetting();
        }

        #region 设置截屏的快捷键

        /// <summary>
        /// Key1 is the first part (e.g. "Ctrl", "Alt", or "无" once the combination is cleared).
        /// Key2 is either "Alt" or the main key. Key3 holds the main key only in three-part
        /// Ctrl+Alt combinations.
        /// </summary>
        public string Key1 { get; private set; }

        public string Key2 { get; private set; }

        public string Key3 { get; private set; }

        /// <summary>
        /// Marks the event handled so the select-all is not undone by the focus click.
        /// </summary>
        private void txtScreen_GotFocus(object sender, RoutedEventArgs e)
        {
            this.txtScreen.SelectAll();
            e.Handled = true;
        }

        /// <summary>
        /// Leaving the box registers whatever was typed. If ReHotKey returns false, the box and
        /// Key1–Key3 reset to "none". The saved keys, and any hotkey RestoreHotKey put back, are
        /// left as they were.
        /// </summary>
        private void txtScreen_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!this.ReHotKey())
            {
                this.Key1 = "无";
                this.Key2 = "";
                this.Key3 = "";
                this.txtScreen.Text = "<" + this.Key1 + ">";
                this.txtScreen.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Clicking anywhere while the box has focus moves focus away. That raises
        /// txtScreen_LostFocus and so commits the typed combination.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.txtScreen.IsFocused)
            {
                this.txtScreen.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
            }
        }

        /// <summary>
        /// Builds the combination from the key just pressed plus the current state of left Ctrl and
        /// left Alt. Right Ctrl and right Alt are not checked. Shift alone is swallowed. A modifier
        /// pressed on its own shows an unfinished combination in red, e.g. "Ctrl + ".
        /// </summary>
        private void txtScreen_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift || e.SystemKey == Key.RightShift || e.SystemKey == Key.LeftShift)
            {
                e.Handled = true;
                return;
            }


            // 如果按下的是左右控制键
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                this.Key1 = "Ctrl";
                this.Key2 = "Alt";
                if (e.Key != Key.LeftAlt && e.Key != Key.LeftCtrl)
                {
                    this.Key3 = e.Key.ToString();
                    this.txtScreen.Text = this.Key1 + " + " + this.Key2 + " + " + this.Key3;
                    this.txtScreen.Foreground = Brushes.Black;
                }
                else
                {
                    this.txtScreen.Text = this.Key1 + " + " + this.Key2 + " + ";
                    this.Key3 = "";
                    this.txtScreen.Foreground = Brushes.Red;
                }
            }
            else if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.LeftAlt))
            {
                this.Key1 = "Ctrl";
                if (e.Key != Key.LeftAlt && e.Key != Key.LeftCtrl)
                {
                    this.Key2 = e.Key.ToString();
                    this.txtScreen.Text = this.Key1 + " + " + this.Key2;
                    this.Key3 = "";
                    this.txtScreen.Foreground = Brushes.Black;
                }
                else
                {
                    this.txtScreen.Text = this.Key1 + " + ";
                    this.Key2 = ""; this.Key3 = "";
                    this.txtScreen.Foreground = Brushes.Red;
                }
            }
            else if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                this.Key1 = "Alt";
                if (e.Key != Key.LeftAlt && e.Key != Key.LeftCtrl)
                {
                    // While Alt is held without Ctrl, WPF reports e.Key as Key.System, and the
                    // real key is in SystemKey. Alt+S therefore stores "S" from SystemKey.
                    if (e.Key == Key.System && e.SystemKey != Key.LeftAlt)
                    {
                        this.Key2 = e.SystemKey.ToString();
                        this.txtScreen.Text = this.Key1 + " + " + this.Key2;
                        this.Key3 = "";
                        this.txtScreen.Foreground = Brushes.Black;
                    }
                    else
                    {
                        this.txtScreen.Text = this.Key1 + " + ";
                        this.Key2 = ""; this.Key3 = "";
                        this.txtScreen.Foreground = Brushes.Red;
                    }

                }
                else
                {
                    this.txtScreen.Text = this.Key1 + " + ";
                    this.Key2 = ""; this.Key3 = "";
                    this.txtScreen.Foreground = Brushes.Red;
                }
            }
            else if (e.Key == Key.Escape || e.Key == Key.Back)
            {
                this.Key1 = "无";
                this.Key2 = "";
                this.Key3 = "";
                this.txtScreen.Text = "<" + this.Key1 + ">";
                this.txtScreen.Foreground = Brushes.Black;
            }

            // Marking every key handled stops the text box from inserting typed characters. Its
            // text only ever shows the composed combination.
            e.Handled = true;


            if (!string.IsNullOrWhiteSpace(this.txtScreen.Text))
            {
                this.txtScreen.CaretIndex = this.txtScreen.Text.Length;
            }
        }

        /// <summary>
        /// Restores the default Alt+S combination. Key3 is null, so ReHotKey takes its two-key path
        /// and logs the default-hotkey event. On failure the text is left unchanged, but it is
        /// drawn in black.
        /// </summary>
        private void btnDeafultHotKey_Click(object sender, RoutedEventArgs e)
        {
            this.Key1 = "Alt";
            this.Key2 = "S";
            this.Key3 = null;

            if (ReHotKey(true))
            {
                // After a successful ReHotKey, the saved keys equal Key1–Key3, so these checks on
                // the saved values match the keys shown.
                if (!string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey1) && !string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey2) && !string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey3))
                {
                    this.txtScreen.Text = Key1 + " + " + Key2 + " + " + Key3;
                }
                else if (!string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey1) && !string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey2) && string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey3))
                {
                    this.txtScreen.Text = Key1 + " + " + Key2;
                }
                else
                {
                    this.txtScreen.Text = "<无>";
                }
            }
            this.txtScreen.Foreground = Brushes.Black;
        }

        /// <summary>
        /// 重新设置热键
        /// </summary>
        /// <returns>返回false则截屏快捷键为无, true则为设置了快捷键</returns>
        public bool ReHotKey(bool bdefault = false)
        {
            // 快捷键日志
            if (BigDataLogger.LoggerInstance.CheckIfNeedLog(LoggerHelper.EventIds.SetScreenShootHotKey) || BigDataLogger.LoggerInstance.CheckIfNeedLog(LoggerHelper.EventIds.DefaultScreenShootHotKey))
            {
                // Whichever enabled event triggered the check, bdefault selects which event is
                // written: the default-restore event, or the set event with the "Key1+Key2+Key3"
                // text.
                if (bdefault)
                {
                    BigDataLogger.LoggerInstance.DoLog(LoggerHelper.EventIds.DefaultScreenShootHotKey, LoggerHelper.ModuleIds.SettingModule);
                }
                else
                {
                    string data = BigDataLogger.LoggerInstance.GetHotKeyData(Key1 + "+" + Key2 + "+" + Key3);
                    BigDataLogger.LoggerInstance.DoLog(LoggerHelper.EventIds.SetScreenShootHotKey, LoggerHelper.ModuleIds.SettingModule, data);
                }
            }

            // 实际过程
            bool result = false;
            // In the three-part case, only Key3 is converted. The modifiers are always Ctrl|Alt,
            // because three-part combinations come only from the Ctrl+Alt branch of the key
            // handler.
            if (!string.IsNullOrWhiteSpace(Key1) && !string.IsNullOrWhiteSpace(Key2) && !string.IsNullOrWhiteSpace(Key3))
            {
                System.Windows.Forms.KeysConverter converter = new System.Windows.Forms.KeysConverter();

                // KeysConverter turns the WPF key name (e.g. "P") into a WinForms Keys value for
                // RegisterHotKey.
                System.Windows.Forms.Keys k3 = (System.Windows.Forms.Keys)converter.ConvertFromString(Key3);
                IntPtr windowHandle = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle;
                // The old registration under id 7891 is removed first. Every call uses that same
                // id, so each new combination replaces the previous one.
                Win32API.UnregisterHotKey(windowHandle, 7891);
                if (Win32API.RegisterHotKey(windowHandle, 7891, KeyModifiers.Alt | KeyModifiers.Ctrl, k3))
                {
                    XntSystemSetting.SysSetting.Useful.SKey1 = Key1;
                    XntSystemSetting.SysSetting.Useful.SKey2 = Key2;
                    XntSystemSetting.SysSetting.Useful.SKey3 = Key3;
                    XntSystemSetting.SysSetting.SaveXntSystemSetting();
                    result = true;
                }
                else
                {
                    // When registration fails, the saved combination is registered again and the
                    // user is told it is blocked. The settings are not changed.
                    RestoreHotKey(windowHandle);
                    string ResultKey = XntSystemSetting.SysSetting.Useful.SKey1 + "+" + XntSystemSetting.SysSetting.Useful.SKey2 + "+" + XntSystemSetting.SysSetting.Useful.SKey3;
                    BaseWindow reg = new TipAlert(MessageBoxState.OK, "无法设置热键" + ResultKey + ", 可能被其他应用占用", this.GetOwner());
                    reg.ShowDialog();
                }
            }

            else if (!string.IsNullOrWhiteSpace(Key1) && !string.IsNullOrWhiteSpace(Key2) && string.IsNullOrWhiteSpace(Key3))
            {
                // The modifier comes from Key1 text: "ctrl" wins, then "alt", otherwise None. For
                // example, "Alt" with "S" registers Alt+S.
                KeyModifiers modifier = KeyModifiers.None;

                if (Key1.ToLower().Contains("ctrl"))
                {
                    modifier = KeyModifiers.Ctrl;
                }
                else if (Key1.ToLower().Contains("alt"))
                {
                    modifier = KeyModifiers.Alt;
                }

                System.Windows.Forms.KeysConverter converter = new System.Windows.Forms.KeysConverter();

                System.Windows.Forms.Keys k2 = (System.Windows.Forms.Keys)converter.ConvertFromString(Key2);
                IntPtr windowHandle = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle;
                Win32API.UnregisterHotKey(windowHandle, 7891);
                if (Win32API.RegisterHotKey(windowHandle, 7891, modifier, k2))
                {
                    XntSystemSetting.SysSetting.Useful.SKey1 = Key1;
                    XntSystemSetting.SysSetting.Useful.SKey2 = Key2;
                    XntSystemSetting.SysSetting.Useful.SKey3 = Key3;
                    XntSystemSetting.SysSetting.SaveXntSystemSetting();
                    result = true;
                }
                else
                {
                    RestoreHotKey(windowHandle);
                    string ResultKey = XntSystemSetting.SysSetting.Useful.SKey1 + "+" + XntSystemSetting.SysSetting.Useful.SKey2;
                    // The default-restore path shows its own message, because the keys named would
                    // be the old saved ones rather than Alt+S.
                    if (bdefault)
                    {
                        BaseWindow reg = new TipAlert(MessageBoxState.Confirm, "默认截图热键可能被其他应用占用，暂时无法恢复", this.GetOwner());
                        reg.ShowDialog();
                    }
                    else
                    {
                        BaseWindow reg = new TipAlert(MessageBoxState.Confirm, "无法设置热键" + ResultKey + ", 可能被其他应用占用", this.GetOwner());
                        reg.ShowDialog();
                    }
                }
            }
            else if (string.IsNullOrWhiteSpace(Key2) && string.IsNullOrWhiteSpace(Key3))
            {
                //如果热键没有设置，则取消所有热键
                IntPtr windowHandle = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle;
                Win32API.UnregisterHotKey(windowHandle, 7891);
                XntSystemSetting.SysSetting.Useful.SKey1 = Key1;
                XntSystemSetting.SysSetting.Useful.SKey2 = Key2;
                XntSystemSetting.SysSetting.Useful.SKey3 = Key3;
                XntSystemSetting.SysSetting.SaveXntSystemSetting();
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 注册新热键失败时，重新注册设置中原有的热键
        /// </summary>
        private void RestoreHotKey(IntPtr windowHandle)
        {
            // Rebuilds the saved combination with the same rules as ReHotKey: three parts mean
            // Ctrl|Alt plus SKey3, two parts take their modifier from SKey1. RegisterHotKey's
            // result is ignored.
            System.Windows.Forms.KeysConverter converter = new System.Windows.Forms.KeysConverter();
            if (!string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey1) && !string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey2) && !string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey3))
            {
                Win32API.RegisterHotKey(windowHandle, 7891, KeyModifiers.Alt | KeyModifiers.Ctrl, (System.Windows.Forms.Keys)converter.ConvertFromString(XntSystemSetting.SysSetting.Useful.SKey3));
            }
            else if (!string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey1) && !string.IsNullOrWhiteSpace(XntSystemSetting.SysSetting.Useful.SKey2))
            {
                KeyModifiers modifier = KeyModifiers.None;
                if (XntSystemSetting.SysSetting.Useful.SKey1.ToLower().Contains("ctrl"))
                {
                    modifier = KeyModifiers.Ctrl;
                }
                else if (XntSystemSetting.SysSetting.Useful.SKey1.ToLower().Contains("alt"))
                {
                    modifier = KeyModifiers.Alt;
                }
                Win32API.RegisterHotKey(windowHandle, 7891, modifier, (System.Windows.Forms.Keys)converter.ConvertFromString(XntSystemSetting.SysSetting.Useful.SKey2));
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Removes the CheckUpdate subscription added in Loaded.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            this.MessageManager.UnRegisterXMessage();
        }

        #region 日志收集

        /// <summary>
        /// Logs an open event each time the settings grid becomes visible. Becoming hidden is
        /// ignored.
        /// </summary>
        private void grdSet_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.grdSet.IsVisible && BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.OpenSettingPage))
            {
                BigDataLogger.LoggerInstance.DoLog(EventIds.OpenSettingPage, ModuleIds.SettingModule);
            }
        }

        private void grdAbout_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.grdAbout.IsVisible && BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.OpenAboutPage))
            {
                BigDataLogger.LoggerInstance.DoLog(EventIds.OpenAboutPage, ModuleIds.SettingModule);
            }
        }

        private void grdChangUser_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.grdChangUser.IsVisible && BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.OpenChangeUserPage))
            {
                BigDataLogger.LoggerInstance.DoLog(EventIds.OpenChangeUserPage, ModuleIds.SettingModule);
            }
        }

        #endregion

        /// <summary>
        /// Closes the window that hosts this control.
        /// </summary>
        private void btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.CloseOwner();
        }

        /// <summary>
        /// The title is set before the early return, so it updates even when the page is already
        /// showing.
        /// </summary>
        private void Sysset_Checked(object sender, RoutedEventArgs e)
        {
            this.title.Text = "系统设置";

            if (this.grdSet.Visibility == Visibility.Visible)
            { return; }

            this.grdSet.Visibility = Visibility.Visible;
            this.grdAbout.Visibility = Visibility.Collapsed;
            this.grdChangUser.Visibility = Visibility.Collapsed;
        }

        private void About_Checked(object sender, RoutedEventArgs e)
        {
            this.title.Text = "关于";
            if (this.grdAbout.Visibility == Visibility.Visible)
            { return; }

            this.grdSet.Visibility = Visibility.Collapsed;
            this.grdAbout.Visibility = Visibility.Visible;
            this.grdChangUser.Visibility = Visibility.Collapsed;
        }

        private void Userset_Checked(object sender, RoutedEventArgs e)
        {
            this.title.Text = "更改用户";
            if (this.grdChangUser.Visibility == Visibility.Visible)
            { return; }
            this.grdSet.Visibility = Visibility.Collapsed;
            this.grdAbout.Visibility = Visibility.Collapsed;
            this.grdChangUser.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shared by both roaming buttons. A Tag of "7" stores 7 days, and any other tag stores 30.
        /// The sender is assumed to be a RadioButton with a non-null Tag.
        /// </summary>
        private void roamingday_Checked(object sender, RoutedEventArgs e)
        {
            this.vm = XntSystemSetting.SysSetting;

            if (this.vm == null)
            {
                return;
            }

            if ((sender as RadioButton).Tag.ToString() == "7")
            {
                this.vm.RoamingCfg.RoamingTime = 7;
            }
            else
            {
                this.vm.RoamingCfg.RoamingTime = 30;
            }

            this.vm.SaveXntSystemSetting();
        }
        
    }
}
