using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.CustomizationReourses;

namespace DrariBex.Contacts.ViewModel
{
    public class WorkNoticeViewModel:ViewModelBase
    {
        private ObservableCollection<SchoolNotifyItemViewModel> schoolnotifylst = new ObservableCollection<SchoolNotifyItemViewModel>();
        public ObservableCollection<SchoolNotifyItemViewModel> Schoolnotifylst
        {
            get { return schoolnotifylst; }
            set { schoolnotifylst = value; RaisePropertyChanged("Schoolnotifylst"); }
        }
        private bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; RaisePropertyChanged("IsBusy"); }
        }

        private string searchDate ="全部";

        public string SearchDate
        {
            get { return searchDate; }
            set { searchDate = value; RaisePropertyChanged("SearchDate"); }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public WorkNoticeViewModel()
        {

        }
        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData()
        {
        }

        public void ClickNotifyLink(SchoolNotifyItemViewModel item)
        {
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void RefreshData()
        {
            InitData();
        }
    }

    public class WorkNoticeWindowViewModel : ViewModelBase
    {
        public static readonly WorkNoticeWindowViewModel WorkNoticeVM = new WorkNoticeWindowViewModel();
        private WorkNoticeWindowViewModel()
        {
        }
        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData()
        {
        }
    }
}
