/*
 * Picks a search-result template from the item's title flag and ItemType, looking each key up from
 * the container's resources; containers that aren't FrameworkElements, items that aren't
 * SearchItemModel and unmatched combinations all get null.
 */
using System;
using System.Windows.Controls;
using DrariBex.Core.Search;
using System.Windows;

namespace MeldeVel.Converter
{
    public class SearchItemTemplateSelecter : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null && item != null && item is SearchItemModel)
            {
                var searchitem = item as SearchItemModel;
                // Title rows of the user, user_exact, forum and app kinds all share one header
                // template.
                if (searchitem.IsTypeTitle)
                {
                    if (searchitem.ItemType == SearchItemItemType.user ||
                         searchitem.ItemType == SearchItemItemType.user_exact ||
                         searchitem.ItemType == SearchItemItemType.forum ||
                         searchitem.ItemType == SearchItemItemType.app)
                    {
                        // FindResource searches the element, its ancestors and the application
                        // resources, and throws rather than returning null when the key is
                        // missing.
                        return element.FindResource("searchtypetitle") as DataTemplate;
                    }
                }

                // A nosearch entry is shown only as a title row; a nosearch row that isn't a title
                // falls through to null.
                if (searchitem.IsTypeTitle && searchitem.ItemType == SearchItemItemType.nosearch)
                {
                    return element.FindResource("nosearch") as DataTemplate;
                }
                // Rows that aren't titles map by kind: both user kinds share the user template,
                // forum uses the group template and app has its own.
                if (!searchitem.IsTypeTitle && searchitem.ItemType == SearchItemItemType.user)
                {
                    return element.FindResource("searchItemforuser") as DataTemplate;
                }

                if (!searchitem.IsTypeTitle && searchitem.ItemType == SearchItemItemType.user_exact)
                {
                    return element.FindResource("searchItemforuser") as DataTemplate;
                }

                if (!searchitem.IsTypeTitle && searchitem.ItemType == SearchItemItemType.forum)
                {
                    return element.FindResource("searchItemforgroup") as DataTemplate;
                }
                if (!searchitem.IsTypeTitle && searchitem.ItemType == SearchItemItemType.app)
                {
                    return element.FindResource("searchItemforapp") as DataTemplate;
                }
                return null;
            }
            return null;
        }
    }
}
