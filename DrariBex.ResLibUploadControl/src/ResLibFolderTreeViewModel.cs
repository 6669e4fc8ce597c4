/*
 * Folder tree for picking an upload target, filled from the server only as needed. LoadFolders
 * fetches the top level on a background thread and then raises FoldersLoaded. LoadChildren fetches
 * one folder's children on demand, at most once per folder, using the loaded set. GetPath searches
 * the loaded tree depth-first and returns the chain of folders from a top-level folder down to the
 * one given.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.ViewModel;

namespace DrariBex.ResLibUploadControl.ResLib
{
    /// <summary>
    /// 资源库文件夹树：顶层为资源库，子文件夹在选中或展开时向服务器读取
    /// </summary>
    public class ResLibFolderTreeViewModel : ViewModelBase
    {
        private ObservableCollection<FolderModel> folders = new ObservableCollection<FolderModel>();
        ///<summary>顶层文件夹</summary>
        public ObservableCollection<FolderModel> Folders
        {
            get
            {
                return folders;
            }

            set
            {
                folders = value;
                RaisePropertyChanged("Folders");
            }
        }

        /// <summary>
        /// 文件夹读取完成时
        /// </summary>
        public event System.Action FoldersLoaded;

        /// <summary>
        /// Holds the folders whose children have already been requested, so a folder that is both
        /// selected and expanded is fetched only once.
        /// </summary>
        private readonly HashSet<FolderModel> loaded = new HashSet<FolderModel>();

        /// <summary>
        /// 读取顶层文件夹
        /// </summary>
        public void LoadFolders()
        {
            Thread thread = new Thread(() =>
            {
                // An empty parent id asks the server for the top level. The whole collection is
                // replaced, which raises the Folders change notification.
                Folders = new ObservableCollection<FolderModel>(GetFolders(""));
                if (FoldersLoaded != null)
                {
                    FoldersLoaded();
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 读取文件夹的子文件夹（每个只读一次）
        /// </summary>
        public void LoadChildren(FolderModel folder)
        {
            // HashSet.Add returns false for a folder already requested, so repeat calls return at
            // once. The folder is marked before its fetch runs, so a second call that arrives
            // while the fetch is still running also returns.
            if (folder == null || !loaded.Add(folder))
            {
                return;
            }

            Thread thread = new Thread(() =>
            {
                // The children are set on the folder object itself, and that is where FindPath
                // later finds them.
                folder.Children = new ObservableCollection<FolderModel>(GetFolders(folder.Id));
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private List<FolderModel> GetFolders(string strParentId)
        {
            ResLibFolderRecord record = null;
            new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).GetResLibFolder(strParentId, out record);
            // A null record or a null data array gives an empty list instead of null, so callers
            // can always build a collection from the result.
            if (record == null || record.data == null)
            {
                return new List<FolderModel>();
            }
            // Only id and name come from the server; the other constructor arguments are fixed
            // values.
            return record.data.Select(item => new FolderModel(item.id, item.name, 0, null, null, false)).ToList();
        }

        /// <summary>
        /// 取文件夹的路径（从顶层文件夹起）
        /// </summary>
        public List<FolderModel> GetPath(FolderModel folder)
        {
            // Top-level folders are tried in order and the first path found is returned. The
            // result is null when the folder is not anywhere in the loaded tree.
            foreach (FolderModel top in folders)
            {
                List<FolderModel> path = FindPath(top, folder);
                if (path != null)
                {
                    return path;
                }
            }
            return null;
        }

        private List<FolderModel> FindPath(FolderModel node, FolderModel folder)
        {
            // == on a class compares references unless FolderModel overloads the operator.
            if (node == folder)
            {
                return new List<FolderModel> { node };
            }
            if (node.Children != null)
            {
                foreach (FolderModel child in node.Children)
                {
                    List<FolderModel> path = FindPath(child, folder);
                    if (path != null)
                    {
                        // Each level puts its own node at the front as the recursion unwinds, so
                        // the list runs from the top folder down, for example Lib, Math, Ch1.
                        path.Insert(0, node);
                        return path;
                    }
                }
            }
            return null;
        }
    }
}
