/*
 * Holds the upload and download task lists shown in the transfer view and exposes the commands
 * that start, stop, cancel, clear, open and share those tasks. New tasks enter through
 * AddDownLoadTask and AddUpLoadTask, are inserted at the top of the matching ObservableCollection
 * and are queued on one of two TaskFactory instances, whose schedulers are built from the count
 * given to the constructor. Per-item commands receive the item view model as their parameter,
 * while the bulk commands walk a whole list. The transfer work itself lives in the item view
 * models' StartDownload, StartUpload, StopDownload, StopUpload and Share methods; this class
 * decides when to call them. Clearing replaces a collection through its property setter, so bound
 * views are notified of the new instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DrariBex.Common;
using DrariBex.Common.Helper;

namespace DrariBex.SkyDrive.ViewModel
{
    using System.Windows;
    using System.Windows.Input;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;

    using DrariBex.Common.TipWindow;
    using DrariBex.Core;
    using DrariBex.Core.GardaVia;
    using DrariBex.SkyDrive.View;

    /// <summary>
    ///     传送列表，包含上传、下载任务列表的操作。
    /// </summary>
    public class TransmissionListViewModel : ViewModelBase
    {
        #region DownLoad Command Block

        /// <summary>
        /// Backing fields read by the command getters below; while one is null, its getter
        /// constructs a RelayCommand bound to the matching private method.
        /// </summary>
        private ICommand _StartDownloadCMD;

        private ICommand _StopDownloadCMD;

        private ICommand _CancelDownloadCMD;

        private ICommand _OpenFolderCMD;

        private ICommand _OpenFileCMD;

        private ICommand _StopAllDownloadCMD;

        private ICommand _StartAllDownloadCMD;

        private ICommand _ClearAllDownloadCMD;

        #endregion

        #region upload command block

        private ICommand _StartUploadCMD;

        private ICommand _StopUploadCMD;

        private ICommand _CancelUploadCMD;

        private ICommand _ShareCMD;

        private ICommand _StopAllUploadCMD;

        private ICommand _StartAllUploadCMD;

        private ICommand _ClearAllUploadCMD;

        #endregion

        /// <summary>
        /// Upload and download work are queued on separate factories, so starting items on one side
        /// never goes through the other side's scheduler.
        /// </summary>
        private System.Threading.Tasks.TaskFactory UpLoadTaskFactory;

        private System.Threading.Tasks.TaskFactory DownLoadTaskFactory;

        /// <summary>
        /// Collections bound to the view; every add method inserts at index 0, so the most recent
        /// task appears first.
        /// </summary>
        private ObservableCollection<DownLoadTaskItemViewModel> downloadList = new ObservableCollection<DownLoadTaskItemViewModel>();

        private ObservableCollection<UploadTaskItemViewModel> uploadList = new ObservableCollection<UploadTaskItemViewModel>();

        public ObservableCollection<DownLoadTaskItemViewModel> DownLoadList
        {
            get
            {
                return this.downloadList;
            }

            // The change notification matters because ClearAllDownload swaps in a new collection,
            // and bindings would otherwise keep showing the old instance.
            set
            {
                this.downloadList = value;
                this.RaisePropertyChanged(() => this.DownLoadList);
            }
        }

        public ObservableCollection<UploadTaskItemViewModel> UpLoadList
        {
            get
            {
                return this.uploadList;
            }

            // Raised for the same reason as DownLoadList: ClearAllUpload assigns a fresh
            // collection through this setter.
            set
            {
                this.uploadList = value;
                this.RaisePropertyChanged(() => this.UpLoadList);
            }
        }

        #region 下载相关命令

        /// <summary>
        /// The generic RelayCommand hands the command parameter to StartDownLoad typed as a
        /// download item; a null parameter is ignored there.
        /// </summary>
        public ICommand StartDownloadCMD
        {
            get
            {
                return this._StartDownloadCMD ?? new RelayCommand<DownLoadTaskItemViewModel>(this.StartDownLoad);
            }
        }

        public ICommand StopDownloadCMD
        {
            get
            {
                return this._StopDownloadCMD ?? new RelayCommand<DownLoadTaskItemViewModel>(this.StopDownLoad);
            }
        }

        public ICommand CancelDownloadCMD
        {
            get
            {
                return this._CancelDownloadCMD ?? new RelayCommand<DownLoadTaskItemViewModel>(this.CancelDownload);
            }
        }

        /// <summary>
        /// Typed as object because OpenFolder handles both download and upload items; OpenFile acts
        /// on download items only.
        /// </summary>
        public ICommand OpenFolderCMD
        {
            get
            {
                return this._OpenFolderCMD ?? new RelayCommand<object>(this.OpenFolder);
            }
        }

        public ICommand OpenFileCMD
        {
            get
            {
                return this._OpenFileCMD ?? new RelayCommand<object>(this.OpenFile);
            }
        }

        /// <summary>
        /// CanStopAllDownload returns true, so this command's predicate never disables it; the same
        /// holds for the other three bulk start/stop commands.
        /// </summary>
        public ICommand StopAllDownloadCMD
        {
            get
            {
                return this._StopAllDownloadCMD ?? new RelayCommand(this.StopAllDownload, this.CanStopAllDownload);
            }
        }

        public ICommand StartAllDownloadCMD
        {
            get
            {
                return this._StartAllDownloadCMD ?? new RelayCommand(this.StartAllDownload, this.CanStartAllDownLoad);
            }
        }

        /// <summary>
        ///     清空所有完成的下载
        /// </summary>
        public ICommand ClearAllDownloadCMD
        {
            get
            {
                return this._ClearAllDownloadCMD ?? new RelayCommand(this.ClearAllDownload);
            }
        }

        #endregion

        #region 上传相关命令

        /// <summary>
        /// Upload commands follow the download ones: the bound item arrives as the parameter, and a
        /// null parameter is ignored by the target method.
        /// </summary>
        public ICommand StartUploadCMD
        {
            get
            {
                return this._StartUploadCMD ?? new RelayCommand<UploadTaskItemViewModel>(this.StartUpLoad);
            }
        }

        public ICommand StopUploadCMD
        {
            get
            {
                return this._StopUploadCMD ?? new RelayCommand<UploadTaskItemViewModel>(this.StopUpLoad);
            }
        }

        public ICommand CancelUploadCMD
        {
            get
            {
                return this._CancelUploadCMD ?? new RelayCommand<UploadTaskItemViewModel>(this.CancelUpload);
            }
        }

        /// <summary>
        /// Share reads the item's first uploaded file, so the bound item must have at least one
        /// entry in UploadFiles.
        /// </summary>
        public ICommand ShareCMD
        {
            get
            {
                return this._ShareCMD ?? new RelayCommand<UploadTaskItemViewModel>(this.Share);
            }
        }

        public ICommand StopAllUploadCMD
        {
            get
            {
                return this._StopAllUploadCMD ?? new RelayCommand(this.StopAllUpload, this.CanStopAllUpload);
            }
        }

        public ICommand StartAllUploadCMD
        {
            get
            {
                return this._StartAllUploadCMD ?? new RelayCommand(this.StartAllUpload, this.CanStartAllUpLoad);
            }
        }

        /// <summary>
        ///     清空所有完成的上传
        /// </summary>
        public ICommand ClearAllUploadCMD
        {
            get
            {
                return this._ClearAllUploadCMD ?? new RelayCommand(this.ClearAllUpload);
            }
        }

        #endregion

        /// <summary>
        /// Each factory gets its own scheduler instance created with iTaskCount, so uploads and
        /// downloads are scheduled independently of each other.
        /// </summary>
        public TransmissionListViewModel(int iTaskCount)
        {
            this.UpLoadTaskFactory = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(iTaskCount));
            this.DownLoadTaskFactory = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(iTaskCount));
        }

        #region 下载操作方法

        /// <summary>
        ///     开启下载线程
        /// </summary>
        private void StartDownLoad(DownLoadTaskItemViewModel task)
        {
            // StartDownload runs as a task on the download factory instead of on the calling
            // thread, so the command returns at once.
            if (task != null)
            {
                this.DownLoadTaskFactory.StartNew(() => task.StartDownload());
            }
        }

        private void StopDownLoad(DownLoadTaskItemViewModel task)
        {
            if (task != null)
            {
                task.StopDownload();
            }
        }

        /// <summary>
        /// Stops the transfer first and only then removes the item; Contains guards against
        /// cancelling an item that is already gone from the list.
        /// </summary>
        private void CancelDownload(DownLoadTaskItemViewModel task)
        {
            if (task != null)
            {
                task.StopDownload();
                if (this.DownLoadList.Contains(task))
                {
                    this.DownLoadList.Remove(task);
                }
            }
        }

        private void OpenFile(object obj)
        {
            if (obj != null && obj is DownLoadTaskItemViewModel)
            {
                var model = obj as DownLoadTaskItemViewModel;
                // All three checks must pass: the item is a file, its folder exists, and
                // DownloadPath\Name exists; e.g. DownloadPath C:\Dl and Name a.txt test
                // C:\Dl\a.txt. Otherwise nothing happens.
                if (model.IsFile && Directory.Exists(model.DownloadPath)
                    && File.Exists(model.DownloadPath + @"\" + model.Name))
                {
                    // The full path is wrapped in quotes so a path with spaces reaches Explorer as
                    // one argument.
                    Process.Start("explorer.exe ", "\"" + model.DownloadPath + @"\" + model.Name + "\"");
                }
            }
        }

        private void OpenFolder(object obj)
        {
            if (obj != null && obj is DownLoadTaskItemViewModel)
            {
                var model = obj as DownLoadTaskItemViewModel;
                if (model.IsFile)
                {
                    if (Directory.Exists(model.DownloadPath))
                    {
                        // With /select Explorer opens the containing folder with the file
                        // highlighted; if the file is missing but its folder remains, the folder
                        // is opened with nothing selected.
                        if (File.Exists(model.DownloadPath + @"\" + model.Name))
                        {
                            Process.Start(
                                "explorer.exe",
                                "/select, \"" + model.DownloadPath + @"\" + model.Name + "\"");
                        }
                        else
                        {
                            Process.Start("explorer.exe ", "\"" + model.DownloadPath + "\"");
                        }
                    }
                }
                else if (Directory.Exists(model.DownloadPath))
                {
                    // A downloaded folder is highlighted as DownloadPath\Name inside DownloadPath,
                    // and only when DownloadPath exists; the folder itself is not checked.
                    Process.Start(
                        "explorer.exe",
                        "/select, \"" + model.DownloadPath + @"\" + model.Name + "\"");
                }
            }
            else if (obj != null && obj is UploadTaskItemViewModel)
            {
                var model = obj as UploadTaskItemViewModel;
                if (model.IsFile)
                {
                    // For an uploaded file the existence check is on its parent directory from
                    // FileInfo.DirectoryName; for a folder it is on LocalFilePath itself. Both
                    // then select LocalFilePath.
                    if (Directory.Exists(new FileInfo(model.LocalFilePath).DirectoryName))
                    {
                        Process.Start("explorer.exe", "/select, \"" + model.LocalFilePath + "\"");
                    }
                }
                else
                {
                    if (Directory.Exists(model.LocalFilePath))
                    {
                        Process.Start("explorer.exe", "/select, \"" + model.LocalFilePath + "\"");
                    }
                }
            }
        }

        /// <summary>
        /// Queues a download of a file or folder into strSaveFilePath. When an item of the same
        /// name is already there, a Yes/No prompt decides whether to go on; a file then keeps its
        /// name, while a folder is given a new name from RenameFileHelper. Each queued task is
        /// marked IsTip, inserted at the top of the list and started on the download factory.
        /// </summary>
        public void AddDownLoadTask(string strSaveFilePath, bool isFile, string strFileOrFolderId, string strFileOrFolderName, double fileSize)
        {
            if (isFile)
            {
                // Conflict test for a file is File.Exists on strSaveFilePath\strFileOrFolderName;
                // the folder branch below uses Directory.Exists on the same combined path.
                if (File.Exists(strSaveFilePath + "\\" + strFileOrFolderName))
                {
                    // The alert is modal; Yes queues the download under the unchanged name, any
                    // other result queues nothing, and either way the method returns here.
                    var tip = new TipAlert(MessageBoxState.YesNo, "目标位置包含同名文件(夹)，是否继续？继续将保留这两个文件夹，取消则放弃下载。", System.Windows.Application.Current.MainWindow);
                    tip.ShowDialog();
                    if (tip.DialogResult == true)
                    {
                        var downtask = new DownLoadTaskItemViewModel(
                        strFileOrFolderId, strFileOrFolderName, strSaveFilePath, isFile, fileSize){IsTip = true};
                        this.DownLoadList.Insert(0, downtask);
                        this.DownLoadTaskFactory.StartNew(() => downtask.StartDownload());
                    }
                    return;
                }
                else
                {
                    // No conflict: the task is inserted at the top and queued straight away with
                    // its original name.
                    var downtask = new DownLoadTaskItemViewModel(
                       strFileOrFolderId, strFileOrFolderName, strSaveFilePath, isFile, fileSize){IsTip = true};
                    this.DownLoadList.Insert(0, downtask);
                    this.DownLoadTaskFactory.StartNew(() => downtask.StartDownload());
                }
            }
            else
            {
                if (Directory.Exists(strSaveFilePath + "\\" + strFileOrFolderName))
                {
                    var tip = new TipAlert(MessageBoxState.YesNo, "目标位置包含同名文件(夹)，是否继续？继续将保留这两个文件夹，取消则放弃下载。", System.Windows.Application.Current.MainWindow);
                    tip.ShowDialog();
                    if (tip.DialogResult == true)
                    {
                        var downtask = new DownLoadTaskItemViewModel(
                        strFileOrFolderId, strFileOrFolderName, strSaveFilePath, isFile, fileSize);
                        // GetReNameFolder derives a new path from the conflicting one; its last
                        // segment replaces both Name and FileOrFolderName, and NameChanged is set
                        // to mark that the name differs from the source.
                        var reName = new RenameFileHelper();
                        string newPath;
                        reName.GetReNameFolder(strSaveFilePath + "\\" + strFileOrFolderName, out newPath);
                        downtask.Name = new DirectoryInfo(newPath).Name;
                        downtask.NameChanged = true;
                        downtask.FileOrFolderName = new DirectoryInfo(newPath).Name;

                        downtask.IsTip = true;
                        this.DownLoadList.Insert(0, downtask);
                        this.DownLoadTaskFactory.StartNew(() => downtask.StartDownload());
                    }
                    return;
                }
                else
                {
                    var downtask = new DownLoadTaskItemViewModel(
                    strFileOrFolderId, strFileOrFolderName, strSaveFilePath, isFile, fileSize) { IsTip = true };
                    this.DownLoadList.Insert(0, downtask);
                    this.DownLoadTaskFactory.StartNew(() => downtask.StartDownload());
                }
            }
        }

        /// <summary>
        /// Asks every item to stop, whatever its current state; the list itself is left unchanged.
        /// </summary>
        private void StopAllDownload()
        {
            foreach (DownLoadTaskItemViewModel task in this.DownLoadList)
            {
                task.StopDownload();
            }
        }

        private bool CanStopAllDownload()
        {
            return true;
        }


        /// <summary>
        /// 开始所有没有下载完成的文件的下载。
        /// </summary>
        private void StartAllDownload()
        {
            foreach (DownLoadTaskItemViewModel task in this.DownLoadList)
            {
                // An item is unfinished if its sizes differ or its state is not DownloadComplated.
                // E.g. a stopped item at 50 of 100 is restarted; a completed item at 100 of 100 is
                // skipped.
                if (task.CurrentSize != task.Size || task.DownloadState != DownloadState.DownloadComplated)
                {
                    // Items already Downloading or Waiting are left alone so they are not queued a
                    // second time.
                    if (task.DownloadState != DownloadState.Downloading && task.DownloadState != DownloadState.Waiting)
                    {
                        // The item is passed as the state argument of StartNew and read back from
                        // e, so each queued action works on its own item instance.
                        this.DownLoadTaskFactory.StartNew(
                            (e) =>
                                {
                                    var model = e as DownLoadTaskItemViewModel;
                                    if (model != null)
                                    {
                                        model.StartDownload();
                                    }
                                },
                            task);
                    }
                }
            }
        }

        private bool CanStartAllDownLoad()
        {
            return true;
        }

        /// <summary>
        ///     清空所有完成的下载
        /// </summary>
        private void ClearAllDownload()
        {
            // Works on a copy because removing from DownLoadList while enumerating it would throw;
            // completed items are dropped from temp, which then becomes the new list.
            var temp = new List<DownLoadTaskItemViewModel>(this.DownLoadList);
            foreach (DownLoadTaskItemViewModel task in this.DownLoadList)
            {
                if (task.DownloadState == DownloadState.DownloadComplated)
                {
                    temp.Remove(task);
                }
            }

            // Replaces the collection only when something was removed; e.g. 5 items with 2
            // complete leave temp at 3, which differs from 5, so a new collection of 3 is assigned
            // through the property.
            if (temp.Count != this.downloadList.Count)
            {
                this.DownLoadList = new ObservableCollection<DownLoadTaskItemViewModel>(temp);
            }
        }
        #endregion

        #region 上传操作方法

        private void StartUpLoad(UploadTaskItemViewModel task)
        {
            if (task != null)
            {
                // Runs StartUpload on the upload factory, leaving the command's caller free at
                // once.
                this.UpLoadTaskFactory.StartNew(() => task.StartUpload());
            }
        }

        private void StopUpLoad(UploadTaskItemViewModel task)
        {
            if (task != null)
            {
                task.StopUpload();
            }
        }

        private void CancelUpload(UploadTaskItemViewModel task)
        {
            if (task != null)
            {
                // Same order as CancelDownload: stop the upload, then remove the item if it is
                // still listed.
                task.StopUpload();
                if (this.UpLoadList.Contains(task))
                {
                    this.UpLoadList.Remove(task);
                }
            }
        }

        /// <summary>
        /// Queues an upload for every existing path in filelst into the target folder, optionally
        /// asking first which users to share the result with. An empty or null list returns without
        /// prompting.
        /// </summary>
        public void AddUpLoadTask(string strFolderId, string strFolderName, string strShareMemo, List<string> filelst, List<string> userids)
        {
            if (filelst == null || filelst.Count == 0)
            {
                return;
            }

            //设置了上传后分享：先选择分享人员和留言，上传完成后分享给他们
            if (userids == null && SkyDriveSetting.skyDriveSettting.IsShowShareAfterUpload)
            {
                // Shown only when the caller passed no recipients and the setting asks for sharing
                // after upload; the window lists just the file names of the selected paths.
                var win = new InsideShareForwardWindow();
                win.Owner = Application.Current.MainWindow;
                win.InitData(null, filelst.Select(Path.GetFileName).ToArray());
                win.ShowDialog();

                var vm = win.usercontrollist.DataContext as SelectedAndSearchViewModel;
                // If the window is cancelled or its list has no SelectedAndSearchViewModel,
                // userids stays null and strShareMemo keeps the caller's value.
                if (win.DialogResult == true && vm != null)
                {
                    userids = vm.GetSelectedUserIds();
                    strShareMemo = win.ShareMemo;
                }
            }

            if (filelst != null && filelst.Count != 0)
            {
                foreach (var path in filelst)
                {
                    // Paths that no longer exist on disk are skipped without any message.
                    if (File.Exists(path) || Directory.Exists(path))
                    {
                        // A zero-length file ends the whole call after the alert: paths earlier in
                        // the list already have queued tasks, and later ones are never looked at.
                        if (File.Exists(path) && new FileInfo(path).Length == 0)
                        {
                            var tip = new TipAlert(MessageBoxState.AlertError, "空文件无法上传", Application.Current.MainWindow);
                            tip.ShowDialog();
                            return;
                        }

                        // Every task created by one call shares the same target folder, recipients
                        // and memo.
                        var uptask = new UploadTaskItemViewModel(path, strFolderName, strFolderId, userids) { IsTip = true, ShareMemo = strShareMemo };
                        this.UpLoadList.Insert(0, uptask);
                        this.UpLoadTaskFactory.StartNew(() => uptask.StartUpload());
                    }
                }
            }
        }

        private void StopAllUpload()
        {
            foreach (UploadTaskItemViewModel task in this.UpLoadList)
            {
                // Asks every upload item to stop, whatever its state; items stay in the list.
                task.StopUpload();
            }
        }

        private void StartAllUpload()
        {
            foreach (UploadTaskItemViewModel task in this.UpLoadList)
            {
                // Unfinished means sizes differ or the state is not Complate; e.g. Size 100 and
                // CurrentSize 40 qualifies, while a Complate item at 100 of 100 is skipped.
                if (task.Size != task.CurrentSize || task.UploadState != UploadState.Complate)
                {
                    // Items that are uploading, sharing, already shared or marked as a 0 KB file
                    // are excluded from restarting.
                    if (task.UploadState != UploadState.Uploading
                        && task.UploadState != UploadState.Sharing
                        && task.UploadState != UploadState.CanNotUpload0KB
                        && task.UploadState != UploadState.ShareComplate)
                    {
                        // As with downloads, the item travels as the StartNew state argument
                        // rather than being captured from the loop.
                        this.UpLoadTaskFactory.StartNew(
                        (e) =>
                            {
                                var model = e as UploadTaskItemViewModel;
                                if (model != null)
                                {
                                    model.StartUpload();
                                }
                            },
                        task);
                    }
                }
            }
        }

        private bool CanStopAllUpload()
        {
            return true;
        }

        private bool CanStartAllUpLoad()
        {
            return true;
        }

        /// <summary>
        ///     清空所有完成的上传
        /// </summary>
        private void ClearAllUpload()
        {
            var temp = new List<UploadTaskItemViewModel>(this.UpLoadList);
            foreach (UploadTaskItemViewModel task in this.UpLoadList)
            {
                // Both Complate and ShareComplate count as finished here, while the download side
                // checks only DownloadComplated.
                if (task.UploadState == UploadState.Complate || task.UploadState == UploadState.ShareComplate)
                {
                    temp.Remove(task);
                }
            }

            if (temp.Count != this.UpLoadList.Count)
            {
                this.UpLoadList = new ObservableCollection<UploadTaskItemViewModel>(temp);

            }
        }

        private void Share(UploadTaskItemViewModel task)
        {
            if (task == null)
            {
                return;
            }

            var userlist = new List<string>();
            var filenamelst = new List<string>();

            // Only the first entry of UploadFiles is used, so an item whose UploadFiles list is
            // empty throws here.
            userlist.Add(task.UploadFiles[0].FileOrFolderId);
            filenamelst.Add(task.UploadFiles[0].Name);

            var win = new InsideShareForwardWindow();
            win.Owner = Application.Current.MainWindow;
            // The window is given only that file name; recipients come from the selection made in
            // it.
            win.InitData(null, filenamelst.ToArray());
            win.ShowDialog();

            if (win.DialogResult == true)
            {
                var vm = win.usercontrollist.DataContext as SelectedAndSearchViewModel;
                if (vm != null)
                {
                    // ShareUserList is assigned before Share is called, and both steps are queued
                    // on the upload factory together with upload work.
                    this.UpLoadTaskFactory.StartNew(
                          () =>
                              {
                                  task.ShareUserList = vm.GetSelectedUserIds();
                                  task.Share();
                              });
                }
            }
        }
        #endregion
    }
}
