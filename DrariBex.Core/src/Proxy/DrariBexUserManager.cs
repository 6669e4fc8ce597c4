/*
 * A single shared instance holds the logged-in user's data and flat member lists built from the
 * organization tree and the friend tree, with case-insensitive lookup, search and tree-flattening
 * helpers on top. GetAllFriends and GetAllPersonFriends walk nested TreeListItemViewModel nodes,
 * where Type "0" is a person and Type "1" is a group whose Children are walked recursively. They
 * fill OrgChartMembers, OrgChartMembers1 and FriendMembers, which the lookup methods then read,
 * usually trying organization members before friends. ClearDataWhenChangeUser empties the lists
 * but leaves LoginInfo, OrgChartInfo, CurrentUser and CurDickInfo as they are. No locking is done,
 * so all callers share the same mutable lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrariBex.Core.ViewModel;
namespace DrariBex.Core.Proxy
{
    /// <summary>
    /// 账户管理类
    /// </summary>
    public class DrariBexUserManager
    {
        /// <summary>
        /// 用户登录信息
        /// </summary>
        public Data.HttpUserInfo LoginInfo
        {
            get;
            set;
        }
        /// <summary>
        /// 登录获取的组织架构信息及用户信息
        /// </summary>
        public Data.OrgChartJson OrgChartInfo
        {
            get;
            set;
        }
        /// <summary>
        /// 组织机构人员
        /// </summary>
        public List<TreeListItemViewModel> OrgChartMembers
        {
            get ;
            set ;
        }
        /// <summary>
        /// 组织机构人员按照楼栋信息处理后的Department（同一人员可能存在于多个楼栋）
        /// </summary>
        public List<TreeListItemViewModel> OrgChartMembers1
        {
            // Filled by GetAllFriends without removing duplicates, so one username can appear once
            // per place it occurs in the tree; GetUsers returns all of them.
            get;
            set;
        }
        /// <summary>
        /// 组织机构列表
        /// </summary>
        public List<TreeListItemViewModel> OrgChartTreeList
        {
            get ;
            set ;
        }
        /// <summary>
        /// 当前用户ViewModel
        /// </summary>
        public TreeListItemViewModel CurrentUser
        {
            get;
            set;
        }
        /// <summary>
        /// 好友人员
        /// </summary>
        public List<TreeListItemViewModel> FriendMembers
        {
            get;
            set;
        }
        public List<TreeListItemViewModel> FriendMembers1
        {
            get;
            set;
        }
        /// <summary>
        /// 好友列表
        /// </summary>
        public List<TreeListItemViewModel> FriendTreeList
        {
            get;
            set;
        }
        /// <summary>
        /// 学生老师关系
        /// </summary>
        public List<Data.OrgChartTree> TeacherFriends
        {
            get;
            set;
        }
        /// <summary>
        /// 当前用户网盘信息
        /// </summary>
        public Data.UserDiskInfo CurDickInfo
        {
            get;
            set;
        }

        /// <summary>
        /// 单例
        /// </summary>
        public static readonly DrariBexUserManager Instence = new DrariBexUserManager();

        /// <summary>
        /// Every list starts empty rather than null, so the null checks elsewhere only matter if a
        /// caller assigns null through a public setter.
        /// </summary>
        private DrariBexUserManager() 
        {
            OrgChartMembers = new List<TreeListItemViewModel>();
            OrgChartMembers1 = new List<TreeListItemViewModel>();
            OrgChartTreeList = new List<TreeListItemViewModel>();
            FriendMembers = new List<TreeListItemViewModel>();
            FriendMembers1 = new List<TreeListItemViewModel>();
            FriendTreeList = new List<TreeListItemViewModel>();
            TeacherFriends = new List<Data.OrgChartTree>();
        }
        /// <summary>
        /// 根据传入的Name查找ViewModel
        /// </summary>
        public TreeListItemViewModel GetUser(string strUserBare)
        {
            // Exact match on Username, ignoring case; every member must have a non-null TreeItem
            // and Username for this comparison to run.
            IEnumerable<TreeListItemViewModel> result = OrgChartMembers.Where(
                delegate(TreeListItemViewModel tagitem)
                {
                    return tagitem.TreeItem.Username.ToLower() == strUserBare.ToLower();
                });
            // When several members share the username, the first in list order wins.
            if (result != null && result.Count() != 0)
            {
                return result.ElementAt(0);
            }
            else
            {

                // Instence is the only instance (the constructor is private), so this checks the
                // same FriendMembers list that is searched next.
                if (Instence.FriendMembers != null)
                {
                    IEnumerable<TreeListItemViewModel> result2 = FriendMembers.Where(
                        delegate(TreeListItemViewModel tagitem)
                        {
                            return tagitem.TreeItem.Username.ToLower() == strUserBare.ToLower();
                        });
                    if (result2 != null && result2.Count() != 0)
                    {
                        return result2.ElementAt(0);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }
         /// <summary>
        /// 根据传入的strSearchtxt查找ViewModel
        /// </summary>
        /// <param name="strSearchtxt"></param>
        /// <returns></returns>
        public IEnumerable<TreeListItemViewModel> GetUserForSearchTxt(string strSearchtxt)
        {
            // Empty or whitespace input returns null rather than an empty sequence, so callers
            // must test for null.
            if (String.IsNullOrWhiteSpace(strSearchtxt))
            {
                return null;
            }
            IEnumerable<TreeListItemViewModel> result = OrgChartMembers.Where<TreeListItemViewModel>
                (delegate(TreeListItemViewModel item)
                {
                    // Substring match, ignoring case, on Pinyin, Text or Username; Pinyin and Text
                    // must be non-null, while a null TreeItem just skips the username test.
                    return item.Pinyin.ToUpper().Contains(strSearchtxt.ToUpper()) || item.Text.ToUpper().Contains(strSearchtxt.ToUpper()) || (item.TreeItem != null && item.TreeItem.Username.ToUpper().Contains(strSearchtxt.ToUpper()));
                });
            // Without a friend list the organization matches are returned unchanged.
            if (Instence.FriendMembers != null)
            {
                IEnumerable<TreeListItemViewModel> result2 = FriendMembers.Where<TreeListItemViewModel>
                    (delegate(TreeListItemViewModel tagitem)
                    {
                        return tagitem.Pinyin.ToUpper().Contains(strSearchtxt.ToUpper()) || tagitem.Text.ToUpper().Contains(strSearchtxt.ToUpper()) || (tagitem.TreeItem != null && tagitem.TreeItem.Username.ToUpper().Contains(strSearchtxt.ToUpper()));
                    });
                if (result2 != null && result2.Count() != 0)
                {
                    if (result != null && result.Count() != 0)
                    {
                        // Friend matches whose username is already among the organization matches
                        // are dropped. For example, org matches alice and bob plus friend matches
                        // bob and carol give a = friend bob and b = carol, so the result is alice,
                        // org bob, carol.
                        IEnumerable<string> ss = result.Select(item => item.TreeItem.Username);
                        List<string> ls = new List<string>(ss);
                        IEnumerable<TreeListItemViewModel> a = result2.Where(item => ls.Contains(item.TreeItem.Username));
                        IEnumerable<TreeListItemViewModel> b = result2.Except(a);
                        // The result is a deferred sequence: the organization filter is re-run
                        // against the live list each time it is enumerated, while the username
                        // snapshot ls stays fixed.
                        return result.Union(b);
                    }
                    else
                    {
                        return result2;
                    }
                }
                else
                {
                    return result;
                }
            }
            else
            {
                return result;
            }
        }
        /// <summary>
        /// 根据传入的用户bare,获得用户学校及其他学校分部的ViewModel
        /// </summary>
        /// <param name="strUserBare"></param>
        /// <returns></returns>
        public TreeListItemViewModel[] GetUsers(string strUserBare)
        {
            // strUserBare must have the form username@resource: with ClientResourceName R, user
            // Tom matches "tom@r" in any letter case.
            if (Instence.OrgChartMembers1 != null && Instence.OrgChartMembers1.Count != 0)
            {
                IEnumerable<TreeListItemViewModel> result = OrgChartMembers1.Where(
                    delegate(TreeListItemViewModel tagitem)
                    {
                        return (tagitem.TreeItem.Username + "@" + Config.MainConstantConfig.ClientResourceName).ToLower() == strUserBare.ToLower();
                    });
                if (result != null && result.Count() != 0)
                {
                    // Returns every match, so a person listed in several buildings yields several
                    // view models; no match gives null, not an empty array.
                    return result.ToArray<TreeListItemViewModel>();
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 根据传入的Name查找ViewModel
        /// </summary>
        public TreeListItemViewModel GetFriendUser(string strUserBare)
        {
            // Same username@resource matching as GetUsers, but over friends only and returning
            // just the first match.
            if (Instence.FriendMembers != null && Instence.FriendMembers.Count != 0)
            {
                IEnumerable<TreeListItemViewModel> result = FriendMembers.Where(
                    delegate(TreeListItemViewModel tagitem)
                    {
                        return (tagitem.TreeItem.Username + "@" + Config.MainConstantConfig.ClientResourceName).ToLower() == strUserBare.ToLower();
                    });
                if (result != null && result.Count() != 0)
                {
                    return result.ElementAt<TreeListItemViewModel>(0);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 根据用户名查找好有ViewModel
        /// </summary>
        public TreeListItemViewModel GetFriendUserByUserName(string strUserName)
        {
            // Plain username match, ignoring case, over friends only, with no fallback to
            // organization members.
            if (Instence.FriendMembers != null && Instence.FriendMembers.Count != 0)
            {
                IEnumerable<TreeListItemViewModel> result = FriendMembers.Where(
                    delegate(TreeListItemViewModel tagitem)
                    {
                        return tagitem.TreeItem.Username.ToLower() == strUserName.ToLower();
                    });
                if (result != null && result.Count() != 0)
                {
                    return result.ElementAt(0);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public void RemoveFriendUser(string strUserName)
        {
            // Only the first friend with that username is removed; any later duplicates stay in
            // the list.
            if (String.IsNullOrWhiteSpace(strUserName)) { return; }
            if (Instence.FriendMembers != null && Instence.FriendMembers.Count != 0)
            {
                IEnumerable<TreeListItemViewModel> result = FriendMembers.Where(
                    delegate(TreeListItemViewModel tagitem)
                    {
                        return tagitem.TreeItem.Username.ToLower() == strUserName.ToLower();
                    });
                if (result != null && result.Count() != 0)
                {
                    // ElementAt runs the lazy filter before Remove changes the list, so the list
                    // is not modified while it is being enumerated.
                    Instence.FriendMembers.Remove(result.ElementAt(0));
                }
                
            }
        }
        /// <summary>
        /// 添加OrgChartMembers
        /// </summary>
        /// <param name="newUser"></param>
        public void AddUser(TreeListItemViewModel newUser)
        {
            // List.Contains compares items by Equals, not by username, so a different view model
            // with the same username is still added.
            if (OrgChartMembers != null && !OrgChartMembers.Contains(newUser))
            {
                OrgChartMembers.Add(newUser);
            }
        }
        /// <summary>
        /// 添加FriendMembers
        /// </summary>
        /// <param name="newFriendUser"></param>
        public void AddFriendUser(TreeListItemViewModel newFriendUser)
        {
            if (FriendMembers != null && !FriendMembers.Contains(newFriendUser))
            {
                FriendMembers.Add(newFriendUser);
            }
        }
        /// <summary>
        /// 获取组织机构的所有人员
        /// </summary>
        /// <param name="treelist"></param>
        public void GetAllFriends(List<TreeListItemViewModel> treelist)
        {
            // Appends to the existing lists and clears nothing. Person nodes go into
            // OrgChartMembers once per username (ignoring case) and into OrgChartMembers1 every
            // time; nodes of any other Type are skipped.
            if (treelist == null || treelist.Count == 0) { return; }
            foreach (TreeListItemViewModel item in treelist)
            {
                if (item.Type == "0")
                {
                    IEnumerable<TreeListItemViewModel> result = Instence.OrgChartMembers.Where(
                            delegate(TreeListItemViewModel uitem)
                            {
                                return uitem.TreeItem.Username.ToLower() == item.TreeItem.Username.ToLower();
                            });
                    if (result == null || result.Count() == 0) 
                    {
                        Instence.OrgChartMembers.Add(item as TreeListItemViewModel);
                    }
                    Instence.OrgChartMembers1.Add(item as TreeListItemViewModel);//不去重添加，考虑到跨楼层关联是可能要使用
                }
                if (item.Type == "1")
                {
                    if (item.Children != null && item.Children.Count != 0)
                    {

                        // Recursing into each group flattens every depth of the tree into the same
                        // two lists.
                        GetAllFriends(item.Children.ToList());
                    }
                }
            }
        }
        /// <summary>
        /// 获取所有的个人好友
        /// 该方法已经去重，即，一个好友只存储在一个组织机构类别下
        /// </summary>
        /// <param name="allFriends"></param>
        /// <param name="friends"></param>
        public void GetAllPersonFriends(List<TreeListItemViewModel> allFriends, out List<TreeListItemViewModel> friends)
        {
            // Null or empty input leaves friends null rather than an empty list.
            friends = null;
            if (allFriends == null || allFriends.Count == 0) { return; }
            friends = new List<TreeListItemViewModel>();
            foreach (TreeListItemViewModel item in allFriends)
            {
                if (item.Type == "0")
                {
                    // If a friend with this username (ignoring case) is already stored, it is
                    // removed and the new node is added at the end, so FriendMembers keeps one
                    // entry per username and the last one seen wins.
                    IEnumerable<TreeListItemViewModel> result = Instence.FriendMembers.Where(
                            delegate(TreeListItemViewModel uitem)
                            {
                                return uitem.TreeItem.Username.ToLower() == item.TreeItem.Username.ToLower();
                            });
                    if (result != null && result.Count() != 0)
                    {
                        TreeListItemViewModel uitem = result.ElementAt(0);
                        Instence.FriendMembers.Remove(uitem);
                        item.TreeItem.Username = item.TreeItem.Username.ToString();
                        Instence.FriendMembers.Add(item);
                        // The friends output gets every person node visited, in tree order, even
                        // when FriendMembers replaced an earlier entry with the same username.
                        friends.Add(item);
                    }
                    else
                    {
                        item.TreeItem.Username = item.TreeItem.Username.ToString();
                        Instence.FriendMembers.Add(item);
                        friends.Add(item);
                    }
                }
                if (item.Type == "1")
                {
                    if (item.Children != null && item.Children.Count != 0)
                    {
                        List<TreeListItemViewModel> result = null;
                        // Each nested group builds its own list, which is then appended here, so
                        // the caller receives one flat list.
                        GetAllPersonFriends(item.Children.ToList(), out result);
                        if (result != null && result.Count != 0)
                        {
                            friends.AddRange(result);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 根据树节点信息，获取老师信息
        /// </summary>
        /// <param name="treeitem"></param>
        /// <param name="teacher"></param>
        public void GetTeacherFromTreeItem(Data.OrgChartTree treeitem, out Data.OrgChartTeacher teacher)
        {
            // Teacher stays null when nothing matches; OrgChartInfo must already be set, because
            // it is read here without a null check.
            teacher = null;
            if (Instence.OrgChartInfo.TeacherList != null)
            {
                IEnumerable<Data.OrgChartTeacher> result = Instence.OrgChartInfo.TeacherList.Where(
                    delegate(Data.OrgChartTeacher item)
                    {
                        // Matches the teacher's UserName against the node's Username, ignoring
                        // case, and keeps the first match.
                        return item.UserName.ToLower() == treeitem.Username.ToLower();
                    });
                if (result != null && result.Count() != 0)
                {
                    teacher = result.ElementAt(0);
                }
            }
        }

        /// <summary>
        /// 当切换用户后清空如下数据
        /// </summary>
        public void ClearDataWhenChangeUser()
        {
            // The lists are cleared in place rather than replaced, so any code holding these same
            // list objects also sees them empty.
            if (OrgChartTreeList != null) { OrgChartTreeList.Clear(); }
            if (FriendTreeList != null) { FriendTreeList.Clear(); }
            if (OrgChartMembers != null) { OrgChartMembers.Clear(); }
            if (OrgChartMembers1 != null) { OrgChartMembers1.Clear(); }
            if (FriendMembers != null) { FriendMembers.Clear(); }
            if (FriendMembers1 != null) { FriendMembers1.Clear(); }
            if (TeacherFriends != null) { TeacherFriends.Clear(); }
        }

        /// <summary>
        /// 递归获取某个组织机构下的所有节点（不包括该节点本身）
        /// </summary>
        /// <param name="childrens">某个组织机构节点下的节点</param>
        /// <param name="allSubUsers">返回的列表</param>
        public void GetAllSubUsers(System.Collections.ObjectModel.ObservableCollection<TreeListItemViewModel> childrens, ref List<TreeListItemViewModel> allSubUsers)
        {
            // For empty input the method returns before allSubUsers is created, so a caller that
            // passed null still gets null back.
            if (childrens == null || childrens.Count == 0) { return; }
            // ref lets a list created here reach the caller and be shared by every recursive call.
            if (allSubUsers == null) {allSubUsers = new List<TreeListItemViewModel>(); }
            foreach (TreeListItemViewModel item in childrens)
            {
                // First pass: person nodes directly under this level, de-duplicated by exact,
                // case-sensitive Username, unlike the case-insensitive matching elsewhere in this
                // class.
                if (item.Type == "0")
                {
                    IEnumerable<TreeListItemViewModel> result = allSubUsers.Where(
                            delegate(TreeListItemViewModel uitem)
                            {
                                return uitem.TreeItem.Username == item.TreeItem.Username;
                            });
                    if (result == null || result.Count() == 0)
                    {
                        allSubUsers.Add(item as TreeListItemViewModel);                        
                    }                    
                }
            }
            // Second pass: groups are walked only after this level's people are added. So for
            // children [p1, group H containing p2, p3] the order is p1, p3, p2.
            foreach (TreeListItemViewModel item in childrens)
            {
                if ((item.Type == "1") && (item.Children != null) && (item.Children.Count > 0))
                {
                    GetAllSubUsers(item.Children, ref allSubUsers);
                }
            }
        }
    }
}
