/*
 * Backs a friend-search view. It holds the search text, the bound result list, paging counters and
 * the busy and no-result flags, and fills them from a server search run on a background thread.
 * Search resets paging to page one, aborts any running search thread and starts AsyncSearch.
 * SearchEx loads more by advancing CurPage and starting AsyncSearchEx, but only when more pages
 * remain and no worker is alive. Both workers ask GardaViaFriendProxy for page CurPage with a page
 * size of limit, skip the logged-in user, rebuild FriendSearchResult, recompute paging from the
 * server's total count and mark results that are already friends.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrariBex.Contacts.SearchFriendAndGroup.Model;
using DrariBex.Core.GardaVia;
using DrariBex.Core.Data;
using System.Windows;
using System.Threading;
using DrariBex.Common;
    

namespace DrariBex.Contacts.SearchFriendAndGroup.ViewModel
{
    public class AddFriendsViewModel : ViewModelBase
    {
        /// <summary>
        /// Both workers read this; a null value is sent to the server as an empty string.
        /// </summary>
        private string strSearchTxt = string.Empty;
        public string SearchTxt
        {
            get { return strSearchTxt; }
            set { strSearchTxt = value; RaisePropertyChanged("SearchTxt"); }
        }

        /// <summary>
        /// Each worker sets this at its start and clears it at its end, including after a caught
        /// exception.
        /// </summary>
        private bool isBusy = false;
        public bool IsBusy { get { return isBusy; } set { isBusy = value; this.RaisePropertyChanged("IsBusy"); } }

        /// <summary>
        /// The workers never change this collection in place; they build a new one and assign it
        /// through the setter, so the view gets a single change notification per search.
        /// </summary>
        private ObservableCollection<FriendSearchItem> friendSearchResult = new ObservableCollection<FriendSearchItem>();
        public ObservableCollection<FriendSearchItem> FriendSearchResult
        {
            get { return friendSearchResult; }
            set { friendSearchResult = value; this.RaisePropertyChanged("FriendSearchResult"); }
        }

        private DataPageViewModel dataPageVM = new DataPageViewModel();
        public DataPageViewModel DataPageVM
        {
            get { return dataPageVM; }
            set { dataPageVM = value; this.RaisePropertyChanged("DataPageVM"); }
        }

        /// <summary>
        /// Shown when a search ends with an empty result list and collapsed when any items remain.
        /// </summary>
        private Visibility searchMessageVisbility = Visibility.Collapsed;
        public Visibility SearchMessageVisbility
        {
            get { return searchMessageVisbility; }
            set { searchMessageVisbility = value; this.RaisePropertyChanged("SearchMessageVisbility"); }
        }

        /// <summary>
        /// iCurPage is the 1-based page number sent to the server, and limit is both the requested
        /// page size and the divisor for the page count.
        /// </summary>
        private int iCurPage = 1;
        private int iTotalPage = 1;
        private int limit = 12;

        public int CurPage
        {
            get { return iCurPage; }
            set { iCurPage = value; this.RaisePropertyChanged("CurPage"); }
        }

        public int TotalPage
        {
            get { return iTotalPage; }
            set { iTotalPage = value; this.RaisePropertyChanged("TotalPage"); }
        }

        private int iCurRecordCount = 0;
        public int CurRecordCount
        {
            get { return iCurRecordCount; }
            set { iCurRecordCount = value; this.RaisePropertyChanged("CurRecordCount"); }
        }

        private int iTotalRecords = 0;
        public int TotalRecords
        {
            get { return iTotalRecords; }
            set { iTotalRecords = value; this.RaisePropertyChanged("TotalRecords"); }
        }

        /// <summary>
        /// The single worker thread shared by both search paths: Search aborts it if it is alive,
        /// while SearchEx refuses to start while it runs.
        /// </summary>
        private Thread th = null;
        public AddFriendsViewModel()
        {
            
        }

        public void Search()
        {
            // The reset goes through the properties so bindings update before the worker starts;
            // AsyncSearch then requests page 1.
            CurPage = 1;
            TotalPage = 1;
            CurRecordCount = 0;
            TotalRecords = 0;
            if (th != null)
            {
                if (th.IsAlive)
                {
                    // Stops an earlier search so it cannot later assign its results over those of
                    // the new one.
                    th.Abort();

                }
            }

            th = new Thread(AsyncSearch);
            th.Start();
        }

        public void SearchEx()
        {
            // Guards against paging past the end: with 30 records and limit 12, TotalPage is 3, so
            // calls load pages 2 and 3 and then return.
            if (CurPage >= TotalPage)
            {
                return;
            }

            if (th != null)
            {
                if (th.IsAlive)
                {
                    // Skips the request rather than queueing it, so CurPage is not advanced twice
                    // while one page is still loading.
                    return;
                }
            }

            // Advanced before the thread starts because AsyncSearchEx reads iCurPage to choose the
            // page.
            this.CurPage++;
            th = new Thread(AsyncSearchEx);
            th.Start();
        }

        private void AsyncSearch()
        {
            try
            {
                IsBusy = true;

                //先进行搜索
               
                FriendSearchResult serverReslut = null;
                string str = SearchTxt == null ? string.Empty : SearchTxt;

                DrariBex.Core.GardaVia.GardaViaFriendProxy proxy = new DrariBex.Core.GardaVia.GardaViaFriendProxy();
                // The result comes back through the out parameter and may stay null, which the
                // check below handles.
                proxy.GetSearchFriendList(str, null, iCurPage, limit, out serverReslut);

                if (serverReslut != null && serverReslut.list != null && serverReslut.list.Length > 0)
                {
                    List<FriendSearchItem> arrListSearchResult = new List<FriendSearchItem>();

                    foreach (FriendSearchItemData item in serverReslut.list)
                    {
                        //不能添加为好友自己
                        if (item.Uid == GardaViaUserManager.GardaViaMnger.LoginInfo.fleafUid)
                        {
                            // Dropping the user's own entry means a page can show fewer than limit
                            // items.
                            continue;
                        }

                        FriendSearchItem searchItem = new FriendSearchItem(item);
                        arrListSearchResult.Add(searchItem);
                    }

                    FriendSearchResult = new ObservableCollection<FriendSearchItem>(arrListSearchResult);
                    
                    //计算分页
                    TotalPage = serverReslut.count / limit;
                    // Ceiling division: a count of 25 gives 25 / 12 = 2 plus 1 for the remainder,
                    // so 3 pages; a count of 24 gives exactly 2.
                    TotalPage += ((serverReslut.count % limit) > 0 ? 1 : 0);
                    TotalRecords = serverReslut.count;
                    // Counts the items shown after filtering, not the server's list length.
                    CurRecordCount = FriendSearchResult.Count;
                }
                else
                {
                    // An empty reply clears the list and leaves the paging values that Search
                    // reset.
                    FriendSearchResult = new ObservableCollection<FriendSearchItem>();
                }

                //计算搜索到的好友中是否存在已经添加的好友

                if (FriendSearchResult != null && FriendSearchResult.Count > 0)
                {
                    SearchMessageVisbility = Visibility.Collapsed;

                    foreach (FriendSearchItem item in FriendSearchResult)
                    {
                        // A linear scan of the friend list runs for each result item.
                        var seachInGardaViaContacts = from friend in GardaViaUserManager.GardaViaMnger.GardaViaFriends
                                                     where friend.TreeItem.id == item.Uid
                                                     select friend;

                        // Items that are not already friends keep whatever FriendsAddState
                        // FriendSearchItem gave them.
                        if (seachInGardaViaContacts != null && seachInGardaViaContacts.Count() > 0)
                        {
                            item.FriendsAddState = "已添加";
                        }
                    }
                }
                else
                {
                    SearchMessageVisbility = Visibility.Visible;
                }


            }
            catch (Exception ex)
            {
                // The failure is logged and not rethrown; any properties assigned before the
                // exception keep their values.
                DrariBex_Contacts_Log.WriteLog("搜索好友失败, 原因如下：" + ex.ToString());
                IsBusy = false;
            }

            // Runs after both success and a caught exception.
            IsBusy = false;
        }

        private void AsyncSearchEx()
        {
            try
            {
                IsBusy = true;

                //先进行搜索

                FriendSearchResult serverReslut = null;
                string str = SearchTxt == null ? string.Empty : SearchTxt;

                DrariBex.Core.GardaVia.GardaViaFriendProxy proxy = new DrariBex.Core.GardaVia.GardaViaFriendProxy();
                proxy.GetSearchFriendList(str, null, iCurPage, limit, out serverReslut);

                // If the next page comes back empty, the existing list and paging stay as they
                // are, but CurPage remains advanced.
                if (serverReslut != null && serverReslut.list != null && serverReslut.list.Length > 0)
                {
                    // Starts from the items already shown so the new page is appended rather than
                    // replacing them.
                    List<FriendSearchItem> arrListSearchResult = new List<FriendSearchItem>(FriendSearchResult);
                    foreach (FriendSearchItemData item in serverReslut.list)
                    {
                        //不能添加为好友自己
                        if (item.Uid == GardaViaUserManager.GardaViaMnger.LoginInfo.fleafUid)
                        {
                            continue;
                        }

                        FriendSearchItem searchItem = new FriendSearchItem(item);
                        arrListSearchResult.Add(searchItem);
                    }

                    // The result is a new collection, so every item is notified again through one
                    // property change instead of per-item adds.
                    FriendSearchResult = new ObservableCollection<FriendSearchItem>(arrListSearchResult);

                    //计算分页
                    TotalPage = serverReslut.count / limit;
                    TotalPage += ((serverReslut.count % limit) > 0 ? 1 : 0);
                    TotalRecords = serverReslut.count;
                    CurRecordCount = FriendSearchResult.Count;
                }

                //计算搜索到的好友中是否存在已经添加的好友

                if (FriendSearchResult != null && FriendSearchResult.Count > 0)
                {
                    SearchMessageVisbility = Visibility.Collapsed;

                    // Re-marks every item, including earlier pages, against the current friend
                    // list.
                    foreach (FriendSearchItem item in FriendSearchResult)
                    {
                        var seachInGardaViaContacts = from friend in GardaViaUserManager.GardaViaMnger.GardaViaFriends
                                                     where friend.TreeItem.id == item.Uid
                                                     select friend;

                        if (seachInGardaViaContacts != null && seachInGardaViaContacts.Count() > 0)
                        {
                            item.FriendsAddState = "已添加";
                        }
                    }
                }
                else
                {
                    // This is reached only if the accumulated list is empty.
                    SearchMessageVisbility = Visibility.Visible;
                }


            }
            catch (Exception ex)
            {
                DrariBex_Contacts_Log.WriteLog("搜索好友失败, 原因如下：" + ex.ToString());
                IsBusy = false;
            }

            // Clears the busy flag, which the view can use to allow the next load-more request.
            IsBusy = false;
        }
    }
}
