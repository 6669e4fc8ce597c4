/*
 * Abstract base for department, user and group nodes in the contact tree. Every bindable property
 * raises PropertyChanged through ViewModelBase. Member counts come from a recursive walk that
 * collects user nodes into a set keyed by IM id, so a person who appears under several branches is
 * counted once. Virtual methods supply empty defaults for chat data and group information, and
 * subclasses override them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using GalaSoft.MvvmLight;
using DrariBex.Core.Chart;

namespace DrariBex.Core.Node
{
    /// <summary>
    /// 联系人树节点基类（部门、用户、群组）
    /// </summary>
    public abstract class NodeBase : ViewModelBase, ICheckedAble
    {
        /// <summary>
        /// 是否显示部门人数
        /// </summary>
        public static bool showChildrenCount = true;

        /// <summary>
        /// 是否需要刷新显示
        /// </summary>
        public bool isNeedFresh;

        private string id;
        private string name;
        private string nodeType;
        private string imUserId;
        private string parentName;
        private string role;
        private ObservableCollection<NodeBase> children;
        private int childrenCount;
        private bool isChecked;
        private bool isOnline;
        //按 Visibility 的数值保存，使本类的字段不依赖 WPF 类型
        private int isVisibility;

        public string Id
        {
            get { return id; }
            set { id = value; RaisePropertyChanged("Id"); }
        }

        public string Name
        {
            get { return name; }
            set { name = value; RaisePropertyChanged("Name"); }
        }

        /// <summary>
        /// 节点类型：group、teacher、student、parent 等
        /// </summary>
        public string NodeType
        {
            get { return nodeType; }
            set { nodeType = value; RaisePropertyChanged("NodeType"); }
        }

        /// <summary>
        /// IM通讯用的用户ID，未设置时与Id相同
        /// </summary>
        public string ImUserId
        {
            // Falls back to Id when imUserId is null or whitespace, so nodes without an IM id are
            // still keyed by Id.
            get { return string.IsNullOrWhiteSpace(imUserId) ? id : imUserId; }
            set { imUserId = value; RaisePropertyChanged("ImUserId"); }
        }

        /// <summary>
        /// 上级部门路径
        /// </summary>
        public string ParentName
        {
            get { return parentName; }
            set { parentName = value; RaisePropertyChanged("ParentName"); }
        }

        public string Role
        {
            get { return role; }
            set { role = value; RaisePropertyChanged("Role"); }
        }

        public ObservableCollection<NodeBase> Children
        {
            get { return children; }
            set { children = value; RaisePropertyChanged("Children"); }
        }

        /// <summary>
        /// 子节点人数
        /// </summary>
        public int ChildrenCount
        {
            get { return childrenCount; }
            set { childrenCount = value; RaisePropertyChanged("ChildrenCount"); }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                // Setting the same value does nothing. A real change raises PropertyChanged first
                // and then IsCheckedChanged with the new value.
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                RaisePropertyChanged("IsChecked");
                if (IsCheckedChanged != null)
                {
                    IsCheckedChanged(value);
                }
            }
        }

        public event Action<bool> IsCheckedChanged;

        /// <summary>
        /// 是否在线
        /// </summary>
        public bool IsOnline
        {
            get { return isOnline; }
            set { isOnline = value; RaisePropertyChanged("IsOnline"); }
        }

        /// <summary>
        /// 是否显示（只显示在线人员时隐藏离线人员）
        /// </summary>
        public Visibility IsVisibility
        {
            get { return (Visibility)isVisibility; }
            set { isVisibility = (int)value; RaisePropertyChanged("IsVisibility"); }
        }

        /// <summary>
        /// 在线筛选状态
        /// </summary>
        public CheckNode CheckNodeVM
        {
            // Every node returns the same shared instance, so the online filter state is global.
            get { return CheckNode.CheckNodeIns; }
        }

        public abstract string GetNodeType();

        /// <summary>
        /// 设置子树人数
        /// </summary>
        public virtual void SetChildrenCount()
        {
            // Counts all users in the subtree and ignores visibility.
            ChildrenCount = GetDistinctChildrenCount();
        }

        /// <summary>
        /// 展开节点
        /// </summary>
        public virtual void ExpandedTree()
        {
        }

        /// <summary>
        /// 子树中的不重复人员数（自身是人员时为1）
        /// </summary>
        public int GetDistinctChildrenCount()
        {
            HashSet<string> users = new HashSet<string>();
            // The walk starts at this node, so a UserNode counts itself and gives 1.
            CollectUsers(this, users, false);
            return users.Count;
        }

        /// <summary>
        /// 按当前显示状态重新计算子树人数
        /// </summary>
        public void CalculateCount()
        {
            // With no children, the previous ChildrenCount is kept. Otherwise only users whose
            // visibility is Visible are counted. Example: user u1 under branch A, plus u1 again
            // and a collapsed u3 under branch B, gives 1 here but 2 from GetDistinctChildrenCount.
            if (Children == null)
            {
                return;
            }
            HashSet<string> users = new HashSet<string>();
            foreach (NodeBase child in Children)
            {
                CollectUsers(child, users, true);
            }
            ChildrenCount = users.Count;
        }

        private static void CollectUsers(NodeBase node, HashSet<string> users, bool onlyVisible)
        {
            // A UserNode is a leaf: its own Children are never walked. Non-user nodes add nothing
            // themselves, and their visibility is not checked.
            if (node is UserNode)
            {
                if (!onlyVisible || node.isVisibility == (int)Visibility.Visible)
                {
                    // The set ignores duplicates, which makes the count a count of distinct
                    // people.
                    users.Add(node.ImUserId ?? node.Id);
                }
                return;
            }
            if (node.Children != null)
            {
                foreach (NodeBase child in node.Children)
                {
                    CollectUsers(child, users, onlyVisible);
                }
            }
        }

        /// <summary>
        /// 聊天数据，非联系人节点没有
        /// </summary>
        public virtual ChartModel GetChartView()
        {
            return null;
        }

        /// <summary>
        /// 群消息附加在消息体后的群标识，非群组为空
        /// </summary>
        public virtual string GetGroupBody()
        {
            // Overridden by GroupNode. An empty string means no marker is appended.
            return "";
        }

        /// <summary>
        /// 群类型（fieldId），非群组为0
        /// </summary>
        public virtual int GetGroupFieldId()
        {
            return 0;
        }
    }
}
