/*
 * Chooses the template for items on the HuihuaPage: it finds the enclosing page by walking up the
 * visual tree from the container, then maps the item's view-model type to a template key in that
 * page's resources. For a GardaViaOrgItemViewModel it also uses the item's Type string.
 * Unrecognised items, and containers outside such a page, get null.
 */
namespace MeldeVel.Converter
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using MeldeVel.Huihua;
    using DrariBex.Contacts.ViewModel;
    using DrariBex.Core.GardaVia;

    public class ViewTypeContentTemplateSelecter : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Can't find to FrameworkElement, return null.
            FrameworkElement element = container as FrameworkElement;
            HuihuaPage history = this.VisualUpwardSearch<MeldeVel.Huihua.HuihuaPage>(element) as MeldeVel.Huihua.HuihuaPage;
            if (history == null)
            {
                return null;
            }

            if (item is CheckMsgWindowViewModel)
            {
                DataTemplate t = history.FindResource("dtCheckedMsg") as DataTemplate;
                return t;
            }
            if (item is MsgCenterViewModel)
            {
                DataTemplate t = history.FindResource("dtMsgCenter") as DataTemplate;
                return t;
            }

            if (item is GardaViaOrgItemViewModel)
            {
                // Type is compared with case-sensitive string equality, so "Teacher" would not
                // match; these four values share the person template.
                if ((item as GardaViaOrgItemViewModel).Type == "teacher"
                    || (item as GardaViaOrgItemViewModel).Type == "parent"
                    || (item as GardaViaOrgItemViewModel).Type == "student"
                    || (item as GardaViaOrgItemViewModel).Type == "user")
                {
                    DataTemplate t = history.FindResource("dtGardaViaPerson") as DataTemplate;
                    return t;
                }
            }

            // A GardaViaOrgItemViewModel whose Type is neither one of the person values nor
            // "forum" falls through to the final null.
            if (item is GardaViaOrgItemViewModel
                && (item as GardaViaOrgItemViewModel).Type == "forum")
            {
                DataTemplate t = history.FindResource("dtGardaViaGroup") as DataTemplate;
                return t;
            }

            return null;
        }
        /// <summary>
        /// Same exact-type upward walk as the contacts selector; a null result means no HuihuaPage
        /// ancestor was found.
        /// </summary>
        private DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);

            return source;
        }
    }
}
