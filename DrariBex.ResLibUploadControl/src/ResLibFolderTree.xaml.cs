/*
 * Code-behind for the upload-target folder tree. It creates its own ResLibFolderTreeViewModel and
 * starts loading the top level. When loading finishes, it reports the current target path through
 * UserTargetUpdate on the UI thread. Selecting or expanding a node asks the view model for that
 * folder's children. GetCurrentFolder turns the selected node, or the first top-level folder, into
 * a path string and two ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DrariBex.Core.ViewModel;

namespace DrariBex.ResLibUploadControl.ResLib
{
    /// <summary>
    /// 资源库文件夹树：选择上传的目标文件夹
    /// </summary>
    public partial class ResLibFolderTree : UserControl
    {
        public ResLibFolderTree()
        {
            InitializeComponent();
            ResLibFolderTreeViewModel vm = new ResLibFolderTreeViewModel();
            // The handler is attached before LoadFolders starts the background load, so the
            // completion event has a subscriber when it fires.
            vm.FoldersLoaded += new Action(vm_FoldersLoaded);
            this.DataContext = vm;
            vm.LoadFolders();
        }

        /// <summary>
        /// 上传目标更新时（文件夹读取完成），参数为当前目标路径
        /// </summary>
        public event Action<string> UserTargetUpdate;

        private void vm_FoldersLoaded()
        {
            // FoldersLoaded is raised on the loader thread, so the tree is read only after the
            // work is queued onto this control's dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (UserTargetUpdate != null)
                {
                    string target, topFolderId, folderId;
                    GetCurrentFolder(out target, out topFolderId, out folderId);
                    UserTargetUpdate(target);
                }
            }));
        }

        private void radTreeView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((ResLibFolderTreeViewModel)DataContext).LoadChildren(radTreeView1.SelectedItem as FolderModel);
        }

        private void radTreeView1_Expanded(object sender, RoutedEventArgs e)
        {
            // Only a TreeViewItem source is handled. Its data context is the folder whose children
            // are requested; any other source is ignored.
            TreeViewItem item = e.OriginalSource as TreeViewItem;
            if (item != null)
            {
                ((ResLibFolderTreeViewModel)DataContext).LoadChildren(item.DataContext as FolderModel);
            }
        }

        /// <summary>
        /// 当前上传目标：路径（资源库\文件夹…）、所在资源库（顶层文件夹）的Id、文件夹Id；未选中时为第一个资源库
        /// </summary>
        public void GetCurrentFolder(out string strTarget, out string strTopFolderId, out string strFolderId)
        {
            strTarget = null;
            strTopFolderId = null;
            strFolderId = null;
            ResLibFolderTreeViewModel vm = (ResLibFolderTreeViewModel)DataContext;
            // With nothing selected, the first top-level folder becomes the target. With no
            // folders loaded yet, all three outputs stay null.
            FolderModel folder = radTreeView1.SelectedItem as FolderModel ?? vm.Folders.FirstOrDefault();
            List<FolderModel> path = folder == null ? null : vm.GetPath(folder);
            if (path != null)
            {
                // Names are joined with backslashes from the top folder down; for example, Lib,
                // Math and Ch1 give Lib\Math\Ch1. path[0] is that top folder, and its Id is the
                // top id.
                strTarget = string.Join("\\", path.Select(item => item.Name));
                strTopFolderId = path[0].Id;
                strFolderId = folder.Id;
            }
        }
    }
}
