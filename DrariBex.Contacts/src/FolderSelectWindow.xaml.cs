/*
 * Modal picker for a cloud folder: it binds to a shared static view model, reloads that model's
 * data each time the window loads, and closes with true only when a tree item is selected, or with
 * false on cancel.
 */
using System.Windows;
using DrariBex.Contacts.ViewModel;

namespace DrariBex.Contacts
{
    /// <summary>
    /// 选择云盘文件夹（聊天中的文件、图片"保存到云盘"）
    /// </summary>
    public partial class FolderSelectWindow : Window
    {
        public FolderSelectWindow()
        {
            InitializeComponent();
            DataContext = FolderSelectWindowViewModel.folderSelectWindowVM;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FolderSelectWindowViewModel.folderSelectWindowVM.RefreshData();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (foldertree.SelectedItem == null)
            {
                return;
            }
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
