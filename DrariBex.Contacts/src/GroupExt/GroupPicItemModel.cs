/*
 * Represents one group album as a bindable view model, built from a GroupAblumRecord, and tracks
 * its cover image, its loaded photos and the current user's edit rights. The full constructor
 * prepares a per-album cache folder and queues the model with GardaViaGroupAblumMnger.
 * InitFirstImage downloads the cover thumbnail into that folder, and State drives it. InitPic
 * loads the first page of up to 10 photos on a pool thread, and GetNewPics pages newer or older
 * photos around those already held; each replaces ImgList with a new collection. The remove
 * methods delete on the server first and change the local list only after the server accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight;
using DrariBex.Core.GardaViaGroup.Data;
using DrariBex.Core.GardaVia;
using DrariBex.Common;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using DrariBex.Common.TipWindow;
using System.Windows;
using DrariBex.Core.FensaVio.Proxy;
using System.Threading;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.Node;
using System.Net;
using DrariBex.Common.Helper;

namespace DrariBex.Contacts.GroupExt
{
    public class GroupPicItemModel : ViewModelBase
    {
        /// <summary>
        /// Used for the cache path and when building photo items; InitPic and RemoveImage take
        /// their own groupId argument for the server call.
        /// </summary>
        private String groupId;
        /// <summary>
        /// Set only by the full constructor, as
        /// GroupCacheDir\{groupId}_{FieldId}\GroupAblum\{record.id}; it stays null after the
        /// parameterless constructor.
        /// </summary>
        private String groupAblumCacheDir;
        private int iMemberType;
        private GroupAblumRecord record;
        private int piccount;
        private string picName;
        /// <summary>
        /// The initializer reads the logged-in user's id at construction; the full constructor then
        /// overwrites it with its realUserId argument.
        /// </summary>
        private string realUserId = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId;
        private ObservableCollection<GroupImgItemModel> imgList = new ObservableCollection<GroupImgItemModel>();
        /// <summary>
        /// Pack resource path of the default cover. Once a cover is on disk it is replaced by a
        /// local file path, which InitPic tests with File.Exists.
        /// </summary>
        private string picFirstImg = "/DrariBex.Common;component/CustomResources/GroupNotice/ablum_default.png";
        private bool isBusy;
        private Visibility isForbidden;
        /// <summary>
        /// Cover download state: -1 not started, 0 downloading, 1 file on disk, 2 failed.
        /// InitFirstImage skips work in states 0 and 1, so states -1 and 2 allow a new attempt.
        /// </summary>
        private int istate = -1;
        /// <summary>
        /// True when the last downward page came back full (10 items), so the view can offer to
        /// load older photos.
        /// </summary>
        private bool isHaveMore = false;
        /// <summary>
        /// Set when the record's uid is "-1"; such an album can never be edited or deleted.
        /// </summary>
        private bool isSys = false;
        private string strCreaterName;
        private string dsp;
        private string isManager;
        /// <summary>
        /// Keeps 3 when the parameterless constructor is used; otherwise the constructor's iFieldId
        /// replaces it. It goes into the cache path and the GetNewPics and RemoveImages server
        /// calls.
        /// </summary>
        private int FieldId = 3;

        public int MemberType
        {
            get
            {
                return iMemberType;
            }
            set
            {
                iMemberType = value;
                base.RaisePropertyChanged("MemberType");
            }
        }

        /// <summary>
        /// Read-only: the record is set only by the full constructor, but InitPic may change its
        /// rId to pick a cover.
        /// </summary>
        public GroupAblumRecord Record
        {
            get
            {
                return record;
            }
        }

        /// <summary>
        /// Loaders assign a whole new collection here rather than editing the old one, so bindings
        /// see a single PropertyChanged for the swap.
        /// </summary>
        public ObservableCollection<GroupImgItemModel> ImgList
        {
            get
            {
                return imgList;
            }
            set
            {
                imgList = value; RaisePropertyChanged("ImgList");
            }
        }

        public int PicCount
        {
            get
            {
                return piccount;
            }
            set
            {
                piccount = value; RaisePropertyChanged("PicCount");
            }
        }

        public string PicName
        {
            get
            {
                return picName;
            }
            set
            {
                picName = value; RaisePropertyChanged("PicName");
            }
        }

        public string PicFirstImg
        {
            get
            {
                return picFirstImg;
            }
            set
            {
                picFirstImg = value; RaisePropertyChanged("PicFirstImg");
            }
        }


        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                isBusy = value; RaisePropertyChanged("IsBusy");
            }
        }

        public Visibility IsForbidden
        {
            get
            {
                return isForbidden;
            }
            set
            {
                isForbidden = value; RaisePropertyChanged("IsForbidden");
            }
        }

        public int State
        {
            get
            {
                return istate;
            }
            set
            {
                istate = value; RaisePropertyChanged("State");
            }
        }

        public bool IsHaveMore
        {
            get
            {
                return isHaveMore;
            }
            set
            {
                isHaveMore = value; RaisePropertyChanged("IsHaveMore");
            }
        }

        public bool IsSys
        {
            get
            {
                return isSys;
            }
            set
            {
                isSys = value; RaisePropertyChanged("IsSys");
            }
        }

        public string CreaterName
        {
            get
            {
                return strCreaterName;
            }
            set
            {
                strCreaterName = value; RaisePropertyChanged("CreaterName");
            }
        }

        public string Dsp
        {
            get
            {
                return dsp;
            }
            set
            {
                dsp = value; RaisePropertyChanged("Dsp");
            }
        }

        public string IsManager
        {
            get
            {
                return isManager;
            }
            set
            {
                isManager = value; RaisePropertyChanged("IsManager");
            }
        }

        public GroupPicItemModel()
        {

        }

        public GroupPicItemModel(GroupAblumRecord record, String groupId, int iFieldId, int iMemberType, string realUserId)
        {
            this.record = record;
            // These fields are written directly, so no change notifications fire during
            // construction; IsManager and IsSys go through their setters.
            this.piccount = record.count;
            this.picName = record.name;
            this.groupId = groupId;
            this.FieldId = iFieldId;
            this.iMemberType = iMemberType;
            this.dsp = record.description;
            this.IsManager = record.ismanager;
            this.realUserId = realUserId;
            if (record.uid == "-1")
            {
                IsSys = true;
            }
            // Example: groupId "g1", FieldId 3 and record.id "a7" give
            // GroupCacheDir\g1_3\GroupAblum\a7.
            this.groupAblumCacheDir = ApplicationDataCacheDir.GroupCacheDir + "\\" + groupId + "_" + FieldId + "\\GroupAblum\\" + this.record.id;
            if (!Directory.Exists(this.groupAblumCacheDir))
            {
                DirectoryInfo di = Directory.CreateDirectory(this.groupAblumCacheDir);
                // A new folder with the read-only attribute is reset to Normal before its ACL is
                // edited.
                if ((di.Attributes & FileAttributes.ReadOnly) != 0)
                {
                    di.Attributes = FileAttributes.Normal;
                }
                // Adds an Allow rule giving the local "Users" group full control. ContainerInherit
                // with InheritOnly makes the rule apply to subfolders, not to this folder itself.
                System.Security.AccessControl.DirectorySecurity dirSecurity = di.GetAccessControl();

                dirSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                 "Users", System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ContainerInherit, System.Security.AccessControl.PropagationFlags.InheritOnly, System.Security.AccessControl.AccessControlType.Allow));
                di.SetAccessControl(dirSecurity);
            }
            // Queued only after the cache folder exists, since the cover file is written inside
            // it.
            GardaViaGroupAblumMnger.AddQueue(this);
        }

        /// <summary>
        /// 封面初始化
        /// </summary>
        public void InitFirstImage()
        {
            // Without a resource id there is no cover to fetch, so the default image stays.
            if (String.IsNullOrWhiteSpace(record.rId))
            {
                return;
            }
            // Prevents a second download while one is running, or after the cover has already been
            // stored.
            if (State == 1 || State == 0)
            {
                return;
            }
            String url = XFMainConfig.GetZenrerenResDownLoadUrl(record.rId, true, true);
            // Cover file name is {rId}.first.small.jpg in the album cache folder; an existing file
            // is reused without any network call.
            string localImagePath = groupAblumCacheDir + "\\" + record.rId + ".first.small.jpg";
            if (File.Exists(localImagePath))
            {
                State = 1;
                PicFirstImg = localImagePath;
                return;
            }
            // Must be set before the download starts so that the wait loop below blocks until the
            // completion handler runs.
            State = 0;
            Uri uri = new Uri(url, UriKind.Absolute);
            WebClient client = new WebClient();
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadImageCompleted);
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
            client.DownloadFileAsync(uri, localImagePath);
            // Polls every 50 ms until client_DownloadImageCompleted sets State to 1 or 2, so the
            // calling thread is held for the whole download.
            while (State == 0)
            {
                Thread.Sleep(50);
            }
            // On failure (State 2) the default cover stays, and a later call may retry.
            if (State == 1)
            {
                PicFirstImg = localImagePath;
            }
        }

        /// <summary>
        /// 图片下载完成
        /// </summary>
        void client_DownloadImageCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Counts as success only when the download was neither cancelled nor failed; either
            // other outcome sets State to 2 and ends the wait in InitFirstImage.
            if (!e.Cancelled && (e.Error == null))
            {
                State = 1;
            }
            else
            {
                State = 2;
            }
            // Detaches both handlers and disposes the client, so each WebClient serves exactly one
            // download.
            if (sender is WebClient)
            {
                (sender as WebClient).DownloadProgressChanged -= new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                (sender as WebClient).DownloadFileCompleted -= new AsyncCompletedEventHandler(client_DownloadImageCompleted);
                WebClient ss = sender as WebClient;
                ss.CancelAsync();
                ss.Dispose();
            }
        }

        /// <summary>
        /// 文件下载的进度改变事件的响应处理
        /// </summary>
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
        }
        /// <summary>
        /// 初始化功能里面的相片
        /// </summary>
        public void InitPic(String groupId, int ifieldId, bool isAfterUpload = false)
        {
            // Without login info the method returns at once and IsBusy is left unchanged.
            if (GardaViaUserManager.GardaViaMnger == null ||
                GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo == null ||
                GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo == null)
            {
                return;
            }
            // Looks up the album creator by the bare JID built from record.uid; the creator line
            // is filled only when the user is known.
            var user = GardaViaUserManager.GardaViaMnger.GetUser(XFMainConfig.GetJid(record.uid).Bare);
            if (user != null)
            {
                // dateline is in seconds and is scaled to milliseconds before formatting; for
                // example, 1500 becomes "1500000".
                var createTime = DateTimeConverterHelper.GroupNoticeDtFormat((record.dateline * 1000L).ToString());
                CreaterName = string.Format("由{0}创建于{1}", user.Name, createTime);
            }
            // Set before queuing; the work item clears it on every path, including after an
            // exception.
            IsBusy = true;
            ThreadPool.QueueUserWorkItem((e) =>
            {
                try
                {
                    GroupPhotoRecord[] records = null;
                    FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                    string strMsg = null;
                    // Requests page 1 with 10 items and no begin or end photo id, which gives the
                    // first page. The server call uses the groupId and ifieldId arguments, while
                    // the items are built with the stored groupId and FieldId.
                    if (proxy.GetGroupAblumPhotos(realUserId, groupId, ifieldId, record.id, 1, 10, null, null, out records, out strMsg))
                    {
                        if (records != null && records.Length > 0)
                        {
                            List<GroupImgItemModel> list = new List<GroupImgItemModel>();
                            foreach (var r in records)
                            {
                                list.Add(new GroupImgItemModel(r, this.groupId, FieldId, iMemberType, record.uid, record.id, record.ismanager, r.uid, realUserId));
                            }
                            ImgList = new ObservableCollection<GroupImgItemModel>(list);
                            // A full page of 10 means more photos may exist. A short page leaves
                            // IsHaveMore at its previous value.
                            if (ImgList.Count >= 10)
                            {
                                IsHaveMore = true;
                            }
                        }
                        else
                        {
                            // An empty result still clears any photos shown before.
                            ImgList = new ObservableCollection<GroupImgItemModel>();
                        }
                        // Takes the larger of the album's stored count and the loaded count; for
                        // example, a stored count of 3 with 10 loaded shows 10.
                        PicCount = Math.Max(record.count, imgList.Count);
                        if (ImgList != null && ImgList.Count != 0)
                        {
                            // When picFirstImg is not an existing file (such as the default pack
                            // path), the first photo's resource id becomes the cover and the album
                            // is queued again.
                            if (!File.Exists(picFirstImg))
                            {
                                record.rId = imgList[0].Record.rId;
                                GardaViaGroupAblumMnger.AddQueue(this);
                            }
                        }
                        if (isAfterUpload)
                        {
                            // The tip is shown through the UI dispatcher because this code runs on
                            // a pool thread.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    TipAlert ta = new TipAlert(MessageBoxState.Success, "上传完成", Application.Current.MainWindow);
                                    ta.ShowDialog();
                                }));
                        }

                    }
                    else
                    {
                        // The failure tip appends the server message in parentheses when one was
                        // returned.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                StringBuilder sb = new StringBuilder("更新相册失败");
                                if (!String.IsNullOrWhiteSpace(strMsg))
                                {
                                    sb.Append("(" + strMsg + ")");
                                }
                                TipAlert ta = new TipAlert(MessageBoxState.Success, sb.ToString(), Application.Current.MainWindow);
                                ta.ShowDialog();
                            }));
                    }
                }
                catch (Exception ex)
                {
                    NewLog.Instance.WriteCommon_log("GetNewNotices:", ex);
                    IsBusy = false;
                }
                IsBusy = false;
            }
            );
        }

        /// <summary>
        /// 获得新的相片
        /// </summary>
        /// <param name="isUpOrDown">true表示向上滑动，获取更新的相片，false表示向下滑动，获取旧相片</param>
        public void GetNewPics(Boolean isUpOrDown = false)
        {
            if (GardaViaUserManager.GardaViaMnger == null ||
                GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo == null ||
                GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo == null)
            {
                return;
            }
            IsBusy = true;
            ThreadPool.QueueUserWorkItem((e) =>
            {
                try
                {
                    // Paging up sends the first (newest) photo id as beginPhotoid. Paging down
                    // sends the last photo id as endPhotoid. With an empty list both stay null and
                    // the request matches InitPic's first page.
                    string beginPhotoid = null;
                    string endPhotoid = null;
                    if (isUpOrDown)
                    {
                        if (imgList != null && imgList.Count > 0)
                        {
                            beginPhotoid = imgList[0].Record.id;
                        }
                    }
                    else
                    {
                        if (imgList != null && imgList.Count > 0)
                        {
                            endPhotoid = imgList[imgList.Count - 1].Record.id;
                        }
                    }
                    GroupPhotoRecord[] records = null;
                    FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                    string strMsg = null;
                    if (proxy.GetGroupAblumPhotos(realUserId, groupId, FieldId, record.id, 1, 10, beginPhotoid, endPhotoid, out records, out strMsg))
                    {
                        if (records != null && records.Length > 0)
                        {
                            List<GroupImgItemModel> list = new List<GroupImgItemModel>();
                            foreach (var r in records)
                            {
                                list.Add(new GroupImgItemModel(r, groupId, FieldId, iMemberType, record.uid, record.id, record.ismanager, r.uid, realUserId));
                            }
                            // Copies the current items, then puts newer photos in front or older
                            // ones at the end, and publishes the result as a new collection.
                            List<GroupImgItemModel> newList = new List<GroupImgItemModel>(ImgList);
                            //更新
                            if (isUpOrDown)
                            {
                                newList.InsertRange(0, list);
                            }
                            else//旧的
                            {
                                newList.AddRange(list);
                            }
                            ImgList = new ObservableCollection<GroupImgItemModel>(newList);
                            // Only downward paging updates IsHaveMore: 10 returned photos set it
                            // to true, and 4 set it to false. Upward paging never changes it.
                            if (!isUpOrDown)
                            {
                                IsHaveMore = list.Count >= 10;
                            }
                        }
                        else if (!isUpOrDown)
                        {
                            IsHaveMore = false;
                        }
                        PicCount = Math.Max(record.count, imgList.Count);
                    }
                }
                catch (Exception ex)
                {
                    NewLog.Instance.WriteCommon_log("GetNewPics:", ex);
                    IsBusy = false;
                }
                IsBusy = false;
            }
            );
        }

        /// <summary>
        /// 移除某个图片
        /// </summary>
        public Boolean RemoveImage(string groupId, int ifieldId, string imgId)
        {
            try
            {
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                // Runs synchronously on the caller's thread. The local list changes only after the
                // server accepts the delete.
                if (proxy.RemoveGroupAblumPhoto(realUserId, groupId, ifieldId, record.id, imgId))
                {
                    // Removes the first item whose record id matches. Having no local match still
                    // returns true.
                    var result = imgList.Where(item => item.Record.id == imgId);
                    if (result != null && result.Count() > 0)
                    {
                        var removeItem = result.ElementAt(0);
                        imgList.Remove(removeItem);
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                NewLog.Instance.WriteCommon_log("", ex);
                // Returns false on server refusal or on any exception, which is logged.
                return false;
            }
            return true;
        }

        public Boolean RemoveImages()
        {
            try
            {
                String ids = null;
                List<GroupImgItemModel> removeList = null;
                if (imgList != null)
                {
                    // Gathers the checked items and joins their ids with commas; for example, "p1"
                    // and "p2" give "p1,p2".
                    removeList = new List<GroupImgItemModel>(imgList.Where(item => item.IsChecked));
                    if (removeList != null && removeList.Count > 0)
                    {
                        foreach (var im in removeList)
                        {
                            ids += im.Record.id;
                            ids += ",";
                        }
                        ids = ids.TrimEnd(new char[] { ',' });
                    }
                    else
                    {
                        // With nothing checked, the method returns false without calling the
                        // server.
                        return false;
                    }
                }
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                // One server call deletes the whole comma-separated batch. On success, exactly the
                // gathered items are removed locally.
                if (proxy.RemoveGroupAblumPhoto(realUserId, groupId, FieldId, record.id, ids))
                {
                    if (removeList != null)
                    {
                        foreach (var item in removeList)
                        {
                            imgList.Remove(item);
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                NewLog.Instance.WriteCommon_log("", ex);
                return false;
            }
            return true;
        }

        public void CheckAll(bool isChekced)
        {
            if (ImgList != null && ImgList.Count > 0)
            {
                foreach (var im in ImgList)
                {
                    im.IsChecked = isChekced;
                }
            }
        }

        /// <summary>
        /// Switching mode also unchecks every item, so a later RemoveImages only acts on items
        /// checked in the new mode.
        /// </summary>
        public void SetEditModel(bool isEdit)
        {
            if (ImgList != null && ImgList.Count > 0)
            {
                foreach (var im in ImgList)
                {
                    im.IsEditModel = isEdit;
                    im.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// 是否允许编辑操作
        /// </summary>
        public Boolean IsAllowEditAndDeleteAblum()
        {
            // Checks run in order. A system album is always refused, the album creator is always
            // allowed, member type 0 is refused, and any other member type is allowed.
            if (isSys)
            {
                return false;
            }
            if (record.uid == realUserId)
            {
                return true;
            }
            if (iMemberType == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Member type 0 may delete only in an album it created (it compares record.uid, not the
        /// photo's uploader); any other member type may always delete.
        /// </summary>
        public Boolean IsAllowDeleteImage()
        {
            //普通成员
            if (iMemberType == 0)
            {
                if (record.uid == realUserId)
                {
                    return true;
                }
                return false;
            }
            return true;
        }
    }
}
