/*
 * Group chat view bound to a GroupNode through DataContext. Loaded wires the shared chat base
 * (browser, send box and message registrations), clears the group's unread count and builds the
 * notice, file and album tabs. Unloaded undoes the registrations and drops the references so the
 * next Loaded starts fresh. The overrides respond to base-class calls: opening the view, send
 * receipts for group messages, and showing who has or has not read a message.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using DrariBex.Common;
using DrariBex.Contacts.Chat;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;
using DrariBex.Core.Node;
using DrariBex.Core.XMessage;

namespace DrariBex.Contacts
{
    /// <summary>
    /// 群聊天窗口（DataContext为群）
    /// </summary>
    public partial class GardaViaGroupHuihuaView : ContactCharBase
    {
        private GroupNode vm = null;

        /// <summary>
        /// Holds registrations made by this view only; Unloaded unregisters them.
        /// </summary>
        private XFMessageManager viewMessageManager = new XFMessageManager();

        public GardaViaGroupHuihuaView()
        {
            InitializeComponent();
            sendEditBox.InitSendBox(true);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a GroupNode in DataContext nothing is set up, and the handlers that check vm
            // stay inert.
            vm = DataContext as GroupNode;
            if (vm == null)
            {
                return;
            }
            try
            {
                txbHuihuaName.Text = vm.Name;
                MyMultiple = MultipleOperations;
                InitCharBase(griWebChart, sendEditBox);
                SetContactNodeBase(vm, ContactViewType.GroupHuiHua);
                RegisterXMessage(true);
                // Screen captures published through the message manager are inserted into this
                // view's send box.
                viewMessageManager.AddMessage<Bitmap>(this, XMessageType.GetImageCapture, sendEditBox.InsertImage);
                // Clears the unread count and sends the read receipt as soon as the view is shown.
                OpenChartView(null);
                vm.ChartVM.SetViewOpen();
                InitBrowser();
                // The notice, file and album tabs all use the same real user id and group
                // identity.
                string realUserId = vm.GetRealUserId();
                GroupExt.GroupNotice notice = new GroupExt.GroupNotice(realUserId);
                notice.InitData(vm.Id, vm.FieldId, vm.MemberType, vm.Name);
                tabNotice.Content = notice;
                GroupExt.GroupFile file = new GroupExt.GroupFile(realUserId);
                file.InitData(vm.Id, vm.FieldId, vm.MemberType);
                tabFile.Content = file;
                GroupExt.GroupAblum ablum = new GroupExt.GroupAblum(realUserId);
                ablum.InitData(vm.Id, vm.FieldId, vm.MemberType, false);
                tabAblum.Content = ablum;
            }
            catch (Exception ex)
            {
                // Any failure during set-up is only logged, which leaves the view partly
                // initialised.
                NewLog.Instance.WriteCommon_log("群聊天窗口加载失败, 原因如下：", ex);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (vm != null && vm.ChartVM != null)
            {
                vm.ChartVM.ClearHanders();
            }
            UnRegisterXMessage(true);
            viewMessageManager.UnRegisterXMessage();
            // Clearing vm makes the button and receipt handlers return early until the next Loaded
            // assigns it again.
            vm = null;
            webChartBrowser = null;
            chartHelper = null;
        }

        /// <summary>
        /// 群聊天记录
        /// </summary>
        private void btnHistory_Click(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            {
                ChartHistroyFactoryForGardaVia.OpenGroupHistory(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName, XFMainConfig.GetJid(vm.Id).Bare, false, vm);
            }
        }

        /// <summary>
        /// 添加群成员
        /// </summary>
        private void btnAddMembers_Click(object sender, RoutedEventArgs e)
        {
            OpenCreateGroupCtrl(CreateGroupType.AddMembers);
        }

        /// <summary>
        /// 修改群名称、群公告
        /// </summary>
        private void btnEditGroup_Click(object sender, RoutedEventArgs e)
        {
            OpenCreateGroupCtrl(CreateGroupType.UpDateGroup);
        }

        private void OpenCreateGroupCtrl(CreateGroupType crtTyp)
        {
            if (vm == null)
            {
                return;
            }
            HostPopup popup = new HostPopup();
            CreateGroupCtrl ctrl = new CreateGroupCtrl(popup, vm.GetRealUserId());
            ctrl.InitData(vm, crtTyp);
            popup.InitChild(ctrl);
            popup.ShowHost();
        }

        /// <summary>
        /// 打开窗口：清掉最近联系人中的未读数，发送已读回执
        /// </summary>
        public override void OpenChartView(object obj)
        {
            if (vm == null)
            {
                return;
            }
            // The recent-contact entry is matched by the group's ImUserId; when none exists
            // nothing is cleared, but the read receipt is still sent.
            CheckeMsgModel item = CurrentContactViewModel.CurrentContactVM.CurrentContacts.FirstOrDefault(p => p.Id == vm.ImUserId);
            if (item != null)
            {
                if (item.MsgCount > 0)
                {
                    // The flag records that there were unread messages before the count is reset.
                    isHasUnreadMessage = true;
                }
                item.MsgCount = 0;
                XMessageManager.MessageMnger.SendMsg_ClearNotifyMessage(vm);
            }
            SendReadRecepit();
        }

        public override void RefreshUnreadCount(ObservableCollection<GardaViaMessageItemViewModel> moreMessages)
        {
        }

        /// <summary>
        /// 发出的群消息回执：更新消息状态，成功的存入历史
        /// </summary>
        public override void SendMsg_ReturnReceiptState(SendMsgReturnReceiptState state)
        {
            // Receipts for private chats, for other groups, or arriving before the view and helper
            // are ready are ignored.
            if (state == null || !state.isgroup || vm == null || vm.ChartVM == null || chartHelper == null || state.userid != vm.ImUserId)
            {
                return;
            }
            GardaViaMessageItemViewModel model = vm.ChartVM.Messagelist.FirstOrDefault(p => p.UUID == state.uuid);
            if (model == null)
            {
                return;
            }
            model.R = (int)state.state;
            if (state.state == ReturnReceiptState.Sended && model.IsSend)
            {
                // Own messages confirmed as sent are saved to history under the group's bare jid:
                // UserBare is swapped for the save and restored afterwards, so the model keeps its
                // original value.
                string orgBare = model.UserBare;
                model.UserBare = XFMainConfig.GetJid(vm.ImUserId).Bare;
                XMessageManager.MessageMnger.SendMsg_SaveGardaViaHistory(model);
                model.UserBare = orgBare;
            }
            // The browser view is updated for every accepted receipt, whether it reports sent or
            // not.
            chartHelper.UpdateSendMsgState(state.uuid, (int)state.state);
        }

        /// <summary>
        /// 查看群消息的已读、未读成员
        /// </summary>
        public override void ShowWhoMissedMsg(string uuid)
        {
            // vm is copied to a local variable so the background thread keeps the group even if
            // Unloaded clears the field meanwhile.
            GroupNode groupNode = vm;
            if (groupNode == null || string.IsNullOrWhiteSpace(uuid))
            {
                return;
            }
            Thread th = new Thread(() =>
            {
                // The receipt lookup runs off the UI thread; without a stored receipt no popup is
                // shown.
                GardaViaGroupReceiptRecord groupReceipt = DataBaseManager.GetGroupReceiptInfo(uuid);
                if (groupReceipt == null)
                {
                    return;
                }
                if (string.IsNullOrWhiteSpace(groupReceipt.MemberList))
                {
                    string currentType = "";
                    // When the receipt has no member list, the group's current members are used
                    // instead.
                    groupReceipt.MemberList = groupNode.GetMemberString(ref currentType);
                }
                // The popup is built on the UI thread through the dispatcher.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    HostPopup popup = new HostPopup();
                    WhoMissedMsg whoMissed = new WhoMissedMsg();
                    whoMissed.ClosePop = () => popup.Close();
                    popup.InitChild(whoMissed);
                    whoMissed.PrepareToShow(groupReceipt, groupNode);
                    FrameworkElementEx.ShowHost(popup);
                }));
            });
            th.IsBackground = true;
            th.Start();
        }
    }
}
