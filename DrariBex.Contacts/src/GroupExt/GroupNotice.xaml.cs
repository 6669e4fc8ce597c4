/*
 * Code-behind for the group notice panel. The constructor creates a GroupNoticeViewModel for the
 * given user, subscribes to its publish result and makes it the DataContext, and many handlers
 * read that view model back from DataContext and forward to it, returning quietly when it is
 * absent. InitData strips field parts from the group id before passing the group details on, and
 * loading or refreshing calls InitNotices. Publishing is validated here first, and its outcome
 * returns through vm_PublishNoticeComplate, which resets the form or shows a failure alert on the
 * UI dispatcher. The other handlers open file dialogs, popups and delete confirmations, or swap
 * hover colours.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DrariBex.Common;
using DrariBex.Common.TipWindow;
using DrariBex.Contacts.GroupEx;
using Microsoft.Win32;

namespace DrariBex.Contacts.GroupExt
{
    /// <summary>
    /// GroupNotice.xaml 的交互逻辑
    /// </summary>
    public partial class GroupNotice : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The subscription is made before DataContext is assigned, so publish results from this
        /// view model reach vm_PublishNoticeComplate.
        /// </summary>
        public GroupNotice(string realUserId)
        {
            InitializeComponent();

            var vm = new GroupNoticeViewModel(realUserId);
            vm.PublishNoticeComplate += vm_PublishNoticeComplate;
            this.DataContext = vm;
        }

        /// <summary>
        /// Removes the ":fieldId" part, then drops anything after the first remaining colon: with
        /// ifieldId 5, "123:5" becomes "123" in the first step, while "123:7" skips that step and
        /// is cut to "123" by the split.
        /// </summary>
        public void InitData(string groupId, int ifieldId, int iMemberType, string groupName)
        {
            if (groupId.Contains(":" + ifieldId))
            {
                groupId = groupId.Replace(":" + ifieldId, "");
            }
            if (groupId.Contains(":"))
            {
                groupId = groupId.Split(':')[0];
            }
            // Does nothing if DataContext is not a GroupNoticeViewModel.
            GroupNoticeViewModel vm = this.DataContext as GroupNoticeViewModel;
            if (vm != null)
            {
                vm.InitData(groupId, ifieldId, iMemberType, groupName);
            }
        }

        /// <summary>
        /// Loads notices first, then calls GardaViaGroupNoticeImageMnger.RunQueue, each time the
        /// Loaded event fires.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as GroupNoticeViewModel;
            if (vm != null)
            {
                vm.InitNotices();
            }

            GardaViaGroupNoticeImageMnger.RunQueue();
        }

        /// <summary>
        /// Public entry point doing the same InitNotices call as the refresh button.
        /// </summary>
        public void RefreshNotices()
        {
            var vm = this.DataContext as GroupNoticeViewModel;
            if (vm != null)
            {
                vm.InitNotices();
            }         
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Resolves the clicked image attachment through the Grid's DataContext; any mismatch along
        /// the way exits silently.
        /// </summary>
        private void grdImgRes_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var vm = this.DataContext as GroupNoticeViewModel;
            if (vm == null)
            {
                return;
            }

            var grd = sender as Grid;
            if (grd == null)
            {
                return;
            }

            var img = grd.DataContext as GroupNoticeRes;
            if (img == null)
            {
                return;
            }

            vm.DownloadImgRes(img);
        }

        private void stkDocRes_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var vm = this.DataContext as GroupNoticeViewModel;

            var grd = sender as StackPanel;
            if (grd == null)
            {
                return;
            }

            var img = grd.DataContext as GroupNoticeRes;
            if (img == null || vm == null)
            {
                return;
            }

            // The file name defaults to the attachment name, and a filter is set only when Atta
            // exists and has a non-blank resSuffix.
            var sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.FileName = img.ResName;
            if (img.Atta != null)
            {
                if (!string.IsNullOrWhiteSpace(img.Atta.resSuffix))
                {
                    // Suffixes with or without a leading dot give the same filter: "pdf" and
                    // ".pdf" both produce *.pdf.
                    if (img.Atta.resSuffix.Contains("."))
                    {
                        sfd.Filter = "文件类型(*" + img.Atta.resSuffix + ")|*" + img.Atta.resSuffix;
                    }
                    else
                    {
                        sfd.Filter = "文件类型(*." + img.Atta.resSuffix + ")|*." + img.Atta.resSuffix;
                    }
                }
            }

            // ShowDialog returns a nullable bool, so only an explicit true starts the download to
            // the chosen path.
            if (sfd.ShowDialog() == true)
            {
                vm.DownloadRes(img, sfd.FileName);
            }
        }

        /// <summary>
        /// The hover handlers swap the background brush between two fixed colours, and the
        /// bdRefresh and bdDownlist pairs use the same two values.
        /// </summary>
        private void bdRefresh_MouseEnter(object sender, MouseEventArgs e)
        {
            bdRefresh.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF3185E3"));
        }

        private void bdRefresh_MouseLeave(object sender, MouseEventArgs e)
        {
            bdRefresh.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF479AFA"));
        }

        private void bdDownlist_MouseEnter(object sender, MouseEventArgs e)
        {
            bdDownlist.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF3185E3"));
        }

        private void bdDownlist_MouseLeave(object sender, MouseEventArgs e)
        {
            bdDownlist.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF479AFA"));
        }

        /// <summary>
        /// Also invoked directly with null event arguments from vm_PublishNoticeComplate, which
        /// works because neither argument is read.
        /// </summary>
        private void bdRefresh_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var vm = this.DataContext as GroupNoticeViewModel;
            if (vm != null)
            {
                vm.InitNotices();
            }
        }

        private void bdDownlist_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The as-cast returns null for a resource that is not a Popup, in which case nothing
            // opens.
            var popUp = this.FindResource("downlistPop") as Popup;
            if (popUp != null)
            {
                popUp.PlacementTarget = grdOption;
                popUp.Placement = PlacementMode.Top;
                popUp.IsOpen = true;
            }

            // Marks the event handled so the mouse-up does not route further up the element tree.
            e.Handled = true;
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn != null)
            {
                // Opens the folder of the download item bound to the clicked button.
                var vm = btn.DataContext as HttpDownloadModel;
                vm.OpenFolder();
            }
        }

        private void btnAddImgRes_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GroupNoticeViewModel vm = this.DataContext as GroupNoticeViewModel;
            if (vm == null)
            {
                return;
            }

            OpenFileDialog ofd = new OpenFileDialog();
            // Several files may be picked; an empty selection is ignored, and the whole array goes
            // to AddImgRes.
            ofd.Multiselect = true;
            ofd.Filter = "(*.jpg,*.png,*.bmp,*.gif)|*.jpg;*.png;*.bmp;*.gif";
            if (ofd.ShowDialog() == true)
            {
                string[] names = ofd.FileNames;

                if (names == null || names.Length < 1)
                {
                    return;
                }

                vm.AddImgRes(names);
            }
        }

        private void btnAddDocRes_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GroupNoticeViewModel vm = this.DataContext as GroupNoticeViewModel;
            if (vm == null)
            {
                return;
            }

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = true;
            // Restricts the picker to the listed office and text document types before the names
            // go to AddDocRes.
            ofd.Filter = "(*.doc,*.docx,*.ppt,*.pptx,*.txt,*.xls,*.xlsx)|*.doc;*.docx;*.ppt;*.pptx;*.txt;*.xls;*.xlsx";
            if (ofd.ShowDialog() == true)
            {
                string[] names = ofd.FileNames;

                if (names == null || names.Length < 1)
                {
                    return;
                }

                vm.AddDocRes(names);
            }
        }

        private void btnPublish_Click(object sender, RoutedEventArgs e)
        {
            GroupNoticeViewModel vm = this.DataContext as GroupNoticeViewModel;
            if (vm == null)
            {
                return;
            }

            // Title is checked before content, so when both are blank only the title message
            // appears.
            string errMsg = null;
            if (string.IsNullOrWhiteSpace(vm.CreateTitle))
            {
                errMsg = "请填写群公告标题!";
            }
            else if (string.IsNullOrWhiteSpace(vm.CreateContent))
            {
                errMsg = "请填写群公告内容!";
            }

            if (!string.IsNullOrWhiteSpace(errMsg))
            {
                this.txtSendToolTip.Text = errMsg;
                // Opened is subscribed each time the tip is shown and sendPop_Opened removes
                // itself after one run, so the centring happens once per opening without handlers
                // piling up.
                this.sendPop.Opened += sendPop_Opened;
                this.sendPop.IsOpen = true;
                return;
            }

            vm.PublishNotice();
        }

        /// <summary>
        /// 气泡打开后计算
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void sendPop_Opened(object sender, EventArgs e)
        {
            Popup pop = sender as Popup;

            // Centres the popup over its target by shifting half the width difference: a target
            // 300 wide and a popup 120 wide give 150 - 60 = 90.
            double parentWidth = (pop.PlacementTarget as FrameworkElement).ActualWidth / 2;
            double popWidth = (pop.Child as FrameworkElement).ActualWidth / 2;

            pop.HorizontalOffset = parentWidth - popWidth;

            pop.Opened -= sendPop_Opened;

        }

        /// <summary>
        /// arg1 reports success. Both branches queue their work on the application dispatcher, so
        /// the UI changes run on the UI thread whichever thread raises the event.
        /// </summary>
        private void vm_PublishNoticeComplate(bool arg1, string arg2)
        {
            if (arg1)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The form is reset before the refresh, clearing the entered title, content
                    // and attachments, and then the notice list is reloaded.
                    this.txtCancel_Click(this.txtCancel, null);

                    this.bdRefresh_PreviewMouseLeftButtonUp(this.bdRefresh, null);
                                       
                }), null);
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    TipAlert tip = new TipAlert(MessageBoxState.Confirm, "发布群公告失败", Application.Current.MainWindow);
                    tip.ShowDialog();
                }), null);
            }
            
        }

        private void txtCancel_Click(object sender, RoutedEventArgs e)
        {
            GroupNoticeViewModel vm = this.DataContext as GroupNoticeViewModel;
            if (vm == null)
            {
                return;
            }

            // Collapses the editor and restores the header text that rwtTitle_GotFocus changes;
            // clearing CreateRes drops attachments picked for the unpublished notice.
            this.grdCreateContent.Visibility = Visibility.Collapsed;
            this.txtCreateTitle.Text = "发布公告";
            vm.CreateTitle = null;
            vm.CreateContent = null;
            vm.CreateRes.Clear();
        }

        private void rwtTitle_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing the title field is what expands the editor, and in this code only
            // txtCancel_Click collapses it again.
            grdCreateContent.Visibility = Visibility.Visible;

            this.txtCreateTitle.Text = "公告标题";
        }

        private void rwtTitle_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Removes an attachment from the draft, found through the ThreeStateButton's DataContext.
        /// </summary>
        private void imgDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GroupNoticeViewModel vm = this.DataContext as GroupNoticeViewModel;
            if (vm == null)
            {
                return;
            }

            var img = sender as ThreeStateButton;
            if (img == null)
            {
                return;
            }

            var modelImg = img.DataContext as GroupNoticeRes;
            if (modelImg == null)
            {
                return;
            }

            vm.RemoveCreateRes(modelImg);
        }

        /// <summary>
        /// The notice is removed only when the confirmation dialog returns true;
        /// txtDelNotice_MouseDown runs the same flow for a TextBlock.
        /// </summary>
        private void txtDelNotice_Click(object sender, RoutedEventArgs e)
        {
            GroupNoticeViewModel vm = this.DataContext as GroupNoticeViewModel;
            if (vm == null)
            {
                return;
            }

            var hy = sender as Hyperlink;
            if (hy == null)
            {
                return;
            }

            var model = hy.DataContext as GroupNoticeItemModel;
            if (model != null)
            {
                TipAlert tip = new TipAlert(MessageBoxState.Challenge, "您确定要删除这条群公告吗?", Application.Current.MainWindow);
                if (tip.ShowDialog() == true)
                {
                    vm.RemoveNotice(model);
                }
            }
        }

        /// <summary>
        /// Hyperlink hover handlers switch the foreground between two fixed colours.
        /// </summary>
        private void txtDelNotice_MouseEnter(object sender, MouseEventArgs e)
        {
            var hy = sender as Hyperlink;
            if (hy != null)
            {
                hy.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4EA0FF"));
            }
        }

        private void txtDelNotice_MouseLeave(object sender, MouseEventArgs e)
        {
            var hy = sender as Hyperlink;
            if (hy != null)
            {
                hy.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff666666"));
            }
        }

        /// <summary>
        /// The two links differ only in the flag passed to GetNewNotices: true here, false in
        /// hypkGetMore_Click.
        /// </summary>
        private void hypkGetNew_Click(object sender, RoutedEventArgs e)
        {
            GroupNoticeViewModel vm = this.DataContext as GroupNoticeViewModel;
            if (vm == null)
            {
                return;
            }

            vm.GetNewNotices(true);
        }

        private void hypkGetMore_Click(object sender, RoutedEventArgs e)
        {
            GroupNoticeViewModel vm = this.DataContext as GroupNoticeViewModel;
            if (vm == null)
            {
                return;
            }

            vm.GetNewNotices(false);
        }

        /// <summary>
        /// Same confirm-and-remove flow as txtDelNotice_Click, for a TextBlock sender instead of a
        /// Hyperlink.
        /// </summary>
        private void txtDelNotice_MouseDown(object sender, MouseButtonEventArgs e)
        {
            GroupNoticeViewModel vm = this.DataContext as GroupNoticeViewModel;
            if (vm == null)
            {
                return;
            }

            var hy = sender as TextBlock;
            if (hy == null)
            {
                return;
            }

            var model = hy.DataContext as GroupNoticeItemModel;
            if (model != null)
            {
                TipAlert tip = new TipAlert(MessageBoxState.Challenge, "您确定要删除这条群公告吗?", Application.Current.MainWindow);
                if (tip.ShowDialog() == true)
                {
                    vm.RemoveNotice(model);
                }
            }
        }

        /// <summary>
        /// TextBlock counterparts of the Hyperlink hover handlers, using the same two foreground
        /// colours.
        /// </summary>
        private void txtDelNotice_MouseEnter_1(object sender, MouseEventArgs e)
        {
            var hy = sender as TextBlock;
            if (hy != null)
            {
                hy.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4EA0FF"));
            }
        }

        private void txtDelNotice_MouseLeave_1(object sender, MouseEventArgs e)
        {
            var hy = sender as TextBlock;
            if (hy != null)
            {
                hy.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff666666"));
            }
        }


    }
}
