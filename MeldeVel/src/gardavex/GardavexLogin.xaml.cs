/*
 * Login window that takes its title from the current settings and lets the QR-code view share the
 * login view model used by the password login control.
 */
using System;
using System.Windows;
using DrariBex.CustomizationReourses;
using DrariBex.Login.ViewModel;

namespace MeldeVel.gardavex
{
    /// <summary>
    /// 登录窗口（学校 dx、hdsyex）：用户名密码登录（含选择学校）与扫码登录
    /// </summary>
    public partial class GardavexLogin : Window
    {
        public GardavexLogin()
        {
            InitializeComponent();
            this.Title = SettingsFactory.CurrentSettings.AppName;
            qrCodeView.loginVM = LoginUsrCtrlViewModel.LoginVM;
            // Clicking the QR-code option in loginCtrl starts QR login in qrCodeView.
            loginCtrl.QrCodeLoginClick += qrCodeView.StartQrCodeLogin;
        }

        /// <summary>
        /// 读取保存的账号与学校（设置了自动登录则登录）
        /// </summary>
        public void InitData()
        {
            loginCtrl.InitData();
        }
    }
}
