/*
 * WPF element that wraps a Windows Forms tray icon. It shows the executable's icon with the app
 * name as its text and mirrors NotifyIconViewModel.Visible. Clicking it restores the main window
 * and opens the view model's popup when there are unread items. Dispose removes the icon from the
 * tray.
 */
using System;
using System.Windows;
using Forms = System.Windows.Forms;
using DrariBex.CustomizationReourses;
using DrariBex.SysMenu.ViewModel;

namespace DrariBex.SysMenu.View
{
    /// <summary>
    /// 系统托盘图标（WinForms 的 NotifyIcon，图标取程序自身的图标）：随 NotifyIconViewModel.Visible 显示，
    /// 单击显示主窗口，有未读消息时打开托盘弹出框
    /// </summary>
    public class NotifyIcon : FrameworkElement, IDisposable
    {
        private readonly Forms.NotifyIcon icon = new Forms.NotifyIcon();

        public NotifyIcon()
        {
            icon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Forms.Application.ExecutablePath);
            string name = SettingsFactory.CurrentSettings.AppName ?? "";
            // The Forms NotifyIcon text is limited to 63 characters, so a longer name is cut; a
            // null name becomes empty.
            icon.Text = name.Length > 63 ? name.Substring(0, 63) : name;
            icon.MouseClick += Icon_MouseClick;
            NotifyIconViewModel.NotifyVM.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Visible")
                {
                    // The property change may be raised on another thread, so the update is
                    // marshalled to this element's dispatcher.
                    Dispatcher.BeginInvoke(new Action(() => icon.Visible = NotifyIconViewModel.NotifyVM.Visible == Visibility.Visible));
                }
            };
        }

        private void Icon_MouseClick(object sender, Forms.MouseEventArgs e)
        {
            Window main = Application.Current.MainWindow;
            if (main != null)
            {
                main.Show();
                // Show alone does not restore a minimized window, so the state is reset before
                // activating.
                if (main.WindowState == WindowState.Minimized)
                {
                    main.WindowState = WindowState.Normal;
                }
                main.Activate();
            }
            if (NotifyIconViewModel.NotifyVM.MsgItems.Count > 0)
            {
                NotifyIconViewModel.NotifyVM.pop.IsOpen = true;
            }
        }

        /// <summary>
        /// 从托盘移除图标
        /// </summary>
        public void Dispose()
        {
            icon.Visible = false;
            icon.Dispose();
        }
    }
}
