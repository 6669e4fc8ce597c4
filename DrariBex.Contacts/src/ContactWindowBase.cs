/*
 * Provides the shared base for chat views that render messages in an embedded web browser.
 * InitBrowser creates the browser once and routes its script callbacks to handlers here. When the
 * page completes, LoadBrowserContent clears it, applies DPI zoom, subscribes to the contact's
 * message changes and runs the subclass's InitMessageThread in the background. SetCurrentTime
 * places time separators and files message UUIDs by minute in _recordTimeDic, and
 * RemoveRecordWithTime uses that map to drop separators left empty. UpdateMessageListMethod merges
 * database and displayed messages through GetUpdateMsgList and redraws the tail after
 * _lastOldUuid, while right-click menus depend on message type and send their actions to
 * factory-built message handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WebChartLibrary;
using WebChartLibrary.Control.ChatHuiHua;
using WebChartLibrary.Template;
using DrariBex.Common;
using DrariBex.Common.TipWindow;
using DrariBex.Contacts.CanNotShakeWarn;
using DrariBex.Contacts.ChatMessageHandle;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core;
using DrariBex.Core.Helpers;
using DrariBex.Core.Node;
using DrariBex.Core.GardaVia;
using DrariBex.Core.FensaVio.Config;
using static DrariBex.Core.XMessage.XMessageManager;
using DrariBex.CustomizationReourses;
using System.Threading;
using DrariBex.Core.Data;
using System.Windows.Input;
using DrariBex.Core.ViewModel;
using System.Windows.Media.Imaging;
using System.Drawing;
using DrariBex.Common.Helper;
using System.Timers;
using Application = System.Windows.Application;

namespace DrariBex.Contacts
{
    /// <summary>
    /// Subclasses supply the owner setup of the browser, lookup of a message by UUID, handling of
    /// collection changes and the initial load thread; the menu code also compares the concrete
    /// type against two specific view classes.
    /// </summary>
    public abstract class ContactWindowBase : UserControl
    {
        // receiving message manager
        public XFMessageManager MessageManager = new XFMessageManager();

        // the first message datetime, "1970/1/1", which is not a datetime
        private DateTime originalDt = new DateTime(1970, 1, 1);

        /// <summary>
        /// When true, AddMenuItem lets only the copy item into the context menu, whatever layout
        /// the message type asks for.
        /// </summary>
        protected bool OnlyCopyMenu;

        public bool isHasUnreadMessage = false;

        /// <summary>
        /// Taken from the browser's vmHelper when the document completes, so it is null until then;
        /// LoadBrowserContent returns early while it is null, and most rendering, clearing and
        /// removal in this class goes through it.
        /// </summary>
        public WebChartHelper chartHelper;

        // remember user or group
        public ContactNodeBase vmContactNode;

        // the viewmodel  to operate the records in db
        public GardaViaHistoryViewModel vmGardaViaHistory;

        /// <summary>
        /// Created once by InitBrowser; a non-null value means the callbacks are already wired, so
        /// later InitBrowser calls leave it alone.
        /// </summary>
        public WebChartBrowser webChartBrowser;

        /// <summary>
        /// Passed to every GardaViaHistoryViewModel built here, for both paging queries and update
        /// queries.
        /// </summary>
        public ContactViewType contactViewType;

        public string searchText = ""; // mark the search type of this window, userd when clicking 'see history' button
        // store the datetime
        private Dictionary<string, string> dicDateTime = new Dictionary<string, string>();

        protected string contactID = LoggerHelper.ObjectTypes.UserId;
        /// <summary>
        /// Selects group behaviour: IsManager casts the contact node to GroupNode, avatars come
        /// from each message's sender, and the flag is sent with record sync requests and handed to
        /// every message handler.
        /// </summary>
        protected bool isGroup;
        /// <summary>
        /// When set, SetCurrentTime hides separators for more message types, CreateMenu leaves out
        /// the quote item, and withdrawing one's own message also removes its record and possibly
        /// its separator right away.
        /// </summary>
        private bool isHistory;
        /// <summary>
        /// UUID of the last already-known message (skipping types 9 and 103) before the first new
        /// one, found by GetUpdateMsgList; updates clear the browser after this node and reload
        /// from there.
        /// </summary>
        private string _lastOldUuid;

        /// <summary>
        /// Maps a minute key in the form yyyy-MM-dd HH:mm to the separator UUID shown for that
        /// minute and the list of message UUIDs filed under it.
        /// </summary>
        private Dictionary<string, RecordTimeDic> _recordTimeDic = new Dictionary<string, RecordTimeDic>();

        #region CreateContectMenu

        /// <summary>
        /// Each menu item is built once in CreateContext and reused; CreateMenu only re-adds the
        /// ones the right-clicked message's layout needs.
        /// </summary>
        private MenuItem CopyMI;
        private MenuItem SaveMI;
        private MenuItem ForwardMI;
        private MenuItem FileLinkForwardMI;
        /// <summary>
        /// Starts as a bare MenuItem and is replaced by a styled, clickable one only when the
        /// school setting allows it.
        /// </summary>
        private MenuItem WithdrawMI;//撤销
        private MenuItem DeleteMI;//删除
        private MenuItem QuoteMI;  //引用             
        private MenuItem PacketForwardMI;//多选转发
        /// <summary>
        /// Stays null when settings hide the cloud-save action, and CreateMenu then skips it.
        /// </summary>
        private MenuItem SaveToSkyDriveMI;//保存到云盘
        private MenuItem FaceSaveMI;//添加到表情
        private MenuItem OpenByLocalMI;//默认打开方式
        private MenuItem AtMI;//@
        private MenuItem SendMessageMI;//发消息

        #endregion CreateContectMenu

        // store the last right click message, for the right click menu
        protected GardaViaMessageItemViewModel needHandleItem;
        /// <summary>
        /// Set by ShowBrowserMenu on each right-click and read by every menu click handler, so an
        /// action applies to the last right-clicked message, whereas browser button callbacks work
        /// on needHandleItem.
        /// </summary>
        private GardaViaMessageItemViewModel rightSelect;         //右键单击的消息 

        #region abstract method

        /// <summary>
        /// Subscribed to the contact's ChartVM each time LoadBrowserContent runs.
        /// </summary>
        public abstract void MsgCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e);

        /// <summary>
        /// Called from InitBrowser after every callback delegate is assigned and before
        /// SetJsHandle.
        /// </summary>
        public abstract void InitOwnerBrowser();

        /// <summary>
        /// All browser callbacks and menu paths resolve messages through this; a null result makes
        /// each of them do nothing.
        /// </summary>
        protected abstract GardaViaMessageItemViewModel GetMsgByUUID(string uuid);

        #endregion abstract method

        #region member define

        /// <summary>
        /// 对方Bare
        /// </summary>
        public string userBare { get; set; }

        #endregion member define

        /// <summary>
        /// Raised by the browser when its page has finished; only then does the helper exist, so
        /// content loading waits for this point.
        /// </summary>
        protected void webChartBrowser_DocumentComplete()
        {
            if (this.webChartBrowser != null)
            {
                // The helper must be assigned before LoadBrowserContent, which returns immediately
                // while it is null.
                chartHelper = webChartBrowser.vmHelper;
                LoadBrowserContent();
            }
        }

        /// <summary>
        /// Reads the horizontal DPI of the screen device context (a zero window handle) and sends
        /// its ratio to 96 as a string; at 144 DPI the ratio is 1.5, at 96 DPI it is 1.
        /// </summary>
        protected void ChangeZoom()
        {
            float zoom = 96;
            using (System.Drawing.Graphics gra = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                zoom = gra.DpiX;
            }
            chartHelper.ChangeZoom((zoom / 96).ToString());
        }

        /// <summary>
        /// Load the browserContent of the Messages
        /// </summary>
        public virtual void LoadBrowserContent()
        {
            // Nothing loads before the document-complete event has supplied the helper.
            if (this.chartHelper == null)
            {
                return;
            }
            // Clearing first makes a reload start from an empty page instead of appending to old
            // content.
            this.chartHelper.ClearDocument();
            ChangeZoom();
            if (vmContactNode != null)
            {
                // Hooks the subclass handler so later changes to the contact's message collection
                // reach this view.
                vmContactNode.ChartVM.MsgCollectionChanged += MsgCollectionChanged;
            }
            // Starts the background load only after the document has been cleared and zoomed.
            this.InitMessage();
        }

        #region mouse right

        /// <summary>
        /// Resets the minute-to-record map for a new contact, so separators from an earlier contact
        /// do not take part in removal logic, and stores the bare id used by message clicks.
        /// </summary>
        protected void InitData(string contactBare)
        {
            _recordTimeDic = new Dictionary<string, RecordTimeDic>();
            userBare = contactBare;
        }

        /// <summary>
        /// The null check makes the browser, the context menu and all callbacks get created only
        /// once per view.
        /// </summary>
        protected void InitBrowser()
        {
            if (webChartBrowser == null)
            {
                webChartBrowser = new WebChartBrowser();
                // The context menu has to exist before CreateContext builds items and CreateMenu
                // fills it.
                this.ContextMenu = new ContextMenu();
                //右键菜单
                CreateContext();
                // Each script event is routed to a method here that receives a message UUID, or a
                // URL in the case of UrlClick.
                webChartBrowser.ShowMenu = new Action<string>(ShowBrowserMenu);
                webChartBrowser.ShowMultipleMenu = new Action(ShowMultipleMenu);
                webChartBrowser.Message_Click = new Action<string>(Message_Click);
                webChartBrowser.DocumentComplete = new Action(webChartBrowser_DocumentComplete);
                webChartBrowser.FileReUpload = new Action<string>(FileReUploadMethod);
                webChartBrowser.ImageReDownload = new Action<string>(ImageReDownLoadMethod);
                webChartBrowser.DownloadFile = new Action<string>(DownloadfileMethod);
                webChartBrowser.OpenSkyDrive = new Action<string>(OpenSkyDriveMethod);
                webChartBrowser.OpenFile = new Action<string>(OpenFileMethod);
                webChartBrowser.OpenFolder = new Action<string>(OpenFolderMethod);
                webChartBrowser.CancleDownload = new Action<string>(CancleDownloadMethod);
                webChartBrowser.UrlClick = new Action<string>(UrlClickMethod);
                // Subclass owner setup runs after all delegates are in place and before the script
                // handle is set.
                InitOwnerBrowser();
                webChartBrowser.SetJsHandle();
            }
        }

        /// <summary>
        /// Looks the message up and lets its type-specific handler react, passing the contact's
        /// bare id.
        /// </summary>
        private void Message_Click(string uuid)
        {
            GardaViaMessageItemViewModel sycmi = GetMsgByUUID(uuid);
            if (sycmi != null)
            {
                // A new handler is created for every click; nothing is cached between clicks.
                GetChatMessageHandle(sycmi).Message_Click(userBare);
            }
        }

        /// <summary>
        /// request more history message from the server
        /// </summary>
        public virtual void GetMoreMessage()
        {
        }

        /// <summary>
        /// Only group contacts can return true, when the GroupNode's MemberType is 1 or 2; for
        /// other contacts it returns false without casting.
        /// </summary>
        public bool IsManager()
        {
            bool isManager = false;
            if (isGroup)
            {
                if (((GroupNode)vmContactNode).MemberType == 2 ||
                    ((GroupNode)vmContactNode).MemberType == 1)
                {
                    isManager = true;
                }
            }
            return isManager;
        }

        /// <summary>
        /// if the exception is caused by the stream is opened by another program, warn the user by this method
        /// if the warning window is not showed, show it wih a new viewModel and a new window
        /// close it after 2s
        /// </summary>
        /// <param name="userid"></param>
        public void ShowFileIoException(string userid)
        {
            try
            {
                // WarnShowed is a shared flag that keeps a second warning from starting while one
                // is shown; it is set before the timer starts.
                if (CanNotShakeWarnViewModel.CanNotShake.WarnShowed == false)
                {
                    CanNotShakeWarnViewModel.CanNotShake.State = "文件正在被其他程序占用，无法发送，请检查并关闭相应的程序。";
                    CanNotShakeWarnViewModel.CanNotShake.WarnShowed = true;
                    // One-shot timer: after 2000 ms the view model's TimeToClose runs once on a
                    // thread-pool thread.
                    System.Timers.Timer t = new System.Timers.Timer(2000);//实例化Timer类，设置间隔时间为2000毫秒；   
                    t.Elapsed += new System.Timers.ElapsedEventHandler(CanNotShakeWarnViewModel.CanNotShake.TimeToClose);//到达时间的时候执行事件；   
                    t.AutoReset = false;//设置是执行一次（false）还是一直执行(true)；   
                    t.Enabled = true;//是否执行System.Timers.Timer.Elapsed事件；
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns an avatar URI string: the logged-in user's own avatar for sent messages, the
        /// contact's avatar in one-to-one chats, and in groups the sender's avatar from its bare
        /// id, or a default image when the sender is unknown.
        /// </summary>
        protected string GetHeader(GardaViaMessageItemViewModel sycmi)
        {
            string userheader = null;
            if (sycmi.IsSend)
            {
                userheader = new Uri(new GardaViaUserHeaderManager(XFMainConfig.GetJid(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId).Bare).GetRelativeHeader(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId)).ToString();
            }
            else
            {
                if (!isGroup)
                {
                    userheader = new Uri(new GardaViaUserHeaderManager(XFMainConfig.GetJid(((NodeBase)vmContactNode).ImUserId).Bare).GetRelativeHeader(((NodeBase)vmContactNode).ImUserId)).ToString();
                }
                else
                {
                    if (sycmi.UserBare != null)
                    {
                        // The user id is the part of the bare id before the last '@', so "u1@host"
                        // gives "u1"; the bare id is expected to contain '@', since LastIndexOf
                        // returns -1 otherwise and Substring then throws.
                        userheader = new Uri(new GardaViaUserHeaderManager(sycmi.UserBare).GetRelativeHeader(sycmi.UserBare.Substring(0, sycmi.UserBare.LastIndexOf('@')))).ToString();
                    }
                    else
                    {
                        // Builds a file URI for the default image from the application startup
                        // directory.
                        userheader = new Uri(System.Windows.Forms.Application.StartupPath + "\\Images\\defaultheaderImage.png").ToString();
                    }
                }
            }
            return userheader;
        }

        /// <summary>
        /// Decides whether a time separator goes before sycmi and updates dt, the time of the last
        /// separator, by reference. Separators are appended, or when isAddMore is set they are
        /// added through GetMoreTimeMsg for older pages.
        /// </summary>
        protected void SetCurrentTime(bool isAddMore, GardaViaMessageItemViewModel sycmi, ref DateTime dt)
        {
            Boolean isShown = false;//标记是否展示
            // Separator ids have minute precision, so "Time" plus yyMMddHHmm is the same for two
            // separators in the same minute.
            string uuid = "Time" + dt.ToString("yyMMddHHmm");
            if (isHistory)
            {
                //历史记录 已撤回 通知用的消息都不支持显示
                if (sycmi.Type != "9" && sycmi.Type != "10" && sycmi.Type != "103" && (!GardaViaMsgTypeHelper.isWithdrawInfo(sycmi.WithdrawMsg)))
                {
                    isShown = true;
                }
            }
            else
            {
                if (sycmi.Type != "9" && sycmi.Type != "103")//完整记录 只有复制提示 通知用的消息不支持显示
                {
                    isShown = true;
                }
            }
            if (isShown)
            {
                string datetime = sycmi.DateTime;
                // The 1970-01-01 value marks "no separator yet", so the first eligible message
                // always gets a separator at its own time.
                if (dt == new DateTime(1970, 1, 1))
                {
                    // If parsing fails, dt becomes DateTime.MinValue, not the marker.
                    DateTime.TryParse(datetime, out dt);
                    uuid = "Time" + dt.ToString("yyMMddHHmm");
                    if (isAddMore)
                    {
                        chartHelper.GetMoreTimeMsg(uuid, dt);
                    }
                    else
                    {
                        chartHelper.InsertTime(uuid, dt);
                    }
                    SetDicDateTime(dt, uuid);
                }
                else
                {
                    DateTime tempDt;
                    DateTime.TryParse(datetime, out tempDt);
                    // For live appends only, a later message gets a new separator once it is more
                    // than 60 seconds past the last one: with the last at 10:00:00, a message at
                    // 10:00:45 shares it, while one at 10:01:30 gets its own and becomes dt.
                    if (tempDt >= dt && !isAddMore)//仅用于实时刷新消息 显示时间间隔1分钟
                    {
                        if ((tempDt - dt) > TimeSpan.FromSeconds(60))
                        {
                            dt = tempDt;
                            uuid = "Time" + dt.ToString("yyMMddHHmm");
                            chartHelper.InsertTime(uuid, dt);
                            SetDicDateTime(dt, uuid);
                        }
                        else
                        {
                            // Cleared so that the record map below still files the message but
                            // does not overwrite the minute's separator id.
                            isShown = false;
                        }
                    }
                    else
                    {
                        // Reached for older pages or for a message earlier than dt; here a
                        // separator is always inserted at the message's own time.
                        dt = tempDt;
                        uuid = "Time" + dt.ToString("yyMMddHHmm");
                        if (isAddMore)
                        {
                            chartHelper.GetMoreTimeMsg(uuid, dt);
                        }
                        else
                        {
                            chartHelper.InsertTime(uuid, dt);
                        }
                        SetDicDateTime(dt, uuid);
                    }
                }
                // The key comes from dt, so a message within 60 seconds of a separator is filed
                // under that separator's minute even if its own minute differs.
                string key = GetHourAndMinute(dt);
                if (_recordTimeDic.ContainsKey(key) == false)
                {
                    RecordTimeDic rd = new RecordTimeDic();
                    rd.Uuid = uuid;
                    rd.RecordList = new List<string>();
                    rd.RecordList.Add(sycmi.UUID);
                    _recordTimeDic.Add(key, rd);
                }
                else
                {
                    if (isShown)
                    {
                        _recordTimeDic[key].Uuid = uuid;
                    }
                    // Duplicate UUIDs are ignored, so a reload does not list a message twice.
                    if (!_recordTimeDic[key].RecordList.Contains(sycmi.UUID))
                    {
                        _recordTimeDic[key].RecordList.Add(sycmi.UUID);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the value for an existing minute; a new minute is added and the whole
        /// dictionary is rebuilt sorted by key, and since yyMMddHHmm is fixed-width this gives
        /// chronological order within one century.
        /// </summary>
        private void SetDicDateTime(DateTime dateTime, string value)
        {
            lock (this)
            {
                string key = dateTime.ToString("yyMMddHHmm");
                if (dicDateTime.ContainsKey(key))
                {
                    dicDateTime[key] = value;
                }
                else
                {
                    dicDateTime.Add(key, value);
                    dicDateTime = dicDateTime.OrderBy(p => p.Key).ToDictionary(p => p.Key, o => o.Value);
                }
            }
        }

        /// <summary>
        /// Minute key for _recordTimeDic; fixed-width fields running from year down to minute make
        /// string comparison match time order.
        /// </summary>
        private string GetHourAndMinute(DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd HH:mm");
        }

        /// <summary>
        /// Turns minute keys and message time strings back into DateTime using a format info whose
        /// short date pattern matches the key format; a string Convert cannot parse throws
        /// FormatException.
        /// </summary>
        private DateTime GetDateTime(string strTime)
        {
            System.Globalization.DateTimeFormatInfo ni = new System.Globalization.DateTimeFormatInfo();
            ni.ShortDatePattern = "yyyy-MM-dd HH:mm";
            return Convert.ToDateTime(strTime, ni);
        }

        /// <summary>
        /// Overload for callers that do not need the resolved file name.
        /// </summary>
        public static string GetImagePath(GardaViaMessageItemViewModel sycmi)
        {
            string imagePath = "";
            return GetImagePath(sycmi, ref imagePath);
        }

        /// <summary>
        /// Resolves a local cache path for an image message in up to three tries: the file name
        /// from the Source URL, then the MD5 of the URL plus the extension from Name (default .jpg)
        /// in the same store, then that hashed name in the IM image store, which is returned
        /// whether it exists or not. On an exception it returns the path built so far, or the empty
        /// string.
        /// </summary>
        public static string GetImagePath(GardaViaMessageItemViewModel sycmi, ref string imageName)
        {
            string imagePath = "";
            try
            {
                if (sycmi.Source != null)
                {
                    // Unescapes &amp; on the message itself, so later reads of Source see the
                    // decoded URL.
                    sycmi.Source = sycmi.Source.Replace("&amp;", "&");
                    // For ".../img/a1.png?x=1" the name starts after the last '/' and ends at '?',
                    // giving "a1.png"; with no '?' it runs to the end of the string.
                    int start = sycmi.Source.LastIndexOf('/') + 1;
                    int end = sycmi.Source.LastIndexOf('?');
                    end = end == -1 ? sycmi.Source.Length : end;
                    imageName = sycmi.Source.Substring(start, end - start);

                    imagePath = DrariBex.Core.ApplicationDataCacheDir.GetGardaViaImageStoreDir(sycmi.UserBare, sycmi.DateTime, imageName);
                    if (!File.Exists(imagePath))
                    {
                        // Fallback name: the MD5 hash of the full URL.
                        imageName = ServiceUtils.GetMD5Hash(sycmi.Source);
                        string imageType = ".jpg";
                        if (!string.IsNullOrEmpty(sycmi.Name))
                        {
                            int indexs = sycmi.Name.LastIndexOf(".");
                            if (indexs != -1)
                            {
                                // A Name of "photo.PNG" gives ".PNG", keeping the dot and the
                                // original case.
                                imageType = sycmi.Name.Substring(indexs, sycmi.Name.Length - indexs);
                            }
                        }
                        imageName = imageName + imageType;
                        imagePath = DrariBex.Core.ApplicationDataCacheDir.GetGardaViaImageStoreDir(sycmi.UserBare, sycmi.DateTime, imageName);
                        if (!File.Exists(imagePath))
                        {
                            imagePath = DrariBex.Core.ApplicationDataCacheDir.GetGardaViaIMImageStoreDir(sycmi.UserBare, sycmi.DateTime, imageName);
                        }
                    }
                }
            }
            catch
            {
            }
            return imagePath;
        }
        #endregion mouse right

        #region Message

        #region Init by Message

        /// <summary>
        /// Runs InitMessageThread on a background thread, so the UI is not blocked and the thread
        /// does not keep the process alive on exit.
        /// </summary>
        public void InitMessage()
        {
            Thread thread = new Thread(new ThreadStart(InitMessageThread));
            thread.IsBackground = true;
            thread.Start();
        }

        public abstract void InitMessageThread();

        /// <summary>
        /// Adds each item that has a non-empty UUID not yet in DicAllMessagelist; existing entries
        /// are kept, not replaced.
        /// </summary>
        protected void AddMsgIntoDic(ObservableCollection<GardaViaMessageItemViewModel> dataBaseList)
        {
            foreach (var item in dataBaseList)
            {
                if (!string.IsNullOrEmpty(item.UUID) && !vmContactNode.ChartVM.DicAllMessagelist.ContainsKey(item.UUID))
                {
                    vmContactNode.ChartVM.DicAllMessagelist.Add(item.UUID, item);
                }
            }
        }

        /// <summary>
        /// Sends a ChartRecordItem carrying this contact's IM user id and group flag through
        /// SendMsg_SyncChartRecordSenven.
        /// </summary>
        public void SyncLast7DaysChartRecordMethod()
        {
            ChartRecordItem chartItem = new ChartRecordItem();
            chartItem.msg_id = ((NodeBase)vmContactNode).ImUserId;
            chartItem.isGroup = isGroup;
            MessageMnger.SendMsg_SyncChartRecordSenven(chartItem);
        }

        /// <summary>
        /// Builds a fresh history view model for the logged-in user and this contact and pages from
        /// startSycmi, using the searchText field as the search filter.
        /// </summary>
        public ObservableCollection<GardaViaMessageItemViewModel> GetMoreDBMessage(GardaViaMessageItemViewModel startSycmi, string selectType, string searchType, bool isContainEqual, List<string> timeSameMsgIdList = null)
        {
            GardaViaHistoryViewModel vmHistory = new GardaViaHistoryViewModel(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName, XFMainConfig.GetJid(((NodeBase)vmContactNode).ImUserId).Bare, contactViewType);
            return vmHistory.GetMoreDBDate(startSycmi, selectType, searchText, isContainEqual, timeSameMsgIdList);
        }

        #endregion Init by Message

        #region updateMessage

        /// <summary>
        /// Refreshes the shown list after new data arrives. start is the first real message in
        /// Messagelist, skipping "moreMessage" placeholder rows. Any exception is logged and
        /// swallowed.
        /// </summary>
        public void UpdateMessageListMethod()
        {
            try
            {
                //返回数据添加新消息
                GardaViaMessageItemViewModel start = vmContactNode.ChartVM.Messagelist.FirstOrDefault(p => p.Type != "moreMessage"); //求解开始位置
                if (IMSelector.Instance.isIM == IMPassway.IM)
                {
                    if (start == null)
                    {
                        DrariBex_Core_Log.WriteLocalLog("UpdateMessageListMethod:start" + ((NodeBase)vmContactNode).ImUserId, null);
                    }
                    else
                    {
                        DrariBex_Core_Log.WriteLocalLog("UpdateMessageListMethod:strat" + ((NodeBase)vmContactNode).ImUserId, start.UUID + " " + start.MessageJson);
                    }
                    bool exeMoreMsg = false;
                    // With three or fewer messages shown, a full query (null start) runs; if it
                    // returns more than are shown, AddMoreMessage runs after the update so older
                    // messages are loaded as well.
                    if (vmContactNode.ChartVM.Messagelist.Count <= 3)
                    {
                        DrariBex_Core_Log.WriteLocalLog("UpdateMessageListMethod:messageCount<=3" + ((NodeBase)vmContactNode).ImUserId, null);
                        ObservableCollection<GardaViaMessageItemViewModel> msgCountList = GetUpdateMsgList(null);
                        if (msgCountList != null && msgCountList.Count > vmContactNode.ChartVM.Messagelist.Count)
                        {
                            DrariBex_Core_Log.WriteLocalLog("UpdateMessageListMethod:" + ((NodeBase)vmContactNode).ImUserId, msgCountList.Count + " " + msgCountList[0].UUID + " " + msgCountList[0].MessageJson);
                            exeMoreMsg = true;
                        }
                    }
                    ObservableCollection<GardaViaMessageItemViewModel> updateMessageList = GetUpdateMsgList(start);
                    if (updateMessageList != null && updateMessageList.Count > 0)
                    {
                        DrariBex_Core_Log.WriteLocalLog("UpdateMessageListMethod:updateMsgList" + ((NodeBase)vmContactNode).ImUserId, updateMessageList[updateMessageList.Count - 1].UUID + " " + updateMessageList[updateMessageList.Count - 1].MessageJson);
                        // More than ten new items: the document, the list, the lookup dictionary
                        // and the separator time are all reset, and LoadMessage is capped at 10.
                        if (updateMessageList.Count > 10)
                        {
                            DrariBex_Core_Log.WriteLocalLog("UpdateMessageListMethod:updateMsgList" + ((NodeBase)vmContactNode).Id, "多余10条只加载最后10条");
                            chartHelper.ClearDocument();
                            vmContactNode.ChartVM.Messagelist.Clear();
                            vmContactNode.ChartVM.DicAllMessagelist.Clear();
                            // Setting CurrentTime back to the 1970 marker makes the next loaded
                            // message open a fresh separator.
                            vmContactNode.ChartVM.CurrentTime = new DateTime(1970, 1, 1);
                            vmContactNode.ChartVM.LoadMessage(updateMessageList, start, XFMainConfig.GetJid(((NodeBase)vmContactNode).Id).Bare, _lastOldUuid, 10);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(_lastOldUuid))
                            {
                                // Removes everything rendered after the anchor, then restores the
                                // separator time to the anchor's time so separators in the
                                // reloaded tail are spaced from it.
                                chartHelper.ClearAfterNode(_lastOldUuid);
                                if (vmContactNode != null && vmContactNode.ChartVM != null && _lastOldUuid != null && vmContactNode.ChartVM.DicAllMessagelist.ContainsKey(_lastOldUuid))
                                {
                                    vmContactNode.ChartVM.CurrentTime = GetDateTime(vmContactNode.ChartVM.DicAllMessagelist[_lastOldUuid].DateTime);
                                }
                            }
                            else
                            {
                                // Without an anchor, nothing that was shown can be kept, so
                                // everything is reset before loading.
                                chartHelper.ClearDocument();
                                vmContactNode.ChartVM.Messagelist.Clear();
                                vmContactNode.ChartVM.DicAllMessagelist.Clear();
                                vmContactNode.ChartVM.CurrentTime = new DateTime(1970, 1, 1);
                            }
                            vmContactNode.ChartVM.LoadMessage(updateMessageList, start, XFMainConfig.GetJid(((NodeBase)vmContactNode).ImUserId).Bare, _lastOldUuid);
                        }
                        // Updates the recent-contacts entry with the latest message time and text
                        // for this contact.
                        CurrentContactViewModel.CurrentContactVM.FreshCurrentContacts(((NodeBase)vmContactNode).Name, XFMainConfig.GetJid(((NodeBase)vmContactNode).ImUserId).Bare, isGroup, vmContactNode.ChartVM.CurrentMsgTime, vmContactNode.ChartVM.CurrentMsg, 0);
                    }
                    else
                    {
                        DrariBex_Core_Log.WriteLocalLog("UpdateMessageListMethod:updateMsgList" + ((NodeBase)vmContactNode).ImUserId, null);
                    }
                    if (exeMoreMsg)
                    {
                        vmContactNode.ChartVM.AddMoreMessage();
                    }
                }
                else
                {
                    // On the non-IM path the anchor-based tail reload is always used; a non-null
                    // result holds at least one new item.
                    ObservableCollection<GardaViaMessageItemViewModel> updateMessageList = GetUpdateMsgList(start);
                    if (updateMessageList != null)
                    {
                        chartHelper.ClearAfterNode(_lastOldUuid);
                        if (vmContactNode != null && vmContactNode.ChartVM != null && _lastOldUuid != null && vmContactNode.ChartVM.DicAllMessagelist.ContainsKey(_lastOldUuid))
                        {
                            vmContactNode.ChartVM.CurrentTime = GetDateTime(vmContactNode.ChartVM.DicAllMessagelist[_lastOldUuid].DateTime);
                        }
                        vmContactNode.ChartVM.LoadMessage(updateMessageList, start, XFMainConfig.GetJid(((NodeBase)vmContactNode).ImUserId).Bare, _lastOldUuid);
                        CurrentContactViewModel.CurrentContactVM.FreshCurrentContacts(((NodeBase)vmContactNode).Name, XFMainConfig.GetJid(((NodeBase)vmContactNode).ImUserId).Bare, isGroup, vmContactNode.ChartVM.CurrentMsgTime, vmContactNode.ChartVM.CurrentMsg, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "UpdateMessageListMethod:", "", true);
            }
        }

        /// <summary>
        /// Merges database rows after start with displayed messages whose R is neither 0 nor 1,
        /// sorts them, and returns, in reverse order, every item from the first UUID not yet in
        /// DicAllMessagelist onward. Returns null when nothing is new; along the way it refreshes
        /// the lookup dictionary and sets _lastOldUuid.
        /// </summary>
        private ObservableCollection<GardaViaMessageItemViewModel> GetUpdateMsgList(GardaViaMessageItemViewModel start)
        {
            List<GardaViaMessageItemViewModel> itemList = new List<GardaViaMessageItemViewModel>();
            bool isAdd = false;
            ObservableCollection<GardaViaMessageItemViewModel> dataBaseList = GetMessagesAfterMessage(start);
            HashSet<string> messageUuidList = new HashSet<string>();
            // The set of database UUIDs keeps displayed messages from being added a second time
            // below.
            foreach (var item in dataBaseList)
            {
                if (!messageUuidList.Contains(item.UUID))
                {
                    messageUuidList.Add(item.UUID);
                }
            }

            // Keeps the lookup dictionary in step with what is displayed, replacing stale entries.
            for (int i = 0; i < vmContactNode.ChartVM.Messagelist.Count; i++)
            {
                GardaViaMessageItemViewModel item = vmContactNode.ChartVM.Messagelist[i];
                if (item.Type != "moreMessage")
                {
                    if (!vmContactNode.ChartVM.DicAllMessagelist.ContainsKey(item.UUID))
                    {
                        vmContactNode.ChartVM.DicAllMessagelist.Add(item.UUID, item);
                    }
                    else
                    {
                        vmContactNode.ChartVM.DicAllMessagelist[item.UUID] = item;
                    }
                    if (item.R != 0 && item.R != 1)
                    {
                        if (!messageUuidList.Contains(item.UUID))
                        {
                            messageUuidList.Add(item.UUID);
                            // Such local items get their DateTime normalized by DateStringConvert,
                            // when it returns text, before they are sorted with the database rows.
                            string temp = DateTimeConverterHelper.DateStringConvert(item.DateTime);
                            if (!string.IsNullOrWhiteSpace(temp))
                            {
                                item.DateTime = temp;
                            }
                            dataBaseList.Add(item);
                        }
                    }
                }
            }
            // Sorts by the DateTime text, with RefIndex breaking ties.
            dataBaseList = new ObservableCollection<GardaViaMessageItemViewModel>(dataBaseList.OrderBy(item => item.DateTime).ThenBy(item => item.RefIndex));

            for (int i = 0; i < dataBaseList.Count; i++)
            {
                GardaViaMessageItemViewModel item = dataBaseList[i];
                if (!string.IsNullOrEmpty(item.UUID))
                {
                    if (!vmContactNode.ChartVM.DicAllMessagelist.ContainsKey(item.UUID))
                    {
                        // Only at the first unseen item: walks back to the nearest earlier item
                        // whose type is not 9 or 103 and keeps it as the anchor; sorted [A, B of
                        // type 9, C new] gives anchor A.
                        if (!isAdd)
                        {
                            isAdd = !isAdd;
                            for (int j = 1; i - j >= 0; j++)
                            {
                                if (dataBaseList[i - j] != null && dataBaseList[i - j].Type != "9" && dataBaseList[i - j].Type != "103")
                                {
                                    _lastOldUuid = dataBaseList[i - j].UUID;
                                    DrariBex_Core_Log.WriteLocalLog("UpdateMessageListMethod:" + ((NodeBase)vmContactNode).ImUserId, "_lastolduuid" + dataBaseList[i - j].UUID + " " + dataBaseList[i - j].MessageJson);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Known items still update their entry: a withdrawn one replaces the entry
                        // entirely, and R is copied across in every case.
                        if (GardaViaMsgTypeHelper.isWithdrawInfo(item.WithdrawMsg))
                        {
                            vmContactNode.ChartVM.DicAllMessagelist[item.UUID] = item;
                        }
                        vmContactNode.ChartVM.DicAllMessagelist[item.UUID].R = item.R;
                    }
                    // Once isAdd is set, every later item is collected, known or not, because the
                    // whole tail after the anchor is redrawn.
                    if (isAdd)
                    {
                        itemList.Add(item);
                    }
                }
            }
            if (!isAdd)
            {
                return null;
            }
            // Reversed, so the returned collection runs from the newest item to the oldest.
            itemList.Reverse();
            return new ObservableCollection<GardaViaMessageItemViewModel>(itemList);
        }

        /// <summary>
        /// Passes start, including null, straight to InitChartData on a fresh history view model
        /// for this contact.
        /// </summary>
        public ObservableCollection<GardaViaMessageItemViewModel> GetMessagesAfterMessage(GardaViaMessageItemViewModel start)
        {
            GardaViaHistoryViewModel vmHistory = new GardaViaHistoryViewModel(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName, XFMainConfig.GetJid(((NodeBase)vmContactNode).ImUserId).Bare, contactViewType);
            return vmHistory.InitChartData(start);
        }

        #endregion updateMessage

        /// <summary>
        /// On success the found item becomes needHandleItem, which the callback handlers below then
        /// act on.
        /// </summary>
        protected bool CheckItemExist(string uuid)
        {
            var item = GetMsgByUUID(uuid);
            if (item != null)
            {
                needHandleItem = item;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a new handler for each call from the factory, then gives it the group body and
        /// field id (-1 when there is no contact node) and the group flag.
        /// </summary>
        protected MessageHandleBase GetChatMessageHandle(GardaViaMessageItemViewModel item)
        {
            MessageHandleBase messageHandle = ChatMessageFactory.GetChatMessageHandle(item, chartHelper, null, null);
            messageHandle.SetgroupBody(((NodeBase)vmContactNode)?.GetGroupBody(), (vmContactNode != null ? (((NodeBase)vmContactNode).GetGroupFieldId()) : -1));
            messageHandle.SetHandle(isGroup, false, false, false);
            return messageHandle;
        }

        protected void DownloadfileMethod(string uuid)
        {
            if (CheckItemExist(uuid))
            {
                GetChatMessageHandle(needHandleItem).DownloadFiles();
            }
        }

        protected void OpenFolderMethod(string uuid)
        {
            if (CheckItemExist(uuid))
            {
                GetChatMessageHandle(needHandleItem).OpenFolder();
            }
        }

        protected void OpenFileMethod(string uuid)
        {
            if (CheckItemExist(uuid))
            {
                GetChatMessageHandle(needHandleItem).OpenFile();
            }
        }

        protected void CancleDownloadMethod(string uuid)
        {
            // Applies only to file messages: the item is marked cancelled and its state reset
            // before the file handler is asked to stop.
            if (CheckItemExist(uuid) && GardaViaMsgTypeHelper.IsFile(needHandleItem))
            {
                needHandleItem.Cancel = true;
                needHandleItem.FileUpDownState = FileState.Normal;
                (GetChatMessageHandle(needHandleItem) as FileMessageHandle).CancleDownload();
            }
        }

        /// <summary>
        /// 文件重新上传
        /// </summary>
        /// <param name="uuid"></param>
        protected void FileReUploadMethod(string uuid)
        {
            if (CheckItemExist(uuid))
            {
                GetChatMessageHandle(needHandleItem).ReUploadFile();
            }
        }

        /// <summary>
        /// 图片重新下载
        /// </summary>
        /// <param name="uuid"></param>
        protected void ImageReDownLoadMethod(string uuid)
        {
            if (CheckItemExist(uuid))
            {
                GetChatMessageHandle(needHandleItem).ReDownLoadFile();
            }
        }

        /// <summary>
        /// Opens the cloud drive for the logged-in user with the "FromMe" option, the same way for
        /// whichever message was clicked.
        /// </summary>
        protected void OpenSkyDriveMethod(string uuid)
        {
            SkyDriveMnger.SendMsgToSkyDrive(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.username, GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.password, null, null, false, false, false, "FromMe");
        }

        /// <summary>
        /// Opens the clicked link through the platform's default browser helper.
        /// </summary>
        protected void UrlClickMethod(string url)
        {
            ServiceUtils.defaultOpenBrowse(url);
        }
        #endregion Message

        #region contect menu

        /// <summary>
        /// Builds a menu item tagged with its MenuItemType, with normal and mouse-over icons loaded
        /// from WebChartLibrary pack resources and the MenuItemStyle3 style.
        /// </summary>
        protected MenuItem CreatNewMenuItem(string header, MenuItemType type, string normalImagePath, string mouseOverImagePath, Action<object, RoutedEventArgs> item_Click)
        {
            MenuItem mi = new MenuItem()
            {
                Tag = type
            };
            BitmapImage NormalIma = new BitmapImage();
            NormalIma.BeginInit();
            NormalIma.UriSource = new Uri("pack://application:,,,/WebChartLibrary;component/Images/" + normalImagePath, UriKind.RelativeOrAbsolute);
            NormalIma.EndInit();
            mi.SetValue(ControlAttachProperty.NormalImageProperty, NormalIma);
            BitmapImage MouseIma = new BitmapImage();
            MouseIma.BeginInit();
            MouseIma.UriSource = new Uri("pack://application:,,,/WebChartLibrary;component/Images/" + mouseOverImagePath, UriKind.RelativeOrAbsolute);
            MouseIma.EndInit();
            mi.SetValue(ControlAttachProperty.MouseOverImageProperty, MouseIma);
            mi.Header = header;
            mi.Click += new RoutedEventHandler((obj, eventArgs) =>
            {
                // The handler may be null; the browser selection is cleared after every click
                // either way.
                if (item_Click != null)
                {
                    item_Click(obj, eventArgs);
                }
                chartHelper.ClearSelect();
            });
            // FindResource throws if the style cannot be reached from this control's resources.
            mi.Style = FindResource("MenuItemStyle3") as Style;
            return mi;
        }

        /// <summary>
        /// Creates every menu item once; items wired to MenuItem_click are later told apart by
        /// their Tag.
        /// </summary>
        public virtual void CreateContext()
        {
            CopyMI = CreatNewMenuItem("复制", MenuItemType.Copy, @"右键复制 (1).png", @"右键复制 (2).png", itemCopy_Click);
            SaveMI = CreatNewMenuItem("保存", MenuItemType.Save, @"右键保存 (1).png", @"右键保存 (2).png", MenuItem_click);
            ForwardMI = CreatNewMenuItem("转发", MenuItemType.Forward, @"右键转发_03.png", @"右键转发_05.png", MenuItem_click);
            DeleteMI = CreatNewMenuItem("删除", MenuItemType.Delete, @"右键删除_blue.png", @"右键删除_white.png", ItemDelete_Click);
            PacketForwardMI = CreatNewMenuItem("多选", MenuItemType.PacketForward, @"右键多选(1).png", @"右键多选(2).png", ItemPacketForward_Click);
            WithdrawMI = new MenuItem();
            // For one specific school setting, withdraw stays a plain MenuItem with no header,
            // icon or click handler.
            if (SettingsFactory.CurrentSettings.SchoolNo != "dorronia")
            {
                WithdrawMI = CreatNewMenuItem("撤回", MenuItemType.Withdraw, @"撤回_04.png", @"撤回_06.png", ItemWithdraw_Click);
            }
            QuoteMI = CreatNewMenuItem("引用", MenuItemType.Quote, @"引用.png", @"引用_3.png", itemQuote_Click);
            // Created only when the setting enables it; otherwise the field stays null.
            if (SettingsFactory.CurrentSettings.ShowSaveToSkyAction)
            {
                SaveToSkyDriveMI = CreatNewMenuItem("保存到云盘", MenuItemType.SaveToSkyDrive, @"添加至云盘_03.png", @"添加至云盘_06.png", ItemSaveToSkyDrive_Click);
            }
            FaceSaveMI = CreatNewMenuItem("添加到表情", MenuItemType.FaceSave, @"添加到表情_03.png", @"添加到表情_05.png", MenuItem_click);
            OpenByLocalMI = CreatNewMenuItem("默认方式打开", MenuItemType.OpenByLocal, @"localopen_3.png", @"localopen_5.png", MenuItem_click);
            SendMessageMI = CreatNewMenuItem("发消息", MenuItemType.SendMessage, @"引用.png", @"引用_3.png", SendMessageMI_Click);
        }

        /// <summary>
        /// Passes an array with one default WebMenuItem value, so the menu is cleared and reopened,
        /// holding an item only if that value matches one of CreateMenu's cases.
        /// </summary>
        private void ShowMultipleMenu()
        {
            CreateMenu(new WebMenuItem[1]);
        }

        /// <summary>
        /// Remembers the right-clicked message for the click handlers; an unknown UUID opens no
        /// menu.
        /// </summary>
        private void ShowBrowserMenu(string uuid)
        {
            rightSelect = GetMsgByUUID(uuid);
            if (rightSelect != null)
            {
                DealWithShowBrowserMenu();
            }
        }

        private void DealWithShowBrowserMenu()
        {
            // Picks a layout by type code; a code not listed here opens no menu at all.
            switch (rightSelect.Type)
            {
                case "0"://text
                    ShowTextMenu();
                    break;

                case "102"://link
                case "mergeForward":
                    ShowLinkMenu();
                    break;

                case "1"://图片消息列表
                    ShowImageMenu();
                    break;

                case "2"://该消息为语音消息
                    ShowSoundMenu();
                    break;

                case "3":
                case "4":
                case "5":
                case "100":
                case "offlineFile":
                    ShowFileMenu();
                    break;

                default:
                    break;
            }
        }

        private void ShowFileMenu()
        {
            // The order of each array is the order in which the items appear in the menu.
            WebMenuItem[] items = new WebMenuItem[] { WebMenuItem.PacketForwardMI, WebMenuItem.ForwardMI, WebMenuItem.DeleteMI, WebMenuItem.WithdrawMI, WebMenuItem.SaveToSkyDriveMI };
            CreateMenu(items);
        }

        private void ShowSoundMenu()
        {
            WebMenuItem[] items = new WebMenuItem[] { WebMenuItem.PacketForwardMI, WebMenuItem.DeleteMI, WebMenuItem.WithdrawMI };
            CreateMenu(items);
        }

        private void ShowImageMenu()
        {
            WebMenuItem[] items = new WebMenuItem[] { WebMenuItem.CopyMI, WebMenuItem.PacketForwardMI, WebMenuItem.ForwardMI, WebMenuItem.DeleteMI, WebMenuItem.WithdrawMI, WebMenuItem.SaveMI, WebMenuItem.FaceSaveMI, WebMenuItem.SaveToSkyDriveMI };
            CreateMenu(items);
        }

        private void ShowLinkMenu()
        {
            WebMenuItem[] items = new WebMenuItem[] { WebMenuItem.PacketForwardMI, WebMenuItem.ForwardMI, WebMenuItem.DeleteMI, WebMenuItem.WithdrawMI };
            CreateMenu(items);
        }

        private void ShowTextMenu()
        {
            WebMenuItem[] items = new WebMenuItem[] { WebMenuItem.CopyMI, WebMenuItem.PacketForwardMI, WebMenuItem.ForwardMI, WebMenuItem.DeleteMI, WebMenuItem.WithdrawMI, WebMenuItem.QuoteMI };
            CreateMenu(items);
        }

        /// <summary>
        /// Rebuilds the menu on every right-click and then opens it, applying per-item conditions
        /// on the way.
        /// </summary>
        private void CreateMenu(WebMenuItem[] items)
        {
            this.ContextMenu.Items.Clear();
            foreach (var item in items)
            {
                switch (item)
                {
                    case WebMenuItem.ForwardMI:
                        AddMenuItem(ForwardMI);
                        break;

                    case WebMenuItem.CopyMI:
                        AddMenuItem(CopyMI);
                        break;

                    case WebMenuItem.DeleteMI:
                        AddMenuItem(DeleteMI);
                        break;

                    case WebMenuItem.WithdrawMI:
                        // Withdraw is shown to managers for any message, and otherwise only for
                        // the user's own sent messages.
                        if (!(IsManager() || (rightSelect.IsSend && WithdrawMI != null)))
                            continue;
                        AddMenuItem(WithdrawMI);
                        break;

                    case WebMenuItem.PacketForwardMI:
                        // Multi-select is offered only in the two specific person and group view
                        // classes, not in other subclasses.
                        if (!(this.GetType() == typeof(GardaViaPersonHuihuaView) || this.GetType() == typeof(GardaViaGroupHuihuaView)))
                            continue;
                        AddMenuItem(PacketForwardMI);
                        break;

                    case WebMenuItem.QuoteMI:
                        // Quote is never offered in history mode.
                        if (this.isHistory)
                            continue;
                        AddMenuItem(QuoteMI);
                        break;

                    case WebMenuItem.SaveMI:
                        AddMenuItem(SaveMI);
                        break;

                    case WebMenuItem.FaceSaveMI:
                        AddMenuItem(FaceSaveMI);
                        break;

                    case WebMenuItem.SaveToSkyDriveMI:
                        // Cloud save is skipped when settings did not create it.
                        if (this.SaveToSkyDriveMI != null)
                        {
                            AddMenuItem(SaveToSkyDriveMI);
                        }
                        break;

                    default:
                        break;
                }
            }
            this.ContextMenu.IsOpen = true;//右键菜单，添加到CopyMenu_Click里面不会显示
        }

        private void AddMenuItem(MenuItem mi)
        {
            // In copy-only mode every item except CopyMI is dropped.
            if (this.OnlyCopyMenu == false || mi == CopyMI)
                this.ContextMenu.Items.Add(mi);
        }

        /// <summary>
        /// 发送撤回消息
        /// </summary>
        public void WithdrawMsgMethod(GardaViaMessageItemViewModel sycmi)
        {
            if (vmContactNode.ChartVM != null)
            {
                // Withdraw checks and sending run on a new foreground thread so the UI is not
                // blocked.
                Thread threadSendWithdrawMsg = new Thread(SendWithdrawMsgMethod);
                threadSendWithdrawMsg.Start(sycmi);
            }
        }

        /// <summary>
        /// On the IM path a manager may always withdraw and others only within withDrawLimit
        /// minutes of the message time; with a limit of 2 and a message at 10:00, 10:01:59 passes
        /// and 10:02:01 fails. Other paths defer to the message's WithdrawMessage. Success sends a
        /// system record carrying the message UUID; failure shows an error tip.
        /// </summary>
        private void SendWithdrawMsgMethod(object obj)
        {
            try
            {
                GardaViaMessageItemViewModel sycmi = obj as GardaViaMessageItemViewModel;
                string strFailReason = "";
                bool canWithdraw = false;
                if (IMSelector.Instance.isIM == IMPassway.IM)
                {
                    if (IsManager())//是管理员不限时间
                    {
                        canWithdraw = true;
                    }
                    else
                    {
                        // An empty DateTime leaves canWithdraw false with no reason, so the
                        // generic failure text is shown.
                        if (!string.IsNullOrEmpty(sycmi.DateTime))
                        {
                            canWithdraw = (Convert.ToDateTime(sycmi.DateTime).AddMinutes(GardaViaUserManager.GardaViaMnger.withDrawLimit) >= DateTime.Now);
                            if (!canWithdraw)
                            {
                                strFailReason = "超过" + GardaViaUserManager.GardaViaMnger.withDrawLimit + "分钟，无法撤销";
                            }
                        }
                    }
                }
                else
                {
                    //判断是否可以撤销
                    canWithdraw = sycmi.WithdrawMessage(ref strFailReason, sycmi.IsSend, IsManager());
                }
                if (canWithdraw)
                {
                    GardaViaMsgRecord withdrawSysMsgRecord = new GardaViaMsgRecord();
                    withdrawSysMsgRecord.msg = "当前版本不支持此消息";
                    withdrawSysMsgRecord.sys = 1;
                    withdrawSysMsgRecord.t = 0;
                    withdrawSysMsgRecord.sysType = null;
                    withdrawSysMsgRecord.extras = new GardaViaSysMsgExtras();
                    withdrawSysMsgRecord.extras.uuid = sycmi.UUID;
                    // The record type depends on who withdraws: Withdraw for one's own message,
                    // ManagerWithdraw otherwise.
                    if (sycmi.IsSend)
                    {
                        //删除该消息相关的记录数组
                        if (isHistory)
                        {
                            // In history mode the record, and its separator if it was the last one
                            // in its minute, are removed at once.
                            RemoveRecordWithTime(sycmi.UUID);
                        }
                        withdrawSysMsgRecord.extras.sysType = GardaViaSysType.Withdraw;
                        withdrawSysMsgRecord.userName = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName;
                    }
                    else
                    {
                        withdrawSysMsgRecord.extras.sysType = GardaViaSysType.ManagerWithdraw;
                        // For field id 3 the user name gets one of two role prefixes, depending on
                        // whether MemberType is 2; other contacts use the plain user name.
                        if (((NodeBase)vmContactNode).GetGroupFieldId() == 3)
                        {
                            if (((GroupNode)vmContactNode).MemberType == 2)
                            {
                                withdrawSysMsgRecord.userName = "群主" + GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName;
                            }
                            else
                            {
                                withdrawSysMsgRecord.userName = "群管理员" + GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName;
                            }
                        }
                        else
                        {
                            withdrawSysMsgRecord.userName = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName;
                        }
                    }
                    List<GardaViaMsgRecord> list = new List<GardaViaMsgRecord>();
                    list.Add(withdrawSysMsgRecord);
                    DateTime dt = ServerTimer.Timer.CurrentTime;
                    // Fields are not zero-padded, so 9:05:03.007 is written as 9:5:3.7.
                    string dtStr = string.Format("{0}/{1}/{2} {3}:{4}:{5}.{6}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
                    ((NodeBase)vmContactNode).GetChartView().SendMessage(list, XFMainConfig.GetJid(((NodeBase)vmContactNode).ImUserId).Bare, dtStr, ((NodeBase)vmContactNode).GetGroupBody(), false, false);
                }
                else
                {
                    // Falls back to a generic failure text when no specific reason was set.
                    if (string.IsNullOrWhiteSpace(strFailReason))
                    {
                        strFailReason = "消息撤回失败";
                    }
                    // Shown through the dispatcher because this method runs on a worker thread.
                    this.Dispatcher.BeginInvoke(new System.Action<string, MessageBoxState>((tip, state) =>
                    {
                        TipAlert tipwindow = new TipAlert(state, tip, Application.Current.MainWindow);
                        tipwindow.ShowDialog();
                    }), strFailReason, MessageBoxState.error);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the message element, then its UUID from its minute's record list; when that list
        /// is empty, the separator element and key go as well and CurrentTime moves to the latest
        /// remaining minute key, or back to the 1970 marker when none are left.
        /// </summary>
        protected void RemoveRecordWithTime(string uuid)
        {
            GardaViaMessageItemViewModel sycmi = GetMsgByUUID(uuid);
            if (sycmi == null)
            {
                return;
            }
            DateTime datetime;
            // Looks up the record by the message's own minute key.
            DateTime.TryParse(sycmi.DateTime, out datetime);
            chartHelper.RemoveElement(uuid);
            if (_recordTimeDic.ContainsKey(GetHourAndMinute(datetime)))
            {
                _recordTimeDic[GetHourAndMinute(datetime)].RecordList.Remove(uuid);
                if (_recordTimeDic[GetHourAndMinute(datetime)].RecordList.Count == 0 && _recordTimeDic.ContainsKey(GetHourAndMinute(datetime)))
                {
                    chartHelper.RemoveElement(_recordTimeDic[GetHourAndMinute(datetime)].Uuid);
                    _recordTimeDic.Remove(GetHourAndMinute(datetime));
                    string key = GetHourAndMinute(new DateTime(1970, 1, 1));
                    foreach (KeyValuePair<string, RecordTimeDic> p in _recordTimeDic)
                    {
                        // String comparison works as time comparison because keys are fixed-width
                        // from year down to minute.
                        if (key.CompareTo(p.Key) < 0)
                        {
                            key = p.Key;
                        }
                    }
                    vmContactNode.ChartVM.CurrentTime = GetDateTime(key);
                }
            }
        }

        /// <summary>
        /// Does nothing here unless overridden; ItemDelete_Click calls it with the right-clicked
        /// UUID.
        /// </summary>
        public virtual void DeleteMsgMethod(string uuid)
        {
        }

        /// <summary>
        /// Does nothing here unless overridden.
        /// </summary>
        public virtual void ShowWhoMissedMsg(string uuid)
        {
        }

        private void ItemSaveToSkyDrive_Click(object arg1, RoutedEventArgs arg2)
        {
            SaveToSkyDriveMethod(rightSelect);
        }

        /// <summary>
        /// Asks for a target folder in a modal dialog; images first get their cached local path
        /// from GetImagePath, other types let their handler prepare the upload, and the outcome is
        /// shown as a success or error tip.
        /// </summary>
        private void SaveToSkyDriveMethod(GardaViaMessageItemViewModel sycmi)
        {
            if (vmContactNode.ChartVM != null)
            {
                FolderSelectWindow fsw = new FolderSelectWindow();
                fsw.Owner = Application.Current.MainWindow;
                if ((bool)fsw.ShowDialog())
                {
                    FolderModel fm = fsw.foldertree.SelectedItem as FolderModel;
                    OfflineFileRetData retdata = null;
                    if (sycmi.Type == "1")
                    {
                        sycmi.LocalFilePath = GetImagePath(sycmi);
                    }
                    else
                    {
                        GetChatMessageHandle(sycmi).SetSendToSkyDrive();
                    }
                    // retdata is filled by reference but not read afterwards here.
                    bool ok = sycmi.SaveToSkyDrive(fm.Id, ref retdata);
                    TipAlert.ShowTipAlert(ok ? MessageBoxState.Success : MessageBoxState.error, ok ? "保存成功" : "保存失败", Application.Current.MainWindow);
                }
            }
        }

        private void ItemWithdraw_Click(object arg1, RoutedEventArgs arg2)
        {
            WithdrawMsgMethod(rightSelect);
        }

        /// <summary>
        /// Does nothing here unless overridden; the multi-select item calls it.
        /// </summary>
        public virtual void PacketForwarMethod()
        {
        }

        private void ItemPacketForward_Click(object arg1, RoutedEventArgs arg2)
        {
            PacketForwarMethod();
        }

        private void ItemDelete_Click(object arg1, RoutedEventArgs arg2)
        {
            DeleteMsgMethod(rightSelect.UUID);
        }

        /// <summary>
        /// Copies whatever is selected in the browser, which need not be the right-clicked message.
        /// </summary>
        private void itemCopy_Click(object arg1, RoutedEventArgs arg2)
        {
            webChartBrowser.CopySelectContent();
        }

        private void SendMessageMI_Click(object arg1, RoutedEventArgs arg2)
        {
            // Looks up the sender of the right-clicked message and, if found, hands it to the
            // message manager's SendMsg_JudgeIfMyself.
            UserNode user = GardaViaUserManager.GardaViaMnger.GetUser(rightSelect.UserBare, rightSelect.UserName);
            if (user != null)
            {
                MessageMnger.SendMsg_JudgeIfMyself(user);
            }
        }

        private void itemQuote_Click(object arg1, RoutedEventArgs arg2)
        {
            QuoteMsgMethod(rightSelect);
        }

        /// <summary>
        /// Does nothing here unless overridden; the quote item passes the right-clicked message.
        /// </summary>
        public virtual void QuoteMsgMethod(GardaViaMessageItemViewModel rightSelect)
        {
        }

        /// <summary>
        /// Shared by the save, forward, add-to-face and open-by-default items: the Tag set in
        /// CreatNewMenuItem tells the handler which action to run on rightSelect.
        /// </summary>
        private void MenuItem_click(object sender, RoutedEventArgs arg2)
        {
            MenuItemType type = (MenuItemType)((sender as MenuItem).Tag);
            GetChatMessageHandle(rightSelect).MenuItem_click(type);
            return;
        }
        #endregion contect menu
    }
}
