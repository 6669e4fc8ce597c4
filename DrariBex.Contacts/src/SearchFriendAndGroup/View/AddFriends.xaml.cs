/*
 * Runs a single shared window for searching users and groups, adding a found user as a friend, and
 * applying to join a found group. ShowWindow creates the window on first use, or reuses the open
 * one and switches it to the friend or group tab; the Closed handler clears the static reference
 * so the next call builds a new window. Each search checks that the XMPP session has started
 * before passing the text to the friend or group search view model held in DataContext. Scrolling
 * either result list to its end asks the matching view model for the next page.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using DrariBex.Contacts.SearchFriendAndGroup.Model;
using DrariBex.Core.ViewModel;
using DrariBex.Contacts.SearchFriendAndGroup.ViewModel;
using DrariBex.Contacts.SearchFriendAndGroup.View;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.GardaVia;
using DrariBex.Common.TipWindow;

namespace DrariBex.Contacts.SearchFriendAndGroup.View
{
    /// <summary>
    /// AddFriends.xaml 的交互逻辑
    /// </summary>
    public partial class AddFriends : Window
    {
        public static bool Isopen = false;
        /// <summary>
        /// The one live instance. It stays non-null from creation until the window closes, and
        /// ShowWindow uses it to decide whether to build a new window or reuse this one.
        /// </summary>
        public static AddFriends AddFriendsWindow = null;
        /// <summary>
        /// Only the first call creates the window, hooks Closed and picks the tab through InitData.
        /// Later calls keep the existing view model and search results and only switch tabs. Every
        /// call then restores a minimized window, sets the main window as owner and shows it.
        /// </summary>
        public static void ShowWindow(bool bfriend = true)
        {
            if (AddFriendsWindow == null)
            {
                AddFriendsWindow = new AddFriends();
                AddFriendsWindow.Closed += new EventHandler(AddFriendsWindow_Closed);
                AddFriendsWindow.InitData(bfriend);
            }
            else if (bfriend)
            {
                // Passing null arguments works because the tab handlers never read sender or e.
                AddFriendsWindow.bdFriend_MouseLeftButtonDown(null, null);
            }
            else
            {
                AddFriendsWindow.bdGroup_MouseLeftButtonDown(null, null);
            }
            AddFriendsWindow.WindowState = WindowState.Normal;
            AddFriendsWindow.Owner = Application.Current.MainWindow;
            AddFriendsWindow.Show();
        }

        /// <summary>
        /// Unhooks itself, drops the view model and nulls the static field. A closed WPF window
        /// cannot be shown again, so the next ShowWindow call must build a new one.
        /// </summary>
        static void AddFriendsWindow_Closed(object sender, EventArgs e)
        {
            if (AddFriendsWindow != null)
            {
                AddFriendsWindow.Closed -= new EventHandler(AddFriendsWindow_Closed);
                AddFriendsWindow.DataContext = null;
                AddFriendsWindow = null;
            }
        }

        /// <summary>
        /// Private, so instances are only created through ShowWindow, which keeps the
        /// single-instance rule.
        /// </summary>
        private AddFriends()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 初始化指定数据
        /// </summary>
        /// <param name="isfriend"></param>
        public void InitData(bool isfriend)
        {
            // A fresh view model per window. The group search part is given this window through
            // InitOwner before it is bound.
            SearchGroupAndFriendViewModel viewmodel = new SearchGroupAndFriendViewModel();
            viewmodel.SearchGroupVM.InitOwner(this);
            this.DataContext = viewmodel;
            // Sets the same four visibilities as bdFriend_MouseLeftButtonDown (true) or
            // bdGroup_MouseLeftButtonDown (false).
            if (isfriend)
            {
                rectGroup.Visibility = System.Windows.Visibility.Collapsed;
                grdGroup.Visibility = System.Windows.Visibility.Collapsed;
                grdFriend.Visibility = System.Windows.Visibility.Visible;
                rectFriend.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                rectGroup.Visibility = System.Windows.Visibility.Visible;
                grdGroup.Visibility = System.Windows.Visibility.Visible;
                grdFriend.Visibility = System.Windows.Visibility.Collapsed;
                rectFriend.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 鼠标左击拖动窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the state is checked first.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Each result image asks its bound FriendSearchItem to load its header when the image
        /// loads, so headers are fetched only for items whose images are actually created.
        /// </summary>
        private void ImageUri_Loaded(object sender, RoutedEventArgs e)
        {
            Image image = sender as Image;
            if (image != null)
            {
                FriendSearchItem item = image.DataContext as FriendSearchItem;
                if (item != null)
                {
                    item.LoadHeader();
                }
            }
        }

        #region 查找可视树中的子元素
        /// <summary>
        /// Depth-first, pre-order search. It returns the first descendant of type T whose Name
        /// equals name, or the first T at all when name is null or empty. If nothing matches it
        /// returns null. For example, passing lboFinfResult with null returns the first
        /// ScrollViewer inside the list's template.
        /// </summary>
        public T GetChildObject<T>(System.Windows.DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            T grandChild = null;
            for (int i = 0; i <= System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
                if (child is T)
                {
                    T c = (T)child;
                    if (c.Name == name || string.IsNullOrEmpty(name))
                    {
                        return (T)child;
                    }

                }
                // Descends even after a T whose name did not match, so a matching element nested
                // inside another T is still found before the next sibling is checked.
                grandChild = GetChildObject<T>(child, name);
                if (grandChild != null)
                    return grandChild;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 添加好友
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (sender == null)
            {
                return;
            }
            FriendSearchItem item = btn.DataContext as FriendSearchItem;
            if (item == null)
            {
                return;
            }

            // An item already marked as added does nothing further.
            if (item.FriendsAddState == "已添加")
            {
                return;
            }
            // Looks in the current friend list for an entry whose tree id equals the result's Uid.
            // A match only updates the item's label to already added, with no request sent.
            var friends = GardaViaUserManager.GardaViaMnger.GardaViaFriends.Where(friend => friend.TreeItem.id == item.Uid);
            if (friends != null && friends.Count() > 0)
            {
                item.FriendsAddState = "已添加";
                return;
            }
            //进入添加好友界面
            AuthorDataItem friendItem = new AuthorDataItem();
            friendItem.Name = item.Name;
            friendItem.Uid = item.Uid;
            FriendCheckMsgViewModel viewmodel = new FriendCheckMsgViewModel(friendItem);
            AddFriendsToGroup.ShowWindow(this, viewmodel);
        }

        //搜索
        private void rdbSearch_Click(object sender, RoutedEventArgs e)
        {
            // Without a started XMPP session, a modal offline error is shown and no search runs.
            // Unlike the Enter key path, a click searches even when the text is blank.
            if (GardaViaXMPPClient.Client.AgsXmpp.XmppConnectionState != agsXMPP.XmppConnectionState.SessionStarted)
            {
                TipAlert tip = new TipAlert(MessageBoxState.Error, "您目前处于离线状态，不能完成该操作!", Application.Current.MainWindow);
                tip.ShowDialog();
                return;
            }
            SearchGroupAndFriendViewModel viewmodel = this.DataContext as SearchGroupAndFriendViewModel;
            if (viewmodel != null)
            {
                viewmodel.SearchFriendVM.Search(this.txtSearch.Text);
            }
        }
        //搜索回车事件
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Searches only on Enter with non-blank text, and checks the same session state as the
            // button.
            if (e.Key == Key.Enter)
            {
                if (!string.IsNullOrWhiteSpace(this.txtSearch.Text))
                {
                    if (GardaViaXMPPClient.Client.AgsXmpp.XmppConnectionState != agsXMPP.XmppConnectionState.SessionStarted)
                    {
                        TipAlert tip = new TipAlert(MessageBoxState.Error, "您目前处于离线状态，不能完成该操作!", Application.Current.MainWindow);
                        tip.ShowDialog();
                        return;
                    }
                    SearchGroupAndFriendViewModel viewmodel = this.DataContext as SearchGroupAndFriendViewModel;
                    if (viewmodel != null)
                    {
                        viewmodel.SearchFriendVM.Search(this.txtSearch.Text);
                    }
                }
            }

        }



        /// <summary>
        /// 好友搜索结果列表滚动条事件--分页加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lboFinfResult_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Paging: when the list is already at its bottom (VerticalOffset equals
            // ScrollableHeight), the next page is requested. PreviewMouseWheel runs before the
            // wheel moves the list, so the test uses the position before this step. For example,
            // with ScrollableHeight 400 and offset 400 a wheel turn loads more. When the results
            // fit without scrolling, both values are 0, so any wheel turn requests more.
            ScrollViewer _Scroll = null;
            _Scroll = GetChildObject<ScrollViewer>(this.lboFinfResult, null);
            if (_Scroll != null)
            {
                if (_Scroll.VerticalOffset == _Scroll.ScrollableHeight)
                {
                    SearchGroupAndFriendViewModel viewmodel = this.DataContext as SearchGroupAndFriendViewModel;
                    if (viewmodel != null)
                    {
                        viewmodel.SearchFriendVM.SearchEx();
                    }
                }
            }
        }

        /// <summary>
        /// Covers scroll bar drags and clicks, which raise no wheel event, using the same bottom
        /// test.
        /// </summary>
        private void lboFinfResult_Scroll(object sender, ScrollEventArgs e)
        {
            ScrollViewer _Scroll = null;
            _Scroll = GetChildObject<ScrollViewer>(this.lboFinfResult, null);
            if (_Scroll != null)
            {
                if (_Scroll.VerticalOffset == _Scroll.ScrollableHeight)
                {
                    SearchGroupAndFriendViewModel viewmodel = this.DataContext as SearchGroupAndFriendViewModel;
                    if (viewmodel != null)
                    {
                        viewmodel.SearchFriendVM.SearchEx();
                    }
                }
            }
        }

        #region 群相关

        //切换到好友界面
        private void bdFriend_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shows the friend grid and its rect and hides the group pair. It is also called
            // directly by ShowWindow when reusing the window.
            this.grdGroup.Visibility = System.Windows.Visibility.Collapsed;
            this.grdFriend.Visibility = System.Windows.Visibility.Visible;
            this.rectFriend.Visibility = System.Windows.Visibility.Visible;
            this.rectGroup.Visibility = System.Windows.Visibility.Collapsed;
        }
        //切换到群界面
        private void bdGroup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mirror of the friend tab: shows the group grid and rect and hides the friend pair.
            this.grdGroup.Visibility = System.Windows.Visibility.Visible;
            this.grdFriend.Visibility = System.Windows.Visibility.Collapsed;
            this.rectFriend.Visibility = System.Windows.Visibility.Collapsed;
            this.rectGroup.Visibility = System.Windows.Visibility.Visible;
        }
        //搜索回车事件
        private void txtSearchGroup_KeyDown(object sender, KeyEventArgs e)
        {
            // Group search on Enter. It has the same non-blank text and session checks as the
            // friend search, but sends the group box text to the group view model.
            if (e.Key == Key.Enter)
            {
                if (!string.IsNullOrWhiteSpace(this.txtSearchGroup.Text))
                {
                    if (GardaViaXMPPClient.Client.AgsXmpp.XmppConnectionState != agsXMPP.XmppConnectionState.SessionStarted)
                    {
                        TipAlert tip = new TipAlert(MessageBoxState.Error, "您目前处于离线状态，不能完成该操作!", Application.Current.MainWindow);
                        tip.ShowDialog();
                        return;
                    }
                    SearchGroupAndFriendViewModel viewmodel = this.DataContext as SearchGroupAndFriendViewModel;
                    if (viewmodel != null)
                    {
                        viewmodel.SearchGroupVM.Search(this.txtSearchGroup.Text);
                    }
                }
            }

        }
        //搜索点击事件
        private void rbtnSearchGroup_Click(object sender, RoutedEventArgs e)
        {
            // Like the friend search button, a click searches the group text without checking that
            // it is blank.
            if (GardaViaXMPPClient.Client.AgsXmpp.XmppConnectionState != agsXMPP.XmppConnectionState.SessionStarted)
            {
                TipAlert tip = new TipAlert(MessageBoxState.Error, "您目前处于离线状态，不能完成该操作!", Application.Current.MainWindow);
                tip.ShowDialog();
                return;
            }
            SearchGroupAndFriendViewModel viewmodel = this.DataContext as SearchGroupAndFriendViewModel;
            if (viewmodel != null)
            {
                viewmodel.SearchGroupVM.Search(this.txtSearchGroup.Text);
            }
        }

        /// <summary>
        /// 群搜索结果列表滚动条事件--分页加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listGroupResult_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Same bottom-of-list paging as the friend results, applied to the group list and the
            // group view model.
            ScrollViewer _Scroll = null;
            _Scroll = GetChildObject<ScrollViewer>(this.listGroupResult, null);
            if (_Scroll != null)
            {
                if (_Scroll.VerticalOffset == _Scroll.ScrollableHeight)
                {
                    SearchGroupAndFriendViewModel viewmodel = this.DataContext as SearchGroupAndFriendViewModel;
                    if (viewmodel != null)
                    {
                        viewmodel.SearchGroupVM.SearchEx();
                    }
                }
            }
        }

        /// <summary>
        /// Scroll bar counterpart of the group wheel handler, with the same bottom test.
        /// </summary>
        private void listGroupResult_Scroll(object sender, ScrollEventArgs e)
        {
            ScrollViewer _Scroll = null;
            _Scroll = GetChildObject<ScrollViewer>(this.listGroupResult, null);
            if (_Scroll != null)
            {
                if (_Scroll.VerticalOffset == _Scroll.ScrollableHeight)
                {
                    SearchGroupAndFriendViewModel viewmodel = this.DataContext as SearchGroupAndFriendViewModel;
                    if (viewmodel != null)
                    {
                        viewmodel.SearchGroupVM.SearchEx();
                    }
                }
            }
        }
        /// <summary>
        /// 群列表添加群
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnAddGroup_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the group row it belongs to. The apply request goes to
            // the group view model only when both the row and the window's view model are present.
            RadButton btn = sender as RadButton;
            if (btn == null)
            {
                return;
            }
            GroupSearchModel searchGroup = btn.DataContext as GroupSearchModel;
            SearchGroupAndFriendViewModel viewmodel = this.DataContext as SearchGroupAndFriendViewModel;
            if (viewmodel != null && searchGroup != null)
            {
                viewmodel.SearchGroupVM.ApplyAddGroup(searchGroup);
            }
        }

        #endregion
    }
}
