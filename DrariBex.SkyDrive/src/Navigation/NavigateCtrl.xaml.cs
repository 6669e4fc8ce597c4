/*
 * Code-behind for a folder breadcrumb bar that turns user clicks into calls on the
 * NavigationViewModel found in DataContext. Clicking a crumb, choosing a child folder in the
 * shared "childrenPopup" list, or choosing a recent-history entry each calls NavigateTo and then
 * AddHistory. Once Loaded, the control re-raises the view model's NavigateComplate as its own
 * event. Expand buttons turn their arrow image to 90 degrees when clicked, and back to 0 when the
 * popup closes or the button loses focus.
 */
#region Using Namespace

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;
using DrariBex.SkyDrive.ViewModel;
using DrariBex.SkyDrive.Core;

using System.Windows.Media;
#endregion


namespace DrariBex.SkyDrive.Navigation
{
    /// <summary>
    /// 导航条
    /// </summary>
    public partial class NavigateCtrl : UserControl
    {
        #region Definition
        /// <summary>
        /// Raised with the ItemModel passed by the view model's NavigateComplate, so host code can
        /// react to navigation without holding the view model.
        /// </summary>
        public event Action<ItemModel> NavigateComplate;
        #endregion

        #region Constructor

        public NavigateCtrl()
        {
            InitializeComponent();

            // DataContext is read on Loaded, not here; if it is not a NavigationViewModel at that
            // moment, the relay is not hooked up and NavigateComplate does not fire.
            this.Loaded += NavigateCtrl_Loaded;
        }

        void NavigateCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            NavigationViewModel vm = this.DataContext as NavigationViewModel;
            if (vm != null)
            {
                vm.NavigateComplate += naviVM_NavigateComplate;
            }
        }

        #endregion

        #region 事件

        void naviVM_NavigateComplate(ItemModel obj)
        {
            if (NavigateComplate != null)
            {
                NavigateComplate(obj);
            }
        }

        /// <summary>
        /// 打开最近访问列表
        /// </summary>
        private void rbtnOpHistory_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as NavigationViewModel;
            // The history popup opens only when at least one entry exists, and InitHistoryPath is
            // called before it is shown.
            if (vm != null && vm.Historys != null && vm.Historys.Count > 0)
            {
                vm.InitHistoryPath();
                popHis.Visibility = Visibility.Visible;
                popHis.IsOpen = true;
            }
        }

        /// <summary>
        /// 加载子类文件夹
        /// </summary>
        private void rbtnExp_Click(object sender, RoutedEventArgs e)
        {
            RadButton tmpBtn = sender as RadButton;
            if (tmpBtn == null)
            {
                return;
            }
            // One popup resource serves every expand button and is re-targeted on each click; Tag
            // keeps the button's content so pop_Closed can find the arrow image to turn back.
            var pop = this.FindResource("childrenPopup") as Popup;
            if (pop != null && tmpBtn != null)
            {
                pop.Tag = tmpBtn.Content;
                pop.Closed += pop_Closed;
                ItemModel btnModel = tmpBtn.DataContext as ItemModel;
                if (btnModel != null)
                {
                    // The popup opens only for items with at least one child, but the arrow below
                    // is still rotated whenever the button's content is an Image.
                    if (btnModel.Children != null && btnModel.Children.Count > 0)
                    {
                        pop.PlacementTarget = tmpBtn;
                        pop.DataContext = tmpBtn.DataContext;
                        pop.IsOpen = true;
                    }
                }
            }
            Image img = tmpBtn.Content as Image;
            if (img != null)
            {
                // Rotates the arrow 90 degrees about the point (2.5, 5) in the image's own
                // coordinates; pop_Closed and rbtnExp_LostFocus reset the angle to 0 about the
                // same point.
                img.RenderTransform = new RotateTransform(90, 2.5, 5);
            }
        }

        /// <summary>
        /// 转换箭头方向
        /// </summary>
        void pop_Closed(object sender, EventArgs e)
        {
            (sender as Popup).Closed -= pop_Closed;
            Image img = (sender as Popup).Tag as Image;
            if (img != null)
            {
                img.RenderTransform = new RotateTransform(0, 2.5, 5);
            }
        }

        /// <summary>
        /// 导航到此文件夹
        /// </summary>
        private void rbtnLoadCurrentItem_Click(object sender, RoutedEventArgs e)
        {
            RadButton btn = sender as RadButton;
            NavigationViewModel vm = this.DataContext as NavigationViewModel;
            if (vm != null)
            {
                vm.NavigateTo(btn.DataContext as ItemModel);
                vm.AddHistory();
            }
        }

        /// <summary>
        /// 子文件夹导航条点击选项后，导航到此并收回侧边列表
        /// </summary>
        private void childList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = this.DataContext as NavigationViewModel;
            ListBox lstbox = sender as ListBox;
            if (lstbox != null)
            {
                Popup pop = lstbox.Parent as Popup;
                if (pop != null)
                {
                    // The popup is closed first, even when the selection is not an ItemModel or no
                    // view model is available.
                    pop.IsOpen = false;
                }
                ItemModel model = lstbox.SelectedItem as ItemModel;
                if (model != null && vm != null)
                {
                    vm.NavigateTo(model);
                    vm.AddHistory();
                }
            }
        }

        /// <summary>
        /// 最近访问列表选中后，导航到此，并关闭最近访问列表
        /// </summary>
        private void hisList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = hisList.SelectedItem as ItemModel;
            var vm = this.DataContext as NavigationViewModel;
            if (item != null && vm != null)
            {
                popHis.IsOpen = false;
                // The history entry is not navigated to directly: its Id is looked up with
                // GetModelFromTree under the first root of HorFolderTree, and navigation happens
                // only when that lookup returns an item.
                var itm = vm.GetModelFromTree(item.Id, vm.HorFolderTree[0]);
                if (itm != null)
                {
                    vm.NavigateTo(itm);
                    vm.AddHistory();
                }
            }
        }

        /// <summary>
        /// 转换箭头方向
        /// </summary>
        private void rbtnExp_LostFocus(object sender, RoutedEventArgs e)
        {
            RadButton tmpBtn = sender as RadButton;
            if (tmpBtn == null)
            {
                return;
            }
            Image img = tmpBtn.Content as Image;
            if (img != null)
            {
                img.RenderTransform = new RotateTransform(0, 2.5, 5);
            }
        }
        #endregion
    }
}
