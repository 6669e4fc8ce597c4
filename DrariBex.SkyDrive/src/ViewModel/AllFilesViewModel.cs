/*
 * Tracks the items shown in a file list and answers questions about which of them the user has
 * picked. The view binds to FileOrFolders and ListBoxSelectedItem, and each query method filters
 * the current collection by the items' own IsSelected or IsChecked flags. The selection rule
 * depends on the configured school number. For "lgfz", tile view reads IsChecked and every other
 * view reads IsSelected. For any other school number, IsSelected is always used and the view type
 * is ignored. No selection state is kept here apart from those item flags and ListBoxSelectedItem.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.Linq;
using DrariBex.SkyDrive.Core;
using DrariBex.CustomizationReourses;

namespace DrariBex.SkyDrive.ViewModel
{
    public class AllFilesViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts as an empty collection, so every query returns its empty result (null for list
        /// getters, 0 for counts and sizes) until items are added. The query methods read this
        /// field, so a collection assigned through FileOrFolders is what they see next.
        /// </summary>
        private ObservableCollection<ItemModel> fileorfolders = new ObservableCollection<ItemModel>();

        public ObservableCollection<ItemModel> FileOrFolders
        {
            get { return fileorfolders; }
            set
            {
                // Replacing the collection raises the change notice for the property as a whole.
                // Items added to or removed from the same collection are announced by
                // ObservableCollection itself.
                fileorfolders = value;
                this.RaisePropertyChanged("FileOrFolders");
            }
        }

        private ItemModel _SelectedListBoxItem = null;

        /// <summary>
        /// This is independent of the items' IsSelected and IsChecked flags. None of the selection
        /// queries below read it.
        /// </summary>
        public ItemModel ListBoxSelectedItem
        {
            get { return _SelectedListBoxItem; }
            set
            {
                _SelectedListBoxItem = value;
                this.RaisePropertyChanged("ListBoxSelectedItem");
            }
        }

        public AllFilesViewModel()
        {
        }

        #region 获取选中的文件夹，文件信息

        /// <summary>
        /// 获取选中的文件夹
        /// </summary>
        /// <param name="viewtype"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<ItemModel> GetSelectedFolders(ViewType viewtype)
        {
            // This returns null, not an empty list, when the collection is null or has no items.
            // When items exist but none match, it returns an empty list. Callers must handle both
            // cases.
            System.Collections.Generic.List<ItemModel> folderlist = null;
            if (fileorfolders != null && fileorfolders.Count != 0)
            {
                folderlist = new System.Collections.Generic.List<ItemModel>();

                if (SettingsFactory.CurrentSettings.SchoolNo == "lgfz")
                {
                    // Worked example: folder A is checked; file B is selected and checked; file C
                    // is only selected. Under "lgfz" in tile view, A is returned here and only B
                    // by GetSelectedFiles. In any other view, no folder is returned here, and B
                    // and C are returned as files.
                    var folders = from fileitem in fileorfolders where ((viewtype == ViewType.TileView && fileitem.IsChecked) || (viewtype != ViewType.TileView && fileitem.IsSelected)) && fileitem.FileOrFolderType == FileOrFolderType.Folder select fileitem;

                    folderlist.AddRange(folders);
                }
                else
                {
                    // For other school numbers the viewtype argument plays no part, so
                    // checked-only items are never returned.
                    var folders = from fileitem in fileorfolders where fileitem.IsSelected && fileitem.FileOrFolderType == FileOrFolderType.Folder select fileitem;

                    folderlist.AddRange(folders);
                }
            }

            return folderlist;
        }

        /// <summary>
        /// 获取选中的文件
        /// </summary>
        /// <param name="viewtype"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<ItemModel> GetSelectedFiles(ViewType viewtype)
        {
            // This uses the same null-versus-empty rule and view rule as GetSelectedFolders, but
            // keeps only items whose type is File.
            System.Collections.Generic.List<ItemModel> filelist = null;
            if (fileorfolders != null && fileorfolders.Count != 0)
            {
                filelist = new System.Collections.Generic.List<ItemModel>();

                if (SettingsFactory.CurrentSettings.SchoolNo == "lgfz")
                {
                    var folders = from fileitem in fileorfolders where ((viewtype == ViewType.TileView && fileitem.IsChecked) || (viewtype != ViewType.TileView && fileitem.IsSelected)) && fileitem.FileOrFolderType == FileOrFolderType.File select fileitem;

                    filelist.AddRange(folders);
                }
                else
                {
                    var folders = from fileitem in fileorfolders where fileitem.IsSelected && fileitem.FileOrFolderType == FileOrFolderType.File select fileitem;

                    filelist.AddRange(folders);
                }

            }

            return filelist;
        }

        /// <summary>
        /// 获取选中的文件夹Id
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.List<string> GetSelectedFolderIds(ViewType viewtype)
        {
            // This returns only the Id strings of the matching folders, in collection order. It
            // returns null when there are no items at all.
            System.Collections.Generic.List<string> folderids = null;
            if (fileorfolders != null && fileorfolders.Count != 0)
            {
                folderids = new System.Collections.Generic.List<string>();

                if (SettingsFactory.CurrentSettings.SchoolNo == "lgfz")
                {
                    var folders = from fileitem in fileorfolders where ((viewtype == ViewType.TileView && fileitem.IsChecked) || (viewtype != ViewType.TileView &&fileitem.IsSelected)) && fileitem.FileOrFolderType == FileOrFolderType.Folder select fileitem.Id;

                    folderids.AddRange(folders);
                }
                else
                {
                    var folders = from fileitem in fileorfolders where fileitem.IsSelected && fileitem.FileOrFolderType == FileOrFolderType.Folder select fileitem.Id;

                    folderids.AddRange(folders);
                }
            }

            return folderids;
        }
        /// <summary>
        /// 获取文件Id
        /// </summary>
        /// <param name="viewtype"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<string> GetSelectedFileIds(ViewType viewtype)
        {
            // This returns the Ids of the matching files. The filter is the same one
            // GetSelectedFiles uses, so the two results line up item by item.
            System.Collections.Generic.List<string> fileids = null;
            if (fileorfolders != null && fileorfolders.Count != 0)
            {
                fileids = new System.Collections.Generic.List<string>();

                if (SettingsFactory.CurrentSettings.SchoolNo == "lgfz")
                {
                    var folders = from fileitem in fileorfolders where ((viewtype == ViewType.TileView && fileitem.IsChecked) || (viewtype != ViewType.TileView && fileitem.IsSelected)) && fileitem.FileOrFolderType == FileOrFolderType.File select fileitem.Id;

                    fileids.AddRange(folders);
                }
                else
                {
                    var folders = from fileitem in fileorfolders where  fileitem.IsSelected && fileitem.FileOrFolderType == FileOrFolderType.File select fileitem.Id;

                    fileids.AddRange(folders);
                }
            }

            return fileids;
        }
        /// <summary>
        /// 获取文件名
        /// </summary>
        /// <param name="viewtype"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<string> GetSelectedFileNames(ViewType viewtype)
        {
            // Unlike the other getters, this one does not filter by type. It returns the names of
            // both selected folders and selected files.
            System.Collections.Generic.List<string> filenames = null;
            if (fileorfolders != null && fileorfolders.Count != 0)
            {
                filenames = new System.Collections.Generic.List<string>();

                if (SettingsFactory.CurrentSettings.SchoolNo == "lgfz")
                {
                    var folders = from fileitem in fileorfolders where (viewtype == ViewType.TileView && fileitem.IsChecked) || (viewtype != ViewType.TileView && fileitem.IsSelected) select fileitem.Name;

                    filenames.AddRange(folders);
                }
                else
                {
                    var folders = from fileitem in fileorfolders where fileitem.IsSelected select fileitem.Name;

                    filenames.AddRange(folders);
                }
            }

            return filenames;
        }
        /// <summary>
        /// 获取选中文件的总大小
        /// </summary>
        /// <returns></returns>
        public double GetSelectedFilesTotalSize(ViewType viewtype)
        {
            // This is the sum of Size over matching files only; selected folders add nothing. If
            // the collection is null or empty, or nothing matches, the result is 0.0.
            double size = 0.0;

            if (fileorfolders != null && fileorfolders.Count != 0)
            {
                if (SettingsFactory.CurrentSettings.SchoolNo == "lgfz")
                {
                    var there = from fileitem in fileorfolders where ((viewtype == ViewType.TileView && fileitem.IsChecked) || (viewtype != ViewType.TileView && fileitem.IsSelected)) && fileitem.FileOrFolderType == FileOrFolderType.File select fileitem.Size;

                    // Example: selected files of size 10 and 2.5 give 12.5. Size is added exactly
                    // as stored on each item, with no unit conversion.
                    foreach (var r in there)
                    {
                        size += r;
                    }
                }
                else
                {
                    var there = from fileitem in fileorfolders where fileitem.IsSelected && fileitem.FileOrFolderType == FileOrFolderType.File select fileitem.Size;

                    foreach (var r in there)
                    {
                        size += r;
                    }
                }
            }

            return size;
        }

        #endregion

        /// <summary>
        /// 当前界面是否存在选中的项或者勾选的项
        /// </summary>
        /// <param name="bContainFolder">是否获取文件夹被选择的情况</param>
        /// <param name="viewtype"></param>
        /// <returns></returns>
        public bool IsExistSelOrCheckedItems(ViewType viewtype, bool bContainFolder = false)
        {
            // When bContainFolder is true, any picked item counts, folder or file. When it is
            // false, only picked files count, so a selection made up only of folders returns
            // false.
            if (bContainFolder)
            {
                if (SettingsFactory.CurrentSettings.SchoolNo == "lgfz")
                {
                    if (viewtype == ViewType.TileView)
                    {
                        // Count() enumerates the whole filtered sequence each time. The null test
                        // never triggers, because a query expression always yields a sequence
                        // object.
                        var there = from item in fileorfolders where item.IsChecked select item;

                        if (there != null && there.Count() != 0)
                        {
                            return true;
                        }

                        return false;
                    }
                    else
                    {
                        var there = from item in fileorfolders where item.IsSelected select item;

                        if (there != null && there.Count() != 0)
                        {
                            return true;
                        }

                        return false;
                    }
                }
                else
                {
                    // For other school numbers, IsSelected decides the result whatever the view
                    // type.
                    var there = from item in fileorfolders where item.IsSelected select item;

                    if (there != null && there.Count() != 0)
                    {
                        return true;
                    }

                    return false;
                }
            }
            else
            {
                // This uses the same view and school rules as the branch above, with an added File
                // type test.
                if (SettingsFactory.CurrentSettings.SchoolNo == "lgfz")
                {
                    if (viewtype == ViewType.TileView)
                    {
                        var there = from item in fileorfolders where item.IsChecked && item.FileOrFolderType == FileOrFolderType.File select item;

                        if (there != null && there.Count() != 0)
                        {
                            return true;
                        }

                        return false;
                    }
                    else
                    {
                        var there = from item in fileorfolders where item.IsSelected && item.FileOrFolderType == FileOrFolderType.File select item;

                        if (there != null && there.Count() != 0)
                        {
                            return true;
                        }

                        return false;
                    }
                }
                else
                {
                    var there = from item in fileorfolders where item.IsSelected && item.FileOrFolderType == FileOrFolderType.File select item;

                    if (there != null && there.Count() != 0)
                    {
                        return true;
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// 获取选中的文件个数
        /// </summary>
        /// <param name="viewtype"></param>
        /// <returns></returns>
        public int GetSelectedCount(ViewType viewtype)
        {
            // Folders and files are counted together, and 0 is returned for a null or empty
            // collection. In tile view under "lgfz", an item that is selected but not checked is
            // not counted.
            int count = 0;

            if (fileorfolders != null && fileorfolders.Count != 0)
            {
                if (SettingsFactory.CurrentSettings.SchoolNo == "lgfz")
                {
                    if (viewtype == ViewType.TileView)
                    {
                        count = (from fileitem in fileorfolders where fileitem.IsChecked select fileitem).Count();
                    }
                    else
                    {
                        count = (from fileitem in fileorfolders where fileitem.IsSelected select fileitem).Count();
                    }
                }
                else
                {
                    count = (from fileitem in fileorfolders where fileitem.IsSelected select fileitem).Count();
                }
            }

            return count;
        }


        /// <summary>
        /// This raises the change notice without replacing the collection. Bindings then re-read
        /// FileOrFolders, for instance after item flags or fields change in place.
        /// </summary>
        public void UpdateFileForders()
        {
            this.RaisePropertyChanged("FileOrFolders");
        }
    }
}
