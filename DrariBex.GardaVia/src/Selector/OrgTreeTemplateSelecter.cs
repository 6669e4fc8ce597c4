/*
 * Picks a tree item template by walking up the visual tree from the item container to the
 * enclosing OrgCtrl and taking a resource from it. Nodes of type "group" get "treeitem" and other
 * nodes get "treeuseritem". Without an OrgCtrl ancestor or a NodeBase item, null is returned.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DrariBex.Core.Node;

namespace DrariBex.GardaVia.Selector
{
    public class OrgTreeTemplateSelecter : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            var con = VisualUpwardSearch<OrgCtrl>(element) as OrgCtrl;
            if (con != null)
            {
                var node = item as NodeBase;
                if (node != null)
                {
                    if (node.NodeType == "group")
                    {
                        return con.FindResource("treeitem") as DataTemplate;
                    }
                    return con.FindResource("treeuseritem") as DataTemplate;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Matches the exact type only, so a subclass of T is skipped. Returns null when no
        /// ancestor matches.
        /// </summary>
        private DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);
            return source;
        }
    }
}
