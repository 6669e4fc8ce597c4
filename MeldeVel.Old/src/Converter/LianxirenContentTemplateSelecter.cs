/*
 * Chooses the template for contacts-page items by walking up the visual tree from the item's
 * container to the enclosing LianxirenPage, then fetching a template from that page's resources
 * keyed by the item's view-model type; unknown types get null.
 */
namespace MeldeVel.Converter
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using MeldeVel.Huihua;
    using MeldeVel.Lianxiren;
    using DrariBex.Contacts.Info;
    using DrariBex.Contacts.ViewModel;
    using DrariBex.Core.GardaVia;

    public class LianxirenContentTemplateSelecter : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Can't find to FrameworkElement, return null.
            FrameworkElement element = container as FrameworkElement;
            // A container that is not a FrameworkElement gives a null element, and the search then
            // returns null at once.
            LianxirenPage history = this.VisualUpwardSearch<LianxirenPage>(element) as LianxirenPage;
            if (history == null)
            {
                return null;
            }

            if (item is OrgNodeViewModel)
            {
                DataTemplate t = history.FindResource("dtOrgNode") as DataTemplate;
                return t;
            }
            if (item is GroupInfoViewModel)
            {
                DataTemplate t = history.FindResource("dtGroupInfo") as DataTemplate;
                return t;
            }
            if (item is UserInfoViewModel)
            {
                DataTemplate t = history.FindResource("dtUserInfo") as DataTemplate;
                return t;
            }
            return null;
        }
        /// <summary>
        /// Compares exact runtime types, so a subclass of T is passed over; returns null once the
        /// tree root is passed.
        /// </summary>
        private DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);

            return source;
        }
    }
}
