/*
 * Holds one contact tree, the teachers, students or parents taken from GardaViaUserManager, in two
 * collections that share the same node objects. Orgs is rebuilt with OrgsShow by InitOrg, InitStu
 * or InitPar, which also set Title and sum top-level ChildrenCount into Count. The InitXShow
 * methods reuse OrgsShow if it exists, reset each node's visibility from the online-check setting,
 * recompute counts and return the total. Each property setter raises PropertyChanged, and
 * exceptions in both paths are logged and swallowed.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using DrariBex.Core.Node;
using System.Collections.ObjectModel;
using DrariBex.Core.GardaVia;
using System.Windows;
using DrariBex.Common;
namespace DrariBex.GardaVia
{
    public class OrgViewModel:ViewModelBase
    {


        /// <summary>
        /// Set to true at the end of CommonInit, and only when no exception was thrown.
        /// </summary>
        private bool isInit = false;

        public ObservableCollection<DrariBex.Core.Node.NodeBase> Orgs
        {
            get { return _orgs; }
            set
            {
                _orgs = value;        
                this.RaisePropertyChanged("Orgs");
            }
        }
        private ObservableCollection<DrariBex.Core.Node.NodeBase> _orgs;




        public ObservableCollection<DrariBex.Core.Node.NodeBase> OrgsShow
        {
            get { return _orgsShow; }
            set
            {
                _orgsShow = value;
                this.RaisePropertyChanged("OrgsShow");
            }
        }
        private ObservableCollection<DrariBex.Core.Node.NodeBase> _orgsShow;


        public int Count
        {
            get { return count; }
            set
            {
                count = value;
                this.RaisePropertyChanged("Count");
            }
        }
        private int count = 0;


        public Visibility CountVisibility
        {
            get { return this.showCount; }
            set
            {
                this.showCount = value;
                this.RaisePropertyChanged("CountVisibility");
            }
        }
        /// <summary>
        /// This is a public field behind CountVisibility, so assigning it directly skips the change
        /// notification.
        /// </summary>
        public Visibility showCount = Visibility.Visible;

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                this.RaisePropertyChanged("Title");
            }
        }
        /// <summary>
        /// The default matches InitOrg, so the teacher title applies before any Init call.
        /// </summary>
        private string title = "我的同事";

        /// <summary>
        /// OrgCtrl passes one of these values to choose which InitXShow method to call.
        /// </summary>
        public enum LianxirenType
        {
            Student,
            Parent,
            Teacher
        }



        public OrgViewModel() 
        {
            
        }

        #region 初始化
        /// <summary>
        /// 组织结构初始化
        /// </summary>
        public void InitOrg()
        {
            Title = "我的同事";
            CommonInit(GardaViaUserManager.GardaViaMnger.Teachers); 
        }
        public void InitStu()
        {
            Title = "我的学生";
            CommonInit(GardaViaUserManager.GardaViaMnger.Students);
        }

        public void InitPar()
        {
            Title = "学生家长";
            CommonInit(GardaViaUserManager.GardaViaMnger.Parents);
        }


        private void CommonInit(List<NodeBase> list)
        {
            try
            {
                // A null list gives empty Orgs and OrgsShow. Count is then left as it was, because
                // the summing step below runs only for a non-empty Orgs.
                if (list != null)
                {
                    this.Orgs = new ObservableCollection<NodeBase>(list);
                    // This is a second collection over the same node objects, so visibility
                    // changes made through OrgsShow also show up on the nodes in Orgs.
                    this.OrgsShow = new ObservableCollection<NodeBase>(Orgs);

                    // A tree with exactly one root is expanded automatically.
                    if (this.Orgs!=null&&this.Orgs.Count==1)
                    {
                       this.Orgs[0].ExpandedTree();
                    }
                }
                else
                {
                    this.Orgs = new ObservableCollection<NodeBase>();
                    this.OrgsShow = new ObservableCollection<NodeBase>(Orgs);
                }
                if (this.Orgs != null && this.Orgs.Count != 0)
                {
                    // Count resets to 0 and then sums the top-level ChildrenCount values. For
                    // example, roots with 5 and 3 children give 8, and each addition raises
                    // PropertyChanged.
                    this.Count = 0;
                    foreach (NodeBase node in this.Orgs)
                    {
                        this.Count = this.Count + node.ChildrenCount;
                    }
                }
                this.isInit = true;
            }
            catch (Exception e)
            {
                NewLog.Instance.WriteCommon_log("", e);
            }
        }
        #endregion

        #region 客户端界面显示初始化
        /// <summary>
        /// 客户端界面显示初始化
        /// </summary>
        public int InitOrgShow()
        {
            
            return CommonInitShow(GardaViaUserManager.GardaViaMnger.Teachers);
        }

        public int InitStuShow()
        {
            return CommonInitShow(GardaViaUserManager.GardaViaMnger.Students);
        }

        public int InitParShow()
        {
            return CommonInitShow(GardaViaUserManager.GardaViaMnger.Parents);
        }

        private int CommonInitShow(List<NodeBase> list)
        {
            int count = 0;
            try
            {
                if (list != null)
                {
                    // The list is used only when OrgsShow is null. An existing OrgsShow is reused
                    // as it is, even if it was built from a different list.
                    if (this.OrgsShow == null)
                    {
                        this.OrgsShow = new ObservableCollection<NodeBase>(list);
                    }                

                    ChangeVisiblityByState(OrgsShow);                    

                    if (this.OrgsShow != null && this.OrgsShow.Count == 1)
                    {
                        this.OrgsShow[0].ExpandedTree();
                    }
                }
                else
                {
                    // A null list empties OrgsShow and returns 0 without changing Count.
                    this.OrgsShow = new ObservableCollection<NodeBase>();
                }

                if (OrgsShow != null && OrgsShow.Count != 0)
                {
                    count = 0;
                    foreach (NodeBase node in this.OrgsShow)
                    {
                        count = count + node.ChildrenCount;
                    }
                    // Count is updated only when OrgsShow has nodes, so an empty tree returns 0
                    // but keeps the previous Count.
                    Count = count;
                }
            }
            catch (Exception e)
            {
                NewLog.Instance.WriteCommon_log("", e);
            }
            return count;
        }

        #endregion


        /// <summary>
        /// 根据是否需要校验在线属性、用户是否在线更新用户可视属性
        /// </summary>
        private void ChangeVisiblityByState(ObservableCollection<NodeBase> Nodes)
        {
            // Walks the tree depth-first. Non-group nodes get their visibility set, and group
            // nodes are descended into without changing their own visibility.
            foreach (NodeBase node in Nodes)
            {
                node.isNeedFresh = true;
                if (node.NodeType != "group")
                {
                    // With online checking off, every user is visible. With it on, only users
                    // whose IsOnline is true stay visible.
                    if (DrariBex.Core.Node.CheckNode.CheckNodeIns.IsCheckOnline!=true)
                    {
                        node.IsVisibility = Visibility.Visible;
                    }
                    else if (node.IsOnline != true)
                    {
                        node.IsVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        node.IsVisibility = Visibility.Visible;
                    }
                }
                else if(node.Children!=null && node.Children.Count>0)
                {
                    ChangeVisiblityByState(node.Children);
                }
                
                // This runs after a group's children have been processed, so each group's count is
                // recalculated from visibility that has already been updated.
                node.CalculateCount();
            }
        }


    }
}
