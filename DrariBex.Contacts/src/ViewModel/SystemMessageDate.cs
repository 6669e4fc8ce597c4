/*
 * Holds one day's chat messages for the history view. Datetime is the day key, which the history
 * view model sets to midnight, and MsgLst collects that day's SystemMessageItem objects in the
 * order they are added.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;

namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 显示某日的聊天消息记录
    /// </summary>
    public class SystemMessageDate : ViewModelBase
    {
        #region 字段
        /// <summary>
        /// 某日的聊天记录集合
        /// </summary>
        private ObservableCollection<SystemMessageItem> msgLst = new ObservableCollection<SystemMessageItem>();

        private DateTime datetime;

        private bool isSelected = false;
        #endregion

        #region 属性
        /// <summary>
        /// 日期时间
        /// </summary>
        public DateTime Datetime
        {
            get { return this.datetime; }
            set
            {
                this.datetime = value;
                this.RaisePropertyChanged("Datetime");
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// 某日的聊天记录集合
        /// </summary>
        public ObservableCollection<SystemMessageItem> MsgLst
        {
            get { return this.msgLst; }

            // Replacing the collection raises MsgLst so a bound list switches to the new one.
            // Adding items relies on ObservableCollection's own notifications.
            set
            {
                this.msgLst = value;
                this.RaisePropertyChanged("MsgLst");
            }
        }
        #endregion
    }
}
