/*
 * Builds a small modal prompt window entirely in code: wrapped text above an OK button and a
 * Cancel button. The MessageBoxState only decides whether Cancel is shown. OK sets DialogResult to
 * true, while Cancel, Esc, closing the window or the auto-close timer end the dialog without true.
 * IsCancelVisible can be set again after construction, which DrariBexMessageBox uses to choose the
 * buttons itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DrariBex.Common.TipWindow
{
    /// <summary>
    /// 提示框：显示提示文字，点“确定”时 ShowDialog 返回 true；
    /// 询问类的提示（调用方要看结果的）另有“取消”按钮，取消或关闭返回 false
    /// </summary>
    public class TipAlert : BaseWindow
    {
        /// <summary>
        /// 自动关闭的提示（如“添加成功”）停留的时长
        /// </summary>
        private static readonly TimeSpan AutoCloseTime = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Kept as a field because IsCancelVisible, which can be set after construction, has to
        /// reach the button.
        /// </summary>
        private readonly Button btnCancel;

        public TipAlert(MessageBoxState state, string strText, Window owner)
            : this(state, strText, owner, "提示", false)
        {
        }

        /// <param name="isAutoClose">为 true 时提示停留片刻后自己关闭</param>
        public TipAlert(MessageBoxState state, string strText, Window owner, bool isAutoClose)
            : this(state, strText, owner, "提示", isAutoClose)
        {
        }

        public TipAlert(MessageBoxState state, string strText, Window owner, string strTitle)
            : this(state, strText, owner, strTitle, false)
        {
        }

        public TipAlert(MessageBoxState state, string strText, Window owner, string strTitle, bool isAutoClose)
        {
            // WPF refuses an Owner window that has not been shown yet, so an unloaded owner is
            // ignored and the prompt centers on the screen instead.
            if (owner != null && owner.IsLoaded)
            {
                Owner = owner;
            }
            Title = strTitle;
            Width = 320;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;

            StackPanel panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = strText, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 16) });
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Button btnOK = new Button { Content = "确定", Width = 70, IsDefault = true };
            // Setting DialogResult closes the window, which only works when it was opened with
            // ShowDialog.
            btnOK.Click += (s, e) => DialogResult = true;
            // IsCancel makes Esc and a click on this button end the dialog with DialogResult
            // false.
            btnCancel = new Button { Content = "取消", Width = 70, Margin = new Thickness(8, 0, 0, 0), IsCancel = true };
            IsCancelVisible = IsQuestion(state);
            buttons.Children.Add(btnOK);
            buttons.Children.Add(btnCancel);
            panel.Children.Add(buttons);
            Content = panel;

            if (isAutoClose)
            {
                // The timer starts on Loaded, so the 2 seconds count from when the prompt appears.
                // Close without a DialogResult does not give true, and Closed stops the timer so
                // it cannot tick again after the window is gone.
                DispatcherTimer timer = new DispatcherTimer { Interval = AutoCloseTime };
                timer.Tick += (s, e) => Close();
                Loaded += (s, e) => timer.Start();
                Closed += (s, e) => timer.Stop();
            }
        }

        /// <summary>
        /// 是否显示“取消”按钮
        /// </summary>
        internal bool IsCancelVisible
        {
            set { btnCancel.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// 询问类的提示：要用户确定或取消
        /// </summary>
        private static bool IsQuestion(MessageBoxState state)
        {
            // Only the states listed here get a Cancel button; every other state, including
            // Warnning as used by WarnningTipAlert, shows OK alone.
            switch (state)
            {
                case MessageBoxState.Question:
                case MessageBoxState.QuestionYesNo:
                case MessageBoxState.QuestionWarnning:
                case MessageBoxState.QUESTION:
                case MessageBoxState.Ask:
                case MessageBoxState.Challenge:
                case MessageBoxState.Confirm:
                case MessageBoxState.Conform:
                case MessageBoxState.Delete:
                case MessageBoxState.Entersure:
                case MessageBoxState.Err:
                case MessageBoxState.MsgOKCancle:
                case MessageBoxState.OKCancel:
                case MessageBoxState.Select:
                case MessageBoxState.WARNING:
                case MessageBoxState.WarningConfirmCancelState:
                case MessageBoxState.YesNo:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 显示提示框并等待关闭
        /// </summary>
        public static bool? ShowTipAlert(MessageBoxState state, string strText, Window owner)
        {
            // Returns true only after OK; uses the 提示 title and no auto-close.
            return new TipAlert(state, strText, owner).ShowDialog();
        }

        /// <summary>
        /// 显示警告提示框并等待关闭
        /// </summary>
        public static bool? WarnningTipAlert(string strText, Window owner)
        {
            return ShowTipAlert(MessageBoxState.Warnning, strText, owner);
        }
    }
}
