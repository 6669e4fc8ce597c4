/*
 * Code-behind for the connection-status control; it binds to the shared ConnectStateViewModel
 * instance. The reconnect button only changes the displayed status text.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace DrariBex.Contacts.ConnectState
{
    /// <summary>
    /// ConnectStateCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class ConnectStateCtrl : UserControl
    {
        public ConnectStateCtrl()
        {
            InitializeComponent();
            this.DataContext = ConnectStateViewModel.ConnectState;
        }

        private void btnReConnect_Click(object sender, RoutedEventArgs e)
        {
            ConnectStateViewModel.ConnectState.State = "正在尝试新的连接服务...";
        }
    }
}
