/*
 * Backs the member picker with two modes: organisation tree and district-wide name search. Each
 * mode has its own source list and its own selection dictionary keyed by user Id, and
 * CurrentSelectedType decides which pair the public methods use. Callers construct it and call
 * InitData. After switching mode they call SetCurrentShowData to refresh both panes. Network work
 * runs through StartThread, which keeps one worker alive by aborting the previous one and toggles
 * IsBusy around it. GetSelUsers merges both selections at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using DrariBex.Core.Node;
using DrariBex.Core.SelectAndSearchUser;

namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 建群、添加群成员时选择人员：在组织架构（可换学校）中勾选或搜索，或全区按姓名分页搜索
    /// </summary>
    public class SelectedAndSearchViewModel : ViewModelBase
    {
        private string realUserId;

        /// <summary>
        /// The worker started by StartThread. SearchNextPage also checks it so that no page is
        /// requested while another is loading.
        /// </summary>
        private Thread onlyTh;

        /// <summary>
        /// 当前学校的组织架构
        /// </summary>
        private List<NodeBase> orgTreeList = new List<NodeBase>();

        /// <summary>
        /// 全区搜索结果
        /// </summary>
        private List<NodeBase> areaSearchList = new List<NodeBase>();

        /// <summary>
        /// 组织架构中已选人员，键为用户Id
        /// </summary>
        private Dictionary<string, NodeBase> selOrgUsers = new Dictionary<string, NodeBase>();

        /// <summary>
        /// 全区搜索中已选人员，键为用户Id
        /// </summary>
        private Dictionary<string, NodeBase> selAreaUsers = new Dictionary<string, NodeBase>();

        private string curSearchTxt;
        /// <summary>
        /// Area-search paging state. iCurPage is the last requested 1-based page, and iTotalPage is
        /// recomputed from the server count after each page. limit is the page size sent to the
        /// server.
        /// </summary>
        private int iCurPage = 1;
        private int iTotalPage = 1;
        private int limit = 12;

        public SelectedAndSearchViewModel(string realUserId)
        {
            this.realUserId = realUserId;
            // Starts in organisation mode. The field is set directly, so no PropertyChanged is
            // raised during construction.
            this.currentSelectedType = SelectedType.Org;
        }

        /// <summary>
        /// 是否只在本校组织架构中选人
        /// </summary>
        public bool IsSingnalSchool { get; set; }

        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; RaisePropertyChanged("IsBusy"); }
        }

        private ObservableCollection<NodeBase> allSchoolList;
        /// <summary>
        /// 全区学校列表
        /// </summary>
        public ObservableCollection<NodeBase> AllSchoolList
        {
            get { return allSchoolList; }
            set { allSchoolList = value; RaisePropertyChanged("AllSchoolList"); }
        }

        private ObservableCollection<NodeBase> currentNodeList;
        /// <summary>
        /// 左侧显示的组织架构或搜索结果
        /// </summary>
        public ObservableCollection<NodeBase> CurrentNodeList
        {
            get { return currentNodeList; }
            set { currentNodeList = value; RaisePropertyChanged("CurrentNodeList"); }
        }

        private ObservableCollection<NodeBase> currentSelectedNodeList;
        /// <summary>
        /// 右侧显示的已选人员
        /// </summary>
        public ObservableCollection<NodeBase> CurrentSelectedNodeList
        {
            get { return currentSelectedNodeList; }
            set { currentSelectedNodeList = value; RaisePropertyChanged("CurrentSelectedNodeList"); }
        }

        private SelectedType currentSelectedType;
        /// <summary>
        /// 组织架构或全区搜索
        /// </summary>
        public SelectedType CurrentSelectedType
        {
            get { return currentSelectedType; }
            set { currentSelectedType = value; RaisePropertyChanged("CurrentSelectedType"); }
        }

        private Dictionary<string, NodeBase> CurrentSelUsers
        {
            // Every add, remove and clear goes through this, so the other mode's selection is
            // untouched while one mode is active.
            get { return CurrentSelectedType == SelectedType.AreaSearch ? selAreaUsers : selOrgUsers; }
        }

        /// <summary>
        /// 初始化：本校组织架构
        /// </summary>
        public void InitData()
        {
            InitData(null);
        }

        /// <summary>
        /// 初始化：本校组织架构，快速建群时先选中发起的人
        /// </summary>
        public void InitData(UserNode model)
        {
            List<NodeBase> teachers = GardaViaUserManager.GardaViaMnger.Teachers;
            // A shallow copy of the manager's teacher list, or an empty list when that is null, so
            // the tree source is never null.
            orgTreeList = teachers != null ? new List<NodeBase>(teachers) : new List<NodeBase>();
            if (model != null)
            {
                // Preselects the starting user in the organisation selection. The indexer keeps
                // one entry per Id.
                selOrgUsers[model.Id] = model;
            }
            SetCurrentShowData();
        }

        /// <summary>
        /// 按当前选择类型刷新左右两侧的数据
        /// </summary>
        public void SetCurrentShowData()
        {
            // New collections each time, so bound views get a property change instead of item
            // edits.
            CurrentNodeList = new ObservableCollection<NodeBase>(CurrentSelectedType == SelectedType.AreaSearch ? areaSearchList : orgTreeList);
            CurrentSelectedNodeList = new ObservableCollection<NodeBase>(CurrentSelUsers.Values);
        }

        /// <summary>
        /// 勾选：人员加入已选，部门下的人员全部加入
        /// </summary>
        public void AddItems(NodeBase node)
        {
            if (node == null)
            {
                return;
            }
            List<NodeBase> users = new List<NodeBase>();
            // For a department, this collects every person below it, so one tick selects the whole
            // subtree. A person under two departments takes one dictionary entry, and the later
            // instance wins.
            GetUsers(node, users);
            foreach (NodeBase user in users)
            {
                user.IsChecked = true;
                CurrentSelUsers[user.Id] = user;
            }
            CurrentSelectedNodeList = new ObservableCollection<NodeBase>(CurrentSelUsers.Values);
        }

        /// <summary>
        /// 取消勾选或从已选中删除
        /// </summary>
        public void RemoveItems(NodeBase node)
        {
            if (node == null)
            {
                return;
            }
            List<NodeBase> users = new List<NodeBase>();
            GetUsers(node, users);
            foreach (NodeBase user in users)
            {
                NodeBase selUser;
                // The stored instance can be a different object from the ticked node with the same
                // Id, for example the user preselected by InitData(model). Both are unchecked.
                if (CurrentSelUsers.TryGetValue(user.Id, out selUser))
                {
                    selUser.IsChecked = false;
                    CurrentSelUsers.Remove(user.Id);
                }
                user.IsChecked = false;
            }
            // Also unchecks the clicked node itself, which covers department nodes that GetUsers
            // never returns.
            node.IsChecked = false;
            CurrentSelectedNodeList = new ObservableCollection<NodeBase>(CurrentSelUsers.Values);
        }

        /// <summary>
        /// 清空当前类型下的已选人员
        /// </summary>
        public void ClearSelectedCurrentData()
        {
            // Only the active mode's selection is unchecked and cleared.
            foreach (NodeBase user in CurrentSelUsers.Values)
            {
                user.IsChecked = false;
            }
            CurrentSelUsers.Clear();
            CurrentSelectedNodeList = new ObservableCollection<NodeBase>();
        }

        /// <summary>
        /// 所有已选人员（组织架构和全区搜索），键为用户Id
        /// </summary>
        public Dictionary<string, NodeBase> GetSelUsers()
        {
            // Starts from the organisation picks and lets area-search picks overwrite the same Id,
            // so each person appears once.
            Dictionary<string, NodeBase> users = new Dictionary<string, NodeBase>(selOrgUsers);
            foreach (var item in selAreaUsers)
            {
                users[item.Key] = item.Value;
            }
            return users;
        }

        /// <summary>
        /// 在当前组织架构中按姓名搜索人员
        /// </summary>
        public void SearchUsers(string strSearchTxt)
        {
            // Filters only in organisation mode; area search goes through SearchFirstPage. Blank
            // text restores the full tree.
            if (CurrentSelectedType != SelectedType.Org)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(strSearchTxt))
            {
                CurrentNodeList = new ObservableCollection<NodeBase>(orgTreeList);
                return;
            }
            List<NodeBase> users = new List<NodeBase>();
            foreach (NodeBase node in orgTreeList)
            {
                GetUsers(node, users);
            }
            // Keeps names containing the trimmed text and the first node per Id, since one person
            // can sit under several departments.
            var searchItems = users.Where(item => item.Name != null && item.Name.Contains(strSearchTxt.Trim()))
                .GroupBy(item => item.Id).Select(item => item.First());
            CurrentNodeList = new ObservableCollection<NodeBase>(searchItems);
        }

        /// <summary>
        /// 取全区学校列表
        /// </summary>
        public void InitDataAllSchoolList()
        {
            // Loaded once; a non-empty list skips the request. The result is a single root node
            // wrapped in a collection.
            if (AllSchoolList != null && AllSchoolList.Count != 0)
            {
                return;
            }
            StartThread(() =>
            {
                School_Org_UserRecord schoolResult = null;
                new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).GetAllSchoolList(out schoolResult);
                if (schoolResult != null)
                {
                    AllSchoolList = new ObservableCollection<NodeBase> { ToNode(schoolResult) };
                }
            });
        }

        /// <summary>
        /// 取所选学校的组织架构
        /// </summary>
        public void AsyncInitDataOrgTreeForSchool(NodeBase schoolNode)
        {
            StartThread(() =>
            {
                School_Org_UserRecord schoolResult = null;
                // Replaces the tree with the chosen school's root and refreshes both panes. If
                // nothing comes back, the previous tree stays.
                new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).GetSchoolOrgTree(schoolNode.Id, out schoolResult);
                if (schoolResult != null)
                {
                    orgTreeList = new List<NodeBase> { ToNode(schoolResult) };
                    SetCurrentShowData();
                }
            });
        }

        /// <summary>
        /// 全区搜索，第一页
        /// </summary>
        public void SearchFirstPage(string strSearchTxt)
        {
            // Paging and results are reset before the request, so a new query never mixes with
            // pages of the previous one. StartThread also aborts any page still loading.
            curSearchTxt = strSearchTxt;
            iCurPage = 1;
            iTotalPage = 1;
            areaSearchList = new List<NodeBase>();
            StartThread(() => SearchPage(strSearchTxt, 1));
        }

        /// <summary>
        /// 全区搜索，下一页
        /// </summary>
        public void SearchNextPage()
        {
            // Stops past the known total and while a load is running, so pages are requested one
            // after another.
            if (iCurPage >= iTotalPage || (onlyTh != null && onlyTh.IsAlive))
            {
                return;
            }
            iCurPage += 1;
            // The page number is copied for the closure, so the value sent is the one chosen here.
            int page = iCurPage;
            StartThread(() => SearchPage(curSearchTxt, page));
        }

        private void SearchPage(string strSearchTxt, int page)
        {
            FriendSearchResult result = null;
            new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetSearchFriendList(strSearchTxt, null, page, limit, out result);
            if (result == null || result.list == null)
            {
                return;
            }
            // Builds on a copy and swaps the reference at the end, so the previous list object is
            // never modified.
            List<NodeBase> list = new List<NodeBase>(areaSearchList);
            foreach (FriendSearchItemData item in result.list)
            {
                // Skips Ids already listed, so overlapping pages do not repeat people.
                if (list.Any(node => node.Id == item.Uid))
                {
                    continue;
                }
                NodeBase user;
                // Reuses the instance already in the area selection, so its checked state shows in
                // the results.
                if (!selAreaUsers.TryGetValue(item.Uid, out user))
                {
                    user = new UserNode(item.Uid, item.Name, null, item.Role, null, item.Role);
                }
                list.Add(user);
            }
            areaSearchList = list;
            // Ceiling of count over page size. Count 25 with limit 12 gives 2 + 1 = 3 pages; count
            // 0 gives 0, so SearchNextPage does nothing.
            iTotalPage = result.count / limit + (result.count % limit > 0 ? 1 : 0);
            // The left pane is updated only if area search is still active; otherwise
            // SetCurrentShowData shows the results later.
            if (CurrentSelectedType == SelectedType.AreaSearch)
            {
                CurrentNodeList = new ObservableCollection<NodeBase>(areaSearchList);
            }
        }

        private void StartThread(Action action)
        {
            // One worker at a time: a running one is aborted before the new one starts, and its
            // ThreadAbortException is swallowed below.
            if (onlyTh != null && onlyTh.IsAlive)
            {
                onlyTh.Abort();
            }
            onlyTh = new Thread(() =>
            {
                // IsBusy is set and cleared on the worker thread; the finally clears it after a
                // failure too.
                IsBusy = true;
                try
                {
                    action();
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    DrariBex.Common.NewLog.Instance.WriteCommon_log("选择人员失败：", ex);
                }
                finally
                {
                    IsBusy = false;
                }
            });
            onlyTh.IsBackground = true;
            onlyTh.Start();
        }

        /// <summary>
        /// 节点本身（人员）或其下所有人员
        /// </summary>
        private static void GetUsers(NodeBase node, List<NodeBase> users)
        {
            // A node without children is a leaf and is collected unless it is a TreeNode, so an
            // empty department adds nobody. A node with children adds only its descendants.
            if (node.Children == null || node.Children.Count == 0)
            {
                if (!(node is TreeNode))
                {
                    users.Add(node);
                }
                return;
            }
            foreach (NodeBase child in node.Children)
            {
                GetUsers(child, users);
            }
        }

        /// <summary>
        /// 学校组织数据转为树节点：member 为人员，其余为部门
        /// </summary>
        private static NodeBase ToNode(School_Org_UserRecord record)
        {
            // A member's Id is attributes["userId"] when that entry exists and is non-null,
            // otherwise record.id. Every other type becomes a department keeping record.id.
            if (record.type == "member")
            {
                string id = record.id;
                if (record.attributes != null && record.attributes.ContainsKey("userId") && record.attributes["userId"] != null)
                {
                    id = record.attributes["userId"].ToString();
                }
                return new UserNode(id, record.text, record.icon, record.type);
            }
            TreeNode node = new TreeNode(record.id, record.text);
            // Children is created only when the record has children. An empty department keeps
            // null Children, which GetUsers treats as a leaf and skips.
            if (record.children != null && record.children.Length > 0)
            {
                node.Children = new ObservableCollection<NodeBase>();
                foreach (School_Org_UserRecord child in record.children)
                {
                    node.Children.Add(ToNode(child));
                }
            }
            return node;
        }
    }
}
