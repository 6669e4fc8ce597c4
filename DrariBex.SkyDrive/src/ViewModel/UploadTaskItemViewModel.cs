/*
 * Tracks one upload job in the transfer list: a local file or folder tree, held as UploadFileModel
 * items, is uploaded through FensaVioProxy into a cloud folder and can be shared afterwards. The
 * constructor builds the root item and sums Size. StartUpload runs the recursive Upload over the
 * tree and then Share, updating UploadState for bindings as it goes. Progress is CurrentSize
 * against Size, where a file counts its byte size and each folder counts 1. Pausing only changes
 * UploadState, which the upload thread checks at the next item, and items already marked Complate
 * are skipped, so a later start resumes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.Helpers;

namespace DrariBex.SkyDrive.ViewModel
{
    /// <summary>
    /// 传送列表中的一个上传任务：把本地文件或文件夹上传到云盘的指定文件夹，可在上传后分享给指定人员
    /// </summary>
    public class UploadTaskItemViewModel : ViewModelBase
    {
        public UploadTaskItemViewModel(string strFilePath, string strFolderName, string strFolderId, List<string> userids)
        {
            this.LocalFilePath = strFilePath;
            UploadFileModel file = new UploadFileModel(strFilePath, strFolderId, strFolderName);
            this.UploadFiles = new List<UploadFileModel>() { file };
            this.IsFile = file.IsFile;
            this.Name = file.Name;
            this.URI = file.URL;
            // Computed once from the whole tree; for example, a folder holding files of 100 and
            // 200 gives 1 + 100 + 200 = 301.
            this.Size = GetTotalSize(file);
            this.ShareUserList = userids;
            // Starting at Stop lets the first StartUpload call pass its guard.
            this.UploadState = UploadState.Stop;
        }

        #region 属性

        /// <summary>
        /// 本地文件（夹）路径
        /// </summary>
        public string LocalFilePath { get; private set; }

        /// <summary>
        /// 上传的文件（夹），[0] 为任务本身
        /// </summary>
        public List<UploadFileModel> UploadFiles { get; private set; }

        public bool IsFile { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// 是否提示
        /// </summary>
        public bool IsTip { get; set; }

        /// <summary>
        /// 文件夹是否压缩后上传
        /// </summary>
        public bool IsCompressFolder { get; set; }

        /// <summary>
        /// 分享留言
        /// </summary>
        public string ShareMemo { get; set; }

        /// <summary>
        /// 上传后分享给的人员Id
        /// </summary>
        public List<string> ShareUserList { get; set; }

        private string strUri;
        public string URI
        {
            get { return strUri; }
            set
            {
                strUri = value;
                RaisePropertyChanged("URI");
            }
        }

        private double iSize;
        public double Size
        {
            get { return iSize; }
            set
            {
                iSize = value;
                RaisePropertyChanged("Size");
            }
        }

        private double iCurrentSize;
        public double CurrentSize
        {
            get { return iCurrentSize; }
            set
            {
                iCurrentSize = value;
                RaisePropertyChanged("CurrentSize");
            }
        }

        private UploadState uploadState;
        public UploadState UploadState
        {
            get { return uploadState; }
            set
            {
                uploadState = value;
                RaisePropertyChanged("UploadState");
            }
        }

        #endregion

        /// <summary>
        /// 在新线程中开始上传
        /// </summary>
        public void AsyncStartUpload()
        {
            new Thread(StartUpload) { IsBackground = true }.Start();
        }

        /// <summary>
        /// startLock makes the state check and the switch to Uploading a single step for concurrent
        /// callers.
        /// </summary>
        private readonly object startLock = new object();
        /// <summary>
        /// Starts signaled so the first StartUpload does not block; it is reset while an upload
        /// pass runs and set again in the finally block.
        /// </summary>
        private readonly ManualResetEvent uploadDone = new ManualResetEvent(true);

        /// <summary>
        /// 开始（或继续）上传，已上传完成的项不再上传；完成后如有分享人员则分享
        /// </summary>
        public void StartUpload()
        {
            lock (startLock)
            {
                // A job that is running or finished is not started again, so a double start never
                // runs two passes; Stop and the failed states fall through, which allows a retry.
                if (this.UploadState == UploadState.Uploading || this.UploadState == UploadState.Complate || this.UploadState == UploadState.ShareComplate)
                {
                    return;
                }
                //等暂停前的上传线程传完当前文件并退出
                this.uploadDone.WaitOne();
                // Reset and the switch to Uploading happen under the lock, so a concurrent caller
                // sees Uploading and returns.
                this.uploadDone.Reset();
                this.UploadState = UploadState.Uploading;
            }
            try
            {
                bool ok = Upload(this.UploadFiles[0]);
                // If StopUpload ran during the pass, the state is Stop and Upload returned false
                // only because of the pause; returning here keeps Stop instead of overwriting it
                // with UploadFailed.
                if (this.UploadState != UploadState.Uploading)
                {
                    return;
                }
                this.UploadState = ok ? UploadState.Complate : UploadState.UploadFailed;
                if (ok && this.ShareUserList != null && this.ShareUserList.Count != 0)
                {
                    Share();
                }
            }
            finally
            {
                // Set in finally so the next start after a pause or an exception is not blocked
                // forever.
                this.uploadDone.Set();
            }
        }

        /// <summary>
        /// 暂停上传（当前文件传完后停止）
        /// </summary>
        public void StopUpload()
        {
            // Only the state changes; the upload thread sees it at the start of its next Upload
            // call, so the item being transferred finishes first.
            if (this.UploadState == UploadState.Uploading)
            {
                this.UploadState = UploadState.Stop;
            }
        }

        /// <summary>
        /// 把上传完成的文件（夹）分享给 ShareUserList 中的人员
        /// </summary>
        public void Share()
        {
            UploadFileModel file = this.UploadFiles[0];
            // Sharing needs the root's cloud id, which Upload assigns; without it there is nothing
            // to share.
            if (this.ShareUserList == null || this.ShareUserList.Count == 0 || string.IsNullOrWhiteSpace(file.FileOrFolderId))
            {
                return;
            }
            this.UploadState = UploadState.Sharing;
            List<string> ids = new List<string>() { file.FileOrFolderId };
            SharedUserRecord[] users = this.ShareUserList.Select(id => new SharedUserRecord() { id = id, type = "user" }).ToArray();
            HttpResult result = null;
            // A file's id goes in the first list and a folder's id in the second, and the unused
            // list is passed as null.
            bool ok = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).SharedFilesTo(file.IsFile ? ids : null, file.IsFile ? null : ids, users, this.ShareMemo, out result);
            this.UploadState = ok ? UploadState.ShareComplate : UploadState.ShareFailed;
        }

        /// <summary>
        /// 上传一项：文件经 http 上传后存入目标文件夹；文件夹先在云盘创建，再上传其下各项
        /// </summary>
        private bool Upload(UploadFileModel file)
        {
            // Checked on every recursive call, so this is where a pause takes effect: returning
            // false unwinds the whole recursion.
            if (this.UploadState != UploadState.Uploading)
            {
                return false;
            }
            // A completed item was already added to CurrentSize, so skipping it lets a resumed
            // upload continue without sending it or counting it twice.
            if (file.UploadState == UploadState.Complate)
            {
                return true;
            }
            file.UploadState = UploadState.Uploading;
            FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
            if (file.IsFile)
            {
                string strFileId = null;
                OfflineFileRetData data = null;
                // Two steps: the http upload returns a file id, then OfflineSaveToSkyDrive stores
                // that file under ParentFolderId. If the first step fails, data is still null, so
                // ErrorMsg becomes null.
                if (!proxy.UploadFileByHttp(file.FileOrFolderPath, null, out strFileId)
                    || !proxy.OfflineSaveToSkyDrive(new List<string>() { strFileId }, null, file.ParentFolderId, out data))
                {
                    file.ErrorMsg = data == null ? null : data.msg;
                    file.UploadState = UploadState.UploadFailed;
                    return false;
                }
                // Prefers the id returned by the save step and falls back to the id from the http
                // upload when the save step returned none.
                file.FileOrFolderId = (data.fileIds != null && data.fileIds.Length != 0) ? data.fileIds[0] : strFileId;
            }
            else
            {
                // A folder created on an earlier attempt keeps its id, so a resumed upload does
                // not create it again.
                if (string.IsNullOrWhiteSpace(file.FileOrFolderId))
                {
                    string strFolderId = null;
                    HttpResult result = null;
                    if (!proxy.CreateFolder(file.Name, file.ParentFolderId, out strFolderId, out result))
                    {
                        file.UploadState = UploadState.UploadFailed;
                        return false;
                    }
                    file.FileOrFolderId = strFolderId;
                }
                if (file.Children != null)
                {
                    foreach (UploadFileModel child in file.Children)
                    {
                        // Children receive their parent id only now, after the folder exists in
                        // the cloud.
                        child.ParentFolderId = file.FileOrFolderId;
                        if (!Upload(child))
                        {
                            // Stops at the first failing child and leaves this folder in the
                            // Uploading state rather than Complate, so a retry visits it again and
                            // skips the children that finished.
                            return false;
                        }
                    }
                }
            }
            // Uses the same weights as GetTotalSize, so CurrentSize reaches Size once every item
            // is complete.
            file.CurrentSize = file.IsFile ? file.Size : 1;
            this.CurrentSize += file.CurrentSize;
            file.UploadState = UploadState.Complate;
            return true;
        }

        /// <summary>
        /// 总大小：文件为字节数，每个文件夹计 1
        /// </summary>
        private static double GetTotalSize(UploadFileModel file)
        {
            double size = file.IsFile ? file.Size : 1;
            if (file.Children != null)
            {
                foreach (UploadFileModel child in file.Children)
                {
                    size += GetTotalSize(child);
                }
            }
            return size;
        }
    }
}
