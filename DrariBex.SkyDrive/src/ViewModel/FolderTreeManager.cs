/*
 * Holds one shared, read-only copy of the document folder tree fetched from the server. InitData
 * asks a FensaVioProxy for the folder records and converts the first record into an ItemModel tree
 * through recursive calls to GetFolderInfo. It then gives the root a fixed display name and icon.
 * RefreshRoot fetches the tree again but swaps in only the new root's children, so it needs
 * InitData to have set Root first. The existing root object, its name and its icon are kept.
 */
using System;
using System.Collections.ObjectModel;
using DrariBex.Common.Helper;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;
using DrariBex.SkyDrive.Core;
using DrariBex.Core.FensaVio.Proxy;

namespace DrariBex.SkyDrive.ViewModel
{
    /// <summary>
    /// 客户端树结构文件夹管理对象，用于只读管理文件夹树结构
    /// </summary>
    public class FolderTreeManager
    {
        /// <summary>
        /// 客户端树结构文件管理对象
        /// </summary>
        public static readonly FolderTreeManager Mnger = new FolderTreeManager();

        //树根
        private DrariBex.SkyDrive.Core.ItemModel root;
        /// <summary>
        /// 树根
        /// </summary>
        public DrariBex.SkyDrive.Core.ItemModel Root
        {
            get
            {
                return root;
            }
            set
            {
                root = value;
            }
        }

        /// <summary>
        /// The private constructor means Mnger is the only instance, created once on first use of
        /// the type.
        /// </summary>
        private FolderTreeManager() { }

        /// <summary>
        /// 初始化文件树
        /// </summary>
        public void InitData()
        {
            HttpResult result = null;
            var proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
            UploadFolderRecord[] folders;
            proxy.GetDocumentFolderTree(out result, out folders);
            if (folders != null)
            {
                // Only the first record of the returned array becomes the root; any further
                // top-level records are not used.
                GetFolderInfo(null, folders[0], out root);
                root.Name = "全部文件";
                root.Uri = "/DrariBex.SkyDrive;component/Images2/全部文件.png";
            }
        }

        /// <summary>
        /// 获取文加夹数据
        /// </summary>
        /// <param name="strParentId"></param>
        /// <param name="folder"></param>
        /// <param name="folderlist"></param>
        private void GetFolderInfo(string strParentId, UploadFolderRecord folder, out ItemModel folderlist)
        {
            folderlist = null;
            try
            {
                DateTime now = DateTime.Now;
                // This is the current local time as year/month/day hour:minute:second, without
                // zero padding, so 9 seconds appears as "9". Each node gets the time at which it
                // was built.
                string strData = string.Format("{0}/{1}/{2} {3}:{4}:{5}", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);

                //顶级文件夹
                folderlist = ItemModelFactory.GetFolderModel(folder.id, folder.folderName, strData);

                //子文件夹
                if (folder.children != null && folder.children.Length != 0)
                {
                    folderlist.Children = new ObservableCollection<ItemModel>();
                    foreach (UploadFolderRecord item in folder.children)
                    {
                        ItemModel child = null;
                        // Each child is built by the same method in turn, so the whole depth of
                        // the record tree is copied. A child that comes back null is skipped and
                        // does not stop its siblings.
                        GetFolderInfo(folder.id, item, out child);
                        if (child != null)
                        {
                            folderlist.Children.Add(child);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 刷新文件夹节点
        /// </summary>
        public void RefreshRoot()
        {
            HttpResult result = null;
            var proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
            UploadFolderRecord[] folders;
            proxy.GetDocumentFolderTree(out result,out folders);
            if (folders != null)
            {
                DrariBex.SkyDrive.Core.ItemModel curRoot = null;

                GetFolderInfo(null, folders[0], out curRoot);
                // Only Children is replaced, so anything holding a reference to Root keeps the
                // same object and sees the new subtree.
                Root.Children = curRoot.Children;
            }
        }
    }
}
