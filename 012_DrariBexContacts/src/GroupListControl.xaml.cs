using System.Windows.Controls;
using System.Windows.Input;
using DrariBex.Contacts.ViewModel;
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
                XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(list.SelectedItem);
            }
        }
    }
}
