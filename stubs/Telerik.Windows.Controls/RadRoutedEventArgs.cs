// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls), which no registry serves.
// Does the real work: routed event arguments of the Telerik events (ItemClick, DoubleClick).
using System.Windows;

namespace Telerik.Windows.Controls
{
    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);

    /// <summary>
    /// Telerik 路由事件参数
    /// </summary>
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Telerik 分页控件的页码改变事件参数
    /// </summary>
    public class PageIndexChangedEventArgs : System.EventArgs
    {
    }
}
