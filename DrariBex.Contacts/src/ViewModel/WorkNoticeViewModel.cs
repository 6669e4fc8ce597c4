/*
 * Loads school work notices for display, filters them by a chosen day and opens a notice's link in
 * a browser. InitData fetches notices on a thread-pool thread and keeps those whose date passes
 * IsInSearchDate for the current SearchDate. It then swaps the whole list in, with IsBusy true for
 * the duration. A second, singleton view model for the notice window has an empty InitData.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using GalaSoft.MvvmLight;
using DrariBex.Core;
using DrariBex.Core.Data;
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

        /// <summary>
        /// The default "全部" matches no case in IsInSearchDate, so every notice is kept. SearchDate
        /// is read during filtering, so a change takes effect only on the next load.
        /// </summary>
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
            IsBusy = true;
            ThreadPool.QueueUserWorkItem((state) =>
            {
                try
                {
                    SchoolNoticeInfo data = null;
                    // The arguments 1, 20 and 0 are fixed, so only what this one request returns
                    // can be shown. The date filter then runs locally on those records.
                    new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).GetSchoolNotifyList(out data, 1, 20, 0);
                    ObservableCollection<SchoolNotifyItemViewModel> list = new ObservableCollection<SchoolNotifyItemViewModel>();
                    if (data != null && data.data != null)
                    {
                        foreach (SchoolNoticeItem record in data.data)
                        {
                            SchoolNotifyItemViewModel item = new SchoolNotifyItemViewModel(record);
                            if (IsInSearchDate(item.Date))
                            {
                                list.Add(item);
                            }
                        }
                    }
                    // The list is replaced only on success. After an exception the previous list
                    // stays, and the error is logged.
                    Schoolnotifylst = list;
                }
                catch (Exception ex)
                {
                    DrariBex.Common.NewLog.Instance.WriteCommon_log("获取工作通知失败：", ex);
                }
                finally
                {
                    // Runs after failures too, so the busy flag is always cleared.
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// 通知的日期是否在所选日期（今天、昨天、前天、全部）内
        /// </summary>
        private bool IsInSearchDate(DateTime date)
        {
            DateTime today = DateTime.Today;
            switch (SearchDate)
            {
                case "今天":
                    // Compares dates only. A notice from late yesterday evening has a Date equal
                    // to today minus one day, so it matches "昨天" but not "今天".
                    return date.Date == today;
                case "昨天":
                    return date.Date == today.AddDays(-1);
                case "前天":
                    return date.Date == today.AddDays(-2);
                // Any other value, "全部" included, accepts every date.
                default:
                    return true;
            }
        }

        /// <summary>
        /// 点击通知：打开通知页面
        /// </summary>
        public void ClickNotifyLink(SchoolNotifyItemViewModel item)
        {
            // Null items and blank URLs are ignored; the URL is trimmed before opening.
            if (item == null || string.IsNullOrWhiteSpace(item.Url))
            {
                return;
            }
            ServiceUtils.openBrowseByUrl(item.Url.Trim(), "工作通知", false);
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void RefreshData()
        {
            // Each call starts a new load. When loads overlap, the last one to finish sets the
            // list, and the first one to finish already clears IsBusy.
            InitData();
        }
    }

    public class WorkNoticeWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Single shared instance; the private constructor prevents any others.
        /// </summary>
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
