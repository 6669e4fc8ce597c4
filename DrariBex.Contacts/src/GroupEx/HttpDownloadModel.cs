/*
 * Download item for one row of a group file or notice-attachment list. A WebClient downloads
 * asynchronously to the local path, and its progress callbacks update the bound TotalSize, Size
 * and Percent properties. On completion the row is marked done and DownloadComplate or
 * DownloadError is raised. When a group jid was given, a successful download is stored in that
 * group's file or notice history, which the record-based constructor later turns back into
 * finished rows.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using DrariBex.Common.Helper;
using DrariBex.History;
using DrariBex.History.Data;
using GalaSoft.MvvmLight;

namespace DrariBex.Contacts.GroupEx
{
    /// <summary>
    /// 群文件/群公告附件的下载项（下载列表中的一行）
    /// </summary>
    public class HttpDownloadModel : ViewModelBase
    {
        string url;
        string localFilePath;
        /// <summary>
        /// Group jid; null for plain web downloads, which SaveHistory then skips.
        /// </summary>
        string strGroupBare;
        GroupPageType pageType;

        double totalsize;
        /// <summary>
        /// TotalSize and Size hold byte counts from the progress events; each setter raises
        /// PropertyChanged so bound progress displays update.
        /// </summary>
        public double TotalSize
        {
            get
            {
                return totalsize;
            }
            set
            {
                totalsize = value;
                this.RaisePropertyChanged("TotalSize");
            }
        }

        double size;
        public double Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
                this.RaisePropertyChanged("Size");
            }
        }

        string img;
        public string Img
        {
            get
            {
                return img;
            }
            set
            {
                img = value;
                this.RaisePropertyChanged("Img");
            }
        }

        string filename;
        public string FileName
        {
            get
            {
                return filename;
            }
            set
            {
                filename = value;
                this.RaisePropertyChanged("FileName");
            }
        }

        bool isComplate = false;
        public bool IsComplate
        {
            get
            {
                return isComplate;
            }
            set
            {
                isComplate = value;
                this.RaisePropertyChanged("IsComplate");
            }
        }

        /// <summary>
        /// Text form of the progress, e.g. "42%", starting at "0%".
        /// </summary>
        string percent = "0%";
        public string Percent
        {
            get
            {
                return percent;
            }
            set
            {
                percent = value;
                this.RaisePropertyChanged("Percent");
            }
        }

        public string LocalFilePath
        {
            get
            {
                return localFilePath;
            }
        }

        /// <summary>
        /// 下载网页中的文件
        /// </summary>
        /// <param name="strUrl">下载地址</param>
        /// <param name="strLocalFilePath">保存路径</param>
        public HttpDownloadModel(string strUrl, string strLocalFilePath)
        {
            url = strUrl;
            localFilePath = strLocalFilePath;
            // The displayed name and icon come from the local path, not from the URL.
            FileName = new FileInfo(strLocalFilePath).Name;
            Img = FileTypeUrlHelper.GetBigFileType1URL(strLocalFilePath, true);
        }

        /// <summary>
        /// 下载群文件或群公告附件，下载完成后记入该群的下载记录
        /// </summary>
        /// <param name="strUrl">下载地址</param>
        /// <param name="strLocalFilePath">保存路径</param>
        /// <param name="strGroupBare">群jid</param>
        /// <param name="type">群文件或群公告</param>
        public HttpDownloadModel(string strUrl, string strLocalFilePath, string strGroupBare, GroupPageType type)
            : this(strUrl, strLocalFilePath)
        {
            this.strGroupBare = strGroupBare;
            this.pageType = type;
        }

        /// <summary>
        /// 由下载记录生成（已下载完成的项）
        /// </summary>
        /// <param name="record">下载记录</param>
        public HttpDownloadModel(GroupFileDownloadRecordRow record)
            : this(record.Url, record.LocalFilePath)
        {
            // A finished record has no partial progress, so Size is set equal to the total and the
            // row shows 100%.
            TotalSize = record.TotalSize;
            Size = record.TotalSize;
            Percent = "100%";
            IsComplate = true;
        }

        /// <summary>
        /// 下载异常的时候调用
        /// </summary>
        public event Action<HttpDownloadModel> DownloadError;

        /// <summary>
        /// 下载完成的时候调用
        /// </summary>
        public event Action<HttpDownloadModel> DownloadComplate;

        /// <summary>
        /// 开始下载
        /// </summary>
        public void StartDownload()
        {
            // A new client is created on each call and disposed in the completion handler; calling
            // twice starts two independent downloads to the same path.
            WebClient client = new WebClient();
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
            // A relative URL makes the Uri constructor throw here, before anything is downloaded.
            client.DownloadFileAsync(new Uri(url, UriKind.Absolute), localFilePath);
        }

        /// <summary>
        /// 开始下载群文件或群公告附件
        /// </summary>
        public void StartDownload1()
        {
            StartDownload();
        }

        /// <summary>
        /// 打开文件所在目录并选中文件
        /// </summary>
        public void OpenFolder()
        {
            try
            {
                if (File.Exists(localFilePath))
                {
                    // Explorer's /select switch opens the containing folder with the file
                    // highlighted; the path is quoted so spaces survive.
                    Process.Start("explorer.exe", "/select,\"" + localFilePath + "\"");
                }
                else
                {
                    // If the file is gone, the directory is opened instead when it still exists;
                    // otherwise nothing happens.
                    string dir = Path.GetDirectoryName(localFilePath);
                    if (Directory.Exists(dir))
                    {
                        Process.Start("explorer.exe", "\"" + dir + "\"");
                    }
                }
            }
            catch (Exception ex)
            {
                Common.NewLog.Instance.WriteCommon_log("OpenFolder:", ex);
            }
        }

        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // e.g. 300 of 1200 bytes gives Size 300, TotalSize 1200 and Percent "25%".
            TotalSize = e.TotalBytesToReceive;
            Size = e.BytesReceived;
            Percent = e.ProgressPercentage.ToString() + "%";
        }

        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            WebClient client = sender as WebClient;
            if (client != null)
            {
                // Handlers are detached and the client disposed before the outcome is reported,
                // whether the download succeeded or not.
                client.DownloadProgressChanged -= new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                client.DownloadFileCompleted -= new AsyncCompletedEventHandler(client_DownloadFileCompleted);
                client.Dispose();
            }

            // Cancellation counts as failure.
            if (!e.Cancelled && e.Error == null)
            {
                IsComplate = true;
                Percent = "100%";
                // History is written before DownloadComplate fires, so listeners already find the
                // record.
                SaveHistory();
                if (DownloadComplate != null)
                {
                    DownloadComplate(this);
                }
            }
            else
            {
                IsComplate = false;
                if (DownloadError != null)
                {
                    DownloadError(this);
                }
            }
        }

        /// <summary>
        /// 记入群的下载记录，下次打开群文件/群公告时列出
        /// </summary>
        private void SaveHistory()
        {
            if (string.IsNullOrWhiteSpace(strGroupBare))
            {
                return;
            }
            try
            {
                // Both history kinds take the group jid; Notice goes to the notice history, and
                // any other page type goes to the file history.
                GroupFileHistory history = pageType == GroupPageType.Notice
                    ? new GroupNoticeFileHistory(strGroupBare, false)
                    : new GroupFileHistory(strGroupBare, false);
                GroupFileDownloadRecordRow record = new GroupFileDownloadRecordRow();
                record.Url = url;
                record.LocalFilePath = localFilePath;
                // TotalSize is the last value reported by the progress events.
                record.TotalSize = TotalSize;
                history.AddHistoryRecord(record);
            }
            catch (Exception ex)
            {
                // A failed history write is only logged; the download still counts as complete.
                Common.NewLog.Instance.WriteCommon_log("SaveHistory:", ex);
            }
        }
    }
}
