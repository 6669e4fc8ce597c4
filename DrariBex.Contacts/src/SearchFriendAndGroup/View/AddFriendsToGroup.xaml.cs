/*
 * Shows a non-modal window that sends a friend application for one search result and then shows
 * the outcome. ShowWindow fills the friendItem and searchItem fields, decides whether the
 * extra-message box is shown, and opens the window. The Add button hands the message text to a
 * worker thread, which logs an event and calls the proxy's ApplyFriend. The outcome is passed back
 * to the UI thread through the dispatcher, which swaps the add panel for the tip panel. The
 * needClose flag set with that outcome decides whether OK closes the window or returns to the
 * form.
 */
namespace DrariBex.Contacts.SearchFriendAndGroup.View
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using DrariBex.Common;
    using DrariBex.Contacts.SearchFriendAndGroup.Model;
    using DrariBex.Contacts.SearchFriendAndGroup.ViewModel;
    using DrariBex.Core;
    using DrariBex.Core.ViewModel;
    using System.Threading;
    using DrariBex.Core.FensaVio.Proxy;
    using System.Windows.Threading;
    using DrariBex.Core.XMessage;
    using DrariBex.Core.Data;

    /// <summary>
    /// AddFriendsToGroup.xaml 的交互逻辑
    /// </summary>
    public partial class AddFriendsToGroup : Window
    {
        /// <summary>
        /// This field is set only by ShowWindow. Its Uid identifies the user applied to, and both
        /// the add and cancel handlers read it, so the window must be opened through ShowWindow.
        /// </summary>
        DrariBex.Core.ViewModel.FriendCheckMsgViewModel friendItem;
        /// <summary>
        /// Search-list entry whose FriendsAddState is updated once the application succeeds.
        /// </summary>
        FriendSearchItem searchItem;

        public AddFriendsToGroup()
        {
            InitializeComponent();
            AddFriendsToGroupViewModel viewModel = new AddFriendsToGroupViewModel(this);
            this.DataContext = viewModel;
        }

        /// <summary>
        /// 打开好友添加窗体
        /// </summary>
        /// <param name="Owner"></param>
        /// <param name="item"></param>
        /// <param name="searchItem"></param>
        public static void ShowWindow(
            Window Owner,
            FriendCheckMsgViewModel item, FriendSearchItem searchItem)
        {
            AddFriendsToGroup addFriendsToGroup = new AddFriendsToGroup();
            addFriendsToGroup.friendItem = item;
            addFriendsToGroup.searchItem = searchItem;

            addFriendsToGroup.WindowState = WindowState.Normal;
            // The additional-message box is visible only when the item's MsgType is
            // CheckDataType.None; for every other type it is collapsed.
            if ((item.MsgType) == CheckDataType.None)
            {
                addFriendsToGroup.txtAdditionalMsg.Visibility = Visibility.Visible;
            }
            else
            {
                addFriendsToGroup.txtAdditionalMsg.Visibility = Visibility.Collapsed;
            }
            
            addFriendsToGroup.Show();
            addFriendsToGroup.Activate();
            addFriendsToGroup.InitInfo(item);
        }

        public void InitInfo(FriendCheckMsgViewModel item)
        {

            if (item.Name != null)
            {
                // The title becomes "Add {name} as friend". With a null Name the title text is
                // left unchanged.
                title.Text = string.Format("添加{0}为好友", item.Name);
            }
            txtAdditionalMsg.Focus();
        }

        private delegate void AddfriendDelegate();

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // The text is read here on the UI thread and passed as the thread argument, because
            // WPF controls cannot be read from the worker thread.
            Thread addfriend = new Thread(new ParameterizedThreadStart(AddfriendMethod));
            addfriend.Start(txtAdditionalMsg.Text);
        }

        private void AddfriendMethod(object obj)
        {
            string msg = obj as string;

            FensaVioProxy xxProxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
            FriendApplyReturn friendApplyReturn = null;

            // BigDataLog
            if (LoggerHelper.BigDataLogger.LoggerInstance.CheckIfNeedLog(LoggerHelper.EventIds.AddFriend))
            {
                // Logging happens before the request, so the AddFriend event is recorded whether
                // or not the application later succeeds.
                string addFriendData = LoggerHelper.BigDataLogger.LoggerInstance.GetAddFriendData(msg);
                LoggerHelper.BigDataLogger.LoggerInstance.DoLog(LoggerHelper.EventIds.AddFriend, LoggerHelper.ModuleIds.ContactModule, addFriendData,
                    this.friendItem.Uid, LoggerHelper.ObjectTypes.UserId, "", "");
            }

            // Both ApplyFriend's bool and the friendApplyReturn out value are checked. A false
            // return, or a true return with a null reply, both lead to the same failure tip.
            if (xxProxy.ApplyFriend(friendItem.Uid, msg, out friendApplyReturn))
            {
                // Handling the result touches controls, so it is queued on the UI dispatcher.
                // BeginInvoke returns at once and the worker thread then ends.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (null != friendApplyReturn)
                        {
                            //添加过该好友，需要提示后直接关闭
                            if (friendApplyReturn.Message.Contains("已经是好友了"))
                            {
                                // This branch runs when the server message contains the phrase
                                // meaning "already friends". A message about this friend is sent
                                // through XMessageManager, and the entry is marked added (已添加)
                                // instead of applied (已申请).
                                XMessageManager.MessageMnger.SendMsg_AddFriendNoOriganization(friendItem);
                                searchItem.FriendsAddState = "已添加";
                            }
                            else
                            {
                                searchItem.FriendsAddState = "已申请";
                            }
                            // Any non-null reply counts as finished, so OK will close the window.
                            needClose = true;
                           
                            //添加好友申请成功
                            this.txtTipMessage.Text = friendApplyReturn.Message;
                            // The tip icon is loaded from a component pack URI in another
                            // assembly. BeginInit and EndInit bracket the UriSource assignment so
                            // the image loads with it set.
                            System.Windows.Media.Imaging.BitmapImage bitmapImage = new BitmapImage();
                            bitmapImage.BeginInit();
                            bitmapImage.UriSource = new Uri("/DrariBex.Common;component/CustomResources/TipWindow/tip1.png", UriKind.RelativeOrAbsolute);
                            bitmapImage.EndInit();
                            this.imgTip.Source = bitmapImage;

                            this.grdAdd.Visibility = Visibility.Collapsed;
                            this.grdTip.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // On failure the window stays open: OK then returns to the add panel
                            // so the user can retry.
                            needClose = false;
                            this.txtTipMessage.Text = "添加好友请求失败，请稍候再试!";
                            this.grdAdd.Visibility = Visibility.Collapsed;
                            this.grdTip.Visibility = Visibility.Visible;
                        }

                    }));
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    needClose = false;
                    this.txtTipMessage.Text = "添加好友请求失败，请稍候再试!";
                    this.grdAdd.Visibility = Visibility.Collapsed;
                    this.grdTip.Visibility = Visibility.Visible;
                }));
            }
        }

        /// <summary>
        /// 检查好友关系
        /// </summary>
        /// <param name="fcmvm"></param>
        /// <returns></returns>
        private static bool CheckFriendState(FriendCheckMsgViewModel fcmvm)
        {
            bool result = true;
            return result;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // BigDataLog
            if (LoggerHelper.BigDataLogger.LoggerInstance.CheckIfNeedLog(LoggerHelper.EventIds.CancelAddFriend))
            {
                // Records a cancel event for the same user id before the window closes.
                LoggerHelper.BigDataLogger.LoggerInstance.DoLog(LoggerHelper.EventIds.CancelAddFriend, LoggerHelper.ModuleIds.ContactModule, "",
                    this.friendItem.Uid, LoggerHelper.ObjectTypes.UserId, "", "");
            }

            this.ShowActivated = false;
            this.Close();

        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.grdTip.Visibility = Visibility.Collapsed;
            this.grdAdd.Visibility = Visibility.Visible;
            // needClose is written only by the dispatched result handler on the UI thread, so
            // reading it here needs no locking. After a failed request the add panel is shown
            // again instead.
            if (needClose)
                this.Close();
        }

        private void grdTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // DragMove runs only while the left button is down; WPF throws if it is called
                // when the button is not pressed.
                this.DragMove();
            }
        }

        private bool needClose;

        private void btnClose_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ShowActivated = false;
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

    }
}
