/*
 * Turns one chat message view model into HTML, inserts it into the chat browser through
 * WebChartHelper, and drives the file transfers, sending and menu actions tied to that message. A
 * caller builds a subclass, which copies UUID, sender name and direction from the item. It then
 * calls SetHandle to set the group, batch, history and before/after flags and to compute the read
 * state and avatar. After that AddMessage, AddPacketForwardMessage or GetExportMessage get
 * htmlContent from the subclass, wrap it into htmlMessage with HtmlTextHelper and, except for
 * export, insert it. DownloadFile runs on its own thread.
 */
using System;
using DrariBex.Core.GardaVia;
using DrariBex.Core.ViewModel;
using WebChartLibrary.Template;
using agsXMPP.protocol.client;
using DrariBex.Core;
using DrariBex.Core.XMessage;
using System.Threading;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;
using DrariBex.Core.Helpers;
using DrariBex.Core.Node;
using System.IO;
using Microsoft.Win32;
using DrariBex.Common.Helper;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Common.TipWindow;
using WebChartLibrary;

namespace DrariBex.Contacts.ChatMessageHandle
{
    /// <summary>
    /// 消除来自聊天窗口的聊天信息的类
    /// </summary>
    public abstract class MessageHandleBase
    {
        /// <summary>
        /// 信息显示对象
        /// </summary>
        protected GardaViaMessageItemViewModel msgItem;
        /// <summary>
        /// 是否是发送的信息
        /// </summary>
        protected bool isSend;
        /// <summary>
        /// 是否是群信息
        /// </summary>
        protected bool isGroup;
        /// <summary>
        /// 是否是批量添加的信息,true之批量添加的信息进行的添加
        /// </summary>
        protected bool isAddMore;
        /// <summary>
        /// 是否是历史记录,是历史纪录需要先滚动至最底部
        /// </summary>
        protected bool isHistory;
        /// <summary>
        /// 是否是添加到开始
        /// </summary>
        protected bool isCheckBeforeAfter;
        /// <summary>
        /// 是否需要进行文件的上传
        /// </summary>
        protected bool isNeedUpload;
        /// <summary>
        /// 是否需要进行文件的下载
        /// </summary>
        protected bool isNeedDownload;
        /// <summary>
        /// 表示是否是未隐藏的转化信息
        /// </summary>
        public bool isHidden;
        /// <summary>
        /// 记录信息消除情况
        /// </summary>
        protected HrefType hrefType;
        /// <summary>
        /// 信息的uuid
        /// </summary>
        protected string uuid;
        /// <summary>
        /// 发送者头像
        /// </summary>
        public string header;
        /// <summary>
        /// 信息类型
        /// </summary>
        protected string type;
        /// <summary>
        /// 发送者名称
        /// </summary>
        protected string senderName;
        /// <summary>
        /// 组内变量
        /// </summary>
        protected string groupBody;
        /// <summary>
        /// 组内变量
        /// </summary>
        protected int groupFiledID;
        /// <summary>
        /// 插入信息的对象
        /// </summary>
        public WebChartHelper chartHelper;
        /// <summary>
        /// 准备导出的内容
        /// </summary>
        internal abstract void PrepareForExport();
        /// <summary>
        /// 封装可显示的内容
        /// </summary>
        public abstract void PrepareForAdd();
        /// <summary>
        /// 是否显示已读
        /// </summary>
        protected string loadState = HtmlTextHelper.Msg_State_Loaded;
        /// <summary>
        /// 内容
        /// </summary>
        protected string htmlContent = "";
        /// <summary>
        /// 最终产生的html
        /// </summary>
        protected string htmlMessage = "";


