/*
 * Tree node for a folder or a file, with selection and expansion flags that notify bindings.
 * Folder nodes load their subfolders lazily: the first read of Children asks
 * FileOrFolderFactory.LoadFolders to fill the private collection, and IsLoaded stops it from doing
 * so again.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

namespace OpenFileFolderDialog
{
    /// <summary>
    /// 文件或文件夹节点（树和列表共用）
    /// </summary>
    public class FileOrFolderModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Filled in place by LoadFolders; every read of Children returns this same instance.
        /// </summary>
        private readonly ObservableCollection<FileOrFolderModel> children = new ObservableCollection<FileOrFolderModel>();
        private bool isSelected;
        private bool isExpander;

        /// <summary>
        /// 文件夹节点
        /// </summary>
        public FileOrFolderModel(DirectoryInfo dir, FileOrFolderModel parent, string name = null)
        {
            DirInfo = dir;
            Parent = parent;
            // Without a display name, the directory's own name is used; for a drive root such as
            // C:\ that is the root path itself.
            Name = name ?? dir.Name;
        }

        /// <summary>
        /// 文件节点
        /// </summary>
        public FileOrFolderModel(FileInfo file)
        {
            // File nodes have no DirInfo and no Parent.
            FileInfo = file;
            Name = file.Name;
        }

        public string Name { get; private set; }

        public DirectoryInfo DirInfo { get; private set; }

        public FileInfo FileInfo { get; private set; }

        public FileOrFolderModel Parent { get; private set; }

        public bool IsFile
        {
            get { return FileInfo != null; }
        }

        /// <summary>
        /// 完整路径
        /// </summary>
        public string Path
        {
            // Uses whichever info object the constructor set.
            get { return IsFile ? FileInfo.FullName : DirInfo.FullName; }
        }

        /// <summary>
        /// 子文件夹（第一次取时读取）
        /// </summary>
        public ObservableCollection<FileOrFolderModel> Children
        {
            get
            {
                // For file nodes and for folders already loaded this call returns at once, so
                // files always report an empty collection.
                FileOrFolderFactory.LoadFolders(this);
                return children;
            }
        }

        /// <summary>
        /// 子文件夹是否已读取
        /// </summary>
        internal bool IsLoaded { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsExpander
        {
            get { return isExpander; }
            set
            {
                isExpander = value;
                OnPropertyChanged("IsExpander");
            }
        }

        private void OnPropertyChanged(string name)
        {
            // Copied to a local so that a handler removed after the null check cannot cause a call
            // through null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
