/*
 * Builds a tree of document folders for choosing a target folder. The constructor starts a
 * background thread that loads the tree through FensaVioProxy.GetDocumentFolderTree. Each
 * FolderItemViewModel builds its own children from the record's child array, giving every node a
 * backslash-joined FolderPath. A top-level folder named "我的文档" is renamed to "全部文件", which matches
 * the default FolderPath of the tree view model. GetCurrentFolder searches the built nodes
 * depth-first by path to find a folder's name and id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;

namespace DrariBex.SkyDrive.ViewModel
{
    public class UploadFolderTreeViewModel : ViewModelBase
    {

        private ObservableCollection<FolderItemViewModel> folders = new ObservableCollection<FolderItemViewModel>();
        public ObservableCollection<FolderItemViewModel> Folders 
        { 
            get{ return folders;}
            set
            {
                folders=value;
                RaisePropertyChanged("Folders");
            }
        }

        /// <summary>
        /// The default equals the FolderPath that InitData gives the renamed top-level node.
        /// </summary>
        private string strFolderPath="\\全部文件";
        /// <summary>
        /// 当前类文档的记序路径，如\我的音乐\日语，注意，这是选中的文档目录
        /// </summary>
        public string FolderPath
        {
            get { return strFolderPath; }
            set
            {
                strFolderPath = value;
                RaisePropertyChanged("FolderPath");
            }
        }
        public UploadFolderTreeViewModel()
        {
            // Loading starts on construction, so Folders is empty until the worker thread assigns
            // it.
            Initdata();
        }
        public void Initdata()
        {
            System.Threading.Thread th = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    HttpResult result;
                    UploadFolderRecord[] root;
                    FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                    proxy.GetDocumentFolderTree(out result, out root);



                    // Folders is replaced only when an array comes back. Otherwise the initial
                    // empty collection stays.
                    if (root != null)
                    {
                        List<FolderItemViewModel> folders = new List<FolderItemViewModel>();
                        foreach (UploadFolderRecord sf in root)
                        {
                            // Top-level nodes get an empty parent path, so their FolderPath is a
                            // backslash followed by the name.
                            folders.Add(new FolderItemViewModel(sf, ""));
                        }
                        // A new collection is assigned, and PropertyChanged is raised, from the
                        // worker thread.
                        Folders = new ObservableCollection<FolderItemViewModel>(folders);
                    }
                }));
            th.Start();

        }

        /// <summary>
        /// 根据给出的路径获取到文档名称和文档id
        /// </summary>
        /// <param name="strfolderPath"></param>
        /// <param name="folders"></param>
        /// <param name="foldername"></param>
        /// <param name="folderid"></param>
        public void GetCurrentFolder(string strfolderPath, FolderItemViewModel[] folders,out string foldername,out string folderid)
        {
            // Both outputs stay null when nothing matches or folders is null.
            foldername = null;
            folderid = null;
            if (folders != null)
            {
                // Exact path matches on the current level are tried first. If several nodes share
                // the path, the first one wins.
                var res = from item in folders where item.FolderPath == strfolderPath select item;
                if (res != null && res.Count() != 0)
                {
                    foldername = res.ElementAt(0).Name;
                    folderid = res.ElementAt(0).FolderId;
                }
                else
                {
                    // Otherwise each child list is searched in order, and the search stops at the
                    // first subtree that yields a non-blank id. Example: "\A\B" is not found at
                    // the top level, is then found among the children of "\A", and its name and id
                    // are returned.
                    foreach (FolderItemViewModel f in folders)
                    {
                        if (f.Children != null)
                        {
                            GetCurrentFolder(strfolderPath, f.Children.ToArray(), out foldername,out folderid);
                            if (!string.IsNullOrWhiteSpace(folderid))
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    public class FolderItemViewModel : ViewModelBase
    {
        string strName;
        public string Name
        {
            get { return this.strName; }
            set
            {
                strName = value;
                RaisePropertyChanged("Name");
            }
        }
        string strUrl = "/DrariBex.SkyDrive;component/Images2/全部文件.png";
        public string URL
        {
            get { return this.strUrl; }
            set
            {
                strUrl = value; RaisePropertyChanged("URL");
            }
        }
        /// <summary>
        /// 当前类文档的记序路径，如\我的音乐\日语
        /// </summary>
        string folderPath;
        public string FolderPath
        {
            get { return folderPath; }
            set
            {
                folderPath = value;
                RaisePropertyChanged("FolderPath");
            }
        }
        private ObservableCollection<FolderItemViewModel> children = new ObservableCollection<FolderItemViewModel>();
        public ObservableCollection<FolderItemViewModel> Children
        {
            set{ children=value; RaisePropertyChanged("Children");}
            get { return children; }
        }

        /// <summary>
        /// Set only from the record in InitData. With no setter, the id is fixed after
        /// construction.
        /// </summary>
        string strFolderId;
        public string FolderId
        {
            get { return strFolderId; }
        }
        public FolderItemViewModel(UploadFolderRecord folder,string strParentFolderPath)
        {
            InitData(folder,strParentFolderPath);
        }

        /// <summary>
        /// 初始化一个字节点
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="strParentFolderPath">父目录路径</param>
        private void InitData(UploadFolderRecord folder, string strParentFolderPath)
        {
            // A null record leaves Name, FolderPath and FolderId null, and the node has no
            // children.
            if (folder != null)
            {
                Name = folder.folderName;
                strFolderId = folder.id;
                // Example: parent "\我的音乐" and name "日语" give "\我的音乐\日语".
                FolderPath = strParentFolderPath + "\\" + Name;
                // Only a top-level folder named "我的文档" can produce this path. Its name and path
                // both become "全部文件" before its children are built, so their paths start with
                // "\全部文件".
                if (FolderPath == "\\我的文档" && Name == "我的文档")
                {
                    FolderPath = "\\全部文件";
                    Name = "全部文件";
                }
                // Each child's constructor repeats InitData for its own subtree, so the whole tree
                // is built depth-first during construction.
                if (folder.children != null && folder.children.Length > 0)
                {
                    foreach (UploadFolderRecord f in folder.children)
                    {
                        FolderItemViewModel item = new FolderItemViewModel(f, FolderPath);
                        Children.Add(item);
                    }
                }
            }
        }
    }

}
