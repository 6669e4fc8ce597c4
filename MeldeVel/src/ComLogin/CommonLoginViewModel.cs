/*
 * Switches the application between a login window and a main window in response to a bool
 * login-result message. The constructor subscribes ChangeView to that message. On true, ChangeView
 * queues ShowMainWindow on the application dispatcher; on false, it unregisters a hotkey and
 * queues ShowLogin. Both windows are held in fields, and ShowMainWindow uses the login field, so
 * ShowLogin must have run first.
 */
using MeldeVel.ViewModel;
using DrariBex.Common;
using DrariBex.Contacts;
using DrariBex.Core;
using System;
using System.Windows;

namespace MeldeVel.ComLogin
{
    /// <summary>
    /// 登录界面视图模型
    /// </summary>
    public class CommonLoginViewModel
    {


        /// <summary>
        /// 登录界面
        /// </summary>
        private CommonLogin login;

        /// <summary>
        /// 主界面
        /// </summary>
        private MainWindow main;

        /// <summary>
        /// 消息管理类
        /// </summary>
        private XFMessageManager MessageManageger = new XFMessageManager();

        /// <summary>
        /// 构造函数
        /// </summary>
        public CommonLoginViewModel()
        {
            // Each login result, success or failure, reaches ChangeView as its bool argument.
            this.MessageManageger.
                AddMessage<bool>(
                this,DrariBex.Core.XMessage.XMessageType.TUICOreLoginResultEvent,
                this.ChangeView);
            
        }

        /// <summary>
        /// 显示登录
        /// </summary>
        public void ShowLogin()
        {
            // A new login window is built only when none exists or the previous one was closed;
            // otherwise the existing one is shown again.
            if (this.login == null || login.IsClosed)
            {
                this.login = new CommonLogin();
                this.login.InitData();
            }
            this.login.Visibility = System.Windows.Visibility.Visible;
            this.login.Show();
            this.login.WindowState = System.Windows.WindowState.Normal;
            this.login.Activate();
            Application.Current.MainWindow = this.login;
            if (this.main != null)
            {
                // The main window's content, icon and reference are cleared, so the next
                // ShowMainWindow builds a fresh window.
                this.main.mainContent.Content = null;
                this.main.Tag = "True";
                this.main.Close();
                this.main.DisposeNotifyIcon();
                this.main.DataContext = null;
                this.main = null;
            }
        }

        /// <summary>
        /// 显示主界面
        /// </summary>
        public void ShowMainWindow()
        {
            // Repeated true results do nothing while a main window exists.
            if (this.main == null)
            {
                this.main = new MainWindow();
                Application.Current.MainWindow=this.main;
                this.main.Show();
                this.login.Visibility = Visibility.Collapsed;
                this.login.WindowState = WindowState.Minimized ;
                ScreenShotMnger.StartKeyBoardHook();
            }
        }

        /// <summary>
        /// 改变视图
        /// </summary>
        private void ChangeView(bool bloginsucess)
        {
            if (bloginsucess)
            {
                // The switch is queued on the dispatcher instead of running inside the message
                // handler.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.ShowMainWindow();
                }));
            }

            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ScreenShotMnger.UnRegisterHotKey();
                    this.ShowLogin();
                }));
            }
        }

    }
}
