/*
 * Builds a checkable, expandable organisation tree of group nodes and user nodes from
 * GardaViaOrgChartRecord data. Construction from a record recursively creates child groups and
 * user leaves, and gives each child a backslash-separated ParentName path. Each group subscribes
 * to its children's IsCheckedChanged so its own check state follows theirs. SetChildrenCount
 * stores in each group the number of distinct user ids beneath it, and CheckSubAll pushes a check
 * state down the tree.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using DrariBex.Core.GardaVia;

namespace DrariBex.Core.Node
{
    public class TreeNode : NodeBase
    {
        private bool isExpanded;

        /// <summary>
        /// Raises PropertyChanged on every assignment, even an unchanged one; ExpandedTree also
        /// goes through this setter.
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public  TreeNode()
        {
            NodeType = "group";
        }


        /// <summary>
        /// InitData builds the whole subtree recursively, so constructing a root record creates
        /// every descendant.
        /// </summary>
        public TreeNode(GardaViaOrgChartRecord treeItem)
        {
            this.Id = treeItem.id;
            this.Name = treeItem.text;       

            InitData(treeItem);

        }

        public TreeNode(string id, string name)
        {
            this.Id = id;
            this.Name = name;
            NodeType = "group";
        }
        public TreeNode(string id, string name, bool isExpanded)
        {
            this.Id = id;
            this.Name = name;
            this.IsExpanded = isExpanded;
            NodeType = "group";
        }

        
        /// <summary>
        /// 设置自身的Childre子树节点数
        /// </summary>
        public override void SetChildrenCount()
        {
            // After the call, allSelfSubUsers holds each distinct ImUserId found under this node
            // at any depth.
            Dictionary<string, NodeBase> allParentSubUsers = new Dictionary<string, NodeBase>();//保存所有的上级下的用户
            Dictionary<string, NodeBase> allSelfSubUsers = new Dictionary<string, NodeBase>();//保存所有自级别的用户
            GetUserCount(this.Children, ref allParentSubUsers, ref allSelfSubUsers);

            this.ChildrenCount = allSelfSubUsers.Count;
        }

        /// <summary>
        /// 获取所有的用户数量
        /// </summary>
        /// <param name="childrens">子列表</param>
        /// <param name="allParentSubUsers">父亲节点目录下的所有子节点</param>
        /// <param name="allSlefSubUsers">相对于自己的所有节点</param>
        public void GetUserCount(ObservableCollection<NodeBase> childrens, ref Dictionary<string, NodeBase> allParentSubUsers, ref Dictionary<string, NodeBase> allSlefSubUsers)
        {
            if (childrens == null || childrens.Count == 0 )
            {
                return;
            }

            if (allParentSubUsers == null || allSlefSubUsers == null)
            {
                return;
            }

            // Direct user children go into both dictionaries first; a repeated user id is kept
            // once, so a person listed in two groups counts one time.
            foreach (var node in childrens)
            {
                if (node is UserNode)
                {
                    if (!allParentSubUsers.ContainsKey(node.ImUserId))
                    {
                        allParentSubUsers.Add(node.ImUserId, node);
                    }

                    if (!allSlefSubUsers.ContainsKey(node.ImUserId))
                    {
                        allSlefSubUsers.Add(node.ImUserId, node);
                    }



                }
            }

            foreach (var node in childrens)
            {
                if (node is TreeNode )
                {
                    if (( node as TreeNode).Children != null)
                    {
                        Dictionary<string, NodeBase> tempSelfSubUsers = new Dictionary<string, NodeBase>();

                        // The recursion gets this level's set as its parent set and a fresh set as
                        // its own, so a subgroup's users land in both. Example: a subgroup with
                        // users A and B, plus a nested group with B and C, gets ChildrenCount 3,
                        // and the nested group gets 2.
                        GetUserCount(node.Children, ref allSlefSubUsers, ref tempSelfSubUsers);

                        int c = 0;
                        foreach (var item in tempSelfSubUsers)
                        {
                            c++;
                        }

                        node.ChildrenCount = c;

                        // Copying upward lets users from deeper groups reach the caller's set,
                        // which is how the top-level call sees the whole subtree.
                        foreach (var item in allSlefSubUsers)
                        {
                            if (! (allParentSubUsers.ContainsKey(item.Key)))
                            {
                                allParentSubUsers.Add(item.Key, item.Value );
                            }
                        }
                    }
                }
            }

        }


        /// <summary>
        ///树节点及其子节点的
        /// </summary>
        /// <param name="subTreeNode"></param>
        public void CheckSubAll(NodeBase subTreeNode,bool ischecked)
        {
            if (subTreeNode == null)
            {
                return;
            }

            subTreeNode.IsChecked = ischecked;


            if (subTreeNode.Children != null && subTreeNode.Children.Count>0)
            {
                // Every descendant is set. A group child is set here, then set again by the
                // recursive call, which descends further.
                foreach (var node in subTreeNode.Children)
                {
                    node.IsChecked = ischecked;

                    if (node is TreeNode)
                    {
                        CheckSubAll(node as TreeNode, ischecked);
                    }
                }
            }


        }

        /// <summary>
        /// Makes the group checked when at least one direct child is checked and unchecked when
        /// none is. It assigns only when the state differs.
        /// </summary>
        public void TreeitemIsCheckedChanged(bool obj)
        {
            if (this.Children != null)
            {
                if (this.Children.Where(item => item.IsChecked).Count() > 0)
                {
                    if (this.IsChecked == false)
                    {
                        this.IsChecked = true;
                    }
                }
                else
                {
                    if (this.IsChecked == true)
                    {
                        this.IsChecked = false;
                    }
                }

            }
        }

        /// <summary>
        /// 从源数据对象，初始化当前的树节点
        /// </summary>
        /// <param name="treeitem">原数据对象</param>
        private void InitData(GardaViaOrgChartRecord treeitem)
        {
            // children
            if (treeitem != null && treeitem.children != null && treeitem.children.Length !=0)
            {
                this.Children = new ObservableCollection<NodeBase>();

                foreach (var item in treeitem.children)
                {
                    NodeBase childNode = null;

                    if (item.type == "group")
                    {
                        childNode = new TreeNode(item);
                    }
                    else
                    {
                        childNode = new UserNode(item.id, item.text, item.avatar, item.type, item.platuserid);
                    }

                    // The ParentName rule depends on this record's id, lower-cased. An id
                    // containing friend gives an empty ParentName, class:std or class:parent gives
                    // just this Name, and anything else gives a backslash path.
                    if (treeitem.id.ToLower().Contains("friend"))
                    {
                        childNode.ParentName = "";
                    }
                    else if (treeitem.id.ToLower().Contains("class:std") || treeitem.id.ToLower().Contains("class:parent"))
                    {
                        childNode.ParentName = this.Name;
                    }
                    else
                    {
                        // Example: group Grade1 with ParentName School gives children
                        // School\Grade1; with a null ParentName they get just Grade1.
                        childNode.ParentName = this.ParentName == null ? Name : ParentName + "\\" + Name;
                    }

                    // A child group was built before its own ParentName was set, so its
                    // descendants' paths used a null ParentName and must be recomputed.
                    if (childNode is TreeNode)
                    {
                        (childNode as TreeNode).RefreshChildrenParentName();
                    }


                    childNode.IsCheckedChanged += TreeitemIsCheckedChanged;

                    this.Children.Add(childNode);
                }

                SetChildrenCount();

            }

        }

 

        /// <summary>
        /// Recomputes descendants' ParentName from this node's current ParentName and Name. For
        /// friend and class ids it leaves direct children unchanged but still recurses into them.
        /// </summary>
        private void RefreshChildrenParentName()
        {
            if (this.Children == null)
            {
                return;
            }

            string lowerId = this.Id.ToLower();
            foreach (var child in this.Children)
            {
                if (!lowerId.Contains("friend") && !lowerId.Contains("class:std") && !lowerId.Contains("class:parent"))
                {
                    child.ParentName = this.ParentName == null ? Name : ParentName + "\\" + Name;
                }

                if (child is TreeNode)
                {
                    (child as TreeNode).RefreshChildrenParentName();
                }
            }
        }

        public override string GetNodeType()
        {
            return NodeType;
        }

        public override void ExpandedTree()
        {
            this.IsExpanded = true;
        }
    }
}
