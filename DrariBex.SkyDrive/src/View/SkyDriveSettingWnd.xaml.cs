/*
 * Edits two on/off options, showing a share prompt after upload and checking for updates at setup,
 * and offers a manual update check. On load, the current values are copied into private flags.
 * Clicking an image flips its flag and redraws the icon, and only OK writes both flags back and
 * saves them, while closing discards the changes. While loaded, the control listens for
 * UpdateUserInfo messages and shows the update result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DrariBex.Common;
using DrariBex.Core;
using DrariBex.Login.ViewModel;
using DrariBex.CustomizationReourses;
using DrariBex.Core.SystemSetting;


namespace DrariBex.SkyDrive.View
{
    /// <summary>
    /// SkyDriveSettingWnd.xaml 的交互逻辑
    /// </summary>
    public partial class SkyDriveSettingWnd : UserControl
    {
        public SkyDriveSettingWnd()
        {
            this.InitializeComponent();
        }
        private SkyDriveSetting vm;

        private bool isShare=false;
        private bool isAutoCheckUpdate = false;

        XFMessageManager MessageManager = new XFMessageManager();

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            vm = SkyDriveSetting.skyDriveSettting;
           
            if (vm==null)
            {
                // Without a settings object, both flags stay false and the control never registers
                // for update messages.
                return;
            }
            isShare = vm.IsShowShareAfterUpload;
            SetShareImage(isShare,imageShareSet);
            isAutoCheckUpdate = XntSystemSetting.SysSetting.Useful.CheckUpdateWhenSetup;
            SetShareImage(isAutoCheckUpdate, AutoCheckUpdateSet);
            Version_TextBlock.Text = "当前版本: " + SettingsFactory.CurrentSettings.ClientVersion;
            MessageManager.AddMessage<String>(this, DrariBex.Core.XMessage.XMessageType.UpdateUserInfo, CheckUpdateMsg);
        }

        private void imageShareSet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isShare = !isShare;
            SetShareImage(isShare, imageShareSet);
        }
        /// <summary>
        /// Shared by both toggles: true shows the share icon and false the not-share icon.
        /// UriSource must be set between BeginInit and EndInit for the BitmapImage to load it.
        /// </summary>
        private void SetShareImage(bool isShare,Image image)
        {
            string uri = "/DrariBex.Common;component/CustomResources/skydriveweb/share.png";
            if (!isShare)
            {
                uri = "/DrariBex.Common;component/CustomResources/skydriveweb/notshare.png";
            }
            BitmapImage bi = new BitmapImage(); 
            bi.BeginInit();
            bi.UriSource = new Uri(uri, UriKind.RelativeOrAbsolute);
            bi.EndInit();
            image.Source = bi;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Each settings object gets its value before its own save call, so the save keeps the
            // toggled state.
            SkyDriveSetting.skyDriveSettting.IsShowShareAfterUpload = isShare;
            SkyDriveSetting.skyDriveSettting.SaveSkyDriveSetting();
            XntSystemSetting.SysSetting.Useful.CheckUpdateWhenSetup = isAutoCheckUpdate;
            XntSystemSetting.SysSetting.SaveXntSystemSetting();

            this.CloseOwner();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.CloseOwner();
        }

        private void AutoCheckUpdateSet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isAutoCheckUpdate = !isAutoCheckUpdate;
            SetShareImage(isAutoCheckUpdate, AutoCheckUpdateSet);
        }

        private void CheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled until CheckUpdateMsg reports a result and turns it back
            // on.
            CheckUpdateButton.IsEnabled = false;
            UpdataManager.StartUpUpdateApp(true, true);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unregistering here stops update messages from reaching a control that is no longer
            // shown.
            MessageManager.UnRegisterXMessage();
        }
        private void CheckUpdateMsg(string msg)
        {
            // The work is queued on the application's Dispatcher, so the reply can come from any
            // thread. Text containing the latest-version phrase turns gray, and anything else
            // turns red.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (msg.Contains("最新版本"))
                {
                    txtUpdateTip.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#ff666666")));
                }
                else
                {
                    txtUpdateTip.Foreground = Brushes.Red;
                }
                CheckUpdateButton.IsEnabled = true;
                txtUpdateTip.Text = msg;
                txtUpdateTip.Visibility = Visibility.Visible;
            }));
        }
    }
}
