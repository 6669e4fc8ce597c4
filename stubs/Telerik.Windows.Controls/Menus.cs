// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls), which no registry serves.
// Does the real work as the nearest WPF controls: a clicked RadMenuItem raises ItemClick (its OriginalSource is the item).
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// 右键/下拉菜单，ItemClick 在菜单项被点中时触发
    /// </summary>
    public class RadContextMenu : ContextMenu
    {
        public static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent(
            "ItemClick", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadContextMenu));

        public event RadRoutedEventHandler ItemClick
        {
            add { AddHandler(ItemClickEvent, value); }
            remove { RemoveHandler(ItemClickEvent, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadMenuItem();
        }
    }

    /// <summary>
    /// 菜单项
    /// </summary>
    public class RadMenuItem : MenuItem
    {
        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new RadRoutedEventArgs(RadContextMenu.ItemClickEvent, this));
        }
    }
}
