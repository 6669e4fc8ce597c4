using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DrariBex.Common;
using DrariBex.Common.Helper;
using DrariBex.Common.TipWindow;
using DrariBex.Contacts.ChatMessageHandle;
using DrariBex.Contacts.ConnectState;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;
using DrariBex.Core.Node;
using DrariBex.Core.GardaVia;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.XMessage;
using DrariBex.History;
using shell = IMServer_SDK.IMService;

namespace DrariBex.Contacts
{
    public abstract class ContactCharBase :ContactWindowBase
    {
        public Grid GriWebChart { get; set; }

        public Chat.SendEditBox SendBox { get; set; }

        public Chat.MultipleOperations MyMultiple { get; set; }

        MenuItem itemAt = new MenuItem();
        MenuItem itemSendMessage = new MenuItem();

        int singleMsgCount = 60;

        /// <summary>
        /// MyMultiple must already be set before this runs, since its actions are assigned here.
        /// </summary>
        public void InitCharBase(Grid grid, Chat.SendEditBox sed)
        {
            GriWebChart = grid;
            SendBox = sed;

            MyMultiple.SingleForwardAction = MultipleOperations_SingleForward;
            MyMultiple.CloseMultipleOperations = MultipleOperations_HidePanel;
            MyMultiple.PacketForwardAction = MultipleOperations_PacketForward;
            MyMultiple.DeleAllAction = MultipleOperations_DeleAll;
        }

        public void SetContactNodeBase(ContactNodeBase vmTemp, ContactViewType type)
        {
            vmContactNode = vmTemp;
            contactViewType = type;

            contactID = LoggerHelper.ObjectTypes.UserId;
            // Only GroupHuiHua views count as groups. Both fields are set before InitData runs.
            isGroup = contactViewType == ContactViewType.GroupHuiHua;

            InitData(XFMainConfig.GetJid(vmContactNode.ImUserId).Bare);
        }



