/*
 * Lists the signed-in user's groups, using the shared GroupListViewModel.GroupList as DataContext.
 * A double-click hands the selected group to the message manager. The right-click menu either
 * changes the group's message-receive mode or, after a confirmation dialog, leaves or dissolves
 * the group. An error dialog appears when the server call fails.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrariBex.Common.TipWindow;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core.Node;
using DrariBex.Core.XMessage;

namespace DrariBex.Contacts
{
    /// <summary>
    /// 联系人面板中的群组列表（班级、部门、群组），可创建、查找群组，双击打开群聊
    /// </summary>
    public partial class GroupListControl : UserControl
    {
        public GroupListControl()
        {
            InitializeComponent();
            this.DataContext = GroupListViewModel.GroupList;
        }

        private void lstGroup_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBox list = sender as ListBox;
            if (list != null && list.SelectedItem != null)
            {
                // Only runs when an item is selected, so a double-click on empty space does
                // nothing.
                XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(list.SelectedItem);
            }
        }

        /// <summary>
        /// 群组右键菜单：退出群组、解散群组（群主）、消息设置
        /// </summary>
        private void ContextMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = e.OriginalSource as MenuItem;
            GroupNode group = mi == null ? null : mi.DataContext as GroupNode;
            if (group == null)
            {
                return;
            }
            var menuString = mi.Header.ToString();
            bool isSuccess;
            // A menu item with a Tag is a receive-mode option. The Tag string is sent to the
            // server, and only on success is it parsed as an int into group.Set, so the Tag must
            // be an integer.
            if (mi.Tag != null)
            {
                isSuccess = GroupListViewModel.GroupList.SetGroupRecvMsgMode(group.Id, group.FieldId.ToString(), mi.Tag.ToString());
                if (isSuccess)
                {
                    group.Set = int.Parse(mi.Tag.ToString());
                }
            }
            else if (menuString == "退出群组" || menuString == "解散群组")
            {
                // Leaving or dissolving goes ahead only when the dialog returns true. Cancelling
                // returns silently with no error dialog.
                Window t = new TipAlert(MessageBoxState.WarningConfirmCancelState, "确定要" + menuString + "\"" + group.Name + "\"?", Application.Current.MainWindow);
                t.ShowDialog();
                if (t.DialogResult != true)
                {
                    return;
                }
                // Dissolving also passes the part of group.Id before the first ':'. For example,
                // an Id "g12:s3" passes "g12".
                isSuccess = menuString == "退出群组" ? GroupListViewModel.GroupList.LeaveGroup(group.Id)
                    : GroupListViewModel.GroupList.DeleteGroup(group.Id, group.Id.Split(':')[0], group.FieldId.ToString());
            }
            else
            {
                // Items with no Tag and any other header do nothing.
                return;
            }
            if (!isSuccess)
            {
                new TipAlert(MessageBoxState.ErrorState, menuString + "失败，请稍候再试!", Application.Current.MainWindow).ShowDialog();
            }
        }
    }
}
