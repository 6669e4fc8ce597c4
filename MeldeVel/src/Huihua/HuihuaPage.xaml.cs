/*
 * Session page bound to CurrentContactViewModel, where a double-click acts on a recent entry
 * according to its type. Message center and work notice entries send XMessageManager requests, and
 * other-identity entries show a new view through the main view model. All other entries are looked
 * up as a group or a user by Bare and passed on to be opened.
 */
using System.Windows.Controls;
using System.Windows.Input;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core.GardaVia;
using DrariBex.Core.XMessage;

namespace MeldeVel.Huihua
{
    /// <summary>
    /// 会话页：最近联系人，双击打开聊天（消息中心、工作通知、其他身份打开其视图）
    /// </summary>
    public partial class HuihuaPage : UserControl
    {
        public HuihuaPage()
        {
            InitializeComponent();
            this.DataContext = CurrentContactViewModel.CurrentContactVM;
        }

        private void lstHuihua_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CheckeMsgModel item = lstHuihua.SelectedItem as CheckeMsgModel;
            if (item == null)
            {
                return;
            }
            if (item.MsgType == ContactType.MsgCenter)
            {
                XMessageManager.MessageMnger.SendMsg_OpenMsgCenter();
                return;
            }
            if (item.MsgType == ContactType.WorkNotice)
            {
                XMessageManager.MessageMnger.SendMsg_OpenWorkNotice();
                return;
            }
            if (item.MsgType == ContactType.OtherIdentity)
            {
                MeldeVel.ViewModel.MainViewModel.MainVM.ShowView(new DrariBex.Contacts.OtherIdentifyUserControl());
                return;
            }
            // Groups are looked up with GetGroup and every other type with GetUser; when the
            // lookup returns null, nothing happens.
            object node = item.MsgType == ContactType.GardaViaGroup
                ? (object)GardaViaUserManager.GardaViaMnger.GetGroup(item.Bare)
                : GardaViaUserManager.GardaViaMnger.GetUser(item.Bare);
            if (node != null)
            {
                XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(node);
            }
        }
    }
}
