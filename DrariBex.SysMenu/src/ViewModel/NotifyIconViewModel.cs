/*
 * Singleton view model for the tray icon: whether it is shown, and the MsgItems collection listed
 * in a popup that is built lazily. Verification messages are grouped as one item per type, friend
 * or group, each with an unread counter. GetUnReadMessage seeds the friend item from the local
 * database count after login.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using GalaSoft.MvvmLight;
using DrariBex.Core;
using static DrariBex.Core.GardaVia.GardaViaUserManager;

namespace DrariBex.SysMenu.ViewModel
{
    /// <summary>
    /// 托盘图标：是否显示，托盘弹出框中的未读消息
    /// </summary>
    public class NotifyIconViewModel : ViewModelBase
    {
        public static readonly NotifyIconViewModel NotifyVM = new NotifyIconViewModel();

        private Visibility visible = Visibility.Collapsed;

        private Popup popup;

        private NotifyIconViewModel()
        {
            //消息可能在通信线程中加入
            BindingOperations.EnableCollectionSynchronization(MsgItems, MsgItems);
        }

        /// <summary>
        /// 托盘图标是否显示（连上通信服务后显示，下线时隐藏）
        /// </summary>
        public Visibility Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                RaisePropertyChanged("Visible");
            }
        }

        /// <summary>
        /// 托盘弹出框中的消息
        /// </summary>
        public ObservableCollection<MessageItemViewModel> MsgItems { get; } = new ObservableCollection<MessageItemViewModel>();

        /// <summary>
        /// 托盘弹出框：列出 MsgItems，点托盘图标时打开
        /// </summary>
        public Popup pop
        {
            get
            {
                // Built on first access and then reused; the ListBox shows each item's Text and
                // follows changes to MsgItems.
                if (popup == null)
                {
                    ListBox list = new ListBox { ItemsSource = MsgItems, DisplayMemberPath = "Text" };
                    // StaysOpen false closes it on a click elsewhere, and it opens at the mouse
                    // position.
                    popup = new Popup { Child = list, StaysOpen = false, Placement = PlacementMode.MousePoint };
                }
                return popup;
            }
        }

        /// <summary>
        /// 收到验证消息（好友申请、入群申请）：托盘弹出框中的“验证消息”一项加一条
        /// </summary>
        public void AddCheckMessage(string msg, bool isGroup)
        {
            CusMessageType type = isGroup ? CusMessageType.GroupCheckMsg : CusMessageType.FriendCheckMsg;
            // Each type has at most one item, so repeated requests raise its counter instead of
            // adding rows; for example, three friend requests on a new item give one row with a
            // count of 3.
            MessageItemViewModel item = MsgItems.FirstOrDefault(m => m.MsgType == type);
            if (item == null)
            {
                item = new MessageItemViewModel(type);
                MsgItems.Add(item);
            }
            item.MsgContent = msg;
            item.UnReadMsgCount++;
        }

        /// <summary>
        /// 登录后取本地未处理的验证消息数，放入托盘弹出框
        /// </summary>
        public void GetUnReadMessage()
        {
            int count = DataBaseManager.GetUnReadCheckMessageCount(GardaViaMnger.GardaViaLoginInfo.userId);
            if (count > 0)
            {
                // Finds or adds the friend item; the next line then overwrites the counter this
                // call raised with the stored total, so a count of 5 stays 5 and does not become
                // 6.
                AddCheckMessage(null, false);
                MsgItems.First(m => m.MsgType == CusMessageType.FriendCheckMsg).UnReadMsgCount = count;
            }
        }
    }
}
