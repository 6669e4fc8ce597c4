/*
 * View model for a dialog that creates a group, renames a group or posts its notice, or adds
 * members to an existing group, depending on GroupType. The bound CrtCommand runs CrtGroup on the
 * UI thread, which checks the input and shows an error dialog on the first problem. It then starts
 * a new thread running CreateGroup, UpdateGroup or AddMembersForGroup. Those workers call
 * FensaVioProxy, broadcast results and group notices through XMessageManager, and marshal window
 * closing and alerts back through the application Dispatcher. IsBusy is raised for the duration of
 * each worker.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DrariBex.Common.TipWindow;
using DrariBex.Core;
using DrariBex.Core.Node;
using DrariBex.Core.GardaVia;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.XMessage;
using DrariBex.Header;

namespace DrariBex.Contacts.ViewModel
{
    public class CreateGroupViewModel : ViewModelBase
    {
        /// <summary>
        /// Source of the chosen users; GetSelUsers is read both in CrtGroup for validation and
        /// again inside each worker thread.
        /// </summary>
        SelectedAndSearchViewModel selUserViewModel;
        /// <summary>
        /// Dialog window hosting this view model; it owns the error alerts and is closed once an
        /// operation finishes.
        /// </summary>
        System.Windows.Window owner;
        string strGroupName;
        string strGroupDsp;
        string strGroupDspTitle;
        bool isPublic;
        bool isBusy;
        string strGroupHeader;
        /// <summary>
        /// Selects which validation branch and which worker CrtGroup runs; set to CreateGroup by
        /// the constructor, so callers switch it after construction for the other modes.
        /// </summary>
        public CreateGroupType GroupType { get; set; }
        public SelectedAndSearchViewModel SelUserViewModel
        {
            get { return selUserViewModel; }
            set
            {
                selUserViewModel = value;
                this.RaisePropertyChanged("SelUserViewModel");
            }
        }
        public string GroupName
        {
            get { return strGroupName; }
            set
            {
                strGroupName = value;
                this.RaisePropertyChanged("GroupName");
            }
        }
        public string GroupDsp
        {
            get { return strGroupDsp; }
            set
            {
                strGroupDsp = value;
                this.RaisePropertyChanged("GroupDsp");
            }
        }
        public string GroupDspTitle
        {
            get { return strGroupDspTitle; }
            set
            {
                strGroupDspTitle = value;
                this.RaisePropertyChanged("GroupDspTitle");
            }
        }
        public bool IsPublic
        {
            get { return isPublic; }
            set
            {
                isPublic = value;
                this.RaisePropertyChanged("IsPublic");
            }
        }
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                this.RaisePropertyChanged("IsBusy");
            }
        }
        public string GroupHeader
        {
            get { return strGroupHeader; }
            set
            {
                strGroupHeader = value;
                this.RaisePropertyChanged("GroupHeader");
            }
        }
        System.Windows.Input.ICommand _CrtCommand;
        /// <summary>
        /// Because _CrtCommand is not assigned in this class, each read of this getter returns a
        /// fresh RelayCommand bound to CrtGroup.
        /// </summary>
        public System.Windows.Input.ICommand CrtCommand
        {
            get
            {
                return _CrtCommand == null ? new RelayCommand(CrtGroup) : _CrtCommand;
            }
        }
        /// <summary>
        /// Existing group being edited; UpdateGroup and AddMembersForGroup read its Id, Name and
        /// FieldId, so it must be set before those modes run.
        /// </summary>
        public DrariBex.Core.Node.GroupNode Group
        { get; set; }
        /// <summary>
        /// Passed to SelectedAndSearchViewModel and used as the user id for notice uploads, whereas
        /// rename, create and member calls use the logged-in userId from GardaViaUserManager.
        /// </summary>
        string realUserId = string.Empty;
        public CreateGroupViewModel(System.Windows.Window owner, string realUserId)
        {
            this.realUserId = realUserId;
            // Default group image taken from the Images folder beside the executable.
            GroupHeader = System.Windows.Forms.Application.StartupPath + "\\Images\\defaultheader\\普通群.png";
            this.owner = owner;
            SelUserViewModel = new SelectedAndSearchViewModel(realUserId);
            GroupType = CreateGroupType.CreateGroup;
        }

        /// <summary>
        /// Runs on the UI thread, so the validation alerts can be shown modally before any work
        /// starts. Each check returns early after its alert, leaving no thread started.
        /// </summary>
        private void CrtGroup()
        {
            // Quick creation only requires at least one selected member; it has no name check and
            // falls through to the CreateGroup worker in the final else.
            if (GroupType == CreateGroupType.QuickCreateGroup)
            {
                Dictionary<string, NodeBase> selUsers = null;
                selUsers = SelUserViewModel.GetSelUsers();
                if (selUsers == null || selUsers.Count == 0)
                {
                    TipAlert alert = new TipAlert(MessageBoxState.AlertError, "请选择群成员!", owner);
                    alert.ShowDialog();
                    return;
                }
            }
            else if (GroupType == CreateGroupType.CreateGroup)
            {
                if (string.IsNullOrWhiteSpace(GroupName))
                {
                    TipAlert alert = new TipAlert(MessageBoxState.AlertError, "请输入群名称!", owner);
                    alert.ShowDialog();
                    return;
                }
                // Trimming first lets leading and trailing spaces pass; the trimmed value is
                // written back through the property, so the bound text box updates too.
                GroupName = GroupName.Trim();
                var chars = GroupName.ToCharArray();
                foreach (var item in chars)
                {
                    // Only characters below 127 are checked: in that range only ASCII digits and
                    // letters are allowed, while characters at 127 and above, such as Chinese
                    // text, pass unchecked. For example "项目1" is accepted but "Team A" fails on
                    // the space (32) and "a_b" on the underscore.
                    if (item < 127)
                    {
                        if ((item >= '0' && item <= '9') || (item >= 'a' && item <= 'z') || (item >= 'A' && item <= 'Z'))
                        {

                        }
                        else
                        {
                            TipAlert alert = new TipAlert(MessageBoxState.AlertError, "群名称不能包含特殊字符!", owner);
                            alert.ShowDialog();
                            return;
                        }
                    }
                }

                Dictionary<string, NodeBase> selUsers = null;
                selUsers = SelUserViewModel.GetSelUsers();
                if (selUsers == null || selUsers.Count == 0)
                {
                    TipAlert alert = new TipAlert(MessageBoxState.AlertError, "请选择群成员!", owner);
                    alert.ShowDialog();
                    return;
                }
            }
            else if (GroupType == CreateGroupType.UpDateGroup)
            {
                // Updating validates the name the same way but does not require selected members.
                if (string.IsNullOrWhiteSpace(GroupName))
                {
                    TipAlert alert = new TipAlert(MessageBoxState.AlertError, "请输入群名称!", owner);
                    alert.ShowDialog();
                    return;
                }
                GroupName = GroupName.Trim();
                var chars = GroupName.ToCharArray();
                foreach (var item in chars)
                {
                    if (item < 127)
                    {
                        if ((item >= '0' && item <= '9') || (item >= 'a' && item <= 'z') || (item >= 'A' && item <= 'Z'))
                        {

                        }
                        else
                        {
                            TipAlert alert = new TipAlert(MessageBoxState.AlertError, "群名称不能包含特殊字符!", owner);
                            alert.ShowDialog();
                            return;
                        }
                    }
                }
            }

            // AddMembers skipped all validation above. The chosen worker runs on its own thread so
            // the network calls do not block the dialog, which is why the workers use the
            // Dispatcher for any UI work.
            if(GroupType==CreateGroupType.AddMembers)
            {
                System.Threading.Thread thread = new System.Threading.Thread(AddMembersForGroup);
                thread.Start();
            }
            else if(GroupType==CreateGroupType.UpDateGroup)
            {
                System.Threading.Thread thread = new System.Threading.Thread(UpdateGroup);
                thread.Start();
            }
            else
            {
                System.Threading.Thread thread = new System.Threading.Thread(CreateGroup);
                thread.Start();
            }           
           
        }

        private bool CanCrtGroup()
        {
            return true;
        }

        /// <summary>
        /// Runs on a worker thread. Any exception is swallowed by the empty catch, and finally
        /// always clears IsBusy.
        /// </summary>
        public void CreateGroup()
        {
            this.IsBusy = true;
            try
            {
                var selUsers = SelUserViewModel.GetSelUsers();
                if (selUsers != null && selUsers.Count != 0)
                {
                    string imUserIds = null;
                    string realNames = null;
                    // Builds comma-separated id and name lists by appending a trailing comma per
                    // entry and trimming the last one, e.g. ids 11 and 12 give "11,12". Entries
                    // with a null Value are skipped; if every entry is skipped the strings stay
                    // null, TrimEnd throws, and the catch ends the method without any message.
                    foreach (var item in selUsers)
                    {
                        if (item.Value != null)
                        {
                            imUserIds += item.Value.Id + ",";
                            realNames += item.Value.Name + ",";
                        }
                    }
                    imUserIds = imUserIds.TrimEnd(',');
                    realNames = realNames.TrimEnd(',');


                    FensaVioProxy http = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                    CreateGroupComplateRecord record = null;
                    // The proxy reports the outcome only through the out record; a null record or
                    // success false takes the failure branch.
                    http.CreateGroup(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId, imUserIds, GroupName, out record);
                    if (record != null && record.success)
                    {
                        GardaViaGroupNoticeRecord noticeRecord = new GardaViaGroupNoticeRecord();
                        // Other parts of the program learn of the new group from this message
                        // before the window closes.
                        XMessageManager.MessageMnger.SendMsg_CreateGroupComplate(record);
                        IsBusy = false;
                        // Close is queued asynchronously, so this thread continues to send the
                        // notices below while the dialog shuts.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.owner.Close();
                        }));
                        noticeRecord.groupId = record.forumId.ToString();
                        noticeRecord.groupName = record.name;
                        noticeRecord.sysType = "groupMemAdd";
                        // Invitation notice listing the invited names, sent with the new group's
                        // forumId as groupId.
                        noticeRecord.msg = "您邀请了" + realNames + "加入群";
                        noticeRecord.sys = 1;
                        noticeRecord.fromUid = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId;
                        XMessageManager.MessageMnger.SendMsg_SendGroupNotice(noticeRecord);


                        // The notice is posted only when both its title and body are non-blank; it
                        // needs the fieldId returned by creation.
                        if (record != null && !string.IsNullOrWhiteSpace(this.GroupDspTitle) && !string.IsNullOrWhiteSpace(this.GroupDsp))
                        {
                            if (http.UploadGroupNotice(this.realUserId, record.forumId.ToString(), record.fieldId.ToString(), this.GroupDspTitle, this.GroupDsp, null))
                            {
                                noticeRecord = new GardaViaGroupNoticeRecord();
                                noticeRecord.groupId = record.forumId.ToString();
                                noticeRecord.groupName = record.name;
                                noticeRecord.sysType = "newGroupNotice";
                                noticeRecord.msg = "您发布了一个群公告";
                                noticeRecord.sys = 1;
                                noticeRecord.fromUid = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId;
                                XMessageManager.MessageMnger.SendMsg_SendGroupNotice(noticeRecord);
                            }

                        }
                    }
                    else
                    {
                        // Falls back to a generic failure text unless the server supplied its own
                        // message; the alert is owned by the main window, marshalled through the
                        // Dispatcher.
                        string errorMessage = "操作失败";
                        if (record != null && !string.IsNullOrWhiteSpace(record.msg))
                        {
                            errorMessage = record.msg;
                        }
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<string>((obj) =>
                        {
                            TipAlert alert = new TipAlert(MessageBoxState.AlertSuccess, obj, System.Windows.Application.Current.MainWindow);
                            alert.ShowDialog();
                        }), errorMessage);
                    }
                }
            }
            catch
            {

            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Requires Group to be set; a null Group throws on the first comparison and the empty
        /// catch swallows it, leaving the dialog open.
        /// </summary>
        public void UpdateGroup()
        {
            this.IsBusy = true;
            try
            {
                FensaVioProxy http = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                // The rename call is made only when the trimmed name differs, and the local
                // Group.Name changes only after the server accepts it, so the notice carries the
                // new name. A refused rename gives no message.
                if (this.GroupName != this.Group.Name)
                {

                    if (http.UploadGroupName(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId, this.Group.Id, this.GroupName))
                    {
                        this.Group.Name = GroupName;
                        GardaViaGroupNoticeRecord noticeRecord = new GardaViaGroupNoticeRecord();
                        noticeRecord.groupId = this.Group.Id;
                        noticeRecord.groupName = this.Group.Name;
                        noticeRecord.sysType = "groupNameChange";
                        noticeRecord.msg = "您修改了群名称";
                        noticeRecord.sys = 1;
                        noticeRecord.fromUid = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId;
                        XMessageManager.MessageMnger.SendMsg_SendGroupNotice(noticeRecord);
                    }
                }

                // A blank title or body skips the notice step entirely; a refused upload shows the
                // permission alert.
                if (!string.IsNullOrWhiteSpace(this.GroupDspTitle) && !string.IsNullOrWhiteSpace(this.GroupDsp))
                {
                    if (http.UploadGroupNotice(this.realUserId, this.Group.Id, this.Group.FieldId.ToString(), this.GroupDspTitle, this.GroupDsp, null))
                    {
                        GardaViaGroupNoticeRecord noticeRecord = new GardaViaGroupNoticeRecord();
                        noticeRecord.groupId = this.Group.Id;
                        noticeRecord.groupName = this.Group.Name;
                        noticeRecord.sysType = "newGroupNotice";
                        noticeRecord.msg = "您发布了一个群公告";
                        noticeRecord.sys = 1;
                        noticeRecord.fromUid = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId;
                        XMessageManager.MessageMnger.SendMsg_SendGroupNotice(noticeRecord);
                    }
                    else
                    {
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            TipAlert alert = new TipAlert(MessageBoxState.AlertSuccess, "更新群组信息失败，请确保具有相关权限!", owner);
                            alert.ShowDialog();
                        }));
                    }
                }

                
                // The dialog is closed whether or not the rename or notice upload succeeded, as
                // long as no exception was thrown.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    owner.Close();
                }));
                
            }
            catch (Exception err)
            {

            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Adds the selected users to Group, sending only those not already members, then
        /// broadcasts completion and an invitation notice.
        /// </summary>
        public void AddMembersForGroup()
        {
            this.IsBusy = true;
            try
            {
                var selUsers = SelUserViewModel.GetSelUsers();
                if (selUsers != null && selUsers.Count != 0)
                {
                    //取出群成员
                    FensaVioProxy http = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                    GardaViaOrgChartRecord[] members = null;
                    // members is filled only through the out parameter; if it stays null, the loop
                    // below throws and the catch ends the method silently.
                    http.GetGroupMembers(Group.Id, out members);

                    StringBuilder sbImUserIds = new StringBuilder();
                    StringBuilder sbRealNames = new StringBuilder();
                    foreach (var item in selUsers)
                    {
                        bool isExist = false;
                        // Membership is matched by comparing each member's imUserId to the
                        // selection dictionary's key, while the id sent is item.Value.Id. For
                        // example, with keys a and b selected and a already a member, only b's id
                        // and name are appended.
                        foreach(var member in members)
                        {
                            if(member.imUserId!=null&&member.imUserId.Equals(item.Key))
                            {
                                isExist = true;
                                break;
                            }
                        }
                        if(!isExist)
                        {
                            if(item.Value!=null)
                            {
                                sbImUserIds.Append(item.Value.Id + ",");
                                sbRealNames.Append(item.Value.Name + ",");
                            }
                        }                      
                    }
                                        
                    CreateGroupComplateRecord record = null;
                    // If every selected user is already a member, the id list sent is empty.
                    OperateGroupResult result = http.OperateGroup(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId, Group.Id,
                        sbImUserIds.ToString().TrimEnd(','), this.Group.FieldId.ToString(), false, false);
                    if (result != null&&result.success)
                    {
                        record = new CreateGroupComplateRecord();
                        // long.Parse requires Group.Id to be numeric; otherwise it throws and the
                        // catch swallows the failure after the server has already added the
                        // members.
                        record.forumId = long.Parse(Group.Id);
                        record.fieldId = Group.FieldId;
                        XMessageManager.MessageMnger.SendMsg_AddGroupMemberComplate(record);
                        // IsBusy is cleared before the close is queued so the busy indicator drops
                        // immediately; finally clears it again.
                        IsBusy = false;
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.owner.Close();
                        }));
                        GardaViaGroupNoticeRecord noticeRecord = new GardaViaGroupNoticeRecord();
                        noticeRecord.groupId = Group.Id;
                        noticeRecord.groupName = Group.Name;
                        noticeRecord.sysType = "groupMemAdd";
                        // The notice names only the newly added users, since sbRealNames skipped
                        // existing members.
                        noticeRecord.msg = "您邀请了" + sbRealNames.ToString().TrimEnd(',') + "加入群";
                        noticeRecord.sys = 1;
                        noticeRecord.fromUid = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId;
                        XMessageManager.MessageMnger.SendMsg_SendGroupNotice(noticeRecord);
                    }
                    else
                    {
                        // errorMsg is captured by the queued lambda, so the alert shows the
                        // server's text when one is returned.
                        string errorMsg = "操作失败";
                        if(result!=null&&!string.IsNullOrWhiteSpace(result.msg))
                        {
                            errorMsg = result.msg;
                        }
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            TipAlert alert = new TipAlert(MessageBoxState.AlertSuccess, errorMsg, owner);
                            alert.ShowDialog();
                        }));
                    }
                }
            }
            catch (Exception err) { }
            finally
            {
                // Runs on every path, including exceptions and the case where no users were
                // selected.
                this.IsBusy = false;
            }
        }
    }
}
