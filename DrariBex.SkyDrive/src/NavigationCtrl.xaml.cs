/*
 * A toolbar control that switches the view mode and the folder tree pane, shows and reports sort
 * choices, and drives folder navigation. Button and menu handlers update the control's own
 * visuals, then raise ViewTypeChanged, ExpandCollChanged or MenuItemClick for the host to act on.
 * The navigation buttons call OptHeaderVM on the MainViewModel taken from DataContext. The public
 * Set methods let the host push sort checks, the view icon and share-user visibility back in
 * without raising this control's events. The Tag strings on btnViewType and btnCollTree hold the
 * current mode between clicks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrariBex.Common;
using DrariBex.SkyDrive.Navigation;
using DrariBex.SkyDrive.Core;
using Telerik.Windows;
using Telerik.Windows.Controls;
using DrariBex.SkyDrive.ViewModel;

namespace DrariBex.SkyDrive {
    /// <summary>
    /// NavigationCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class NavigationCtrl : UserControl {
        /// <summary>
        /// 视图改变
        /// </summary>
        public event Action<string> ViewTypeChanged;

        /// <summary>
        /// 折叠或展开目录结构视图
        /// </summary>
        public event Action<string> ExpandCollChanged;

        // 菜单变化
        public event Action<SortBy, SortForward> MenuItemClick;
        
        // 导航完成
        public event Action<ItemModel> NavigateComplate;

        /// <summary>
        /// navi is a child navigation control, and its completion event is relayed outward through
        /// NavigateComplate.
        /// </summary>
        public NavigationCtrl() {
            InitializeComponent();
            navi.NavigateComplate += navi_NavigateComplate;
        }

        void navi_NavigateComplate(ItemModel obj) {
            // Null items are dropped, so subscribers never receive a null item.
            if (obj == null) {
                return;
            }
            if (NavigateComplate != null) {
                NavigateComplate(obj);
            }
        }

        /// <summary>
        /// 查看模式改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnViewType_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            ThreeStateButton btn = sender as ThreeStateButton;
            if (btn != null) {
                // Tag holds the current mode, and a null Tag counts as details. The first click
                // therefore switches to the large-icon mode. The raised event carries the new
                // mode's Tag string, not a ViewType.
                string strType = btn.Tag == null ? "详细信息" : btn.Tag.ToString();
                if (strType == "详细信息" || strType == null) {
                    strType = "大图标";
                    SetViewTypeMenuChecked(ViewType.Medium);
                }
                else {
                    strType = "详细信息";
                    SetViewTypeMenuChecked(ViewType.Details);
                }
                if (ViewTypeChanged != null) {
                    ViewTypeChanged(strType);
                }
            }
        }

        /// <summary>
        /// 左侧目录折叠或展开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCollTree_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // Tag alternates between "expanded" and "coll". A null or unknown Tag is treated as
            // collapsed, so the first click expands. Each state loads its own three icon images,
            // and the event passes the new Tag value.
            if (btnCollTree.Tag != null && btnCollTree.Tag.ToString() == "expanded") {//收起导航栏
                btnCollTree.Tag = "coll";
                btnCollTree.State1Source = "/DrariBex.SkyDrive;component/Res/显示侧边导航栏.png";
                btnCollTree.State2Source = "/DrariBex.SkyDrive;component/Res/显示侧边导航栏_h.png";
                btnCollTree.State3Source = "/DrariBex.SkyDrive;component/Res/显示侧边导航栏.png";
            }
            else {//打开导航栏
                btnCollTree.Tag = "expanded";
                btnCollTree.State1Source = "/DrariBex.SkyDrive;component/Res/隐藏侧边导航栏.png";
                btnCollTree.State2Source = "/DrariBex.SkyDrive;component/Res/隐藏侧边导航栏_h.png";
                btnCollTree.State3Source = "/DrariBex.SkyDrive;component/Res/隐藏侧边导航栏.png";
            }
            if (ExpandCollChanged != null) {
                ExpandCollChanged(btnCollTree.Tag.ToString());
            }
        }

        /// <summary>
        /// 菜单点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SortMenu_ItemClick(object sender, RadRoutedEventArgs e) {
            // Starts from the view model's current field and direction. Clicking a field item
            // keeps the direction, and clicking a direction item keeps the field. Example: with
            // Time and Down, clicking the ascending item raises (Time, Up). Headers are matched by
            // their displayed text, and an unmatched header falls to default and raises the
            // current pair unchanged.
            MainViewModel mainVM = this.DataContext as MainViewModel;
            RadMenuItem radMenu = e.OriginalSource as RadMenuItem;
			//Get current sort type.
			SortBy sortType = mainVM.SortType;
			//Get current sort
			SortForward sortOrder = mainVM.SortFor;
            switch (radMenu.Header.ToString()) {
                case "按名称排序":
                    menuName.IsChecked = true;
                    menuTime.IsChecked = false;
                    menuSize.IsChecked = false;
                    menuType.IsChecked = false;
                    menuShareUser.IsChecked = false;
					sortType = SortBy.Name;
                    break;
                case "按时间排序":
                    menuTime.IsChecked = true;
                    menuSize.IsChecked = false;
                    menuType.IsChecked = false;
                    menuName.IsChecked = false;
                    menuShareUser.IsChecked = false;
					sortType = SortBy.Time;
                    break;
                case "按大小排序":
                    menuSize.IsChecked = true;
                    menuTime.IsChecked = false;
                    menuType.IsChecked = false;
                    menuName.IsChecked = false;
                    menuShareUser.IsChecked = false;
					sortType = SortBy.Size;
                    break;
                case "按类型排序":
                    menuType.IsChecked = true;
                    menuTime.IsChecked = false;
                    menuSize.IsChecked = false;
                    menuName.IsChecked = false;
                    menuShareUser.IsChecked = false;
					sortType = SortBy.Type;
                    break;
                case "按分享人排序":
                    menuShareUser.IsChecked = true;
                    menuTime.IsChecked = false;
                    menuSize.IsChecked = false;
                    menuName.IsChecked = false;
                    menuType.IsChecked = false;
					sortType = SortBy.ShareUser;
                    break;
                case "递增":
                    menuUp.IsChecked = true;
                    menuDown.IsChecked = false;
					sortOrder = SortForward.Up;
                    break;
                case "递减":
                    menuDown.IsChecked = true;
                    menuUp.IsChecked = false;
					sortOrder = SortForward.Down;
                    break;
                default:
                    break;
            }
			// Raised on every click, including clicks on headers that matched no case.
			if(MenuItemClick != null){
				MenuItemClick(sortType, sortOrder);
			}
        }

		/// <summary>
		/// Set right menu checked status
		/// </summary>
		/// <param name="sortby"></param>
		/// <param name="sortfor"></param>
        public void SetMenuChecked(SortBy sortby,SortForward sortfor) {
            // Everything is cleared first, so at most one field item and exactly one direction
            // item end up checked. Any SortForward other than Down checks Up, and a SortBy outside
            // the five listed leaves no field item checked.
            menuName.IsChecked = false;
            menuSize.IsChecked = false;
            menuTime.IsChecked = false;
            menuType.IsChecked = false;
            menuShareUser.IsChecked = false;
            menuUp.IsChecked = false;
            menuDown.IsChecked = false;
            if (sortfor == SortForward.Down) {
                menuDown.IsChecked = true;
            }
            else {
                menuUp.IsChecked = true;
            }

            if (sortby == SortBy.Name) {
                menuName.IsChecked = true;
            }
            else if (sortby == SortBy.Size) {
                menuSize.IsChecked = true;
            }
            else if (sortby == SortBy.Time) {
                menuTime.IsChecked = true;
            }
            else if (sortby == SortBy.Type) {
                menuType.IsChecked = true;
            }
            else if (sortby == SortBy.ShareUser) {
                menuShareUser.IsChecked = true;
            }
        }

        /// <summary>
        /// The Tag set here is what btnViewType_MouseLeftButtonUp reads on the next click, so a
        /// host call keeps the toggle in step. Any value other than Details gets the large-icon
        /// images and Tag.
        /// </summary>
        public void SetViewTypeMenuChecked(ViewType viewtype) {
            if (viewtype == ViewType.Details) {
                btnViewType.State1Source = "/DrariBex.SkyDrive;component/Res/详细信息.png";
                btnViewType.State2Source = "/DrariBex.SkyDrive;component/Res/详细信息_h.png";
                btnViewType.State3Source = "/DrariBex.SkyDrive;component/Res/详细信息.png";
                btnViewType.Tag = "详细信息";
            }
            else {
                btnViewType.State1Source = "/DrariBex.SkyDrive;component/Res/大图标.png";
                btnViewType.State2Source = "/DrariBex.SkyDrive;component/Res/大图标_h.png";
                btnViewType.State3Source = "/DrariBex.SkyDrive;component/Res/大图标.png";
                btnViewType.Tag = "大图标";
            }
        }

        public void SetMenuShareUserVisible(bool isVisible) {
            if (isVisible) {
                // Collapsed, not Hidden, so the menu takes no space when the item is hidden.
                menuShareUser.Visibility = Visibility.Visible;
            }
            else {
                menuShareUser.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 切换CurrentItem
        /// </summary>
        /// <param name="currentItem"></param>
        public void SetCurrentItem(object currentItem) {
            // An argument that is not an ItemModel becomes null through "as" and is passed to
            // NavigateTo as null. Each navigation is followed by a history entry.
            MainViewModel mainvm = this.DataContext as MainViewModel;
            if (mainvm != null) {
                mainvm.OptHeaderVM.NavigateTo(currentItem as ItemModel);
                mainvm.OptHeaderVM.AddHistory();
            }
        }

		/// <summary>
		/// Set current item to root folder.
		/// </summary>
		/// <returns>
		/// Is item set successfully.
		/// </returns>
        public bool SetCurrentItemToRoot() {
            // The root is taken as the first entry of HorFolderTree. The method returns true even
            // when nothing was navigated, such as when there is no view model or the tree is
            // empty.
            var mainVM = this.DataContext as MainViewModel;
            if (mainVM != null && mainVM.OptHeaderVM.HorFolderTree != null && mainVM.OptHeaderVM.HorFolderTree.Count > 0) {
                mainVM.OptHeaderVM.NavigateTo(mainVM.OptHeaderVM.HorFolderTree[0]);
                mainVM.OptHeaderVM.AddHistory();
            }
            return true;
        }

        private void btnLeft_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // Back and forward do nothing when DataContext is not a MainViewModel.
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm == null) {
                return;
            }
            vm.OptHeaderVM.GoBack();
        }

        private void btnRight_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm == null) {
                return;
            }
            vm.OptHeaderVM.GoAhead();
        }

        private void btnUp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm != null) {
                vm.OptHeaderVM.GoUp();
            }
        }

        private void btnRef_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm != null) {
                // Refresh navigates to CurrentFolder again without calling AddHistory, so unlike
                // SetCurrentItem it adds no history entry.
                vm.OptHeaderVM.NavigateTo(vm.OptHeaderVM.CurrentFolder);
            }
        }
    }
}
