/*
 * Serves as the application-wide view model: it switches between the login and main views and
 * reacts to messages posted through an XFMessageManager, covering login success, user and identity
 * changes, forced logout, saving and syncing chat history, and opening chat, profile,
 * message-centre and notice views. The constructor registers the handlers, so the static MainVM
 * instance keeps receiving them. After a login message, SetBaseSetting stores school settings
 * built from the platform URL and the login's pcXxConfig, and InitData then runs on a background
 * thread to open the database, load contacts and log in to the IM channel. Identity switching runs
 * on its own thread and replaces the shared login info only after the remote login succeeds;
 * otherwise DealChangeIdentityFail restores the previous selection. Much of the work reads or
 * writes shared singletons such as GardaViaUserManager, SettingsFactory and DataBaseManager, and
 * UI changes are posted to the dispatcher.
 */
using MeldeVel.IM;
using MeldeVel.Model;
using MeldeVel.Work;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using DrariBex.Common;
using DrariBex.Common.Helper;
using DrariBex.Common.TipWindow;
using DrariBex.Common.ToastNotification;
using DrariBex.Contacts;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.Node;
using DrariBex.Core.Search;
using DrariBex.Core.SystemSetting;
using DrariBex.Core.GardaVia;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.XMessage;
using DrariBex.CustomizationReourses;
using DrariBex.Header.ViewModel;
using DrariBex.History;
using DrariBex.Login.ViewModel;
using DrariBex.QuickLink.ViewModel;
using DrariBex.ResourceDictionary;
using DrariBex.GardaVia;
using DrariBex.SysMenu;
using DrariBex.SysMenu.ViewModel;


