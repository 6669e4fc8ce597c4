/*
 * Builds a tree of upload items from a local path. The constructor checks whether the path is a
 * file or a directory. For a file it records the name, the byte size and an icon resource chosen
 * by extension. For a directory it calls InitData, which constructs a child item for every
 * subfolder and file, so the whole subtree is scanned up front. Each item raises change
 * notifications through ViewModelBase, so bindings can follow its name, icon, size, progress and
 * state. The parent folder id and path given to the root are copied unchanged to every descendant.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalaSoft.MvvmLight;

namespace DrariBex.ResLibUploadControl.ResLib
{
    /// <summary>
    /// 上传资源条目
    /// </summary>
    public class UploadFileModel : ViewModelBase
    {
        /// <param name="strFileOrFolderPath">文件或文件夹的路径</param>
        public UploadFileModel(string strFileOrFolderPath, string strParentFolderId, string strParentFolderNmae)
        {
            ParentFolderId = strParentFolderId;
            FileOrFolderPath = strFileOrFolderPath;
            ParentFolderPath = strParentFolderNmae;
            // A path that is neither an existing file nor an existing directory throws nothing:
            // Name and URL stay null, Size stays 0 and IsFile stays true.
            if (File.Exists(strFileOrFolderPath))
            {
                isfile = true;
                // This writes the field directly, so no Size notification is raised; nothing can
                // be subscribed yet during construction.
                iSize = new FileInfo(strFileOrFolderPath).Length;
                Name = new FileInfo(strFileOrFolderPath).Name;
                // EndsWith here uses its default case-sensitive, culture-sensitive comparison, so
                // an upper-case extension such as ".PDF" matches none of these branches and falls
                // through to the final else icon.
                if (Name.EndsWith(".xls") || Name.EndsWith(".xlsx"))
                {
                    URL = "/DrariBex.Common;component/CustomResources/FileType/Excel.png";
                }
                else if (Name.EndsWith(".pdf"))
                {
                    URL = "/DrariBex.Common;component/CustomResources/FileType/pdf.png";
                }
                else if (Name.EndsWith(".ppt") || Name.EndsWith(".pptx"))
                {
                    URL = "/DrariBex.Common;component/CustomResources/FileType/ppt.png";
                }
                else if (Name.EndsWith(".txt") || Name.EndsWith(".ini"))
                {
                    URL = "/DrariBex.Common;component/CustomResources/FileType/txt.png";
                }
                else if (Name.EndsWith(".doc") || Name.EndsWith(".docx"))
                {
                    URL = "/DrariBex.Common;component/CustomResources/FileType/word.png";
                }
                else if (Name.EndsWith(".rm") || Name.EndsWith(".rmvb") || Name.EndsWith(".mpeg") || Name.EndsWith(".mov")
                    || Name.EndsWith(".mtv") || Name.EndsWith(".dat") || Name.EndsWith(".wmv") || Name.EndsWith(".avi")
                    || Name.EndsWith(".3gp") || Name.EndsWith(".amv") || Name.EndsWith(".flv") || Name.EndsWith(".mp4") || Name.EndsWith(".flash"))
                {
                    URL = "/DrariBex.Common;component/CustomResources/FileType/视频.png";
                }
                else if (Name.EndsWith(".bmp") || Name.EndsWith(".jpg") || Name.EndsWith(".jpeg") || Name.EndsWith(".png") || Name.EndsWith(".ico")
                    || Name.EndsWith(".gif"))
                {
                    URL = "/DrariBex.Common;component/CustomResources/FileType/图片.png";
                }
                else if (Name.EndsWith(".zip") || Name.EndsWith(".rar"))
                {
                    URL = "/DrariBex.Common;component/CustomResources/FileType/压缩.png";
                }
                else if (Name.EndsWith(".mp3") || Name.EndsWith(".wma") || Name.EndsWith(".wav"))
                {
                    URL = "/DrariBex.Common;component/CustomResources/FileType/音频.png";
                }
                else
                {
                    URL = "/DrariBex.Common;component/CustomResources/FileType/其他.png";
                }
            }
            else if (Directory.Exists(strFileOrFolderPath))
            {
                isfile = false;
                URL = "/DrariBex.Common;component/CustomResources/FileType/文件夹.png";
                Name = new DirectoryInfo(strFileOrFolderPath).Name;
                // A folder's Size is fixed at 1 rather than summed from its contents, so
                // FileSizeConverter shows it as "1B".
                Size = 1;
                // This call must come after isfile is cleared, because InitData returns without
                // doing anything while isfile is true.
                InitData();
            }
        }


        /// <summary>
        /// Fills Children with subfolders first and then files, in the order the Directory calls
        /// return them. An empty folder keeps Children null rather than an empty list. Exceptions
        /// from the listing calls propagate out of the constructor that started the scan.
        /// </summary>
        private void InitData()
        {
            if (!isfile)
            {
                string[] subdirectories = Directory.GetDirectories(FileOrFolderPath);
                string[] Files = Directory.GetFiles(FileOrFolderPath);
                if (subdirectories != null && subdirectories.Length > 0)
                {
                    if (Children == null)
                    {
                        Children = new List<UploadFileModel>();
                    }
                    foreach (var folder in subdirectories)
                    {
                        // Each child folder receives the root's parent id and path, not its own
                        // folder's, and its constructor calls InitData again, recursing to the
                        // bottom of the tree.
                        UploadFileModel item = new UploadFileModel(folder, ParentFolderId, ParentFolderPath);
                        Children.Add(item);
                    }
                }
                if (Files != null && Files.Length > 0)
                {
                    if (Children == null)
                    {
                        Children = new List<UploadFileModel>();
                    }
                    foreach (var file in Files)
                    {
                        Children.Add(new UploadFileModel(file, ParentFolderId, ParentFolderPath));
                    }
                }
            }
        }

        /// <summary>
        /// Recursively gathers only files into one flat list; subfolders add their files but never
        /// an entry for themselves. For example, a folder holding a.txt and sub/b.txt yields
        /// [b.txt, a.txt], because subfolders are scanned first. The result is null only when
        /// strFolderPath has neither subfolders nor files; a folder whose subfolders hold no files
        /// yields an empty list.
        /// </summary>
        private void GetSubChildren(string strFolderPath, string strParentFolderId, string strparentFolderPath, out List<UploadFileModel> children)
        {
            children = null;
            string[] subdirectories = Directory.GetDirectories(strFolderPath);
            string[] Files = Directory.GetFiles(strFolderPath);
            if (subdirectories != null && subdirectories.Length > 0)
            {
                if (children == null)
                {
                    children = new List<UploadFileModel>();
                }
                foreach (var folder in subdirectories)
                {
                    List<UploadFileModel> templist = null;
                    GetSubChildren(folder, strParentFolderId, strparentFolderPath, out templist);
                    if (templist != null)
                    {
                        children.AddRange(templist);
                    }
                }
            }
            if (Files != null && Files.Length > 0)
            {
                if (children == null)
                {
                    children = new List<UploadFileModel>();
                }
                foreach (var file in Files)
                {
                    children.Add(new UploadFileModel(file, strParentFolderId, strparentFolderPath));
                }
            }
        }

        private List<UploadFileModel> children;

        /// <summary>
        /// 是否是文件
        /// </summary>
        private bool isfile = true;
        /// <summary>
        /// isfile starts true, so an item counts as a file until the constructor finds a directory.
        /// Setting IsFile later does not rebuild Children.
        /// </summary>
        public bool IsFile
        {
            get
            {
                return isfile;
            }
            set
            {
                isfile = value;
                RaisePropertyChanged("IsFile");
            }
        }

        /// <summary>
        /// List&lt;T&gt; raises no collection-change events, so bindings see changes made after
        /// construction only when a new list is assigned through this setter.
        /// </summary>
        public List<UploadFileModel> Children
        {
            get { return children; }
            set
            {
                children = value;
                RaisePropertyChanged("Children");
            }
        }

        private string strName;
        /// <summary>
        /// 名字
        /// </summary>
        public string Name
        {
            get { return strName; }
            set
            {
                strName = value;
                RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// 文件或文件夹的路径
        /// </summary>
        public string FileOrFolderPath
        {
            // This auto-property raises no change notification.
            get;
            set;
        }

        private string strUrl;

        /// <summary>
        /// 文件或文件夹的图标
        /// </summary>
        public string URL
        {
            get { return strUrl; }
            set
            {
                strUrl = value;
                RaisePropertyChanged("URL");
            }
        }

        /// <summary>
        /// Size is a double because FileSizeConverter unboxes its input as a double, so the
        /// property can be bound to it directly.
        /// </summary>
        private double iSize;

        /// <summary>
        /// 文件或文件夹的大小
        /// </summary>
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

        /// <summary>
        /// 当前已上传的文件或文件夹的大小
        /// </summary>
        public double CurrentSize
        {
            get { return iCurrentSize; }
            set
            {
                iCurrentSize = value;
                RaisePropertyChanged("CurrentSize");
            }
        }


        /// <summary>
        /// 上传状态
        /// </summary>
        private UploadState uploadstate = UploadState.Uploading;
        /// <summary>
        /// The field initializer makes every new item start as Uploading, not Stop.
        /// </summary>
        public UploadState UploadState
        {
            get
            {
                return uploadstate;
            }
            set
            {
                uploadstate = value;
                RaisePropertyChanged("UploadState");
            }
        }

        /// <summary>
        /// 父文件夹ID
        /// </summary>
        public string ParentFolderId
        {
            // ParentFolderId and FolderId are plain auto-properties without notifications.
            // FolderId is never assigned in this class.
            get;
            set;
        }

        private string strParentFolderPath;
        /// <summary>
        /// 父文件夹路径
        /// </summary>
        public string ParentFolderPath
        {
            get { return strParentFolderPath; }
            set
            {
                strParentFolderPath = value;
                RaisePropertyChanged("ParentFolderPath");
            }
        }

        /// <summary>
        /// 文件夹ID
        /// </summary>
        public string FolderId
        {
            get;
            set;
        }
    }
}
