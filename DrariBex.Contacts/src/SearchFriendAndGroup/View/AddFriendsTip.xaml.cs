/*
 * Shows a tip window with a message, a confirm button and an optional cancel button. The two
 * constructors differ only in whether the buttons report a dialog result. The confirm and cancel
 * handlers set DialogResult to true or false only when retDialogResult is true, then close the
 * window. The title area can be dragged, and its close button closes the window without setting a
 * result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrariBex.Contacts.SearchFriendAndGroup.ViewModel;

namespace DrariBex.Contacts.SearchFriendAndGroup.View
{
    /// <summary>
    /// AddFriendsTip.xaml 的交互逻辑
    /// </summary>
    public partial class AddFriendsTip : Window
    {
        /// <summary>
        /// Defaults to true so the three-argument constructor reports results. Passing false lets
        /// the window be opened with Show, since WPF throws if DialogResult is set on a window not
        /// opened through ShowDialog.
        /// </summary>
        private bool retDialogResult = true;

        public AddFriendsTip(string title, bool showCancelBotton, string showMessage)
        {
            InitializeComponent();
            this.Title = title;
            if (showCancelBotton)
            {
                btnCancel.Visibility = Visibility.Visible;
            }
            else
            {
                // Collapsed rather than Hidden, so the hidden button takes no layout space.
                btnCancel.Visibility = Visibility.Collapsed;
            }
            this.txtTipMessage.Text = showMessage;

            AddFriendsTipViewModel addFriendsTipViewModel = new AddFriendsTipViewModel();
            this.DataContext = addFriendsTipViewModel;
        }

        public AddFriendsTip(string title, bool showCancelBotton, string showMessage, bool retDialogResult)
        {
            InitializeComponent();
            this.retDialogResult = retDialogResult;
            this.Title = title;
            if (showCancelBotton)
            {
                btnCancel.Visibility = Visibility.Visible;
            }
            else
            {
                btnCancel.Visibility = Visibility.Collapsed;
            }
            this.txtTipMessage.Text = showMessage;

            AddFriendsTipViewModel addFriendsTipViewModel = new AddFriendsTipViewModel();
            this.DataContext = addFriendsTipViewModel;
        }


        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (retDialogResult)
            {
                this.DialogResult = true;
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (retDialogResult)
            {
                this.DialogResult = false;
            }
            this.Close();
        }

        private void grdTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the press is checked first.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void btnLoginClose_Click(object sender, RoutedEventArgs e)
        {
            // No DialogResult is set here, whatever retDialogResult holds.
            this.Close();
        }

    }
}
