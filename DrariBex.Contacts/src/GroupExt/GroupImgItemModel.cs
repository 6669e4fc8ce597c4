/*
 * Wraps one group album photo record as a bindable item that downloads its thumbnail and full
 * image into a per-group, per-album cache folder and reports progress and status through
 * change-notified properties. The constructor copies record values into display strings, creates
 * the cache folder and then passes the item to GardaViaGroupAblumImageMnger.AddQueue. InitImage
 * fetches the thumbnail and blocks until that download leaves state 0. DownloadImage needs the
 * thumbnail on disk before it fetches the full file. Both downloads share one completion handler,
 * which sets State, releases the WebClient and raises DownloadImageComplate, while
 * IsAllowDeleteImage decides deletion rights from the member type and creator ids.
 */
using System;
using System.IO;
using System.Net;
using GalaSoft.MvvmLight;
using DrariBex.Core;
using DrariBex.Core.GardaViaGroup.Data;
using DrariBex.Core.FensaVio.Config;

namespace DrariBex.Contacts.GroupExt
{
    public class GroupImgItemModel : ViewModelBase
    {
        public GroupImgItemModel()
        {

        }

        public GroupImgItemModel(GroupPhotoRecord record, string groupId, int ifieldId, int iMemberType, string ablumCreaterId, string ablumId,string ismanager,string photoCreaterId,string realUserId)
        {
            this.realUserId = realUserId;

            this.record = record;
            this.name = record.name;
            // Size and DateLine keep text forms of the record values, so bound views receive plain
            // strings.
            this.size = record.size.ToString();
            this.dateline = record.dateline.ToString();
            
            this.groupId = groupId;
            this.fieldId = ifieldId;
            this.iMemberType = iMemberType;

            this.ablumCreaterId = ablumCreaterId;
            this.photoCreaterId = photoCreaterId;
            this.ablumId = ablumId;
            this.isManager = ismanager;

            // The path reads the fieldId field assigned just above, not the parameter directly;
            // for groupId "g1", ifieldId 3 and ablumId "a9" the folder is
            // GroupCacheDir\g1_3\GroupAblum\a9.
            groupAblumCacheDir = ApplicationDataCacheDir.GroupCacheDir + "\\" + groupId + "_" + fieldId + "\\GroupAblum\\" +
                          this.ablumId;
            if (!Directory.Exists(groupAblumCacheDir))
            {
                Directory.CreateDirectory(groupAblumCacheDir);
            }
            // Called last, after every field and the cache folder are in place, so the item is
            // complete when it is handed to the queue.
            GardaViaGroupAblumImageMnger.AddQueue(this);
        }

        /// <summary>
        /// Wraps iMemberType, which IsAllowDeleteImage reads; 0 is the only value that restricts
        /// deletion.
        /// </summary>
        public int MemberType
        {
            get { return iMemberType; }
            set
            {
                iMemberType = value;

                RaisePropertyChanged("MemberType");
            }
        }

        private string groupId;

        private int fieldId;

        private string ablumId;

        private int iMemberType;

        private string groupAblumCacheDir;

        private string realUserId;


        private GroupPhotoRecord record;

