/*
 * Picks the row template for a FileInfoViewModel by its FileOrFolderType: files get the
 * "fileProcess" resource, while folders and search-folder paths share "folderProcess". Both are
 * looked up through the container's resource scope with FindResource.
 */
using System.Windows;
using System.Windows.Controls;
using DrariBex.Core.Data;

namespace DrariBex.SkyDrive.DataTemplateSel
{
    public class ProcessColumnTemplateSelecter : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            // A null item, a container that is not a FrameworkElement, or an item of any other
            // type returns null instead of a template.
            if (element != null && item != null && item is FileInfoViewModel)
            {
                FileInfoViewModel task = item as FileInfoViewModel;
                switch (task.FileOrFolderType)
                {
                    case FileOrFolderType.File:
                        return element.FindResource("fileProcess") as DataTemplate;
                    case FileOrFolderType.Folder:
                        return element.FindResource("folderProcess") as DataTemplate;
                    case FileOrFolderType.SearchFolderPath:
                        return element.FindResource("folderProcess") as DataTemplate;
                    default:
                        // Any FileOrFolderType value not listed above also returns null.
                        return null;
                }
            }
            return null;
        }
    }
}
