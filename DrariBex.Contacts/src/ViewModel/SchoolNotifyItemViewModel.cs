/*
 * Wraps one school notice for the notice list. It copies the title, URL and read flag and converts
 * the timestamp. Only IsRead raises change notification.
 */
using System;
using GalaSoft.MvvmLight;
using DrariBex.Core.Data;

namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 工作通知列表中的一条学校通知
    /// </summary>
    public class SchoolNotifyItemViewModel : ViewModelBase
    {
        /// <summary>
        /// 通知数据
        /// </summary>
        public SchoolNoticeItem Record { get; private set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// 通知地址
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// 发布时间
        /// </summary>
        public DateTime Date { get; private set; }

        private bool isRead;
        /// <summary>
        /// 是否已读
        /// </summary>
        public bool IsRead
        {
            get { return isRead; }
            set { isRead = value; RaisePropertyChanged("IsRead"); }
        }

        public SchoolNotifyItemViewModel(SchoolNoticeItem record)
        {
            this.Record = record;
            this.Title = record.title;
            this.Url = record.url;
            // dateline is milliseconds since the Unix epoch, shown at UTC+8. For example,
            // 86,400,000 gives 1970-01-02 08:00.
            this.Date = new DateTime(1970, 1, 1, 8, 0, 0).AddMilliseconds(record.dateline);
            // The field is set directly, so construction raises no PropertyChanged.
            this.isRead = record.isRead;
        }
    }
}
