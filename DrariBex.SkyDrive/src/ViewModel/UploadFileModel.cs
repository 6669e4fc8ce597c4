/*
 * Describes a local file or folder to be uploaded, as a bindable view model. The constructor
 * inspects the path on disk and fills in name, size and icon URL. For a folder, it creates a child
 * model for each immediate subfolder and file, and each child's constructor does the same, so the
 * whole subtree is built at construction time. Setters raise change notifications through
 * MvvmLight's ViewModelBase, letting bindings follow progress (CurrentSize against Size),
 * UploadState and ErrorMsg. Children receive this folder's FileOrFolderId and Name as their
 * ParentFolderId and ParentFolderPath.
 */
using System.Collections.Generic;
using System.IO;
using GalaSoft.MvvmLight;
using DrariBex.Common.Helper;

namespace DrariBex.SkyDrive.ViewModel
{
    public class UploadFileModel : ViewModelBase
    {
        public UploadFileModel(string strFileOrFolderPath,string strParentFolderId,string strParentFolderNmae)
        {
            ParentFolderId = strParentFolderId;
            FileOrFolderPath = strFileOrFolderPath;
            ParentFolderPath = strParentFolderNmae;
            // If the path is neither an existing file nor a directory, Name stays null, both sizes
            // stay 0 and IsFile keeps its default of true before the URL is computed.
            if (File.Exists(strFileOrFolderPath))
            {
                isfile = true;
                // This assigns the backing field directly, so no Size change notification fires;
                // the value is the file length in bytes.
                iSize = (new FileInfo(strFileOrFolderPath)).Length;
                Name = (new FileInfo(strFileOrFolderPath)).Name;
            }
            else if(Directory.Exists(strFileOrFolderPath))
            {
                isfile = false;
                Name = (new DirectoryInfo(strFileOrFolderPath)).Name;
                // A folder's Size is fixed at 1 rather than summed from its contents.
                Size = 1;
                // This must come after isfile and Name are assigned, because InitData checks
                // IsFile and passes Name on to every child.
                InitData();
            }
            // This runs last because it needs both Name and IsFile, which are only settled by the
            // branches above.
            URL = FileTypeUrlHelper.GetFileTypeURL(Name, IsFile);
        }
       
        #region 属性

        private bool isfile = true;
        public bool IsFile
        {
            set
            {
                isfile = value;
                this.RaisePropertyChanged("IsFile");
            }
            get
            {
                return isfile;
            }
        }
        private List<UploadFileModel> children;
        public List<UploadFileModel> Children
        {
            set
            {
                children = value;
                this.RaisePropertyChanged("Children");
            }
            get
            {
                return children;
            }
        }
        private string strName;
        public string Name
        {
            set
            {
                strName = value;
                this.RaisePropertyChanged("Name");
            }
            get
            {
                return strName;
            }
        }
        public string FileOrFolderPath { get; set; }
        
        private string strUrl;
        public string URL
        {
            set
            {
                strUrl = value;
                this.RaisePropertyChanged("URL");
            }
            get
            {
                return strUrl;
            }
        }
        
        private double iSize;
        public double Size
        {
            set
            {
                iSize = value;
                this.RaisePropertyChanged("Size");
            }
            get
            {
                return iSize;
            }
        }
        
        private double iCurrentSize;
        public double CurrentSize
        {
            set
            {
                iCurrentSize = value;
                this.RaisePropertyChanged("CurrentSize");
            }
            get
            {
                return iCurrentSize;
            }
        }

        /// <summary>
        /// Every new item starts in the Uploading state.
        /// </summary>
        private UploadState uploadstate = UploadState.Uploading;
        public UploadState UploadState
        {
            set
            {
                uploadstate = value;
                this.RaisePropertyChanged("UploadState");
            }
            get
            {
                return uploadstate;
            }
        }
        private string errorMsg;
        public string ErrorMsg
        {
            set
            {
                errorMsg = value;
                this.RaisePropertyChanged("ErrorMsg");
            }
            get
            {
                return errorMsg;
            }
        }

        public string ParentFolderId { set; get; }
        private string strParentFolderPath;
        public string ParentFolderPath
        {
            set
            {
                strParentFolderPath = value;
                this.RaisePropertyChanged("ParentFolderPath");
            }
            get
            {
                return strParentFolderPath;
            }
        }
        public string FileOrFolderId { set; get; }
        #endregion

        //目录
        private void InitData()
        {
            // Directory.GetDirectories and GetFiles return only immediate entries, and their
            // exceptions (for example on access denial) propagate out of the constructor.
            if (!IsFile)
            {
                var folders = Directory.GetDirectories(FileOrFolderPath);
                var files = Directory.GetFiles(FileOrFolderPath);
                // Children is created lazily, so an empty folder leaves it null rather than an
                // empty list.
                if (folders != null && folders.Length > 0)
                {
                    if(Children == null)
                    {
                        Children = new List<UploadFileModel>();
                    }
                    // Subfolders are added before files, and each child constructor recurses into
                    // its own folder; for example, a folder holding one subfolder with two files
                    // yields one child, which itself has two children.
                    foreach (var folder in folders)
                    {
                        var curr = new UploadFileModel(folder, FileOrFolderId,Name);
                        Children.Add(curr);
                    }
                }
                if(files != null && files.Length > 0)
                {
                    if (Children == null)
                    {
                        Children = new List<UploadFileModel>();
                    }
                    foreach (var file in files)
                    {
                        Children.Add(new UploadFileModel(file, FileOrFolderId,Name));
                    }
                }
            }
        }
        /// <summary>
        /// 得到子元素
        /// </summary>
        /// <param name="strFolderPath"></param>
        /// <param name="children"></param>
        private void GetSubChildren(string strFolderPath,string strParentFolderId,string strparentFolderPath ,out List<UploadFileModel> children)
        {
            // Builds a flat list of every file anywhere under strFolderPath, with no entries for
            // the folders themselves. Every file gets the same strParentFolderId and
            // strparentFolderPath passed in at the top, and a tree with no files returns null.
            children = null;
            var folders = Directory.GetDirectories(strFolderPath);
            var files = Directory.GetFiles(strFolderPath);
            if (folders != null && folders.Length > 0)
            {
                if (children == null)
                {
                    children = new List<UploadFileModel>();
                }
                foreach (var folder in folders)
                {
                    List<UploadFileModel> outMsg = null;
                    // Each subfolder's result is merged into this level, and a null result,
                    // meaning a subtree with no files, is skipped.
                    GetSubChildren(folder, strParentFolderId, strparentFolderPath,out outMsg);
                    if (outMsg != null)
                    {
                        children.AddRange(outMsg);
                    }
                }
            }
            if (files != null && files.Length > 0)
            {
                if (children == null)
                {
                    children = new List<UploadFileModel>();
                }
                foreach (var file in files)
                {
                    // Each UploadFileModel built here is for a file, so its constructor does not
                    // recurse any further.
                    children.Add(new UploadFileModel(file,strParentFolderId,strparentFolderPath));
                }
            }
        }
    }
}
