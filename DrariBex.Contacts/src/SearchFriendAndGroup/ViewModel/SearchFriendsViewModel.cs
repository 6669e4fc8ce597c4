/*
 * Backs a paged friend search. SearchFirstPage resets the paging counters and starts a fresh
 * worker thread. SearchNextPage advances CurPage and starts a worker only when another page exists
 * and no search is running. Both workers share the th field, the current keyword and iCurPage.
 * Each worker reads the user's own pending applications, fetches one page of limit results,
 * replaces or extends SearchResult, recomputes the totals, and marks entries as applied (已申请) or
 * added (已添加), while IsBusy and SearchMessageVisbility drive the busy and no-result displays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using DrariBex.Contacts.SearchFriendAndGroup.View;
using DrariBex.Contacts.SearchFriendAndGroup.Model;
using DrariBex.Core;
using System.Threading;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.Node;
using DrariBex.Core.Data;
using System.Collections.ObjectModel;
using static DrariBex.Core.GardaVia.GardaViaUserManager;

namespace DrariBex.Contacts.SearchFriendAndGroup.ViewModel
{
    public class SearchFriendsViewModel : ViewModelBase
    {
        private bool isBusy;
       
        //搜索好友结果
        private ObservableCollection<FriendSearchItem> searchResult = new ObservableCollection<FriendSearchItem>();

        private System.Windows.Visibility searchMessageVisbility;

        //当前页，初始为1，下拉框滚动下一页时，Next()，结果集置空，当前页+=1
        private int iCurPage = 1;
        //总页数，总记录数，取总记录数/搜索结果限定数取整得总页数 初始为1
        private int iTotalPage = 1;

        //当前加载的记录数
        private int iCurRecordCount;

        //每页记录数
        private int limit = 12;

        //总记录数
        private int iTotalRecords;

        //当前搜索关键字
        private string curSearchTxt;

        //搜索线程
        private Thread th;

        //搜索结果
        public ObservableCollection<FriendSearchItem> SearchResult
        {
            get
            {
                return searchResult;
            }
            set
            {
                searchResult = value;
                this.RaisePropertyChanged("SearchResult");
            }
        }

        //Busy
        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }
            set
            {
                this.isBusy = value;
                this.RaisePropertyChanged("IsBusy");
            }
        }
        public System.Windows.Visibility SearchMessageVisbility
        {
            get { return searchMessageVisbility; }
            set
            {
                searchMessageVisbility = value;
                this.RaisePropertyChanged("SearchMessageVisbility");
            }
        }

        //当前页
        public int CurPage
        {
            get
            {
                return this.iCurPage;
            }
            set
            {
                this.iCurPage = value;
                this.RaisePropertyChanged("CurPage");
            }
        }

        //总页数
        public int TotalPage
        {
            get
            {
                return this.iTotalPage;
            }
            set
            {
                this.iTotalPage = value;
                this.RaisePropertyChanged("TotalPage");
            }
        }

        //当前加载记录数
        public int CurRecordCount
        {
            get { return iCurRecordCount; }
            set
            {
                iCurRecordCount = value;
                this.RaisePropertyChanged("CurRecordCount");
            }
        }
        
        //总记录数
        public int TotalRecords
        {
            get { return iTotalRecords; }
            set
            {
                iTotalRecords = value;
                this.RaisePropertyChanged("TotalRecords");
            }
        }

        public SearchFriendsViewModel()
        {
        }

        //根据搜索字段搜索好友,第一页数据
        public void SearchFirstPage(string strSearchTxt)
        {
            //点击搜索框则置当页为第1页
            curSearchTxt = strSearchTxt;
            // CurPage is reset before the thread starts because the worker sends iCurPage as the
            // page number, so a new keyword always starts from page 1.
            CurPage = 1;
            TotalPage = 1;
            CurRecordCount = 0;
            TotalRecords = 0;

            //根据上次搜索状态是否中断选择继续搜索还是放弃上一次
            if (null != th && th.IsAlive)
            {
                // A search still running for the previous keyword is aborted before the new one
                // starts, and th then refers to the new thread.
                th.Abort();
            }

            //每一次搜索均为新的线程处理，防止多次点击搜索/鼠标下滚请求数据，时间延迟导致的结果集乱序
            th = new Thread(new ParameterizedThreadStart(AsyncSearchFirstPage));
            th.Start(strSearchTxt);
        }

        //搜索好友,下一页数据
        public void SearchNextPage()
        {
            //如果已是最后一页，则不进行下一页数据请求
            if (CurPage >= TotalPage)
            {
                // Nothing is requested at the initial TotalPage of 1 or once the last page is
                // reached. For example, 30 results at 12 per page give TotalPage 3, so the call
                // after page 3 returns here.
                return;
            }

            //如果上一次请求未结束，则本次请求忽略
            if (null != th && th.IsAlive)
            {
                // A scroll while a first search or page is still loading is dropped rather than
                // queued, so the caller has to scroll again.
                return;
            }
            // CurPage is incremented here on the calling thread before the worker starts, so the
            // worker requests the new page number.
            CurPage += 1;

            //每一次搜索均为新的线程处理，防止多次点击搜索/鼠标下滚请求数据，时间延迟导致的结果集乱序
            th = new Thread(new ParameterizedThreadStart(AsyncSearchNextPage));
            // The stored keyword is reused, so the next page always belongs to the last
            // SearchFirstPage call.
            th.Start(curSearchTxt);
        }

        private void AsyncSearchFirstPage(object objSearchtxt)
        {
            string strSearchtxt = null;
            // A null argument is searched as an empty string.
            if (null == objSearchtxt)
            {
                //本可以不做该判断，但恐怕存在界面的点击可以触发该次调用
                strSearchtxt = "";
            }
            else
            {
                strSearchtxt = objSearchtxt.ToString();
            }
            try
            {
                IsBusy = true;
                FriendSearchResult result = null;

                //搜索已经发出申请的
                FensaVioProxy xxProxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                CheckMsgResult checkItem = null;
                List<AuthorDataItem> list = new List<AuthorDataItem>();
                // Fetches pending friend and group applications. Only those whose My field is "1"
                // are kept, and they are later matched by Uid to mark results as applied.
                xxProxy.GetApplyFriAndGroupList(out checkItem);

                if (null != checkItem && null != checkItem.list && checkItem.list.Length > 0)
                {
                    foreach (AuthorDataItem item in checkItem.list)
                    {
                        if (item.My == "1")
                        {
                            list.Add(item);
                        }
                    }
                }

                // Requests page iCurPage for the keyword, with limit rows per page.
                xxProxy.GetSearchFriendList(strSearchtxt, null, iCurPage, limit, out result);

                if (null != result && null != result.list && 0 < result.list.Length)
                {
                    List<FriendSearchItem> searchList = new List<FriendSearchItem>();

                    foreach (var item in result.list)
                    {
                        FriendSearchItem search = new FriendSearchItem(item);
                        searchList.Add(search);
                    }

                    // The first page replaces any earlier list rather than appending to it.
                    SearchResult = new ObservableCollection<FriendSearchItem>(searchList);

                    // This is ceiling division. A count of 30 with limit 12 gives 30/12 = 2, plus
                    // 1 for the remainder 6, so TotalPage is 3; a count of 24 gives exactly 2.
                    TotalPage = result.count / limit;
                    TotalPage = TotalPage + (result.count % limit > 0 ? 1 : 0);

                    TotalRecords = result.count;
                    CurRecordCount = SearchResult.Count;
                }
                else
                {
                    // An empty reply clears the list but leaves TotalPage at 1 and TotalRecords at
                    // 0 from SearchFirstPage, so SearchNextPage will not request more.
                    SearchResult = new ObservableCollection<FriendSearchItem>();
                }

                //设置结果内数据是否是好友未发送申请或者发送未接收
                if (null != searchResult && 0 < searchResult.Count)
                {
                    this.SearchMessageVisbility = System.Windows.Visibility.Collapsed;
                    foreach (FriendSearchItem item in searchResult)
                    {
                        // The applied check comes first, and only entries without a pending
                        // application are compared with the friend list. Entries matching neither
                        // keep their FriendsAddState unchanged.
                        var isAsk = from friend in list where friend.Uid == item.Uid select friend;
                        if (null != isAsk && 0 != isAsk.Count())
                        {
                            item.FriendsAddState = "已申请";
                        }
                        else
                        {
                            // GardaViaMnger comes from the static import of GardaViaUserManager.
                            // Its friend list is matched by Id against the result's Uid.
                            var isFriend = from friend in GardaViaMnger.GardaViaFriends where friend.Id == item.Uid select friend;
                            if (null != isFriend && 0 != isFriend.Count())
                            {
                                item.FriendsAddState = "已添加";
                            }
                        }
                    }
                }
                else
                {
                    this.SearchMessageVisbility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception e)
            {
                // Errors from the proxy calls or from building the list are logged and swallowed,
                // and whatever SearchResult held before the failure stays bound.
                DrariBex.Common.NewLog.Instance.WriteCommon_log("搜索好友失败, 原因如下：", e);
                IsBusy = false;
            }
            // IsBusy is cleared on both the normal path and the exception path.
            IsBusy = false;
        }

        private void AsyncSearchNextPage(object objSearchtxt)
        {
            string strSearchtxt = null;
            if (null == objSearchtxt)
            {
                //本可以不做该判断，但恐怕存在界面的点击可以触发该次调用
                strSearchtxt = "";
            }
            else
            {
                strSearchtxt = objSearchtxt.ToString();
            }
            try
            {
                IsBusy = true;
                FriendSearchResult result = null;
                FensaVioProxy xxProxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                //搜索已经发出申请的
                CheckMsgResult checkItem = null;
                List<AuthorDataItem> list = new List<AuthorDataItem>();
                xxProxy.GetApplyFriAndGroupList(out checkItem);

                if (null != checkItem && null != checkItem.list && checkItem.list.Length > 0)
                {
                    foreach (AuthorDataItem item in checkItem.list)
                    {
                        if (item.My == "1")
                        {
                            list.Add(item);
                        }
                    }
                }
                //根据搜索字段搜索好友
                xxProxy.GetSearchFriendList(strSearchtxt, null, iCurPage, limit, out result);

                // If the page comes back empty, the list and the totals are left as they were.
                if (null != result && null != result.list && 0 < result.list.Length)
                {
                    //不是第一次 则在原有基础上添加搜索结果
                    List<FriendSearchItem> searchList = new List<FriendSearchItem>(searchResult);

                    foreach (var item in result.list)
                    {
                        // The signed-in user's own entry is skipped on appended pages.
                        if (item.Uid == GardaViaMnger.GardaViaLoginInfo.userId)
                        {
                            continue;
                        }
                        FriendSearchItem search = new FriendSearchItem(item);
                        searchList.Add(search);
                    }

                    // Assigning a new collection raises a single SearchResult change for the whole
                    // page.
                    SearchResult = new ObservableCollection<FriendSearchItem>(searchList);

                    TotalPage = result.count / limit;
                    TotalPage = TotalPage + (result.count % limit > 0 ? 1 : 0);

                    TotalRecords = result.count;
                    // CurRecordCount counts the accumulated entries, so together with TotalRecords
                    // it shows how many remain unloaded, for example 24 of 30.
                    CurRecordCount = this.SearchResult.Count;
                }

                //设置结果内数据是否是好友未发送申请或者发送未接收
                if (null != searchResult && 0 < searchResult.Count)
                {
                    this.SearchMessageVisbility = System.Windows.Visibility.Collapsed;
                    foreach (FriendSearchItem item in searchResult)
                    {
                        //是否是自己
                        if (item.Uid == GardaViaMnger.GardaViaLoginInfo.userId)
                        {
                            // The signed-in user's entry, which an earlier first-page load may
                            // still contain, gets an empty state and is never marked applied or
                            // added.
                            item.FriendsAddState = "";
                            continue;
                        }

                        //是否发出了申请
                        var isAsk = from friend in list where friend.Uid == item.Uid select friend;
                        if (null != isAsk && 0 != isAsk.Count())
                        {
                            item.FriendsAddState = "已申请";
                        }
                        else
                        {
                            var isFriend = from friend in GardaViaMnger.GardaViaFriends where friend.Id == item.Uid select friend;
                            if (null != isFriend && 0 != isFriend.Count())
                            {
                                item.FriendsAddState = "已添加";
                            }
                        }
                    }
                }
                else
                {
                    this.SearchMessageVisbility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception e)
            {
                DrariBex.Common.NewLog.Instance.WriteCommon_log("搜索好友失败, 原因如下：", e);
                IsBusy = false;
            }
            IsBusy = false;
        }
    }
}
