/*
 * Holds the list of download items shown in the UI. Items come either from a saved history, with
 * each record wrapped in an HttpDownloadModel, or from AddDownloadItem, which also starts the
 * download.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using DrariBex.History.Data;

namespace DrariBex.Contacts.GroupEx
{
    public class WebDownloadViewModel:ViewModelBase
    {

        public ObservableCollection<HttpDownloadModel> Lists
        {
            get
            {
                return list;
            }
            set
            {
                list = value;
                RaisePropertyChanged("Lists");
            }
        }

        private ObservableCollection<HttpDownloadModel> list = new ObservableCollection<HttpDownloadModel>();

        public WebDownloadViewModel()
        {
        }

        public void LoadHistory(XMLGroupFileHistory history)
        {
            if (history == null)
            {
                return;
            }

            if (list == null)
            {
               list = new ObservableCollection<HttpDownloadModel>();
            }

            foreach (var line in history.record)
            {
                // Each history record becomes one item; LoadHistory adds to whatever is already in
                // the list rather than replacing it.
                list.Add(new HttpDownloadModel(line));
            }
        }

        public void AddDownloadItem(HttpDownloadModel model)
        {
            // The item is added to the bound collection before its download is started.
            Lists.Add(model);
            model.StartDownload();
        }
    }
}
