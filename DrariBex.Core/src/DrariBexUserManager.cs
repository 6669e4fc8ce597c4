/*
 * Holds one shared address book built from an org-chart tree of TreeListItemViewModel nodes, where
 * Type "0" marks a user and Type "1" marks a group with Children. GetAllFriends walks the tree to
 * fill the member lists. GetUser and GetTeacherId then look users up in OrgChartMembers by
 * username, ignoring case. GetTeacherFromTreeItem matches a node to a teacher in OrgChartInfo,
 * which must be set first. GetAllSubUsers collects the users under one group into a list the
 * caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrariBex.Core.Data;
using DrariBex.Core.ViewModel;


namespace DrariBex.Core
{
    public class DrariBexUserManager
    {
        /// <summary>
        /// The only instance, since the constructor is private, so all callers share these lists.
        /// </summary>
        public static readonly DrariBexUserManager Instence = new DrariBexUserManager();

        private DrariBexUserManager()
        {
            // Lists start empty rather than null, so lookups and adds work before any tree is
            // loaded.
            OrgChartMembers = new List<TreeListItemViewModel>();
            OrgChartMembers1 = new List<TreeListItemViewModel>();
            OrgChartTreeList = new List<TreeListItemViewModel>();
            TeacherFriends = new List<OrgChartTree>();
        }

        /// <summary>
        /// 组织机构数据
        /// </summary>
        public OrgChartJson OrgChartInfo { get; set; }


        #region 通讯录

        /// <summary>
        /// Users with duplicates removed by case-insensitive username; GetUser searches only this
        /// list.
        /// </summary>
        public List<TreeListItemViewModel> OrgChartMembers { get; set; }
        // 把所有的都存在  OrgChartMembers1 里面
        public List<TreeListItemViewModel> OrgChartMembers1 { get; set; }

        /// <summary>
        /// 通讯录
        /// </summary>
        public List<TreeListItemViewModel> OrgChartTreeList { get; set; }


        #endregion

        public TreeListItemViewModel CurrentUser { get; set; }

        /// <summary>
        /// 老师的好友集合
        /// </summary>
        public List<OrgChartTree> TeacherFriends { get; set; }

    


        #region 通讯录处理

        /// <summary>
        /// Returns the first member whose username equals strUserBare when both are lowercased, or
        /// null when none matches.
        /// </summary>
        public TreeListItemViewModel GetUser(string strUserBare)
        {
            var tagitem = OrgChartMembers.Where(tagitem1 => tagitem1.TreeItem.Username.ToLower()==strUserBare.ToLower());
            if (tagitem!=null && tagitem.Count()>0)
            {
                return tagitem.ElementAt(0);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 用户对应的教师ID，找不到该用户则为null
        /// </summary>
        public string GetTeacherId(string strUserBare)
        {
            if (string.IsNullOrWhiteSpace(strUserBare))
            {
                return null;
            }
            TreeListItemViewModel item = GetUser(strUserBare);
            // A found user's id comes from its Teacher property; an unknown user yields null.
            return item != null ? item.Teacher.UserId : null;
        }

        /// <summary>
        /// 获取所有好友  通过递归
        /// </summary>
        /// <param name="treelist"></param>
        public void GetAllFriends(List<TreeListItemViewModel> treelist)
        {
            if (treelist == null || treelist.Count == 0)
            {
                return ;
            }

            foreach (TreeListItemViewModel item in treelist)
            {
                // A user goes into OrgChartMembers once per username, ignoring case, but every
                // occurrence goes into OrgChartMembers1. For example, a user listed under two
                // groups gives one entry in the first list and two in the second. Nothing here
                // clears either list, so calling this again appends more.
                if (item.Type == "0")
                {
                    var sameitem =
                        Instence.OrgChartMembers.Where(uitem => uitem.TreeItem.Username.ToLower() == item.TreeItem.Username.ToLower());
                    if (sameitem == null || sameitem.Count() == 0)
                    {
                        Instence.OrgChartMembers.Add(item);
                    }

                    Instence.OrgChartMembers1.Add(item);
            
                }
                // Groups are descended depth-first, in list order.
                if (item.Type == "1" && item.Children != null && item.Children .Count  != 0)
                {
                    GetAllFriends(item.Children.ToList());
                }

            }
        }


        public void GetTeacherFromTreeItem(OrgChartTree treeitem, out OrgChartTeacher teacher)
        {
            teacher = null;

            // Teacher stays null when there is no teacher list or no username matches ignoring
            // case; OrgChartInfo itself must be non-null.
            if (Instence.OrgChartInfo.TeacherList != null)
            {
                var item = Instence.OrgChartInfo.TeacherList.Where(item1 => item1.UserName.ToLower() == treeitem.Username.ToLower());
                if (item != null && item.Count() != 0)
                {
                    teacher = item.ElementAt(0);
                }
            }

        }

        /// <summary>
        /// Collects the users under childrens, removing duplicates by exact, case-sensitive
        /// username. The ref parameter lets the method create the list when allSubUsers is null. On
        /// empty input it returns before that step, so the list can stay null.
        /// </summary>
        public void GetAllSubUsers(System.Collections.ObjectModel.ObservableCollection<TreeListItemViewModel> childrens, ref List<TreeListItemViewModel> allSubUsers)
        {
            if (childrens == null || childrens.Count == 0)
            {
                return;
            }

            if (allSubUsers == null)
            {
                allSubUsers = new List<TreeListItemViewModel>();
            }
            foreach (TreeListItemViewModel childItem in childrens)
            {
                if (childItem.Type == "0")
                {
                    var uitemlist =
                        allSubUsers.Where(uitem => uitem.TreeItem.Username == childItem.TreeItem.Username);
                    if (uitemlist == null || uitemlist.Count() == 0)
                    {
                        allSubUsers.Add(childItem);
                    }
                }
            }

            // This second pass recurses only after the level's own users are added, so a level's
            // direct users come before those of its nested groups.
            foreach (TreeListItemViewModel childItem in childrens)
            {
                if (childItem.Type == "1" && childItem.Children != null && childItem.Children.Count != 0)
                {
                    GetAllSubUsers(childItem.Children, ref allSubUsers);
                }
            }
        }

        #endregion
    }
}
