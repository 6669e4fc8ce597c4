/*
 * A search window for finding people and groups to add. It keeps one shared instance that is shown
 * through ShowWindow, and InitData gives that instance a fresh SearchGroupAndFriendViewModel and
 * picks the friend or group tab. Typing Enter or clicking search sends the text to the view
 * model's friend or group search. Scrolling a result list to its bottom asks for more results. The
 * add buttons either open the friend-request dialog or apply to join a group. Loaded and Closed
 * keep the static IsOpen flag in step with the window's life, so ShowWindow knows whether it can
 * reuse the shared instance.
 */
using Telerik.Windows.Controls;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.Node;
using DrariBex.Core.GardaVia;
using DrariBex.Core.ViewModel;
using DrariBex.CustomizationReourses;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DrariBex.Contacts.SearchFriendAndGroup.Model;
using DrariBex.Common;
using LoggerHelper;
namespace DrariBex.Contacts.SearchFriendAndGroup.View
{
    /// <summary>
    /// AddFriendCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class AddFriendCtrl : Window
    {
        /// <summary>
        /// Set only by the constructor that takes an owner. A window built by the parameterless
        /// constructor, which ShowWindow uses, keeps it null, so InitData then passes null to
        /// InitOwner.
        /// </summary>
        Window Owner = null;

        /// <summary>
        /// The single window reused by ShowWindow. It is replaced whenever IsOpen is false at the
        /// time of the call.
        /// </summary>
        private static AddFriendCtrl addFriendCtrl = null;
        /// <summary>
        /// Becomes true in Window_Loaded and false in Window_Closed, so it is false until the first
        /// Show has loaded the window.
        /// </summary>
        private static bool IsOpen = false;
        XFMessageManager MessageManager = new XFMessageManager();
        public AddFriendCtrl(Window owner)
        {
            InitializeComponent();
            Owner = owner;
        }
        /// <summary>
        /// 消息监听入口
        /// </summary>
        public AddFriendCtrl()
        {
            InitializeComponent();
            // When the school number setting matches this value, the title is changed to the
            // group-adding text and the friend tab header is hidden. Only group search can then be
            // reached by clicking.
            if (SettingsFactory.CurrentSettings.SchoolNo == "hdsyex")
            {
                #region 初始化界面
                //初始化界面
                title.Text = "添加群组";
                bdFriend.Visibility = Visibility.Hidden;
                #endregion

            }
            // Subscribes On_ChangedUser so this window closes itself when a ChangedUser message
            // arrives.
            MessageManager.AddMessage<object>(this, DrariBex.Core.XMessage.XMessageType.ChangedUser, On_ChangedUser);
        }

        /// <summary>
        /// 修改用户信息时候，主动关闭窗口
        /// </summary>
        /// <param name="notifymsg"></param>
        public void On_ChangedUser(object notifymsg)
        {
            this.Close();
        }

        /// <summary>
        /// Reuses the shared window while it is open; otherwise it builds a new one, because a
        /// closed WPF window cannot be shown again. InitData runs on every call, so a reopened or
        /// reactivated window always starts with a new view model and the tab chosen by isfriend.
        /// </summary>
        public static void ShowWindow(bool isfriend)
        {
            if (!IsOpen)
            {
                addFriendCtrl = new AddFriendCtrl();
            }
            addFriendCtrl.InitData(isfriend);
            addFriendCtrl.Show();
            addFriendCtrl.Activate();
        }


        /// <summary>
        /// Lets the user drag the borderless window by its header. DragMove is only called while
        /// the left button is actually down.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        /// <summary>
        /// A new view model is built on each call, which drops any earlier search results. The tab
        /// is chosen by showing one grid and its underline rectangle, hiding the other pair, and
        /// bolding the matching header text.
        /// </summary>
        public void InitData(bool isfriend)
        {
            var usmodel = new SearchGroupAndFriendViewModel();
            usmodel.SearchGroupVM.InitOwner(Owner);
            this.DataContext = usmodel;
            if (isfriend)
            {
                rectGroup.Visibility = Visibility.Hidden;
                grdGroup.Visibility = Visibility.Hidden;
                grdFriend.Visibility = Visibility.Visible;
                rectFriend.Visibility = Visibility.Visible;
                txtFri.FontWeight = FontWeights.Bold;
                txtGrp.FontWeight = FontWeights.Normal;
            }
            else
            {
                rectGroup.Visibility = Visibility.Visible;
                grdGroup.Visibility = Visibility.Visible;
                grdFriend.Visibility = Visibility.Hidden;
                rectFriend.Visibility = Visibility.Hidden;
                txtFri.FontWeight = FontWeights.Normal;
                txtGrp.FontWeight = FontWeights.Bold;
            }
        }

        /// <summary>
        /// Runs as each result image loads, so a friend's avatar is fetched only when its row is
        /// realised. The false argument is what separates this call from the group version below.
        /// </summary>
        private void ImageUri_Loaded(object sender, RoutedEventArgs e)
        {
            Image image = sender as Image;
            if (image != null)
            {
                FriendSearchItem friendSearchItem = image.DataContext as FriendSearchItem;
                if (friendSearchItem != null)
                {
                    friendSearchItem.LoadSearchHeader(false);
                }
            }
        }

        /// <summary>
        /// The group version of the handler above; it asks the group row to load its header with
        /// true.
        /// </summary>
        private void ImageGroupUri_Loaded(object sender, RoutedEventArgs e)
        {
            Image image = sender as Image;
            if (image != null)
            {
                GroupSearchModel sm = image.DataContext as GroupSearchModel;
                if (sm != null)
                {
                    sm.LoadSearchHeader(true);
                }
            }
        }

        /// <summary>
        /// A depth-first search of the visual tree below obj. It returns the first element of type
        /// T whose Name equals name, or the first T of any name when name is null or empty, and
        /// returns null if none is found. For example,
        /// GetChildObject&lt;ScrollViewer&gt;(lboFinfResult, null) returns the first ScrollViewer
        /// inside the list box's template.
        /// </summary>
        public T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            T grandChild = null;

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                // When a node does not match, the loop recurses into that node's children before
                // moving to its next sibling.
                if (child is T && (((T)child).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)child;
                }
                else
                {
                    grandChild = GetChildObject<T>(child, name);
                    if (grandChild != null)
                        return grandChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Handles the add button on a friend result row. Rows whose state already reads "already
        /// added" or "already applied" do nothing.
        /// </summary>
        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            Control control = sender as Button;
            if (sender == null) return;
            FriendSearchItem sbm = control.DataContext as FriendSearchItem;
            if (sbm == null) return;
            if (sbm.FriendsAddState == "已添加" || sbm.FriendsAddState == "已申请") return;

            // If the user is already in the current friend list, the row is only relabelled as
            // added and no request dialog opens.
            IEnumerable<NodeBase> insyetipFriends = from friend in GardaViaUserManager.GardaViaMnger.GardaViaFriends
                                                    where friend.Id == sbm.Uid
                                                    select friend;
            if (insyetipFriends != null && insyetipFriends.Count() != 0)
            {
                sbm.FriendsAddState = "已添加";
                return;
            }

            // Builds the request target from the row's name and uid. The log entry is written
            // before the AddFriendsToGroup dialog opens.
            AuthorDataItem fnUser = new AuthorDataItem();
            fnUser.Name = sbm.Name;
            fnUser.Uid = sbm.Uid;
            FriendCheckMsgViewModel fcmvm = new FriendCheckMsgViewModel(fnUser);
            if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.OpenAddFriendWindow))
            {
                BigDataLogger.LoggerInstance.DoLog(EventIds.OpenAddFriendWindow, ModuleIds.ContactModule, string.Empty, fcmvm.Uid, ObjectTypes.UserId);
            }
            AddFriendsToGroup.ShowWindow(this.GetOwner(), fcmvm, sbm);
        }

        /// <summary>
        /// Unlike the Enter key handler below, the button sends the text even when it is blank.
        /// </summary>
        private void rdbSearch_Click(object sender, RoutedEventArgs e)
        {
            SearchGroupAndFriendViewModel vm = this.DataContext as SearchGroupAndFriendViewModel;
            if (vm != null)
            {
                if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.SearchFriend))
                {
                    string para = BigDataLogger.LoggerInstance.GetSearchData(txtSearch.Text);
                    BigDataLogger.LoggerInstance.DoLog(EventIds.SearchFriend, ModuleIds.ContactModule, para);
                }
                vm.SearchFriendVM.SearchFirstPage(txtSearch.Text);
            }
        }

        /// <summary>
        /// Enter starts a first-page friend search only when the box holds non-whitespace text.
        /// </summary>
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (!string.IsNullOrWhiteSpace(txtSearch.Text))
                {
                    SearchGroupAndFriendViewModel vm = this.DataContext as SearchGroupAndFriendViewModel;
                    if (vm != null)
                    {
                        if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.SearchFriend))
                        {
                            string para = BigDataLogger.LoggerInstance.GetSearchData(txtSearch.Text);
                            BigDataLogger.LoggerInstance.DoLog(EventIds.SearchFriend, ModuleIds.ContactModule, para);
                        }
                        vm.SearchFriendVM.SearchFirstPage(txtSearch.Text);
                    }
                }
            }
        }

        /// <summary>
        /// Friend results are paged. When the list's ScrollViewer is already at its bottom, for
        /// example with a VerticalOffset of 400 and a ScrollableHeight of 400, the next page is
        /// requested. PreviewMouseWheel fires before the wheel moves the view, so each further
        /// wheel turn at the bottom asks again.
        /// </summary>
        private void lboFinfResult_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {

            ScrollViewer childObject = null;
            childObject = GetChildObject<ScrollViewer>(lboFinfResult, null);
            if (childObject != null)
            {
                if (childObject.VerticalOffset == childObject.ScrollableHeight)
                {
                    SearchGroupAndFriendViewModel vm = this.DataContext as SearchGroupAndFriendViewModel;
                    if (vm != null)
                    {
                        if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.SearchNextFriendPage))
                        {
                            BigDataLogger.LoggerInstance.DoLog(EventIds.SearchNextFriendPage, ModuleIds.ContactModule);
                        }
                        vm.SearchFriendVM.SearchNextPage();
                    }
                }
            }

        }

        /// <summary>
        /// Covers scroll-bar dragging with the same bottom-of-list test as the wheel handler, so
        /// both ways of reaching the end load more.
        /// </summary>
        private void lboFinfResult_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            ScrollViewer childObject = null;
            childObject = GetChildObject<ScrollViewer>(lboFinfResult, null);
            if (childObject != null)
            {
                if (childObject.VerticalOffset == childObject.ScrollableHeight)
                {
                    SearchGroupAndFriendViewModel vm = this.DataContext as SearchGroupAndFriendViewModel;
                    if (vm != null)
                    {
                        if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.SearchNextFriendPage))
                        {
                            BigDataLogger.LoggerInstance.DoLog(EventIds.SearchNextFriendPage, ModuleIds.ContactModule);
                        }
                        vm.SearchFriendVM.SearchNextPage();
                    }
                }
            }
        }

        /// <summary>
        /// Switches to the friend tab the same way InitData(true) does.
        /// </summary>
        private void bdFriend_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            grdGroup.Visibility = Visibility.Hidden;
            grdFriend.Visibility = Visibility.Visible;
            rectFriend.Visibility = Visibility.Visible;
            rectGroup.Visibility = Visibility.Hidden;
            txtFri.FontWeight = FontWeights.Bold;
            txtGrp.FontWeight = FontWeights.Normal;
        }

        /// <summary>
        /// Switches to the group tab the same way InitData(false) does.
        /// </summary>
        private void bdGroup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            grdGroup.Visibility = Visibility.Visible;
            grdFriend.Visibility = Visibility.Hidden;
            rectFriend.Visibility = Visibility.Hidden;
            rectGroup.Visibility = Visibility.Visible;
            txtFri.FontWeight = FontWeights.Normal;
            txtGrp.FontWeight = FontWeights.Bold;
        }

        /// <summary>
        /// Enter runs a group search only for non-whitespace text. Unlike the button, it writes no
        /// search log entry.
        /// </summary>
        private void txtSearchGroup_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (!string.IsNullOrWhiteSpace(txtSearchGroup.Text))
                {
                    SearchGroupAndFriendViewModel vm = this.DataContext as SearchGroupAndFriendViewModel;
                    if (vm != null)
                    {
                        vm.SearchGroupVM.Search(txtSearchGroup.Text);
                    }
                }
            }
        }

        private void rbtnSearchGroup_Click(object sender, RoutedEventArgs e)
        {
            SearchGroupAndFriendViewModel vm = this.DataContext as SearchGroupAndFriendViewModel;
            if (vm != null)
            {
                if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.SearchGroup))
                {
                    string para = BigDataLogger.LoggerInstance.GetSearchData(txtSearchGroup.Text);
                    BigDataLogger.LoggerInstance.DoLog(EventIds.SearchGroup, ModuleIds.ContactModule, para);
                }
                vm.SearchGroupVM.Search(txtSearchGroup.Text);
            }
        }

        /// <summary>
        /// Group results also load more when scrolled to the bottom. Here SearchEx on the group
        /// view model is called instead of a next-page method.
        /// </summary>
        private void listGroupResult_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            ScrollViewer childObject = null;
            childObject = GetChildObject<ScrollViewer>(listGroupResult, null);
            if (childObject != null)
            {
                if (childObject.VerticalOffset == childObject.ScrollableHeight)
                {
                    SearchGroupAndFriendViewModel vm = this.DataContext as SearchGroupAndFriendViewModel;
                    if (vm != null)
                    {
                        if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.SearchNextFriendPage))
                        {
                            BigDataLogger.LoggerInstance.DoLog(EventIds.SearchNextFriendPage, ModuleIds.ContactModule);
                        }
                        vm.SearchGroupVM.SearchEx();
                    }
                }
            }

        }

        private void listGroupResult_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            ScrollViewer childObject = null;
            childObject = GetChildObject<ScrollViewer>(listGroupResult, null);
            if (childObject != null)
            {
                if (childObject.VerticalOffset == childObject.ScrollableHeight)
                {
                    SearchGroupAndFriendViewModel vm = this.DataContext as SearchGroupAndFriendViewModel;
                    if (vm != null)
                    {
                        if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.SearchNextFriendPage))
                        {
                            BigDataLogger.LoggerInstance.DoLog(EventIds.SearchNextFriendPage, ModuleIds.ContactModule);
                        }
                        vm.SearchGroupVM.SearchEx();
                    }
                }
            }
        }

        /// <summary>
        /// Applies to join the group bound to the clicked row. Both the row model and the window's
        /// view model must be present.
        /// </summary>
        private void rbtnAddGroup_Click(object sender, RoutedEventArgs e)
        {
            RadButton control = sender as RadButton;
            if (control == null) return;
            GroupSearchModel sbm = control.DataContext as GroupSearchModel;
            SearchGroupAndFriendViewModel vm = this.DataContext as SearchGroupAndFriendViewModel;
            if (vm != null && sbm != null)
            {
                if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.RequestGroup))
                {
                    BigDataLogger.LoggerInstance.DoLog(EventIds.RequestGroup, ModuleIds.ContactModule);
                }
                vm.SearchGroupVM.ApplyAddGroup(sbm);
            }

        }

        /// <summary>
        /// The IsLoaded check skips visibility changes that happen before the window has loaded.
        /// After that, each switch to the friend tab is logged.
        /// </summary>
        private void grdFriend_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsLoaded && grdFriend.IsVisible)
            {
                if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.OpenFriendSearchList))
                {
                    BigDataLogger.LoggerInstance.DoLog(EventIds.OpenFriendSearchList, ModuleIds.ContactModule);
                }
            }
        }

        /// <summary>
        /// The group-tab counterpart of the handler above.
        /// </summary>
        private void grdGroup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsLoaded && grdGroup.IsVisible)
            {
                if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.OpenGroupSearchList))
                {
                    BigDataLogger.LoggerInstance.DoLog(EventIds.OpenGroupSearchList, ModuleIds.ContactModule);
                }
            }
        }

        private void btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Marks the shared window as live so that later ShowWindow calls reuse it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            IsOpen = true;
        }

        /// <summary>
        /// Clearing the flag makes the next ShowWindow build a new window.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            IsOpen = false;
        }
    }


}
