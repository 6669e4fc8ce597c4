/*
 * View model for the upload list. It turns local paths into UploadTaskItemViewModel tasks, starts
 * each upload at once and inserts it at the top of FilesUp. RelayCommand-based commands route row
 * actions (continue, stop, delete, share) to the task passed as the command parameter. Deleting an
 * unfinished task needs a confirmation dialog owned by the window set through InitOwner. Sharing
 * asks for recipients in a modal dialog and then runs the share on a background thread.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using DrariBex.Core.ViewModel;
using DrariBex.Common.Helper;
using DrariBex.Common.TipWindow;
using DrariBex.Common;
using DrariBex.SkyDrive.View;
using System.Threading;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;
using TipWindow = DrariBex.Common.TipWindow;

namespace DrariBex.SkyDrive.ViewModel
{
    /// <summary>
    /// Callback signatures for reporting the outcomes of folder creation, item removal, renaming
    /// and sharing.
    /// </summary>
    public delegate void CreateFolderComplateCallBack(FileInfoViewModel current, FileInfoViewModel newItem);
    public delegate void RemoveItemComplate(FileInfoViewModel current, List<FileInfoViewModel> removeFiles, List<FileInfoViewModel> removeFolders);
    public delegate void RenameComplate(bool bSuccess, FileInfoViewModel renameItem);
    public delegate void CancelShareComplate();
    public delegate void ShareComplate(bool bSuccess);

    public class UploadViewModel : ViewModelBase
    {
        private ObservableCollection<UploadTaskItemViewModel> filesUp = new ObservableCollection<UploadTaskItemViewModel>();

        /// <summary>
        /// Parent window for the delete-confirmation and share dialogs; it stays null until
        /// InitOwner is called.
        /// </summary>
        private Window owner = null;

        public UploadViewModel()
        { }

        public void InitOwner(Window owner)
        {
            this.owner = owner;
        }

        private ICommand _ContinueUploadCMD;
        public ICommand ContinueUploadCMD
        {
            get
            {
                // While _ContinueUploadCMD is null, each read returns a fresh RelayCommand that
                // passes the row's task to AsyncUpLoad.
                if (_ContinueUploadCMD == null)
                    return new RelayCommand<UploadTaskItemViewModel>(AsyncUpLoad);
                return _ContinueUploadCMD;
            }
        }

        private ICommand _StopUploadCMD;
        public ICommand StopUploadCMD
        {
            get
            {
                if (_StopUploadCMD == null)
                    return new RelayCommand<UploadTaskItemViewModel>(StopUpload);
                return _StopUploadCMD;
            }
        }

        /// <summary>
        /// A null parameter is ignored, so a command fired without a bound task does nothing.
        /// </summary>
        private void AsyncUpLoad(UploadTaskItemViewModel task)
        {
            if (task != null)
                task.AsyncStartUpload();
        }

        private void StopUpload(UploadTaskItemViewModel task)
        {
            if (task != null)
                task.StopUpload();
        }
        /// <summary>
        /// Returns false only for a null or empty list. Paths that are neither an existing file nor
        /// an existing directory are skipped, so the method can return true with nothing added.
        /// Every task gets a one-item user list holding strUserId.
        /// </summary>
        public bool AddUploadData(string strFolderName, string strFolderId, List<string> filelst, string strUserId)
        {
            if (filelst == null || filelst.Count == 0)
            {
                return false;
            }

            // Switches to the wait cursor while the tasks are being created.
            Mouse.SetCursor(Cursors.Wait);

            foreach (var strFile in filelst)
            {
                if (File.Exists(strFile))
                {
                    UploadTaskItemViewModel task = new UploadTaskItemViewModel(strFile, strFolderName, strFolderId, new List<string>() { strUserId });
                    task.URI = FileTypeUrlHelper.GetFileTypeURL(task.Name, task.IsFile);
                    // The upload starts before the task is inserted. Inserting at index 0 puts the
                    // newest task first: adding [a, b] leaves FilesUp as [b, a, ...].
                    task.AsyncStartUpload();
                    FilesUp.Insert(0, task);
                }
                else if (System.IO.Directory.Exists(strFile))
                {
                    UploadTaskItemViewModel task = new UploadTaskItemViewModel(strFile, strFolderName, strFolderId, new List<string>() { strUserId });
                    // A directory becomes a single task flagged for compression; otherwise it is
                    // built the same way as a file task.
                    task.IsCompressFolder = true;
                    task.URI = FileTypeUrlHelper.GetFileTypeURL(task.Name, task.IsFile);
                    task.AsyncStartUpload();
                    FilesUp.Insert(0, task);
                }
            }
           
            return true;
        }
        /// <summary>
        /// Follows the same flow as AddUploadData, except every task shares the whole userids list.
        /// A null or empty userids also returns false before any task is created.
        /// </summary>
        public bool AddUpLoadDataInGroup(string strFolderName, string strFolderId, List<string> filelst, List<string> userids)
        {
            if (filelst == null || filelst.Count == 0)
            {
                return false;
            }

            if (userids == null || userids.Count == 0)
                return false;

            Mouse.SetCursor(Cursors.Wait);
            foreach (var strFile in filelst)
            {
                if (File.Exists(strFile))
                {
                    UploadTaskItemViewModel task = new UploadTaskItemViewModel(strFile, strFolderName, strFolderId, userids);
                    task.URI = FileTypeUrlHelper.GetFileTypeURL(task.Name, task.IsFile);
                    task.AsyncStartUpload();
                    FilesUp.Insert(0, task);
                }
                else if (System.IO.Directory.Exists(strFile))
                {
                    UploadTaskItemViewModel task = new UploadTaskItemViewModel(strFile, strFolderName, strFolderId, userids);
                    task.IsCompressFolder = true;
                    task.URI = FileTypeUrlHelper.GetFileTypeURL(task.Name, task.IsFile);
                    task.AsyncStartUpload();
                    FilesUp.Insert(0, task);
                }
            }
            return true;
        }
        private ICommand _DeleteItemCMD;
        public ICommand DeleteItemCMD
        {
            get
            {
                if (_DeleteItemCMD == null)
                    return new RelayCommand<UploadTaskItemViewModel>(DeleteItem);
                return _DeleteItemCMD; ;
            }
        }

        /// <summary>
        /// A task in state Complate, CanNotUpload0KB or ShareComplate is removed without asking.
        /// Any other state needs the user's confirmation, and then the upload is stopped before the
        /// row is removed.
        /// </summary>
        public void DeleteItem(UploadTaskItemViewModel file)
        {
            if (file == null)
                return;

            if (file.UploadState == UploadState.Complate || file.UploadState == UploadState.CanNotUpload0KB || file.UploadState == UploadState.ShareComplate)
            {
                FilesUp.Remove(file);
                return;
            }

            TipWindow.TipAlert alert = new TipWindow.TipAlert(MessageBoxState.Question, "当前文件尚未上传完成, 确定要移除该项吗?", owner);
            alert.ShowDialog();
            // DialogResult is a nullable bool. Only an explicit true removes the item, so
            // dismissing the dialog any other way keeps it.
            if (alert.DialogResult == true)
            {
                file.StopUpload();
                FilesUp.Remove(file);
                return;
            }
            return;
        }


        private ICommand _ShareCMD;
        public ICommand ShareCMD
        {
            get
            {
                if (_ShareCMD == null)
                    return new RelayCommand<UploadTaskItemViewModel>(ShareFiles);
                return _ShareCMD;
            }
        }
        /// <summary>
        /// Replacing the collection raises FilesUp so bindings pick up the new instance. Adding or
        /// removing items is reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<UploadTaskItemViewModel> FilesUp
        {
            set
            {
                filesUp = value;
                RaisePropertyChanged("FilesUp");
            }
            get { return filesUp; }
        }

        private void ShareFiles(UploadTaskItemViewModel task)
        {
            if (task == null)
                return;

            List<string> fileIds = new List<string>();
            List<string> filenames = new List<string>();

            // Only the first entry of task.UploadFiles supplies the id and the displayed name, so
            // that list must hold at least one item here.
            fileIds.Add(task.UploadFiles[0].FileOrFolderId);
            filenames.Add(task.UploadFiles[0].Name);

            InsideShareForwardWindow win = new InsideShareForwardWindow();
            win.Owner = owner;
            win.InitData(null, filenames.ToArray());
            win.ShowDialog();
            if (win.DialogResult == true)
            {
                // Recipients come from the DataContext of the dialog's user list. If it is not a
                // SelectedAndSearchViewModel, nothing is shared.
                var searchUC = win.usercontrollist.DataContext as SelectedAndSearchViewModel;
                if (searchUC != null)
                {
                    // The selected user ids are read and Share is called on a separate thread,
                    // keeping the UI thread free. IsBackground lets the process exit without
                    // waiting for that thread.
                    ThreadStart ts = new ThreadStart(
                        () =>
                        {
                            task.ShareUserList = searchUC.GetSelectedUserIds();
                            task.Share();
                            
                        }
                    );
                    new Thread(ts) { IsBackground = true }.Start();
                }
            }
        }
    }
}
