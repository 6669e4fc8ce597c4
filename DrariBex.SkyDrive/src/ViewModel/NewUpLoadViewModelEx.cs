/*
 * Holds the upload and download queues that the UI binds to, and the commands that start, stop,
 * cancel, clear, open and share their items. Every transfer and share runs as a task on one of two
 * TaskFactory instances. Each factory has its own LimitedConcurrencyLevelTaskScheduler built with
 * the count given to the constructor, so uploads and downloads are scheduled apart. New tasks go
 * in at index 0, so the newest shows first. The clear commands swap in a whole new collection
 * through the property setters, which raise PropertyChanged so the bindings pick up the new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.IO;
using System.Diagnostics;

using System.Threading.Tasks;

using DrariBex.Core.GardaVia;
using DrariBex.SkyDrive.UpDownLoad;


using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using System.Windows.Input;
using DrariBex.Common;
using DrariBex.Common.TipWindow;
using DrariBex.Core.Proxy;
using DrariBex.Common.Helper;

using DrariBex.SkyDrive.View;


namespace DrariBex.SkyDrive.ViewModel
{
    public class NewUpLoadViewModelEx : ViewModelBase
    {
        #region Mirsosoft.NetFramework4.0

        private TaskFactory UpLoadTaskFactory;
        private TaskFactory DownLoadTaskFactory;

        #endregion

        /// <summary>
        /// iTaskCount goes to both schedulers, so uploads and downloads each get the same setting.
        /// </summary>
        public NewUpLoadViewModelEx(int iTaskCount)
        {
            UpLoadTaskFactory = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(iTaskCount));
            DownLoadTaskFactory = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(iTaskCount));
        }

        public System.Windows.Window Owner
        {
            get;
            set;
        }

        /// <summary>
        /// ClearAllDownload replaces this collection, so bindings must go through DownLoadList to
        /// see the change.
        /// </summary>
        private ObservableCollection<DownLoadTaskItemViewModel> downloadList = new ObservableCollection<DownLoadTaskItemViewModel>();
        public ObservableCollection<DownLoadTaskItemViewModel> DownLoadList
        {
            get
            {
                return downloadList;
            }
            set
            {
                downloadList = value;
                this.RaisePropertyChanged("DownLoadList");
            }
        }

        private ObservableCollection<UploadTaskItemViewModel> uploadList = new ObservableCollection<UploadTaskItemViewModel>();
        public ObservableCollection<UploadTaskItemViewModel> UpLoadList
        {
            get
            {
                return uploadList;
            }
            set
            {
                uploadList = value;
                this.RaisePropertyChanged("UpLoadList");
            }
        }

        #region 下载

        #region 下载单个任务Command

        private ICommand _StartDownloadCMD;
        public ICommand StartDownloadCMD
        {
            get { return _StartDownloadCMD ?? new RelayCommand<DownLoadTaskItemViewModel>(StartDownLoad); }
        }

        /// <summary>
        /// The download runs as a task on the download factory, not on the thread that ran the
        /// command, and a null item is ignored.
        /// </summary>
        private void StartDownLoad(DownLoadTaskItemViewModel task)
        {
            if (task != null)
            {
                this.DownLoadTaskFactory.StartNew(() => { task.StartDownload(); });
            }
        }

        private ICommand _StopDownloadCMD;
        public ICommand StopDownloadCMD
        {
            get { return _StopDownloadCMD ?? new RelayCommand<DownLoadTaskItemViewModel>(StopDownLoad); }
        }

        private void StopDownLoad(DownLoadTaskItemViewModel task)
        {
            if (task != null)
                task.StopDownload();
        }

        private ICommand _CancelDownloadCMD;
        public ICommand CancelDownloadCMD
        {
            get { return _CancelDownloadCMD ?? new RelayCommand<DownLoadTaskItemViewModel>(CancelDownload); }
        }

        /// <summary>
        /// The item is stopped before it is removed. The Contains check makes a second cancel of
        /// the same item leave the list alone.
        /// </summary>
        private void CancelDownload(DownLoadTaskItemViewModel task)
        {
            if (task != null)
            {
                task.StopDownload();

                if (DownLoadList.Contains(task))
                {
                    DownLoadList.Remove(task);
                }
            }
        }

        private ICommand _OpenFolderCMD;
        public ICommand OpenFolderCMD
        {
            get { return _OpenFolderCMD ?? new RelayCommand<object>(OpenFolder); }
        }

        private ICommand _OpenFileCMD;
        public ICommand OpenFileCMD
        {
            get { return _OpenFileCMD ?? new RelayCommand<object>(OpenFile); }
        }

        /// <summary>
        /// Only acts on download tasks for files. The path is built as DownloadPath + "\" + Name
        /// and passed in quotes to explorer.exe, which opens it with its associated program. For
        /// example, DownloadPath "D:\Docs" and Name "a b.txt" give the argument "D:\Docs\a b.txt"
        /// inside quotes, so the space stays in one argument. Nothing happens if the folder or the
        /// file is missing.
        /// </summary>
        private void OpenFile(object obj)
        {
            if (obj != null && obj is DownLoadTaskItemViewModel)
            {
                DownLoadTaskItemViewModel task = obj as DownLoadTaskItemViewModel;

                if (task.IsFile)
                {
                    string strSaveFilePath = task.DownloadPath;
                    if (Directory.Exists(strSaveFilePath))
                    {
                        if (File.Exists(task.DownloadPath + @"\" + task.Name))
                        {
                            Process.Start("explorer.exe ", "\"" + task.DownloadPath + "\\" + task.Name + "\"");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts either a download or an upload item; the two is tests are independent, but an
        /// object can be only one of the two types. The /select switch opens Explorer with the item
        /// highlighted. A downloaded file that is missing falls back to opening its folder.
        /// </summary>
        private void OpenFolder(object obj)
        {
            if (obj != null && obj is DownLoadTaskItemViewModel)
            {
                DownLoadTaskItemViewModel task = obj as DownLoadTaskItemViewModel;

                if (task.IsFile)
                {
                    string strSaveFilePath = task.DownloadPath;
                    if (Directory.Exists(strSaveFilePath))
                    {
                        if (File.Exists(task.DownloadPath + @"\" + task.Name))
                        {
                            Process.Start("explorer.exe", @"/select, " + "\"" + task.DownloadPath + @"\" + task.Name + "\"");
                        }
                        else
                        {
                            Process.Start("explorer.exe ",  "\""+ task.DownloadPath + "\"" );
                        }
                    }
                }
                else
                {
                    if (Directory.Exists(task.DownloadPath))
                    {
                        Process.Start("explorer.exe", @"/select, " + "\"" + task.DownloadPath + @"\" + task.Name + "\"");
                    }
                }
            }

            // For uploads the local source path is shown, not the remote one. For a file, only its
            // containing directory is checked, through FileInfo.DirectoryName.
            if (obj != null && obj is UploadTaskItemViewModel)
            {
                UploadTaskItemViewModel task = obj as UploadTaskItemViewModel;
                if (task.IsFile)
                {
                    FileInfo info = new FileInfo(task.LocalFilePath);
                    string filePath = info.DirectoryName;
                    if (Directory.Exists(filePath))
                    {
                        Process.Start("explorer.exe", @"/select, " + "\"" + task.LocalFilePath + "\"");
                    }
                }
                else
                {
                    if (Directory.Exists(task.LocalFilePath))
                    {
                        Process.Start("explorer.exe", @"/select, " + "\"" + task.LocalFilePath + "\"");
                    }
                }

            }
        }


        /// <summary>
        /// If the target file or folder already exists under strSaveFilePath, a DownTipWindow owned
        /// by NewUploadViewMnger.Mnger.View asks first. Any DialogResult other than true adds
        /// nothing. In every other path the task is put at the top of the list with IsTip set and
        /// queued at once.
        /// </summary>
        public void AddDownLoadTask(
            string strSaveFilePath,
            bool isFile,
            string strFileOrFolderId,
            string strFileOrFolderName,
            double fileSize)
        {

            if (isFile)
            {
                if (File.Exists(strSaveFilePath + @"\" + strFileOrFolderName))
                {
                    DownTipWindow downTip = new DownTipWindow();
                    downTip.Owner = NewUploadViewMnger.Mnger.View;
                    downTip.ShowDialog();

                    if (downTip.DialogResult == true)
                    {
                        // For an existing file no new name is chosen here, and the task keeps
                        // strFileOrFolderName.
                        DownLoadTaskItemViewModel downtask = new DownLoadTaskItemViewModel(strFileOrFolderId, strFileOrFolderName, strSaveFilePath, isFile, fileSize);
                        downtask.IsTip = true;

                        DownLoadList.Insert(0, downtask);
                        this.DownLoadTaskFactory.StartNew(() => { downtask.StartDownload(); });
                    }
                }
                else
                {
                    DownLoadTaskItemViewModel downtask = new DownLoadTaskItemViewModel(strFileOrFolderId, strFileOrFolderName, strSaveFilePath, isFile, fileSize);
                    downtask.IsTip = true;

                    DownLoadList.Insert(0, downtask);
                    this.DownLoadTaskFactory.StartNew(() => { downtask.StartDownload(); });
                }
            }
            else
            {
                if (Directory.Exists(strSaveFilePath + @"\" + strFileOrFolderName))
                {
                    DownTipWindow downTip = new DownTipWindow();
                    downTip.Owner = NewUploadViewMnger.Mnger.View;
                    downTip.ShowDialog();

                    if (downTip.DialogResult == true)
                    {
                        // For an existing folder, RenameFileHelper picks another path, and only
                        // its last segment, taken through DirectoryInfo.Name, becomes the task's
                        // Name and FileOrFolderName. The save path stays strSaveFilePath.
                        DownLoadTaskItemViewModel downtask = new DownLoadTaskItemViewModel(strFileOrFolderId, strFileOrFolderName, strSaveFilePath, isFile, fileSize);

                        RenameFileHelper helper = new RenameFileHelper();
                        string renamefile = null;
                        helper.GetReNameFolder(strSaveFilePath + @"\" + strFileOrFolderName, out renamefile);
                        downtask.Name = new DirectoryInfo(renamefile).Name;
                        downtask.FileOrFolderName = new DirectoryInfo(renamefile).Name;

                        downtask.IsTip = true;


                        DownLoadList.Insert(0, downtask);
                        this.DownLoadTaskFactory.StartNew(() => { downtask.StartDownload(); });
                    }
                }
                else
                {
                    DownLoadTaskItemViewModel downtask = new DownLoadTaskItemViewModel(strFileOrFolderId, strFileOrFolderName, strSaveFilePath, isFile, fileSize);
                    downtask.IsTip = true;
                    DownLoadList.Insert(0, downtask);
                    this.DownLoadTaskFactory.StartNew(() => { downtask.StartDownload(); });
                }
            }
        }

        #endregion

        private ICommand _StopAllDownloadCMD;
        public ICommand StopAllDownloadCMD
        {
            get { return _StopAllDownloadCMD ?? new RelayCommand(StopAllDownload, CanStopAllDownload); }
        }

        /// <summary>
        /// Calls StopDownload on every item, whatever its state.
        /// </summary>
        private void StopAllDownload()
        {
            foreach (DownLoadTaskItemViewModel transfer in DownLoadList)
            {
                transfer.StopDownload();
            }
        }

        private bool CanStopAllDownload()
        {
            return true;
        }

        private ICommand _StartAllDownloadCMD;
        public ICommand StartAllDownloadCMD
        {
            get { return _StartAllDownloadCMD ?? new RelayCommand(StartAllDownload, CanStartAllDownLoad); }
        }

        /// <summary>
        /// In effect only the state decides. For example, an item with CurrentSize equal to Size
        /// but still Waiting passes both tests and is queued. A DownloadComplated item with
        /// CurrentSize below Size passes the first test but fails the second, so it is skipped.
        /// Downloading items are skipped too.
        /// </summary>
        private void StartAllDownload()
        {
            foreach (DownLoadTaskItemViewModel transfer in DownLoadList)
            {
                if (transfer.CurrentSize != transfer.Size || transfer.DownloadState != DownloadState.DownloadComplated)
                {
                    if (transfer.DownloadState != DownloadState.Downloading
                       && transfer.DownloadState != DownloadState.DownloadComplated)
                    {
                        // The item is passed as the task's state object, so each task gets its own
                        // item rather than the loop variable.
                        this.DownLoadTaskFactory.StartNew((e) =>
                        {
                            DownLoadTaskItemViewModel task = e as DownLoadTaskItemViewModel;
                            if (task != null)
                                task.StartDownload();
                        }, transfer);
                    }
                }

            }
        }

        private bool CanStartAllDownLoad()
        {
            return true;
        }
        
        private ICommand _ClearAllDownloadCMD;
        public ICommand ClearAllDownloadCMD
        {
            get { return _ClearAllDownloadCMD ?? new RelayCommand(ClearAllDownload); }
        }

        /// <summary>
        /// Completed items are removed from a copy, because the collection being looped over cannot
        /// be changed during the loop. The collection is replaced only when something was removed.
        /// For example, 5 items with 2 completed give a new collection of 3 in the same order.
        /// </summary>
        private void ClearAllDownload()
        {
            List<DownLoadTaskItemViewModel> list = new List<DownLoadTaskItemViewModel>(DownLoadList);

            foreach (DownLoadTaskItemViewModel transfer in DownLoadList)
            {
                if (transfer.DownloadState == DownloadState.DownloadComplated)
                {
                    list.Remove(transfer);
                }
            }
            if (list.Count != (downloadList.Count))
            {
                DownLoadList = new ObservableCollection<DownLoadTaskItemViewModel>(list);
            }
        }

        #endregion

        #region 上传

        private ICommand _StartUploadCMD;
        public ICommand StartUploadCMD
        {
            get { return _StartUploadCMD ?? new RelayCommand<UploadTaskItemViewModel>(StartUpLoad); }
        }

        /// <summary>
        /// Queued on the upload factory, like StartDownLoad on the download one.
        /// </summary>
        private void StartUpLoad(UploadTaskItemViewModel task)
        {
            if (task != null)
            {
                this.UpLoadTaskFactory.StartNew(() => { task.StartUpload(); });
            }
        }

        private ICommand _StopUploadCMD;
        public ICommand StopUploadCMD
        {
            get { return _StopUploadCMD ?? new RelayCommand<UploadTaskItemViewModel>(StopUpLoad); }
        }

        private void StopUpLoad(UploadTaskItemViewModel task)
        {
            if (task != null)
                task.StopUpload();
        }

        private ICommand _CancelUploadCMD;
        public ICommand CancelUploadCMD
        {
            get { return _CancelUploadCMD ?? new RelayCommand<UploadTaskItemViewModel>(CancelUpload); }
        }

        /// <summary>
        /// Stops the item, then removes it from the list if it is still there.
        /// </summary>
        private void CancelUpload(UploadTaskItemViewModel task)
        {
            if (task != null)
            {
                task.StopUpload();

                if (UpLoadList.Contains(task))
                {
                    UpLoadList.Remove(task);
                }
            }
        }

        private ICommand _ShareCMD;

        public ICommand ShareCMD
        {
            get
            {
                return _ShareCMD ?? new RelayCommand<UploadTaskItemViewModel>(Share);
            }
        }

        #endregion

        private ICommand _StopAllUploadCMD;
        public ICommand StopAllUploadCMD
        {
            get { return _StopAllUploadCMD ?? new RelayCommand(StopAllUpload, CanStopAllUpload); }
        }

        private void StopAllUpload()
        {
            foreach (UploadTaskItemViewModel transfer in UpLoadList)
            {
                transfer.StopUpload();
            }
        }

        private ICommand _StartAllUploadCMD;
        public ICommand StartAllUploadCMD
        {
            get { return _StartAllUploadCMD ?? new RelayCommand(StartAllUpload, CanStartAllUpLoad); }
        }

        /// <summary>
        /// Skips items that are Uploading, Sharing, CanNotUpload0KB or ShareComplate. A Complate
        /// item is skipped only when Size equals CurrentSize. If the sizes differ, it passes both
        /// tests and is queued again.
        /// </summary>
        private void StartAllUpload()
        {
            foreach (UploadTaskItemViewModel transfer in UpLoadList)
            {
                if (transfer.Size != transfer.CurrentSize || transfer.UploadState != UploadState.Complate)
                {
                    if (transfer.UploadState != UploadState.Uploading
                       && transfer.UploadState != UploadState.Sharing
                       && transfer.UploadState != UploadState.CanNotUpload0KB
                       && transfer.UploadState != UploadState.ShareComplate
                        )
                    {
                        this.UpLoadTaskFactory.StartNew((e) =>
                        {
                            UploadTaskItemViewModel task = e as UploadTaskItemViewModel;
                            if (task != null)
                                task.StartUpload();
                        }, transfer);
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

        private ICommand _ClearAllUploadCMD;
        public ICommand ClearAllUploadCMD
        {
            get { return _ClearAllUploadCMD ?? new RelayCommand(ClearAllUpload); }
        }

        /// <summary>
        /// Items that are Complate or ShareComplate are dropped. The collection is replaced only
        /// when at least one was dropped.
        /// </summary>
        private void ClearAllUpload()
        {
            List<UploadTaskItemViewModel> list = new List<UploadTaskItemViewModel>(UpLoadList);

            foreach (UploadTaskItemViewModel transfer in UpLoadList)
            {
                if (transfer.UploadState == UploadState.Complate
                    || transfer.UploadState == UploadState.ShareComplate)
                {
                    list.Remove(transfer);
                }
            }
            if (list.Count != UpLoadList.Count)
            {
                UpLoadList = new ObservableCollection<UploadTaskItemViewModel>(list);
            }
        }
        /// <summary>
        /// Only the first entry of the item's UploadFiles is offered for sharing, through a modal
        /// InsideShareForwardWindow owned by Owner. When it is confirmed, the share runs as a task
        /// on the upload factory, so it shares the upload concurrency limit.
        /// </summary>
        private void Share(UploadTaskItemViewModel task)
        {
            if (task == null)
            {
                return;
            }

            List<string> FolderIds = new List<string>();
            List<string> NameList = new List<string>();

            FolderIds.Add(task.UploadFiles[0].FileOrFolderId);
            NameList.Add(task.UploadFiles[0].Name);
                    
            InsideShareForwardWindow window = new InsideShareForwardWindow();
            window.Owner = this.Owner;
            window.InitData(null, NameList.ToArray());
            window.ShowDialog();

            if ((bool)window.DialogResult)
            {
                SelectedAndSearchViewModel svm = window.usercontrollist.DataContext as SelectedAndSearchViewModel;

                if (svm != null)
                {
                    this.UpLoadTaskFactory.StartNew(() => 
                    {
                        // The selected user ids are read inside the task, just before Share runs.
                        task.ShareUserList = svm.GetSelectedUserIds();
                        task.Share(); 
                    });
                }
            }
        }

        /// <summary>
        /// A null or empty list returns at once. Paths that exist neither as a file nor as a
        /// directory are skipped without notice. Every other path gets its own task with the same
        /// folder, memo and users. Each task goes in at index 0, so for ["a", "b"] the list shows b
        /// and then a.
        /// </summary>
        public void AddUpLoadTask(string strFolderId , string strFolderName , string strShareMemo , List<string> filelst, List<string> userids)
        {
            if (null == filelst || 0 == filelst.Count())
            {
                return;
            }

            #region 

            if (filelst != null && 0 != filelst.Count)
            {
                foreach (string path in filelst)
                {
                    if(File.Exists(path) || Directory.Exists(path))
                    {
                        UploadTaskItemViewModel uptask = new UploadTaskItemViewModel(path , strFolderName , strFolderId  , userids);
                        uptask.IsTip = true;
                        uptask.ShareMemo = strShareMemo;
                        UpLoadList.Insert(0, uptask);
                        // uptask is declared inside the loop, so each queued task keeps its own
                        // item.
                        this.UpLoadTaskFactory.StartNew(() => { uptask.StartUpload(); });
                    }
                }
            }

            #endregion
        }
    }
}
