/*
 * Runs the avatar picker as a modal dialog over a HostPopup the first time this control loads.
 * After the dialog closes, it raises SelHeaderOK with the chosen path if one was picked, and
 * closes the host in every case.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DrariBex.Common;
using DrariBex.Header.ViewModel;

namespace DrariBex.Header
{
    /// <summary>
    /// 放在 HostPopup 中的头像选择：在宿主窗口上打开 HeaderSelecter 选择、截取图片，
    /// 确定后发出 SelHeaderOK（参数：本控件，选定的图片路径），然后关闭宿主窗口
    /// </summary>
    public class HeaderSelecterCtrl : UserControl
    {
        private readonly HostPopup host;
        private readonly HeaderSelecter selecter = new HeaderSelecter();

        /// <summary>
        /// 选定头像
        /// </summary>
        public event Action<object, string> SelHeaderOK;

        /// <summary>记录是否使用的是群头像</summary>
        public bool IsGroupHeader
        {
            get { return selecter.IsGroupHeader; }
            set { selecter.IsGroupHeader = value; }
        }

        public HeaderSelecterCtrl(HostPopup host)
        {
            this.host = host;
            // Shares the picker's DataContext, so bindings in this control see the same view
            // model.
            this.DataContext = selecter.DataContext;
            this.Loaded += HeaderSelecterCtrl_Loaded;
        }

        private void HeaderSelecterCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means the dialog opens only on the first Loaded, even if the
            // control is loaded again.
            this.Loaded -= HeaderSelecterCtrl_Loaded;
            // Going through the dispatcher opens the dialog after loading finishes rather than
            // inside the Loaded event.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                selecter.Owner = host;
                selecter.ShowDialog();
                HeaderSelecterViewModel vm = selecter.DataContext as HeaderSelecterViewModel;
                // Nothing is raised when the path is empty or whitespace, or when there is no
                // subscriber.
                if (vm != null && !string.IsNullOrWhiteSpace(vm.CurrentURL) && SelHeaderOK != null)
                {
                    SelHeaderOK(this, vm.CurrentURL);
                }
                host.Close();
            }));
        }
    }
}
