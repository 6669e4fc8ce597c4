/*
 * Swaps between the login window and the main window on ToggleMainWindow messages: true shows the
 * main window, false unregisters the screenshot hotkey and returns to login. The login window is
 * created once and reused, while the main window is torn down on each return to login and rebuilt
 * on the next successful login.
 */
using System;
using System.Windows;
using DrariBex.Core;
using DrariBex.Core.XMessage;
using DrariBex.Contacts;

namespace MeldeVel.gardavex
{
    public class GardavexViewMnger
    {
        private GardavexLogin login;
        private MainWindow main;

        private XFMessageManager MessageManageger = new XFMessageManager();

        public GardavexViewMnger()
        {
            MessageManageger.AddMessage<Boolean>(this, XMessageType.ToggleMainWindow, ChangeView);
        }

        public void ShowLogin()
        {
            if (login == null)
            {
                login = new GardavexLogin();
                // InitData runs only when the login window is first created.
                login.InitData();
            }
            login.Visibility = Visibility.Visible;
            login.Show();
            login.WindowState = WindowState.Normal;
            login.Activate();
            Application.Current.MainWindow = login;
            // The main window is closed, its notify icon disposed and its DataContext cleared,
            // then the reference is dropped so ShowMainWindow builds a new one.
            if (main != null)
            {
                main.Tag = "True";
                main.Close();
                main.DisposeNotifyIcon();
                main.DataContext = null;
                main = null;
            }
        }

        public void ShowMainWindow()
        {
            if (main == null)
            {
                main = new MainWindow();
                Application.Current.MainWindow = main;
                main.Show();
                // login is dereferenced here, so ShowLogin must have run before the first switch
                // to the main window.
                login.Visibility = Visibility.Hidden;
                login.WindowState = WindowState.Minimized;
                DrariBex.Contacts.ScreenShotMnger.StartKeyBoardHook();
            }
        }

        private void ChangeView(Boolean bloginsucess)
        {
            if (bloginsucess)
            {
                // BeginInvoke marshals onto the WPF dispatcher, because the message may arrive on
                // a non-UI thread and window calls must run on the UI thread.
                Application.Current.Dispatcher.BeginInvoke(new Action(()=>{
                    this.ShowMainWindow();
                }));
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(()=>{
                    DrariBex.Contacts.ScreenShotMnger.UnRegisterHotKey();
                    this.ShowLogin();
                }));
            }
        }
    }
}
