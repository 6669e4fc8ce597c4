/*
 * Holds a folder tree for choosing a destination and answers parent and ancestor questions over it
 * by id. GetParentFolderId searches the top-level items and recurses into children, and it returns
 * the string "document" for a top-level folder or an unknown id. The CheckIfParent methods climb
 * from a folder to the top by repeated parent lookups, reporting whether the target folder lies on
 * that chain.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using DrariBex.SkyDrive.Core;

namespace DrariBex.SkyDrive.ViewModel
{
    public class OptionTreeViewModel : ViewModelBase
    {
        private ObservableCollection<ItemModel> folderTree = new ObservableCollection<ItemModel>();
        public ObservableCollection<ItemModel> FolderTree
        {
            get
            {
                return folderTree;
            }
            set
            {
                folderTree = value;
                RaisePropertyChanged("FolderTree");
            }
        }

        public OptionTreeViewModel()
        {
            
        }

        /// <summary>
        /// The root-level items have no parent node in this tree, so a match at the top level
        /// returns the "document" value used for the root.
        /// </summary>
        public string GetParentFolderId(string id)
        {
            foreach (var item in folderTree)
            {
                if (item.Id == id)
                {
                    return "document";
                }
                if (item.Children != null && item.Children.Count>0)
                {
                    string t = GetParentFolderId(item, id);
                    if (!string.IsNullOrWhiteSpace(t))
                    {
                        return t;
                    }
                }
            }
            // An id that is not found anywhere is also reported as "document", so callers cannot
            // tell a missing id from a top-level one.
            return "document";
        }

        //不包含自身
        private string GetParentFolderId(ItemModel item, string id)
        {
            // A direct child match returns this node's id. Otherwise the search recurses, and it
            // returns null only after the whole subtree has been searched.
            foreach (var child in item.Children)
            {
                if (child.Id == id)
                {
                    return item.Id;
                }

                if (child.Children != null && child.Children.Count > 0)
                {
                    string t = GetParentFolderId(child, id);
                    if (!string.IsNullOrWhiteSpace(t))
                    {
                        return t;
                    }
                }
            }

            return null;
        }

        //移动文件夹，item是要移到的目标文件夹,sub是要移动的文件夹
        public bool CheckIfParent(ItemModel item, ItemModel sub)
        {
            
            // Only folder-to-folder checks are made. Any file involved yields false.
            if (item.FileOrFolderType == FileOrFolderType.Folder &&
                sub.FileOrFolderType == FileOrFolderType.Folder)
            {
                string subparentid = GetParentFolderId(sub.Id);

                //目标文件夹id-则说明目标文件夹是要移动的文件夹的父目录。如果直接进行移动会报错。
                if (item.Id == subparentid)
                {
                    return true;
                }
                //如果没有找到父目录，则会回到根目录 ,因此subparentid不是"document"时才进行比较，目标目录不是目录上的文件直接可以进行移动文件的操作.
                if (subparentid != "document")
                {
                    // The walk continues upward, so the method reports true for any ancestor. In
                    // the tree D1 > D2 > S, with target D1 and sub S, the parent of S is D2, which
                    // does not match, and the parent of D2 is D1, which does.
                    return CheckIfParent(item.Id, subparentid);
                }
            }
            return false;
        }

        /// <summary>
        /// Id-only version of the upward walk. It returns true when item is an ancestor of sub, and
        /// stops at false once the top level ("document") is reached.
        /// </summary>
        private bool CheckIfParent(string item, string sub)
        {
            string subparentid = GetParentFolderId(sub);

            if (item == subparentid)
            {
                return true;
            }
            if (subparentid != "document")
            {
                return CheckIfParent(item, subparentid);
            }


            return false;
        }
    }
}