        public GroupPhotoRecord Record
        {
            get { return record; }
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

        private string size;

        public string Size
        {
            get { return size; }
            set
            {
                size = value;
                RaisePropertyChanged("Size");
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

        /// <summary>
        /// Starts as a resource path to a placeholder image and is replaced by a cache file path
        /// only once a thumbnail is on disk, which DownloadImage tests with File.Exists.
        /// </summary>
        private string imgURL = "/DrariBex.Common;component/CustomResources/GroupNotice/img_default.png";

        public string ImgURL
        {
            get { return imgURL; }
            set
            {
                imgURL = value;
                RaisePropertyChanged("ImgURL");
            }
        }

        /// <summary>
        /// Holds the raw count of bytes received, not a fraction; the percentage goes to
        /// DownloadPrecent instead.
        /// </summary>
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

        /// <summary>
        /// The shown code sets -1 (initial), 0 while any download runs, 1 on success and 2 on
        /// failure, for the full-image download as well as the thumbnail.
        /// </summary>
        private int istate = -1;

        /// <summary>
        ///  -1 无状态   0 缓存中  1 缓存完成   2缓存失败  3下载中 4 下载完成 5 下载失败
        /// </summary>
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
        /// Full-image path in the cache folder, built from the record's rId and optional suffix by
        /// InitImage and DownloadImage.
        /// </summary>
        public string LocalFilePath { set; get; }

        private string downloadPercent = "0%";

        public string DownloadPrecent
        {
            get { return downloadPercent; }
            set
            {
                downloadPercent = value;
                RaisePropertyChanged("DownloadPrecent");
            }
        }

        private bool isChecked;

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;

                RaisePropertyChanged("IsChecked");
            }
        }

        private bool isEditModel;

        public bool IsEditModel
        {
            get { return isEditModel; }
            set
            {
                isEditModel = value;

                RaisePropertyChanged("IsEditModel");
            }
        }

        /// <summary>
        /// 相册的创建者Id
        /// </summary>
        private string ablumCreaterId;

        public string AblumCreaterId
        {
            get { return ablumCreaterId; }
            set
            {
                ablumCreaterId = value;

                RaisePropertyChanged("AblumCreaterId");
            }
        }


        /// <summary>
        /// 当前登录用户是否管理员
        /// </summary>
        private string isManager;

        public string IsManager
        {
            get { return isManager; }
            set
            {
                isManager = value;

                RaisePropertyChanged("IsManager");
            }
        }

        /// <summary>
        /// 照片的创建者Id
        /// </summary>
        private string photoCreaterId;

        public string PhotoCreaterId
        {
            get { return photoCreaterId; }
            set
            {
                photoCreaterId = value;

                RaisePropertyChanged("PhotoCreaterId");
            }
        }

        /// <summary>
        /// 图片下载成功下载事件
        /// </summary>
        public event Action<GroupImgItemModel> DownloadImageComplate;

        /// <summary>
        /// Returns at once while a thumbnail is being cached (0) or already cached (1), so repeated
        /// calls start no second download; states -1 and 2 lead to a new attempt.
        /// </summary>
        public void InitImage()
        {
            if (this.State == 1 || this.State == 0)
            {
                return;
            }
            var thumburl = XFMainConfig.GetZenrerenResDownLoadUrl(record.rId, true, true);
            var localpath = groupAblumCacheDir + "\\" + record.rId + ".small.jpg";

            // A blank suffix leaves the file without an extension: rId "r5" with suffix "png"
            // gives ...\r5.png, with no suffix ...\r5.
            if (string.IsNullOrWhiteSpace(record.suffix))
            {
                LocalFilePath = groupAblumCacheDir + "\\" + record.rId;
            }
            else
            {
                LocalFilePath = groupAblumCacheDir + "\\" + record.rId + "." + record.suffix;
            }


            // A thumbnail already on disk is used directly, with no network call and no
            // DownloadImageComplate event.
            if (File.Exists(localpath))
            {
                this.State = 1;
                ImgURL = localpath;
                return;
            }
            WebClient client = new WebClient();

            this.State = 0;
            DownloadPrecent = "0%";
            this.State = 0;
            var uri = new Uri(thumburl, UriKind.Absolute);
            // Both handlers are detached again in client_DownloadImageCompleted, which also
            // disposes the client.
            client.DownloadFileCompleted += client_DownloadImageCompleted;
            client.DownloadProgressChanged += client_DownloadProgressChanged;
            client.DownloadFileAsync(uri, localpath);

            // Polls every 50 ms until the completion handler moves State to 1 or 2, so the call
            // returns only after the thumbnail download has ended; the progress handler never
            // changes State.
            while (State == 0)
            {
               System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Does nothing until the thumbnail file exists, and in that case raises no event either.
        /// </summary>
        public void DownloadImage()
        {
            var smallpath = groupAblumCacheDir + "\\" + record.rId + ".small.jpg";
            if (!File.Exists(smallpath))
            {
                return;
            }

            // Already cached with the full file present: completion is reported straight away.
            if (this.State == 1 && File.Exists(LocalFilePath))
            {
                if (DownloadImageComplate != null)
                {
                    DownloadImageComplate(this);
                }
                return;
            }



            // ImgURL still holding a value that is not an existing file, such as the placeholder
            // resource path, means no thumbnail was loaded into this item; completion is raised
            // without downloading.
            if (!File.Exists(ImgURL))
            {
                if (DownloadImageComplate != null)
                {
                    DownloadImageComplate(this);
                }
                return;
            }

            var localpath = "";
            // Differs from the call in InitImage only in the second argument, false here and true
            // there.
            var downloadUrl = XFMainConfig.GetZenrerenResDownLoadUrl(record.rId, false, true);

            if (string.IsNullOrWhiteSpace(record.suffix))
            {
                localpath = groupAblumCacheDir + "\\" + record.rId;
            }
            else
            {
                localpath = groupAblumCacheDir + "\\" + record.rId + "." + record.suffix;
            }
            LocalFilePath = localpath;

            // A full file already in the cache counts as done, so no download is started.
            if (File.Exists(LocalFilePath))
            {
                if (DownloadImageComplate != null)
                {
                    DownloadImageComplate(this);
                }
                return;
            }

            // With a blank URL nothing is downloaded and no event is raised.
            if (!string.IsNullOrWhiteSpace(downloadUrl))
            {
                DownloadPrecent = "0%";
                // State returns to 0 for the duration; the shared completion handler later sets 1
                // or 2.
                this.State = 0;
                var uri = new Uri(downloadUrl, UriKind.Absolute);
                WebClient client = new WebClient();
                client.DownloadFileCompleted += client_DownloadImageCompleted;
                client.DownloadProgressChanged += client_DownloadProgressChanged;
                client.DownloadFileAsync(uri, localpath);
            }
        }

        /// <summary>
        /// Serves both thumbnail and full downloads: success sets State 1 and points ImgURL at the
        /// thumbnail path in either case, while cancellation or error sets 2 and leaves ImgURL
        /// unchanged.
        /// </summary>
        void client_DownloadImageCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                this.State = 1;

                var localpath = groupAblumCacheDir + "\\" + record.rId + ".small.jpg";
                ImgURL = localpath;
            }
            else
            {
                this.State = 2;
            }

            // Handlers are detached before the client is disposed, so the client keeps no
            // delegates pointing at this item; the completion event is raised only for a WebClient
            // sender and only after this cleanup.
            if (sender is WebClient)
            {
                (sender as WebClient).DownloadProgressChanged -= client_DownloadProgressChanged;
                (sender as WebClient).DownloadFileCompleted -= client_DownloadImageCompleted;

                var client = sender as WebClient;
                client.CancelAsync();
                client.Dispose();

                if (DownloadImageComplate != null)
                {
                    DownloadImageComplate(this);
                }
            }
        }

        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // A reported 42 percent makes the label read "42%".
            this.Progress = e.BytesReceived;
            DownloadPrecent = e.ProgressPercentage.ToString() + "%";
        }

        /// <summary>
        /// 是否允许删除照片
        /// </summary>
        /// <returns></returns>
        public bool IsAllowDeleteImage()
        {
            // Member type 0 may delete only when realUserId equals the album creator id or the
            // photo creator id; every other member type may always delete. Strings compare by
            // value, so two null ids also count as equal.
            if (iMemberType == 0)
            {
                //群成员身份时

                //只有相册的创建者或者图片的创建者能够删除图片
                if (ablumCreaterId == realUserId)
                {
                    return true;
                }
                else if (PhotoCreaterId == realUserId)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
    }
}
