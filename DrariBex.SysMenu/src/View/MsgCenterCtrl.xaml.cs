/*
 * Code-behind for the message center. It fills the category list from MsgCenterViewModel's static
 * MsgCategoryList, fetching that list first if it is null, and shows pages of the selected
 * category through the shared view model. Selecting a category loads page 1, the previous and next
 * buttons step Page within 1..PageCount, and a double-click opens the message and then rewrites
 * the category labels with the new unread counts. Each ListBoxItem carries its CategoryData or
 * MessageCenterData in Tag, and the handlers cast it back.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrariBex.Core.FensaVio.Data;
using DrariBex.SysMenu.ViewModel;

namespace DrariBex.SysMenu.View
{
    /// <summary>
    /// 消息中心：左边消息分类（含未读数），右边所选分类的消息（分页）；双击消息打开
    /// </summary>
    public partial class MsgCenterCtrl : UserControl
    {
        private readonly MsgCenterViewModel vm = MsgCenterViewModel.MsgCenterVM;

        public MsgCenterCtrl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (MsgCenterViewModel.MsgCategoryList == null)
            {
                vm.InitMsgcategory();
            }
            lstCategory.Items.Clear();
            // If the fetch failed the list is still null, and the empty array leaves the category
            // list empty.
            foreach (CategoryData category in MsgCenterViewModel.MsgCategoryList ?? new CategoryData[0])
            {
                lstCategory.Items.Add(new ListBoxItem { Content = category.text + "(" + category.count + ")", Tag = category });
            }
            // Setting index 0 raises SelectionChanged, which loads page 1 of the first category;
            // with no items nothing is loaded.
            lstCategory.SelectedIndex = 0;
        }

        /// <summary>
        /// 刷新各分类的未读数
        /// </summary>
        private void RefreshCategoryCount()
        {
            foreach (ListBoxItem item in lstCategory.Items)
            {
                // Matching is by id because InitMsgcategory replaces MsgCategoryList with a new
                // array, while each Tag still holds the object from the original load.
                CategoryData category = (MsgCenterViewModel.MsgCategoryList ?? new CategoryData[0]).FirstOrDefault(p => p.id == ((CategoryData)item.Tag).id);
                if (category != null)
                {
                    item.Content = category.text + "(" + category.count + ")";
                }
            }
        }

        /// <summary>
        /// 显示一个分类某一页的消息
        /// </summary>
        private void ShowMsgList(CategoryData category, int page)
        {
            // When loading fails, the shown messages and page label stay unchanged.
            if (category == null || !vm.LoadMsgList(category, page))
            {
                return;
            }
            lstMsg.Items.Clear();
            foreach (MessageCenterData msg in vm.MsgList)
            {
                lstMsg.Items.Add(new ListBoxItem { Content = msg.sendTime + "  " + msg.message, Tag = msg });
            }
            txtPage.Text = vm.Page + "/" + vm.PageCount;
        }

        private void lstCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem item = lstCategory.SelectedItem as ListBoxItem;
            if (item != null)
            {
                ShowMsgList((CategoryData)item.Tag, 1);
            }
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing on page 1 or before any category has loaded.
            if (vm.CurrentCategory != null && vm.Page > 1)
            {
                ShowMsgList(vm.CurrentCategory, vm.Page - 1);
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing on the last page; PageCount is at least 1.
            if (vm.CurrentCategory != null && vm.Page < vm.PageCount)
            {
                ShowMsgList(vm.CurrentCategory, vm.Page + 1);
            }
        }

        private void lstMsg_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = lstMsg.SelectedItem as ListBoxItem;
            if (item != null)
            {
                vm.OpenMsg((MessageCenterData)item.Tag);
                RefreshCategoryCount();
            }
        }
    }
}
