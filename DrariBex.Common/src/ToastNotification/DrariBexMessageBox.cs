/*
 * Gives a MessageBox-like call that shows a TipAlert owned by the application's main window and
 * maps its true-or-not outcome to a MessageBoxResult.
 */
using System.Windows;
using DrariBex.Common.TipWindow;

namespace DrariBex.Common.ToastNotification
{
    /// <summary>
    /// 按 MessageBox 的用法显示程序的提示框（TipAlert），以主窗口为所有者
    /// </summary>
    public static class DrariBexMessageBox
    {
        public static MessageBoxResult ShowMessage(MessageBoxButton button, string strTitle, MessageBoxState state, string strText)
        {
            TipAlert tipAlert = new TipAlert(state, strText, Application.Current.MainWindow, strTitle);
            // The button choice overrides the state: Cancel shows for every choice but OK.
            tipAlert.IsCancelVisible = button != MessageBoxButton.OK;
            bool isOK = tipAlert.ShowDialog() == true;
            // Only two outcomes exist, so YesNoCancel never returns No: OK gives Yes and anything
            // else gives Cancel. With MessageBoxButton.OK the result is OK even if the window was
            // closed.
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    return isOK ? MessageBoxResult.OK : MessageBoxResult.Cancel;
                case MessageBoxButton.YesNo:
                    return isOK ? MessageBoxResult.Yes : MessageBoxResult.No;
                case MessageBoxButton.YesNoCancel:
                    return isOK ? MessageBoxResult.Yes : MessageBoxResult.Cancel;
                default:
                    return MessageBoxResult.OK;
            }
        }
    }
}
