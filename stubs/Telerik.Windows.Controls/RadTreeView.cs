// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls), which no registry serves.
// Does the real work as the nearest WPF controls (TreeView): SelectionChanged, a settable SelectedItem,
// and RadTreeViewItem.DoubleClick raised when an item is double-clicked.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// 树
    /// </summary>
    public class RadTreeView : TreeView
    {
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadTreeView));

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        /// <summary>
        /// 选中项：设置时选中该数据对应的节点，设为 null 时取消选中
        /// </summary>
        public new object SelectedItem
        {
            get { return base.SelectedItem; }
            set
            {
                TreeViewItem container = FindContainer(this, value ?? base.SelectedItem);
                if (container != null)
                {
                    container.IsSelected = value != null;
                }
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            object[] removed = e.OldValue == null ? new object[0] : new[] { e.OldValue };
            object[] added = e.NewValue == null ? new object[0] : new[] { e.NewValue };
            // Removed and added each hold at most one item, because the WPF TreeView underneath
            // selects one item at a time. Telerik's RadTreeView can select several items when its
            // SelectionMode is Multiple or Extended, and then reports them together.
            RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, added));
        }

        private static TreeViewItem FindContainer(ItemsControl parent, object item)
        {
            if (parent == null || item == null)
            {
                return null;
            }
            TreeViewItem found = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            foreach (object child in parent.Items)
            {
                if (found != null)
                {
                    break;
                }
                found = FindContainer(parent.ItemContainerGenerator.ContainerFromItem(child) as ItemsControl, item);
            }
            return found;
        }
    }

    /// <summary>
    /// 树节点
    /// </summary>
    public class RadTreeViewItem : TreeViewItem
    {
        public static readonly RoutedEvent DoubleClickEvent = EventManager.RegisterRoutedEvent(
            "DoubleClick", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTreeViewItem));

        public event RadRoutedEventHandler DoubleClick
        {
            add { AddHandler(DoubleClickEvent, value); }
            remove { RemoveHandler(DoubleClickEvent, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            bool doubleClick = !e.Handled && e.ClickCount == 2;
            base.OnMouseLeftButtonDown(e);
            if (doubleClick)
            {
                RaiseEvent(new RadRoutedEventArgs(DoubleClickEvent, this));
            }
        }
    }
}
