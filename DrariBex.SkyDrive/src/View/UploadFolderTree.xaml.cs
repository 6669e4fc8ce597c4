/*
 * A tree for choosing an upload target folder: selecting a folder node stores its path in the
 * UploadFolderTreeViewModel, and GetCurrentFolder later asks that view model to resolve the stored
 * path into a folder name and id.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DrariBex.SkyDrive.ViewModel;

namespace DrariBex.SkyDrive.View
{
    /// <summary>
    /// 上传目标文件夹的选择树
    /// </summary>
    public partial class UploadFolderTree : UserControl
    {
        public UploadFolderTree()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 当前选中的文件夹名称和Id
        /// </summary>
        public void GetCurrentFolder(out string strFolderName, out string strFolderId)
        {
            // Both outputs stay null when DataContext holds no UploadFolderTreeViewModel.
            strFolderName = null;
            strFolderId = null;
            UploadFolderTreeViewModel vm = this.DataContext as UploadFolderTreeViewModel;
            if (vm != null)
            {
                vm.GetCurrentFolder(vm.FolderPath, vm.Folders.ToArray(), out strFolderName, out strFolderId);
            }
        }

        private void tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            UploadFolderTreeViewModel vm = this.DataContext as UploadFolderTreeViewModel;
            FolderItemViewModel item = tree.SelectedItem as FolderItemViewModel;
            // A selection that is not a folder item leaves the stored path unchanged.
            if (vm != null && item != null)
            {
                vm.FolderPath = item.FolderPath;
            }
        }
    }
}
