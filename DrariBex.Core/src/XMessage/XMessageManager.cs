/*
 * Routes application-wide notifications through MVVM Light's Messenger.Default, which delivers a
 * message only to recipients registered for the same message type and an equal token. Two token
 * enums split the traffic: XMessageType for the general channel and SkyDriveMessageType for the
 * SkyDrive channel, both on the one default messenger. The generic Register, Unregister and Send
 * wrappers catch every exception, log it through DrariBex_Core_Log and return normally, so callers
 * never see a failure. Each SendMsg_ method fixes the token and the generic message type for one
 * event, and a receiver must register with exactly that type argument and token to hear it.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using DrariBex.Core.Data;
using DrariBex.Core.Node;
using DrariBex.Core.ViewModel;
using System.Drawing;
using DrariBex.Core.GardaVia;
using System.Timers;

namespace DrariBex.Core.XMessage
{
    /// <summary>
    /// XMessage的全局管理类
    ///     起到统一管理录入和发送的作用
    /// </summary>
    public class XMessageManager
    {
        /// <summary>
        /// Shared instance used by callers such as FolderModel.IsChecked. The public constructor
        /// allows other instances, but all state lives in Messenger.Default, so they behave the
        /// same.
        /// </summary>
        public static readonly XMessageManager MessageMnger = new XMessageManager();

        public XMessageManager()
        {
        }

        /// <summary>
        /// Registers action for messages of type TMessage sent with this XMessageType token. A
        /// receiver registered with a different TMessage, even a base type such as object, is not
        /// matched by Send&lt;TMessage&gt; under the messenger's default rules.
        /// </summary>
        public void XRegister<TMessage>(object recipient, XMessageType token, Action<TMessage> action)
        {
            try
            {
                Messenger.Default.Register(recipient, token, action);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "", "", true);
            }
        }

        /// <summary>
        /// Removal matches on the recipient, the token and the same action delegate that was
        /// registered. Any exception is logged, not thrown.
        /// </summary>
        public void XUnregister<TMessage>(object recipient, XMessageType token, Action<TMessage> action)
        {
            try
            {
                Messenger.Default.Unregister(recipient, token, action);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "", "", true);
            }
        }

        /// <summary>
        /// The messenger invokes matching handlers synchronously on the calling thread. An
        /// exception escaping Send, including one thrown by a handler, is logged here and
        /// swallowed.
        /// </summary>
        public void XSend<TMessage>(TMessage message, XMessageType token)
        {
            try
            {
                Messenger.Default.Send<TMessage>(message, token);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "", "", true);
            }
        }

        /// <summary>
        /// Same as XRegister but keyed by a SkyDriveMessageType token. Tokens of the two enum types
        /// never compare equal, so each channel only reaches its own registrations.
        /// </summary>
        public void SkyDriveRegister<TMessage>(object recipient, SkyDriveMessageType token, Action<TMessage> action)
        {
            try
            {
                Messenger.Default.Register(recipient, token, action);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "", "", true);
            }
        }

        public void SkyDriveUnregister<TMessage>(object recipient, SkyDriveMessageType token, Action<TMessage> action)
        {
            try
            {
                Messenger.Default.Unregister(recipient, token, action);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "", "", true);
            }
        }

        public void SkyDriveSend<TMessage>(TMessage message, SkyDriveMessageType token)
        {
            try
            {
                Messenger.Default.Send<TMessage>(message, token);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "", "", true);
            }
        }

        /// <param name="strNorrolixUrl">登录得到的云平台地址（MainViewModel 据此保存学校基础配置）</param>
        public void SendMsg_XNTHttpLoginOK(string strNorrolixUrl = "")
        {
            // The URL travels in NotificationMessage.Notification, so receivers must register for
            // NotificationMessage on XNTHTTPLOGINOK.
            XSend(new NotificationMessage(strNorrolixUrl), XMessageType.XNTHTTPLOGINOK);
        }

        public void SendMsg_GetOrgChartFailed(string strMsg)
        {
            XSend(new NotificationMessage(strMsg), XMessageType.GET_XNT_ORGCHART_FAILED);
        }

        public void SendMsg_XMPPOnLogin(string strMsg)
        {
            // The payload is a plain string, unlike the NotificationMessage payloads of the two
            // methods above, so receivers register for string.
            XSend<string>(strMsg, XMessageType.SendMsg_XMPPOnLogin);
        }

        public void SendMsg_ChangedUser(object obj = null)
        {
            // Sent as object, so the null default still reaches receivers registered for object on
            // this token.
            XSend<object>(obj, XMessageType.ChangedUser_MSG);
        }

        public void SendMsg_ChangedIdentify(object obj)
        {
            XSend<object>(obj, XMessageType.ChangedIdentity_MSG);
        }

        public void SendMsg_ChangedIMPasswaySuc(int obj)
        {
            // int payload; only receivers registered for int on this token are called.
            XSend<int>(obj, XMessageType.ChangedIMPassway_SUC_MSG);
        }

        public void SendMsg_CloseReconnectTimer(object obj = null)
        {
            XSend<object>(obj, XMessageType.Close_ReconnectTimer);
        }

        public void SendMsg_SetCurrentSelectedItem(string strItemHeader)
        {
            // Travels on the SkyDrive channel as a NotificationMessage whose Notification is the
            // header text.
            SkyDriveSend(new NotificationMessage(strItemHeader), SkyDriveMessageType.SetCurrentSelectedItem);
        }

        public void SendMsg_SetSkyDriveBusy(bool busy)
        {
            // The flag is sent as text: true becomes "True" and false becomes "False" in
            // Notification, so receivers must parse it back.
            SkyDriveSend(new NotificationMessage(busy.ToString()), SkyDriveMessageType.SetSkydirveBusy);
        }

        public void SendMsg_SetUploadBusy(bool busy)
        {
            // Uses the same text encoding of the flag as SendMsg_SetSkyDriveBusy, but on the
            // general XMessageType channel.
            XSend<NotificationMessage>(new NotificationMessage(busy.ToString()), XMessageType.SetUploadBusy);
        }

        public void SendMsg_ClearNotifyMessage(object chartObj)
        {
            // chartObj travels as the NotificationMessage's Sender, not as its Notification text.
            XSend<NotificationMessage>(new NotificationMessage(chartObj, ""), XMessageType.ClearNotifyMessage);
        }

        public void SendMsg_ChangeUserHeader(string strUserBare)
        {
            // The user, friend and group header-change messages share a string payload and differ
            // only by token.
            XSend<string>(strUserBare, XMessageType.ChangedUserHeaderMsg);
        }
        public void SendMsg_ChangeFriendHeader(string strUserBare)
        {
            XSend<string>(strUserBare, XMessageType.ChangedFriendHeaderMsg);
        }

        public void SendMsg_ChangeGroupHeader(string strUserBare)
        {
            XSend<string>(strUserBare, XMessageType.ChangedGroupHeaderMsg);
        }

        public void SendMsg_ChangeNotifyIcon(string strCurrentUrl)
        {
            XSend<string>(strCurrentUrl, XMessageType.ChangedNotifyIconMsg);
        }

        public void SendMsg_FileItemCheckedAll(bool bchecked)
        {
            // bool payload on the SkyDrive channel; FolderModel.IsChecked sends false here on
            // every write.
            SkyDriveSend<bool>(bchecked, SkyDriveMessageType.FileItemCheckedAllMsg);
        }

        public void SendMsg_SaveGardaViaHistory(GardaViaMessageItemViewModel msg)
        {
            XSend<GardaViaMessageItemViewModel>(msg, XMessageType.SaveGardaViaHistoryMsg);
        }

        public void SendMsg_SaveGardaViaWithdrawHistory(GardaViaMessageItemViewModel msg)
        {
            XSend<GardaViaMessageItemViewModel>(msg, XMessageType.SaveGardaViaWithdrawHistoryMsg);
        }

        public void SendMsg_GetNewCheckMsg(object obj)
        {
            XSend<object>(obj, XMessageType.GetNewCheckMsg);
        }

        public void SendMsg_AddCheckMsgCount(object obj)
        {
            XSend<object>(obj, XMessageType.AddCheckMsgCount);
        }

        public void SendMsg_AddMessageCenterCount(int obj)
        {
            XSend<int>(obj, XMessageType.AddMessageCenterCount);
        }

        public void SendMsg_AddIdentityCount(string obj)
        {
            XSend<string>(obj, XMessageType.AddIdentityCount);
        }

        public void SendMsg_GetGroupNewCheckMsg(string str)
        {
            XSend<string>(str, XMessageType.GetGroupNewCheckMsg);
        }

        public void SendMsg_AnchorToCheckMsg(object obj)
        {
            XSend<object>(obj, XMessageType.AnchorToCheckMsg);
        }

        public void SendMsg_AddFriendNoOriganization(object obj)
        {
            XSend<object>(obj, XMessageType.AddFriendNoOriganization);
        }

        public void SendMsg_CloseCheckTipMsg(object obj)
        {
            XSend<object>(obj, XMessageType.CloseCheckTipMsg);
        }

        public void SendMsg_MinimumWindowsMsg(object obj)
        {
            XSend<object>(obj, XMessageType.MinimumWindowsMsg);
        }

        public void SendMsg_At_MsgToBalloonTip(object obj)
        {
        }

        /// <summary>
        /// 双击文件系统项目，添加到对应当前目录
        /// </summary>
        public void SendMsg_AddItemToSkyDriveCurrentPage(NewFileFolderRecord record)
        {
            // Reaches SkyDrive-channel receivers registered for NewFileFolderRecord.
            // SendMsg_ShowShareAfterUpload sends the same type under a different token.
            SkyDriveSend<NewFileFolderRecord>(record, SkyDriveMessageType.AddItemToSkyDriveCurrentPage);
        }

        public void SendMsg_ShowShareAfterUpload(NewFileFolderRecord record)
        {
            SkyDriveSend<NewFileFolderRecord>(record, SkyDriveMessageType.ShowShareAfterUpload);
        }
        public void SendMsg_CreateGroupComplate(CreateGroupComplateRecord record)
        {
            // Same record type as SendMsg_AddGroupMemberComplate; only the token tells the two
            // events apart.
            XSend<CreateGroupComplateRecord>(record, XMessageType.CreateGroupComplate);
        }
        public void SendMsg_AddGroupMemberComplate(CreateGroupComplateRecord record)
        {
            XSend<CreateGroupComplateRecord>(record, XMessageType.AddGroupMemberComplate);
        }

        /// <summary>
        /// 创建临时群组
        /// </summary>
        public void SendMsg_AddTempGroup(GroupNode groupNode)
        {
            XSend<GroupNode>(groupNode, XMessageType.AddTempGroup);
        }

        /// <summary>
        /// 个人中心班级可见设置
        /// </summary>
        public void SendMsg_ChangeMyClassVisibility(string str)
        {
            XSend<string>(str, XMessageType.ChangeMyClassVisibility);
        }
        /// <summary>
        /// 删除群组
        /// </summary>
        public void SendMsg_RemoveGroup(string groupId)
        {
            // TMessage is inferred as string from groupId.
            XSend(groupId, XMessageType.RemoveGroup);
        }

        /// <summary>
        /// 将数据发送给Header
        /// </summary>
        public void SendMsg_SendGroupNotice(GardaViaGroupNoticeRecord record)
        {
            // Sent only when IMSelector's current passway equals the one enum value checked here.
            // For any other passway the record is dropped and no message is sent.
            if (IMSelector.Instance.isIM == IMPassway.Tigase)
            {
                XSend(record, XMessageType.SendGroupNotice);
            }
        }

        public void SendMsg_ShowFriendNotice(params object[] obj)
        {
            // The params array is the payload, so receivers register for object[]. A call with no
            // arguments sends an empty array, and passing a single object[] sends that array
            // itself.
            XSend<object[]>(obj, XMessageType.ShowFriendNotice);
        }

        public void SendMsg_IsOrg(bool IsOrg)
        {
            XSend<bool>(IsOrg, XMessageType.IsOrg);
        }

        public void SendMsg_RefreshOrg(bool IsOrg)
        {
            // The bool argument is forwarded unchanged. SendMsg_RefreshOrg and
            // SendMsg_RefreshFriendList send the same bool payload under separate tokens.
            XSend<bool>(IsOrg, XMessageType.RefreshOrg);
        }

        public void SendMsg_RefreshFriendList(bool IsOrg)
        {
            XSend<bool>(IsOrg, XMessageType.RefreshFrindList);
        }

        public void SendMsg_CloseContactSession(object obj)
        {
            XSend<object>(obj, XMessageType.CloseContactSession);
        }

        //发送判断告诉对方自己是否在线
        public void SendMsg_JudgeIfMyself(object obj)
        {
            XSend<object>(obj, XMessageType.JudgeIfMySelf);
        }

        //通知view打开相应的聊天窗口（主要是个人中心点击通知聊天，通知联系人列表）
        public void SendMsg_OpenChartView(object obj)
        {
            XSend<object>(obj, XMessageType.OpenChartView);
        }

        //通知view打开相应的Appview
        public void SendMsg_OpenAppView(object obj)
        {
            XSend<object>(obj, XMessageType.OpenAppView);
        }

        public void SendMsg_RemoveRecentlyContact(object obj)
        {
            XSend<object>(obj, XMessageType.RemoveRecentlyContact);
        }

        public void SendMsg_OpenInfoView(NodeBase obj)
        {
            XSend<NodeBase>(obj, XMessageType.OpenInfoView);
        }

        //是否发送了回执
        public void SendMsg_ReturnReceiptState(SendMsgReturnReceiptState obj)
        {
            // Return-receipt and withdraw states both send SendMsgReturnReceiptState and are told
            // apart only by token.
            XSend<SendMsgReturnReceiptState>(obj, XMessageType.SendMsg_ReturnReceiptState);
        }

        //是否发送了撤回
        public void SendMsg_WithDrawState(SendMsgReturnReceiptState obj)
        {
            XSend<SendMsgReturnReceiptState>(obj, XMessageType.SendMsg_WithdrawState);
        }

        public void SendMsg_ClearMessage(string obj)
        {
            XSend<string>(obj, XMessageType.SendMsg_ClearMessage);
        }

        public void SendMsg_SyncMessage(string obj)
        {
            XSend<string>(obj, XMessageType.SyncIMMessage);
        }

        //判断是环信还是im
        public void SendMsg_JudgeImPassway(object obj)
        {
            XSend<object>(obj, XMessageType.JudgeImPassway);
        }

        public void SendMsg_GetReceipt(GardaViaReturnReceiptViewModel obj)
        {
            XSend<GardaViaReturnReceiptViewModel>(obj, XMessageType.SendMsg_GetReceipt);
        }

        public void SendMsg_ChangedHuihuaState(bool bOpenOrClose)
        {
            XSend<bool>(bOpenOrClose, XMessageType.ChangedHuihuaState);
        }

        public void SendMsg_GetImageCapture(Bitmap bm)
        {
            // The Bitmap reference itself is handed to every receiver, so all of them share one
            // instance.
            XSend<Bitmap>(bm, XMessageType.GetImageCapture);
        }

        public void SendMsg_SystemSettingChanged(object obj)
        {
            XSend<object>(obj, XMessageType.SystemSettingChanged);
        }

        public void SendMsg_SendGetRemoteRequestMessage(UserNode user)
        {
            XSend<UserNode>(user, XMessageType.GetRemoteRequestMessage);
        }

        public void SendMsg_InitRemoteHandle(string user)
        {
            XSend<string>(user, XMessageType.InitRemoteHandle);
        }

        public void SendMsg_ChangedMainView(int maintype)
        {
            XSend<int>(maintype, XMessageType.ChangedMainView);
        }
        public void SendMsg_GoToLoginWnd(string msg)
        {
            XSend<string>(msg, XMessageType.GoToLoginWnd);
        }

        /// <summary>
        /// 添加应用到默认分类
        /// </summary>
        public void SendMsg_AddAppToDefultType(object obj)
        {
            XSend<object>(obj, XMessageType.AddAppToDefaultType);
        }

        public void SendMsg_OpenMyApp(string appId)
        {
            XSend<string>(appId, XMessageType.OpenMyApp);
        }

        public void SendMsg_OpenMessagePopupMsg(object obj)
        {
            XSend<object>(obj, XMessageType.OpenMessagePopupMsg);
        }

        public void SendMsg_OpenMsgCenter()
        {
            // The explicit object type argument decides which receivers get the null payload:
            // those registered for object on OpenMsgCenter.
            XSend<object>(null, XMessageType.OpenMsgCenter);
        }
        public void SendMsg_OpenWorkNotice()
        {
            XSend<object>(null, XMessageType.OpenWorkNotice);
        }
        public void SendMsg_OpenAppNotice(string appId)
        {
            XSend<string>(appId, XMessageType.OpenAppNotice);
        }
        public void SendMsg_OpenMsgNotice(string appId)
        {
            XSend<string>(appId, XMessageType.OpenMsgNotice);
        }
        public void SendMsg_ShowNewNoticeMsg(bool isShow)
        {
            XSend<bool>(isShow, XMessageType.ShowNewNoticeMsg);
        }
        public void SendMsg_SyncChartRecord()
        {
            // null sent as string, so only receivers registered for string on SyncChartRecord are
            // called.
            XSend<string>(null, XMessageType.SyncChartRecord);
        }

        public void SendMsg_SyncChartRecordSenven(Object item)
        {
            // The item is passed as object, so receivers register for object whatever its runtime
            // type.
            XSend<Object>(item, XMessageType.SyncChartSevenRecord);
        }
        public void SendMsg_SyncIMRecord()
        {
            XSend<string>(null, XMessageType.SyncIMRecord);
        }
        public void SendMsg_SyncGetOrg()
        {
            // The payload is always true.
            XSend<bool>(true, XMessageType.SyncGetOrg);
        }

        public void SendMsg_FreshChartMsg()
        {
            XSend<object>(null, XMessageType.FreshChartMsg);
        }
        public void SendMsg_ForbiddenMsg(string id)
        {
            XSend<string>(id, XMessageType.ForbiddenMsg);
        }
        public void SendMsg_RefreshUnreadCount(string id)
        {
            XSend<string>(id, XMessageType.RefreshUnreadCount);
        }

        public void SendMsg_CheckUpdateMsg(string strMsg)
        {
            XSend<string>(strMsg, XMessageType.CheckUpdateMsg);
        }

        public void SendMsg_GARDAVEXChangeView(bool bloginview)
        {
            XSend<bool>(bloginview, XMessageType.GARDAVEXChangView);
        }

        public void SendMsg_RefreshAblum(string groupIdfieldID)
        {
            XSend<string>(groupIdfieldID, XMessageType.RefreshAblum);
        }

        public void SendMsg_RefreshUserCount(string strType)
        {
            XSend<string>(strType, XMessageType.UserCountUpdate);
        }
        /// <summary>
        /// 开通自定义表情后，更新下载tab列表的状态
        /// </summary>
        /// <param name="faceName"></param>
        public void SendMsg_RefreshDiyFace(string faceName)
        {
            XSend<string>(faceName, XMessageType.RefreshDiyFace);
        }
        /// <summary>
        /// 开通群组接收公告
        /// </summary>
        public void SendMsg_ReceiveGroupNotice(string groupNoticeInfo)
        {
            // TMessage is inferred as string from groupNoticeInfo.
            XSend(groupNoticeInfo, XMessageType.ReceiveGroupNotice);
        }
        public void SendMsg_HistoryDeleteRecord(string uuid)
        {
            XSend(uuid, XMessageType.HistroyDeleteRecord);
        }
        /// <summary>
        /// 消息中心
        /// </summary>
        public void SendMsg_FileUploadSuccess(object item)
        {
            // TMessage is inferred as object from the parameter's declared type, so receivers must
            // register for object even when item is a more specific type.
            XSend(item, XMessageType.FileUploadSuccess);
        }
    }
}
