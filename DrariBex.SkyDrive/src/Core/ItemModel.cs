/*
 * The bindable view model for one entry in the drive tree, shared by files, folders and shared
 * items; it holds identity, display name, icon, size, a millisecond modification time and
 * selection state, and most setters raise PropertyChanged. Both constructors force folders to size
 * 0 with a fixed folder type string and compute the icon from the name and file flag. Selecting an
 * entry also checks it, and every set of IsChecked sends the checked-all message with false.
 */
using System;
using System.IO;
using DrariBex.Common.Helper;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using DrariBex.Core.XMessage;

namespace DrariBex.SkyDrive.Core
{
    public enum FileOrFolderType { File, Folder }
    public class ItemModel : ViewModelBase, ISelecteble
    {
        /// <summary>
        /// 子节点
        /// </summary>
        private ObservableCollection<ItemModel> children;
        /// <summary>
        /// Null unless assigned; FolderModel creates the collection, while file and shared entries
        /// leave it null.
        /// </summary>
        public ObservableCollection<ItemModel> Children
        {
            get
            {
                return children;
            }
            set
            {
                children = value;
                RaisePropertyChanged("Children");
            }
        }
        /// <summary>
        /// 节点id
        /// </summary>
        private string id;
        /// <summary>
        /// The setter raises no change notification; Id is the key the local XML cache matches on.
        /// </summary>
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// 节点名
        /// </summary>
        private string strName;//节点名
        public string Name
        {
            get
            {
                return strName;
            }
            set
            {
                strName = value;
                this.RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// 图标URI
        /// </summary>
        private string strUri;//显示用于节点显示类型的图标Uri
        public string Uri
        {
            get
            { return strUri; }
            set
            {
                strUri = value;
                this.RaisePropertyChanged("Uri");
            }
        }
        /// <summary>
        /// 大小
        /// </summary>
        private double iSize;//文件时，大小
        /// <summary>
        /// Both constructors replace any passed size with 0 for folders.
        /// </summary>
        public double Size
        {
            get
            {
                return iSize;
            }
            set
            {
                iSize = value;
                this.RaisePropertyChanged("Size");
            }
        }
        /// <summary>
        /// 修改时间
        /// </summary>
        private double iModifyTime;//last modifydate
        /// <summary>
        /// Milliseconds since 1970-01-01 as the constructors compute it, stored unchanged as the
        /// cache Time attribute.
        /// </summary>
        public double ModifyTime
        {
            get
            {
                return iModifyTime;
            }
            set
            {
                iModifyTime = value;
                this.RaisePropertyChanged("ModifyTime");
            }
        }
        /// <summary>
        /// 文件类型
        /// </summary>
        private string fileType = "";
        public string FileType
        {
            get
            {
                return fileType;
            }
            set
            {
                fileType = value;
                this.RaisePropertyChanged("FileType");
            }
        }
        /// <summary>
        /// 文件或文件夹
        /// </summary>
        private FileOrFolderType fileOrFolderType;
        /// <summary>
        /// 文件或文件夹
        /// </summary>
        public FileOrFolderType FileOrFolderType
        {
            get
            {
                return fileOrFolderType;
            }
            set
            {
                fileOrFolderType = value;
                this.RaisePropertyChanged("FileOrFolderType");
            }
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// A change is raised only when the value differs, but setting true always sets IsChecked,
        /// so repeated selection still resends the checked message.
        /// </summary>
        public bool IsSelected
        {
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
                if (value)
                {
                    this.IsChecked = true;
                }
            }
            get
            {
                return isSelected;
            }
        }
        /// <summary>
        /// 是否被选中
        /// </summary>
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
                this.RaisePropertyChanged("IsChecked");
                // Runs on every set, even when the value is unchanged or true, always with the
                // argument false.
                XMessageManager.MessageMnger.SendMsg_FileItemCheckedAll(false);
            }

        }
        /// <summary>
        /// 该节点文件全路径
        /// </summary>
        private string fullPath;//该节点文件全路径
        public string FullPath
        {
            get
            {
                return fullPath;
            }
            set
            {
                fullPath = value;
                this.RaisePropertyChanged("FullPath");
            }
        }

        public ItemModel(string id, string name, double size, string filetype, string scrq, bool isFile)
        {
            this.id = id;
            this.strName = name;
            this.iSize = size;
            this.fileType = filetype;

            if (!string.IsNullOrWhiteSpace(scrq))
            {
                // Ticks are 100 ns units, so dividing by 10000 gives milliseconds; e.g. a date of
                // 1970-01-02 yields 86400000. The string is parsed with the current culture.
                this.iModifyTime = DateTime.Parse(scrq).Subtract(new DateTime(1970, 1, 1)).Ticks / 10000;
            }
            else
            {
                // A blank date falls back to the current local time; LocalFileRecordManager relies
                // on this when rebuilding folders and then overwrites ModifyTime.
                this.iModifyTime = DateTime.Now.Subtract(new DateTime(1970, 1, 1)).Ticks / 10000;
            }
          
            if (isFile)
            {
                fileOrFolderType = FileOrFolderType.File;
            }
            else
            {
                // The folder case overrides whatever size and type were passed in.
                this.iSize = 0;
                fileType = "文件夹";
                fileOrFolderType = FileOrFolderType.Folder;
            }
            ///Uri
            this.Uri = FileTypeUrlHelper.GetBigFileType1URL(this.Name, isFile);
        }

        public ItemModel(string id, string name, double size, string filetype,double time, bool isFile)
        {
            this.id = id;
            this.strName = name;
            this.iSize = size;
            this.fileType = filetype;
            this.iModifyTime = time;

            if (isFile)
            {
                fileOrFolderType = FileOrFolderType.File;
            }
            else
            {
                this.iSize = 0;
                fileType = "文件夹";
                fileOrFolderType = FileOrFolderType.Folder;
            }
            // Assigned through the property, so PropertyChanged fires during construction; the
            // icon depends only on the name and the file flag.
            this.Uri = FileTypeUrlHelper.GetBigFileType1URL(this.Name, isFile);
        }

        /// <summary>
        /// 设置选择
        /// </summary>
        public void Selected()
        {
            // Goes through IsSelected, so the entry is also checked.
            this.IsSelected = true;
        }
    }
}
