/*
 * Runs one download task from the transfer list: either a single file, or a folder expanded into
 * all of its files with paths relative to the save directory. StartDownload lists the files once
 * through InitFiles and then downloads them one at a time with DownloadFile, skipping finished
 * ones and summing sizes into CurrentSize for progress. StopDownload can switch the state while
 * StartDownload runs, so the loop and the result of the current file end as stopped rather than
 * failed. The file list is kept across stops and failures, so a later StartDownload resumes at the
 * first unfinished file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalaSoft.MvvmLight;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Proxy;

namespace DrariBex.SkyDrive.ViewModel
{
    /// <summary>
    /// 传送列表中的一个下载任务：把云盘上的文件或文件夹下载到本地目录，可暂停后续传
    /// </summary>
    public class DownLoadTaskItemViewModel : ViewModelBase
    {
        /// <summary>
        /// 本任务要下载的文件（文件夹任务为其下的全部文件）
        /// </summary>
        private List<DownloadFileModel> downloadFiles;

        /// <summary>
        /// 正在下载的文件的传输对象
        /// </summary>
        private CSharpResumeTransmissionDown currentDown;

        /// <summary>
        /// Every task starts as Waiting and does nothing until StartDownload is called.
        /// </summary>
        public DownLoadTaskItemViewModel(string strFileOrFolderId, string strFileOrFolderName, string strSaveFilePath, bool isFile, double fileSize)
        {
            this.FileOrFolderId = strFileOrFolderId;
            this.FileOrFolderName = strFileOrFolderName;
            this.Name = strFileOrFolderName;
            this.DownloadPath = strSaveFilePath;
            this.IsFile = isFile;
            this.Size = fileSize;
            this.DownloadState = DownloadState.Waiting;
        }

        #region 属性

        public string FileOrFolderId { get; private set; }

        public string FileOrFolderName { get; set; }

        /// <summary>
        /// 保存到的本地目录
        /// </summary>
        public string DownloadPath { get; private set; }

        public bool IsFile { get; private set; }

        /// <summary>
        /// 是否提示
        /// </summary>
        public bool IsTip { get; set; }

        /// <summary>
        /// 同名文件夹已存在，改名后下载
        /// </summary>
        public bool NameChanged { get; set; }

        private string strName;
        public string Name
        {
            get { return strName; }
            set
            {
                strName = value;
                RaisePropertyChanged("Name");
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

        private DownloadState downloadState;
        public DownloadState DownloadState
        {
            get { return downloadState; }
            set
            {
                downloadState = value;
                RaisePropertyChanged("DownloadState");
            }
        }

        #endregion

        /// <summary>
        /// 开始（或继续）下载
        /// </summary>
        public void StartDownload()
        {
            // A running or finished task is left alone; Waiting, stopped and failed tasks may
            // start, which is how a failed task is retried.
            if (this.DownloadState == DownloadState.Downloading || this.DownloadState == DownloadState.DownloadComplated)
            {
                return;
            }
            this.DownloadState = DownloadState.Downloading;
            // Files are listed only on the first start; if listing fails the list stays null, so
            // the next start asks the server again.
            if (downloadFiles == null && !InitFiles())
            {
                this.DownloadState = DownloadState.DownloadFailed;
                return;
            }

            double done = 0;
            foreach (DownloadFileModel file in downloadFiles)
            {
                // Checked before each file, so a StopDownload between files ends the loop without
                // starting the next file.
                if (this.DownloadState != DownloadState.Downloading)
                {
                    return;
                }
                // Completed files are not downloaded again, but their size still counts toward
                // done.
                if (file.DownloadState != DownloadState.DownloadComplated)
                {
                    DownloadFile(file, done);
                    if (file.DownloadState != DownloadState.DownloadComplated)
                    {
                        // A stop leaves the task as StopDownload; only an unfinished file without
                        // a stop marks the task failed.
                        if (this.DownloadState == DownloadState.Downloading)
                        {
                            this.DownloadState = DownloadState.DownloadFailed;
                        }
                        return;
                    }
                }
                done += file.Size;
                // Example: files of 10, 20 and 30 give CurrentSize values of 10, then 30, then 60
                // as each one completes.
                this.CurrentSize = done;
            }
            // An empty folder reaches this at once and completes with nothing downloaded.
            this.DownloadState = DownloadState.DownloadComplated;
        }

        /// <summary>
        /// 暂停下载，已下载的部分保留在临时文件中，再次开始时续传
        /// </summary>
        public void StopDownload()
        {
            // Failed or completed tasks keep their state, but any running transfer is still told
            // to stop.
            if (this.DownloadState == DownloadState.Downloading || this.DownloadState == DownloadState.Waiting)
            {
                this.DownloadState = DownloadState.StopDownload;
            }
            // The field is read into a local once because DownloadFile clears it when the transfer
            // returns, possibly on another thread.
            CSharpResumeTransmissionDown down = currentDown;
            if (down != null)
            {
                down.StopDownLoad();
            }
        }

        /// <summary>
        /// 列出要下载的文件：文件任务为其自身，文件夹任务向服务器取其下全部文件
        /// </summary>
        private bool InitFiles()
        {
            List<DownloadFileModel> files = new List<DownloadFileModel>();
            if (this.IsFile)
            {
                DownloadFileModel file = new DownloadFileModel(this.FileOrFolderId, this.FileOrFolderName, this.DownloadPath, true, this.Size);
                this.Name = file.Name;
                files.Add(file);
            }
            else
            {
                DownLoadFileInfoResult info = null;
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                // A failed request or a missing file array makes the task fail; an empty array
                // counts as success with nothing to fetch.
                if (!proxy.GetFileInfoList(new List<string>() { this.FileOrFolderId }, out info) || info.files == null)
                {
                    return false;
                }
                double size = 0;
                foreach (DownloadFileInfo item in info.files)
                {
                    string relPath = item.relPath;
                    if (this.NameChanged)
                    {
                        //同名文件夹已存在：以新文件夹名替换相对路径的第一级
                        int index = relPath.IndexOfAny(new char[] { '/', '\\' });
                        // Example: relPath "Docs/a.txt" with Name "Docs(1)" becomes
                        // "Docs(1)/a.txt"; a path with no separator, or one that starts with a
                        // separator, is kept as it is.
                        relPath = index > 0 ? this.Name + relPath.Substring(index) : relPath;
                    }
                    files.Add(new DownloadFileModel(item.id, relPath, this.DownloadPath, item.size));
                    size += item.size;
                }
                // For a folder task, the total is the sum of its files and replaces the size given
                // at construction.
                this.Size = size;
            }
            downloadFiles = files;
            return true;
        }

        /// <summary>
        /// 下载一个文件：已有临时文件时从其末尾续传，完成后改名为目标文件
        /// </summary>
        private void DownloadFile(DownloadFileModel file, double done)
        {
            file.DownloadState = DownloadState.Downloading;
            try
            {
                // Missing parent directories, such as subfolders from a folder's relative paths,
                // are created first.
                string dir = new FileInfo(file.SaveFilePath).DirectoryName;
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                FileInfoViewModel fileObj = new FileInfoViewModel(file.Name, DrariBex.Core.Data.FileOrFolderType.File);
                fileObj.FileInfo.id = file.FileOrFolderId;
                fileObj.FilePath = file.SaveFilePath;
                fileObj.Size = file.Size;
                fileObj.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "ProcessSize")
                    {
                        file.CurrentSize = fileObj.ProcessSize;
                        // Task progress is the completed total plus this file's progress: with
                        // done at 30 and 5 processed, CurrentSize is 35.
                        this.CurrentSize = done + fileObj.ProcessSize;
                    }
                };

                currentDown = new CSharpResumeTransmissionDown(fileObj);
                // The outcome is read right after this call returns, from fileObj's OperationState
                // and from the task state.
                currentDown.offLineFileTransferRecovery();
                currentDown = null;

                if (fileObj.OperationState == OperationState.DownloadComplated)
                {
                    file.DownloadState = DownloadState.DownloadComplated;
                }
                else if (this.DownloadState == DownloadState.StopDownload)
                {
                    file.DownloadState = DownloadState.StopDownload;
                }
                else
                {
                    file.DownloadState = DownloadState.DownloadFailed;
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including errors while creating directories, mark the file failed
                // and are logged rather than passed up to StartDownload.
                currentDown = null;
                file.DownloadState = DownloadState.DownloadFailed;
                DrariBex_Core_Log.WriteLog(ex, "下载失败：", file.SaveFilePath, true);
            }
        }
    }
}
