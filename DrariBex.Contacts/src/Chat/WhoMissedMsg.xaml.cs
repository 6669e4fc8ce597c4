/*
 * Splits the members of a group message receipt into read and unread lists for display.
 * PrepareToShow clears both lists and parses the receipt on a background thread. It resolves names
 * from the group node, then the user cache, then a remote name lookup. It then hands the list
 * building to the UI dispatcher. Double-clicking a member opens that user's info popup and then
 * calls ClosePop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using DrariBex.Common;
using DrariBex.Contacts.Info;
using DrariBex.Core.Node;
using DrariBex.Core.GardaVia;
using DrariBex.Core.FensaVio.Proxy;


namespace DrariBex.Contacts.Chat
{
    /// <summary>
    /// WhoMissedMsg.xaml 的交互逻辑
    /// </summary>
    public partial class WhoMissedMsg : UserControl
    {
        /// <summary>
        /// Invoked after a member's info popup has been shown, so the host can close this panel.
        /// </summary>
        public Action ClosePop;
        /// <summary>
        /// Starts as the login user id and is replaced by the group's GetRealUserId when a group
        /// node with children is given; it is passed to the remote name lookup.
        /// </summary>
        private string realUserId = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId;
        /// <summary>
        /// Both collections are bound as ItemsSource in the constructor and are filled only inside
        /// the dispatcher callback.
        /// </summary>
        public ObservableCollection<UserNode> UnreadMemberList = new ObservableCollection<UserNode>();
        public ObservableCollection<UserNode> ReadedMemberList = new ObservableCollection<UserNode>();

        public WhoMissedMsg()
        {
            InitializeComponent();
            ReadedList.ItemsSource = ReadedMemberList;
            UnreadList.ItemsSource = UnreadMemberList;
        }

        /// <summary>
        /// 准备显示 调用函数
        /// </summary>
        /// <param name="groupReceipt"></param>
        public void PrepareToShow(GardaViaGroupReceiptRecord groupReceipt, GroupNode groupNode)
        {
            #region 检查

            // A null receipt returns before the clear below, so the previous contents stay on
            // screen.
            if (groupReceipt == null)
            {
                return;
            }

            #endregion

            // Cleared before the thread starts so members from an earlier receipt are not shown
            // while the new one loads.
            ReadedMemberList.Clear();
            UnreadMemberList.Clear();

            Thread getReceiptThread = new Thread(() =>
            {
                try
                {
                    FensaVioProxy xf = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                    GardaViaUserNameIDPairList members = null;
                    // Trim(',') drops leading and trailing commas so the split has no empty first
                    // or last entry, e.g. ",a,b," gives ["a","b"].
                    List<string> memberList =
                        groupReceipt.MemberList.Trim(',').Split(',').ToList();
                    memberList.Sort(); //群组成员列表
                    List<string> readedList =
                        groupReceipt.ReadedList.Trim(',').Split(',').ToList();
                    // Both lists are sorted with the same default comparer, which the read/unread
                    // walk below relies on to match readers in order.
                    readedList.Sort(); //已读成员列表
                    var index = 0;

                    Dictionary<string, NodeBase> groupMemberIDName = new Dictionary<string, NodeBase>();
                    if (groupNode != null && groupNode.Children != null)
                    {
                        foreach (var item in groupNode.Children)
                        {
                            // When children share an ImUserId, only the first one is kept.
                            if (!groupMemberIDName.ContainsKey(item.ImUserId))
                            {
                                groupMemberIDName.Add(item.ImUserId, item);
                            }
                        }
                        realUserId = groupNode.GetRealUserId();
                    }

                    //先存储未知的群内成员的userid
                    StringBuilder needGetInfoMember = new StringBuilder();
                    // Collects ids known neither to the group node nor to the user cache.
                    for (; index < memberList.Count; index++)
                    {
                        UserNode member = null;
                        if (groupMemberIDName.ContainsKey(memberList[index]))
                        {
                            continue;
                        }
                        member = GardaViaUserManager.GardaViaMnger.GetImUserById(memberList[index]);
                        if (member == null)
                        {
                            needGetInfoMember.Append(memberList[index]);
                            needGetInfoMember.Append(",");
                        }
                    }

                    // The lookup runs only if at least one id is unknown, and it then asks for the
                    // whole MemberList, not just the unknown ids.
                    if(!string.IsNullOrWhiteSpace(needGetInfoMember.ToString().Trim(',')))
                    {
                        xf.GetUserNamesByIDs(groupReceipt.MemberList.Trim(','), out members, realUserId);
                    }
                    


                    // List updates run on the dispatcher because the collections are bound to
                    // controls; the captured index is reset to 0 and reused.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        index = 0;
                        var memberIndex = 0;
                        while (index < memberList.Count)
                        {
                            UserNode mem = null;
                            if (groupMemberIDName.ContainsKey(memberList[index]))
                            {
                                // A child that is not a UserNode yields null here and falls
                                // through to the cache lookup.
                                mem = groupMemberIDName[memberList[index]] as UserNode;
                            }
                            if (mem == null)
                            {
                                mem = GardaViaUserManager.GardaViaMnger.GetImUserById(memberList[index]);
                            }
                            if (mem == null)
                            {
                                var text = "(无该人员信息)";
                                // members stays null when no lookup ran or it returned nothing,
                                // and then the placeholder text is kept.
                                var t = members?.list.FirstOrDefault(p => p.uid.Equals(memberList[index]))?.name;
                                if (t != null)
                                {
                                    text = t;
                                }

                                mem = new UserNode(memberList[index], text, "", "teacher");
                            }
                            //加入已读未读列表
                            if (memberIndex < readedList.Count && readedList[memberIndex] == memberList[index])
                            {
                                // memberIndex moves through the sorted readedList only on a match,
                                // e.g. members [a,b,c] and read [b]: a is unread, b matches and
                                // memberIndex becomes 1, and c is unread. The logged-in user is
                                // left out of the unread list only.
                                ReadedMemberList.Add(mem);
                                memberIndex++;
                            }
                            else
                            {
                                //不加入自己
                                if (memberList[index] !=
                                    GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId)
                                    UnreadMemberList.Add(mem);
                            }
                            index++;
                        }
                        // Counts are set after both lists are filled.
                        UnreadCount.Content = UnreadMemberList.Count;
                        ReadedCount.Content = ReadedMemberList.Count;
                        // Clearing the selections stops a leftover selection from being carried
                        // into this display.
                        ReadedList.SelectedItem = null;
                        UnreadList.SelectedItem = null;
                    }));
                }
                catch (Exception)
                {
                }
            });
            // The thread is not awaited. Any exception inside it is caught and ignored, so a
            // failure leaves the lists empty.
            getReceiptThread.Start();
        }

        /// <summary>
        /// 双击成员打开其个人界面信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReadedList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The list comes from sender rather than a named field, so the handler works for
            // whichever RadListBox raised the event.
            RadListBox radList = sender as RadListBox;

            if (radList.SelectedItem != null)
            {
                UserNode unode = radList.SelectedItem as UserNode;
                // Nodes whose NodeType is "group" do not open a user info popup.
                if (unode != null && unode.NodeType != "group")
                {
                    HostPopup hostPopup = new HostPopup();
                    UserInfo userinfo = new UserInfo();
                    userinfo.InitData(unode, false);
                    hostPopup.InitChild(userinfo);
                    FrameworkElementEx.ShowHost(hostPopup);

                    // Called only after the popup has been shown.
                    ClosePop?.Invoke();
                }
            }
        }
    }
}
