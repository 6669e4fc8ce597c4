/*
 * Holds the state of one chat conversation: the target id, a group flag, the unread count, the
 * latest message text and the list of message view models. The constructor sets the starting
 * values and hooks the message list so that every change to it is raised again through
 * MsgCollectionChanged.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using DrariBex.Core.GardaVia;

namespace DrariBex.Core.Chart
{
    public partial class ChartModel : ViewModelBase
    {
        //这个id如果是好友的话就是用户id，如果是组群的话就是群id
        public string Id { get;protected set; }

        public bool IsViewOpen { get; set; }

        public bool IsGroup { get; set; }

       
        public string NewRecentMsg { get; set; }

        public int UnReadMsgCount { get; set; }


        public DateTime CurrentTime { get; set; }

        /// <summary>
        /// 表示是否处于聊天界面
        /// </summary>
        public bool IsInChartView { get; set; }

        /// <summary>
        /// Sets both flags together, so opening the view also marks it as being in the chat view.
        /// </summary>
        public void SetViewOpen()
        {
            IsViewOpen = true;
            IsInChartView = true;
        }

        /// <summary>
        /// 请在这两件事的时候将IsViewOpen设置为false
        /// 1、关闭界面
        /// 2、打开联系人列表
        /// </summary>

        public ObservableCollection<GardaViaMessageItemViewModel> Messagelist 
        {
            get { return messagelist; }
            set { messagelist = value; RaisePropertyChanged("Messagelist"); }
        }
       
        //栈用来倒序来存放这个聊天窗口的所有消息，然后一次性添加增加效率
        public Stack<GardaViaMessageItemViewModel> messageStack=new Stack<GardaViaMessageItemViewModel>();
        
        private ObservableCollection<GardaViaMessageItemViewModel> messagelist = new ObservableCollection<GardaViaMessageItemViewModel>();
     

        
        public ChartModel(bool bGroup = false)
        {
            // Starts at the Unix epoch rather than DateTime.MinValue.
            CurrentTime = new DateTime(1970, 1, 1);
            IsGroup = bGroup;
            UnReadMsgCount = 0;
            IsInChartView = true;
            // This runs after the field initializer has created messagelist, so the handler is
            // attached to that first collection.
            Messagelist.CollectionChanged += Messagelist_CollectionChanged;
        }

        public event NotifyCollectionChangedEventHandler MsgCollectionChanged;

        private void Messagelist_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Without this null check, raising the event with no subscribers would throw a
            // NullReferenceException.
            if (MsgCollectionChanged != null)
            {
                // Passes the collection on as sender, not this model.
                MsgCollectionChanged(sender, e);
            }
        }
      
       
    }
}
