/*
 * View model for the cloud-drive organization tree. Nodes are built recursively from an
 * OrgChartTree or from a single teacher record. Each node keeps its source tree item, its display
 * text and type, a pinyin form of the name and, for person nodes, the teacher record found through
 * DrariBexUserManager. SetChildrenCountDis formats the number of users found below the node.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;

namespace DrariBex.Core.ViewModel
{
    /// <summary>
    /// 云盘组织架构树的节点（Type："0"人员，"1"部门）
    /// </summary>
    public class TreeListItemViewModel : ViewModelBase
    {
        private string childrenCountDis;

        /// <summary>
        /// 由组织架构树节点生成（含下级）
        /// </summary>
        public TreeListItemViewModel(OrgChartTree treeItem)
        {
            TreeItem = treeItem;
            Text = treeItem.Text;
            Type = treeItem.Type;
            // Pinyin is computed once from Text, so a later change to Text does not update it.
            Pinyin = ChineseCharHelper.GetPinyin(Text);
            // The teacher lookup happens only for person nodes and only when org chart info is
            // loaded; otherwise Teacher stays null.
            if (Type == "0" && DrariBexUserManager.Instence.OrgChartInfo != null)
            {
                OrgChartTeacher teacher;
                DrariBexUserManager.Instence.GetTeacherFromTreeItem(treeItem, out teacher);
                Teacher = teacher;
            }
            // The whole subtree is built eagerly here. Leaf items keep Children null.
            if (treeItem.Children != null)
            {
                Children = new ObservableCollection<TreeListItemViewModel>();
                foreach (OrgChartTree child in treeItem.Children)
                {
                    Children.Add(new TreeListItemViewModel(child));
                }
            }
        }

        /// <summary>
        /// 由老师信息生成人员节点
        /// </summary>
        public TreeListItemViewModel(OrgChartTeacher teacher)
        {
            Teacher = teacher;
            Text = teacher.Name;
            Type = "0";
            Pinyin = ChineseCharHelper.GetPinyin(Text);
            // A tree item is built from the teacher so that both constructors leave TreeItem set.
            // Children stays null for these nodes.
            TreeItem = new OrgChartTree { Id = teacher.UserId, Text = teacher.Name, Type = "0", Username = teacher.UserName };
        }

        /// <summary>
        /// 原始树节点
        /// </summary>
        public OrgChartTree TreeItem { get; private set; }

        /// <summary>
        /// 老师信息（人员节点）
        /// </summary>
        public OrgChartTeacher Teacher { get; private set; }

        public string Text { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// 名称的拼音
        /// </summary>
        public string Pinyin { get; set; }

        public ObservableCollection<TreeListItemViewModel> Children { get; set; }

        /// <summary>
        /// 显示的下级人数，如“(12)”
        /// </summary>
        public string ChildrenCountDis
        {
            get { return childrenCountDis; }
            set { childrenCountDis = value; RaisePropertyChanged("ChildrenCountDis"); }
        }

        /// <summary>
        /// 统计下级不重复人数
        /// </summary>
        public void SetChildrenCountDis()
        {
            List<TreeListItemViewModel> users = new List<TreeListItemViewModel>();
            DrariBexUserManager.Instence.GetAllSubUsers(Children, ref users);
            // GetAllSubUsers fills the list passed by ref. Example: 12 users gives "(12)".
            ChildrenCountDis = "(" + users.Count + ")";
        }
    }
}
