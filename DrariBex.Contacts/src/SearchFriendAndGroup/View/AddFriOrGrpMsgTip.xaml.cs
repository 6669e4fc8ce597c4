/*
 * Confirmation dialog for an add-friend or add-group request. Add and Cancel report the user's
 * choice through DialogResult, the close button closes without setting it, and the title area
 * drags the window.
 */
namespace DrariBex.Contacts.SearchFriendAndGroup.View
{
    using System.Windows;
    using System.Windows.Controls;
    using DrariBex.Common;
    using DrariBex.Contacts.SearchFriendAndGroup.Model;
    using DrariBex.Contacts.SearchFriendAndGroup.ViewModel;
    using DrariBex.Core;
    using DrariBex.Core.ViewModel;
    using DrariBex.Core.FensaVio.Proxy;
    using System.Windows.Threading;
    using DrariBex.Core.XMessage;
    using DrariBex.Core.Data;
    using System.Windows.Interop;

    /// <summary>
    /// AddFriOrGrpMsgTip.xaml 的交互逻辑
    /// </summary>
    public partial class AddFriOrGrpMsgTip : Window
    {
        public AddFriOrGrpMsgTip()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return false. WPF throws
            // InvalidOperationException here if the window was opened with Show instead of
            // ShowDialog.
            this.DialogResult = false;
        }

        private void grdTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btnClose_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Closing without a DialogResult also makes ShowDialog return false, the same result
            // as Cancel.
            this.Close();
        }

    }
}
