/*
 * Fills a shared quick-link popup list from CommonLinkManager's QuickLinkList, wrapping each
 * stored entry in an AppItemModel.
 */
using MeldeVel.Work;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using DrariBex.QuickLink.ViewModel;

namespace MeldeVel.ViewModel
{
    public class QuickLinkPopupViewModel : ViewModelBase
    {
        public static QuickLinkPopupViewModel QuickLinkInstance = new QuickLinkPopupViewModel();

        private ObservableCollection<AppItemModel> appItemList = new ObservableCollection<AppItemModel>();
        public ObservableCollection<AppItemModel> AppItemList
        {
            get
            {
                return appItemList;
            }
            set
            {
                appItemList = value;
                RaisePropertyChanged("AppItemList");
            }
        }

        public void InitAppList()
        {
            // A null source list keeps the current items. Otherwise the same collection is cleared
            // and refilled, so bound views see the change without AppItemList being replaced.
            if (CommonLinkManager.Mnger.QuickLinkList != null)
            {
                AppItemList.Clear();
                foreach (var storeItem in CommonLinkManager.Mnger.QuickLinkList)
                {
                    AppItemModel item = new AppItemModel(storeItem);
                    AppItemList.Add(item);
                }
            }
        }
    }
}
