/*
 * Holds the state behind the paging bar: record count, current page, the list of page numbers and
 * whether the bar shows. Each setter stores the value and raises PropertyChanged even when the
 * value is unchanged. InitPageList resets the paging state in one call, and DataPageCtrl reads
 * PageList.Count as the last valid page.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace DrariBex.Common
{
    /// <summary>
    /// 分页控件 DataPageCtrl 的视图模型：总条数、总页数、当前页
    /// </summary>
    public class DataPageViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private int recordsCount;
        /// <summary>
        /// 总条数
        /// </summary>
        public int RecordsCount
        {
            get { return recordsCount; }
            set
            {
                recordsCount = value;
                RaisePropertyChanged("RecordsCount");
            }
        }

        private int pageIndex = 1;
        /// <summary>
        /// 当前页（从1开始）
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
            set
            {
                pageIndex = value;
                RaisePropertyChanged("PageIndex");
            }
        }

        private ObservableCollection<int> pageList = new ObservableCollection<int>();
        /// <summary>
        /// 页码列表
        /// </summary>
        public ObservableCollection<int> PageList
        {
            get { return pageList; }
            set
            {
                pageList = value;
                RaisePropertyChanged("PageList");
            }
        }

        /// <summary>
        /// Starts collapsed and InitPageList does not change it, so the bar stays hidden until a
        /// caller sets this.
        /// </summary>
        private Visibility pageVisible = Visibility.Collapsed;
        /// <summary>
        /// 分页栏是否显示
        /// </summary>
        public Visibility PageVisible
        {
            get { return pageVisible; }
            set
            {
                pageVisible = value;
                RaisePropertyChanged("PageVisible");
            }
        }

        /// <summary>
        /// 按总条数和总页数初始化页码，回到第一页
        /// </summary>
        public void InitPageList(int iRecordsCount, int iPageCount)
        {
            RecordsCount = iRecordsCount;
            PageIndex = 1;
            // The page count is taken as given, not worked out from iRecordsCount. A count below 1
            // still yields one page, so 0 gives [1] and 4 gives [1, 2, 3, 4]. PageList gets a new
            // collection rather than being cleared, so bindings update through the PageList change
            // notice.
            PageList = new ObservableCollection<int>(Enumerable.Range(1, iPageCount < 1 ? 1 : iPageCount));
        }
    }
}
