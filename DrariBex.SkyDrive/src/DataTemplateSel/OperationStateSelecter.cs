/*
 * Picks the WPF DataTemplate for a list item from the OperationState of a FileInfoViewModel. Each
 * template is found by key with FindResource on the container element, so the lookup walks that
 * element's resource chain. The key is the state name with a "T" prefix, except for
 * CanNotUpload0KB, whose key has no prefix. A null item, an item of another type, a container that
 * is not a FrameworkElement, or a state with no case all give null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DrariBex.Core.Data;


namespace DrariBex.SkyDrive.DataTemplateSel
{
    public class OperationStateSelecter : DataTemplateSelector
    {

        public override DataTemplate SelectTemplate(Object item,
               DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            // The is test comes before the cast in the switch, so the cast cannot fail.
            if (element != null && item != null && item is DrariBex.Core.Data.FileInfoViewModel)
            {
                switch (((DrariBex.Core.Data.FileInfoViewModel)item).OperationState)
                {
                    case  OperationState.Waiting:

                        // FindResource throws if no resource in the chain has this key, and the as
                        // cast gives null if the resource found is not a DataTemplate.
                        return element.FindResource("TWaiting") as DataTemplate;
                     case  OperationState.Uploading:

                        return element.FindResource("TUploading") as DataTemplate;
                     case  OperationState.UploadError:

                        return element.FindResource("TUploadError") as DataTemplate;
                     case  OperationState.Downloading:

                        return element.FindResource("TDownloading") as DataTemplate;
                     case  OperationState.DownloadError:

                        return element.FindResource("TDownloadError") as DataTemplate;
                     case  OperationState.StopUpload:

                        return element.FindResource("TStopUpload") as DataTemplate;
                     case  OperationState.StopDownload:

                        return element.FindResource("TStopDownload") as DataTemplate;

                     case  OperationState.Complated:

                        return element.FindResource("TComplated") as DataTemplate;
                     case  OperationState.DownloadComplated:

                        return element.FindResource("TDownloadComplated") as DataTemplate;
                     case  OperationState.OutofSpace:

                        return element.FindResource("TOutofSpace") as DataTemplate;
                     case  OperationState.CanNotUpload0KB:

                        return element.FindResource("CanNotUpload0KB") as DataTemplate;
                     case  OperationState.UploadErrorForExistUploading:

                        return element.FindResource("TUploadErrorForExistUploading") as DataTemplate;
                     case OperationState.UploadErrorForOccup:

                        return element.FindResource("TUploadErrorForOccup") as DataTemplate;
                    // States with no case of their own get no template from this selector.
                    default:
                        return null;
                }

            }
            return null;
        }

    }
}
