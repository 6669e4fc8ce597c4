/*
 * Keeps the signed-in user's groups for the contacts view in one shared view model: a full group
 * list, three category lists (my groups, classes, departments), a count and header visibility for
 * binding. InitData, started on a background thread by AsyncInitData, fetches the groups from the
 * server and rebuilds every collection. Later changes arrive in two ways: as messages registered
 * in the constructor, or through leave and delete calls that ask the server first and update the
 * local lists only on success. AddGroupToList and RemoveGroupFromList keep Groups, the user
 * manager's Groups and its TempGroups in step, and send refresh and cleanup messages. Sort
 * replaces Groups with a new sorted collection, so anyone holding the old instance does not see
 * later changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using DrariBex.Core.Node;
using DrariBex.Core.GardaVia;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.XMessage;
using DrariBex.Common;
using DrariBex.Core;
using System.Windows.Input;
using Telerik.Windows.Controls;
using LoggerHelper;
using DrariBex.Contacts.SearchFriendAndGroup.View;
using DrariBex.CustomizationReourses;

namespace DrariBex.Contacts.ViewModel
{
    public class GroupListViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region FrameVar
        private ICommand _CrtGrpCommand;
        public ICommand CrtGrpCommand
        {
            get { return _CrtGrpCommand ?? new GalaSoft.MvvmLight.Command.RelayCommand(CrtGroup); }
        }

        private ICommand _AddGrpCommand;
        public ICommand AddGrpCommand
        {
            get { return _AddGrpCommand ?? new GalaSoft.MvvmLight.Command.RelayCommand(AddGroup); }
        }

        /// <summary>
        /// Sort and InitData replace this instance rather than editing it. The private setter
        /// raises the change notification so bindings move to the new collection.
        /// </summary>
        private ObservableCollection<NodeBase> groups = new ObservableCollection<NodeBase>();
        /// <summary>
        /// 群组列表
        /// </summary>
        public ObservableCollection<NodeBase> Groups
        {
            get
            {
                return groups;
            }
            private set
            {
                groups = value;
                RaisePropertyChanged("Groups");
            }
        }

        private ObservableCollection<NodeBase> myGroups = new ObservableCollection<NodeBase>();
        /// <summary>
        /// 群组列表
        /// </summary>
        public ObservableCollection<NodeBase> MyGroups
        {
            get
            {
                return myGroups;
            }
            private set
            {
                myGroups = value;
                RaisePropertyChanged("MyGroups");
            }
        }

        private ObservableCollection<NodeBase> myDepartment = new ObservableCollection<NodeBase>();
        /// <summary>
        /// 群组列表
        /// </summary>
        public ObservableCollection<NodeBase> MyDepartment
        {
            get
            {
                return myDepartment;
            }
            private set
            {
                myDepartment = value;
                RaisePropertyChanged("MyDepartment");
            }
        }

        private ObservableCollection<NodeBase> myClasses = new ObservableCollection<NodeBase>();
        /// <summary>
        /// 我的班级列表
        /// </summary>
        public ObservableCollection<NodeBase> MyClasses
        {
            get
            {
                return myClasses;
            }
            private set
            {
                myClasses = value;
                RaisePropertyChanged("MyClasses");
            }
        }

        //计数
        private int count = 0;
        /// <summary>
        /// Mirrors Groups.Count; every method that adds to or removes from Groups updates it
        /// explicitly.
        /// </summary>
        public int Count
        {
            get
            {
                return count;
            }
            set
            {
                count = value;
                RaisePropertyChanged("Count");
            }
        }

        /// <summary>
        /// Visible only when the user manager reports ExcistClass. Set in InitData and by the
        /// class-visibility message.
        /// </summary>
        private Visibility myClassHeaderBorderVisibility;
        public Visibility MyClassHeaderBorderVisibility
        {
            get
            {
                return myClassHeaderBorderVisibility;
            }
            set
            {
                myClassHeaderBorderVisibility = value;
                RaisePropertyChanged("MyClassHeaderBorderVisibility");
            }
        }

        private Visibility myDepartmentHeaderBorderVisibility;
        public Visibility MyDepartmentHeaderBorderVisibility
        {
            get
            {
                return myDepartmentHeaderBorderVisibility;
            }
            set
            {
                myDepartmentHeaderBorderVisibility = value;
                RaisePropertyChanged("MyDepartmentHeaderBorderVisibility");
            }
        }
        #endregion

        /// <summary>
        /// Single shared instance. The private constructor prevents other instances, so the message
        /// handlers are registered once.
        /// </summary>
        public static readonly GroupListViewModel GroupList = new GroupListViewModel();
        private GroupListViewModel()
        {

            this.InitAndRegisterMessage();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this manager already exists when
        /// InitAndRegisterMessage uses it.
        /// </summary>
        private XFMessageManager MessageManager = new XFMessageManager();

        private void InitAndRegisterMessage()
        {
            // Both the create-complete and add-member messages carry a CreateGroupComplateRecord.
            // The handlers use only its forumId, name and fieldId.
            this.MessageManager.AddMessage<CreateGroupComplateRecord>(this, XMessageType.Message_CrtGrpComplate, this.CreateGroupComplate);
            this.MessageManager.AddMessage<CreateGroupComplateRecord>(this, XMessageType.Message_AddGroupMember, this.AddGroupMemberComplate);
            this.MessageManager.AddMessage<GroupNode>(this, XMessageType.Message_AddTempGroup, this.AddTempGroup);
            this.MessageManager.AddMessage<string>(this, XMessageType.Message_CurrentClassVisibility, this.ChangeMyClassVisibility);
            this.MessageManager.AddMessage<string>(this, XMessageType.Message_RemoveGroup, RemoveGroup);
        }

        private void ChangeMyClassVisibility(string str)
        {
            // Runs later on the UI dispatcher. The string payload is ignored, and ExcistClass is
            // read only when the queued action runs.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MyClassHeaderBorderVisibility = (GardaViaUserManager.GardaViaMnger.ExcistClass ? Visibility.Visible : Visibility.Collapsed);
            }));
        }

        private void AddGroupMemberComplate(CreateGroupComplateRecord newrecord)
        {
            // Matches by the string form of forumId. Where never returns null, so Count decides,
            // and only the first match has its members reloaded.
            var ret = Groups.Where(item => item.Id == newrecord.forumId.ToString());
            if (ret != null && ret.Count() > 0)
            {
                (ret.ElementAt(0) as GroupNode).AsyncInitGroupMembers(true, false);
            }
        }

        private void AddTempGroup(GroupNode groupNode)
        {
            // Works on the shared instance. Unlike AddGroupToList, it does not add to MyGroups or
            // send the refresh message.
            GroupList.Groups.Add(groupNode);
            GroupList.Count = GroupList.Groups.Count;
            GardaViaUserManager.GardaViaMnger.Groups = GroupList.Groups;
            GroupList.Sort();

            //添加临时群
            if (!GardaViaUserManager.GardaViaMnger.TempGroups.ContainsKey(groupNode.Id))
            {
                GardaViaUserManager.GardaViaMnger.TempGroups.Add(groupNode.Id, groupNode);
            }
        }

        private void CreateGroupComplate(CreateGroupComplateRecord newrecord)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                //新建群添加到群组列表
                var groupvm = NodeFactory.GetGroupNode(
                 newrecord.forumId.ToString(),
                 newrecord.name,
                 0,//MessageFlag
                 newrecord.fieldId,
                 2,//主管权限
                 0//人数
                 );

                // Adds the new node to Groups, MyGroups and TempGroups before the message is sent
                // with it.
                AddGroupToList(groupvm);

                XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(groupvm);


            }));

        }

        public void Sort()
        {
            // OrderBy is stable, so groups with equal names keep their relative order. The result
            // replaces Groups through its setter, and the old collection instance stays unsorted.
            ObservableCollection<NodeBase> temp = null;
            temp = new ObservableCollection<NodeBase>(groups.OrderBy(item => item.Name));
            Groups = temp;
        }

        public void AsyncInitData()
        {
            // Uses a dedicated thread rather than the pool, so the collection setters raise their
            // notifications from that thread.
            Thread DataThread = new Thread(new ThreadStart(
                () =>
                {
                    InitData();
                }
                ));
            DataThread.Start();
        }

        public void InitData()
        {
            // Any failure is swallowed, from the network call to a missing user manager.
            // Collections replaced before the failure stay replaced.
            try
            {
                #region 获取群列表
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                GardaViaGroupRecord[] records = null;
                // The result comes through the out parameter. A null or empty result goes to the
                // else branch, which clears every list.
                proxy.GetGroupList(out records);
                if (records != null && records.Length > 0)
                {
                    List<NodeBase> grplst = new List<NodeBase>();

                    List<NodeBase> MyGroupsList = new List<NodeBase>();
                    List<NodeBase> Classeslst = new List<NodeBase>();
                    List<NodeBase> Departmentlst = new List<NodeBase>();
                    foreach (var item in records)
                    {
                        // For two particular SchoolNo values, records with fieldId 1 or 2 are
                        // skipped and appear in no list. The single | operators evaluate both
                        // sides but give the same result as ||.
                        if ((SettingsFactory.CurrentSettings.SchoolNo == "hdsyex" | SettingsFactory.CurrentSettings.SchoolNo == "lorsaren") && (item.fieldId == 1 | item.fieldId == 2))
                        {
                            continue;
                        }
                        NodeBase groupvm = NodeFactory.GetGroupNode(item.id.ToString(), item.name,
                       item.set,
                       item.fieldId,
                       item.memberType,
                       item.total);


                        //我的群组
                        grplst.Add(groupvm);

                        // Every kept record goes into Groups and into exactly one category:
                        // fieldId 3 into MyGroups, 4 into MyDepartment, and any other value into
                        // MyClasses. Records with fieldIds 3, 4 and 5 therefore put one node in
                        // each category and three in Groups.
                        if (item.fieldId == 3)
                        {
                            MyGroupsList.Add(groupvm);
                        }
                        else if (item.fieldId == 4)
                        {
                            Departmentlst.Add(groupvm);
                        }
                        else
                        {
                            Classeslst.Add(groupvm);
                        }

                    }

                    // Each collection is replaced by a new instance built from its list, so
                    // bindings switch over through the setters.
                    Groups = new ObservableCollection<NodeBase>(grplst);
                    Count = Groups.Count;

                    MyGroups = new ObservableCollection<NodeBase>(MyGroupsList);
                    MyClasses = new ObservableCollection<NodeBase>(Classeslst);
                    MyDepartment = new ObservableCollection<NodeBase>(Departmentlst);

                    if (GardaViaUserManager.GardaViaMnger != null)
                    {
                        MyClassHeaderBorderVisibility = (GardaViaUserManager.GardaViaMnger.ExcistClass ? Visibility.Visible : Visibility.Collapsed);
                    }

                    GardaViaUserManager.GardaViaMnger.Groups = Groups;
                }
                else
                {
                    Groups = new ObservableCollection<NodeBase>();
                    Count = 0;
                    MyGroups = new ObservableCollection<NodeBase>();
                    MyClasses = new ObservableCollection<NodeBase>();
                    MyDepartment = new ObservableCollection<NodeBase>();
                    GardaViaUserManager.GardaViaMnger.Groups = Groups;
                }
                #endregion
                // Sorting runs after both branches, including the empty one.
                this.Sort();
                foreach (var item in Groups)
                {
                    // Ids already in TempGroups keep their existing node; only new ids are added.
                    if (!GardaViaUserManager.GardaViaMnger.TempGroups.ContainsKey(item.Id))
                    {
                        GardaViaUserManager.GardaViaMnger.TempGroups.Add(item.Id, item);
                    }
                }
            }
            catch
            {
            }
        }

        private void CrtGroup()
        {
            // Logs only when the logger's own check says this event needs logging.
            if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.OpenCreatGroup))
            {
                BigDataLogger.LoggerInstance.DoLog(EventIds.OpenCreatGroup, ModuleIds.ContactModule, "", "", "", "", "");
            }
            HostPopup hostPopup = new HostPopup();
            // The popup hosts the create-group control for the current user's id.
            CreateGroupCtrl crtGrp = new CreateGroupCtrl(hostPopup, GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId);
            hostPopup.InitChild(crtGrp);
            hostPopup.ShowHost();
        }

        private void AddGroup()
        {
            if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.OpenAddFriendAndGroup))
            {
                BigDataLogger.LoggerInstance.DoLog(EventIds.OpenAddFriendAndGroup, ModuleIds.ContactModule, "", "", "", "", "");
            }
            AddFriendCtrl.ShowWindow(false);
        }

        public bool SetGroupRecvMsgMode(string groupId, string strFieldId, string set)
        {
            FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
            string strUserId =GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId;

            // Returns the server call's result unchanged; no local state is modified.
            if (proxy.UploadGroupMsgMode(strUserId, groupId, strFieldId, set))
            {
                return true;
            }
            return false;
        }

        public bool LeaveGroup(string groupId)
        {
            FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
            string strUserId =GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId;
            // Local lists change only after the server accepts. MyClasses and MyDepartment are not
            // touched here.
            if (proxy.LeaveGroup(strUserId, groupId))
            {
                var removeItem = from item in Groups
                                 where item.Id == groupId
                                 select item;
                // The query is never null. Count runs it once, and ElementAt(0) runs it again to
                // get the first match.
                if (removeItem != null && removeItem.Count() != 0)
                {
                    RemoveGroupFromList(removeItem.ElementAt(0));
                }

                var removeItemInMyGroup = from item in MyGroups
                                          where item.Id == groupId
                                          select item;
                if (removeItemInMyGroup != null && removeItemInMyGroup.Count() != 0)
                {
                    if (MyGroups.Contains(removeItemInMyGroup.ElementAt(0)))
                    {
                        MyGroups.Remove(removeItemInMyGroup.ElementAt(0));
                    }
                }
                return true;
            }
            return false;
        }

        public bool DeleteGroup(string groupId, string groupIdModify, string fieldId)
        {
            //解散群组
            FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
            string strUserId = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId;
            // groupIdModify is sent to the server, while groupId identifies the local entries, so
            // the two can differ.
            if (proxy.DeleteGroup(strUserId, groupIdModify, fieldId))
            {
                foreach (var item in MyClasses)
                {
                    if (item.Id == groupId)
                    {
                        MyClasses.Remove(item);
                        // Leaving the loop right after Remove avoids the InvalidOperationException
                        // thrown when a foreach continues over a modified collection.
                        break;
                    }
                }
                var removeItem = from item in Groups
                                 where item.Id == groupId
                                 select item;
                if (removeItem != null && removeItem.Count() != 0)
                {
                    RemoveGroupFromList(removeItem.ElementAt(0));
                }

                var removeItemInMyGroup = from item in MyGroups
                                          where item.Id == groupId
                                          select item;
                if (removeItemInMyGroup != null && removeItemInMyGroup.Count() != 0)
                {
                    if (MyGroups.Contains(removeItemInMyGroup.ElementAt(0)))
                    {
                        MyGroups.Remove(removeItemInMyGroup.ElementAt(0));
                    }
                }
                return true;
            }
            return false;
        }

        public void AddGroupToList(NodeBase groupvm)
        {
            //增加到群组
            if (!Groups.Contains(groupvm))
            {
                Groups.Add(groupvm);
                Count = groups.Count;
                // Sort replaces Groups, so the manager is handed the sorted instance afterwards.
                Sort();

                GardaViaUserManager.GardaViaMnger.Groups = Groups;
                XMessageManager.MessageMnger.SendMsg_RefreshUserCount("group");
            }
            //增加到我的群组列表
            if (!MyGroups.Contains(groupvm))
            {
                // The node is added to MyGroups whatever its fieldId.
                MyGroups.Add(groupvm);
            }

            //添加临时群
            if (!GardaViaUserManager.GardaViaMnger.TempGroups.ContainsKey(groupvm.Id))
            {
                GardaViaUserManager.GardaViaMnger.TempGroups.Add(groupvm.Id, groupvm);
            }
        }

        public void RemoveGroupFromList(NodeBase groupvm)
        {
            // The count update, manager update and refresh, recent-contact and notification
            // messages happen only if the node was in Groups.
            if (Groups.Contains(groupvm))
            {
                Groups.Remove(groupvm);
                Count = groups.Count;
                GardaViaUserManager.GardaViaMnger.Groups = Groups;
                XMessageManager.MessageMnger.SendMsg_RefreshUserCount("group");
                XMessageManager.MessageMnger.SendMsg_RemoveRecentlyContact(groupvm);
                XMessageManager.MessageMnger.SendMsg_ClearNotifyMessage(groupvm);
            }
            //删除临时群
            if (GardaViaUserManager.GardaViaMnger.TempGroups.ContainsKey(groupvm.Id))
            {
                GardaViaUserManager.GardaViaMnger.TempGroups.Remove(groupvm.Id);
            }
        }

        private void RemoveGroup(string str)
        {
            //collection中移除
            if (!string.IsNullOrWhiteSpace(str))
            {
                // Finds the first group whose Id equals the message text. Blank or unknown ids do
                // nothing.
                NodeBase group = GroupList.Groups.FirstOrDefault(p => p.Id == str);
                if (group != null)
                {
                    RemoveGroupFromList(group);
                    //数据库中移除
                    DrariBex.Core.Data.DT_MessageHistoryRecord user = new DrariBex.Core.Data.DT_MessageHistoryRecord();
                    user.ToUserBare = DrariBex.Core.FensaVio.Config.XFMainConfig.GetJid(str).Bare;
                    // Queues a RemoveContact record for the data layer, identified by the Bare
                    // value that GetJid returns for the id.
                    DataBaseManager.AddHistoryRecordToQueue(DataType.RemoveContact, user, null);
                }
            }
        }
    }
}
