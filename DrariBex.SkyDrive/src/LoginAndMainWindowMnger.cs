/*
 * Swaps the application's main window between the login window and the SkyDrive main window. Each
 * method creates the new window and assigns it to Application.Current.MainWindow before closing
 * the old one, then shows it, so the old window is never the main window while it closes.
 */
using System.Windows;
using DrariBex.SkyDrive.View;
using DrariBex.SkyDrive.ViewModel;
using System.Windows.Threading;
using DrariBex.Core;
using System.Windows.Controls;
using Xilium.CefGlue.WPF;

namespace DrariBex.SkyDrive {
    /// <summary>
    /// 窗口间登陆和退出调度
    /// </summary>
    public class LoginAndMainWindowMnger {
        /// <summary>
        /// 显示MainWindow
        /// </summary>
        /// <param name="VM"></param>
        public static void ShowMainWindow(MainViewModel VM) {
            // The view model gets the window as owner and as data context before Show, so bindings
            // resolve on first display.
            SkyDriveMainWindow win = new SkyDriveMainWindow();
            VM.owner = win;
            win.DataContext = VM;
            Window old = Application.Current.MainWindow;
            Application.Current.MainWindow = win;
            win.Show();
            if (old != null) {
                old.Close();
            }
        }

        /// <summary>
        /// 显示LoginWindow
        /// </summary>
        public static void ShowLoginWindow() {
            LoginWindow win = new LoginWindow();//登陆
            Window old = Application.Current.MainWindow;
            Application.Current.MainWindow = win;

            //标记参数：loginout,解决应用自动退出或用户手动退出，false：自动，true：手动
            old.Tag = "true";

            old.Close();
            (win.DataContext as LoginViewModel).Password = "";
            (win.DataContext as LoginViewModel).UserName = "";
            (win.DataContext as LoginViewModel).RememberPassword = false;
            (win.DataContext as LoginViewModel).AutoLogin = false;
            (win.DataContext as LoginViewModel).SetRemPasswordAndAutoLogin();
            win.Show();
        }

    }
}
