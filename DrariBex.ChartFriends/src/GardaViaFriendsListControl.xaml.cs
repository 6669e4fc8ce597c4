/*
 * Shows the friend tree and handles incoming friend system messages. When the IM passway is
 * GardaVia, it listens to XMPP messages and keeps only bodies whose JSON sysType is a known friend
 * event. It drops repeats by their "cb" id, builds an IM.RawMessage from each one and hands it to
 * the UI dispatcher, where FriendMessageMethod updates the tree, notifications, identity counts
 * and history. Menu, double-click and button handlers open chats, history or profiles and delete
 * friends. Deleting and refreshing the friend tree run on worker threads that post their UI work
 * back through a dispatcher.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DrariBex.Core;
using DrariBex.ChartFriends.ViewModel;
using System.Threading;
using DrariBex.Core.XMessage;
using DrariBex.SysMenu.ViewModel;
using DrariBex.Core.Node;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;
using DrariBex.Common.TipWindow;
using DrariBex.Core.Data;
using DrariBex.Contacts.ViewModel;
using Telerik.Windows.Controls;
using agsXMPP.protocol.client;
using DrariBex.Common.Helper;
using DrariBex.Common;
using DrariBex.Core.Helpers;
using IM = DrariBex.Core.IM;

#endregion using

namespace DrariBex.ChartFriends
{
    /// <summary>
    /// GardaViaFriendsListControl.xaml 的交互逻辑
    /// </summary>
    public partial class GardaViaFriendsListControl : UserControl
    {
        #region 用于处理重复信息

        /// <summary>
        /// Static, so the lock and the history list are shared by every instance of this control,
        /// and a message seen by one instance counts as a repeat for all of them.
        /// </summary>
        static public object historyMessageLocker = new object();
        static public List<Message> historyMessageList = new List<Message>();

        /// <summary>
        /// 过滤重复推送信息
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool FilterRepeatMsg(Message msg, out string strId)
        {
            // strId stays null unless the message carries a "cb" element with a non-null
            // namespace, so callers get the id only for messages that can be checked for repeats.
            strId = null;
            string strid = null;
            if (msg.HasTag("cb"))
            {
                strid = msg.SelectSingleElement("cb").Namespace;
                if (strid != null)
                {
                    try
                    {
                        System.Threading.Monitor.Enter(historyMessageLocker);
                        strId = strid;
                        // A message is a repeat when any stored message has a "cb" element with
                        // the same namespace. The lock covers only this lookup, not the trimming
                        // and adding below.
                        var ret = historyMessageList.Where(MessageItem => MessageItem.HasTag("cb") && MessageItem.SelectSingleElement("cb").Namespace == strid);
                        if (ret != null && ret.Count() != 0)
                        {
                            return false;
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(historyMessageLocker);
                    }
                }
            }

            // Trims the oldest entry before adding. A list of 501 drops to 500 and goes back to
            // 501, so the history holds at most 501 messages. Messages without a "cb" id are
            // stored too but never match as repeats.
            if (historyMessageList.Count>500)
            {
                historyMessageList.RemoveAt(0);
            }
            historyMessageList.Add(msg);

            return true;
        }

        #endregion

        /// <summary>
        /// Dispatcher.BeginInvoke takes a Delegate plus an argument array, so this typed delegate
        /// wraps FriendMessageMethod for the UI-thread call.
        /// </summary>
        private delegate void FriendMessageDelegate(IM.RawMessage msg);

        public GardaViaFriendsListControl()
        {
            InitializeComponent();

            // Binds to the shared static friends view model, so every instance of this control
            // shows and changes the same friend list.
            this.DataContext = ZenreRenFriendViewModel.FriendsViewModel;

            if (IMSelector.Instance.isIM == IMPassway.GardaVia)
            {
                // Subscribes only when the active IM passway is GardaVia. With any other passway,
                // friend messages reach this control only through IM_OnMessage.
                GardaViaXMPPClient.Client.AgsXmpp.OnMessage += new agsXMPP.protocol.client.MessageHandler(AgsXmpp_OnMessage);
            }

            // Registers a handler on this control's own XFMessageManager. The field initializer
            // has already created it, because field initializers run before the constructor body.
            MessageManager.AddMessage<object>(this, XMessageType.AddFriendNoOriganization, AddFriendNoOriganization);
        }

        private void Rectangle_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private XFMessageManager MessageManager = new XFMessageManager();
        #region 业务逻辑接口 ||

        public IM.RawMessage GetRawMessage(Message msg)
        {
            // The result's UUID matches the id FilterRepeatMsg checks: the "cb" namespace when
            // present, otherwise the XMPP message Id.
            IM.RawMessage rawMsg = new IM.RawMessage();

            rawMsg.From = msg.From;
            rawMsg.To = msg.To;
            rawMsg.UUID = msg.HasTag("cb") ? msg.SelectSingleElement("cb").Namespace : msg.Id;
            rawMsg.Body = msg.Body;

            // Defaults to the current server time and is replaced only when the message has an
            // "st" element.
            rawMsg.GetTime = ServerTimer.Timer.CurrentTime;

            if (msg.HasTag("st")) //获取到的是北京时间 
            {
                // The "st" value is read at fixed positions: year 0-3, month 5-6, day 8-9, hour
                // 11-12, minute 14-15, second 17-18, milliseconds 20-22. It needs at least 23
                // characters. A shorter value or non-digits at these positions makes Substring or
                // int.Parse throw.
                var stValue = msg.SelectSingleElement("st").Namespace;

                int year = int.Parse(stValue.Substring(0, 4));
                int mon = int.Parse(stValue.Substring(5, 2));
                int day = int.Parse(stValue.Substring(8, 2));
                int hour = int.Parse(stValue.Substring(11, 2));
                int min = int.Parse(stValue.Substring(14, 2));
                int second = int.Parse(stValue.Substring(17, 2));
                int millSec = int.Parse(stValue.Substring(20, 3));

                // Eight hours are added to the parsed value before it becomes the message time.
                rawMsg.GetTime = new DateTime(year, mon, day, hour, min, second, millSec).AddHours(8);
            }

            // Records whether the stanza has a "delay" element.
            rawMsg.HasDelay = msg.HasTag("delay");

            return rawMsg;
        }

        #endregion

        #region 收到好友系统消息
        public void AgsXmpp_OnMessage(object sender, Message msg)
        {
            //确认推送消息是否为好友系统消息
            try
            {
                // Raised from the XMPP client. Messages without a body are ignored.
                if (msg == null || msg.Body == null)
                {
                    return;
                }
                // A body containing all three of the marker sequences "[$#", "[#$#]" and "#$]" is
                // skipped before any JSON parsing.
                if ((msg.Body.Contains("[$#") && msg.Body.Contains("[#$#]") && msg.Body.Contains("#$]")))
                {
                    return;
                }

                // Only the five listed sysType values pass. A body that fails to parse, or parses
                // to null, throws here and is dropped by the catch below, so plain chat text never
                // goes further.
                var ret = JsonHelper.FromJson<GardaViaMsgRecord>(msg.Body);
                if (ret.sysType != "applyFail" && ret.sysType != "applySuccess" && ret.sysType != "newApply" && ret.sysType != "none" && ret.sysType!="friendRemove")
                {
                    return;
                }
            }
            catch
            {
                return;
            }
            //对消息进行过滤
            string id = null;
            // The repeat check runs after the type filter, so only friend system messages enter
            // the shared history list.
            if (!FilterRepeatMsg(msg, out id))
            {
                return;
            }

            //处理好友系统信息
            if (msg.Body != null)
            {
                var friendMsg = GetRawMessage(msg);
                FriendMessageDelegate del = new FriendMessageDelegate(FriendMessageMethod);
                // The XMPP event is not raised on the UI thread, so the handling is queued on this
                // control's dispatcher and this method returns at once.
                this.Dispatcher.BeginInvoke(del, new object[] { friendMsg });
            }
           
        }

        /// <summary>
        /// Queues an already-built RawMessage for UI-thread handling. This path skips the sysType
        /// filter and the repeat check, and FriendMessageMethod does its own type dispatch.
        /// </summary>
        public void IM_OnMessage(IM.RawMessage msg)
        {
            FriendMessageDelegate del = new FriendMessageDelegate(FriendMessageMethod);
            this.Dispatcher.BeginInvoke(del, new object[] { msg });
        }

        private void FriendMessageMethod(IM.RawMessage msg)
        {
            try
            {
                var body = msg.Body;
                // Group messages are left to other handlers, even though they may share this
                // message path.
                if (GardaViaMsgTypeHelper.IsGroupMsg(body))
                {
                    return;
                }

                FriendXmppMessage fMsg = JsonHelper.FromJson<FriendXmppMessage>(body);
                if (fMsg != null)
                {
                    // A failed application ("applyFail") needs no action here.
                    if (fMsg.SysType == "applyFail")
                    {

                    }
                    else if (fMsg.SysType == "applySuccess")
                    {
                        UserNode user = null;

                        //筛选只有接受方才会触发该种信息
                        XMessageManager.MessageMnger.SendMsg_AddFriendNoOriganization(fMsg);

                        // The peer is looked up by the bare JID built from the extras' imUserId
                        // and by the extras' UName. No notice is shown when no user is found.
                        user = GardaViaUserManager.GardaViaMnger.GetImUser(XFMainConfig.GetJid(fMsg.Extras.imUserId).Bare, fMsg.Extras.UName);

                        if (user != null)
                        {
                            // Moves the server clock forward to the message time when the message
                            // is newer, so the notice is never stamped earlier than its message.
                            // The clock is never moved back.
                            if (ServerTimer.Timer.CurrentTime < msg.GetTime)
                            {
                                ServerTimer.Timer.CurrentTime = msg.GetTime;
                            }

                            XMessageManager.MessageMnger.SendMsg_ShowFriendNotice(user, ServerTimer.Timer.CurrentTime, 
                                new GardaViaMsgRecord { sysType = "notice", msg = fMsg.msg });
                        }
                    }
                    else if (fMsg.SysType == "newApply")
                    {
                        string userId = "";
                        // With several identities, the target identity is the slaveMap key whose
                        // value equals this login's imUserId. Without a slaveMap it falls back to
                        // the login's own userId. With a single identity, userId stays empty.
                        if (GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.isMultipleIdentities)
                        {
                            //聊天信息
                            if (fMsg.Extras != null && fMsg.Extras.slaveMap != null)
                            {
                                foreach (var item in fMsg.Extras.slaveMap)
                                {
                                    if (item.Value == GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId)
                                    {
                                        userId = item.Key;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                userId = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId;
                            }
                        }

                        // Applications for the logged-in identity, or for any application when
                        // there is a single identity, go to the tray notification list. Otherwise,
                        // including when no slaveMap entry matched, only the other-identity
                        // counters change.
                        if (userId == GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId || GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.isMultipleIdentities == false)
                        {
                            NotifyIconViewModel.NotifyVM.AddCheckMessage(fMsg.msg, false);
                        }
                        else
                        {
                            // Each identity entry whose UserId matches gets one more message, and
                            // the total sums every entry after the increment. For example, counts
                            // 2 and 0 with the message for the second give 2 and 1, and the
                            // message sent is "3;" followed by the text.
                            int totalMsgCount = 0;
                            foreach (var item in OtherIdentifyViewModel.OtherIdentifyVM.IdentifyMsgList)
                            {
                                if (item.UserId == userId)
                                {
                                    item.MsgCount++;
                                }

                                totalMsgCount += item.MsgCount;
                            }

                            //将消息数量存储下来
                            DataBaseManager.SetSettingByKey("Identity_Count", JsonHelper.ToJson(OtherIdentifyViewModel.OtherIdentifyVM.IdentifyMsgList));
                            XMessageManager.MessageMnger.SendMsg_AddIdentityCount(totalMsgCount + ";" + fMsg.msg);
                        }

                        // A history record is written only with several identities and a resolved
                        // userId, filed under that identity. R is set to -1 and the time comes
                        // from the message's GetTime.
                        if (GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.isMultipleIdentities && !string.IsNullOrWhiteSpace(userId))
                        {
                            DT_MessageHistoryRecord record = new DT_MessageHistoryRecord();
                            record.ToUserBare = userId;
                            record.Message = fMsg.msg;
                            record.Msg = msg.Body;
                            record.UUID = msg.UUID;
                            record.R = -1;
                            record.ReceivedTimestamp = DateTimeConverterHelper.DataBaseTimeFormate(msg.GetTime);

                            DataBaseManager.AddHistoryRecordToQueue(DataType.FriendSystem, record);
                        }
                    }
                    else if (fMsg.SysType == "friendRemove")
                    {
                        //在好友树中将指定用户删除
                        var friend = ZenreRenFriendViewModel.FriendsViewModel.FriendList.Where(item => item.Id == fMsg.Extras.Uid);
                        if (friend != null && friend.Count() != 0)
                        {
                            // The lazy Where is copied into a new list before removal. Removing
                            // from FriendList while enumerating a query over it would change the
                            // collection during enumeration.
                            foreach (var item in new List<NodeBase>(friend))
                            {
                                ZenreRenFriendViewModel.FriendsViewModel.RemoveFriendFromList(item);
                            }

                            //从本地user中删除对应的信息
                            if (GardaViaUserManager.GardaViaMnger.GetUser(XFMainConfig.GetJid(fMsg.Extras.Uid).Bare) == null)
                            {
                                //从弹窗中移除该用户
                                var curNotifyDatas = NotifyIconViewModel.NotifyVM.MsgItems.Where(itemmsg => itemmsg.UserId == XFMainConfig.GetJid(fMsg.Extras.Uid).Bare);

                                if (curNotifyDatas != null && curNotifyDatas.Count() != 0)
                                {
                                    // Only the first notification for the user is removed, and the
                                    // popup closes once no notifications remain.
                                    NotifyIconViewModel.NotifyVM.MsgItems.Remove(curNotifyDatas.ElementAt(0));

                                    if (NotifyIconViewModel.NotifyVM.MsgItems.Count == 0)
                                    {
                                        NotifyIconViewModel.NotifyVM.pop.IsOpen = false;
                                    }
                                }

                                //删除当前聊天列表中的指定聊天信息
                                CurrentContactViewModel.CurrentContactVM.RemoveCurrentContacts(XFMainConfig.GetJid(fMsg.Extras.Uid).Bare, ContactType.GardaViaPerson, true);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        #endregion

        #region 邀请好友
        private void btnAddFriend_Click(object sender, RoutedEventArgs e)
        {

        }

        #endregion

        private void ContextMenu_Click(object sender, RoutedEventArgs e)
        {

            // Menu items are told apart by their header text, so a change to a header in the XAML
            // must be matched by the strings below.
            MenuItem mi = e.OriginalSource as MenuItem;
            var friend = friendstreelist.SelectedItem as NodeBase;
            if (friend != null && mi != null)
            {
                // 在此响应菜单项的事件操作
                var menuString = mi.Header.ToString();
                // Header text "发送消息" opens a chat with the selected friend.
                if (menuString == "发送消息")
                {
                    XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(friend);
                }
                else if (menuString == "查看历史")
                {
                    // Header text "查看历史" opens the chat history between the logged-in user name
                    // and the friend's bare JID.
                    ChartHistroyFactoryForGardaVia.OpenChartHistory(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName, XFMainConfig.GetJid(friend.Id).Bare, false);
                }
                else if(menuString=="删除好友")
                {
                    // Header text "删除好友" first shows a modal confirm dialog. The delete runs only
                    // when DialogResult is true, and on a new thread so the HTTP call does not
                    // block the UI.
                    Window t = new TipAlert(MessageBoxState.WarningConfirmCancelState, "确定要删除该好友,同时从Ta的好友列表中移除您?", Application.Current.MainWindow);
                    t.ShowDialog();

                    if (t.DialogResult == true)
                    {
                        Thread deleteDeleFThread = new Thread(new ParameterizedThreadStart(DeletefriendMethod));
                        deleteDeleFThread.Start(friend);
                    }
                }
            }
        }

        private void DeletefriendMethod(object obj)
        {
            // Runs on a worker thread. Every UI change below is posted through the application
            // dispatcher, and a non-NodeBase argument does nothing.
            NodeBase friendl = obj as NodeBase;
            if (friendl != null)
            {
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);

                FriendApplyReturn ret = null;
                // There are three failure outcomes. A failed call or a null reply shows a generic
                // error. A reply with Success false shows its Message, and shows nothing when that
                // message is blank.
                if (proxy.DeleteFriend(friendl.Id, out ret))
                {
                    if (ret != null)
                    {
                        if (ret.Success)
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                //在好友树中将指定用户删除
                                ZenreRenFriendViewModel.FriendsViewModel.RemoveFriendFromList(friendl);

                                //从本地user中删除对应的信息
                                if (GardaViaUserManager.GardaViaMnger.GetUser(XFMainConfig.GetJid(friendl.Id).Bare) == null)
                                {
                                    //从弹窗中移除该用户
                                    var curNotifyDatas = NotifyIconViewModel.NotifyVM.MsgItems.Where(itemmsg => itemmsg.UserId == XFMainConfig.GetJid(friendl.Id).Bare);

                                    if (curNotifyDatas != null && curNotifyDatas.Count() != 0)
                                    {
                                        NotifyIconViewModel.NotifyVM.MsgItems.Remove(curNotifyDatas.ElementAt(0));

                                        if (NotifyIconViewModel.NotifyVM.MsgItems.Count == 0)
                                        {
                                            NotifyIconViewModel.NotifyVM.pop.IsOpen = false;
                                        }
                                    }

                                    //删除当前聊天列表中的指定聊天信息
                                    CurrentContactViewModel.CurrentContactVM.RemoveCurrentContacts(XFMainConfig.GetJid(friendl.Id).Bare, ContactType.GardaViaPerson, true);

                                    Window t = new TipAlert(MessageBoxState.WaringState, "删除成功", Application.Current.MainWindow);
                                    t.ShowDialog();
                                }
                            }));
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(ret.Message))
                            {
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    Window t = new TipAlert(MessageBoxState.ErrorState, ret.Message, Application.Current.MainWindow);
                                    t.ShowDialog();
                                }));
                            }
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Window t = new TipAlert(MessageBoxState.ErrorState, "删除好友操作失败，请稍候再试!", Application.Current.MainWindow);
                            t.ShowDialog();
                        }));
                    }
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Window t = new TipAlert(MessageBoxState.ErrorState, "删除好友操作失败，请稍候再试!", Application.Current.MainWindow);
                        t.ShowDialog();
                    }));
                }
            }
        }

        private void friendstreelist_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Runs on the preview pass for any mouse button, so a right click first selects the
            // node under the cursor. The context menu handlers then act on that node through
            // SelectedItem.
            var item = VisualUpwardSearch<RadTreeViewItem>(e.OriginalSource as DependencyObject) as RadTreeViewItem;
            if (item != null)
            {
                var node = item.DataContext as NodeBase;
                friendstreelist.SelectedItem = node;
            }
        }

        /// <summary>
        /// Walks up the visual parents until the type equals T exactly, so a subclass of T does not
        /// match. Returns null when no ancestor has that type.
        /// </summary>
        static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);

            return source;
        }
        /// <summary>
        /// 查找指定类型的可视子元素
        /// </summary>
        childItem FindVisualChild<childItem>(DependencyObject obj)
    where childItem : DependencyObject
        {
            // Search immediate children
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                // Depth-first search in child order: the first child of the requested type wins,
                // otherwise that child's subtree is searched before moving to its next sibling.
                // Returns null when nothing matches.
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                    return (childItem)child;

                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);

                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            return null;
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu mi = e.OriginalSource as ContextMenu;
            var friend = friendstreelist.SelectedItem as NodeBase;
            // For the selected node whose Id is "10", the menu is collapsed and closed as soon as
            // it opens.
            if (friend != null && mi != null && friend.Id == "10")
            {
                mi.Visibility = System.Windows.Visibility.Collapsed;
                mi.IsOpen = false;
            }
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            ContextMenu mi = e.OriginalSource as ContextMenu;
            if (mi != null)
            {
                // Restores visibility after each close, so a menu hidden for one node shows
                // normally for the next.
                mi.Visibility = System.Windows.Visibility.Visible;
            }
        }


        #region 监听刷新消息

        private void AddFriendNoOriganization(object sender)
        {
            // The refresh makes an HTTP call, so it runs on a new thread rather than the
            // message-handling thread.
            Thread th = new Thread(FreshFriend);
            th.Start();
        }

        private void FreshFriend()
        {
            GardaViaOrgChartRecordMT orgInfo = null;
            HttpResult res = null;
            var proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
            // The friend tree is rebuilt only when the request succeeds and returns chart data.
            // Otherwise the current tree is left as it is.
            if (proxy.GetGardaViaOrgChartMT(out res, out orgInfo) && orgInfo != null)
            {
                // The user manager's friend tree is rebuilt before the view model's InitData, then
                // a refresh is requested for the "friend" count.
                GardaViaUserManager.GardaViaMnger.InitFriendTreeMT(orgInfo.friend);
                ZenreRenFriendViewModel.FriendsViewModel.InitData();
                //刷新好友数量
                XMessageManager.MessageMnger.SendMsg_RefreshUserCount("friend");
            }
        }

        #endregion

        public event SelectionChangedEventHandler FriendTreeSelectionChanged;
        private void friendstreelist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (FriendTreeSelectionChanged != null)
            {
                // Forwards the tree's selection event to outside listeners, passing the tree as
                // the sender.
                FriendTreeSelectionChanged(sender, e);
            }
        }

        public void ClearSelected()
        {
            friendstreelist.SelectedItem = null;
        }

        private void friendstreelist_DoubleClick(object sender, RadRoutedEventArgs e)
        {
            var obj = sender as RadTreeView;
            if (obj != null)
            {
                var item = obj.SelectedItem as NodeBase;
                // Double-clicking a group node does nothing. Any other node opens a chat through
                // the same call as the "发送消息" menu item.
                if (item != null && item.NodeType != "group")
                {
                    XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(item);
                }

            }
        }

        private void bdAddFriend_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapImage btmAddFriend = new BitmapImage();
            btmAddFriend.BeginInit();
            // Hover swaps in the highlighted image and blue text. MouseLeave puts back the normal
            // image and dark grey.
            btmAddFriend.UriSource = new Uri("/DrariBex.Common;component/CustomResources/newCreateGroup/crtGroup_h.png", UriKind.RelativeOrAbsolute);
            btmAddFriend.EndInit();
            imgAddFriend.Source = btmAddFriend;
            txtAddFriend.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4E9DFA"));
        }

        private void bdAddFriend_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage btmAddFriend = new BitmapImage();
            btmAddFriend.BeginInit();
            btmAddFriend.UriSource = new Uri("/DrariBex.Common;component/CustomResources/newCreateGroup/crtGroup.png", UriKind.RelativeOrAbsolute);
            btmAddFriend.EndInit();
            imgAddFriend.Source = btmAddFriend;
            txtAddFriend.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF333333"));
        }

        private void bdAddFriend_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Logs the open event only when the logger says this event should be logged, then
            // opens the add-friend window.
            if (LoggerHelper.BigDataLogger.LoggerInstance.CheckIfNeedLog(LoggerHelper.EventIds.OpenAddFriendAndGroup))
            {
                LoggerHelper.BigDataLogger.LoggerInstance.DoLog(LoggerHelper.EventIds.OpenAddFriendAndGroup, LoggerHelper.ModuleIds.ContactModule, "", "", "", "", "");
            }

            DrariBex.Contacts.SearchFriendAndGroup.View.AddFriendCtrl.ShowWindow(true);
        }

        private void btnUserInfo_Click(object sender, RoutedEventArgs e)
        {
            var rb = sender as RadButton;
            if (rb == null) return;
            var user = rb.DataContext as UserNode;
            // Needs a UserNode, not just a NodeBase, because the profile view is set up from the
            // user node. Group nodes are skipped.
            if (user != null && user.NodeType != "group")
            {
                HostPopup host = new HostPopup();
                DrariBex.Contacts.Info.UserInfo info = new Contacts.Info.UserInfo();
                info.InitData(user);
                host.InitChild(info);
                host.ShowHost();
            }
        }

        private void btnSendMsg_Click(object sender, RoutedEventArgs e)
        {
            var rb = sender as RadButton;
            if (rb == null) return;

            var user = rb.DataContext as NodeBase;

            // Accepts any non-group NodeBase and opens a chat the same way as a double click.
            if (user != null && user.NodeType != "group")
            {
                XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(user);
            }
        }

        private void Image_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Image image = sender as System.Windows.Controls.Image;
            if (image != null)
            {
                var picData = image.DataContext as DrariBex.Core.Node.UserNode;
                if (picData != null)
                {
                    // Calls GetHeader on the bound UserNode each time one of these images loads.
                    picData.GetHeader();
                }
            }
        }
    }
}
