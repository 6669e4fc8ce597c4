/*
 * Backs a user picker with two modes: browsing an organisation tree and a server-wide user search,
 * chosen by CurrentSelectedType. Loads run on one background thread held in onlyTh, and each new
 * load aborts the one before it. InitDataOrgTreeForSchool builds the tree and flattens it with
 * GetUserListForOrg, and FilterUsers then de-duplicates the result into the list that SearchUsers
 * filters. Each mode keeps its own private selection list. AddUserToSelectedList and
 * RemoveUserFromSelectedUserList maintain these lists and republish CurrentSelectedNodeList, while
 * CheckedUser and UnCheckedUser sync the checkboxes in the displayed tree. SetCurrentData must run
 * after the mode changes so both panes show that mode's data, and GetSelectedUsers merges the
 * selections of both modes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.ViewModel;
using DrariBex.Core;
using DrariBex.Core.Data;
using GalaSoft.MvvmLight.Command;
using DrariBex.Core.GardaVia;
using DrariBex.Core.SelectAndSearchUser;
using DrariBex.Core.Helpers;
using System.Threading;
using DrariBex.CustomizationReourses;

namespace DrariBex.SkyDrive.ViewModel
{
    /// <summary>
    /// Every setter passes a string name to MvvmLight's RaisePropertyChanged, so a renamed property
    /// needs its string changed as well or bindings stop updating; several setters run on the
    /// background thread.
    /// </summary>
    public class SelectedAndSearchViewModel:GalaSoft.MvvmLight.ViewModelBase
    {
        #region Constructors
        public SelectedAndSearchViewModel()
        {
            // Starts in Org mode with every list null; nothing is shown until one of the init
            // methods runs.
            CurrentSelectedType = SelectedType.Org;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Holds a single root node built from the all-schools record; once non-empty it is never
        /// reloaded by InitDataAllSchoolList.
        /// </summary>
        private ObservableCollection<OrgTreeNodeModel> allSchoolList;
        /// <summary>
        /// 所有学校列表
        /// </summary>
        public ObservableCollection<OrgTreeNodeModel> AllSchoolList
        {
            get { return allSchoolList; }
            set
            {
                allSchoolList = value;
                RaisePropertyChanged("AllSchoolList");
            }
        } 

        /// <summary>
        /// Left-pane content: the school tree in Org mode, flat search hits in AreaSearch mode, or
        /// flat SearchUsers matches. It is always replaced with a new collection rather than
        /// mutated, so the setter's notification reaches the view.
        /// </summary>
        private ObservableCollection<OrgTreeNodeModel> currentNodeList;
        /// <summary>
        /// 当前的人员信息
        /// </summary>
        public ObservableCollection<OrgTreeNodeModel> CurrentNodeList
        {
            get { return currentNodeList; }
            set { currentNodeList = value;
            RaisePropertyChanged("CurrentNodeList");
            }
        }

        /// <summary>
        /// Right-pane content, a copy of the active mode's selection list rebuilt after each add or
        /// remove; ClearSelectedCurrentData is the one place that clears it in place.
        /// </summary>
        private ObservableCollection<OrgTreeNodeModel> currentSelectedNodeList;
        /// <summary>
        /// 当前选中的所有节点列表
        /// </summary>
        public ObservableCollection<OrgTreeNodeModel> CurrentSelectedNodeList
        {
            get { return currentSelectedNodeList; }
            set { currentSelectedNodeList = value;
            RaisePropertyChanged("CurrentSelectedNodeList");
            }
        }

        /// <summary>
        /// One-element list holding the synthetic or fetched school root of the current tree;
        /// SetCurrentData and SearchUsers restore the tree view from it.
        /// </summary>
        private List<OrgTreeNodeModel> curOrgTreeList;
        /// <summary>
        /// Result of the last SearchAreaUsers call, empty after a blank or empty search.
        /// </summary>
        private List<OrgTreeNodeModel> curSearchAreaList;
        /// <summary>
        /// Users of the current tree, flattened and de-duplicated by UserName; it is only
        /// reassigned when the new tree yields at least one user.
        /// </summary>
        private List<OrgTreeNodeModel> curOrgSearchList;
        /// <summary>
        /// Selected nodes while in Org mode, unique by Id and created on first use.
        /// </summary>
        private List<OrgTreeNodeModel> curSelOrgUserList;
        /// <summary>
        /// Selected nodes while in AreaSearch mode, kept separately from the Org selection.
        /// </summary>
        private List<OrgTreeNodeModel> curSelSearchAreaUserList;

        private string strCurSchoolName;
        /// <summary>
        /// 当前学校名称
        /// </summary>
        public string CurSchoolName
        {
            get { return strCurSchoolName; }
            set { strCurSchoolName = value;
            RaisePropertyChanged("CurSchoolName");
            }
        }

        private string strCurSchoolId;
        /// <summary>
        /// 当前学校ID
        /// </summary>
        public string CurSchoolId
        {
            get { return strCurSchoolId; }
            // Unlike CurSchoolName, this setter raises no change notification, so bindings won't
            // see a new id.
            set { strCurSchoolId = value; }
        }

        private bool isBusy;
        /// <summary>
        /// 标识是否正在加载
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Shared by AsyncInitData, InitDataAllSchoolList, AsyncInitDataOrgTreeForSchool and
        /// SearchAreaUsers; starting any of them aborts whatever the others are running.
        /// </summary>
        private Thread onlyTh;

        private bool isCheckedAll;
        public bool IsCheckedAll
        {
            get
            {
                return isCheckedAll;
            }
            set
            {
                isCheckedAll = value;
                // Reset to false at the start of the friend-list branch of
                // InitDataOrgTreeForSchool; nothing else here reads it.
                RaisePropertyChanged("IsCheckedAll");
            }
        }

        private SelectedType currentSelectedType;
        public SelectedType CurrentSelectedType
        {
            get
            {
                return currentSelectedType;
            }
            set
            {
                currentSelectedType = value;
                RaisePropertyChanged("CurrentSelectedType");
            }
        }

        private ICommand _DeleteCmd;
        /// <summary>
        /// 删除选中指令
        /// </summary>
        public ICommand DeleteCmd
        {
            get
            {
                // _DeleteCmd is never assigned in this class, so each read builds a new
                // RelayCommand over DeleteSelItem, with CanDeleteSelItem returning true.
                return _DeleteCmd ?? new RelayCommand(DeleteSelItem, CanDeleteSelItem);
            }
        }  
        #endregion

        #region Functions
        public void AsyncInitData()
        {
            // Aborts any running load without checking IsAlive, then runs InitData on a new thread
            // so the caller returns at once; results arrive through property notifications and
            // InitDataComplate.
            if (onlyTh != null)
            {
                onlyTh.Abort();
            }
            onlyTh = new Thread(() => 
            {
                InitData();
            });
            onlyTh.Start();
        }

        /// <summary>
        /// 初始化数据完成
        /// </summary>
        public event Action InitDataComplate;

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData()
        {
            // InitDataOrgTreeForSchool catches and logs its own exceptions, so InitDataComplate is
            // raised even when the tree failed to load. Only a failure while reading the login
            // school id, or one thrown by a handler, skips the event, and the empty catch below
            // swallows that failure.
            IsBusy = true;
            try
            {
                InitDataOrgTreeForSchool(GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.schoolId);
                if (InitDataComplate != null)
                {
                    // Raised on whatever thread called InitData, which is the background thread
                    // when it comes through AsyncInitData.
                    InitDataComplate();
                }
            }
            catch
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 初始化的规定，学校列表
        /// </summary>
        public void InitDataAllSchoolList()
        {
            // Cached for the lifetime of the view model; a second call while the list holds a node
            // returns without any request.
            if (AllSchoolList != null && AllSchoolList.Count != 0)
            {
                return;
            }
            if (onlyTh != null)
            {
                onlyTh.Abort();
            }
            // Unlike the tree loaders, this sets only AllSchoolList and leaves the current tree
            // and selections alone.
            onlyTh = new Thread(() =>
            {
                IsBusy = true;
                try
                {
                    FensaVioProxy px = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                    School_Org_UserRecord schoolResult = null;
                    px.GetAllSchoolList(out schoolResult);
                    // A null record leaves AllSchoolList as it was and throws nothing.
                    if (schoolResult != null)
                    {
                        //生成学校节点
                        ObservableCollection<OrgTreeNodeModel> newSchoolList = new ObservableCollection<OrgTreeNodeModel>();
                        // The whole record becomes one expanded root node, and a new collection is
                        // assigned so the view gets a single change notification.
                        OrgTreeNodeModel treeSchool = new OrgTreeNodeModel(schoolResult);
                        treeSchool.IsExpanded = true;
                        newSchoolList.Add(treeSchool);
                        AllSchoolList = newSchoolList;
                    }
                }
                catch
                {
                }
                finally
                {
                    IsBusy = false;
                }
            });
            onlyTh.Start();
        }

        /// <summary>
        /// 初始化当前学校的规定
        /// </summary>
        /// <param name="strSchoolId"></param>
        public void InitDataOrgTreeForSchool(string strSchoolId)
        {
            try
            {
                // Chooses the data source. When SkyDrivePTContext equals "/lexueserver" and
                // SchoolNo is not "dx", the tree comes from the friend list and strSchoolId is
                // ignored. Otherwise the org tree for strSchoolId is fetched.
                if (SettingsFactory.CurrentSettings.SkyDrivePTContext != null && SettingsFactory.CurrentSettings.SkyDrivePTContext == "/lexueserver" && SettingsFactory.CurrentSettings.SchoolNo!="dx")
                {
                    IsCheckedAll = false;
                    #region 校管理组织
                    List<TreeListItemViewModel> orgChartMembersList = new List<TreeListItemViewModel>();
                    OrgChartJson result = null;
                    HttpResult httpResult = null;
                    // The request fills an OrgChartJson whose TreeList is wrapped here and whose
                    // TeacherList serves as the fallback lookup for the current user.
                    new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).GetFriendList(out result, out httpResult);

                    if (result != null && result.TreeList != null)
                    {
                        foreach (var item in result.TreeList)
                        {
                            TreeListItemViewModel model = new TreeListItemViewModel(item);
                         orgChartMembersList.Add(model);
                        }
                      
                    }

                    // Hands the wrapped items to the shared user manager; the lookup below then
                    // reads OrgChartMembers from that manager.
                    DrariBexUserManager.Instence.GetAllFriends(orgChartMembersList.ToList());

                    //当前人员信息
                    var curUsers = from item in DrariBexUserManager.Instence.OrgChartMembers where item.TreeItem.Username == GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.username select item;
                    // The current user is the first OrgChartMembers entry whose Username equals
                    // the login username. Failing that, the first matching TeacherList entry is
                    // used.
                    if (curUsers != null && curUsers.Count()!=0)
                    {
                        DrariBexUserManager.Instence.CurrentUser = curUsers.ElementAt(0);
                    }
                    else
                    {
                        var curTeacher = from teacherItem in result.TeacherList where teacherItem.UserName == GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.username select teacherItem;
                        if (curTeacher != null && curTeacher.Count() != 0)
                        {
                            TreeListItemViewModel model = new TreeListItemViewModel(curTeacher.ElementAt(0));
                            DrariBexUserManager.Instence.CurrentUser = model;
                        }
                        else
                        {
                            // Only logs; CurrentUser keeps its previous value and loading
                            // continues.
                            DrariBex_Core_Log.WriteInfo("获取当前人员信息失败!");
                        }
                    }

                    //加载组织
                    if (DrariBexUserManager.Instence.OrgChartTreeList == null || DrariBexUserManager.Instence.OrgChartTreeList.Count() == 0)
                    {
                        // The manager's OrgChartTreeList is built from OrgChartInfo.TreeList only
                        // when it is null or empty, so later calls reuse the first one.
                        ObservableCollection<TreeListItemViewModel> orgChartMembers = new ObservableCollection<TreeListItemViewModel>();

                        foreach (var item in DrariBexUserManager.Instence.OrgChartInfo.TreeList)
                        {
                            TreeListItemViewModel model = new TreeListItemViewModel(item);
                            orgChartMembers.Add(model);
                        }

                        DrariBexUserManager.Instence.OrgChartTreeList = orgChartMembers.ToList();
                    }

                    if (DrariBexUserManager.Instence.OrgChartTreeList != null)
                    {
                        curOrgTreeList = new List<OrgTreeNodeModel>();
                        // A synthetic expanded school root named from the login schoolName and
                        // using the folder-open icon; its children wrap each OrgChartTreeList
                        // item.
                        OrgTreeNodeModel treeSchool = new OrgTreeNodeModel { Name = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolName,
                             NodeType = OrgTreeNodeType.School, SchoolName = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolName,
                             Url = "/DrariBex.SkyDrive;component/Images3/folderopen.gif",
                             IsExpanded = true};
                        treeSchool.Children = new ObservableCollection<OrgTreeNodeModel>();
                        foreach (var item in DrariBexUserManager.Instence.OrgChartTreeList)
                        {
                            treeSchool.Children.Add(new OrgTreeNodeModel(item));
                        }
                        curOrgTreeList.Add(treeSchool);

                        // Always true here, because exactly one root was just added; the whole
                        // tree is flattened so SearchUsers has a user list.
                        if (curOrgTreeList != null && curOrgTreeList.Count != 0)
                        {
                            List<OrgTreeNodeModel> users;
                            GetUserListForOrg(curOrgTreeList[0], out users);
                            if (users != null && users.Count != 0)
                            {
                                curOrgSearchList = FilterUsers(users);
                            }
                        }
                       
                        // CurSchoolId comes from the login info, not from strSchoolId. Unlike the
                        // other branch, no existing selection is re-checked in the new tree.
                        CurrentNodeList = new ObservableCollection<OrgTreeNodeModel>( curOrgTreeList);
                        CurSchoolName = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolName;
                        CurSchoolId = GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.schoolId;

                    }
                    #endregion
                }
                else
                {
                    FensaVioProxy px = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                    School_Org_UserRecord schoolResult = null;
                    // A null record skips the rest, leaving the previous tree, search list and
                    // school name in place.
                    px.GetSchoolOrgTree(strSchoolId, out schoolResult);
                    if (schoolResult != null)
                    {
                        curOrgTreeList = new List<OrgTreeNodeModel>();
                        // The fetched record becomes a single expanded root, mirroring the
                        // structure of the friend-list branch.
                        OrgTreeNodeModel treeSchool = new OrgTreeNodeModel(schoolResult);
                        treeSchool.IsExpanded = true;
                        curOrgTreeList.Add(treeSchool);
                        if (curOrgTreeList != null && curOrgTreeList.Count != 0)
                        {
                            List<OrgTreeNodeModel> users;
                            GetUserListForOrg(curOrgTreeList[0], out users);
                            if (users != null && users.Count != 0)
                            {
                                curOrgSearchList = FilterUsers(users);
                            }
                        }
                        CurrentNodeList = new ObservableCollection<OrgTreeNodeModel>(curOrgTreeList);
                        // The display name comes from the record's text field, and the id from the
                        // argument.
                        CurSchoolName = schoolResult.text;
                        CurSchoolId = strSchoolId;
                        if (CurrentSelectedNodeList != null)
                        {
                            // Re-marks nodes of the fresh tree whose Id is in the current
                            // selection. For example, if user Id "u1" was picked under one school
                            // and also appears in the newly loaded one, its node shows checked
                            // again.
                            CheckedUser(CurrentNodeList, CurrentSelectedNodeList.ToList());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged with the school id and not rethrown, so the catch blocks of the callers
                // never see these failures.
                DrariBex_Core_Log.WriteLog(ex, "InitDataOrgTreeForSchool()异常", strSchoolId, true);
            }
            finally
            {
                // Clears IsBusy even on a synchronous call, so InitData's own busy flag already
                // drops before InitDataComplate fires.
                IsBusy = false;
            }
        }

        /// <summary>
        /// 异步初始化
        /// </summary>
        /// <param name="strSchoolId"></param>
        public void AsyncInitDataOrgTreeForSchool(string strSchoolId)
        {
            // This loader aborts only a thread that is still alive, then reloads for the given
            // school in the background.
            if (onlyTh != null && onlyTh.IsAlive)
            {
                onlyTh.Abort();
            }
            onlyTh = new Thread(() =>
            {
                // Sets IsBusy itself because InitDataOrgTreeForSchool only ever clears it.
                IsBusy = true;
                try
                {
                    InitDataOrgTreeForSchool(strSchoolId);
                }
                catch
                {
                }
                finally
                {
                    IsBusy = false;
                }
            });
            onlyTh.Start();
        }

        /// <summary>
        /// Keeps the first node for each UserName in input order, with a linear scan per item. For
        /// example, UserNames [t1, t2, t1] give the first t1 and t2. Two null UserNames count as
        /// equal, and null or empty input returns null.
        /// </summary>
        private List<OrgTreeNodeModel> FilterUsers(List<OrgTreeNodeModel> users)
        {
            List<OrgTreeNodeModel> filterUsers = null;
            if (users != null && users.Count != 0)
            {
                filterUsers = new List<OrgTreeNodeModel>();
                foreach (OrgTreeNodeModel item in users)
                {
                    var existItems = from existitem in filterUsers where existitem.UserName == item.UserName select existitem;
                    if (existItems.Count() <= 0)
                    {
                        filterUsers.Add(item);
                    }
                }
            }
            return filterUsers;
        }

        /// <summary>
        /// 获取部门下所有人员列表
        /// </summary>
        /// <param name="org"></param>
        /// <param name="users"></param>
        public void GetUserListForOrg(OrgTreeNodeModel org, out List<OrgTreeNodeModel> users)
        {
            // Depth-first walk that collects User nodes in tree order and descends into Org,
            // School, Level and Group children; any other node type is skipped. users stays null
            // when org or its Children is null, and an empty list means no users were found. A
            // user filed under two departments appears twice. If an exception occurs, the partial
            // list gathered so far is kept.
            users = null;
            try
            {
                if (org != null && org.Children != null)
                {
                    users = new List<OrgTreeNodeModel>();
                    foreach (OrgTreeNodeModel item in org.Children)
                    {
                        if (item.NodeType == OrgTreeNodeType.User)
                        {
                            users.Add(item);
                        }
                        else if (item.NodeType == OrgTreeNodeType.Org || item.NodeType == OrgTreeNodeType.School || item.NodeType == OrgTreeNodeType.Level
                            || item.NodeType == OrgTreeNodeType.Group)
                        {
                            if (item.Children != null && item.Children.Count != 0)
                            {
                                List<OrgTreeNodeModel> outsUser;
                                // The recursive call builds its own list, which is appended, so
                                // the order follows the tree from top to bottom.
                                GetUserListForOrg(item, out outsUser);
                                if (outsUser != null)
                                {
                                    users.AddRange(outsUser);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 搜索用户
        /// </summary>
        /// <param name="strSearchTxt"></param>
        public void SearchUsers(string strSearchTxt)
        {
            try
            {
                // Only Org mode filters; in AreaSearch mode this does nothing except clear IsBusy.
                if (CurrentSelectedType == SelectedType.Org)
                {
                    // With no flattened users, for example a tree with no User nodes, the
                    // displayed list is left unchanged.
                    if (curOrgSearchList != null && curOrgSearchList.Count != 0)
                    {
                        if (!string.IsNullOrWhiteSpace(strSearchTxt))
                        {
                            // A node matches if its UserName is non-blank and Name contains the
                            // text (case-sensitive), or if NamePinYin contains it ignoring case.
                            // For example, "LI" matches a NamePinYin of "zhangli".
                            var searchItems = from item in curOrgSearchList
                                              where
                                              (!string.IsNullOrWhiteSpace(item.UserName) && item.Name.Contains(strSearchTxt)) || (item.NamePinYin != null && item.NamePinYin.ToLower().Contains(strSearchTxt.ToLower()))
                                              select item;
                            // Results are a flat list of user nodes, so the tree structure
                            // disappears until the text is cleared.
                            CurrentNodeList = new ObservableCollection<OrgTreeNodeModel>(searchItems);
                        }
                        else
                        {
                            // Blank text restores the full tree from curOrgTreeList.
                            CurrentNodeList = new ObservableCollection<OrgTreeNodeModel>(curOrgTreeList);
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // This method never sets IsBusy to true; it only clears it.
                IsBusy = false;
            }
        }

        /// <summary>
        /// 获取选择的人员列表
        /// </summary>
        /// <param name="strUserNames"></param>
        /// <param name="namelist"></param>
        public void GetSelectedUsers(out string strUserNames, out List<string> namelist)
        {
            // Both outputs stay null when nothing is selected. namelist holds UserNames, while
            // strUserNames joins display Names, so selecting nodes named A and B gives "A,B".
            strUserNames = null;
            namelist = null;
            List<OrgTreeNodeModel> users = null;
            GetSelectedUsers(out users);
            if (users != null && users.Count != 0)
            {
                namelist = new List<string>();
                foreach (OrgTreeNodeModel item in users)
                {
                    // Always true for entries coming from the overload below, which already drops
                    // blank UserName or Id.
                    if (!string.IsNullOrWhiteSpace(item.UserName) && !string.IsNullOrWhiteSpace(item.Id))
                    {
                        namelist.Add(item.UserName);
                        strUserNames += item.Name + ",";
                    }
                }
                if (strUserNames != null)
                {
                    // TrimEnd removes every trailing comma, so a Name that itself ends in a comma
                    // loses it as well.
                    strUserNames = strUserNames.TrimEnd(',');
                }
            }
        }

        /// <summary>
        /// 获取选择的用户列表
        /// </summary>
        /// <param name="selectedUserList"></param>
        public void GetSelectedUsers( out List<OrgTreeNodeModel> selectedUserList)
        {
            // Never returns null. Org selections come first, followed by AreaSearch selections
            // whose Id is not already present; entries with a blank UserName or Id are dropped
            // from both.
            selectedUserList = new List<OrgTreeNodeModel>();
            try
            {
                if (curSelOrgUserList != null && curSelOrgUserList.Count != 0)
                {
                    foreach (OrgTreeNodeModel item in curSelOrgUserList)
                    {
                        if (!string.IsNullOrWhiteSpace(item.UserName) && !string.IsNullOrWhiteSpace(item.Id))
                        {
                            selectedUserList.Add(item);
                        }
                    }
                }
                if (curSelSearchAreaUserList != null && curSelSearchAreaUserList.Count != 0)
                {
                    foreach (OrgTreeNodeModel item in curSelSearchAreaUserList)
                    {
                        // De-duplication across the two modes is by Id, so one person picked in
                        // both modes is returned once.
                        var existUser = from useritem in selectedUserList where useritem.Id == item.Id select useritem;
                        if (existUser == null || existUser.Count() == 0)
                        {
                            if (!string.IsNullOrWhiteSpace(item.UserName) && !string.IsNullOrWhiteSpace(item.Id))
                            {
                                selectedUserList.Add(item);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 获取所有选择的人员UserId信息
        /// </summary>
        /// <returns></returns>
        public List<string> GetSelectedUserIds()
        {
            // Returns null rather than an empty list when nothing is selected, and lists Ids in
            // the same order as GetSelectedUsers.
            List<string> userIdList = null;
            List<OrgTreeNodeModel> users;
            GetSelectedUsers(out users);
            if (users != null && users.Count != 0)
            {
                userIdList = new List<string>();
                foreach (OrgTreeNodeModel item in users)
                {
                    userIdList.Add(item.Id);
                }
            }
            return userIdList;
        }

        /// <summary>
        /// 通过学号选择指定人
        /// </summary>
        /// <param name="strUserId"></param>
        public void SelCurUserForUserId(string strUserId)
        {
            // strUserId is compared with each node's UserName, not its Id. Only the first match in
            // tree order is added.
            if (curOrgTreeList != null && curOrgTreeList.Count != 0)
            {
                List<OrgTreeNodeModel> users;
                GetUserListForOrg(curOrgTreeList[0], out users);
                if (users != null && users.Count != 0)
                {
                    var curUsers = from item in users where item.UserName == strUserId select item;
                    if (curUsers != null && curUsers.Count() != 0)
                    {
                        // Goes into the active mode's selection list. IsChecked on the tree node
                        // is not touched here.
                        AddUserToSelectedList(curUsers.ElementAt(0));
                    }
                }
            }
        }

        public void DeleteSelItem()
        { 
        }

        private bool CanDeleteSelItem()
        {
            return true;
        } 

        /// <summary>
        /// 在组织结构和搜索区域切换时设置
        /// </summary>
        public void SetCurrentData()
        {
            // Call after changing CurrentSelectedType. Both panes switch to that mode's lists as
            // fresh copies, or to empty collections when the mode has no data yet; each mode's
            // selection is kept independently.
            if (CurrentSelectedType == SelectedType.Org)
            {
                if (curOrgTreeList != null)
                {
                    CurrentNodeList = new ObservableCollection<OrgTreeNodeModel>(curOrgTreeList);
                }
                else
                {
                    CurrentNodeList = new ObservableCollection<OrgTreeNodeModel>();
                }
                if (curSelOrgUserList != null)
                {
                    CurrentSelectedNodeList = new ObservableCollection<OrgTreeNodeModel>(curSelOrgUserList);
                }
                else
                {
                    CurrentSelectedNodeList = new ObservableCollection<OrgTreeNodeModel>();
                }
            }
            else if (CurrentSelectedType == SelectedType.AreaSearch)
            {
                if (curSearchAreaList != null)
                {
                    CurrentNodeList = new ObservableCollection<OrgTreeNodeModel>(curSearchAreaList);
                }
                else
                {
                    CurrentNodeList = new ObservableCollection<OrgTreeNodeModel>();
                }
                if (curSelSearchAreaUserList != null)
                {
                    CurrentSelectedNodeList = new ObservableCollection<OrgTreeNodeModel>(curSelSearchAreaUserList);
                }
                else
                {
                    CurrentSelectedNodeList = new ObservableCollection<OrgTreeNodeModel>();
                }
            }
        }

        /// <summary>
        /// 清除选择的当前数据
        /// </summary>
        public void ClearSelectedCurrentData()
        {
            // Affects only the active mode. The displayed copy, the tree checkmarks via
            // CheckAll(false) and the backing list are separate objects, so all three have to be
            // cleared.
            if (CurrentSelectedType == SelectedType.Org)
            {
                if (CurrentSelectedNodeList != null)
                {
                    CurrentSelectedNodeList.Clear();
                }
                if (curOrgTreeList != null)
                {
                    foreach (OrgTreeNodeModel treeNode in curOrgTreeList)
                    {
                        treeNode.CheckAll(false);
                    }
                }
                if (curSelOrgUserList != null)
                {
                    curSelOrgUserList.Clear();
                }
            }
            else if (CurrentSelectedType == SelectedType.AreaSearch)
            {
                if (CurrentSelectedNodeList != null)
                {
                    CurrentSelectedNodeList.Clear();
                }
                if (curSearchAreaList != null)
                {
                    foreach (OrgTreeNodeModel treeNode in curSearchAreaList)
                    {
                        treeNode.CheckAll(false);
                    }
                }
                if (curSelSearchAreaUserList != null)
                {
                    curSelSearchAreaUserList.Clear();
                }
            }
        }

        /// <summary>
        /// 将节点下的所有子节点加入到已选列表中
        /// </summary>
        /// <param name="node"></param>
        public void AddItems(OrgTreeNodeModel node)
        {
            // node must not be null. Org, Level and School nodes contribute every user beneath
            // them. A Group or User node contributes only itself, even though GetUserListForOrg
            // descends into Groups nested under an org. Any other node type adds nothing.
            List<OrgTreeNodeModel> users = new List<OrgTreeNodeModel>();
            if (node.NodeType == OrgTreeNodeType.Org
                || node.NodeType == OrgTreeNodeType.Level
                || node.NodeType == OrgTreeNodeType.School)
            {
                List<OrgTreeNodeModel> orgUsers;
                GetUserListForOrg(node, out orgUsers);
                if (orgUsers != null && orgUsers.Count != 0)
                {
                    foreach (OrgTreeNodeModel orgUser in orgUsers)
                    {
                        users.Add(orgUser);
                    }
                }
            }
            if (node.NodeType == OrgTreeNodeType.Group)
            {
                users.Add(node);
            }
            else if (node.NodeType == OrgTreeNodeType.User)
            {
                users.Add(node);
            }
            // Each user is added to the active mode's list, and nodes whose Id is already present
            // are skipped. For example, an Org holding users 1 and 2 plus a nested group with user
            // 3 adds three entries.
            foreach (OrgTreeNodeModel user in users)
            {
                AddUserToSelectedList(user);
            }
            // Marks matching User nodes in the displayed tree; a selected Group node itself is not
            // marked, because CheckedUser only compares User nodes.
            CheckedUser(CurrentNodeList, users);
        }
 
        /// <summary>
        /// 从已选列表中删除节点下边的所有子节点
        /// </summary>
        /// <param name="node"></param>
        public void RemoveItems(OrgTreeNodeModel node)
        {
            // Gathers the nodes to remove with the same rules as AddItems, so unchecking a node
            // reverses exactly what checking it added.
            List<OrgTreeNodeModel> users = new List<OrgTreeNodeModel>();
            if (node.NodeType == OrgTreeNodeType.Org
                || node.NodeType == OrgTreeNodeType.Level
                || node.NodeType == OrgTreeNodeType.School)
            {
                List<OrgTreeNodeModel> orgUsers;
                GetUserListForOrg(node, out orgUsers);
                if (orgUsers != null && orgUsers.Count != 0)
                {
                    foreach (OrgTreeNodeModel orgUser in orgUsers)
                    {
                        users.Add(orgUser);
                    }
                }
            }
            if (node.NodeType == OrgTreeNodeType.Group)
            {
                users.Add(node);
            }
            else if (node.NodeType == OrgTreeNodeType.User)
            {
                users.Add(node);
            }
            if (CurrentSelectedType == SelectedType.Org)
            {
                // Creates the active mode's list when it is absent, in the same way as
                // AddUserToSelectedList.
                if (curSelOrgUserList == null)
                {
                    curSelOrgUserList = new List<OrgTreeNodeModel>();
                }
            }
            else if (CurrentSelectedType == SelectedType.AreaSearch)
            {
                if (curSelSearchAreaUserList == null)
                {
                    curSelSearchAreaUserList = new List<OrgTreeNodeModel>();
                }
            }
            foreach (OrgTreeNodeModel user in users)
            {
                // Each removal clears IsChecked on the node passed in and, in Org mode, on every
                // displayed node with the same Id.
                RemoveUserFromSelectedUserList(user);
            }
        }

        /// <summary>
        /// 将人员添加到已选人员列表
        /// </summary>
        /// <param name="selUser"></param>
        public void AddUserToSelectedList(OrgTreeNodeModel selUser)
        {
            // The list is created on first use for the active mode. For any other mode value,
            // nothing is added.
            if (CurrentSelectedType == SelectedType.Org)
            {
                if (curSelOrgUserList == null)
                {
                    curSelOrgUserList = new List<OrgTreeNodeModel>();
                }
            }
            else if (CurrentSelectedType == SelectedType.AreaSearch)
            {
                if (curSelSearchAreaUserList == null)
                {
                    curSelSearchAreaUserList = new List<OrgTreeNodeModel>();
                }
            }
            try
            {
                if (CurrentSelectedType == SelectedType.Org)
                {
                    // Duplicates are detected by Id. A node whose Id is already present is
                    // ignored, and no notification is raised.
                    var existItems = from item in curSelOrgUserList where item.Id == selUser.Id select item;
                    if (existItems == null || existItems.Count() == 0)
                    {
                        curSelOrgUserList.Add(selUser);
                        // Republishes a new copy after every single add, so adding n users raises
                        // n change notifications.
                        CurrentSelectedNodeList = new ObservableCollection<OrgTreeNodeModel>(curSelOrgUserList);
                    }
                }
                else if (CurrentSelectedType == SelectedType.AreaSearch)
                {
                    var existItems = from item in curSelSearchAreaUserList where item.Id == selUser.Id select item;
                    if (existItems == null || existItems.Count() == 0)
                    {
                        curSelSearchAreaUserList.Add(selUser);
                        CurrentSelectedNodeList = new ObservableCollection<OrgTreeNodeModel>(curSelSearchAreaUserList);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 从已选人员列表中移除人员
        /// </summary>
        /// <param name="selUser"></param>
        public void RemoveUserFromSelectedUserList(OrgTreeNodeModel selUser)
        {
            try
            {
                // Unchecks the passed node first, so it ends unchecked even when it was not in the
                // list.
                selUser.IsChecked = false;
                if (CurrentSelectedType == SelectedType.Org)
                {
                    if (curSelOrgUserList != null && curSelOrgUserList.Count != 0)
                    {
                        // Only the first entry with that Id is removed; AddUserToSelectedList
                        // keeps Ids unique, so that is the only entry.
                        var users = from item in curSelOrgUserList where item.Id == selUser.Id select item;
                        if (users != null && users.Count() != 0)
                        {
                            curSelOrgUserList.Remove(users.ElementAt(0));
                            CurrentSelectedNodeList = new ObservableCollection<OrgTreeNodeModel>(curSelOrgUserList);
                        }
                    }
                    // Walks the whole displayed tree so copies of the same user under other
                    // departments are unchecked too; AreaSearch mode does no such walk.
                    UnCheckedUser(CurrentNodeList, selUser);
                }
                else if (CurrentSelectedType == SelectedType.AreaSearch)
                {
                    selUser.IsChecked = false;
                    if (curSelSearchAreaUserList != null && curSelSearchAreaUserList.Count != 0)
                    {
                        var users = from item in curSelSearchAreaUserList where item.Id == selUser.Id select item;
                        if (users != null && users.Count() != 0)
                        {
                            curSelSearchAreaUserList.Remove(users.ElementAt(0));
                            CurrentSelectedNodeList = new ObservableCollection<OrgTreeNodeModel>(curSelSearchAreaUserList);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 将指定Node设置为未选中状态
        /// </summary>
        /// <param name="list"></param>
        /// <param name="user"></param>
        public void UnCheckedUser(ObservableCollection<OrgTreeNodeModel> list, OrgTreeNodeModel user)
        {
            // At each level, every item with a matching Id is unchecked, whatever its node type.
            // The walk then recurses into the children of non-User nodes. For example, user Id "7"
            // listed under two departments ends unchecked in both.
            if (list != null && list.Count != 0)
            {
                var users = from item in list where item.Id == user.Id select item;
                if (users != null && users.Count() != 0)
                {
                    foreach (OrgTreeNodeModel item in users)
                    {
                        item.IsChecked = false;
                    }
                }
                foreach (OrgTreeNodeModel item in list)
                {
                    if (item.NodeType != OrgTreeNodeType.User)
                    {
                        if (item.Children != null)
                        {
                            UnCheckedUser(item.Children, user);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 将选择的人员设置成选中状态
        /// </summary>
        /// <param name="list"></param>
        /// <param name="selectUsers"></param>
        public void CheckedUser(ObservableCollection<OrgTreeNodeModel> list, List<OrgTreeNodeModel> selectUsers)
        {
            // Returns early on null or empty input. It only ever sets IsChecked to true, never
            // clears it, so unselected nodes keep their state.
            if(list==null || list.Count==0 || selectUsers==null || selectUsers.Count==0)
            {
                return;
            }
            foreach (OrgTreeNodeModel item in list)
            {
                if (item.NodeType != OrgTreeNodeType.User)
                {
                    if (item.Children != null)
                    {
                        CheckedUser(item.Children, selectUsers);
                    }
                }
                else
                {
                    // Each User node is compared with every selected node by Id, so the cost is
                    // roughly tree users times selected users.
                    foreach(OrgTreeNodeModel selUsername in selectUsers)
                    {
                        if(item.Id==selUsername.Id)
                        {
                            item.IsChecked=true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 全区搜索
        /// </summary>
        /// <param name="strSearchTxt"></param>
        public void SearchAreaUsers(string strSearchTxt)
        {
            // Blank text clears the results synchronously and returns without starting a thread.
            if (string.IsNullOrWhiteSpace(strSearchTxt))
            {
                curSearchAreaList = new List<OrgTreeNodeModel>();
                CurrentNodeList = new ObservableCollection<OrgTreeNodeModel>();
                return;
            }
            if (onlyTh != null)
            {
                // Shares onlyTh with the tree loaders, so a search aborts an unfinished tree load.
                onlyTh.Abort();
            }
            onlyTh = new Thread(() =>
            {
                IsBusy = true;
                try
                {
                    FensaVioProxy px = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                    UserRecord[] users = null;
                    // Server-side search with a null second argument. Each UserRecord becomes a
                    // flat user node, and the selection lists are left untouched.
                    px.SearchUser(strSearchTxt, null, out users);
                    if (users != null && users.Length != 0)
                    {
                        List<OrgTreeNodeModel> newUserList = new List<OrgTreeNodeModel>();
                        foreach (UserRecord item in users)
                        {
                            newUserList.Add(new OrgTreeNodeModel(item));
                        }
                        // Replaces CurrentNodeList whatever the current mode is when the search
                        // finishes.
                        curSearchAreaList = newUserList;
                        CurrentNodeList = new ObservableCollection<OrgTreeNodeModel>(curSearchAreaList);
                    }
                    else
                    {
                        // No hits or a null result gives empty lists, so earlier hits vanish from
                        // the pane.
                        curSearchAreaList = new List<OrgTreeNodeModel>();
                        CurrentNodeList =new ObservableCollection<OrgTreeNodeModel>();
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    IsBusy = false;
                }
            });
            onlyTh.Start();
        }

        public bool IsExistSelectedItem()
        {
            // Counts selections in either mode, whatever the current mode is. Unlike
            // GetSelectedUsers it does not filter out nodes with a blank UserName or Id, so it can
            // return true while that method yields an empty list.
            if ((curSelOrgUserList != null && curSelOrgUserList.Count != 0)
                || (curSelSearchAreaUserList != null && curSelSearchAreaUserList.Count != 0))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