namespace MeldeVel.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared instance that other code reaches through MainVM. Because the constructor
        /// registers message handlers, each extra instance created with the public constructor
        /// would register its own set.
        /// </summary>
        public static readonly MainViewModel MainVM = new MainViewModel();

        public MainViewModel()
        {
            // Runs before anything else, so the handlers are in place as soon as the instance
            // exists.
            InitAndRegisterMessage();
        }

        public enum ControlPageType
        {
            MessagePage, ContactPage, AppPage, CefPage
        }

        #region 属性
        /// <summary>
        /// Holds the message registrations made in InitAndRegisterMessage, using this instance as
        /// the recipient.
        /// </summary>
        public XFMessageManager MessageManager = new XFMessageManager();
        private MainViewType mainViewType;
        public MainViewType MainViewType
        {
            get { return mainViewType; }
            // Besides notifying bindings, the setter tells other components about the view change
            // and turns screenshots on only for MainView. Any other view value, LoginView
            // included, sends false and disables screenshots.
            set
            {
                mainViewType = value;
                this.RaisePropertyChanged("MainViewType");
                if (mainViewType == MainViewType.MainView)
                {
                    XMessageManager.MessageMnger.SendMsg_GARDAVEXChangeView(true);
                    ScreenShotMnger.IsEnable = true;
                }
                else
                {
                    XMessageManager.MessageMnger.SendMsg_GARDAVEXChangeView(false);
                    ScreenShotMnger.IsEnable = false;                    
                }
            }
        }

        /// <summary>
        /// Set to true while ChangedIdentity runs and reset in its finally block, so a failed
        /// switch still clears it.
        /// </summary>
        private bool isBusy = false;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                isBusy = value;
                this.RaisePropertyChanged("IsBusy");
            }
        }

        private bool canDrag = true;
        public bool CanDrag
        {
            get
            {
                return canDrag;
            }
            set
            {
                canDrag = value;
                this.RaisePropertyChanged("CanDrag");
            }
        }

        private ControlPageType currentControlPage;
        public ControlPageType CurrentControlPage
        {
            get
            {
                return currentControlPage;
            }
            set
            {
                currentControlPage = value;
            }
        }

        /// <summary>
        /// 头文件搜索列表
        /// </summary>
        private ObservableCollection<SearchItemModel> _SearchItems = new ObservableCollection<SearchItemModel>();
        /// <summary>
        /// 头文件搜索列表
        /// </summary>
        public ObservableCollection<SearchItemModel> SearchItems
        {
            get
            {
                return _SearchItems;
            }

            set
            {                
                _SearchItems = value;
                this.RaisePropertyChanged("SearchItems");
            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// Maps each XMessageType to its handler here. A type listed twice would register a second
        /// handler for the same message.
        /// </summary>
        private void InitAndRegisterMessage()
        {
            #region 消息注册

            // The login-OK notification carries the platform URL in its Notification text, which
            // On_HttpLoginOK passes to SetBaseSetting.
            MessageManager.AddMessage<NotificationMessage>(this, XMessageType.HttpLoginOK, On_HttpLoginOK);
            //改变用户
            MessageManager.AddMessage<object>(this, XMessageType.ChangedUser, On_ChangedUser);
            //改变身份
            MessageManager.AddMessage<object>(this, XMessageType.ChangedIdentity, On_ChangedIdentity);


            // The payload is the integer value of a MainViewType. ChangedMainView ignores values
            // other than LoginView and MainView.
            MessageManager.AddMessage<int>(this, XMessageType.ChangedMainView, ChangedMainView);
            MessageManager.AddMessage<string>(this, XMessageType.GoToLogin, GoToLogin);
            MessageManager.AddMessage<object>(this, XMessageType.Close_ReconnectTimer,Close_ReconnectTimer);
            //聊天记录存入本地数据库、同步服务器上的聊天记录
            MessageManager.AddMessage<GardaViaMessageItemViewModel>(this, XMessageType.SaveGardaViaHistoryMsg, SaveGardaViaHistory);
            MessageManager.AddMessage<GardaViaMessageItemViewModel>(this, XMessageType.SaveGardaViaWithdrawHistoryMsg, SaveGardaViaWithdrawHistory);
            MessageManager.AddMessage<object>(this, XMessageType.SyncChartSevenRecord, SyncChartSevenRecord);
            MessageManager.AddMessage<string>(this, XMessageType.SyncIMMessage, SyncIMMessage);
            MessageManager.AddMessage<object>(this, XMessageType.RemoveRecentlyContact, RemoveRecentlyContact);
            //打开与联系人（或群）的聊天窗口
            MessageManager.AddMessage<object>(this, XMessageType.JudgeIfMySelf, JudgeIfMySelf);
            //查看联系人资料
            MessageManager.AddMessage<NodeBase>(this, XMessageType.OpenInfoView, OpenInfoView);
            //打开消息中心、工作通知
            MessageManager.AddMessage<object>(this, XMessageType.OpenMsgCenter, OpenMsgCenter);
            MessageManager.AddMessage<object>(this, XMessageType.OpenWorkNotice, OpenWorkNotice);
            #endregion
        }

        /// <summary>
        /// Each call builds a new MsgCenterCtrl and shows it in a fresh popup. The message payload
        /// is not used.
        /// </summary>
        private void OpenMsgCenter(object obj)
        {
            ShowView(new DrariBex.SysMenu.View.MsgCenterCtrl());
        }

        private void OpenWorkNotice(object obj)
        {
            ShowView(new WorkNoticeUserControl());
        }

        /// <summary>
        /// 在弹出层中显示一个视图（消息中心、工作通知、其他身份）
        /// </summary>
        public void ShowView(FrameworkElement view)
        {
            HostPopup hostPopup = new HostPopup();
            hostPopup.InitChild(view);
            hostPopup.ShowHost();
        }

        /// <summary>
        /// 打开的聊天窗口（以联系人或群地址为键）
        /// </summary>
        private readonly Dictionary<string, Window> chartWindows = new Dictionary<string, Window>();

        /// <summary>
        /// 在弹出层中显示联系人资料
        /// </summary>
        private void OpenInfoView(NodeBase node)
        {
            UserNode user = node as UserNode;
            if (user == null)
            {
                return;
            }
            HostPopup hostPopup = new HostPopup();
            DrariBex.Contacts.Info.UserInfo userinfo = new DrariBex.Contacts.Info.UserInfo();
            // The second argument is passed as false. Its meaning is set inside UserInfo.InitData.
            userinfo.InitData(user, false);
            hostPopup.InitChild(userinfo);
            hostPopup.ShowHost();
        }

        /// <summary>
        /// 判断是否是自己：是自己不打开聊天；否则打开与该联系人（或群）的聊天窗口，已打开的移到最前
        /// </summary>
        /// <param name="obj">联系人（UserNode）或群（GroupNode）</param>
        private void JudgeIfMySelf(object obj)
        {
            // A null or non-contact payload does nothing. The self-check applies only to users
            // whose Id equals the logged-in userId, so a group always opens.
            ContactNodeBase node = obj as ContactNodeBase;
            if (node == null || (node is UserNode && node.Id == GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId))
            {
                return;
            }
            // The bare JID is the dictionary key. Two nodes that resolve to the same bare JID
            // share one window.
            string bare = XFMainConfig.GetJid(node.ImUserId).Bare;
            Window window;
            if (!chartWindows.TryGetValue(bare, out window))
            {
                // Group nodes get the group chat view and every other contact gets the person
                // view. The node becomes the view's DataContext.
                ContactCharBase view = node is GroupNode ? (ContactCharBase)new GardaViaGroupHuihuaView() : new GardaViaPersonHuihuaView();
                view.DataContext = node;
                window = new Window { Title = node.Name, Content = view, Width = 800, Height = 600 };
                // The handler captures bare, so closing the window removes exactly the entry added
                // here. On_ChangedUser relies on this when it closes all chat windows.
                window.Closed += (s, e) => chartWindows.Remove(bare);
                chartWindows.Add(bare, window);
                window.Show();
            }
            // Also runs right after Show for a new window. For an existing window it brings that
            // window to the front.
            window.Activate();
        }

        /// <summary>
        /// 消息（发出的、状态改变的、撤回的）存入本地聊天记录，以对方（或群）地址为会话
        /// </summary>
        /// <param name="item"></param>
        private void SaveGardaViaHistory(GardaViaMessageItemViewModel item)
        {
            DT_MessageHistoryRecord dt = new DT_MessageHistoryRecord();
            dt.UUID = item.UUID;
            dt.UserBare = item.UserBare;
            // The conversation key is the group's bare address only when the item is a group
            // message and GroupBare is non-empty. In every other case it is the sender's UserBare.
            // Example: a group item with GroupBare g and UserBare u is stored under g.
            dt.ToUserBare = item.IsGroupMsg && !string.IsNullOrEmpty(item.GroupBare) ? item.GroupBare : item.UserBare;
            // For group messages GroupId repeats the conversation key. That can be UserBare when
            // GroupBare was empty. Person messages get null.
            dt.GroupId = item.IsGroupMsg ? dt.ToUserBare : null;
            dt.IsSend = item.IsSend;
            dt.IsDirectory = item.IsDirectory;
            dt.LocalPath = item.LocalFilePath;
            dt.Message = item.Message;
            dt.MessageType = item.Type;
            dt.Msg = item.MessageJson;
            dt.OfflineFile = item.OfflineFileId;
            dt.R = item.R;
            // Converts the item's date string with DateStringConvert before storing it as the
            // received timestamp.
            dt.ReceivedTimestamp = DateTimeConverterHelper.DateStringConvert(item.DateTime);
            dt.ShareResult = item.ShareResult;
            dt.WithdrawMsg = item.WithdrawMsg;
            DataBaseManager.AddHistoryRecordToQueue(DataType.AddToNormalMessage, dt);
        }

        /// <summary>
        /// 保存撤回命令，并把被撤回的消息（extras.uuid）标为已撤回
        /// </summary>
        private void SaveGardaViaWithdrawHistory(GardaViaMessageItemViewModel item)
        {
            SaveGardaViaHistory(item);
            DataBaseManager.MarkMessageWithdrawn(item.UserBare, item.extras);
        }

        /// <summary>
        /// 同步与某人（或群）最近7天的聊天记录
        /// </summary>
        /// <param name="obj">ChartRecordItem</param>
        private void SyncChartSevenRecord(object obj)
        {
            ChartRecordItem item = obj as ChartRecordItem;
            if (item != null)
            {
                SyncLast7DaysRecord(item.msg_id, item.isGroup);
            }
        }

        /// <summary>
        /// 聊天记录窗口的立即同步
        /// </summary>
        /// <param name="param">“id,类型”，类型1为人，2为群</param>
        private void SyncIMMessage(string param)
        {
            string[] args = param.Split(',');
            SyncLast7DaysRecord(args[0], args.Length > 1 && args[1] == "2");
        }

        /// <summary>
        /// 取服务器上最近7天（漫游设置为其他天数时按日期取这些天；都在上次同步之后）的聊天记录写入本地数据库，撤回的删除
        /// </summary>
        private void SyncLast7DaysRecord(string toId, bool isGroup)
        {
            string bare = XFMainConfig.GetJid(toId).Bare;
            // A group is looked up only for group syncs. If the lookup fails, uid falls back to
            // the logged-in userId just as for a person.
            GroupNode group = isGroup ? GardaViaUserManager.GardaViaMnger.GetGroup(bare) : null;
            string uid = group != null ? group.GetRealUserId() : GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId;
            long syncTime;
            long.TryParse(DataBaseManager.GetSettingByKey("UpdateTime_" + bare), out syncTime);
            // Read before the request and saved as the new sync mark, so messages that arrive
            // during the request fall inside the next window.
            long updateTime = DateTimeConverterHelper.GetDateTimeTicks(ServerTimer.Timer.CurrentTime);
            SyncChartRecordMsg data;
            // With the roaming setting at exactly 7, the recent-record call is used with only the
            // last sync time. Any other value uses the date-range call.
            int days = XntSystemSetting.SysSetting.RoamingCfg.RoamingTime;
            FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
            // In the date-range call the start is the later of the last sync and now minus days,
            // and it asks for page 1 with up to 5000 records. Example: days 30 and a last sync 3
            // days ago starts 3 days ago, while a first sync (0) starts 30 days ago.
            bool ok = days == 7 ? proxy.SyncRecentRecord(uid, toId, isGroup ? "group" : "friend", "", syncTime, out data)
                : proxy.GetCharRecordsByDate(uid, toId, isGroup ? "group" : "friend", Math.Max(syncTime, DateTimeConverterHelper.GetDateTimeTicks(ServerTimer.Timer.CurrentTime.AddDays(-days))), updateTime, 1, 5000, out data);
            // A failed call or an empty payload returns before anything is written, so the stored
            // sync mark stays unchanged and the next sync retries the same window.
            if (!ok || data == null || data.list == null)
            {
                return;
            }
            List<DT_MessageHistoryRecord> addList = new List<DT_MessageHistoryRecord>();
            List<DT_MessageHistoryRecord> deleteList = new List<DT_MessageHistoryRecord>();
            foreach (SyncChartRecordItem history_record in data.list)
            {
                //群消息json后面附带额外字串
                string recordJson = isGroup && history_record.msg.Contains("[$#") ? history_record.msg.Substring(0, history_record.msg.LastIndexOf("[$#")) : history_record.msg;
                GardaViaMsgRecord record = JsonHelper.FromJson<GardaViaMsgRecord>(recordJson);
                // scrq is a count of seconds added to 1970-01-01. The result is then shifted by a
                // fixed eight hours before it is formatted for the database.
                string scrq = DateTimeConverterHelper.DataBaseTimeFormate(new DateTime(1970, 1, 1).AddSeconds(history_record.scrq).AddHours(8));
                // Compares the sender id with the IM user id rather than userId, because fid is an
                // IM-side id.
                bool isSelfMsg = history_record.fid.ToString() == GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId;
                // In a group the record is attributed to the sender's bare JID. In a person chat
                // it is always the peer's bare JID, including for messages sent by the current
                // user.
                string myJid = isGroup ? XFMainConfig.GetJid(history_record.fid.ToString()).Bare : bare;
                DT_MessageHistoryRecord dt = DrariBex.Core.Helpers.RecordConvertHelper.SycmrToDTRecord(record, scrq, isSelfMsg, myJid, history_record.name, history_record.msg_id, isGroup, bare, recordJson, null);
                // Records that the conversion helper returns as null are skipped without being
                // counted.
                if (dt != null)
                {
                    // A system record whose extras type is Withdraw goes to the delete list. Every
                    // other record, system or not, goes to the insert-or-update list.
                    bool isWithdraw = record.sys == 1 && record.extras != null && record.extras.sysType == GardaViaSysType.Withdraw;
                    (isWithdraw ? deleteList : addList).Add(dt);
                }
            }
            // A single batch call applies the inserts and deletes for this conversation and stores
            // updateTime as its new sync mark.
            DataBaseManager.BatchInsertOrUpdateMessageHistory(addList, deleteList, bare, updateTime.ToString());
        }

        /// <summary>
        /// 删除好友、退出或解散群后从最近联系人中移除
        /// </summary>
        /// <param name="obj">联系人（或群）</param>
        private void RemoveRecentlyContact(object obj)
        {
            NodeBase node = obj as NodeBase;
            if (node != null)
            {
                CurrentContactViewModel.CurrentContactVM.RemoveCurrentContacts(XFMainConfig.GetJid(node.ImUserId).Bare, node is GroupNode ? ContactType.GardaViaGroup : ContactType.GardaViaPerson, true);
            }
        }

        /// <summary>
        /// 改变界面请求
        /// </summary>
        /// <param name="iMainType"></param>
        private void ChangedMainView(int iMainType)
        {
            if (iMainType == (int)MainViewType.LoginView)
            {
                MainViewType = MainViewType.LoginView;
            }
            else if (iMainType == (int)MainViewType.MainView)
            {
                MainViewType = MainViewType.MainView;
            }
        }

        /// <summary>
        /// 强制回登陆界面
        /// </summary>
        /// <param name="msg"></param>
        private void GoToLogin(string msg)
        {
            MainViewType = MainViewType.LoginView;

            // A null, empty or whitespace reason is replaced with the default forced-offline text
            // before it is sent.
            if (string.IsNullOrWhiteSpace(msg))
            {
                msg = "强制下线";
            }

            XMessageManager.MessageMnger.SendMsg_GetOrgChartFailed(msg);
            // Hides the tray icon before the data is cleared.
            NotifyIconViewModel.NotifyVM.Visible = Visibility.Collapsed;
           

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                GardaViaUserManager.GardaViaMnger.ClearDataWhenChangeUser();
                CurrentContactViewModel.CurrentContactVM.Cleanup();

                if (NotifyIconViewModel.NotifyVM.MsgItems != null)
                {
                    NotifyIconViewModel.NotifyVM.MsgItems.Clear();
                }
            }));
        }

        /// <summary>
        /// 关闭重连尝试计时器
        /// </summary>
        /// <param name="obj"></param>
        private void Close_ReconnectTimer(object obj)
        {
            if (IMSelector.Instance.isIM == IMPassway.Gardavia)
            {
                GardaViaXMPPClient.Client.ClearLoginData();
            }
            ConnectStateTimerModel.timer.StopTimer();
        }
        /// <summary>
        /// 改变用户
        /// </summary>
        /// <param name="notifymsg"></param>
        private void On_ChangedUser(object notifymsg)
        {
            // Passes both clients' ChangeUser methods. IMSelector decides which one applies.
            IMSelector.Instance.ChangeUser(
                TIMClient.Instance.ChangeUser, 
                GardaviaXMPPClient.Instance.ChangeUser);

            if (SearchItems != null)
            {
                SearchItems.Clear();
            }

            // Sends the same failure message used for logout, with a switch-user reason.
            XMessageManager.MessageMnger.SendMsg_GetOrgChartFailed("切换用户");
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                FrameworkElementEx.CloseChildWindow();
                // Iterates over a copy because each window's Closed handler removes its own entry
                // from chartWindows, and changing the dictionary during direct enumeration would
                // throw.
                foreach (Window window in chartWindows.Values.ToList())
                {
                    window.Close();
                }
                //停止下载应用的下载
                if (MoreAppViewModel.MoreApp.DownLoadAppList != null && MoreAppViewModel.MoreApp.DownLoadAppList.Count > 0)
                {
                    List<AppDownLoadStoreViewModel> downloadlist = new List<AppDownLoadStoreViewModel>();
                    foreach (var model in MoreAppViewModel.MoreApp.DownLoadAppList)
                    {
                        if (model.AppItem != null && model.AppItem.IsDownLoading)
                        {
                            // Cleared before StopDownLoad is called, so the item no longer reports
                            // downloading while it is being stopped.
                            model.AppItem.IsDownLoading = false;
                            
                            downloadlist.Add(model);                            
                        }
                    }
                    if (downloadlist != null && downloadlist.Count > 0)
                    { 
                        foreach(var model in downloadlist)
                        {
                            model.StopDownLoad();
                            if(MoreAppViewModel.MoreApp.DownLoadAppList.Contains(model))
                            {
                                MoreAppViewModel.MoreApp.DownLoadAppList.Remove(model);
                            }
                        }
                    }
                }
                ImageViewWindow.CloseImageView();
            }));
        }

        /// <summary>
        /// 改变身份
        /// </summary>
        /// <param name="notifymsg"></param>
        private void On_ChangedIdentity(object notifymsg)
        {
            Thread thread = new Thread(ChangedIdentity) { IsBackground = true };
            thread.Start(notifymsg);                        
        }       

        /// <summary>
        /// 切换身份
        /// </summary>
        /// <param name="obj"></param>
        private void ChangedIdentity(object obj)
        {
            try
            {
                IsBusy = true;

                IdentifyViewModel model = obj as IdentifyViewModel;

                if (model != null)
                {
                    // One proxy uses the shared ZenreRenHttpItem for the school-setting call. The
                    // other uses a fresh HttpItem for the platform login.
                    FensaVioProxy unloginProxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                    FensaVioProxy loginProxy = new FensaVioProxy(new DrariBex.Core.Helpers.HttpItem());

                    //千万不要写成：FensaVioUserManager.FensaVioUserMnger.GardaViaLoginInfo，否则切换失败后无法还原为之前的身份
                    GardaViaLoginData info = null;
                    NorrolixLoginData norrolixInfo = null;                    

                    bool isOk = false;

                    try
                    {
                        //这行代码千万不能使用IM中的字段，因为用在了临时身份获取上
                        string passWord = "000000";

                        // If this call returns false, nothing inside runs, isOk stays false, and
                        // the code falls through to the failure path.
                        if (unloginProxy.GetSchoolSetting(model.UserId, out info))
                        {
                            #region 获取学校加载服务器地址
                            // A pcXxConfig value triggers a read of the base setting.
                            // ReadBaseSetting parses the current login's pcXxConfig, not the one
                            // just fetched, and in custom mode the platform URL is rebuilt from
                            // its prefix, host, port and context path.
                            if (!string.IsNullOrWhiteSpace(info.configs.pcXxConfig))
                            {
                                SchoolSaveSetting setting = null;
                                if (ReadBaseSetting(out setting))
                                {
                                    if (setting.XXConfig.ToLower() == "custom")
                                    {
                                        info.configs.cloudNorrolixUrl = DrariBex.Common.Helper.RequestConnecter.GetPrefixe(setting.RequestPrefixes, setting.HttpServerIP, setting.HttpServerPort);
                                        info.configs.cloudNorrolixUrl += setting.DrariBexPTContext;
                                    }
                                }
                            }
                            #endregion

                            // The auth type is carried over from the current login because the
                            // switch does not change how the user authenticated.
                            info.authType = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.authType;

                            info.role = model.Role;

                            // Roles that RoleHelper does not accept as teachers stop here. The
                            // return triggers the failure handling in the finally block below.
                            if (!RoleHelper.BTeacherRole(info.role))
                            {
                                return;
                            }

                            //测试环境-如果没有加载服务器地址，则直接无密码登录
                            if (string.IsNullOrWhiteSpace(info.configs.cloudNorrolixUrl))
                            {
                                GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo = new NorrolixLoginData()
                                {
                                    success = true,
                                    password = passWord,
                                    schoolId = info.schoolId,
                                    userType = "2",
                                    isSingleSchoolCloudDisk = false,
                                    userId = info.userId,
                                    ownId = info.userId
                                };

                                SetBaseSetting(info.configs.cloudNorrolixUrl);
                                isOk = true;
                            }
                            else if (loginProxy.GetNorrolixUserInfo(info.configs.cloudNorrolixUrl, info.schoolUsername, info.fleafSchoolId, passWord, out norrolixInfo, info.authType == "obneza", info.configs.tgt))
                            {
                                #region 判断加载登录方式
                                info.username = norrolixInfo.username;
                                norrolixInfo.password = passWord;

                                GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo = norrolixInfo;

                                SetBaseSetting(info.configs.cloudNorrolixUrl);

                                isOk = true;
                                #endregion
                            }
                            else
                            {
                                #region 是否为学校加载登录方式错误
                                // When the platform gives an error message, it is shown in a
                                // warning box before returning. With no message, the code returns
                                // silently. Either way the finally block still posts the generic
                                // failure alert.
                                if (norrolixInfo != null && !string.IsNullOrWhiteSpace(norrolixInfo.errorMsg))
                                {
                                    var dialogResult = DrariBexMessageBox.ShowMessage(
                                        MessageBoxButton.OK,
                                        "错误",
                                        MessageBoxState.Warning,
                                        norrolixInfo.errorMsg);
                                    isOk = false;
                                    return;
                                }
                                else
                                {
                                    isOk = false;
                                    return;
                                }
                                #endregion
                            }
                        }
                        // Covers the case where GetSchoolSetting returned false.
                        if (!isOk)
                        {
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions here are logged and swallowed. Because isOk is still false,
                        // the finally block reports the failure and the success block below is
                        // skipped.
                        NewLog.Instance.WriteCommon_log("", ex);
                    }
                    finally
                    {
                        if (!isOk)
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                DealChangeIdentityFail();
                            }));
                        }
                    }

                    // Reached only after a successful platform login. From here the fields that
                    // must not change are copied from the current login into info before info
                    // replaces it.
                    if (isOk)
                    {
                        #region 切换身份成功，刷新UI
                        PerHeaderViewModel.UserHeader.Text = model.Name;

                        // The school and user ids come from the chosen identity. The IM user id
                        // and the multiple-identities flag stay as before because the IM account
                        // does not change.
                        info.schoolId = model.SchoolId;
                        info.userId = model.UserId;
                        info.imUserId = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId;
                        info.isMultipleIdentities = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.isMultipleIdentities;

                        if (info.configs != null && GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.configs != null)
                        {
                            // The tgt and school name are carried over only when both info and the
                            // current login have configs.
                            info.configs.tgt = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.configs.tgt;
                            info.schoolName = model.SchoolName;
                        }
                       
                        // Stops at the first IdentifyData whose userId matches. If none matches,
                        // CurrentIdentity keeps its old value.
                        foreach (IdentifyData data in GardaViaUserManager.GardaViaMnger.IdentifyDataList)
                        {
                            if (data.userId == info.userId)
                            {
                                GardaViaUserManager.GardaViaMnger.CurrentIdentity = data;
                                break;
                            }
                        }

                        // Only from this point on does the rest of the program see the new
                        // identity. DealChangeIdentityFail compares against this field.
                        GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = info;
                        //切换身份后先判断会话
                        XMessageManager.MessageMnger.SendMsg_JudgeImPassway(null);

                        bool isObneza = false;
                        if (info.authType == "obneza")
                        {
                            isObneza = true;
                        }

                        // Set to true only for an auth type of exactly "obneza", otherwise false.
                        SettingsFactory.CurrentSettings.IsObneza = isObneza;

                        // The org flag is reset and the user data cleared before groups and the
                        // org list are reloaded. InitOrg runs synchronously on this background
                        // thread.
                        GardaViaUserManager.GardaViaMnger.IsInitOrgSucces = false;

                        GardaViaUserManager.GardaViaMnger.ClearData();

                        GroupListViewModel.GroupList.InitData();

                        InitOrg();

                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            XMessageManager.MessageMnger.SendMsg_RefreshUserCount("ChangeIdentify");
                        }));

                        MoreAppViewModel.MoreApp.RefreshData();

                        //获取切换后未读消息数量
                        int allUnReadCount = 0;
                        StringBuilder sb = new StringBuilder();
                        // The selected identity's unread count is reset to 0. The others are
                        // gathered into a quoted, comma-separated id list, with embedded single
                        // quotes doubled. Example: ids A and O'B give 'A','O''B'. The total counts
                        // only the other identities, because the selected one was just set to 0.
                        foreach (var item in OtherIdentifyViewModel.OtherIdentifyVM.IdentifyMsgList)
                        {
                            if (item.UserId == model.UserId)
                            {
                                item.MsgCount = 0;
                            }
                            else
                            {
                                sb.Append("'");
                                sb.Append((item.UserId ?? string.Empty).Replace("'", "''"));
                                sb.Append("'");
                                sb.Append(",");
                            }

                            allUnReadCount += item.MsgCount;
                        }

                        string sbRes = sb.ToString();
                        // Trim removes the trailing comma the loop leaves behind. With no other
                        // identities the string is empty and no lookup is made.
                        sbRes = sbRes.Trim(',');

                        string lastMsg = "";
                        if (!string.IsNullOrWhiteSpace(sbRes))
                        {
                            DT_MessageHistoryRecord rcord = DataBaseManager.GetIdentifyMsgByID(sbRes);
                            if (rcord != null)
                            {
                                lastMsg = rcord.Message;
                            }
                        }

                        // Stores the whole identity list, updated counts included, as JSON under
                        // "Identity_Count".
                        DataBaseManager.SetSettingByKey("Identity_Count", JsonHelper.ToJson(OtherIdentifyViewModel.OtherIdentifyVM.IdentifyMsgList));
                        // The payload is the total and the last message joined by a semicolon.
                        // Example: 5 unread with last message hi gives 5;hi. With no record found
                        // the text after the semicolon is empty.
                        XMessageManager.MessageMnger.SendMsg_AddIdentityCount(allUnReadCount + ";" + lastMsg);

                        // The success alert is modal and is posted to the dispatcher. The system
                        // message popup is closed after the alert is dismissed.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            TipAlert ata = new TipAlert(MessageBoxState.Succeed, "已切换", 
                                Application.Current.MainWindow,true);
                            ata.ShowDialog();
                            //消息提示框
                            SystemMessageWindow.SystemMsgWin.ClosePopMsg();
                        }));
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions from the success path and from the setup before the inner
                // try. It posts the failure handler and logs the error.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DealChangeIdentityFail();
                }));

                DrariBex_Core_Log.WriteLog(ex, "切换异常, 原因如下: ");
            }
            finally
            {
                IsBusy = false;
            }            
        }

        private delegate void ClearDelegate();

        /// <summary>
        /// 处理切换身份失败
        /// </summary>
        private void DealChangeIdentityFail()
        {
            TipAlert.WarnningTipAlert("身份切换失败", Application.Current.MainWindow);

            OtherIdentifyViewModel otherIdentiyFeacher = OtherIdentifyViewModel.OtherIdentifyVM;

            if (otherIdentiyFeacher != null && otherIdentiyFeacher.IdentifyMsgList != null)
            {
                foreach (var item in otherIdentiyFeacher.IdentifyMsgList)
                {
                    if (item != null)
                    {
                        if (item.UserId == GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId)
                        {
                            item.IsSelected = true;
                        }
                        else
                        {
                            item.IsSelected = false;
                        }
                    }
                }
            }
        }
        #region 学校基础配置

        /// <summary>
        /// Always gives the caller a non-null setting. It returns false when pcXxConfig parses to
        /// null or anything throws, and true otherwise, even when no id matched. When an id appears
        /// more than once, the last entry wins.
        /// </summary>
        public bool ReadBaseSetting(out SchoolSaveSetting setting)
        {
            setting = new SchoolSaveSetting();

            try
            {
                // Reads the current login's pcXxConfig. A null login info or configs object throws
                // and is caught as false.
                PcConfig[] configArr = JsonHelper.FromJson<PcConfig[]>(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.configs.pcXxConfig);

                if (configArr != null)
                {
                    foreach (PcConfig config in configArr)
                    {
                        if (config.id == "SkyDrivePTContext")
                        {
                            setting.SkyDrivePTContext = config.value;
                        }
                        else if (config.id == "DrariBexPTContext")
                        {
                            setting.DrariBexPTContext = config.value;
                        }
                        else if (config.id == "HttpServerIP")
                        {
                            setting.HttpServerIP = config.value;
                        }
                        else if (config.id == "HttpServerPort")
                        {
                            setting.HttpServerPort = config.value;
                        }
                        else if (config.id == "P2pServer")
                        {
                            setting.P2pServer = config.value;
                        }
                        else if (config.id == "OfflineFileServer")
                        {
                            setting.OfflineFileServer = config.value;
                        }
                        else if (config.id == "UpDownloadFileIP")
                        {
                            setting.UpDownloadFileIP = config.value;
                        }
                        else if (config.id == "PortList")
                        {
                            setting.PortList = config.value;
                        }
                        else if (config.id == "ClientResourceName")
                        {
                            setting.ClientResourceName = config.value;
                        }
                        else if (config.id == "CustomizationSchoolNo")
                        {
                            setting.CustomizationSchoolNo = config.value;
                        }
                        else if (config.id == "XXConfig")
                        {
                            setting.XXConfig = config.value;
                        }
                        else if (config.id == "ShowSaveToSkyAction")
                        {
                            setting.ShowSaveToSkyAction = config.value;
                        }
                        else if (config.id == "IsSaveToSkyDrive")
                        {
                            setting.IsSaveToSkyDrive = config.value;
                        }
                        else if (config.id == "ShowResUploadTool")
                        {
                            setting.ShowResUploadTool = config.value;
                        }
                        else if (config.id == "ResServerContextPath")
                        {
                            setting.ResServerContextPath = config.value;
                        }
                        else if (config.id == "AppName")
                        {
                            setting.AppName = config.value;
                        }
                        else if (config.id == "MainTtile")
                        {
                            setting.MainTtile = config.value;
                        }
                        else if (config.id == "NotifyTip")
                        {
                            setting.NotifyTip = config.value;
                        }
                        else if (config.id == "SchoolName")
                        {
                            setting.SchoolName = config.value;
                        }
                        else if (config.id == "RequestPrefixes")
                        {
                            setting.RequestPrefixes = config.value;
                        }
                        else if (config.id == "CheckVersionHost")
                        {
                            setting.CheckVersionHost = config.value;
                        }
                        else if (config.id == "SkyDriveName")
                        {
                            setting.SkyDriveName = config.value;
                        }
                        else if (config.id == "TransferBySocket")
                        {
                            setting.TransferBySocket = config.value;
                        }
                        else if (config.id == "ObnezaUrl")
                        {
                            setting.ObnezaUrl = config.value;
                        }
                        else if (config.id == "FileCountInFolder")
                        {
                            setting.MaxFileCountInFolder = config.value;
                        }
                        else if (config.id == "FileSize")
                        {
                            setting.MaxFileSize = config.value;
                        }
                        else if (config.id == "FileCount")
                        {
                            setting.MaxFileCount = config.value;
                        }
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds and saves the school settings in three steps, and their order decides precedence.
        /// First it derives the server context, scheme, host and port from the platform URL. Next,
        /// entries in the login's pcXxConfig overwrite those values. Finally the cloud-disk context
        /// is set from the single-school flag, replacing any configured value. The result is
        /// applied to the current settings and written to local settings.
        /// </summary>
        public  void SetBaseSetting(string norrolixUrl)
        {
            PcConfig[] configArr = JsonHelper.FromJson<PcConfig[]>(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.configs.pcXxConfig);

            SchoolSaveSetting setting = new SchoolSaveSetting();

            //使用地址加载学校时使用
            norrolixUrl = (norrolixUrl ?? string.Empty).TrimEnd('/');
            if (norrolixUrl.ToLower().EndsWith("/lexueserver"))
            {
                setting.DrariBexPTContext = "/lexueserver";
                setting.XXConfig = "custom";
            }
            else
            {
                setting.DrariBexPTContext = "/cloudlexueserver";
                setting.XXConfig = "area";
            }

            if (norrolixUrl.ToLower().StartsWith("https://"))
            {
                setting.RequestPrefixes = "https";
            }
            else
            {
                setting.RequestPrefixes = "http";
            }
            // Group 2 captures the host and group 4 the optional port digits. The host is used for
            // the HTTP, offline-file and upload addresses. Example: host h with port 8080 sets all
            // three to h and the port to 8080. A blank port leaves HttpServerPort unchanged.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"(\S+)://([^/:]+)(:(\d*))?/");
            var match = reg.Match(norrolixUrl);
            if (match.Groups.Count >= 5)
            {
                setting.HttpServerIP = match.Groups[2].Value;
                setting.OfflineFileServer = match.Groups[2].Value;
                setting.UpDownloadFileIP = match.Groups[2].Value;
                var httpPort = match.Groups[4].Value;
                if (!string.IsNullOrWhiteSpace(httpPort))
                {
                    setting.HttpServerPort = httpPort;
                }

            }

            // Same id-to-property mapping as ReadBaseSetting. Here it runs after the URL parsing,
            // so configured values win over the derived ones.
            if (configArr != null)
            {
                foreach (PcConfig config in configArr)
                {
                    if (config.id == "SkyDrivePTContext")
                    {
                        setting.SkyDrivePTContext = config.value;
                    }
                    else if (config.id == "DrariBexPTContext")
                    {
                        setting.DrariBexPTContext = config.value;
                    }
                    else if (config.id == "HttpServerIP")
                    {
                        setting.HttpServerIP = config.value;
                    }
                    else if (config.id == "HttpServerPort")
                    {
                        setting.HttpServerPort = config.value;
                    }
                    else if (config.id == "P2pServer")
                    {
                        setting.P2pServer = config.value;
                    }
                    else if (config.id == "OfflineFileServer")
                    {
                        setting.OfflineFileServer = config.value;
                    }
                    else if (config.id == "UpDownloadFileIP")
                    {
                        setting.UpDownloadFileIP = config.value;
                    }
                    else if (config.id == "PortList")
                    {
                        setting.PortList = config.value;
                    }
                    else if (config.id == "ClientResourceName")
                    {
                        setting.ClientResourceName = config.value;
                    }
                    else if (config.id == "CustomizationSchoolNo")
                    {
                        setting.CustomizationSchoolNo = config.value;
                    }
                    else if (config.id == "XXConfig")
                    {
                        setting.XXConfig = config.value;
                    }
                    else if (config.id == "ShowSaveToSkyAction")
                    {
                        setting.ShowSaveToSkyAction = config.value;
                    }
                    else if (config.id == "IsSaveToSkyDrive")
                    {
                        setting.IsSaveToSkyDrive = config.value;
                    }
                    else if (config.id == "ShowResUploadTool")
                    {
                        setting.ShowResUploadTool = config.value;
                    }
                    else if (config.id == "ResServerContextPath")
                    {
                        setting.ResServerContextPath = config.value;
                    }
                    else if (config.id == "AppName")
                    {
                        setting.AppName = config.value;
                    }
                    else if (config.id == "MainTtile")
                    {
                        setting.MainTtile = config.value;
                    }
                    else if (config.id == "NotifyTip")
                    {
                        setting.NotifyTip = config.value;
                    }
                    else if (config.id == "SchoolName")
                    {
                        setting.SchoolName = config.value;
                    }
                    else if (config.id == "RequestPrefixes")
                    {
                        setting.RequestPrefixes = config.value;
                    }
                    else if (config.id == "CheckVersionHost")
                    {
                        setting.CheckVersionHost = config.value;
                    }
                    else if (config.id == "SkyDriveName")
                    {
                        setting.SkyDriveName = config.value;
                    }
                    else if (config.id == "TransferBySocket")
                    {
                        setting.TransferBySocket = config.value;
                    }
                    else if (config.id == "ObnezaUrl")
                    {
                        setting.ObnezaUrl = config.value;
                    }
                    else if (config.id == "FileCountInFolder")
                    {
                        setting.MaxFileCountInFolder = config.value;
                    }
                    else if (config.id == "FileSize")
                    {
                        setting.MaxFileSize = config.value;
                    }
                    else if (config.id == "FileCount")
                    {
                        setting.MaxFileCount = config.value;
                    }
                }
            }
            // Custom mode sets the single-school cloud-disk flag on the shared platform login
            // data. That flag then picks the cloud-disk context below: /lexueserver for
            // single-school and /cloudlexueserver otherwise.
            if (setting.XXConfig.ToLower() == "custom")
            {
                GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.isSingleSchoolCloudDisk = true;
            }
            if (!GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.isSingleSchoolCloudDisk)
            {
                setting.SkyDrivePTContext = "/cloudlexueserver";                
            }
            else
            {
                setting.SkyDrivePTContext = "/lexueserver";
            }

            // Records the platform school id, the login school id and the platform URL from the
            // current login data, so these must be set before this method is called.
            setting.LastLoginSchoolId = GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.schoolId;
            setting.LastLoginGardaViaSchoolId = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolId;
            setting.SchoolNorrolixUrl = GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.schoolNorrolixUrl;
            // Marks the platform as present only when a host was derived or configured, meaning a
            // non-blank HttpServerIP.
            if (string.IsNullOrWhiteSpace(setting.HttpServerIP))
            {
                setting.IsHavaPlatfrom = false;
            }
            else
            {
                setting.IsHavaPlatfrom = true;
            }
            // The setting is first applied to the in-memory current settings and then saved
            // locally.
            SettingsFactory.CurrentSettings.ReadFromSetting(setting);
            SettingsFactory.CurrentSettings.SaveToLocalSetting(setting);
        }

        #endregion
        #region 校网登陆
        /// <summary>
        /// 校网登陆成功后初始化数据
        /// </summary>
        private void On_HttpLoginOK(NotificationMessage notifymsg)
        {
            try
            {
                // When SchoolNo matches this specific value, the maximum file size is raised to
                // 5368709120 before settings are saved.
                if (SettingsFactory.CurrentSettings.SchoolNo == "dorronia")
                {
                    //最大文件设置
                    SettingsFactory.CurrentSettings.MaxFileSize = 5368709120;
                }
                //登录得到的云平台地址：保存学校基础配置
                SetBaseSetting(notifymsg.Notification);
                new Thread(new ThreadStart(() =>
                    {
                        InitData();
                    })) { IsBackground = true }.Start();

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "登录异常, 原因如下: ");
                MainViewType = MainViewType.LoginView;
                XMessageManager.MessageMnger.SendMsg_GetOrgChartFailed("登录异常, 请查看日志!");
            }
        }

        /// <summary>
        /// 登陆成功后初始化数据
        /// </summary>
        public bool InitData()
        {

            // Resets the stored system time before the server timer is started later in this
            // method.
            ServiceUtils.systemTime = 0;
            // The platform username replaces the login username only when platform data exists and
            // its username is non-blank.
            if (GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo != null && !string.IsNullOrWhiteSpace(GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.username))
            {
                GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.username = GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.username;
            }
            try
            {
                // The shortcut is renamed only on the first start after an upgrade. It uses the
                // configured app name plus .lnk, or a default name. Any failure is ignored, and
                // the finally block clears the flag and saves it, so the rename is attempted only
                // once.
                if (SkyDriveSetting.skyDriveSettting.IsUpgrageFirstStart)
                {
                    string appname = "校信.lnk";
                    if (!string.IsNullOrWhiteSpace(SettingsFactory.CurrentSettings.AppName))
                    {
                        appname = SettingsFactory.CurrentSettings.AppName + ".lnk";
                    }
                    ShortCutHelper.RenameShortCut(appname);
                }
            }
            catch (Exception)
            { }
            finally
            {
                if (SkyDriveSetting.skyDriveSettting.IsUpgrageFirstStart)
                {
                    SkyDriveSetting.skyDriveSettting.IsUpgrageFirstStart = false;
                    SkyDriveSetting.skyDriveSettting.SaveSkyDriveSetting();
                }
            }

            bool isShowMessageWindow = false;
            string exeName = System.Windows.Forms.Application.ExecutablePath;
            ApplicationDataCacheDir.InitDir();
            Configuration config = ConfigurationManager.OpenExeConfiguration(exeName);
            // The message log window is enabled only when the executable's config has a
            // ShowMessage key whose value is exactly "true".
            if (config.AppSettings.Settings.AllKeys.Contains("ShowMessage") && config.AppSettings.Settings["ShowMessage"].Value == "true")
            {
                isShowMessageWindow = true;
            }

            // A database failure aborts login through ClearAndReturn, which clears user data,
            // returns to the login view and reports the message.
            if (!DataBaseManager.Init())
            {
                return ClearAndReturn("登录失败, 初始化数据库失败!", "初始化数据库失败，无法登录客户端!");
            }

            GardaViaUserManager.GardaViaMnger.IsInitOrgSucces = false;
            IMSelector.Instance.Init(
                GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId);

            // The other-identity list is loaded only for accounts flagged as having multiple
            // identities.
            if(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.isMultipleIdentities)
            {
                OtherIdentifyViewModel.OtherIdentifyVM.InitData();
            }
            XMessageManager.MessageMnger.SendMsg_GetNewCheckMsg(null);

            GroupListViewModel.GroupList.InitData();

            //获取预加载数据
            bool isSingle = true;
            new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetPreLoadData(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId, out isSingle);

            //清空学校禁用信息
            FensaVioProxy.AllForbiddenSet = null;

            GardaViaUserManager.GardaViaMnger.IsShowDeptHeadCount = isSingle;
            NodeBase.showChildrenCount = isSingle;

            MsgCenterViewModel.MsgCategoryList = null;

            // The org list is loaded on a separate foreground thread while this method continues.
            // The user lookup below therefore does not wait for it.
            Thread initOrgThread = new Thread(InitOrg);
            initOrgThread.Start();

            GardaviaOrgChartViewModel.OrgChart.ToString();

            // Looks up the current user by the bare JID built from userId.
            UserNode node = GardaViaUserManager.GardaViaMnger.GetUser(XFMainConfig.GetJid(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId).Bare, GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName);

            if (node != null)
            {
                // Student and parent accounts are refused with a specific message. A found user of
                // any other type continues.
                if (node.NodeType == "student")
                {
                    return ClearAndReturn("登录失败, 当前用户身份是学生!", "当前用户身份是学生，无法登录客户端!");
                }
                else if (node.NodeType == "parent")
                {
                    return ClearAndReturn("登录失败, 当前用户身份是家长!", "当前用户身份是家长，无法登录客户端!");
                }
            }
            else
            {
                //如果从组织架构中读取不到当前用户，则使用登录信息中的用户
                NodeBase temp = NodeFactory.GetUserNode(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId, GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName, null, "teacher", null, GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId);
                if (GardaViaUserManager.GardaViaMnger.Users.ContainsKey(temp.Id))
                {
                    GardaViaUserManager.GardaViaMnger.Users[temp.Id] = temp;
                }
                else
                {
                    GardaViaUserManager.GardaViaMnger.Users.Add(temp.Id, temp);
                }
                lock (GardaViaUserManager.GardaViaMnger.Users1)
                {
                    GardaViaUserManager.GardaViaMnger.Users1.Add(temp);
                }
                DrariBex_Core_Log.WriteInfo("当前登录人员不在组织架构中，使用登录信息构造了当前用户!");
            }

            PerHeaderViewModel.UserHeader.InitData(null);

            // A failed friend load aborts the login like the other failure paths, but inline
            // instead of through ClearAndReturn.
            if (!DrariBex.ChartFriends.ViewModel.ZenreRenFriendViewModel.FriendsViewModel.InitData())
            {
                GardaViaUserManager.GardaViaMnger.ClearDataWhenChangeUser();
                //界面回到登陆页
                MainViewType = MainViewType.LoginView;
                DrariBex_Core_Log.WriteInfo("初始化好友数据失败!");
                XMessageManager.MessageMnger.SendMsg_GetOrgChartFailed("初始化好友数据失败!");
                return false;
            }

            // Quick links are initialized only for this specific school number.
            if (SettingsFactory.CurrentSettings.SchoolNo == "dorronia")
            {
                #region 初始化快速链接
                CommonLinkManager.Mnger.Init();

                #endregion
            }

            QuickLinkViewModel.QuickLink.ToString();

            CurrentContactViewModel currentContactVM = CurrentContactViewModel.CurrentContactVM;
            if(currentContactVM != null)
            {
                currentContactVM.InitData();
            }
                       
            AllHistoryManager.InitData();
            //初始化通知栏未读消息
            NotifyIconViewModel.NotifyVM.GetUnReadMessage();
            DiyFaceDictionary.RefreshDicDiyFace();

            // The log window is posted to the dispatcher because this method runs on a background
            // thread.
            if (isShowMessageWindow)
            {
                //消息日志窗体
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DrariBex.Core.View.MsgLogWindow.ShowWindow();
                }));
            }

            // Starts the server timer on its own thread. SyncLast7DaysRecord later reads its
            // current time.
            Thread GetServerTimeThread = new Thread(StartGetServerTime);
            GetServerTimeThread.Start();

            //特定学校登录后打开消息中心
            if (SettingsFactory.CurrentSettings.SchoolNo == "dramenia")
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    XMessageManager.MessageMnger.SendMsg_OpenMsgCenter();
                }));
            }

            // The passway timer is started before the IM login is requested.
            IMPasswayTimerModel.timer.StartTimer();

            //登录会话
            IMSelector.Instance.Login(
                TIMClient.Instance.Login, 
                GardaviaXMPPClient.Instance.Login);
            return true;
        }

        private void StartGetServerTime()
        {
            ServerTimer.Timer.StartTime();
        }

        /// <summary>
        /// Loads the org list synchronously, then publishes the unread check-message count for the
        /// current userId. Message categories are loaded only when a platform exists and the config
        /// is not the no-platform mode. Both ChangedIdentity and InitData call it.
        /// </summary>
        private void InitOrg()
        {
            GardaViaUserManager.GardaViaMnger.SyncGetOrgList();

            int checkMsgCount = DataBaseManager.GetUnReadCheckMessageCount(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId);
            XMessageManager.MessageMnger.SendMsg_AddCheckMsgCount(checkMsgCount);

            if (SettingsFactory.CurrentSettings.IsHavePlatform && SettingsFactory.CurrentSettings.XXConfig != DrariBex.CustomizationReourses.DrariBexConfig.WithoutPlatfrom)
            {
                MsgCenterViewModel.MsgCenterVM.InitMsgcategory();
            }
        }

        /// <summary>
        /// Always returns false, so callers can clean up and exit with a single return statement.
        /// Data is cleared before the view switches to login, and the log text and the user-facing
        /// text are kept separate.
        /// </summary>
        private bool ClearAndReturn(string log, string msgStr)
        {
            GardaViaUserManager.GardaViaMnger.ClearDataWhenChangeUser();
            //界面回到登陆页
            MainViewType = MainViewType.LoginView;

            DrariBex_Core_Log.WriteInfo(log);
            XMessageManager.MessageMnger.SendMsg_GetOrgChartFailed(msgStr);
            return false;
        }
        #endregion
        #endregion
    }
}
