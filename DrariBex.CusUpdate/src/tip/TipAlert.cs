/*
 * Builds a small confirmation dialog entirely in code: wrapped text above OK and Cancel buttons,
 * centred on the owner window. When opened with ShowDialog, it returns true for OK and false for
 * Cancel, Esc or closing the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrariBex.CusUpdate.tip
{
    /// <summary>
    /// 提示框类型
    /// </summary>
    public enum MessageBoxState
    {
        Question
    }

    /// <summary>
    /// 提示框: 显示提示文字, 确定返回true, 取消返回false
    /// </summary>
    public class TipAlert : Window
    {
        public TipAlert(MessageBoxState state, string strText, Window owner)
        {
            Owner = owner;
            Title = "提示";
            Width = 300;
            // Width is fixed at 300, and the height grows with the wrapped text.
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = strText, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) });
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            // IsDefault makes Enter press this button.
            Button btnOK = new Button { Content = "确定", Width = 70, Margin = new Thickness(0, 0, 8, 0), IsDefault = true };
            // Setting DialogResult on a modal window closes it, so no Close call is needed.
            btnOK.Click += (s, e) => DialogResult = true;
            // IsCancel lets Esc press this button, and WPF then sets DialogResult to false.
            Button btnCancel = new Button { Content = "取消", Width = 70, IsCancel = true };
            buttons.Children.Add(btnOK);
            buttons.Children.Add(btnCancel);
            panel.Children.Add(buttons);
            Content = panel;
        }
    }
}
