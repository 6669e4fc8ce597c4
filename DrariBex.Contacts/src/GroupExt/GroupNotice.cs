/*
 * Backs a group announcement screen. GroupNoticeViewModel fetches pages of notice records from the
 * server on the thread pool and wraps each record in a GroupNoticeItemModel. Each item model
 * splits the record's attachments into image and document GroupNoticeRes items. Each
 * GroupNoticeRes derives a per-notice cache folder under the group cache directory and creates it.
 * Image resources are queued with GardaViaGroupNoticeImageMnger, which the view model starts after
 * each loaded batch. Thumbnails and full images are downloaded with WebClient into that folder and
 * tracked by State (-1 not started, 0 downloading, 1 available, 2 failed); publishing uploads the
 * composed title, content and chosen files, then sends a group message.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using DrariBex.Core.GardaVia;
using DrariBex.Common.Helper;
using System.Net;
using System.Web;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Common;
using System.Collections.ObjectModel;
using DrariBex.Contacts.GroupEx;
using System.Windows;
using System.Security.AccessControl;
using DrariBex.Core;
using DrariBex.Core.Node;
using DrariBex.Core.XMessage;
using DrariBex.History.Data;
using System.Windows.Forms;
using System.Threading;
using DrariBex.History;

namespace DrariBex.Contacts.GroupExt
{
    /// <summary>
    /// 群公告VM
    /// </summary>
    public class GroupNoticeItemModel : ViewModelBase
    {
        /// <summary>
        /// Group id and field id are only passed on to each GroupNoticeRes, which builds its cache
        /// folder path from them.
        /// </summary>
        private string groupId;
        private int iFieldId;
        /// <summary>
        /// Server record this item wraps; the view model reads Record.id for paging anchors,
        /// removal and the cache folder name.
        /// </summary>
        private GroupDspRecord record;
        public GroupDspRecord Record
        {
            get { return record; }
        }
        private int iMemberType;
        public int MemberType
        {
            get { return iMemberType; }
            set
            {
                iMemberType = value;
                RaisePropertyChanged("MemberType");
            }
        }
        private string nTitle;
        public string NTitle
        {
            get { return nTitle; }
            set
            {
                nTitle = value;
                RaisePropertyChanged("NTitle");
            }
        }
        private string nContent;
        public string NContent
        {
            get { return nContent; }
            set
            {
                nContent = value;
                RaisePropertyChanged("NContent");
            }
        }
        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }
        private string dateline;
        public string DateLine
        {
            get { return dateline; }
            set
            {
                dateline = value;
                RaisePropertyChanged("DateLine");
            }
        }
        private string header;
        public string Header
        {
            get { return header; }
            set
            {
                header = value;
                RaisePropertyChanged("Header");
            }
        }

        private ObservableCollection<GroupNoticeRes> imgResources;
        public ObservableCollection<GroupNoticeRes> ImgResources
        {
            get { return imgResources; }
            set
            {
                imgResources = value;
                RaisePropertyChanged("ImgResources");
            }
        }

        private ObservableCollection<GroupNoticeRes> docResources;
        public ObservableCollection<GroupNoticeRes> DocResources
        {
            get { return docResources; }
            set
            {
                docResources = value;
                RaisePropertyChanged("DocResources");
            }
        }
        public GroupNoticeItemModel()
        {

        }
        /// <summary>
        /// Populates display fields from the record, then builds attachment resources and starts
        /// the avatar lookup.
        /// </summary>
        public GroupNoticeItemModel(GroupDspRecord record, string strGroupId, int iFieldId, int iMemberType)
        {
            this.record = record;
            this.NTitle = this.record.title;
            // When the record has no content, NContent stays null.
            if (this.record.content != null)
            {
                // "</br>" is turned into a newline before HTML entities are decoded, so "a</br>b
                // &amp; c" becomes "a", newline, "b & c".
                this.NContent = HttpUtility.HtmlDecode((this.record.content).Replace("</br>", "\n"));
            }
            this.Name = this.record.name;
            // Multiplying by 1000L makes the arithmetic long, so a large dateline cannot overflow
            // int; 1500000000 is passed to the formatter as "1500000000000".
            this.DateLine = DateTimeConverterHelper.GroupNoticeDtFormat((record.dateline * 1000L).ToString());
            // The placeholder avatar is written to the field directly, without a change
            // notification; InitHeader replaces it through the notifying Header setter.
            this.header = System.Windows.Forms.Application.StartupPath + "\\Images\\defaultheader\\userheader.png";
            this.groupId = strGroupId;
            this.iFieldId = iFieldId;
            this.iMemberType = iMemberType;
            // InitRes must run after groupId and iFieldId are assigned, because each
            // GroupNoticeRes builds its cache path from them.
            InitRes();
            InitHeader();
        }
        /// <summary>
        /// 初始化资源
        /// </summary>
        private void InitRes()
        {
            // With no attachments, ImgResources and DocResources stay null; OpenImage checks for
            // that.
            if (this.record != null && this.record.attachmentList != null && this.record.attachmentList.Length > 0)
            {
                List<GroupNoticeRes> imgs = new List<GroupNoticeRes>();
                List<GroupNoticeRes> docs = new List<GroupNoticeRes>();
                foreach (var item in this.record.attachmentList)
                {
                    // Only the exact type "image" counts as an image; every other type, including
                    // null, becomes a document.
                    if (item.type == "image")
                    {
                        // GroupNoticeRes throws ArgumentException for a notice id that resolves
                        // outside the cache root. The exception leaves this constructor, and the
                        // calling worker's catch discards the whole batch.
                        imgs.Add(new GroupNoticeRes(item, this.groupId, this.iFieldId, this.record.id));
                    }
                    else
                    {
                        docs.Add(new GroupNoticeRes(item, this.groupId, this.iFieldId, this.record.id));
                    }
                }
                ImgResources = new ObservableCollection<GroupNoticeRes>(imgs);
                DocResources = new ObservableCollection<GroupNoticeRes>(docs);
            }
        }
        /// <summary>
        /// Asks the avatar manager for a local image of the poster. The callback accepts only a
        /// non-blank path to an existing file. Any exception is swallowed, so the default avatar
        /// remains.
        /// </summary>
        private void InitHeader()
        {
            try
            {
                GardaViaUserHeaderManager headerManager = new GardaViaUserHeaderManager(XFMainConfig.GetJid(this.record.uid).Bare, false);
                headerManager.InitUserHeader(this.record.uid, new Action<string>((strLocalImageUrl) =>
                {
                    if (!string.IsNullOrWhiteSpace(strLocalImageUrl) && File.Exists(strLocalImageUrl))
                    {
                        this.Header = strLocalImageUrl;
                    }
                }));
            } catch {}
        }
    }
    /// <summary>
    /// 群公告资源VM
    /// </summary>
    public class GroupNoticeRes : ViewModelBase
    {
        /// <summary>
        /// -1 means nothing attempted, 0 a download in progress, 1 file available, 2 download
        /// failed or path rejected.
        /// </summary>
        private int istate = -1;
        private string downloadPercent = "0%";
        private string groupId;
        private int iFieldId;
        private string noticeId;
        /// <summary>
        /// Set to GroupCacheDir\&lt;groupId&gt;_&lt;fieldId&gt;\GroupNotice\&lt;noticeId&gt;. This
        /// is the same layout as the view model's GroupCache_NoticeDir plus the notice id, so
        /// RemoveNotice's folder delete clears these files.
        /// </summary>
        private string currentNoticeCacheDir;

        private GroupDspResRecord atta;
        public GroupDspResRecord Atta
        {
            get
            {
                return atta;
            }
        }
        private string resName;
        public string ResName
        {
            get { return resName; }
            set
            {
                resName = value;
                RaisePropertyChanged("ResName");
            }
        }
        /// <summary>
        /// Size in bytes, taken from the record or from FileInfo.Length for files picked for
        /// publishing.
        /// </summary>
        private double resLenght;
        public double ResLenght
        {
            get { return resLenght; }
            set
            {
                resLenght = value;
                RaisePropertyChanged("ResLenght");
            }
        }
        private string type;
        public string DType
        {
            get { return type; }
            set
            {
                type = value;
                RaisePropertyChanged("DType");
            }
        }
        private string imageUrl;
        public string ImageUrl
        {
            get { return imageUrl; }
            set
            {
                imageUrl = value;
                RaisePropertyChanged("ImageUrl");
            }
        }

        private double progress;
        public double Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                RaisePropertyChanged("Progress");
            }
        }
        public int State
        {
            get { return istate; }
            set
            {
                istate = value;
                RaisePropertyChanged("State");
            }
        }
        /// <summary>
        /// For server resources, this holds the full-image path set by InitImage or DownloadImage,
        /// even before that file exists. For resources added by AddImgRes/AddDocRes, it is the
        /// user's file, which PublishNotice uploads.
        /// </summary>
        public string LocalFilePath { get; set; }
        public string DownloadPrecent
        {
            get { return downloadPercent; }
            set
            {
                downloadPercent = value;
                RaisePropertyChanged("DownloadPrecent");
            }
        }
        /// <summary>
        /// Used for files picked for publishing: Atta and the cache folder stay unset, so only
        /// name, size, type and LocalFilePath carry data.
        /// </summary>
        public GroupNoticeRes()
        { }
        public GroupNoticeRes(GroupDspResRecord atta, string strGroupId, int iFieldId, string noticeId)
        {
            this.atta = atta;
            // Display name is the record's name and suffix concatenated as they are.
            this.resName = atta.name + atta.resSuffix;
            this.resLenght = atta.size;
            this.type = atta.type;
            if (this.type == "image")
            {
                // Images show a packaged placeholder until a thumbnail is downloaded; other types
                // get an icon chosen from the file name.
                this.ImageUrl = "/DrariBex.Common;component/CustomResources/GroupNotice/img_default.png";
            }
            else
            {
                ImageUrl = FileTypeUrlHelper.GetFileTypeURL(this.resName, true);
            }
            this.groupId = strGroupId;
            this.iFieldId = iFieldId;
            this.noticeId = noticeId;
            string noticeCacheRoot = ApplicationDataCacheDir.GroupCacheDir + @"\" + this.groupId + "_" + this.iFieldId + @"\GroupNotice";
            this.currentNoticeCacheDir = noticeCacheRoot + @"\" + this.noticeId;
            // The notice id comes from the server record. The combined path must resolve strictly
            // inside the GroupNotice root. An id such as "..\x" resolves beside that folder, and
            // an empty id resolves to the root itself; both throw here.
            if (!IsWithinDir(noticeCacheRoot, this.currentNoticeCacheDir))
            {
                throw new ArgumentException("Invalid notice id.", "noticeId");
            }
            if (!Directory.Exists(currentNoticeCacheDir))
            {
                // The access rule is added only when the folder is newly created; an existing
                // folder keeps its permissions.
                DirectoryInfo info = Directory.CreateDirectory(currentNoticeCacheDir);
                DirectorySecurity dirS = info.GetAccessControl();
                // With ContainerInherit plus InheritOnly, the full-control rule for "Users"
                // applies to subfolders created later, not to this folder itself or to files.
                dirS.AddAccessRule(new FileSystemAccessRule("Users", FileSystemRights.FullControl, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow));
                info.SetAccessControl(dirS);
            }
            if (type == "image")
            {
                // Image resources are registered under the group id and field id as text;
                // GroupNoticeViewModel calls RunGroupNotice with the same keys after loading a
                // batch.
                GardaViaGroupNoticeImageMnger.AddGroupQueue(this.groupId, this.iFieldId.ToString(), this);
            }
        }
        /// <summary>
        /// 是否有缩略图，如果没有就下载缩略图
        /// </summary>
        public void InitImage()
        {
            // Returns when a thumbnail is already available or being fetched; states -1 and 2 lead
            // to a new attempt.
            if (State == 1 || State == 0)
            {
                return;
            }
            // Thumbnail URL; the full-image request in DownloadImage differs only in the first
            // boolean argument.
            string strImageUrl = XFMainConfig.GetZenrerenResDownLoadUrl(this.Atta.id, true, true);
            // Both names use the record's resName field, not the display ResName: the thumbnail is
            // "<resName>.small.jpg" and the full file "<resName><resSuffix>".
            string strSmallFilePath = this.currentNoticeCacheDir + @"\" + this.Atta.resName + ".small.jpg";
            string strFilePath = this.currentNoticeCacheDir + @"\" + Atta.resName + Atta.resSuffix;
            // These names come from server data, so a path resolving outside the notice folder
            // marks the resource failed without any network access.
            if (!IsWithinDir(this.currentNoticeCacheDir, strSmallFilePath) || !IsWithinDir(this.currentNoticeCacheDir, strFilePath))
            {
                State = 2;
                return;
            }
            this.LocalFilePath = strFilePath;
            // A cached thumbnail from an earlier run is reused and shown immediately.
            if (File.Exists(strSmallFilePath))
            {
                State = 1;
                this.ImageUrl = strSmallFilePath;
                return;
            }

            // State must be 0 before the download starts, because the wait loop below exits only
            // when the completion handler sets 1 or 2.
            State = 0;
            DownloadPrecent = "0%";
            State = 0;
            Uri address = new Uri(strImageUrl, UriKind.Absolute);
            WebClient client = new WebClient();
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadImageCompleted);
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
            client.DownloadFileAsync(address, strSmallFilePath);

            // Polls every 50 ms, blocking the calling thread until the thumbnail attempt has
            // finished.
            while (State == 0)
            {
                Thread.Sleep(50);
            }
        }
        /// <summary>
        /// 下载原图
        /// </summary>
        public void DownloadImage()
        {
            // Full images are fetched only after InitImage has stored a thumbnail.
            if (!File.Exists(this.currentNoticeCacheDir + @"\" + this.Atta.resName + ".small.jpg"))
            {
                return;
            }
            if (State == 1 && File.Exists(LocalFilePath))
            {
                return;
            }
            // ImageUrl is a local file only once a thumbnail was set; the packaged placeholder URI
            // fails this check.
            if (!File.Exists(this.ImageUrl))
            {
                return;
            }
            string strDownUrl = XFMainConfig.GetZenrerenResDownLoadUrl(this.Atta.id, false, true);
            string strFilePath = this.currentNoticeCacheDir + @"\" + Atta.resName + Atta.resSuffix;
            if (!IsWithinDir(this.currentNoticeCacheDir, strFilePath))
            {
                return;
            }
            LocalFilePath = strFilePath;
            // An already cached full image returns without changing State or raising
            // DownloadImageComplate.
            if (File.Exists(LocalFilePath))
            {
                return;
            }
            // A blank URL starts nothing and leaves State as it was.
            if (!string.IsNullOrWhiteSpace(strDownUrl))
            {
                DownloadPrecent = "0%";
                State = 0;
                Uri address = new Uri(strDownUrl, UriKind.Absolute);
                WebClient client = new WebClient();
                // Uses the same completion handler as the thumbnail, so on success ImageUrl stays
                // on the thumbnail path while the full file lands at LocalFilePath.
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadImageCompleted);
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                client.DownloadFileAsync(address, strFilePath);
            }
        }
        /// <summary>
        /// Raised after each WebClient completion, whether it succeeded or failed; the view model
        /// subscribes to open the viewer after a full download.
        /// </summary>
        public event Action<GroupNoticeRes> DownloadImageComplate;
        /// <summary>
        /// A cancelled or failed download sets State 2. Success sets State 1 and points ImageUrl at
        /// the thumbnail path.
        /// </summary>
        private void client_DownloadImageCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                State = 1;
                string strLocalUrl = this.currentNoticeCacheDir + @"\" + this.Atta.resName + ".small.jpg";
                this.ImageUrl = strLocalUrl;
            }
            else
            {
                State = 2;
            }
            // Both handlers are detached before the client is cancelled and disposed, so this
            // instance gets no further events from it.
            if (sender is WebClient)
            {
                (sender as WebClient).DownloadProgressChanged -= client_DownloadProgressChanged;
                (sender as WebClient).DownloadFileCompleted -= client_DownloadImageCompleted;
                WebClient oClient = sender as WebClient;
                oClient.CancelAsync();
                oClient.Dispose();
                if (DownloadImageComplate != null)
                {
                    DownloadImageComplate(this);
                }
            }
        }
        /// <summary>
        /// Progress holds the raw bytes received rather than a fraction; a ProgressPercentage of 45
        /// shows as "45%".
        /// </summary>
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Progress = e.BytesReceived;
            DownloadPrecent = e.ProgressPercentage.ToString() + "%";
        }
        /// <summary>
        /// Resolves both paths with GetFullPath and adds exactly one backslash to the base. A
        /// sibling such as "GroupNotice2" therefore fails, and so does the base itself, because the
        /// path must be strictly longer. The comparison ignores case, and any resolution error
        /// returns false. For example, base C:\c\GroupNotice with path C:\c\GroupNotice\..\x
        /// resolves to C:\c\x and returns false.
        /// </summary>
        private static bool IsWithinDir(string baseDir, string path)
        {
            try
            {
                string fullBase = Path.GetFullPath(baseDir).TrimEnd('\\') + "\\";
                string fullPath = Path.GetFullPath(path);
                return fullPath.Length > fullBase.Length && fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
    /// <summary>
    /// 群公告VM
    /// </summary>
    public class GroupNoticeViewModel : ViewModelBase
    {
        private string groupId;
        private int ifieldId = 3;// 用1,2,3区分是什么群公告，老师群1，学生群2，普通群3（随便设的默认3）
        private string groupName;
        private int iMemberType;

        /// <summary>
        /// Set by InitData; used by RemoveNotice and OpenImage to find per-notice folders.
        /// </summary>
        public string GroupCache_NoticeDir { get; set; }

        /// <summary>
        /// Raised from a worker thread with (success, message); the message is empty on success.
        /// </summary>
        public event Action<bool, string> PublishNoticeComplate;

        /// <summary>
        /// Loading replaces this collection wholesale through the notifying setter; RemoveNotice
        /// edits it in place on the dispatcher.
        /// </summary>
        private ObservableCollection<GroupNoticeItemModel> notices = new ObservableCollection<GroupNoticeItemModel>();
        public ObservableCollection<GroupNoticeItemModel> Notices
        {
            get { return notices; }
            set
            {
                notices = value;
                RaisePropertyChanged("Notices");
            }
        }
        /// <summary>
        /// Download entries, filled once from history in Init; DownloadRes inserts new entries at
        /// the top.
        /// </summary>
        private ObservableCollection<HttpDownloadModel> list = new ObservableCollection<HttpDownloadModel>();
        public ObservableCollection<HttpDownloadModel> Lists
        {
            get { return list; }
            set
            {
                list = value;
                RaisePropertyChanged("Lists");
            }
        }
        private WebDownloadViewModel downlistVM = new WebDownloadViewModel();

        /// <summary>
        /// Shared by loading and removal; set before work is queued and cleared when the worker
        /// ends, including after an exception.
        /// </summary>
        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        private bool isBusyForCreate;
        public bool IsBusyForCreate
        {
            get { return isBusyForCreate; }
            set
            {
                isBusyForCreate = value;
                RaisePropertyChanged("IsBusyForCreate");
            }
        }

        /// <summary>
        /// Drives "load more": InitNotices only sets it true, and GetNewNotices updates it for
        /// older-page requests.
        /// </summary>
        private bool isHaveMore;
        public bool IsHaveMore
        {
            get { return isHaveMore; }
            set
            {
                isHaveMore = value;
                RaisePropertyChanged("IsHaveMore");
            }
        }

        private bool isHaveNoNotice;
        public bool IsHaveNoNotice
        {
            get { return isHaveNoNotice; }
            set
            {
                isHaveNoNotice = value;
                RaisePropertyChanged("IsHaveNoNotice");
            }
        }

        /// <summary>
        /// Bare JID of the group, set in Init; used for the history query and by DownloadRes.
        /// </summary>
        private string strGroupBare = "";
        private string realUserId = "";
        /// <summary>
        /// realUserId is passed to every server call this view model makes.
        /// </summary>
        public GroupNoticeViewModel(string realUserId)
        {
            this.realUserId = realUserId;
        }

        private string createTitle;
        public string CreateTitle
        {
            get { return createTitle; }
            set
            {
                createTitle = value;
                RaisePropertyChanged("CreateTitle");
            }
        }
        private string createContent;
        public string CreateContent
        {
            get { return createContent; }
            set
            {
                createContent = value;
                RaisePropertyChanged("CreateContent");
            }
        }

        private bool isInit;
        /// <summary>
        /// Must run before loading, publishing or downloading, since it sets the group, field id
        /// and cache folder. Init runs only once per instance, so a second call switches the fields
        /// and folder but not strGroupBare or Lists.
        /// </summary>
        public void InitData(string groupId, int ifieldId, int iMemberType, string groupName)
        {
            this.groupId = groupId;
            this.ifieldId = ifieldId;
            this.iMemberType = iMemberType;
            this.groupName = groupName;
            this.GroupCache_NoticeDir = ApplicationDataCacheDir.GroupCacheDir + @"\" + groupId + "_" + this.ifieldId + @"\GroupNotice";
            if (!Directory.Exists(this.GroupCache_NoticeDir))
            {
                Directory.CreateDirectory(this.GroupCache_NoticeDir);
            }
            // this.ifieldId is passed here instead of the parameter; both hold the same value
            // after the assignment above.
            Init(groupId, this.ifieldId);
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init(string strGroupId, int ifieldId)
        {
            if (!isInit)
            {
                isInit = true;
                this.strGroupBare = XFMainConfig.GetJid(strGroupId).Bare;

                XMLGroupFileHistory history = null;
                ((GroupFileHistory)new GroupNoticeFileHistory(this.strGroupBare, false)).GetMsgHistoryRecord(ref history, 100);
                // A missing history leaves Lists empty; each record otherwise becomes one
                // HttpDownloadModel.
                if (history != null && history.record != null)
                {
                    foreach (var item in history.record)
                    {
                        Lists.Add(new HttpDownloadModel(item));
                    }
                }
            }
        }
        private ObservableCollection<GroupNoticeRes> createRes = new ObservableCollection<GroupNoticeRes>();
        public ObservableCollection<GroupNoticeRes> CreateRes
        {
            get { return createRes; }
            set
            {
                createRes = value;
                RaisePropertyChanged("CreateRes");
            }
        }
        /// <summary>
        /// Loads the first page (page 1, size 20, no anchors) and replaces Notices. Without login
        /// information it returns before IsBusy is set. A false result from the proxy leaves
        /// Notices and the flags unchanged.
        /// </summary>
        public void InitNotices()
        {
            if (GardaViaUserManager.GardaViaMnger == null || GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo == null || GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo == null)
            {
                return;
            }

            IsBusy = true;
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                try
                {
                    GroupDspRecord[] arrRecord = null;
                    if (new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetGroupNotice(realUserId, groupId, ifieldId.ToString(), 1, 20, null, null, out arrRecord))
                    {
                        if (arrRecord != null && arrRecord.Length > 0)
                        {
                            List<GroupNoticeItemModel> models = new List<GroupNoticeItemModel>();
                            foreach (var item in arrRecord)
                            {
                                models.Add(new GroupNoticeItemModel(item, this.groupId, this.ifieldId, iMemberType));
                            }
                            Notices = new ObservableCollection<GroupNoticeItemModel>(models);
                            // A threshold of 10 against a requested size of 20: 12 returned
                            // records set IsHaveMore; fewer leave it as it was.
                            if (Notices.Count >= 10)
                            {
                                IsHaveMore = true;
                            }
                            IsHaveNoNotice = false;
                            // Started only after the item models exist, because their image
                            // resources enqueue themselves while being constructed.
                            GardaViaGroupNoticeImageMnger.RunGroupNotice(this.groupId, this.ifieldId.ToString());
                        }
                        else
                        {
                            Notices = new ObservableCollection<GroupNoticeItemModel>();
                            IsHaveNoNotice = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    NewLog.Instance.WriteCommon_log("GetNewNotices:", ex);
                    IsBusy = false;
                }
                IsBusy = false;
            });
        }
        /// <summary>
        /// 获取公告
        /// </summary>
        /// <param name="isUpOrDown">是向上拉的，还是向下拉的（更多）</param>
        public void GetNewNotices(bool isUpOrDown = false)
        {
            if (GardaViaUserManager.GardaViaMnger == null || GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo == null || GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo == null)
            {
                return;
            }

            IsBusy = true;
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                try
                {
                    string strNoticeNew = null;
                    string strNoticeMore = null;
                    if (isUpOrDown)
                    {
                        if (notices != null && notices.Count > 0)
                        {
                            strNoticeNew = notices[0].Record.id;
                        }
                    }
                    else
                    {
                        if (notices != null && notices.Count > 0)
                        {
                            strNoticeMore = notices[notices.Count - 1].Record.id;
                        }
                    }
                    GroupDspRecord[] arrRecord = null;
                    if (new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetGroupNotice(realUserId, groupId, ifieldId.ToString(), 1, 20, strNoticeNew, strNoticeMore, out arrRecord))
                    {
                        if (arrRecord != null && arrRecord.Length > 0)
                        {
                            List<GroupNoticeItemModel> models = new List<GroupNoticeItemModel>();
                            foreach (var item in arrRecord)
                            {
                                models.Add(new GroupNoticeItemModel(item, this.groupId, this.ifieldId, iMemberType));
                            }
                            List<GroupNoticeItemModel> temps = new List<GroupNoticeItemModel>(this.Notices);
                            if (isUpOrDown)
                            {
                                temps.InsertRange(0, models);
                            }
                            else
                            {
                                temps.AddRange(models);
                            }
                            Notices = new ObservableCollection<GroupNoticeItemModel>(temps);
                            if (!isUpOrDown)
                            {
                                // Only older pages decide whether more exist: 7 returned records
                                // set IsHaveMore false, 10 or more set it true.
                                IsHaveMore = models.Count >= 10;
                            }
                            GardaViaGroupNoticeImageMnger.RunGroupNotice(this.groupId, this.ifieldId.ToString());
                        }
                        else if (!isUpOrDown)
                        {
                            // An empty older page means no more notices; an empty newer page
                            // changes nothing.
                            IsHaveMore = false;
                        }
                        // Recomputed after any successful call, so an empty list shows the
                        // no-notice state.
                        IsHaveNoNotice = (notices.Count <= 0);
                    }
                }
                catch (Exception ex)
                {
                    NewLog.Instance.WriteCommon_log("GetNewNotices:", ex);
                    IsBusy = false;
                }
                IsBusy = false;
            });
        }
        /// <summary>
        /// Wraps each picked file as an image attachment for the notice being composed. No
        /// extension check is made and no duplicates are removed. FileInfo.Length throws for a
        /// missing file, and that exception reaches the caller.
        /// </summary>
        public void AddImgRes(string[] filePaths)
        {
            if (filePaths != null)
            {
                foreach (var item in filePaths)
                {
                    FileInfo info = new FileInfo(item);
                    GroupNoticeRes res=new GroupNoticeRes();
                    res.ResName=info.Name;
                    res.ResLenght=info.Length;
                    res.LocalFilePath=info.FullName;
                    res.DType="image";
                    createRes.Add(res);
                }
            }
        }
        public void AddDocRes(string[] filePaths)
        {
            if (filePaths != null)
            {
                foreach (var item in filePaths)
                {
                    FileInfo info = new FileInfo(item);
                    GroupNoticeRes res=new GroupNoticeRes();
                    res.ResName=info.Name;
                    res.ResLenght=info.Length;
                    res.LocalFilePath=info.FullName;
                    // Type is the extension without its dot: "report.PDF" gives "PDF", and a file
                    // without an extension gives an empty type.
                    res.DType=info.Extension.Replace(".", "");
                    createRes.Add(res);
                }
            }
        }
        public void PublishNotice()
        {
            // Blank title or content returns silently, without raising PublishNoticeComplate.
            if (string.IsNullOrWhiteSpace(CreateContent) || string.IsNullOrWhiteSpace(createTitle))
            {
                return;
            }
            // File paths are collected on the calling thread before the work is queued; title and
            // content are read later, when the worker runs.
            List<string> filepaths = new List<string>();
            if (createRes != null && createRes.Count > 0)
            {
                foreach (var item in createRes)
                {
                    filepaths.Add(item.LocalFilePath);
                }
            }

            if (GardaViaUserManager.GardaViaMnger == null || GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo == null || GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo == null)
            {
                return;
            }

            IsBusyForCreate = true;
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                try
                {
                    bool issuccess = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).UploadGroupNotice(realUserId, groupId, ifieldId.ToString(), createTitle, createContent, filepaths.ToArray());
                    if (issuccess)
                    {
                        //发消息提醒群里的人
                        GardaViaGroupNoticeRecord record = new GardaViaGroupNoticeRecord();
                        // For example, group "g100" with field 2 sends "g100:2", while field 3
                        // sends plain "g100".
                        if (ifieldId == 1 || ifieldId == 2)// 用1,2,3区分是什么群公告，老师群1，学生群2，普通群3（随便设的默认3）
                        {
                            record.groupId = groupId + ":" + ifieldId;
                        }
                        else
                        {
                            record.groupId = groupId;
                        }
                        NodeBase nameNode = GardaViaUserManager.GardaViaMnger.GetGroup(XFMainConfig.GetJid(groupId).Bare);
                        // When the group is not found locally, the literal text "null" is sent as
                        // its name.
                        record.groupName = nameNode == null ? "null" : nameNode.Name;
                        record.sysType = "newGroupNotice";
                        record.msg = "您发布了一个群组公告";
                        record.sys = 1;
                        record.fromUid = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId;
                        DrariBex.Core.XMessage.XMessageManager.MessageMnger.SendMsg_SendGroupNotice(record);
                        if (PublishNoticeComplate != null)
                        {
                            PublishNoticeComplate(issuccess, "");
                        }
                    }
                    else
                    {
                        if (PublishNoticeComplate != null)
                        {
                            PublishNoticeComplate(false, "发布群公告失败!");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including one from the message send after a successful
                    // upload, reports failure with the same text.
                    NewLog.Instance.WriteCommon_log("PublishNotice:", ex);
                    IsBusyForCreate = false;
                    if (PublishNoticeComplate != null)
                    {
                        PublishNoticeComplate(false, "发布群公告失败!");
                    }
                }
                IsBusyForCreate = false;
            });
        }
        /// <summary>
        /// 移除资源
        /// </summary>
        /// <param name="remRes"></param>
        public void RemoveCreateRes(GroupNoticeRes remRes)
        {
            if (remRes != null)
            {
                if (createRes != null && createRes.Contains(remRes))
                {
                    createRes.Remove(remRes);
                }
            }
        }
        /// <summary>
        /// 移除一条公告
        /// </summary>
        /// <param name="groupnotice"></param>
        public void RemoveNotice(GroupNoticeItemModel groupnotice)
        {
            if (GardaViaUserManager.GardaViaMnger == null || GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo == null || GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo == null)
            {
                return;
            }
            IsBusy = true;
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                try
                {
                    if (new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).RemoveGroupNotice(realUserId, groupId, this.ifieldId, groupnotice.Record.id.ToString()))
                    {
                        string strNoticeId = groupnotice.Record.id.ToString();
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (notices != null)
                            {
                                // Matches by id text and removes only the first matching item.
                                var exsits = notices.Where(item => item.Record.id.ToString() == strNoticeId);
                                if (exsits != null && exsits.Count() > 0)
                                {
                                    GroupNoticeItemModel itemModel = exsits.ElementAt(0);
                                    notices.Remove(itemModel);
                                }
                                IsHaveNoNotice = (Notices.Count <= 0);
                            }
                        }));

                        string noticeDir = this.GroupCache_NoticeDir + @"\" + groupnotice.Record.id;
                        // The folder is deleted recursively only when it lies strictly inside the
                        // notice cache root and exists.
                        if (IsWithinDir(this.GroupCache_NoticeDir, noticeDir) && Directory.Exists(noticeDir))
                        {
                            Directory.Delete(noticeDir, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    NewLog.Instance.WriteCommon_log("GetNewNotices:", ex);
                    IsBusy = false;
                }
                IsBusy = false;
            });
        }
        /// <summary>
        /// Queues a full-resource download to the chosen path and shows it at the top of the list;
        /// strGroupBare comes from Init, so InitData must have run.
        /// </summary>
        public void DownloadRes(GroupNoticeRes res, string strSavePath)
        {
            HttpDownloadModel model = new HttpDownloadModel(XFMainConfig.GetZenrerenResDownLoadUrl(res.Atta.id, false, true), strSavePath, this.strGroupBare, GroupPageType.Notice);
            this.Lists.Insert(0, model);
            model.StartDownload1();
        }
        /// <summary>
        /// Opening is ignored until the thumbnail is available (State 1).
        /// </summary>
        public void DownloadImgRes(GroupNoticeRes res)
        {
            if (res.State != 1)
            {
                return;
            }
            OpenImage(res);
        }
        /// <summary>
        /// Detaches itself so it acts once per download. isDown false prevents a second download
        /// when the full file is still missing.
        /// </summary>
        void model_DownloadImageComplate(GroupNoticeRes res)
        {
            if (res != null)
            {
                res.DownloadImageComplate -= model_DownloadImageComplate;
                OpenImage(res,false);
            }
        }
        /// <summary>
        /// Finds the notice whose ImgResources contains this exact instance; a resource from no
        /// loaded notice does nothing. If the full file exists, the viewer gets every image of that
        /// notice. Each image uses its local full file when present, otherwise its ImageUrl, with
        /// the clicked one selected. Otherwise, if isDown is true, a full download starts and the
        /// completion event calls back here.
        /// </summary>
        private void OpenImage(GroupNoticeRes res,bool isDown=true)
        {
            GroupNoticeItemModel itemResult = null;
            foreach (GroupNoticeItemModel item in notices)
            {
                if (item.ImgResources != null && item.ImgResources.Count > 0)
                {
                    var exists = item.ImgResources.Where(nItem => nItem == res);
                    if (exists != null && exists.Count() > 0)
                    {
                        itemResult = item;
                        break;
                    }
                }
            }
            if (itemResult == null || itemResult.ImgResources == null || itemResult.ImgResources.Count <= 0)
            {
                return;
            }
            if (File.Exists(res.LocalFilePath))
            {
                ImageSearchModel resModel = null;
                List<ImageSearchModel> items = new List<ImageSearchModel>();
                string noticeDir = this.GroupCache_NoticeDir + @"\" + itemResult.Record.id;
                if (!IsWithinDir(this.GroupCache_NoticeDir, noticeDir))
                {
                    return;
                }
                if (!Directory.Exists(noticeDir))
                {
                    Directory.CreateDirectory(noticeDir);
                }
                foreach (GroupNoticeRes resItem in itemResult.ImgResources)
                {
                    // Built the same way as the resource's own full-image path, so the viewer
                    // saves to where DownloadImage would write.
                    string strSavePath = noticeDir + @"\" + resItem.Atta.resName + resItem.Atta.resSuffix;
                    if (!IsWithinDir(noticeDir, strSavePath))
                    {
                        continue;
                    }
                    GroupImageSearchModel imageItem = new GroupImageSearchModel(File.Exists(resItem.LocalFilePath), File.Exists(resItem.LocalFilePath) ? resItem.LocalFilePath : resItem.ImageUrl, XFMainConfig.GetZenrerenResDownLoadUrl(resItem.Atta.id, false, true), strSavePath);
                    if (resItem == res)
                    {
                        resModel = imageItem;
                    }
                    items.Add(imageItem);
                }
                // The viewer is a shared window instance; its list is replaced before it is shown.
                SearchImageWindowEx.SearchImageWin.InitImageList(items, resModel);
                SearchImageWindowEx.SearchImageWin.Show();
                return;
            }
            if (!isDown)
            {
                return;
            }
            res.DownloadImageComplate += model_DownloadImageComplate;
            res.DownloadImage();
        }
        /// <summary>
        /// Same rules as the GroupNoticeRes helper: the path must resolve strictly inside the base,
        /// case is ignored, and resolution errors return false.
        /// </summary>
        private static bool IsWithinDir(string baseDir, string path)
        {
            try
            {
                string fullBase = Path.GetFullPath(baseDir).TrimEnd('\\') + "\\";
                string fullPath = Path.GetFullPath(path);
                return fullPath.Length > fullBase.Length && fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