        public override void InitOwnerBrowser()
        {
            // Adding the browser to the grid is queued to the UI thread, so it may run after the
            // delegates below are set.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                GriWebChart.Children.Add(webChartBrowser);
            }));

            webChartBrowser.GetMoreMessage = GetMoreMsgMethod;
            webChartBrowser.WithDrawAndEdit = WithDrawAndEditMethod;
            webChartBrowser.ScrollToRead = ScrollToReadMethod;
            webChartBrowser.MsgReSend = MsgReSendMethod;
            webChartBrowser.CharWith = CharWithHimMethod;
            webChartBrowser.ShowHeaderMenu = ShowHeaderMenuMethod;

            // Only group chats get the who-missed-the-message callback.
            if (isGroup)
                webChartBrowser.ShowWhoMissedMsg = ShowWhoMissedMsg;
        }

        /// <summary>
        /// The order matters. The first in-memory message is captured before the list is cleared
        /// because it is the anchor for both the database query and LoadMessage. A failed history
        /// conversion is only logged and loading continues.
        /// </summary>
        public override void InitMessageThread()
        {
            try
            {
                try
                {
                    AllHistoryManager.ConvertMessageHistory(XFMainConfig.GetJid(vmContactNode.ImUserId).Bare);
                }
                catch (Exception es)
                {
                    DrariBex_Core_Log.WriteLog(es, "convertHistory:");
                }

                DataBaseManager.DeleteAllUnReadMessage(XFMainConfig.GetJid(vmContactNode.ImUserId).Bare);
                var sycmi = vmContactNode.ChartVM.Messagelist.FirstOrDefault(x => x != null);
                if (sycmi == null)
                {
                    DrariBex_Core_Log.WriteLocalLog("InitMessageThread:" + vmContactNode.ImUserId, "start:null");
                }
                else
                {
                    DrariBex_Core_Log.WriteLocalLog("InitMessageThread:" + vmContactNode.ImUserId, "start"+sycmi.UUID+ sycmi.MessageJson);
                }
                vmContactNode.ChartVM.Messagelist.Clear();
                var databaselist = GetMessagesAfterMessage(sycmi);
                AddMsgIntoDic(databaselist);
                if (databaselist == null || databaselist.Count == 0)
                {
                    DrariBex_Core_Log.WriteLocalLog("InitMessageThread:" + vmContactNode.ImUserId, "databaselist:null");
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < databaselist.Count; i++)
                    {
                        // Only the first 11 entries (indexes 0 to 10) are logged.
                        if (i > 10)
                            break;
                        var tm = databaselist[i];
                        sb.Append(tm.UUID);
                        sb.Append(tm.MessageJson);
                    }
                    
                    DrariBex_Core_Log.WriteLocalLog("InitMessageThread:" + vmContactNode.ImUserId, "datablselist:" + sb.ToString());
                }
                vmContactNode.ChartVM.LoadMessage(databaselist, sycmi, XFMainConfig.GetJid(vmContactNode.ImUserId).Bare);
                CurrentContactViewModel.CurrentContactVM.FreshCurrentContacts(vmContactNode.Name, XFMainConfig.GetJid(vmContactNode.ImUserId).Bare,
                    isGroup, vmContactNode.ChartVM.CurrentMsgTime, vmContactNode.ChartVM.CurrentMsg);

                chartHelper?.ScrollToEnd();

                // History is synced when there is no unread message, or always on the IM path.
                if (!isHasUnreadMessage || IMSelector.Instance.isIM == IMPassway.IM)
                {
                    SyncLast7DaysChartRecordMethod();
                }

                vmContactNode.ChartVM.MsgCount = 0;
                if(IMSelector.Instance.isIM == IMPassway.IM && isGroup)
                {

                    if (vmContactNode !=null && vmContactNode.ChartVM !=null)
                    {
                        RefreshUnreadCount(vmContactNode.ChartVM.Messagelist);
                    }
                    SendReadRecepit();
                    
                }
                
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "LoadMessageThread:");
            }
        }

        /// <summary>
        /// Only the first new item of the event is handled. The default dt is unused because
        /// AddMessage reads it only in add-more mode.
        /// </summary>
        public override void MsgCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null || e.NewItems.Count == 0)
            {
                return;
            }

            var sycmi = e.NewItems[0] as GardaViaMessageItemViewModel;

            DateTime dt = new DateTime();
            AddMessage(sycmi, false, ref dt);
        }

        public void EditWithdrawMsg(string str)
        {
            SendBox.EditWithdrawMsg(str);
        }

        public string GetDraftText()
        {
            return SendBox.GetDraftText();
        }

        public override void DeleteMsgMethod(string uuid)
        {
            // Deletion runs on a separate thread, off the caller's thread.
            Thread th = new Thread(new ParameterizedThreadStart(DeleteMessage));
            th.Start(uuid);
        }

        void FileUploadSuccess(object obj)
        {
            var sycmi = obj as GardaViaMessageItemViewModel;
            // The old time record is removed before the uploaded item is added again.
            RemoveRecordWithTime(sycmi.UUID);
            DateTime dt = new DateTime();
            AddMessage(sycmi,false,ref dt);
        }

        public void BatchDeleteMsgMethod(List<string> uuids)
        {
            Thread th = new Thread(new ParameterizedThreadStart(BatchDeleteMessage));
            th.Start(uuids);
        }

        private void BatchDeleteMessage(object uuidObject)
        {
            List<string> uuids = uuidObject as List<string>;
            // A null list deletes nothing, and so does an empty one.
            if (uuids?.Count >= 0)
            {
                foreach (var uu in uuids)
                {
                    DeleteMessage(uu);
                }
            }
        }

        private void DeleteMessage(object uuidObject)
        {
            string uuid = uuidObject.ToString();
            if (vmContactNode.ChartVM != null)
            {
                // The two newest records are fetched. If the deleted message is the newest, the
                // contact preview becomes the text of the second newest, or empty when there is
                // only one.
                List<DT_MessageHistoryRecord> xlist = DataBaseManager.GetLastMessageHistory(XFMainConfig.GetJid(vmContactNode.ImUserId).Bare, null, null, 2, 0, true, true, false, false);
                string str = "";
                if (xlist != null && xlist.Count > 0)
                {
                    if (xlist[0].UUID == uuid)
                    {
                        if (xlist.Count > 1)
                        {

                            var table = RecordConvertHelper.DTRecordToSycmi(xlist[1], isGroup);
                            str = HtmlToStringHelper.GetGardaViaStringFromGardaViaMsg(xlist[1].MessageType, xlist[1].Message, table.extras?.msg, table.Name, isGroup, table.UserName, table.IsSend, xlist[1].WithdrawMsg, vmContactNode.Id, xlist[1].Message);
                        }
                        CurrentContactViewModel.CurrentContactVM.FreshCurrentContacts(vmContactNode.Name, XFMainConfig.GetJid(vmContactNode.ImUserId).Bare, isGroup, vmContactNode.ChartVM.CurrentMsgTime, str);
                    }
                }

                Dictionary<string, object> dic = new Dictionary<string, object>();
                // The delete is soft: the row stays and only the cDeleted column is set to "1".
                dic["cDeleted"] = "1";
                DataBaseManager.UpdateMessageistoryColumns("", uuid, dic);
                if (vmContactNode.ChartVM.DicAllMessagelist.ContainsKey(uuid))
                {
                    vmContactNode.ChartVM.DicAllMessagelist.Remove(uuid);
                }

                foreach (var item in vmContactNode.ChartVM.Messagelist)
                {
                    if (item.UUID == uuid)
                    {
                        // Matching items stay in Messagelist and are only flagged as deleted.
                        item.isDelete = true;
                    }
                }
                RemoveRecordWithTime(uuid);
            }
        }

        public override void QuoteMsgMethod(GardaViaMessageItemViewModel sycmi)
        {
            if (sycmi != null)
                SendBox.AddTextIntoRichText(GetQuoteString(sycmi));
        }

        protected string GetQuoteString(GardaViaMessageItemViewModel sycmi)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            if (contactViewType == ContactViewType.GroupHuiHua)
            {
                sb.Append(sycmi.UserName + ":  ");
            }
            string temp = sycmi.Msg;
            // One trailing CRLF is stripped. For example, group message "ok\r\n" from user u1
            // gives "[u1:  ok]", a new line, then the dashed line.
            if (temp.EndsWith("\r\n"))
            {
                temp = temp.Substring(0, temp.Length-2);
            }
            sb.Append(temp);
            sb.AppendLine("]");
            sb.Append("-----------------------------");
            return sb.ToString();
        }

        /// <summary>
        /// 打包转发方法
        /// </summary>
        public override void PacketForwarMethod()
        {
            webChartBrowser.SetCheckBoxVisible(true);
            SendBox.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 删除方法
        /// </summary>
        private void MultipleOperations_DeleAll()
        {
            var ids = chartHelper.GetCheckMessageIDs();
            if (ids != null)
            {
                List<string> tempL = ids.ToList();
                BatchDeleteMsgMethod(tempL);
            }

            MultipleOperations_HidePanel();
        }

        private void MultipleOperations_PacketForward()
        {
            var ids = chartHelper.GetCheckMessageIDs();
            if (ids != null)
            {
                List<GardaViaMessageItemViewModel> listVm = new List<GardaViaMessageItemViewModel>();
                foreach (var id in ids)
                {
                    GardaViaMessageItemViewModel sycmi = GetMsgByUUID(id);
                    if (sycmi != null)
                    {
                        listVm.Add(sycmi);
                    }
                }
                // When none of the checked ids is found in memory, the panel just closes.
                if (listVm.Count == 0)
                {
                    MultipleOperations_HidePanel();
                    return;
                }

                if (IMSelector.Instance.isIM == IMPassway.IM)
                {
                    var sycmItem = CreatePacketForwardMessageItem(listVm);
                    // On the IM path, merged JSON of 5000 characters or more blocks the forward
                    // and leaves the selection panel open.
                    if (sycmItem != null && sycmItem.MessageJson !=null && sycmItem.MessageJson.Length >= 5000)
                    {
                        TipAlert tip = new TipAlert(MessageBoxState.Done, "您选择的内容过长,无法发送", Application.Current.MainWindow);
                        tip.ShowDialog();
                        return;
                    }
                }
                
                ForwardSelectWindow Forwardselect = new ForwardSelectWindow(listVm, isGroup, vmContactNode?.Name);
                Forwardselect.CloseMultipleOperations = MultipleOperations_HidePanel;

                Forwardselect.SetPacketForward();
                Forwardselect.Owner = Application.Current.MainWindow;
                Forwardselect.ShowDialog();
            }
        }

        /// <summary>
        /// This builds a "mergeForward" item. Each entry keeps its original message JSON, except
        /// type "2" entries, which become the "[语音]" text. Entries sent by this user carry the
        /// logged-in imUserId. A parseable sendTime is normalised to "yyyy-MM-dd HH:mm:ss.fff";
        /// otherwise the raw string is kept. msg holds a fixed fallback text while the content
        /// travels in extras.msgList. The UUID is a GUID without dashes, 32 hex characters.
        /// </summary>
        internal static GardaViaMessageItemViewModel CreatePacketForwardMessageItem(List<GardaViaMessageItemViewModel> sycmVMList)
        {
            List<ExtrasMsgList> el = new List<ExtrasMsgList>();
            foreach (GardaViaMessageItemViewModel item in sycmVMList)
            {
                ExtrasMsgList ext = new ExtrasMsgList()
                {
                    msg = JsonHelper.FromJson<GardaViaMsgRecord>(item.MessageJson),
                    name = item.UserName,
                    uuid = item.UUID,
                    uid = XFMainConfig.GetId(item.UserBare),
                    sendTime = item.DateTime,
                };
                if (item.Type == "2")
                {
                    ext.msg = new GardaViaMsgRecord() { t = Convert.ToInt16("0"), msg = "[语音]" };
                }
                if (item.IsSend)
                {
                    ext.uid = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId;
                }
                if(DateTime.TryParse(item.DateTime,out var dt))
                {
                    ext.sendTime = dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
                }
                el.Add(ext);
            }
            GardaViaMsgRecord sycm = new GardaViaMsgRecord()
            {
                t = 0,
                sys = 0,
                extras = new GardaViaSysMsgExtras(),
            };
            sycm.extras.type = "mergeForward";
            sycm.extras.title = "";
            sycm.extras.msgList = JsonHelper.ToJson(el.ToArray());
            sycm.msg = "当前版本不支持此消息";
            sycm.r = -1;
            sycm.userName = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName;

            string tempnow = DateTimeConverterHelper.DtWithMillSecs(ServerTimer.Timer.CurrentTime);
            GardaViaMessageItemViewModel nowGardaViaMessageItemViewModel = new GardaViaMessageItemViewModel()
            {
                Type = sycm.extras.type,
                IsSend = true,
                UserBare = "",
                UserName = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName,
                DateTime = tempnow,
                UUID = Guid.NewGuid().ToString().Replace("-", ""),
                Msg = sycm.msg,
                IsGroupMsg = true,
                GroupBare = "",
                extras = sycm.extras,
                MessageJson = JsonHelper.ToJson(sycm),
            };
            return nowGardaViaMessageItemViewModel;
        }

        public void MultipleOperations_HidePanel()
        {
            webChartBrowser.SetCheckBoxVisible(false);
            SendBox.Visibility = Visibility.Visible;
        }

        protected void MultipleOperations_SingleForward()
        {
            var ids = chartHelper.GetCheckMessageIDs();
            if (ids != null)
            {
                bool isHasVoiceMsg = false;
                List<GardaViaMessageItemViewModel> listVm = new List<GardaViaMessageItemViewModel>();
                foreach (var id in ids)
                {
                    GardaViaMessageItemViewModel sycmi = GetMsgByUUID(id);
                    if(sycmi != null)
                    {
                        if (sycmi.Type == "2")
                        {
                            isHasVoiceMsg = true;
                        }
                        else
                        {
                            listVm.Add(sycmi);
                        }
                    }
                }
                // The 60-item limit counts only non-voice messages, since voice messages are
                // dropped from the list.
                if (listVm.Count > singleMsgCount)
                {
                    TipAlert tip = new TipAlert(MessageBoxState.Done, "最多可选择" + singleMsgCount + "条消息", Application.Current.MainWindow);
                    tip.ShowDialog();
                    return;
                }
                bool isContinue = true;
                if(isHasVoiceMsg)
                {
                    TipAlert tip = new TipAlert(MessageBoxState.Entersure, "选择的消息中语音消息不支持转发，是否继续？", Application.Current.MainWindow);
                    // Any dialog result other than true cancels the forward.
                    if (tip.ShowDialog() != true)
                    {
                        isContinue = false;
                    }
                }
                if (isContinue)
                {
                    // When every selected message was voice, nothing is forwarded and the panel
                    // closes.
                    if (listVm.Count == 0)
                    {
                        MultipleOperations_HidePanel();
                        return;
                    }
                    ForwardSelectWindow Forwardselect = new ForwardSelectWindow(listVm, isGroup, vmContactNode?.Name);
                    Forwardselect.CloseMultipleOperations = MultipleOperations_HidePanel;

                    Forwardselect.Owner = Application.Current.MainWindow;
                    Forwardselect.ShowDialog();
                }
            }
        }

        public void UserControlHide()
        {
            UnRegisterXMessage(false);
        }

        public virtual void UserControlShow()
        {
            UpdateMessageListMethod();
            OpenChartView(null);
            vmContactNode.ChartVM.SetViewOpen();
            SendBox.radRichTextBox2_TextChanged(null, null);
            RegisterXMessage(false);
        }

        /// <summary>
        /// The handler is detached while older messages are inserted, so the inserts are not
        /// treated as new arrivals, and it is re-attached afterwards. The anchor is the first real
        /// message, skipping the "moreMessage" placeholder. UUIDs sharing its timestamp are passed
        /// along with it.
        /// </summary>
        public override void GetMoreMessage()
        {
            vmContactNode.ChartVM.MsgCollectionChanged -= MsgCollectionChanged;
            var startSycmi = vmContactNode.ChartVM.Messagelist.FirstOrDefault(p => p != null && p.Type != "moreMessage");
            List<string> messageList = new List<string>();
            if(startSycmi != null && !string.IsNullOrWhiteSpace(startSycmi.DateTime))
            {
                messageList = vmContactNode.ChartVM.Messagelist.Where(item => item.DateTime == startSycmi.DateTime).Select(item => item.UUID).ToList();
            }
            var databaselist = GetMoreDBMessage(startSycmi, "", "", true, messageList);
            AddMsgIntoDic(databaselist);
            // The 1970-01-01 start is carried through every AddMessage call by ref and advanced
            // only in add-more mode.
            DateTime dt = new DateTime(1970, 1, 1);
            if (databaselist != null)
            {
                foreach (var item in databaselist)
                {
                    // Each item is inserted at index 0, so the last entry of databaselist ends up
                    // at the top. That is why the "more" check below looks at LastOrDefault.
                    vmContactNode.ChartVM.Messagelist.Insert(0, item);
                    AddMessage(item, true,ref dt);
                }
            }

            if(IMSelector.Instance.isIM == IMPassway.IM)
            {
                RefreshUnreadCount(vmContactNode.ChartVM.Messagelist);
            }

            vmContactNode.ChartVM.MsgCollectionChanged += MsgCollectionChanged;

            chartHelper.ScrollViewToMoreMessage();
            if (databaselist.LastOrDefault() != null && isHasMoreMessage(databaselist.LastOrDefault()))
            {
                chartHelper.AddMoreMessage();
            }
            else
            {
                chartHelper.RemoveMoreMessage();
            }
        }

        public void RefreshUnreadCount(string userId)
        {
            if(userId == vmContactNode.Id && IMSelector.Instance.isIM == IMPassway.IM)
            {
                RefreshUnreadCount(vmContactNode.ChartVM.Messagelist);
            }
        }

        public abstract void RefreshUnreadCount(ObservableCollection<GardaViaMessageItemViewModel> moreMessages);

        public abstract void SendMsg_ReturnReceiptState(SendMsgReturnReceiptState state);

        public virtual void SendMsg_WithdrawState(SendMsgReturnReceiptState state)
        {
            // This returns quietly unless the state matches this view's group flag and contact and
            // a chart with messages exists.
            if (state == null || state.isgroup != isGroup || vmContactNode == null ||
                vmContactNode.ChartVM == null || vmContactNode.ChartVM.Messagelist == null || vmContactNode.ChartVM.Messagelist.Count == 0 || chartHelper == null)
            {
                return;
            }
            if (state.userid != vmContactNode.ImUserId)
            {
                return;
            }
            var items = vmContactNode.ChartVM.Messagelist.Where(item => item.UUID == state.uuid);

            if (items != null && items.Count() != 0)
            {
                // 撤回的内容第一次显示以消息形式存储，如想编辑消息呢
                bool IsTextMsgWithdraw = items.ElementAt(0).IsSend &&
                                         (items.ElementAt(0).Type == "0" || items.ElementAt(0).Type == "102");
                chartHelper.WithDrawElement(state.uuid, state.Msg, IsTextMsgWithdraw);
            }
        }

        public abstract void OpenChartView(object obj);

        public virtual void ReceiveForbiddenMsg(string userid)
        {

        }

        public virtual void SyncIMRecord(string param)
        {
            Thread trdSyncHistory = new Thread(SyncLast7DaysChartRecordMethod);
            trdSyncHistory.IsBackground = true;
            trdSyncHistory.Start();
        }

        /// <summary>
        /// OpenChartView, ClearAllMessage, OnLogin and DeleteMsg are always registered. The rest
        /// are registered only when isGlobal is true, and ForbiddenMsg and RefreshUnreadCount only
        /// for group chats.
        /// </summary>
        public void RegisterXMessage(bool isGlobal)
        {
            MessageManager.AddMessage<object>(this, XMessageType.OpenChartView, OpenChartView);
            MessageManager.AddMessage<string>(this, XMessageType.ClearAllMessage, ClearAllMessage);
            MessageManager.AddMessage<string>(this, XMessageType.OnLogin, XMPPOnLogin);
            if (isGlobal)
            {
                MessageManager.AddMessage<SendMsgReturnReceiptState>(this, XMessageType.SendMsg_WithdrawState, SendMsg_WithdrawState);
                MessageManager.AddMessage<SendMsgReturnReceiptState>(this, XMessageType.SendMsg_ReturnReceiptState, SendMsg_ReturnReceiptState);
                MessageManager.AddMessage<string>(this, XMessageType.ChangeUserHeader, ChangeUserHeader);
                MessageManager.AddMessage<string>(this, XMessageType.ChangeFriendHeader, ChangeFriendHeader);
                if (contactViewType == ContactViewType.GroupHuiHua)
                {
                    MessageManager.AddMessage<string>(this, XMessageType.ForbiddenMsg, ReceiveForbiddenMsg);
                    MessageManager.AddMessage<string>(this, XMessageType.RefreshUnreadCount, RefreshUnreadCount);
                }
                MessageManager.AddMessage<string>(this, XMessageType.SyncIMHistroy, SyncIMRecord);
            }

            MessageManager.AddMessage<string>(this, XMessageType.DeleteMsg, DeleteMsgMethod);
        }

        /// <summary>
        /// After the call, the view-independent handlers are re-added only when isGlobal is false:
        /// receipts, withdraw, headers, sync, and the two group-only ones. OpenChartView,
        /// ClearAllMessage, OnLogin and DeleteMsg are not re-added.
        /// </summary>
        public void UnRegisterXMessage(bool isGlobal)
        {
            MessageManager.UnRegisterXMessage();
            
            if (!isGlobal)
            {
                MessageManager.AddMessage<SendMsgReturnReceiptState>(this, XMessageType.SendMsg_WithdrawState, SendMsg_WithdrawState);
                MessageManager.AddMessage<SendMsgReturnReceiptState>(this, XMessageType.SendMsg_ReturnReceiptState, SendMsg_ReturnReceiptState);
                MessageManager.AddMessage<string>(this, XMessageType.ChangeUserHeader, ChangeUserHeader);
                MessageManager.AddMessage<string>(this, XMessageType.ChangeFriendHeader, ChangeFriendHeader);
                if (contactViewType == ContactViewType.GroupHuiHua)
                {
                    MessageManager.AddMessage<string>(this, XMessageType.ForbiddenMsg, ReceiveForbiddenMsg);
                    MessageManager.AddMessage<string>(this, XMessageType.RefreshUnreadCount, RefreshUnreadCount);
                }
                MessageManager.AddMessage<string>(this, XMessageType.SyncIMHistroy, SyncIMRecord);
            }
        }

        public void XMPPOnLogin(string obj)
        {
            if (vmContactNode.ChartVM.IsViewOpen)
            {
                SendReadRecepit();
            }
        }

        /// <summary>
        /// Tigase path: only while connected, received messages with R == -1 are set to 0 locally,
        /// then receipts are sent on a background thread. IM group path: one background thread per
        /// unread received message. On the IM path the SDK is always told the chat was read, with
        /// type 1 for a single chat and 2 for a group.
        /// </summary>
        public void SendReadRecepit()
        {
            if((IMSelector.Instance.isIM == IMPassway.IM && isGroup) || IMSelector.Instance.isIM == IMPassway.Tigase)
            {
                if (vmContactNode != null)
                {
                    vmContactNode.ChartVM.UnReadUUID.Clear();
                    
                    if (vmContactNode.ChartVM.Messagelist.Count > 0)
                    {
                        if (IMSelector.Instance.isIM == IMPassway.Tigase && ConnectStateViewModel.ConnectState.IsConnected)
                        {
                            for (int i = vmContactNode.ChartVM.Messagelist.Count - 1; i >= 0; i--)
                            {
                                if (vmContactNode.ChartVM.Messagelist[i].IsSend == false)
                                {
                                    var item = vmContactNode.ChartVM.Messagelist[i];
                                    if (item.R == -1)
                                    {
                                        item.R = 0;
                                    }
                                }
                            }
                            Thread thsendRecepit = new Thread(SendRecepitMethod);
                            thsendRecepit.IsBackground = true;
                            thsendRecepit.Start();
                        }
                        
                        if(IMSelector.Instance.isIM == IMPassway.IM)
                        {
                            for (int i = vmContactNode.ChartVM.Messagelist.Count - 1; i >= 0; i--)
                            {
                                var item = vmContactNode.ChartVM.Messagelist[i];
                                if (item != null && vmContactNode.ChartVM.Messagelist[i].IsSend == false && item.R == -1)
                                {
                                    Thread thsendRecepit = new Thread(SendIMGroupReaded);
                                    thsendRecepit.IsBackground = true;
                                    thsendRecepit.Start(item);
                                }
                            }
                        }
                    }
                }
            }

            if (IMSelector.Instance.isIM == IMPassway.IM)
            {
                int type = 1;
                if (isGroup)
                {
                    type = 2;
                }
                TencentIMSDK.TIMManager.Instance.MsgReportReaded(vmContactNode.ImUserId, type, null, IMSelector.Instance._readnCallback);
                // This keeps the callback delegate reachable at least until this point while the
                // native SDK may still call it.
                GC.KeepAlive(IMSelector.Instance._readnCallback);
            }
        }

        /// <summary>
        /// The sender is looked up among the group members, which are loaded from the database when
        /// the node has no children. A read report is sent when the sender is not found, is in a
        /// teacher role, or the member list is empty. A sender found without a teacher role gets no
        /// report.
        /// </summary>
        private void SendIMGroupReaded(object obj)
        {
            var sycmi = obj as GardaViaMessageItemViewModel;
            if (sycmi != null)
            {
                string temPlateUserId = XFMainConfig.GetId(sycmi.UserBare);

                List<NodeBase> childlist = vmContactNode.Children?.ToList();
                if (childlist == null || childlist.Count == 0)
                {
                    try
                    {
                        var groupMembers = JsonHelper.FromJson<GardaViaOrgChartRecord[]>(DataBaseManager.GetGroupMemberByGroupId(vmContactNode.Id));
                        if (groupMembers != null)
                        {
                            ObservableCollection<NodeBase> tempChildren = new ObservableCollection<NodeBase>();
                            foreach (var tempMember in groupMembers)
                            {
                                UserNode userTemp = new UserNode(tempMember.id, tempMember.text, tempMember.avatar, tempMember.type, tempMember.platuserid, tempMember.role, tempMember.imUserId, true);
                                userTemp.SetMemberType();
                                childlist.Add(userTemp);
                            }
                        }
                    }
                    catch (Exception es)
                    { }
                }

                if (childlist != null && childlist.Count > 0)
                {
                    bool isExistSelf = false;
                    foreach (var cl in childlist)
                    {
                        if (cl.ImUserId == temPlateUserId)
                        {
                            isExistSelf = true;
                            //判断是否是老师
                            if (RoleHelper.BTeacherRole(cl.Role))
                            {
                                SendIMReadMsg(vmContactNode.ImUserId, sycmi);
                                break;
                            }
                        }
                    }
                    if (!isExistSelf)
                    {
                        SendIMReadMsg(vmContactNode.ImUserId, sycmi);
                    }
                }
                else
                {
                    SendIMReadMsg(vmContactNode.ImUserId, sycmi);
                }
            }
        }

        private void SendIMReadMsg(string GroupId, GardaViaMessageItemViewModel sycmi)
        {
            DrariBex_Core_Log.WriteLocalLog("SendIMReadMsg", GroupId + " " + sycmi.UUID);
            var sendret = shell.ReportMessageRead(GroupId, sycmi.UUID , GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId);
            
            // Only on success is R set to 0. On failure R stays -1, so a later SendReadRecepit
            // call picks the message up again.
            if (sendret)
            {
                DrariBex_Core_Log.WriteLocalLog("SendIMReadMsg", "success"+sycmi.UUID);
                DT_MessageHistoryRecord dt = new DT_MessageHistoryRecord();
                dt.UUID = sycmi.UUID;
                DataBaseManager.AddHistoryRecordToQueue( DataType.ModifyMessageRead, dt);
                sycmi.R = 0;
            }
            else
            {
                DrariBex_Core_Log.WriteLocalLog("SendIMReadMsg", "failed"+sycmi.UUID);
            }
        }

        private readonly object LockObj = new object();

        /// <summary>
        /// The lock keeps the receipt threads started by SendReadRecepit from running this loop at
        /// the same time. Each pass takes up to 500 unread records and groups their UUIDs per user.
        /// For example, {u1:A, u2:A, u3:B} becomes A:"u1,u2" and B:"u3". Each pass then queues
        /// every record as read, sends one receipt per user, and waits 2 s. The loop ends only when
        /// the query returns nothing, so it relies on the queued read updates taking effect between
        /// passes.
        /// </summary>
        private void SendRecepitMethod()
        {
            lock (LockObj)
            {
                Dictionary<string, string> redundantlFd = new Dictionary<string, string>();

                Dictionary<string, string> nowUUID2userId = new Dictionary<string, string>();
                do
                {
                    nowUUID2userId.Clear();
                    redundantlFd = DataBaseManager.GetUnReadReceiveHistroy(XFMainConfig.GetJid(vmContactNode.ImUserId).Bare, 500);
                    if (redundantlFd != null && redundantlFd.Count > 0)
                    {
                        foreach (var item in redundantlFd)
                        {
                            // A blank UUID is left out of the receipt but is still queued as read
                            // below.
                            if (!string.IsNullOrWhiteSpace(item.Key))
                            {
                                if (nowUUID2userId.ContainsKey(item.Value))
                                {
                                    string tempStr = nowUUID2userId[item.Value];
                                    tempStr = tempStr + "," + item.Key;
                                    nowUUID2userId[item.Value] = tempStr;
                                }
                                else
                                {
                                    nowUUID2userId.Add(item.Value, item.Key);
                                }
                            }
                            DT_MessageHistoryRecord tryRecord = new DT_MessageHistoryRecord();
                            tryRecord.UUID = item.Key;
                            DataBaseManager.AddHistoryRecordToQueue(DataType.ModifyMessageRead, tryRecord);
                        }
                        foreach (var item in nowUUID2userId)
                        {
                            GardaViaMsgRecord sycsq = new GardaViaMsgRecord();
                            sycsq.userName = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName;
                            sycsq.t = 0;
                            sycsq.sys = 2;
                            sycsq.msg = item.Value;
                            if (isGroup)
                            {
                                sycsq.groupId = vmContactNode.Id;
                            }
                            SendRecord(sycsq, item.Key);
                        }
                        Thread.Sleep(2000);
                    }
                } while (redundantlFd != null && redundantlFd.Count > 0);
            }
        }

        private void SendRecord(GardaViaMsgRecord sycsq, string toUserbare)
        {
            // The send text is serialised before groupId is cleared, so only strsend carries the
            // group id. The shown text is serialised without it.
            string strsend = JsonHelper.ToJson(sycsq);

            if (isGroup)
            {
                sycsq.groupId = null;
                string strshow = JsonHelper.ToJson(sycsq);;

                // In a group the receipt goes to the user the UUIDs belong to. In a single chat
                // both targets are the contact.
                GardaViaReturnReceiptManager.Mnger.SendRecepitRecord(isGroup, strsend, strshow, "", toUserbare, XFMainConfig.GetJid(vmContactNode.ImUserId).Bare);
            }
            else
            {
                GardaViaReturnReceiptManager.Mnger.SendRecepitRecord(isGroup, strsend, strsend, "", XFMainConfig.GetJid(vmContactNode.ImUserId).Bare, XFMainConfig.GetJid(vmContactNode.ImUserId).Bare);
            }
        }

        protected void ChangeUserHeader(string obj)
        {
            if (obj.Equals(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId))
            {
                string selfheader = GetHeader(new GardaViaMessageItemViewModel() { IsSend = true }); 
                // Index 0 refreshes this user's own header, and 1 refreshes the contact's header.
                chartHelper.RefreshUserHeader(selfheader, 0);
            }
        }
        protected void ChangeFriendHeader(string id)
        {
            // Both header forms are computed even when the chat uses only one of them.
            string friendHeaderNew = GetFriendLastHeader(id, true);
            string friendHeader = GetFriendLastHeader(id, false);

            if (!isGroup)
            {
                if (id == vmContactNode.ImUserId)
                {
                    chartHelper.RefreshUserHeader(friendHeaderNew, 1); 
                }
            }
            else
            {
                chartHelper.RefreshGroupFriendHeader(friendHeaderNew, friendHeader); 
            }
        }

        private string GetFriendLastHeader(string id,bool IsNew)
        {
            string friendHeader = null;

            GardaViaUserHeaderManager drariBexUserheader = new GardaViaUserHeaderManager(XFMainConfig.GetJid(id).Bare);

            if(IsNew)
            {
                friendHeader = new Uri(drariBexUserheader.GetRelativeHeader(id)).ToString();
            }
            else
            {
                friendHeader = new Uri(drariBexUserheader.GetfriendLastHeader(id)).ToString();
            }
            return friendHeader;
        }

        public bool isHasMoreMessage(GardaViaMessageItemViewModel sycmi)
        {
            return DataBaseManager.IsHasMoreMessage(XFMainConfig.GetJid(vmContactNode.ImUserId).Bare, DateTimeConverterHelper.DateStringConvert(sycmi.DateTime), "", "");
        }

        public void ClearAllMessage(string userid)
        {
            if (userid == vmContactNode.ImUserId)
            {
                chartHelper.ClearDocument();
                try
                {
                    // The chart time goes back to the same 1970 baseline used by GetMoreMessage.
                    // Failures after the document is cleared are swallowed.
                    vmContactNode.ChartVM.CurrentTime = new DateTime(1970,1,1);
                    vmContactNode.ChartVM.Messagelist.Clear();
                    vmContactNode.ChartVM.DicAllMessagelist.Clear();
                    vmContactNode.ChartVM.CurrentMsg = "";
                    CurrentContactViewModel.CurrentContactVM.FreshCurrentContacts(vmContactNode.Name, XFMainConfig.GetJid(vmContactNode.ImUserId).Bare,
                        isGroup, vmContactNode.ChartVM.CurrentMsgTime, "", 0,null,true);
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Types "9" and "103" carrying a target uuid in extras are withdraw commands. WithdrawMsg
        /// is set to Excute before saving, so adding the same item again does not save it twice.
        /// </summary>
        private void DealWithdrawCommand(GardaViaMessageItemViewModel sycmi)
        {
            if (sycmi.Type == "9" || sycmi.Type == "103")
            {
                if (string.IsNullOrWhiteSpace(sycmi.WithdrawMsg) || !sycmi.WithdrawMsg.Equals(WithdrawInfo.Excute))
                {
                    if (sycmi.extras != null && !string.IsNullOrWhiteSpace(sycmi.extras.uuid))
                    {
                        sycmi.WithdrawMsg = WithdrawInfo.Excute;
                        sycmi.UserBare = XFMainConfig.GetJid(vmContactNode.ImUserId).Bare;
                        sycmi.GroupBare = XFMainConfig.GetJid(vmContactNode.ImUserId).Bare;
                        XMessageManager.MessageMnger.SendMsg_SaveGardaViaWithdrawHistory(sycmi);
                    }
                }
            }
        }
        
        /// <summary>
        /// A "moreMessage" placeholder only adds the button. Live messages advance
        /// ChartVM.CurrentTime before being handled. Add-more messages advance the caller's dt
        /// afterwards. A live message returning PREVIEW raises the unread count only for normal
        /// message types; any other result resets the count to 0.
        /// </summary>
        public void AddMessage(GardaViaMessageItemViewModel sycmi, bool isAddMore,ref DateTime dt)
        {
            try
            {
                if (sycmi != null && chartHelper != null)
                {
                    HrefType type = HrefType.NOTicket;

                    if (sycmi.Type == "moreMessage")
                    {
                        chartHelper.AddMoreMessage();
                        return;
                    }
                    if (ConnectStateViewModel.ConnectState.IsConnected)
                    {
                        vmContactNode.ChartVM.SendsReadedMsg(sycmi, vmContactNode.GetGroupBody());
                    }

                    if (!isAddMore)
                    {
                        // A property cannot be passed by ref, so a local copy is updated and
                        // written back.
                        DateTime tempDt = vmContactNode.ChartVM.CurrentTime;
                        SetCurrentTime(isAddMore, sycmi, ref tempDt);
                        vmContactNode.ChartVM.CurrentTime = tempDt;
                    }
                                       
                    List<NodeBase> childlist = vmContactNode.Children?.ToList();
                   
                    DealWithdrawCommand(sycmi);
                    
                    // Users with multiple identities who are not in a teacher role get a blank
                    // unread count on group messages.
                    if (isGroup && GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.isMultipleIdentities && !RoleHelper.BTeacherRole(vmContactNode.Role))
                    {
                        sycmi.UnreadCount = "";
                    }
                    
                    
                    MessageHandleBase chatSms = ChatMessageFactory.GetChatMessageHandle(sycmi, chartHelper, childlist, null);
                    chatSms.SetgroupBody(vmContactNode.GetGroupBody(), vmContactNode.GetGroupFieldId());
                    chatSms.SetHandle(isGroup, isAddMore, false, false);
                    type = chatSms.AddMessage(false);
                    if(sycmi.isRealTimeFromMyself && isGroup)
                    {
                        updateRealTimeUnReadCount(sycmi);
                    }
                    if (isAddMore)
                    {
                        SetCurrentTime(isAddMore, sycmi, ref dt);
                    }
                    else if (type == HrefType.PREVIEW)
                    {
                        if (Core.GardaVia.GardaViaMsgTypeHelper.IsNormalMsg(sycmi.Type))
                        {
                            vmContactNode.UnreadNewMessage++;
                        }
                    }
                    else
                    {
                        vmContactNode.UnreadNewMessage = 0;
                    }

                    
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "AddMessage方法错误");
            }
        }

        public void updateRealTimeUnReadCount(GardaViaMessageItemViewModel sycmi)
        {
            
            if (isGroup)
            {
                // The count refresh runs on its own thread with a one-item list, and any exception
                // is swallowed.
                Thread thUpdateUnReadCount = new Thread(new ParameterizedThreadStart((e) =>
                {
                    try
                    {
                        var msg = e as GardaViaMessageItemViewModel;
                        if (msg != null)
                        {
                            ObservableCollection<GardaViaMessageItemViewModel> tempList = new ObservableCollection<GardaViaMessageItemViewModel>();
                            tempList.Add(msg);
                            RefreshUnreadCount(tempList);
                        }
                    }
                    catch
                    {

                    }
                }));
                thUpdateUnReadCount.Start(sycmi);
            }
        }

        public override void CreateContext()
        {
            base.CreateContext();

            itemAt.Padding = new Thickness(0);
            itemAt.Click += new RoutedEventHandler(itemAt_Click);

            itemSendMessage = CreatNewMenuItem("发消息", MenuItemType.Copy, "右键发消息 (1).png", "右键发消息 (2).png", itemSendMessage_Click);
        }

        private void itemSendMessage_Click(object arg1, RoutedEventArgs arg2)
        {
            UserNode un = itemSendMessage.Tag as UserNode;
            XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(un);
        }

        private void itemAt_Click(object sender, RoutedEventArgs e)
        {
            SendBox.InsertAtUser(itemAt.Header.ToString());
            if (SendBox.radRichTextBox2 != null)
            {
                SendBox.radRichTextBox2.Focus();
            }
        }

        //点击更多消息按钮
        void GetMoreMsgMethod(string none)
        {
            GetMoreMessage();
        }
        //编辑重新发送
        void WithDrawAndEditMethod(string uuid)
        {
            if (CheckItemExist(uuid))
            {
                EditWithdrawMsg(needHandleItem.Msg);
            }
        }
        //消息重发
        void MsgReSendMethod(string uuid)
        {
            // Resend only works for messages still held in the receipt list. State, timeout flag
            // and send time are reset first, and the resend reuses the same uuid.
            if (vmContactNode.ChartVM != null && GardaViaReturnReceiptManager.Mnger.ReceiptList.ContainsKey(uuid))
            {
                var recipt = GardaViaReturnReceiptManager.Mnger.ReceiptList[uuid];
                if (recipt != null)
                {
                    recipt.ShowMessage.R = -1;

                    chartHelper.UpdateSendMsgState(uuid, -1, false);

                    recipt.IsTimeOut = false;
                    recipt.ShowMessage.R = -1;
                    recipt.SendTime = ServerTimer.Timer.CurrentTime;

                    IMSelector.Instance.SendMessage(recipt.SendMessage, uuid, recipt.ShowMessage.IsGroupMsg, GardaViaMsgTypeHelper.GetPushDesc(recipt.ShowMessage));
                }
            }
        }
        //与他聊天点击
        void CharWithHimMethod(string uuid)
        {
            if (isGroup)
            {
                var un = GetUserNode(uuid);
                XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(un);
            }
        }
        //选择用户菜单
        void ShowHeaderMenuMethod(string uuid)
        {
            if (isGroup)
            {
                var user = GetUserNode(uuid);
                if (user != null)
                    ShowHeaderMenu(user);
            }
        }

        private void ShowHeaderMenu(UserNode node)
        {
            // Existing menu items are removed, so only "@name" and the send-message item remain.
            this.ContextMenu.Items.Clear();
            itemAt.Header = "@" + node.Name;
            itemSendMessage.Tag = node;

            this.ContextMenu.Items.Add(itemAt);
            this.ContextMenu.Items.Add(itemSendMessage);

            this.ContextMenu.IsOpen = true;
        }



        /// <summary>
        /// The argument is a message uuid, and the result is that message's sender. It is null
        /// outside group views or when the message is not in memory.
        /// </summary>
        UserNode GetUserNode(string uuid)
        {
            if (contactViewType == ContactViewType.GroupHuiHua)
            {
                var msg = GetMsgByUUID(uuid);
                if (msg != null)
                {
                    return GardaViaUserManager.GardaViaMnger.GetUser(msg.UserBare, msg.UserName);
                }
            }

            return null;
        }
        //滚动到未读方法
        void ScrollToReadMethod(string uuid)
        {
            vmContactNode.UnreadNewMessage = 0;
            chartHelper.SetHrefNull();
        }



        /// <summary>
        /// This searches only the in-memory list. It is null when the chart is missing or no
        /// message matches.
        /// </summary>
        protected override GardaViaMessageItemViewModel GetMsgByUUID(string uuid)
        {
            if (vmContactNode.ChartVM != null)
            {
                return vmContactNode.ChartVM.Messagelist
                    .FirstOrDefault(p => p.UUID == uuid);
            }
            return null;
        }
    }
}
