/*
 * Code-behind for the login form. It binds to the single shared login view model and covers what
 * binding cannot do for a PasswordBox by copying the password in both directions. It also forwards
 * the Enter key and the school link to the view model, and the QR-code link to its own
 * subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrariBex.Login.ViewModel;

namespace DrariBex.Login.UserControls
{
    /// <summary>
    /// 登录界面：用户名、密码、记住密码、自动登录、选择学校
    /// </summary>
    public partial class LoginUsrCtrl : UserControl
    {
        /// <summary>
        /// 点击“扫码登录”
        /// </summary>
        public event Action QrCodeLoginClick;

        public LoginUsrCtrl()
        {
            InitializeComponent();
            // Every instance of this control uses the one static LoginVM, so they all show the
            // same login state.
            this.DataContext = LoginUsrCtrlViewModel.LoginVM;
        }

        /// <summary>
        /// 读取保存的账号后调用：密码框不能绑定，在此填入
        /// </summary>
        public void InitData()
        {
            LoginUsrCtrlViewModel.LoginVM.InitData();
            // PasswordBox.Password cannot be bound, so the password loaded by the view model is
            // copied in here. A null password is turned into an empty string.
            pwdPassword.Password = LoginUsrCtrlViewModel.LoginVM.Password ?? "";
        }

        private void pwdPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // This also fires when InitData fills the box, which just writes the same value back
            // to the view model.
            LoginUsrCtrlViewModel.LoginVM.Password = pwdPassword.Password;
        }

        private void pwdPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter starts the same username/password login as LoginCommand.
                LoginUsrCtrlViewModel.LoginVM.Login();
            }
        }

        private void txtSelectSchool_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LoginUsrCtrlViewModel.LoginVM.SelectSchoolCommand.Execute(null);
        }

        private void txtQrCodeLogin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (QrCodeLoginClick != null)
            {
                // QR-code login is handled by whoever subscribes; with no subscriber the click
                // does nothing.
                QrCodeLoginClick();
            }
        }
    }
}
