/*
 * A user control that records whether the share view should open after an upload, clears the
 * first-open flag, saves the settings and closes the window that owns it.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrariBex.SkyDrive.View
{
    /// <summary>
    /// FirstLoginShow.xaml 的交互逻辑
    /// </summary>
    public partial class FirstLoginShow : UserControl
    {
        public FirstLoginShow()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // A radio state of null or unchecked stores false, so anything but the share choice
            // disables it.
            if (radioShare.IsChecked == true) DrariBex.Core.SkyDriveSetting.skyDriveSettting.IsShowShareAfterUpload = true;
            else DrariBex.Core.SkyDriveSetting.skyDriveSettting.IsShowShareAfterUpload = false;

            DrariBex.Core.SkyDriveSetting.skyDriveSettting.IsFirstOpen = false;

            DrariBex.Core.SkyDriveSetting.skyDriveSettting.SaveSkyDriveSetting();

            DrariBex.Common.FrameworkElementEx.CloseOwner(this);
        }
    }
}
