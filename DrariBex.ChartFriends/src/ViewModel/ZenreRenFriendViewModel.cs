/*
 * Mirrors the shared GardaViaUserManager friend list into a bindable collection, plus a filtered
 * collection and count of friends shown as online. The constructor subscribes to the friend-list
 * refresh message, which reloads from the shared list. Add and remove update the bindable list,
 * rebuild the filtered view, write a copy back to the shared list and broadcast follow-up
 * messages. GetCount must run after every change to FriendList, or FriendListShow and Count go
 * stale.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using DrariBex.Core.Node;
using DrariBex.Core.XMessage;
using DrariBex.Core;
using DrariBex.Core.GardaVia;

namespace DrariBex.ChartFriends.ViewModel
{
    public class ZenreRenFriendViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared instance; any other instance made with new also registers its own refresh
        /// subscription.
        /// </summary>
        public static readonly ZenreRenFriendViewModel FriendsViewModel = new ZenreRenFriendViewModel();
        XFMessageManager MessageManager = new XFMessageManager();
        public ZenreRenFriendViewModel()
        {
            // The bool payload is ignored, so every refresh message reloads from the shared list.
            MessageManager.AddMessage<bool>(this, XMessageType.XFMessageType_Refresh_FriendList, InitData);
        }
        public void InitData(bool isFresh)
        {
            InitData();
        }
        /// <summary>
        /// 好友列表
        /// </summary>
        ObservableCollection<NodeBase> friendList = new ObservableCollection<NodeBase>();
        public ObservableCollection<NodeBase> FriendList
        {
            get { return friendList; }
            private set { friendList = value; RaisePropertyChanged("FriendList"); }
        }
        /// <summary>
        /// 在线好友列表
        /// </summary>
        ObservableCollection<NodeBase> friendListShow = new ObservableCollection<NodeBase>();
        public ObservableCollection<NodeBase> FriendListShow
        {
            get { return friendListShow; }
            private set { friendListShow = value; RaisePropertyChanged("FriendListShow"); }
        }


        int count = 0;
        /// <summary>
        /// 在线好友数
        /// </summary>
        public int Count
        {
            get { return count; }
            set { count = value; RaisePropertyChanged("Count"); }
        }
        public bool InitData()
        {
            // A null shared list becomes an empty one, so a first load gives empty lists and Count
            // 0.
            if (GardaViaUserManager.GardaViaMnger.GardaViaFriends == null)
            {
                GardaViaUserManager.GardaViaMnger.GardaViaFriends = new List<NodeBase>();
            }
            // A new collection is assigned rather than edited, so the setter raises change
            // notification.
            FriendList = new ObservableCollection<NodeBase>(GardaViaUserManager.GardaViaMnger.GardaViaFriends);
            GetCount();
            return true;
        }

        public void AddFriendToList(NodeBase user)
        {
            // Contains skips duplicates, so re-adding a present friend sends no messages.
            if (!FriendList.Contains(user))
            {
                FriendList.Add(user);
                GetCount();

                GardaViaUserManager.GardaViaMnger.GardaViaFriends = FriendList.ToList();
                XMessageManager.MessageMnger.SendMsg_RefreshUserCount("friend");
            }
        }

        public void RemoveFriendFromList(NodeBase user)
        {
            if (FriendList.Contains(user))
            {
                FriendList.Remove(user);
                GetCount();

                GardaViaUserManager.GardaViaMnger.GardaViaFriends = FriendList.ToList();
                XMessageManager.MessageMnger.SendMsg_RefreshUserCount("friend");
                // Removal also drops the friend from recent contacts and clears its notifications.
                XMessageManager.MessageMnger.SendMsg_RemoveRecentlyContact(user);
                XMessageManager.MessageMnger.SendMsg_ClearNotifyMessage(user);
            }
        }

        public void GetCount()
        {
            ObservableCollection<NodeBase> friendListShow = new ObservableCollection<NodeBase>();
            int count = 0;
            foreach (NodeBase item in FriendList)
            {
                // Shown means online, or online checking is off for that node; three friends, one
                // online and one unchecked, give Count 2.
                if (item.IsOnline || !item.CheckNodeVM.IsCheckOnline)
                {
                    friendListShow.Add(item);
                    count++;
                }
                
            }
            FriendListShow = new ObservableCollection<NodeBase>(friendListShow);
            Count = count;
        }
    }
}
