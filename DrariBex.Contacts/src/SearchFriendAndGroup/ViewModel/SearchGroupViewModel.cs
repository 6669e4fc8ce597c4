/*
 * Drives paged group search and join requests for a window. Search resets the paging counters and
 * runs AsyncSearch on a worker thread for page one; SearchEx advances CurPage and runs
 * AsyncSearchEx, which appends the next page to the rows already shown. Both workers call
 * GetSearchGroupList with the text, the page and a page size of 12, rebuild SearchResult as a new
 * collection, derive TotalPage from the total and toggle the no-result view. ApplyAddGroup asks
 * for a note in a modal dialog owned by the window given to InitOwner, then sends the request on
 * its own thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using DrariBex.Contacts.SearchFriendAndGroup.Model;
using DrariBex.Common;
using DrariBex.Contacts.SearchFriendAndGroup.View;

namespace DrariBex.Contacts.SearchFriendAndGroup.ViewModel
{
    public class SearchGroupViewModel : ViewModelBase
    {
        /// <summary>
        /// 搜索群时搜索出的结果
        /// </summary>
        ObservableCollection<GroupSearchModel> searchResult = new ObservableCollection<GroupSearchModel>();

        public ObservableCollection<GroupSearchModel> SearchResult
        {
            get { return searchResult; }
            set { searchResult = value; RaisePropertyChanged("SearchResult"); }
        }

        private bool isBusy;

        public bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; RaisePropertyChanged("IsBusy"); }
        }

        /// <summary>
        /// Set by InitOwner; until then the dialog in ApplyAddGroup opens with a null owner.
        /// </summary>
        private Window owner;

        /// <summary>
        /// 是否显示无搜索结果视图
        /// </summary>
        private Visibility searchMessageVisbility;
        public Visibility SearchMessageVisbility
        {
            get { return searchMessageVisbility; }
            set { searchMessageVisbility = value; RaisePropertyChanged("SearchMessageVisbility"); }
        }

        public SearchGroupViewModel()
        {
            
        }

        public void InitOwner(Window own)
        {
            owner = own;
        }
        private int iCurPage = 1;
        public int CurPage
        {
            get { return iCurPage; }
            set { iCurPage = value; RaisePropertyChanged("CurPage"); }
        }

        private int iTotalPage = 1;
        public int TotalPage
        {
            get { return iTotalPage; }
            set { iTotalPage = value; RaisePropertyChanged("TotalPage"); }
        }

        private int iCurRecordCount;
        public int CurRecordCount
        {
            get { return iCurRecordCount; }
            set { iCurRecordCount = value; RaisePropertyChanged("CurRecordCount"); }
        }

        private int iTotalRecords;
        public int TotalRecords
        {
            get { return iTotalRecords; }
            set { iTotalRecords = value; RaisePropertyChanged("TotalRecords"); }
        }

        /// <summary>
        /// Page size sent with every request and used to compute TotalPage.
        /// </summary>
        private int limit = 12;

        /// <summary>
        /// 搜索群
        /// </summary>
        /// <param name="strSearchTxt">搜索内容</param>
        public void Search(string strSearchTxt)
        {
            this.curSearchTxt = strSearchTxt;
            CurPage = 1;
            TotalPage = 1;
            CurRecordCount = 0;
            TotalRecords = 0;
            // A search thread that is still alive is aborted before the new one starts, and th
            // then points at the new thread.
            if (th != null && th.IsAlive)
            {
                th.Abort();
            }
            th = new Thread(AsyncSearch);
            th.Start(strSearchTxt);
        }

        /// <summary>
        /// Loads the next page for the last search text. Nothing happens on the last page or while
        /// a search thread is alive, so repeated requests do not start overlapping loads; CurPage
        /// is raised before the thread starts because the worker reads iCurPage.
        /// </summary>
        public void SearchEx()
        {
            if (CurPage >= TotalPage)
                return;
            if (th != null && th.IsAlive)
            {
                return;
            }
            CurPage += 1;
            th = new Thread(AsyncSearchEx);
            th.Start(this.curSearchTxt);
        }

        /// <summary>
        /// 异步搜索群
        /// </summary>
        /// <param name="objSearchtxt"></param>
        private void AsyncSearch(object objSearchtxt)
        {
            string searchtxt = null;
            if (objSearchtxt == null)
            {
                searchtxt = "";
            }
            else
            {
                searchtxt = objSearchtxt.ToString();
            }

            try
            {
                IsBusy = true;
                GroupSearchResult items = null;
                new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetSearchGroupList(searchtxt, iCurPage, limit, out items);

                if (items != null && items.list != null && items.list.Length > 0)
                {
                    List<GroupSearchModel> groupList = new List<GroupSearchModel>();
                    foreach (var o in items.list)
                    {
                        //转化类型
                        GroupSearchModel model = new GroupSearchModel(o);
                        groupList.Add(model);
                    }

                    // Replaces the collection rather than filling it, so the binding sees a new
                    // SearchResult; this runs on the worker thread.
                    SearchResult = new ObservableCollection<GroupSearchModel>(groupList);
                    // Rounds up: a total of 25 gives 25 / 12 = 2, plus 1 for the remainder, making
                    // 3 pages; a total of 24 gives exactly 2.
                    TotalPage = items.total / limit;
                    TotalPage += (items.total % limit > 0 ? 1 : 0);
                    TotalRecords = items.total;
                    CurRecordCount = SearchResult.Count;
                }
                else
                {
                    // No hits leaves TotalPage at the 1 set by Search, so SearchEx does nothing
                    // afterwards.
                    SearchResult = new ObservableCollection<GroupSearchModel>();
                }

                //如果搜索结果为空则显示无匹配项
                if (SearchResult != null && SearchResult.Count > 0)
                {
                    SearchMessageVisbility = Visibility.Collapsed;
                }
                else
                {
                    SearchMessageVisbility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                NewLog.Instance.WriteCommon_log("搜索好友失败, 原因如下：", ex);
                // A failure is logged and the previous SearchResult stays in place.
                IsBusy = false;
            }

            IsBusy = false;
        }

        private void AsyncSearchEx(object objSearchtxt)
        {
            string searchtxt = null;
            if (objSearchtxt == null)
            {
                searchtxt = "";
            }
            else
            {
                searchtxt = objSearchtxt.ToString();
            }

            try
            {
                IsBusy = true;
                GroupSearchResult items = null;
                new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetSearchGroupList(searchtxt, iCurPage, limit, out items);

                if (items != null && items.list != null && items.list.Length > 0)
                {
                    // Starts from the rows already shown, so after page 2 of a 25-group total
                    // CurRecordCount is 24.
                    List<GroupSearchModel> groupList = new List<GroupSearchModel>(SearchResult);
                    foreach (var o in items.list)
                    {
                        //转化类型
                        GroupSearchModel model = new GroupSearchModel(o);
                        groupList.Add(model);
                    }

                    SearchResult = new ObservableCollection<GroupSearchModel>(groupList);
                    TotalPage = items.total / limit;
                    TotalPage += (items.total % limit > 0 ? 1 : 0);
                    TotalRecords = items.total;
                    CurRecordCount = SearchResult.Count;
                }
                //如果搜索结果为空则显示无匹配项
                if (SearchResult != null && SearchResult.Count > 0)
                {
                    SearchMessageVisbility = Visibility.Collapsed;
                }
                else
                {
                    SearchMessageVisbility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                NewLog.Instance.WriteCommon_log("搜索好友失败, 原因如下：", ex);
                IsBusy = false;
            }

            IsBusy = false;
        }

        public void ApplyAddGroup(GroupSearchModel model)
        {
            AddFriOrGrpMsgTip win = new AddFriOrGrpMsgTip();
            win.Owner = owner;
            // Only a true result sends the request; false or null takes the cancel branch and logs
            // that instead.
            var ret = win.ShowDialog();

            if (ret != null && ret.Value)
            {
                if (LoggerHelper.BigDataLogger.LoggerInstance.CheckIfNeedLog(LoggerHelper.EventIds.SendRequestGroup))
                {
                    string stext = LoggerHelper.BigDataLogger.LoggerInstance.GetContentData(win.txtAdditionalMsg.Text);
                    LoggerHelper.BigDataLogger.LoggerInstance.DoLog(LoggerHelper.EventIds.SendRequestGroup, LoggerHelper.ModuleIds.ContactModule, stext, model.Id, LoggerHelper.ObjectTypes.GroupId, "", "");
                }
                // Status is set to "1" before the server answers, so the row shows the pending
                // state at once; a failed request puts it back to "0".
                model.Status = "1";
                // The note is read here on the UI thread, since the WPF text box cannot be read
                // from the worker thread.
                string strextmsg = win.txtAdditionalMsg.Text;
                // Local thread, separate from the th field, so it neither blocks SearchEx nor is
                // aborted by Search.
                Thread th = new System.Threading.Thread(o =>
                {
                    GroupSearchModel tmp = o as GroupSearchModel;
                    FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                    CommonResult pResult = null;
                    bool bRet = proxy.ApplyAddGroup(tmp.Id, strextmsg, out pResult);
                    // On success nothing more happens and Status stays "1".
                    if (!bRet)
                    {
                        // Default message for a failed call; a non-blank pResult.msg replaces it.
                        string errorMsg = "申请加入群失败, 接口未响应!";
                        if (pResult != null && !string.IsNullOrWhiteSpace(pResult.msg))
                        {
                            errorMsg = pResult.msg;
                        }
                        tmp.Status = "0";

                        // The alert is shown through the application dispatcher so it opens on the
                        // UI thread, owned by the main window.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            //弹出提示
                            DrariBex.Common.TipWindow.TipAlert alert = new DrariBex.Common.TipWindow.TipAlert(DrariBex.Common.TipWindow.MessageBoxState.ERROR, errorMsg, Application.Current.MainWindow);
                            alert.ShowDialog();
                        }));
                    }
                });
                th.Start(model);
            }
            else
            {
                if (LoggerHelper.BigDataLogger.LoggerInstance.CheckIfNeedLog(LoggerHelper.EventIds.CancelRequestGroup))
                {
                    LoggerHelper.BigDataLogger.LoggerInstance.DoLog(LoggerHelper.EventIds.CancelRequestGroup, LoggerHelper.ModuleIds.ContactModule, "", model.Id, LoggerHelper.ObjectTypes.GroupId, "", "");
                }
            }
        }

        /// <summary>
        /// Text of the most recent Search, reused by SearchEx for later pages.
        /// </summary>
        private string curSearchTxt;

        /// <summary>
        /// Worker thread of the latest Search or SearchEx call; its IsAlive state decides whether
        /// to abort or skip.
        /// </summary>
        private Thread th;
    }
}