        /// <summary>
        /// 初始化消息处理对象
        /// </summary>
        /// <param name="item"></param>
        public MessageHandleBase(GardaViaMessageItemViewModel item, WebChartHelper webChartHelper)
        {
            // Identity and direction are copied out of the item once. Subclasses may later replace
            // uuid or msgItem, so the rest of the class reads these fields rather than the
            // original item.
            msgItem = item;
            uuid = msgItem.UUID;
            senderName = msgItem.UserName;
            isSend = msgItem.IsSend;
            chartHelper = webChartHelper;
        }
        /// <summary>
        /// 设置组变量
        /// </summary>
        /// <param name="groupBody"></param>
        /// <param name="groupFiledID"></param>
        public void SetgroupBody(string groupBody, int groupFiledID)
        {
            // Stored for later use: SendMsg appends groupBody to the body for group chats, and
            // withdraw notices pass groupFiledID to build their text. Until this is called they
            // are null and 0.
            this.groupBody = groupBody;
            this.groupFiledID = groupFiledID;
        }
        /// <summary>
        /// 设置相关条件
        /// </summary>
        /// <param name="isGroup">是否是群聊</param>
        /// <param name="isAddMore">是否是分批添加</param>
        /// <param name="isHistory">是否是历史纪录</param>
        /// <param name="isCheckBeforeAfter">是否添加到开头</param>
        public virtual void SetHandle(bool isGroup, bool isAddMore, bool isHistory, bool isCheckBeforeAfter)
        {
            // The flags must be set before InitHandle runs, because GetLoadStateHtml reads isGroup
            // to choose between the group and one-to-one state tables.
            this.isGroup = isGroup;
            this.isAddMore = isAddMore;
            this.isHistory = isHistory;
            this.isCheckBeforeAfter = isCheckBeforeAfter;
            InitHandle();
        }
        /// <summary>
        /// 初始化需要显示的内容
        /// </summary>
        public void InitHandle()
        {
            // Received messages keep the default Msg_State_Loaded; only sent messages get a state
            // from GetLoadStateHtml.
            if (isSend)
            {
                loadState = GetLoadStateHtml();
            }
            // Sets header, which every HTML builder below takes as the avatar source.
            GetContactHeader();
        }
        /// <summary>
        /// 加入转发的内容,qq
        /// </summary>
        public void AddPacketForwardMessage()
        {
            // Forwarded-message path. Content is prepared as in AddMessage, then wrapped with
            // GetPacketForwardDiv, which also carries the message time. Only a download can
            // follow, never an upload.
            PrepareForAdd();
            CreatePacketForwardMessage();
            InsertIntoBrowser();
            if (isNeedDownload)
            {
                StartDownloadFile();
            }
        }
        /// <summary>
        /// 创建转发的样式
        /// </summary>
        public virtual void CreatePacketForwardMessage()
        {
            // An empty htmlContent leaves htmlMessage unchanged, so InsertIntoBrowser inserts
            // nothing if it was still empty.
            if (!string.IsNullOrEmpty(htmlContent))
            {
                htmlMessage = HtmlTextHelper.GetPacketForwardDiv(senderName, header, htmlContent, uuid, loadState, type, msgItem.DateTime);
            }
        }
        /// <summary>
        /// 单挑信息处理入口,用户添加信息时的消息入口
        /// </summary>
        /// <param name="isHistrory"></param>
        /// <param name="searchUUID"></param>
        /// <returns></returns>
        public HrefType AddMessage(bool isHistrory = false, string searchUUID = "")
        {
            // This branch depends on the isHistory field set by SetHandle. With a history search
            // uuid, the matching message is marked Find and every other one Directed; for example
            // searchUUID "a1" marks only the handler whose uuid is "a1" as Find. Without a search
            // uuid, hrefType keeps its current value.
            if (isHistory && !string.IsNullOrWhiteSpace(searchUUID))
            {
                if (searchUUID == uuid)
                {
                    hrefType = HrefType.Find;
                }
                else
                {
                    hrefType = HrefType.Directed;
                }
            }
            // Order matters. PrepareForAdd fills htmlContent, and in some subclasses
            // isNeedDownload, before StartAddMessage builds and inserts the HTML. Transfers start
            // only after the insert call.
            PrepareForAdd();
            StartAddMessage();
            if (isNeedUpload)
            {
                StartUploadFile();
            }
            if (isNeedDownload)
            {
                StartDownloadFile();
            }
            // Returns hrefType, which GetHrefType may raise to Find for live messages.
            return GetHrefType();
        }
        /// <summary>
        /// 添加需要的内容
        /// </summary>
        public virtual void StartAddMessage()
        {
            CreateMessage();
            InsertIntoBrowser();
        }
        /// <summary>
        /// 加入生成的字符串,转化记录时的消息
        /// </summary>
        public string GetExportMessage()
        {
            // Export path: builds the same HTML as the display path, but returns it instead of
            // inserting it and starts no transfer.
            PrepareForExport();
            CreateMessage();
            return htmlMessage;
        }
        /// <summary>
        /// 判断是否应在底部
        /// </summary>
        /// <returns></returns>
        private HrefType GetHrefType()
        {
            // Only for a single live message (neither history nor batch) does a true CheckScrool
            // result turn hrefType into Find. Otherwise the value set in AddMessage, or the
            // default, stays.
            if (!isHistory && !isAddMore && chartHelper.CheckScrool())
            {
                hrefType = HrefType.Find;
            }
            return hrefType;
        }
        /// <summary>
        /// 整个html添加
        /// </summary>
        public virtual void CreateMessage()
        {
            // Picks one of four layouts: sent or received, each in a normal form or a before/after
            // form chosen by isCheckBeforeAfter. For example, a sent message with
            // isCheckBeforeAfter false goes to MyGetSendedDiv with type and the item's
            // UnreadCount. A received one with it true goes to GetBeforeAfterReceivedDiv with the
            // sender name.
            if (!string.IsNullOrEmpty(htmlContent))
            {
                if (isSend)
                {
                    if (isCheckBeforeAfter)
                    {
                        htmlMessage = HtmlTextHelper.GetBeforeAfterSendedDiv(header, htmlContent, uuid, loadState, true);
                    }
                    else
                    {
                        htmlMessage = HtmlTextHelper.MyGetSendedDiv(header, htmlContent, uuid, loadState, type, msgItem.UnreadCount);
                    }
                }
                else
                {
                    if (isCheckBeforeAfter)
                    {
                        htmlMessage = HtmlTextHelper.GetBeforeAfterReceivedDiv(senderName, header, htmlContent, uuid, loadState, false, false);
                    }
                    else
                    {
                        htmlMessage = HtmlTextHelper.MyGetReceivedDiv(senderName, header, htmlContent, uuid, loadState, type);
                    }
                }
            }
        }
        /// <summary>
        /// 插入内容
        /// </summary>
        public virtual void InsertIntoBrowser()
        {
            // Batch additions pass only the HTML to InsertMoreElement. Single messages go to
            // InsertOrReviseElement keyed by uuid, together with hrefType.
            if (!string.IsNullOrEmpty(htmlMessage))
            {
                if (isAddMore)
                {
                    chartHelper.InsertMoreElement(htmlMessage);
                }
                else
                {
                    chartHelper.InsertOrReviseElement(uuid, htmlMessage, hrefType, false, "");
                }
            }
        }
        /// <summary>
        /// 获取是否已读或是否发送
        /// </summary>
        /// <returns></returns>
        protected string GetLoadStateHtml()
        {
            // Maps the item's R code to a status HTML fragment, using separate tables for group
            // and one-to-one sends. Group: -1 Loading, 0 and 1 Loaded, 2 Message time-out, 3
            // LogOut time-out, any other value an empty string. One-to-one: -1 Loading, 0 Readed,
            // 1 Sended, 2 Message time-out, 3 and 4 LogOut time-out, any other value Loading. The
            // time-out fragments take uuid. Received messages get an empty string.
            string tmp = "";
            if (isSend)
            {
                if (isGroup)
                {
                    if (msgItem.R == -1)
                    {
                        tmp = HtmlTextHelper.Msg_State_Loading;
                    }
                    else if (msgItem.R == 0)
                    {
                        tmp = HtmlTextHelper.Msg_State_Loaded;
                    }
                    else if (msgItem.R == 1)
                    {
                        tmp = HtmlTextHelper.Msg_State_Loaded;
                    }
                    else if (msgItem.R == 2)
                    {
                        tmp = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.Message);
                    }
                    else if (msgItem.R == 3)
                    {
                        tmp = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.LogOut);
                    }
                }
                else
                {
                    if (msgItem.R == -1)
                    {
                        tmp = HtmlTextHelper.Msg_State_Loading;
                    }
                    else if (msgItem.R == 0)
                    {
                        tmp = HtmlTextHelper.Msg_State_Readed;
                    }
                    else if (msgItem.R == 1)
                    {
                        tmp = HtmlTextHelper.Msg_State_Sended;
                    }
                    else if (msgItem.R == 2)
                    {
                        tmp = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.Message);
                    }
                    else if (msgItem.R == 3)
                    {
                        tmp = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.LogOut);
                    }
                    else if (msgItem.R == 4)
                    {
                        tmp = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.LogOut);
                    }
                    else
                    {
                        tmp = HtmlTextHelper.Msg_State_Loading;
                    }
                }
            }
            return tmp;
        }
        /// <summary>
        /// 获取图像到对象
        /// </summary>
        protected void GetContactHeader()
        {
            // There are three avatar sources: the logged-in user's own header for sent messages,
            // the sender's header looked up by UserBare for received ones, and otherwise the
            // default image under the startup folder. Each path is passed through Uri and back to
            // a string.
            if (isSend)
            {
                GardaViaUserHeaderManager headerManager = new GardaViaUserHeaderManager(XFMainConfig.GetJid(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId).Bare, false);
                header = new Uri(headerManager.GetRelativeHeader(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId)).ToString();
            }
            else if (msgItem != null && msgItem.UserBare != null)
            {
                GardaViaUserHeaderManager headerManager = new GardaViaUserHeaderManager(msgItem.UserBare, false);
                // The id is the part of UserBare before its last '@'; for example "alice@host"
                // gives "alice". A UserBare without '@' makes Substring throw.
                header = new Uri(headerManager.GetRelativeHeader(msgItem.UserBare.Substring(0, msgItem.UserBare.LastIndexOf('@')))).ToString();
            }
            else
            {
                // Reached for a received message whose msgItem or UserBare is null.
                header = new Uri(System.Windows.Forms.Application.StartupPath + "\\Images\\defaultheaderImage.png").ToString();
            }
        }
        /// <summary>
        /// 再次上传文件
        /// </summary>
        public void ReUploadFile()
        {
            // Restarts the upload and then calls the OnDownloading hook. StartUploadFile
            // subscribes its event handlers again on every call.
            StartUploadFile();
            OnDownloading();
        }
        /// <summary>
        /// 上传文件
        /// </summary>
        private void StartUploadFile()
        {
            OfflineFileViewModel ofvm = new OfflineFileViewModel();
            // The existence check follows IsDirectory: a file item needs an existing file and a
            // directory item an existing folder. If the check fails, a modal error tip is shown
            // over the main window and nothing is changed or uploaded.
            if ((!File.Exists(msgItem.LocalFilePath) && !msgItem.IsDirectory) ||
                (!Directory.Exists(msgItem.LocalFilePath) && msgItem.IsDirectory))
            {
                TipAlert alert = new TipAlert(MessageBoxState.MBS_ERROR, "未找到相关文件", System.Windows.Application.Current.MainWindow);
                alert.ShowDialog();
                return;
            }
            // The last argument is true for a file and false for a directory.
            ofvm.Init(msgItem.LocalFilePath,null, "", !msgItem.IsDirectory);
            msgItem.FileUpDownState = FileState.Started;
            // These handlers are added with += on every call. UploadFileComplate is assigned
            // instead, so it replaces any earlier completion handler.
            msgItem.UpDownProcessChanged += new Action<GardaViaMessageItemViewModel, string>(OnProcessChanged);
            msgItem.UploadFileComplate = new Action<GardaViaMessageItemViewModel>(OnUploadFileCompalte);
            msgItem.UploadFileFailed += new Action<GardaViaMessageItemViewModel>(OnUploadFileFailed);
            msgItem.ZipStarted += new Action<GardaViaMessageItemViewModel>(OnZipStarted);
            msgItem.ZipFinished += new Action<GardaViaMessageItemViewModel>(OnZipFinished);
            // State and hooks are set before the upload begins, so events raised during it reach
            // this handler.
            msgItem.UploadOfflineFileOrDirect(ofvm);
        }

        /// <summary>
        /// Zip hooks are empty here and meant for subclasses to override; StartUploadFile wires
        /// them to the item's ZipStarted and ZipFinished events.
        /// </summary>
        public virtual void OnZipFinished(GardaViaMessageItemViewModel obj)
        {
        }

        public virtual void OnZipStarted(GardaViaMessageItemViewModel obj)
        {
        }

        #region 事件处理
        /// <summary>
        /// 处理文件上传失败事件
        /// </summary>
        /// <param name="obj"></param>
        public virtual void OnUploadFileFailed(GardaViaMessageItemViewModel obj)
        {
            
        }
        /// <summary>
        /// 处理文件上传完成事件
        /// </summary>
        /// <param name="obj"></param>
        public virtual void OnUploadFileCompalte(GardaViaMessageItemViewModel obj)
        {
            
        }
        /// <summary>
        /// 响应进度改变事件
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="value"></param>
        public virtual void OnProcessChanged(GardaViaMessageItemViewModel arg1, string value)
        {

        }
        #endregion
        /// <summary>
        /// 发送消息
        /// </summary>
        protected void SendMsg()
        {
            // Builds an XMPP chat message to the item's UserBare from the client's own JID. For
            // groups the body is MessageJson followed by groupBody. If SetgroupBody was never
            // called, groupBody is null and the body is MessageJson alone.
            Message msg = new Message();
            msg.To = new agsXMPP.Jid(msgItem.UserBare);
            msg.From = DrariBex.Core.GardaViaXMPPClient.Client.AgsXmpp.MyJID;
            if (isGroup)
            {
                msg.Body = msgItem.MessageJson + groupBody;
            }
            else
            {
                msg.Body = msgItem.MessageJson;
            }
            // The type is chat even for group messages; the group case is passed to IMSelector
            // separately.
            msg.Type = MessageType.chat;
            msg.Html = new agsXMPP.protocol.extensions.html.Html();
            msg.Id = agsXMPP.Id.GetNextId();
            // The return-receipt child is built from the item's UUID, which is also the key under
            // which AddIntoReturnReceiptManager stores the record. The stanza Id comes from
            // agsXMPP's generator.
            msg.AddChild(GardaViaReturnReceiptManager.Mnger.AddReturnReceiptWithId(msgItem.UUID));
            // The record is registered before the message is handed to IMSelector, and history is
            // saved afterwards.
            AddIntoReturnReceiptManager(msg);
            IMSelector.Instance.SendMessage(msg, msgItem.UUID, isGroup, GardaViaMsgTypeHelper.GetPushDesc(msgItem));
            XMessageManager.MessageMnger.SendMsg_SaveGardaViaHistory(msgItem);
        }
        /// <summary>
        /// 增加回执管理
        /// </summary>
        /// <param name="msg"></param>
        private void AddIntoReturnReceiptManager(Message msg)
        {
            // Stores the sent stanza and its display item under the UUID. The send time is the
            // item's DateTime when that parses, and the current server time otherwise.
            GardaViaReturnReceiptViewModel record = new GardaViaReturnReceiptViewModel();
            DateTime send = new DateTime();
            if (DateTime.TryParse(msgItem.DateTime, out send))
            {
                record.SendTime = send;
            }
            else
            {
                record.SendTime = DrariBex.Core.ServerTimer.Timer.CurrentTime;
            }
            record.SendMessage = msg;
            record.ShowMessage = msgItem;
            record.ID = msgItem.UUID;
            // For Type "1", OfflineFileId on ShowMessage is cleared before the record is stored.
            if (msgItem.Type == "1")
            {
                record.ShowMessage.OfflineFileId = "";
            }
            try
            {
                // An existing record with the same UUID is replaced rather than duplicated. Any
                // exception from the list is swallowed, so the send continues regardless.
                if (GardaViaReturnReceiptManager.Mnger.ReceiptList.ContainsKey(record.ID))
                {
                    GardaViaReturnReceiptManager.Mnger.ReceiptList[record.ID] = record;
                }
                else
                {
                    GardaViaReturnReceiptManager.Mnger.ReceiptList.Add(record.ID, record);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 文件下载
        /// </summary>
        public void ReDownLoadFile()
        {
            StartDownloadFile();
        }
        /// <summary>
        /// 不阻塞窗口显示开辟进程下载
        /// </summary>
        public void StartDownloadFile()
        {
            // DownloadFile runs on a new thread, so overrides of Downloading, DownloadSuccess and
            // DownloadFailed run off the UI thread.
            Thread t = new Thread(DownloadFile);
            t.Start();
        }
        /// <summary>
        /// 下载文件
        /// </summary>
        private void DownloadFile()
        {
            try
            {
                // Downloading decides the outcome. The base version returns false, so without an
                // override every call ends in DownloadFailed.
                if (Downloading())
                {
                    DownloadSuccess();
                }
                else
                {
                    DownloadFailed();
                }
                // After either result, the view is scrolled to the end when CheckScrool returns
                // false. Any exception is swallowed and the thread ends quietly.
                if (!chartHelper.CheckScrool())
                {
                    chartHelper.ScrollToEnd();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 文件下载完毕，界面处理
        /// </summary>
        public virtual void DownloadSuccess()
        {
        }
        /// <summary>
        /// 文件下载失败，界面处理
        /// </summary>
        public virtual void DownloadFailed()
        {

        }
        /// <summary>
        /// 文件下载中
        /// </summary>
        /// <returns></returns>
        public virtual bool Downloading()
        {
            return false;
        }
        /// <summary>
        /// 文件补下载
        /// </summary>
        public void ReDownloadFiles()
        {
            // Restarts the transfer without asking for a target again, reusing the LocalFilePath
            // chosen earlier.
            StartDownloadFiles();
        }
        /// <summary>
        /// 下载文件
        /// </summary>
        public void DownloadFiles()
        {
            // The transfer starts only if the user picked a target in PreapareForDownload.
            if (PreapareForDownload())
            {
                StartDownloadFiles();
            }
        }
        /// <summary>
        /// 下载准备
        /// </summary>
        /// <returns></returns>
        private bool PreapareForDownload()
        {
            // For a directory, the user picks a parent folder, and the target is that folder plus
            // the last segment of msgItem.Name after trailing slashes are trimmed. For example,
            // Name "docs\" with "D:\out" chosen gives "D:\out\docs". A segment that is empty, "."
            // or ".." is refused and returns false.
            if (msgItem.IsDirectory)
            {
                OpenFileOrFolderDialogEx dialogExForFolder = new OpenFileOrFolderDialogEx(null);
                dialogExForFolder.ShowFileDialog(false);
                if (dialogExForFolder.IsDialogResult == true && dialogExForFolder.FolderNames != null && dialogExForFolder.FolderNames.Length > 0)
                {
                    string folderName = System.IO.Path.GetFileName(msgItem.Name.TrimEnd('\\', '/'));
                    if (string.IsNullOrEmpty(folderName) || folderName == "." || folderName == "..")
                    {
                        return false;
                    }
                    msgItem.LocalFilePath = System.IO.Path.Combine(dialogExForFolder.FolderNames[0], folderName);
                    return true;
                }
            }
            else
            {
                // For a file, a save dialog proposes msgItem.Name followed by a space, as the
                // format string builds it. Cancelling returns false.
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Title = "保存";
                dialog.FileName = string.Format("{0} ", msgItem.Name);
                if (dialog.ShowDialog() == true)
                {
                    msgItem.LocalFilePath = dialog.FileName;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 下载文件事件
        /// </summary>
        private void StartDownloadFiles()
        {
            // State and hooks are set before DownloadOfflineFileOrDirect begins, and OnDownloading
            // is called after it. The += handlers are added again on each call, including through
            // ReDownloadFiles.
            msgItem.FileUpDownState = FileState.Downloading;
            msgItem.UpDownProcessChanged += new Action<GardaViaMessageItemViewModel, string>(OnProcessChanged);
            msgItem.DownloadFileComplate += new Action<GardaViaMessageItemViewModel>(OnDownloadFileComplate);
            msgItem.DownloadFailed += new Action<GardaViaMessageItemViewModel>(OnDownloadFailed);
            msgItem.UzipStarted += new Action<GardaViaMessageItemViewModel>(OnUzipStarted);
            msgItem.UzipFinished += new Action<GardaViaMessageItemViewModel>(OnUzipFinished);
            msgItem.DownloadOfflineFileOrDirect();
            OnDownloading();
        }
        /// <summary>
        /// 设置成派也下载
        /// </summary>
        public void SetSendToSkyDrive()
        {
            // Removing before adding means repeated calls add no further OnProcessChanged
            // subscriptions. The completion hook is assigned, replacing any earlier one.
            msgItem.UpDownProcessChanged -= new Action<GardaViaMessageItemViewModel, string>(OnProcessChanged);
            msgItem.UpDownProcessChanged += new Action<GardaViaMessageItemViewModel, string>(OnProcessChanged);
            msgItem.UploadFileComplate = new Action<GardaViaMessageItemViewModel>(OnUploadFileCompalte);
        }
        /// <summary>
        /// 文件下载时界面处理
        /// </summary>
        public virtual void OnDownloading()
        {

        }
        /// <summary>
        /// 文件检出成功时界面处理
        /// </summary>
        /// <param name="obj"></param>
        public virtual void OnUzipFinished(GardaViaMessageItemViewModel obj)
        {
           
        }
        /// <summary>
        /// 文件检出时界面处理
        /// </summary>
        /// <param name="obj"></param>
        public virtual void OnUzipStarted(GardaViaMessageItemViewModel obj)
        {

        }
        /// <summary>
        /// 文件下载失败时界面处理
        /// </summary>
        /// <param name="obj"></param>
        public virtual void OnDownloadFailed(GardaViaMessageItemViewModel obj)
        {

        }
        /// <summary>
        /// 文件下载成功时界面处理
        /// </summary>
        /// <param name="obj"></param>
        public virtual void OnDownloadFileComplate(GardaViaMessageItemViewModel obj)
        {

        }
        /// <summary>
        /// 菜单点击入口
        /// </summary>
        /// <param name="tag"></param>
        internal void MenuItem_click(MenuItemType tag)
        {
            // Routes a context-menu choice to its action. Save, FaceSave and OpenByLocal go to
            // virtual hooks that are empty here, Forward opens a window, and any other value is
            // ignored.
            switch (tag)
            {
                case MenuItemType.Save:
                    MenuItemSave_Click();
                    break;
                case MenuItemType.Forward:
                    MenuItemForward_Click();
                    break;
                case MenuItemType.FaceSave:
                    MenuItemFaceSave_Click();
                    break;
                case MenuItemType.OpenByLocal:
                    MenuItemOpenByLocal_CLick();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 本地打开
        /// </summary>
        public virtual void MenuItemOpenByLocal_CLick()
        {
            
        }
        /// <summary>
        /// 表情另存
        /// </summary>
        public virtual void MenuItemFaceSave_Click()
        {

        }
        /// <summary>
        /// 转发
        /// </summary>
        private void MenuItemForward_Click()
        {
            // Opens a modal forward dialog for this item, owned by the main window, and blocks
            // until it closes.
            new ForwardSelectWindow(msgItem) { Owner = System.Windows.Application.Current.MainWindow }.ShowDialog();

        }
        /// <summary>
        /// 另存
        /// </summary>
        public virtual void MenuItemSave_Click()
        {
            
        }
        /// <summary>
        /// 消息点击事件
        /// </summary>
        /// <param name="contactbare"></param>
        public virtual void Message_Click(string contactbare=null)
        {
        }
        /// <summary>
        /// 打开文件
        /// </summary>
        public virtual void OpenFile()
        {
            
        }
        /// <summary>
        /// 打开文件夹
        /// </summary>
        public virtual void OpenFolder()
        {
            
        }
    }

}
