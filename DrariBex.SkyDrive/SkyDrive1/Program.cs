/*
 * Entry point of the cloud-disk program. Command-line arguments, when present, are parsed as one
 * login message, and a close request exits before any window exists. Otherwise a login window
 * becomes the main window. It either logs in with the account that was passed, optionally
 * preselecting a share view, or falls back to its own auto-login check. Then the WPF message loop
 * runs.
 */
using System;
using System.Windows;
using DrariBex.Core;
using DrariBex.SkyDrive.View;
using DrariBex.SkyDrive.ViewModel;

namespace DrariBex.SkyDrive
{
    /// <summary>
    /// 云盘程序 SkyDrive1.exe 的入口
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// 参数为即时通讯客户端 SkyDriveMnger.SendMsgToSkyDrive 传来的一串以逗号分隔的登录信息；
        /// 有参数时以其中的账号密码登录，无参数时显示登录窗口（记住密码、自动登录）
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            string strLoginUserName = null;
            string strPassword = null;
            string strOtherUserName = null;
            string strOtherUserText = null;
            bool bStartupBackground = false;
            bool bClose = false;
            bool bChangedUser = false;
            string strShare = null;
            if (args.Length != 0)
            {
                // The arguments are joined back with spaces into the single message that RecvMsg
                // parses into its outputs.
                SkyDriveMnger.RecvMsg(string.Join(" ", args), out strLoginUserName, out strPassword, out strOtherUserName, out strOtherUserText, out bStartupBackground, out bClose, out bChangedUser, out strShare);
                if (bClose)
                {
                    return;
                }
            }

            Application app = new Application();
            LoginWindow win = new LoginWindow();
            app.MainWindow = win;
            // The login window supplies its view model as its DataContext.
            LoginViewModel vm = win.DataContext as LoginViewModel;
            if (!string.IsNullOrWhiteSpace(strLoginUserName))
            {
                // These values are set on the shared main view model before Login runs.
                MainViewModel.MainVM.OtherUserId = strOtherUserName;
                //系统通知打开时显示我收到的文件，聊天中打开时显示我分享的文件
                if (strShare == "ToMe")
                {
                    MainViewModel.MainVM.CurrentSelectedText = "我收到的文件";
                }
                else if (strShare == "FromMe")
                {
                    MainViewModel.MainVM.CurrentSelectedText = "我分享的文件";
                }
                vm.UserName = strLoginUserName;
                vm.Password = strPassword;
                // The passed credentials go straight to Login, without showing the user an empty
                // form first.
                vm.Login();
            }
            else
            {
                // Without a passed user name, the view model checks its saved settings to decide
                // whether to log in automatically.
                vm.CheckedAutoLogin();
            }
            app.Run(win);
        }
    }
}
