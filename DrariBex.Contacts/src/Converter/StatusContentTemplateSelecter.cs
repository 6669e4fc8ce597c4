/*
 * A template selector whose SelectTemplate always returns null, so WPF applies its default
 * template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DrariBex.Contacts.Converter
{
    public class StatusContentTemplateSelecter : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return null;
        }

        /// <summary>
        /// Walks up visual parents until an element's exact runtime type equals T, so subclasses of
        /// T do not match. Returns null if none matches.
        /// </summary>
        DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {

            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);

            return source;
        }
    }
}
