/*
 * Holds one entry of a file or folder listing or tree for data binding. Both constructors fill the
 * backing fields directly and normalise folders to size zero with a fixed type label. They either
 * convert or take a modification time in milliseconds since 1970-01-01, and they pick the icon
 * path through FileTypeUrlHelper. Most setters raise PropertyChanged so bound views update; Id
 * does not. Selecting an entry also checks it, and every write to IsChecked sends a false
 * check-all flag on the SkyDrive channel through XMessageManager. Expanding or collapsing swaps
 * Uri between the open and closed folder images.
 */
using System;
using DrariBex.Core.XMessage;

namespace DrariBex.Core.ViewModel
{
    public class FolderModel : GalaSoft.MvvmLight.ViewModelBase, ISelecteble
    {
        private string id;
        public string Id
        {
            get { return id; }
            set
            {
                id = value;
            }
        }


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

        /// <summary>
        /// Starts as the closed-folder image. Both constructors replace it with the helper's
        /// result, and IsExpanded later switches it to the open or closed folder image.
        /// </summary>
        private string strUri = @"/DrariBex.ResLibUploadControl;component/Images/folder_close.png";
        public string Uri
        {
            get { return strUri; }
            set
            {
                strUri = value;
                RaisePropertyChanged("Uri");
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
        /// <summary>
        /// Milliseconds since 1970-01-01, kept as a double; the constructor divides 100-ns ticks by
        /// 10,000 to get this unit.
        /// </summary>
        private double iModifyTime;
        public double ModifyTime
        {
            get { return iModifyTime; }
            set
            {
                iModifyTime = value;
                RaisePropertyChanged("ModifyTime");
            }
        }

        private FileOrFolderTypeF fileOrFolderType;
        public FileOrFolderTypeF FileOrFolderType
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

        private bool isSelected;
        public bool IsSelected
        {

            get { return isSelected; }
            set
            {
                // Only a real change raises IsSelected, but a true value always forces IsChecked
                // below, even when the entry is already selected, so each such write also sends
                // the check-all message.
                if (value != isSelected)
                {
                    isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }

                if (value)
                {
                    IsChecked = true;
                }
            }
        }


        private string fileType = "";
        public string FileType
        {
            get { return fileType; }
            set
            {
                fileType = value;
                RaisePropertyChanged("FileType");
            }
        }

        public FolderModel(string id, string name, double size, string filetype, string scrq, bool isFile)
        {
            this.id = id;
            this.strName = name;
            this.iSize = size;
            this.fileType = filetype;

            if (!string.IsNullOrWhiteSpace(scrq))
            {
                // DateTime.Parse uses the current culture and throws FormatException on text it
                // cannot read. Example: "1970-01-02" gives 1 day = 864,000,000,000 ticks, and
                // dividing by 10,000 gives 86,400,000 ms. No time zone conversion is made; the
                // parsed value is measured from the epoch as it stands.
                this.iModifyTime = DateTime.Parse(scrq).Subtract(new System.DateTime(1970, 1, 1)).Ticks / 10000;

            }
            else
            {
                // A null or blank scrq falls back to the current local time, in the same
                // milliseconds unit.
                this.iModifyTime = DateTime.Now.Subtract(new System.DateTime(1970, 1, 1)).Ticks / 10000;
            }
            if (isFile)
            {
                this.fileOrFolderType = FileOrFolderTypeF.File;
            }
            else
            {
                // A folder never keeps the passed size or type: size is zeroed and FileType gets
                // the fixed folder label, whatever the caller gave.
                this.iSize = 0;
                this.fileType = "文件夹";
                this.fileOrFolderType = FileOrFolderTypeF.Folder;
            }
            // Assigned through the property after Name is set, because the helper chooses the icon
            // from the name and the file/folder flag.
            Uri = Common.Helper.FileTypeUrlHelper.GetBigFileType1URL(Name, isFile);
        }

        /// <summary>
        /// Same as the other constructor, but the modification time arrives already in milliseconds
        /// and is stored without parsing.
        /// </summary>
        public FolderModel(string id, string name, double size, string filetype, double time, bool isFile)
        {
            this.id = id;
            this.strName = name;
            this.iSize = size;
            this.fileType = filetype;
            this.iModifyTime = time;
            if (isFile)
            {
                this.fileOrFolderType = FileOrFolderTypeF.File;
            }
            else
            {
                this.iSize = 0;
                this.fileType = "文件夹";
                this.fileOrFolderType = FileOrFolderTypeF.Folder;
            }
            Uri = Common.Helper.FileTypeUrlHelper.GetBigFileType1URL(Name, isFile);
        }

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                // The field is written and PropertyChanged fires even when the value is unchanged.
                // Every write, true or false, then sends false on
                // SkyDriveMessageType.FileItemCheckedAllMsg, and receivers registered for bool run
                // inside this setter.
                isChecked = value;
                RaisePropertyChanged("IsChecked");
                //checkbox选中时，设置文件选中全选为false
                XMessageManager.MessageMnger.SendMsg_FileItemCheckedAll(false);

            }
        }

        private string fullPath;
        public string FullPath
        {
            get
            {
                return fullPath;
            }
            set
            {
                fullPath = value;
                RaisePropertyChanged("FullPath");
            }
        }


        /// <summary>
        /// Null until a caller assigns a collection. Replacing the collection raises Children,
        /// while adding items notifies only through the collection's own events.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<FolderModel> children;
        public System.Collections.ObjectModel.ObservableCollection<FolderModel> Children
        {
            get { return children; }
            set
            {
                children = value;
                RaisePropertyChanged("Children");
            }
        }


        private bool isExpanded;
        public bool IsExpanded
        {
            get
            {
                // Reading also reassigns Uri, so each read raises a Uri change and re-applies the
                // folder image for the current state. Any icon the constructor chose is replaced
                // by one of the two folder images.
                if (isExpanded)
                    Uri = @"/DrariBex.ResLibUploadControl;component/Images/folder_open.png";
                else
                    Uri = @"/DrariBex.ResLibUploadControl;component/Images/folder_close.png";

                return isExpanded;
            }
            set
            {
                isExpanded = value;
                if (isExpanded)
                    Uri = @"/DrariBex.ResLibUploadControl;component/Images/folder_open.png";
                else
                    Uri = @"/DrariBex.ResLibUploadControl;component/Images/folder_close.png";
                RaisePropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Goes through the IsSelected property, so the entry also becomes checked and sends the
        /// check-all message.
        /// </summary>
        public void Selected()
        {
            IsSelected = true;
        }
    }
}
