/*
 * Builds a borderless, topmost, content-sized notice in the centre of the screen. It closes itself
 * two seconds after being shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace DrariBex.Contacts
{
    /// <summary>
    /// 截图没有打开的聊天窗口可插入时，提示截图已复制到剪贴板，2秒后自动关闭
    /// </summary>
    public class ScreenTip : Window
    {
        public ScreenTip()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Background = new SolidColorBrush(Color.FromArgb(220, 51, 51, 51));
            Content = new TextBlock
            {
                Text = "截图已复制到剪贴板",
                Foreground = Brushes.White,
                FontSize = 14,
                Margin = new Thickness(20, 12, 20, 12)
            };
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            // The timer is stopped before Close so the tick cannot run again on a closed window.
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                Close();
            };
            // Starting on Loaded counts the two seconds from display, not from construction.
            Loaded += (s, e) => timer.Start();
        }
    }
}
