using System;
using System.Windows;
using System.Windows.Controls;

namespace DrariBex.Contacts.Chat
{
    /// <summary>
    /// 批量操作UserControl
    /// </summary>
    public partial class MultipleOperations : UserControl
    {
        /// <summary>
        /// The host view sets these callbacks. This control keeps no selection of its own, so the
        /// host decides which messages each action applies to. Assigning with = replaces any
        /// earlier handler.
        /// </summary>
        public Action CloseMultipleOperations;
        public Action PacketForwardAction;
        public Action SingleForwardAction;
        public Action DeleAllAction;

        public MultipleOperations()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // If a callback is left unassigned, its button does nothing instead of throwing.
            CloseMultipleOperations?.Invoke();
        }

        /// <summary>
        /// 合并转发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PacketForward_Click(object sender, RoutedEventArgs e)
        {
            PacketForwardAction?.Invoke();
        }
        /// <summary>
        /// 逐条转发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SingleForward_Click(object sender, RoutedEventArgs e)
        {
            SingleForwardAction?.Invoke();
        }
        /// <summary>
        /// 删除所有选中项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleAll_Click(object sender, RoutedEventArgs e)
        {
            DeleAllAction?.Invoke();
        }
    }
}
