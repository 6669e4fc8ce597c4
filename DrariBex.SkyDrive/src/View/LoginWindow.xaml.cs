/*
 * Hosts the login view model and keeps the password box and the model's Password in step both
 * ways, since the box's Password is not a bindable property.
 */
using System.ComponentModel;
using System.Windows;
using DrariBex.SkyDrive.ViewModel;

namespace DrariBex.SkyDrive.View
{
    /// <summary>
    /// 云盘登录窗口
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            LoginViewModel vm = new LoginViewModel();
            vm.PropertyChanged += vm_PropertyChanged;
            this.DataContext = vm;
        }

        /// <summary>
        /// 视图模型中的密码（自动登录读出、退出时清空）显示到密码框
        /// </summary>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            LoginViewModel vm = sender as LoginViewModel;
            if (e.PropertyName == "Password" && vm != null)
            {
                // The update is queued on the window's dispatcher so the box is touched on its own
                // thread, whichever thread raised the change.
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // The comparison stops a loop: writing the box fires PasswordChanged, which
                    // writes the model back, so an equal value is not written again; a null
                    // password shows as empty.
                    if (pwdPassword.Password != (vm.Password ?? ""))
                    {
                        pwdPassword.Password = vm.Password ?? "";
                    }
                }));
            }
        }

        private void pwdPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            LoginViewModel vm = this.DataContext as LoginViewModel;
            if (vm != null)
            {
                vm.Password = pwdPassword.Password;
            }
        }
    }
}
