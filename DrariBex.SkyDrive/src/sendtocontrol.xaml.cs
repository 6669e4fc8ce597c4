/*
 * Folder picker for moving the current selection. After Init supplies the MainViewModel, the user
 * picks a target in foldertree, may create a subfolder there, and confirms. Confirmation is
 * refused with a red tip when nothing is picked, when the target is the current folder, or when
 * CheckIfParent flags any selected folder against the target. Otherwise the owner is closed and
 * the selection is cut and pasted into the target.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using DrariBex.Common;
using DrariBex.SkyDrive.ViewModel;
using DrariBex.SkyDrive.Core;

namespace DrariBex.SkyDrive
{
    /// <summary>
    /// SendToControl.xaml 的交互逻辑
    /// </summary>
    public partial class SendToControl : UserControl
    {
        private MainViewModel mainVM;

        public SendToControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be called before the buttons can act, because both handlers skip their work while
        /// mainVM is null.
        /// </summary>
        public void Init(MainViewModel vm)
        {
            mainVM = vm;
            DataContext = mainVM;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.CloseOwner();
        }

        private void btnCreateFolder_Click(object sender, RoutedEventArgs e)
        {
            if (foldertree.SelectedItem == null)
            {
                txtTip.Foreground = new SolidColorBrush(Colors.Red);
                txtTip.Text = "请先选择文件夹";
                return;
            }
            else
            {
                // A valid pick restores the black instruction text, replacing any earlier red
                // error.
                txtTip.Foreground = new SolidColorBrush(Colors.Black);
                txtTip.Text = "选择目标文件夹后点击确定";
            }

            var fold = foldertree.SelectedItem as ItemModel;
            if (fold != null && mainVM != null)
            {
                mainVM.CreateFolder(fold);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (foldertree.SelectedItem == null)
            {
                txtTip.Foreground = new SolidColorBrush(Colors.Red);
                txtTip.Text = "请先选择文件夹";
                return;
            }

            var fold = foldertree.SelectedItem as ItemModel;
            if (fold != null && mainVM != null)
            {
                // Folders are compared by Id, so a different ItemModel instance for the same
                // folder is still refused.
                if (fold.Id == mainVM.OptHeaderVM.CurrentFolder.Id)
                {
                    txtTip.Foreground = new SolidColorBrush(Colors.Red);
                    txtTip.Text = "源文件在目标文件夹相同位置";
                    return;
                }
                var selectfolders = mainVM.DspVM.GetSelectedFolders(mainVM.ViewType);
                if (selectfolders != null && selectfolders.Count > 0)
                {
                    foreach (var item in selectfolders)
                    {
                        if (mainVM.OptTreeVM.CheckIfParent(item, fold))
                        {
                            txtTip.Foreground = new SolidColorBrush(Colors.Red);
                            txtTip.Text = "目标位置在源文件夹的子级中";
                            return;
                        }
                    }
                }

                // CloseOwner runs before the move, and CutFrom is called before PasteTo(fold).
                this.CloseOwner();

                mainVM.CutFrom();
                mainVM.PasteTo(fold);
            }
        }
    }
}
