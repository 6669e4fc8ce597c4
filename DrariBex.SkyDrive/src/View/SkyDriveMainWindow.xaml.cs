/*
 * Connects the header, navigation bar, folder tree and file list controls to the MainViewModel
 * found in DataContext. Child control events become view model calls, most of them ending in
 * RefreshFiles, and sort and view changes are pushed back into both the file list and the
 * navigation menu so the two agree. On load it sets the initial view, starts data loading and can
 * show a first-run dialog.
 */
using System.Windows;
using System.Windows.Controls;
using DrariBex.Common;
using DrariBex.SkyDrive.Core;
using DrariBex.SkyDrive.ViewModel;

namespace DrariBex.SkyDrive.View
{
    /// <summary>
    /// 云盘主窗口：顶部操作栏、导航条、左侧分类与文件夹树、文件列表、传送列表
    /// </summary>
    public partial class SkyDriveMainWindow : Window
    {
        public SkyDriveMainWindow()
        {
            InitializeComponent();

            header.BeginSearch += () => VM.RefreshFiles();
            header.OpenFolderClick += OpenFolder;
            header.filterctrl.FilterChanged += filter => VM.RefreshFiles();
            navigation.ViewTypeChanged += navigation_ViewTypeChanged;
            // The state "coll" hides the folder tree; any other value shows it.
            navigation.ExpandCollChanged += state => optionTree.Visibility = state == "coll" ? Visibility.Collapsed : Visibility.Visible;
            navigation.MenuItemClick += SortChanged;
            allFiles.SortChanged += SortChanged;
            allFiles.OpenFolderClick += OpenFolder;
            optionTree.TreeSelectedChanged += optionTree_TreeSelectedChanged;
            optionTree.OpenFolderAction += OpenFolder;
            optionTree.CreateFolderAction += folder => VM.CreateFolder(folder);
            optionTree.RenameFolderAction += folder => VM.ReName(folder);
            optionTree.DeleteFolderAction += folder => VM.DeleteCMD.Execute(folder);
        }

        /// <summary>
        /// This is null until DataContext holds a MainViewModel, so every handler here relies on
        /// DataContext being set before the events fire.
        /// </summary>
        private MainViewModel VM
        {
            get { return this.DataContext as MainViewModel; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            header.SetDisplayButton();
            allFiles.SetGridViewOrListBoxVisible(VM.ViewType == ViewType.Details);
            // InitData returns at once and loads the tree on a background thread, so the list
            // fills later.
            VM.InitData();
            //首次打开时询问上传后是否显示分享窗口
            if (DrariBex.Core.SkyDriveSetting.skyDriveSettting.IsFirstOpen)
            {
                ShowPopup(new FirstLoginShow());
            }
        }

        /// <summary>
        /// 打开文件夹：导航到该文件夹并记入历史
        /// </summary>
        private void OpenFolder(object folder)
        {
            ItemModel item = folder as ItemModel;
            if (item == null)
            {
                return;
            }
            // Category and search are reset before navigating because RefreshFiles lets a category
            // or search text take precedence over the current folder.
            VM.CurrentSelectedText = "全部文件";
            VM.OptHeaderVM.SearchText = null;
            VM.OptHeaderVM.NavigateTo(item);
            VM.OptHeaderVM.AddHistory();
        }

        private void optionTree_TreeSelectedChanged()
        {
            header.SetDisplayButton();
            allFiles.SetGridViewOrListBoxVisible(VM.ViewType == ViewType.Details);
            VM.OptHeaderVM.SearchText = null;
            VM.RefreshFiles();
        }

        private void navigation_ViewTypeChanged(string type)
        {
            // Only "详细信息" selects the details view; any other text selects the medium view.
            VM.ViewType = type == "详细信息" ? ViewType.Details : ViewType.Medium;
            allFiles.SetGridViewOrListBoxVisible(VM.ViewType == ViewType.Details);
        }

        private void SortChanged(SortBy sortby, SortForward sortfor)
        {
            VM.SortType = sortby;
            VM.SortFor = sortfor;
            // The sort is pushed to both the file list and the navigation menu, so both show it
            // whichever of them raised the change.
            allFiles.SetSortMode(sortby, sortfor);
            navigation.SetMenuChecked(sortby, sortfor);
            VM.RefreshFiles();
        }

        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            ShowPopup(new SkyDriveSettingWnd());
        }

        /// <summary>
        /// 在本窗口居中弹出对话框
        /// </summary>
        private void ShowPopup(UserControl content)
        {
            NormalPopup pop = new NormalPopup();
            pop.Owner = this;
            pop.SizeToContent = SizeToContent.WidthAndHeight;
            pop.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            pop.AddContent(content);
            // ShowDialog blocks until the popup is closed.
            pop.ShowDialog();
        }
    }
}
