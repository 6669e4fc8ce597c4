/*
 * A popup that lists quick app links from the shared QuickLinkPopupViewModel instance. Init must
 * run before the popup opens so that the list is loaded and bound. Clicking an item closes the
 * popup and opens the item's URL through ServiceUtils. Each time the popup opens, it clears the
 * selection and moves up or down depending on whether the list is empty.
 */
using MeldeVel.ViewModel;
using MeldeVel.Work;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DrariBex.Core;

namespace MeldeVel
{
    public partial class QuickLinkPopup : Popup
    {
        public QuickLinkPopup()
        {
            InitializeComponent();
        }

        public void Init()
        {
            // Reloads the list on every Init call, then binds the shared instance.
            QuickLinkPopupViewModel.QuickLinkInstance.InitAppList();
            this.DataContext = QuickLinkPopupViewModel.QuickLinkInstance;
        }

        /// <summary>
        /// 应用链接点击响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stpAppItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is the item template's StackPanel, whose DataContext is the bound
            // AppItemModel; any other sender or data is ignored.
            StackPanel stp = sender as StackPanel;
            if (stp != null)
            {
                AppItemModel item = stp.DataContext as AppItemModel;
                if (item != null)
                {
                    this.IsOpen = false;
                    ServiceUtils.openBrowseByUrlApp(item.AppUrl, item.AppName);
                }
            }
        }

        /// <summary>
        /// 弹出校友邦快捷链接窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Popup_Opened(object sender, EventArgs e)
        {
            // Cleared so that the item selected last time is not still highlighted when the popup
            // reopens.
            this.list1.SelectedItem = null;
            //校友邦Popup位置由数据显示情况定，有则上移，无则下移
            if (QuickLinkPopupViewModel.QuickLinkInstance.AppItemList.Count == 0)
            {
                // An empty list shows only the tip, so the offset is -47; with items the popup
                // rises to -167 to make room for the list.
                this.VerticalOffset = -47;
                this.grdTip.Visibility = Visibility.Visible;

            }
            else
            {
                this.VerticalOffset = -167;
                this.grdTip.Visibility = Visibility.Collapsed;

            }
        }
    }
}
