/*
 * Shows a contact's profile inside a popup. InitData fills in the name and loads the avatar. It
 * hides the send button when the popup is opened from that contact's chat. It then fetches full
 * details on a background thread and swaps the DataContext, on the UI thread, to a view model
 * built from them. Both buttons end by calling CloseOwner.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DrariBex.Common;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using DrariBex.Core.Node;
using DrariBex.Core.XMessage;

namespace DrariBex.Contacts.Info
{
    /// <summary>
    /// 联系人的个人资料（放在HostPopup中显示）
    /// </summary>
    public partial class UserInfo : UserControl
    {
        private UserNode user;

        public UserInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示联系人资料，并从服务器取详细信息
        /// </summary>
        /// <param name="user">联系人</param>
        /// <param name="isChat">是否从与他的聊天窗口打开（此时不显示"发消息"）</param>
        public void InitData(UserNode user, bool isChat = false)
        {
            this.user = user;
            // A null user is still stored, so the send button then only closes.
            if (user == null)
            {
                return;
            }
            txtName.Text = user.Name;
            btnSendMsg.Visibility = isChat ? Visibility.Collapsed : Visibility.Visible;
            // Any failure building the avatar image is ignored, and the previous image stays.
            try
            {
                if (!string.IsNullOrEmpty(user.HeaderURI))
                {
                    imgHeader.Source = new BitmapImage(new Uri(user.HeaderURI, UriKind.RelativeOrAbsolute));
                }
            }
            catch
            {
            }
            Thread th = new Thread(() =>
            {
                GardaViaUserInfo info = null;
                // If the call fails or returns no data, the view keeps its current DataContext.
                if (new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetSelfUserInfo(user.Id, out info) && info != null)
                {
                    GardaViaUserInfoViewModel vm = new GardaViaUserInfoViewModel(info, user.Id);
                    // The view model is also stored on the user node, from the worker thread.
                    user.GardaViaUserInfoVM = vm;
                    // DataContext belongs to the UI thread, so it is set through the Dispatcher.
                    Dispatcher.BeginInvoke(new Action(() => DataContext = vm));
                }
            });
            th.IsBackground = true;
            th.Start();
        }

        private void btnSendMsg_Click(object sender, RoutedEventArgs e)
        {
            if (user != null)
            {
                XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(user);
            }
            this.CloseOwner();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.CloseOwner();
        }
    }
}
