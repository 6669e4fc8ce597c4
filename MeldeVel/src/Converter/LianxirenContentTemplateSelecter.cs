/*
 * Returns null for every item, so it never picks a template; its ancestor search climbs visual
 * parents until a node's exact type is T, and returns null once it passes the root.
 */
using System;
using System.Windows.Controls;
using DrariBex.Core.Search;
using System.Windows;
using System.Windows.Media;
using DrariBex.Core.Node;
using MeldeVel.Huihua;

namespace MeldeVel.Converter
{
    public class LianxirenContentTemplateSelecter : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            return null;
        }
        DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);
            return source;
        }
    }
}
