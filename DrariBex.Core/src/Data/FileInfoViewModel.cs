/*
 * Wraps a single file or folder entry as a bindable view model, built from a server file record, a
 * folder record, a recycle-bin record or a local path. Each constructor fills the fields directly,
 * stores the modification time as milliseconds since 1970-01-01, and ends with SetFileType so Uri
 * holds an icon for the name and kind. Local folders are walked recursively into the Files and
 * Folders collections. Selecting the item in a list box checks it and, once per instance, fetches
 * its share recipients on a background thread into RecvPersonlst. CompressFolder turns a local
 * folder entry into a zip file entry, and Clone copies an entry without its children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

using GalaSoft.MvvmLight;
using System.IO;
using DrariBex.Core;
using DrariBex.Common.Helper;
using DrariBex.Core.XMessage;
using DrariBex.Core.Proxy;
using DrariBex.Core.Helpers;

namespace DrariBex.Core.Data
{
    /// <summary>
    /// Most setters raise PropertyChanged under the property's own name, so bound views refresh;
    /// ParentFolderId, FileInfo, FolderInfo and IsRefresh do not.
    /// </summary>
    public class FileInfoViewModel : ViewModelBase, ICloneable
    {
        string strName;
        string strUri;
        double iSize;
        double iProcessSize;
        /// <summary>
        /// Milliseconds since 1970-01-01, computed as ticks divided by 10000; for example a date of
        /// 1970-01-02 gives 86400000.
        /// </summary>
        double iModifyTime;
        public string FileType
        {
            get { return fileType; }
            set
            {
                fileType = value;
                this.RaisePropertyChanged("FileType");
            }
        }
        FileOrFolderType fileOrFolderType;
        string filePath;

        bool isSelected;
        bool isExpanded;
        bool isSelectedInListBox;
        bool isCheckedInListBox;

        /// <summary>
        /// At least one of file and folder is set by each constructor; Clone shares these record
        /// objects with the original rather than copying them.
        /// </summary>
        FileInfoRecord file;
        FloderInfoRecord folder;

        bool isBusy = false;
        string fileType = "";

        string strParentFolderId;
        /// <summary>
        /// Child entries, filled only by InitFolder when a local directory is wrapped; Clone gives
        /// the copy new empty collections.
        /// </summary>
        ObservableCollection<FileInfoViewModel> files = new ObservableCollection<FileInfoViewModel>();
        ObservableCollection<FileInfoViewModel> folders = new ObservableCollection<FileInfoViewModel>();

        string shareUserName;
        bool isRefresh;
        /// <summary>
        /// Starts at 48; the IconSize setter treats 16 as the small-icon case and every other value
        /// as the large one.
        /// </summary>
        double iconSize = 48;
        string strShareMemo;
        public List<string> shareUserIdlst { get; set; }
        ReceivePersion recvPersonlst;
        bool isInDoc = false;

        bool isHaveReaded = true;                //共享文件是否保存过

        OperationState operationState;           //文件的状态

        public bool bDeleteSourceWhenUpload;

        /// <summary>
        /// Stays true until the first selection in a list box; IsSelectedInListBox then clears it
        /// so the recipient lookup runs once per instance.
        /// </summary>
        public bool IsGetPersonList = true;

        public bool IsInDoc
        {
            get
            {
                return isInDoc;
            }
            set
            {
                // The stored value is false after every set, whatever value is passed, so the
                // recipient lookup in IsSelectedInListBox always runs on first selection.
                isInDoc = false;
            }
        }

        public ReceivePersion RecvPersonlst
        {
            get { return recvPersonlst; }
            set
            {
                recvPersonlst = value;
                RaisePropertyChanged("RecvPersonlst");
            }
        }

        public string ShareMemo
        {
            get
            {
                return strShareMemo;
            }
            set
            {
                strShareMemo = value;
                RaisePropertyChanged("ShareMemo");
            }
        }

        public OperationState OperationState
        {
            get { return operationState; }
            set
            {
                operationState = value;
                RaisePropertyChanged("OperationState");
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
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public double IconSize
        {
            get { return iconSize; }
            set
            {
                iconSize = value;
                RaisePropertyChanged("IconSize");
                // Only exactly 16 picks the small icon from GetFileTypeURL; any other size uses
                // GetBigFileType1URL, the same call SetFileType makes. Entries that are neither
                // File nor Folder keep their current Uri.
                if (iconSize == 16)
                {
                    if (fileOrFolderType == FileOrFolderType.File)
                    {
                        this.Uri = FileTypeUrlHelper.GetFileTypeURL(Name, true);
                    }
                    else if (fileOrFolderType == FileOrFolderType.Folder)
                    {
                        this.Uri = FileTypeUrlHelper.GetFileTypeURL(Name, false);
                    }
                }
                else
                {
                    if (fileOrFolderType == FileOrFolderType.File)
                    {
                        this.Uri = FileTypeUrlHelper.GetBigFileType1URL(Name, true);
                    }
                    else if (fileOrFolderType == FileOrFolderType.Folder)
                    {
                        this.Uri = FileTypeUrlHelper.GetBigFileType1URL(Name, false);
                    }
                }
            }
        }

        public string ParentFolderId
        {
            get { return strParentFolderId; }
            set { strParentFolderId = value; }
        }

        public FileInfoRecord FileInfo
        {
            get { return file; }
            set { file = value; }
        }

        public FloderInfoRecord FolderInfo
        {
            get { return folder; }
            set { folder = value; }
        }

        public string Name
        {
            get { return strName; }
            set
            {
                strName = value;
                RaisePropertyChanged("Name");
            }

        }

        public string ParentFolderName { get; set; }

        public bool IsRefresh
        {
            get { return isRefresh; }
            set
            {
                isRefresh = value;
            }
        }
        public string Uri
        {
            get { return strUri; }
            set
            {
                strUri = value;
                RaisePropertyChanged("Uri");
            }
        }

        public double Size
        {
            get { return iSize; }
            set
            {
                iSize = value;
                RaisePropertyChanged("Size");
            }
        }

        public double ProcessSize
        {
            get
            {
                return iProcessSize;
            }
            set
            {
                iProcessSize = value;
                RaisePropertyChanged("ProcessSize");
            }
        }

        public string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                RaisePropertyChanged("FilePath");
            }

        }

        public double ModifyTime
        {
            get { return iModifyTime; }
            set
            {
                iModifyTime = value;
                RaisePropertyChanged("ModifyTime");
            }
        }

        public FileOrFolderType FileOrFolderType
        {
            get
            {
                return fileOrFolderType;
            }
            set
            {
                fileOrFolderType = value;
                RaisePropertyChanged("FileOrFolderType");
            }
        }

        public ObservableCollection<FileInfoViewModel> Files
        {
            get { return files; }
            set
            {
                files = value;
                RaisePropertyChanged("Files");
            }
        }

        public ObservableCollection<FileInfoViewModel> Folders
        {
            get { return folders; }
            set
            {
                folders = value;
                RaisePropertyChanged("Folders");
            }
        }

        public bool IsSelectedInListBox
        {
            get
            {
                return isSelectedInListBox;
            }
            set
            {
                // Notification fires only on a real change, but the check-and-fetch step below
                // still runs on every true assignment while IsGetPersonList is set.
                if (value != isSelectedInListBox)
                {
                    isSelectedInListBox = value;
                    RaisePropertyChanged("IsSelectedInListBox");
                }

                // First selection checks the item, which also sends the checked-all message, and
                // then starts the recipient lookup.
                if (value && IsGetPersonList)          //设置多选框
                {
                    IsCheckedInListBox = true;
                    if (!isInDoc)
                    {
                        SetReceivePersonlist(this);
                    }
                    IsGetPersonList = false;
                }

            }
        }

        public bool IsCheckedInListBox
        {
            get
            {
                return isCheckedInListBox;
            }
            set
            {
                isCheckedInListBox = value;
                RaisePropertyChanged("IsCheckedInListBox");
                // Sent on every assignment, even when the value is unchanged or true, always with
                // false.
                XMessageManager.MessageMnger.SendMsg_FileItemCheckedAll(false);
            }
        }

        public bool IsHaveReaded               //判断是否保存过
        {
            get
            {
                return isHaveReaded;
            }

            set
            {
                isHaveReaded = value;
                RaisePropertyChanged("IsHaveReaded");
            }
        }

        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public string ShareUserName
        {
            get
            {
                return shareUserName;
            }
            set
            {
                shareUserName = value;
                RaisePropertyChanged("ShareUserName");
            }
        }


        /// <summary>
        /// Creates an empty record of the matching kind holding only the name, so FileInfo or
        /// FolderInfo is never null for entries built this way.
        /// </summary>
        public FileInfoViewModel(string strName, FileOrFolderType filetype)
        {
            this.strName = strName;
            this.fileOrFolderType = filetype;
            if (filetype == FileOrFolderType.File)
            {
                this.file = new FileInfoRecord();
                this.FileInfo.fileName = strName;
            }
            else
            {
                this.folder = new FloderInfoRecord();
                this.folder.folderName = strName;
            }
            SetFileType();
        }

        public FileInfoViewModel(FileInfoRecord file)
        {
            this.file = file;
            this.strName = file.fileName;
            this.iSize = file.fileSize;
            this.fileType = file.fileType;
            // file.scrq must parse with DateTime.Parse under the current culture; a null or
            // malformed value throws here, because this constructor, unlike the others, has no
            // fallback to the current time.
            iModifyTime = (DateTime.Parse(file.scrq).Subtract(new DateTime(1970, 1, 1))).Ticks / 10000;
            this.fileOrFolderType = FileOrFolderType.File;
            ShareUserName = file.username;

            // A blank value or "1" means saved, and "0" means not saved. Any other value leaves
            // the field's initial true.
            if (string.IsNullOrWhiteSpace(file.downloadedState) || file.downloadedState == "1")
            {
                IsHaveReaded = true;
            }
            else if (file.downloadedState == "0")
            {
                IsHaveReaded = false;
            }

            SetFileType();
        }

        public FileInfoViewModel(FloderInfoRecord folder)
        {
            this.folder = folder;
            this.strName = folder.folderName;
            this.iSize = 0;
            this.fileType = "文件夹";

            if (!string.IsNullOrWhiteSpace(folder.scrq))
            {
                // The parsed date has no time zone, so the result counts from 1970-01-01 in
                // whatever zone the server string implies.
                iModifyTime = (DateTime.Parse(folder.scrq).Subtract(new DateTime(1970, 1, 1))).Ticks / 10000;
            }
            else
            {
                // With no creation date, the entry gets the current local time, so it sorts as
                // newest.
                iModifyTime = (DateTime.Now.Subtract(new DateTime(1970, 1, 1))).Ticks / 10000;
            }

            this.fileOrFolderType = FileOrFolderType.Folder;
            ShareUserName = folder.username;
            SetFileType();
        }

        /// <summary>
        /// Copies the recycle fields into a new FileInfoRecord so later code can read FileInfo as
        /// for any file. fileOrFolderType is not assigned, so it keeps the enum's default value,
        /// and SetFileType chooses its branch from that.
        /// </summary>
        public FileInfoViewModel(RecycleRecord recyclefile)
        {
            this.file = new FileInfoRecord();
            this.file.fileName = recyclefile.fileName;
            this.file.fileSize = recyclefile.fileSize;
            this.file.fileType = recyclefile.fileType;
            this.file.deletedate = recyclefile.deleteDate;
            this.file.scrq = recyclefile.scrq;
            this.file.id = recyclefile.id;
            this.file.location = recyclefile.location;
            this.file.recycleId = recyclefile.recycleId;

            this.strName = recyclefile.fileName;
            this.iSize = recyclefile.fileSize;
            this.fileType = recyclefile.fileType;
            if (!string.IsNullOrWhiteSpace(recyclefile.scrq))
            {
                iModifyTime = (DateTime.Parse(recyclefile.scrq).Subtract(new DateTime(1970, 1, 1))).Ticks / 10000;
            }
            else
            {
                iModifyTime = (DateTime.Now.Subtract(new DateTime(1970, 1, 1))).Ticks / 10000;
            }

            SetFileType();
        }


        public FileInfoViewModel(string strFilePath, bool isFile)
        {
            if (isFile)
            {
                // Throws when the path does not exist as the requested kind, so a file path passed
                // with isFile false fails too.
                if (!File.Exists(strFilePath))
                    throw new Exception("构造失败!");
                FileInfo info = new FileInfo(strFilePath);

                // Name and Size go through their setters here, so PropertyChanged is raised during
                // construction; a folder's Size stays 0.
                this.Name = info.Name;
                this.Size = info.Length;
                this.filePath = info.FullName;
                this.fileOrFolderType = FileOrFolderType.File;
            }
            else
            {
                if (!Directory.Exists(strFilePath))
                    throw new Exception("构造失败!");
                DirectoryInfo info = new DirectoryInfo(strFilePath);

                this.Name = info.Name;
                this.filePath = info.FullName;
                this.fileOrFolderType = FileOrFolderType.Folder;
                // Recurses through the whole directory tree before the constructor returns, so
                // large trees cost a full walk up front.
                InitFolder(info);
            }
            SetFileType();
        }

        private void SetFileType()
        {
            if (fileOrFolderType == FileOrFolderType.File)
            {
                this.Uri = FileTypeUrlHelper.GetBigFileType1URL(Name, true);
            }
            else if (fileOrFolderType == FileOrFolderType.Folder)
            {
                this.Uri = FileTypeUrlHelper.GetBigFileType1URL(Name, false);
            }
            else
            {
                this.Uri = null;
            }
        }

        private void InitFolder(DirectoryInfo info)
        {
            // Each child is built with the path constructor, so subfolders recurse again through
            // InitFolder. ParentFolderId is null because these entries exist only on the local
            // disk, and ParentFolderName links each child to this entry by name.
            if (info == null)
                throw new Exception("构造失败!");

            try
            {
                FileInfo[] fileInfos = info.GetFiles();
                if (fileInfos != null)
                {
                    foreach (FileInfo fileInfo in fileInfos)
                    {
                        var fileFolder = new FileInfoViewModel(fileInfo.FullName, true);

                        // A blank folder record is attached so FolderInfo is not null for these
                        // local children.
                        fileFolder.FolderInfo = new FloderInfoRecord();

                        fileFolder.ParentFolderId = null;
                        fileFolder.ParentFolderName = this.Name;
                        this.Files.Add(fileFolder);
                    }
                }

                DirectoryInfo[] folderInfos = info.GetDirectories();
                if (folderInfos != null)
                {
                    foreach (DirectoryInfo folderInfo in folderInfos)
                    {
                        FileInfoViewModel subFolder = new FileInfoViewModel(folderInfo.FullName, false);

                        subFolder.FolderInfo = new FloderInfoRecord();
                        subFolder.ParentFolderId = null;
                        subFolder.ParentFolderName = this.Name;
                        this.Folders.Add(subFolder);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 设置共享人员列表
        /// </summary>
        /// <param name="file"></param>
        private void SetReceivePersonlist(FileInfoViewModel file)
        {
            // Runs on a new thread, so RecvPersonlst and its PropertyChanged are set off the
            // caller's thread. Any exception is swallowed and leaves RecvPersonlst unchanged. The
            // result is written to this instance, not to the file argument; the only call passes
            // this, so the two are the same.
            Thread t_shreDetails = new Thread(() =>
            {
                try
                {
                    if (file != null)
                    {
                        HttpResult hresult = null;
                        ReceivePersion recvper = null;
                        // The bool tells SharedDetails whether the id is a file id (true) or a
                        // folder id (false). An entry of any other kind makes no request, and
                        // RecvPersonlst becomes null.
                        if (file.fileOrFolderType == FileOrFolderType.File)
                        {
                            HttpSkyDriveProxy.Proxy.SharedDetails(file.FileInfo.id, true, out recvper, out hresult);
                        }
                        else if (file.fileOrFolderType == FileOrFolderType.Folder)
                        {
                            HttpSkyDriveProxy.Proxy.SharedDetails(file.FolderInfo.id, false, out recvper, out hresult);
                        }

                        if (recvper != null)
                        {
                            if (recvper != null && recvper.receivePersonList != null
                                && recvper.receivePersonList.Length > 0
                                && file.fileOrFolderType == FileOrFolderType.Folder)
                            {
                                // For folders, every recipient's downLoadState is forced to "1"
                                // before the list is published.
                                foreach (ReceivePersionItem item in recvper.receivePersonList)
                                {
                                    item.downLoadState = "1";
                                }
                            }
                            RecvPersonlst = recvper;                            //更改share的VM               
                        }
                        else
                        {
                            RecvPersonlst = null;
                        }
                    }
                }
                catch { }
            });
            t_shreDetails.Start();
        }

        /// <summary>
        /// 压缩文件夹
        /// </summary>
        public void CompressFolder()
        {
            if (fileOrFolderType == FileOrFolderType.Folder)
            {
                // Does nothing for file entries or folders missing on disk. Otherwise it relies on
                // ZipFolder setting strZipPath, because a null path makes the FileInfo constructor
                // throw.
                if (Directory.Exists(filePath))
                {
                    CusZip zip = new CusZip();

                    string strZipPath = null;
                    zip.ZipFolder(filePath, out strZipPath);
                    FileInfo zipInfo = new FileInfo(strZipPath);
                    // The entry then stands for the zip file: Name, Size, FilePath and kind
                    // change, while Uri and the Files and Folders collections keep their folder
                    // values.
                    this.Name = zipInfo.Name;
                    this.Size = zipInfo.Length;
                    this.FilePath = zipInfo.FullName;
                    this.FileOrFolderType = FileOrFolderType.File;
                }
            }
        }

        public object Clone()
        {
            // MemberwiseClone copies every field, including references. The child collections are
            // then replaced so the copy does not share children with the original, and IsRefresh
            // is cleared on the copy.
            FileInfoViewModel view = base.MemberwiseClone() as FileInfoViewModel;
            if (view != null)
            {
                view.Files = new ObservableCollection<FileInfoViewModel>();
                view.Folders = new ObservableCollection<FileInfoViewModel>();
                view.IsRefresh = false;
                view.file = this.FileInfo;
                view.folder = this.FolderInfo;
                return view;
            }
            // Reached only if the cast fails, which cannot happen for this type.
            return null;
        }
    }
}
