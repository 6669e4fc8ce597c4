/*
 * Manages a group's photo albums. It fetches album records in pages of 20 on the thread pool
 * through a proxy, wraps them as item models in PicList, and tracks one selected album that the
 * create, edit, remove and upload actions work on. A message in the form "groupId:fieldId@albumId"
 * reloads either the selected album's pictures or the whole list. A per-key batch downloader loads
 * a fixed list of notice resources once and can be stopped between items. Three static managers
 * each run one background loop that takes items from a locked queue and loads them, sleeping 200
 * ms whenever there is nothing to do.
 */
using Aliyun.OSS;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using DrariBex.Common;
using DrariBex.Core;
using DrariBex.Core.Node;
using DrariBex.Core.GardaVia;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Header;

namespace DrariBex.Contacts.GroupExt
{
    public class GroupAblumViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region 属性区
        /// <summary>
        /// Set by InitData to GroupCacheDir\{groupId}_{fieldId}\GroupAblum; for example, group "g1"
        /// with field 3 gives "...\g1_3\GroupAblum". RemoveAblum deletes per-album subfolders
        /// beneath it.
        /// </summary>
        public string GroupCache_AblumDir { get; set; }
        private string groupId;
        /// <summary>
        /// Starts at 3 until InitData replaces it. It forms the "groupId:fieldId" key that
        /// GetMsgForRefreshAblum compares against, and it goes with every proxy call.
        /// </summary>
        private int ifieldId = 3;
        /// <summary>
        /// InitData writes this backing field directly, so setting it there raises no MemberType
        /// notification. Its value is handed to every GroupPicItemModel built from fetched records.
        /// </summary>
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
        private bool isBusy;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }


        /// <summary>
        /// InitAblum and GetNewAblum replace this collection as a whole, which raises PicList
        /// change notifications; RemoveAblum removes an item from it in place instead.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<GroupPicItemModel> picList = new System.Collections.ObjectModel.ObservableCollection<GroupPicItemModel>();
        public System.Collections.ObjectModel.ObservableCollection<GroupPicItemModel> PicList
        {
            get { return picList; }
            set
            {
                picList = value;
                RaisePropertyChanged("PicList");
            }
        }

        /// <summary>
        /// InitPic copies this value onto whichever album it makes current.
        /// </summary>
        private System.Windows.Visibility isForbidden;
        public System.Windows.Visibility IsForbidden
        {
            get
            {
                return isForbidden;
            }
            set
            {
                isForbidden = value;
                RaisePropertyChanged("IsForbidden");
            }
        }

        public GroupNode groupNode;

        #endregion

        private XFMessageManager MessageManager = new XFMessageManager();
        /// <summary>
        /// The field initializer runs before the constructor body, so the logged-in user id is read
        /// first and then replaced by the constructor argument.
        /// </summary>
        public string realUserId = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId;
        /// <summary>
        /// Registers GetMsgForRefreshAblum for album-list update messages. The stored user id is
        /// sent with every proxy call and passed to each item model and popup control.
        /// </summary>
        public GroupAblumViewModel(string realUserId)
        {
            this.realUserId = realUserId;
            this.MessageManager.AddMessage<string>(this, DrariBex.Core.XMessage.XMessageType.GroupAblumListUpdateMessage, new Action<string>(GetMsgForRefreshAblum));
        }
        /// <summary>
        /// The fetch, refresh and popup methods read groupId, ifieldId and the cache folder set
        /// here, so this runs before them. The cache folder is created if it does not exist.
        /// </summary>
        public void InitData(string groupId, int ifieldId, int iMemberType)
        {
            this.groupId = groupId;
            this.ifieldId = ifieldId;
            this.iMemberType = iMemberType;
            this.GroupCache_AblumDir = ApplicationDataCacheDir.GroupCacheDir + "\\" + groupId + "_" + ifieldId.ToString() + "\\GroupAblum";
            if (!System.IO.Directory.Exists(GroupCache_AblumDir))
            {
                System.IO.Directory.CreateDirectory(GroupCache_AblumDir);
            }
        }

        /// <summary>
        /// The payload is "groupId:fieldId@albumId". For example, "g1:3@a9" splits into "g1:3" and
        /// "a9", and it acts only when this view model was initialized with group g1 and field 3.
        /// If the selected album's id is "a9", only that album's pictures reload, with the flag
        /// true; otherwise the whole first page of albums reloads.
        /// </summary>
        public void GetMsgForRefreshAblum(string strGroupIdFieldId)
        {
            if (string.IsNullOrWhiteSpace(strGroupIdFieldId)) { return; }
            string[] ids = strGroupIdFieldId.Split(new char[] { '@' });
            if (ids == null) { return; }
            // A payload without exactly one '@', such as "g1:3" or "a@b@c", is ignored.
            if (ids.Length != 2) { return; }
            strGroupIdFieldId = ids[0];
            string AblumId = ids[1];
            if (strGroupIdFieldId == groupId + ":" + ifieldId.ToString())
            {
                if (this.CurrentAblum != null)
                {
                    if (CurrentAblum.Record.id == AblumId)
                    {
                        CurrentAblum.InitPic(groupId, ifieldId, true);
                    }
                    else
                    {
                        this.InitAblum();
                    }
                }
                else
                {
                    this.InitAblum();
                }
            }
        }

        /// <summary>
        /// Returns without touching IsBusy when the user manager or either login info is missing.
        /// Otherwise it requests page 1 with size 20 and no since or max bound, which is the same
        /// request GetNewAblum makes when the list is empty.
        /// </summary>
        public void InitAblum()
        {
            if (GardaViaUserManager.GardaViaMnger == null)
            {
                return;
            }

            if (GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo == null)
            {
                return;
            }

            if (GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo == null)
            {
                return;
            }
            IsBusy = true;
            // The request and the PicList and IsBusy assignments all happen on a thread-pool
            // thread, so their change notifications are raised from that thread.
            System.Threading.ThreadPool.QueueUserWorkItem((_) =>
            {
                try
                {
                    bool isSucess = false;
                    DrariBex.Core.GardaViaGroup.Data.GroupAblumRecord[] _albums = null;
                    isSucess = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetGroupAblums(
                    this.realUserId,
                    groupId, ifieldId, 1, 20, null, null, out _albums);
                    // On a failed call, PicList and IsHaveMore keep their previous values.
                    if (isSucess)
                    {
                        if (_albums != null && _albums.Length > 0)
                        {
                            List<GroupPicItemModel> _ram = new List<GroupPicItemModel>();
                            foreach (var imgItem in _albums)
                            {
                                _ram.Add(new GroupPicItemModel(imgItem, groupId,
                                   ifieldId, this.iMemberType, this.realUserId));
                            }
                            // Replaces the list rather than appending, so any pages loaded earlier
                            // through GetNewAblum are dropped.
                            PicList = new ObservableCollection<GroupPicItemModel>(_ram);
                            // A full page of 20 suggests more records may exist. This method only
                            // ever sets the flag to true, so a shorter page leaves whatever value
                            // an earlier load left.
                            if (PicList.Count == 20)
                            {
                                this.IsHaveMore = true;
                            }
                        }
                        else
                        {
                            PicList = new ObservableCollection<GroupPicItemModel>();
                        }
                    }
                }
                catch (Exception ex)
                {
                    NewLog.Instance.WriteCommon_log("GetNewNotices:", ex);
                    IsBusy = false;
                }
                // Runs after both the success path and the catch, so IsBusy ends false however the
                // request turns out.
                IsBusy = false;
            });
        }
        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="isUpOrDown">是否为顶部</param>
        public void GetNewAblum(bool isUpOrDown = false)
        {
            if (GardaViaUserManager.GardaViaMnger == null)
            {
                return;
            }

            if (GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo == null)
            {
                return;
            }

            if (GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo == null)
            {
                return;
            }
            IsBusy = true;
            System.Threading.ThreadPool.QueueUserWorkItem((_) =>
            {
                try
                {
                    bool isSucess = false;
                    // The cursor depends on the direction. With isUpOrDown true, sinceId is the
                    // first shown album's id and the results are prepended. With false, maxId is
                    // the last shown album's id and the results are appended. If the list is
                    // empty, both stay null and the results are merged into the empty list.
                    string sinceId = null;
                    string maxId = null;
                    if (isUpOrDown)
                    {
                        if (picList != null && picList.Count > 0)
                        {
                            sinceId = this.picList[0].Record.id;
                        }

                    }
                    else
                    {
                        if (picList != null && picList.Count > 0)
                        {
                            maxId = this.picList[this.picList.Count - 1].Record.id;
                        }

                    }

                    DrariBex.Core.GardaViaGroup.Data.GroupAblumRecord[] _albums = null;
                    isSucess = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetGroupAblums(
                    this.realUserId,
                    groupId, ifieldId, 1, 20, sinceId, maxId, out _albums);
                    if (isSucess)
                    {
                        if (_albums != null && _albums.Length > 0)
                        {
                            List<GroupPicItemModel> _ram = new List<GroupPicItemModel>();
                            foreach (var imgItem in _albums)
                            {
                                _ram.Add(new GroupPicItemModel(imgItem, groupId,
                                   ifieldId, this.iMemberType, this.realUserId));
                            }
                            // Copies the current items and builds a new collection, so bindings
                            // receive a single PicList replacement instead of one notification per
                            // inserted item.
                            List<GroupPicItemModel> aa = new List<GroupPicItemModel>(this.PicList);
                            if (isUpOrDown)
                            {

                                aa.InsertRange(0, _ram);
                            }
                            else
                            {
                                aa.AddRange(_ram);
                            }

                            PicList = new ObservableCollection<GroupPicItemModel>(aa);
                            // Unlike InitAblum, this sets the flag both ways, and it does so for
                            // either direction. A batch of 20 gives true, while fewer items, or
                            // none at all (see the else branch below), give false.
                            if (_albums.Length == 20)
                            {
                                this.IsHaveMore = true;
                            }
                            else
                            {
                                this.IsHaveMore = false;
                            }
                        }
                        else
                        {
                            this.IsHaveMore = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    NewLog.Instance.WriteCommon_log("GetNewAblum:", ex);
                    IsBusy = false;
                }
                IsBusy = false;
            });
        }

        private bool isHaveMore;
        public bool IsHaveMore
        {
            get
            {
                return isHaveMore;
            }
            set
            {
                isHaveMore = value;
                RaisePropertyChanged("IsHaveMore");
            }
        }

        /// <summary>
        /// The selected album. Edit, remove, upload and image removal act on it, and the refresh
        /// message compares its record id.
        /// </summary>
        private GroupPicItemModel currentAblum;
        public GroupPicItemModel CurrentAblum
        {
            get
            {
                return currentAblum;
            }
            set
            {
                currentAblum = value;
                RaisePropertyChanged("CurrentAblum");
            }
        }

        /// <summary>
        /// Makes the given album current, copies IsForbidden onto it and loads its pictures with
        /// the flag false, whereas the refresh message path passes true. A null model changes
        /// nothing.
        /// </summary>
        public void InitPic(GroupPicItemModel model)
        {
            if (model != null)
            {
                CurrentAblum = model;
                CurrentAblum.IsForbidden = IsForbidden;
                model.InitPic(groupId, ifieldId, false);
            }
        }

        #region 创建删除


        /// <summary>
        /// Opens the create popup. Its completion handler reloads the first page of albums.
        /// </summary>
        public void CreateAblum()
        {
            HostPopup _hostconfig = new HostPopup();
            CreateAblumCtrl _ctrl = new CreateAblumCtrl(realUserId);
            // The handler removes this subscription itself, so each control's completion runs the
            // handler at most once.
            _ctrl.CreateComplate += new Action<CreateAblumCtrl, bool, string>(ctrl_CreateComplate);
            _ctrl.InitData(this.groupId, ifieldId);
            _hostconfig.InitChild(_ctrl);
            _hostconfig.ShowHost();
        }

        public void EditAblum()
        {
            if (CurrentAblum != null)
            {
                HostPopup _hostconfig = new HostPopup();
                CreateAblumCtrl _ctrl = new CreateAblumCtrl(realUserId);
                _ctrl.EditComplate += new Action<CreateAblumCtrl, bool>(ctrl_EditComplate);
                // Prefills the popup with the selected album's id, name and description. Nothing
                // opens when no album is selected.
                _ctrl.InitEditData(this.groupId, ifieldId, this.currentAblum.Record.id, currentAblum.PicName, currentAblum.Record.description);
                _hostconfig.InitChild(_ctrl);
                _hostconfig.ShowHost();
            }
        }

        /// <summary>
        /// Detaches first. On success it copies the new name and description onto both the display
        /// properties and the underlying record, so the list shows the change without a reload. On
        /// failure nothing changes.
        /// </summary>
        void ctrl_EditComplate(CreateAblumCtrl arg1, bool bsucess)
        {
            arg1.EditComplate -= new Action<CreateAblumCtrl, bool>(ctrl_EditComplate);
            if (bsucess)
            {
                if (CurrentAblum != null)
                {
                    CurrentAblum.PicName = arg1.AblumName;
                    CurrentAblum.Record.name = arg1.AblumName;
                    CurrentAblum.Record.description = arg1.AblumDsp;
                    CurrentAblum.Dsp = arg1.AblumDsp;
                }
            }
        }

        /// <summary>
        /// Reloads the first page whatever the success flag says, and the returned album id is not
        /// read.
        /// </summary>
        void ctrl_CreateComplate(CreateAblumCtrl sender, bool obj, string albumId)
        {
            sender.CreateComplate -= new Action<CreateAblumCtrl, bool, string>(ctrl_CreateComplate);
            this.InitAblum();
        }

        /// <summary>
        /// The server call runs synchronously on the caller's thread. It returns false when no
        /// album is selected or the server reports failure. On success it removes the album from
        /// PicList, deletes its cache folder in the background, clears the selection and returns
        /// true.
        /// </summary>
        public bool RemoveAblum()
        {
            if (CurrentAblum == null) { return false; }
            bool isSucess = false;
            isSucess = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).RemoveGroupAblum(this.realUserId, groupId, ifieldId, CurrentAblum.Record.id);
            if (isSucess)
            {
                if (PicList != null && PicList.Contains(CurrentAblum))
                {
                    PicList.Remove(currentAblum);
                }
                // The album id is passed as the work item's state because CurrentAblum is set to
                // null right after queuing, so reading it inside the lambda could see null. The
                // deleted folder is GroupCache_AblumDir\{albumId}, for example
                // "...\g1_3\GroupAblum\a9". A failure is only logged.
                System.Threading.ThreadPool.QueueUserWorkItem((_) =>
                {
                    try
                    {
                        string dir = this.GroupCache_AblumDir + "\\" + _.ToString();
                        if (Directory.Exists(dir))
                        {
                            Directory.Delete(dir, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        NewLog.Instance.WriteCommon_log("删除缓存目录失败, 原因如下:", ex);
                    }
                }, CurrentAblum.Record.id);
                this.CurrentAblum = null;
                return true;
            }
            return false;
        }

        #endregion


        /// <summary>
        /// Hands the upload popup the group, field, a separate list copy of the current albums and
        /// the selected album, which may be null.
        /// </summary>
        public void UploadImg()
        {
            HostPopup _hostconfig = new HostPopup();
            UploadPhotoCtrl _ctrl = new UploadPhotoCtrl(this.realUserId);
            _ctrl.InitData(this.groupId, ifieldId, PicList.ToList(), CurrentAblum);
            _hostconfig.InitChild(_ctrl);
            _hostconfig.ShowHost();
        }

        /// <summary>
        /// Does nothing when no album is selected; otherwise it asks the selected album to remove
        /// the image with the given record id.
        /// </summary>
        public void RemoveImg(GroupImgItemModel imgmodel)
        {
            if (CurrentAblum != null)
            {
                CurrentAblum.RemoveImage(this.groupId, ifieldId, imgmodel.Record.id);
            }
        }
    }

    /// <summary>
    /// Holds a batch of notice resources loaded once on a worker thread. RunState is -1 before a
    /// run, 0 while running and 1 when done. AddGroupQueue uses -1 to decide whether to extend the
    /// batch or replace it.
    /// </summary>
    public class DownloadResModel
    {
        public int RunState
        {
            get;
            private set;
        }

        public bool IsStop
        {
            get;
            private set;
        }
        /// <summary>
        /// This same list object is passed as state to the worker, which iterates it.
        /// </summary>
        public System.Collections.Generic.List<GroupNoticeRes> DicQueue = new System.Collections.Generic.List<GroupNoticeRes>();

        public DownloadResModel()
        {
            this.RunState = -1;
            IsStop = false;
        }
        public void AddRes(GroupNoticeRes res)
        {
            DicQueue.Add(res);
        }

        /// <summary>
        /// Only raises the flag. The worker checks it before each resource, so the resource being
        /// loaded at the time still completes.
        /// </summary>
        public void Stop()
        {
            this.IsStop = true;
        }

        /// <summary>
        /// The worker loads the resources in list order. A failure on one resource is logged and
        /// the loop moves on to the next.
        /// </summary>
        public void RunGroupNotice(string strGroupIdAndFieldId)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                var resList = _ as System.Collections.Generic.List<GroupNoticeRes>;
                if (resList != null)
                {
                    RunState = 0;
                    foreach (var key in resList)
                    {
                        if (IsStop)
                        {
                            break;
                        }
                        try
                        {
                            key.InitImage();
                        }
                        catch (Exception ex)
                        {
                            NewLog.Instance.WriteCommon_log("", ex);
                        }
                    }
                    // When stopped with resources still listed, the list is emptied and dropped.
                    // RunState becomes 1 whether the run stopped early or finished.
                    if (IsStop && DicQueue != null && DicQueue.Count > 0)
                    {
                        this.DicQueue.Clear();
                        this.DicQueue = null;
                    }
                    RunState = 1;
                }
            }, DicQueue);

        }
    }
    /// <summary>
    /// Keeps per-key notice batches and one shared resource queue. The queue is drained by the
    /// single background loop that RunQueue starts.
    /// </summary>
    public static class GardaViaGroupNoticeImageMnger
    {
        /// <summary>
        /// Set by RunQueue and cleared by ClearQueue. The loop checks it once per pass, so it ends
        /// after the current load or sleep.
        /// </summary>
        public static bool IsRun = false;
        public static readonly Queue<GroupNoticeRes> ImgResQueue = new Queue<GroupNoticeRes>();

        /// <summary>
        /// Keyed by "groupId:fieldId", the same format the album refresh message uses before its
        /// '@'.
        /// </summary>
        public static readonly Dictionary<string, DownloadResModel> DicQueue = new Dictionary<string, DownloadResModel>();

        /// <summary>
        /// A new key gets a fresh batch holding res. For an existing batch that has not run
        /// (RunState -1), res is appended unless Contains already finds it. A batch that is running
        /// or finished is stopped and replaced by a new one holding only res. For example, if
        /// "g1:3" has finished, adding R leaves a batch containing just [R].
        /// </summary>
        public static void AddGroupQueue(string strGroupId, string strFieldId, GroupNoticeRes res)
        {
            string strGroupIdAndField = strGroupId + ":" + strFieldId;
            if (DicQueue.ContainsKey(strGroupIdAndField) == false)
            {
                DownloadResModel _data = new DownloadResModel();
                _data.AddRes(res);
                DicQueue.Add(strGroupIdAndField, _data);
            }
            else
            {
                var _data = DicQueue[strGroupIdAndField];
                if (_data != null)
                {
                    if (_data.RunState != -1)
                    {
                        DicQueue.Remove(strGroupIdAndField);
                        _data.Stop();
                        _data = new DownloadResModel();
                        _data.AddRes(res);
                        DicQueue.Add(strGroupIdAndField, _data);
                    }
                    else
                    {
                        if (_data.DicQueue.Contains(res) == false)
                        {
                            _data.AddRes(res);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the worker for the key's batch; an unknown key or a null entry does nothing.
        /// </summary>
        public static void RunGroupNotice(string strGroupId, string strFieldId)
        {
            string strGroupIdAndField = strGroupId + ":" + strFieldId;
            if (DicQueue.ContainsKey(strGroupIdAndField))
            {
                var _data = DicQueue[strGroupIdAndField];
                if (_data != null)
                {
                    _data.RunGroupNotice(strGroupIdAndField);
                }
            }
        }


        /// <summary>
        /// Signals every batch to stop and then forgets them all. Workers already running finish
        /// their current resource before seeing the flag.
        /// </summary>
        public static void StopAll()
        {
            if (DicQueue != null && DicQueue.Count > 0)
            {
                foreach (var item in DicQueue)
                {
                    item.Value.Stop();
                }
                DicQueue.Clear();
            }
        }
        /// <summary>
        /// A second call returns early while a loop is active. Items are dequeued under the lock,
        /// but InitImage runs outside it, so AddQueue is not blocked during a load. An exception is
        /// logged and the loop keeps going.
        /// </summary>
        public static void RunQueue()
        {
            if (IsRun) { return; }
            IsRun = true;

            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                while (IsRun)
                {
                    try
                    {
                        GroupNoticeRes _res = null;
                        lock (ImgResQueue)
                        {
                            if (ImgResQueue.Count > 0)
                            {
                                _res = ImgResQueue.Dequeue();
                            }
                        }
                        if (_res != null)
                        {
                            _res.InitImage();
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(200);
                        }
                    }
                    catch (Exception ex)
                    {
                        NewLog.Instance.WriteCommon_log("获取图片资源异常， 原因如下：", ex);
                    }
                }
            });
        }
        /// <summary>
        /// Skips a resource already waiting in the queue, using Contains. Nothing is loaded unless
        /// RunQueue has started the loop.
        /// </summary>
        public static void AddQueue(GroupNoticeRes res)
        {
            try
            {
                lock (ImgResQueue)
                {
                    if (ImgResQueue.Contains(res) == false)
                    {
                        ImgResQueue.Enqueue(res);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Stops the loop and drops every pending resource. A later RunQueue call starts a new
        /// loop.
        /// </summary>
        public static void ClearQueue()
        {
            IsRun = false;
            lock (ImgResQueue)
            {
                while (ImgResQueue.Count > 0)
                {
                    ImgResQueue.Dequeue();
                }
            }
        }
    }
    /// <summary>
    /// Uses the same single-loop queue pattern as the notice manager, but for album image items. It
    /// adds an IsStop flag that pauses dequeuing.
    /// </summary>
    public static class GardaViaGroupAblumImageMnger
    {
        public static bool IsRun = false;
        public static readonly Queue<GroupImgItemModel> ImgResQueue = new Queue<GroupImgItemModel>();

        /// <summary>
        /// While this is true, the loop sleeps 200 ms instead of dequeuing. AddQueue raises it for
        /// the duration of an enqueue and then lowers it.
        /// </summary>
        public static bool IsStop = false;
        public static void RunQueue()
        {
            if (IsRun) { return; }
            IsRun = true;

            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                while (IsRun)
                {
                    try
                    {
                        if (IsStop == false)
                        {
                            GroupImgItemModel _res = null;
                            lock (ImgResQueue)
                            {
                                if (ImgResQueue.Count > 0)
                                {
                                    _res = ImgResQueue.Dequeue();
                                }
                            }
                            if (_res != null)
                            {
                                _res.InitImage();
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(200);
                            }
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(200);
                        }
                    }
                    catch (Exception ex)
                    {
                        NewLog.Instance.WriteCommon_log("获取图片资源异常， 原因如下：", ex);
                    }
                }
            });
        }
        /// <summary>
        /// Sets IsStop around the duplicate check and the enqueue, then clears it, even if the
        /// enqueue throws, since that exception is swallowed.
        /// </summary>
        public static void AddQueue(GroupImgItemModel res)
        {
            IsStop = true;

            try
            {
                lock (ImgResQueue)
                {
                    if (ImgResQueue.Contains(res) == false)
                    {
                        ImgResQueue.Enqueue(res);
                    }
                }
            }
            catch (Exception)
            {

            }

            IsStop = false;
        }

        /// <summary>
        /// Ends the loop and empties the queue. Calling RunQueue again afterwards starts a new
        /// loop.
        /// </summary>
        public static void ClearQueue()
        {
            IsRun = false;
            lock (ImgResQueue)
            {
                while (ImgResQueue.Count > 0)
                {
                    ImgResQueue.Dequeue();
                }
            }
        }

    }

    /// <summary>
    /// Uses the same pause-flag queue pattern for album items. Each dequeued album loads its first
    /// image rather than all of its pictures.
    /// </summary>
    public static class GardaViaGroupAblumMnger
    {
        public static bool IsRun = false;
        public static readonly Queue<GroupPicItemModel> ImgResQueue = new Queue<GroupPicItemModel>();

        public static bool IsStop = false;
        public static void RunQueue()
        {
            if (IsRun) { return; }
            IsRun = true;

            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                while (IsRun)
                {
                    try
                    {
                        if (IsStop == false)
                        {
                            GroupPicItemModel _res = null;
                            lock (ImgResQueue)
                            {
                                if (ImgResQueue.Count > 0)
                                {
                                    _res = ImgResQueue.Dequeue();
                                }
                            }
                            if (_res != null)
                            {
                                _res.InitFirstImage();
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(200);
                            }
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(200);
                        }
                    }
                    catch (Exception ex)
                    {
                        NewLog.Instance.WriteCommon_log("获取图片资源异常， 原因如下：", ex);
                    }
                }
            });
        }

        /// <summary>
        /// A duplicate album, as judged by Contains, is not queued twice. IsStop is held true only
        /// while the queue is being changed.
        /// </summary>
        public static void AddQueue(GroupPicItemModel res)
        {
            IsStop = true;

            try
            {
                lock (ImgResQueue)
                {
                    if (ImgResQueue.Contains(res) == false)
                    {
                        ImgResQueue.Enqueue(res);
                    }
                }
            }
            catch (Exception)
            {

            }

            IsStop = false;

        }

        /// <summary>
        /// Stops the loop after its current pass and discards the albums still waiting.
        /// </summary>
        public static void ClearQueue()
        {
            IsRun = false;
            lock (ImgResQueue)
            {
                while (ImgResQueue.Count > 0)
                {
                    ImgResQueue.Dequeue();
                }
            }
        }

    }
}
