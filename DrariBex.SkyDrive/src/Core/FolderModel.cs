/*
 * A folder entry that also carries paging and sort state for loading its contents; the constructor
 * passes the file flag as false with size 0, sorts by time descending on page 1 of 1 by default,
 * and creates an empty Children collection so entries can be added at once.
 */
using System.Collections.ObjectModel;

namespace DrariBex.SkyDrive.Core
{
    public class FolderModel : ItemModel
    {
        private bool isbusy;

        private bool isInit;

        /// <summary>
        /// IsBusy is the only member here that raises PropertyChanged; IsInit and the paging values
        /// change silently.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return isbusy;
            }
            set
            {
                isbusy = value;
                this.RaisePropertyChanged("IsBusy");
            }
        }

        public bool IsInit
        {
            get { return isInit; }
            set { isInit = value; }
        }

        public int curPage { set; get; }
        public int TotalPage { set; get; }
        private int totalCount;
        public int TotalCount
        {
            get { return totalCount; }
            set { totalCount = value; }
        }

        public SortBy Sortby { get; set; }
        public SortForward SortFor { get; set; }

        public FolderModel(string id, string name, string scrq)
            : base(id, name, 0, "文件夹", scrq, false)
        {
            this.Sortby = SortBy.Time;
            this.SortFor = SortForward.Down;
            curPage = 1;
            TotalPage = 1;

            Children = new ObservableCollection<ItemModel>();
        }
    }
}
