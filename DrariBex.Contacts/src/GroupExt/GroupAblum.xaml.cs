/*
 * A WPF control for a group's photo albums. It switches between an album list (grdPicList) and one
 * album's pictures (grdPicItem), and sends every user action to a GroupAblumViewModel held as
 * DataContext. The constructor builds that view model, InitData cleans the group id before handing
 * it over, and Loaded re-attaches the view model, loads albums and starts two static manager
 * queues. Hover handlers swap icon images and text colours, delete actions confirm through a modal
 * TipAlert before calling the view model, and clicking a picture builds a viewer list from every
 * image in the current album, downloading the clicked file first if it is not on disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DrariBex.Common;
using DrariBex.Common.TipWindow;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Config;

namespace DrariBex.Contacts.GroupExt
{
    /// <summary>
    /// GroupAblum.xaml 的交互逻辑
    /// 相册组件
    /// </summary>
    public partial class GroupAblum : UserControl
    {
        /// <summary>
        /// Kept only for this control; the view model gets its own copy through the constructor.
        /// </summary>
        string realUserId;
        /// <summary>
        /// Second reference to the view model, so Loaded can put it back after Unloaded has set
        /// DataContext to null.
        /// </summary>
        GroupAblumViewModel ablumVm;
        public GroupAblum(string realUserId)
        {
            // Runs first so the named XAML elements exist before any handler or the DataContext
            // assignment touches them.
            this.InitializeComponent();
            this.realUserId = realUserId;
            GroupAblumViewModel vm = new GroupAblumViewModel(realUserId);
            ablumVm = vm;
            DataContext = vm;
        }

        /// <summary>
        /// Normalises groupId and then forwards it to the view model. For example, "123:5" with
        /// ifieldId 5 loses ":5" and becomes "123", while "123:9" with ifieldId 5 still contains
        /// ':' and is cut to "123". A null groupId throws on Contains. isForbidden only ever
        /// collapses the forbidden area; passing false leaves the current value unchanged.
        /// </summary>
        public void InitData(string groupId, int ifieldId, int iMemberType,bool isForbidden)
        {
            // Replace removes every occurrence of ":" plus the field id, not just a trailing one.
            if (groupId.Contains(":" + ifieldId))
            {
                groupId = groupId.Replace(":" + ifieldId, "");
            }

            // Whatever colon-separated suffix is left is dropped, keeping only the text before the
            // first ':'.
            if (groupId.Contains(":"))
            {
                groupId = groupId.Split(':')[0];
            }
            // After Unloaded this is null, so InitData called on an unloaded control does nothing
            // to the view model.
            GroupAblumViewModel vm = this.DataContext as GroupAblumViewModel;
            if (vm != null)
            {
                vm.InitData(groupId, ifieldId, iMemberType);
            }
            if (isForbidden && vm != null)
            {
                vm.IsForbidden = Visibility.Collapsed;
            }
        }

        #region event

        /// <summary>
        /// Runs on every load, not once, so albums are reloaded each time the control is shown
        /// again.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null)
            {
                // Restores the view model cleared in Unloaded; without this a reloaded control
                // would have no bindings and every handler's null check would bail out.
                this.DataContext = ablumVm;
            }
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm != null)
            {
                vm.InitAblum();
            }
            // Both queues are started through static calls after the album load has been
            // requested, so they are shared by every instance of this control.
            GardaViaGroupAblumImageMnger.RunQueue();
            GardaViaGroupAblumMnger.RunQueue();
        }

        /// <summary>
        /// Asks the view model for more albums; the false argument is passed through unchanged.
        /// </summary>
        private void hypkGetMore_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm != null)
            {
                vm.GetNewAblum(false);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches bindings while the control is off screen; the ablumVm field still holds the
            // view model, so state survives to the next Loaded.
            this.DataContext = null;
        }

        /// <summary>
        /// Refreshes whichever view is showing: the album list when grdPicList is visible,
        /// otherwise the pictures of CurrentAblum.
        /// </summary>
        private void bdRefresh_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm != null)
            {
                if (grdPicList.Visibility == Visibility.Visible)
                {
                    vm.InitAblum();
                }
                else
                {
                    vm.InitPic(vm.CurrentAblum);
                }
            }
        }

        /// <summary>
        /// Public form of the refresh button's logic, so owners can trigger the same view-dependent
        /// reload from code.
        /// </summary>
        public void RefreshAblums()
        {
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm != null)
            {
                if (grdPicList.Visibility == Visibility.Visible)
                {
                    vm.InitAblum();
                }
                else
                {
                    vm.InitPic(vm.CurrentAblum);
                }
            }
        }

        private void bdRefresh_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover colour; MouseLeave sets the resting colour back.
            this.bdRefresh.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF3185E3"));
        }

        private void bdRefresh_MouseLeave(object sender, MouseEventArgs e)
        {
            this.bdRefresh.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF479AFA"));
        }

        /// <summary>
        /// Album tile click: the Grid's DataContext is the album's GroupPicItemModel. The view
        /// switches to picture mode, any delete-selection bar left over is hidden, and the option
        /// bar is shown before the album's pictures are loaded.
        /// </summary>
        private void grdPic_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Grid grd = sender as Grid;
            if (grd == null) { return; }
            var model = grd.DataContext as GroupPicItemModel;
            var vm = this.DataContext as GroupAblumViewModel;
            if (model != null && vm != null)
            {
                grdPicList.Visibility = Visibility.Collapsed;
                grdPicItem.Visibility = Visibility.Visible;
                stkDelAblumsOKCancel.Visibility = Visibility.Collapsed;
                stkOption.Visibility = Visibility.Visible;

                vm.InitPic(model);
            }
        }

        /// <summary>
        /// Back to the album list. Clearing CurrentAblum makes the picture-view handlers below,
        /// which all check CurrentAblum for null, do nothing until another album is opened.
        /// </summary>
        private void hypkGoback_Click(object sender, RoutedEventArgs e)
        {
            grdPicItem.Visibility = Visibility.Collapsed;
            grdPicList.Visibility = Visibility.Visible;
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm != null)
            {
                vm.CurrentAblum = null;
            }
        }

        /// <summary>
        /// Single-image delete: the button's DataContext must be a GroupImgItemModel and the view
        /// model must be present, otherwise nothing happens.
        /// </summary>
        private void imgDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var imgdeletebt = sender as ThreeStateButton;
            if (imgdeletebt == null)
            {
                return;
            }
            var imgitemmodel = imgdeletebt.DataContext as GroupImgItemModel;
            if (imgitemmodel == null)
            {
                return;
            }
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm == null)
            {
                return;
            }

            TipAlert tip = new TipAlert(MessageBoxState.OKCancel, "您确定要删除该图片吗?", Application.Current.MainWindow);
            var result = tip.ShowDialog();
            // ShowDialog returns bool?, and a null result counts as cancel, so only an explicit OK
            // deletes.
            if (result.GetValueOrDefault() == true)
            {
                vm.RemoveImg(imgitemmodel);
            }
        }
        #endregion

        #region 创建相册

        /// <summary>
        /// Album creation is left entirely to the view model.
        /// </summary>
        private void hypkCreateAblum_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm == null)
            {
                return;
            }
            vm.CreateAblum();
        }

        private void htpkUpload_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm == null)
            {
                return;
            }
            vm.UploadImg();
        }

        /// <summary>
        /// Shared hover handler for two borders, told apart by their XAML Name; any other sender
        /// name leaves the visuals unchanged. A new BitmapImage is built from a pack URI on every
        /// hover.
        /// </summary>
        private void bdCreateAblum_MouseEnter(object sender, MouseEventArgs e)
        {
            Border bd = sender as Border;
            if (bd == null)
            {
                return;
            }
            if (bd.Name == "bdCreateAblum")
            {
                BitmapImage image1 = new BitmapImage();
                image1.BeginInit();
                image1.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/GroupNotice/ablum_create_h.png", UriKind.RelativeOrAbsolute);
                image1.EndInit();
                this.imgCreateAblum.Source = image1;
                this.hypkCreateAblum.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF4E9DFA")));
            }
            else if (bd.Name == "bdUploadPhoto")
            {
                BitmapImage image1 = new BitmapImage();
                image1.BeginInit();
                image1.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/GroupNotice/ablum_upload_blue.png", UriKind.RelativeOrAbsolute);
                image1.EndInit();
                this.imgUploadPhoto.Source = image1;
                this.htpkUpload.Foreground=new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF4E9DFA")));
            }
        }

        /// <summary>
        /// Mirror of the MouseEnter handler: restores the resting icons and the #FF333333 text
        /// colour for the same two named borders.
        /// </summary>
        private void bdCreateAblum_MouseLeave(object sender, MouseEventArgs e)
        {
            Border bd = sender as Border;
            if (bd == null)
            {
                return;
            }
            if (bd.Name == "bdCreateAblum")
            {
                BitmapImage image1 = new BitmapImage();
                image1.BeginInit();
                image1.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/GroupNotice/ablum_create.png", UriKind.RelativeOrAbsolute);
                image1.EndInit();
                this.imgCreateAblum.Source = image1;
                this.hypkCreateAblum.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF333333")));
            }
            else if (bd.Name == "bdUploadPhoto")
            {
                BitmapImage image1 = new BitmapImage();
                image1.BeginInit();
                image1.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/GroupNotice/ablum_upload_black.png", UriKind.RelativeOrAbsolute);
                image1.EndInit();
                this.imgUploadPhoto.Source = image1;
                this.htpkUpload.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF333333")));
            }
        }

        /// <summary>
        /// Hover visuals for the second upload button, which uses its own image and text elements.
        /// </summary>
        private void bdUploadPhoto1_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapImage image1 = new BitmapImage();
            image1.BeginInit();
            image1.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/GroupNotice/ablum_upload_blue.png", UriKind.RelativeOrAbsolute);
            image1.EndInit();
            this.imgUploadPhoto1.Source = image1;
            this.txtUploadohoto1.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF4E9DFA")));
        }

        private void bdUploadPhoto1_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage image1 = new BitmapImage();
            image1.BeginInit();
            image1.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/GroupNotice/ablum_upload_black.png", UriKind.RelativeOrAbsolute);
            image1.EndInit();
            this.imgUploadPhoto1.Source = image1;
            this.txtUploadohoto1.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF333333")));

        }

        /// <summary>
        /// Calls UploadImg whichever view is visible, so uploading behaves the same from the album
        /// list and from the picture view.
        /// </summary>
        private void bdUploadPhoto1_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm == null)
            {
                return;
            }
            if (grdPicItem.Visibility == Visibility.Visible)
            {
                vm.UploadImg();
            }
            else
            {
                vm.UploadImg();
            }
        }

        /// <summary>
        /// Album editing is left to the view model.
        /// </summary>
        private void bdEditAblum_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm == null)
            {
                return;
            }
            vm.EditAblum();
        }

        private void bdEditAblum_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapImage image1 = new BitmapImage();
            image1.BeginInit();
            image1.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/GroupNotice/ablum_edit_blue.png", UriKind.RelativeOrAbsolute);
            image1.EndInit();
            this.imgEditAblum.Source = image1;
            this.txtEditAblum.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF4E9DFA")));
        }

        private void bdEditAblum_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage image1 = new BitmapImage();
            image1.BeginInit();
            image1.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/GroupNotice/ablum_edit_black.png", UriKind.RelativeOrAbsolute);
            image1.EndInit();
            this.imgEditAblum.Source = image1;
            this.txtEditAblum.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF333333")));
        }

        /// <summary>
        /// Deletes the current album after confirmation. The view only returns to the album list
        /// when RemoveAblum reports success; on false it stays on the picture view.
        /// </summary>
        private void bdDelAblum_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm == null)
            {
                return;
            }

            TipAlert tip = new TipAlert(MessageBoxState.OKCancel, "您确定要删除该相册吗?", Application.Current.MainWindow);
            var result = tip.ShowDialog();
            if (result.GetValueOrDefault() == true)
            {
                if (vm.RemoveAblum())
                {
                    grdPicItem.Visibility = Visibility.Collapsed;
                    grdPicList.Visibility = Visibility.Visible;
                }
            }
        }

        private void bdDelAblum_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapImage image1 = new BitmapImage();
            image1.BeginInit();
            image1.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/GroupNotice/ablum_del_blue.png", UriKind.RelativeOrAbsolute);
            image1.EndInit();
            this.imgDelablum.Source = image1;
            this.txtDelablum.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF4E9DFA")));
        }

        private void bdDelAblum_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage image1 = new BitmapImage();
            image1.BeginInit();
            image1.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/GroupNotice/ablum_del_black.png", UriKind.RelativeOrAbsolute);
            image1.EndInit();
            this.imgDelablum.Source = image1;
            this.txtDelablum.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF333333")));
        }

        /// <summary>
        /// Enters multi-select delete mode: the OK/Cancel bar replaces the option bar, select-all
        /// is cleared and the album's items are put into edit mode. The visibility changes happen
        /// even if the view model is missing.
        /// </summary>
        private void bdDelAblums_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            stkDelAblumsOKCancel.Visibility = Visibility.Visible;
            chkSelAllImage.IsChecked = false;
            stkOption.Visibility = Visibility.Collapsed;
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm == null)
            {
                return;
            }
            if (vm.CurrentAblum != null)
            {
                vm.CurrentAblum.SetEditModel(true);
            }
        }

        private void bdDelAblums_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapImage image1 = new BitmapImage();
            image1.BeginInit();
            image1.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/GroupNotice/ablum_del_blue.png", UriKind.RelativeOrAbsolute);
            image1.EndInit();
            this.imgDelAblums.Source = image1;
            this.txtDelAblums.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF4E9DFA")));
        }

        private void bdDelAblums_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage image1 = new BitmapImage();
            image1.BeginInit();
            image1.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/GroupNotice/ablum_del_black.png", UriKind.RelativeOrAbsolute);
            image1.EndInit();
            this.imgDelAblums.Source = image1;
            this.txtDelAblums.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF333333")));
        }

        /// <summary>
        /// Confirms and removes the checked images. With zero checked items no prompt appears and
        /// the control stays in delete mode.
        /// </summary>
        private void bdDelOK_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm == null)
            {
                return;
            }
            
            if (vm.CurrentAblum != null && vm.CurrentAblum.ImgList != null)
            {
                // Where is lazy; Count() walks ImgList, and later calls walk it again.
                var imgChecked = vm.CurrentAblum.ImgList.Where(item => item.IsChecked);
                if (imgChecked != null && imgChecked.Count() != 0)
                {
                    TipAlert tip = new TipAlert(MessageBoxState.OKCancel, "您确定要删除这些照片吗?", Application.Current.MainWindow);
                    var result = tip.ShowDialog();
                    if (result.GetValueOrDefault() == true)
                    {
                        // Delete mode is only left when RemoveImages succeeds; on failure the
                        // checkboxes and the OK/Cancel bar stay so the user can retry or cancel.
                        if (vm.CurrentAblum.RemoveImages())
                        {
                            vm.CurrentAblum.SetEditModel(false);
                            stkDelAblumsOKCancel.Visibility = Visibility.Collapsed;
                            stkOption.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }

        private void bdDelOK_MouseEnter(object sender, MouseEventArgs e)
        {
            this.txtDelOK.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF4E9DFA")));
        }

        private void bdDelOK_MouseLeave(object sender, MouseEventArgs e)
        {
            this.txtDelOK.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#ff333333")));
        }

        /// <summary>
        /// Leaves delete mode without removing anything: the option bar comes back and the album's
        /// items leave edit mode.
        /// </summary>
        private void bdDelCancel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            stkDelAblumsOKCancel.Visibility = Visibility.Collapsed;
            stkOption.Visibility = Visibility.Visible;
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm == null)
            {
                return;
            }
            if (vm.CurrentAblum != null)
            {
                vm.CurrentAblum.SetEditModel(false);
            }
        }

        private void bdDelCancel_MouseEnter(object sender, MouseEventArgs e)
        {
            this.txtDelCancel.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#FF4E9DFA")));
        }

        private void bdDelCancel_MouseLeave(object sender, MouseEventArgs e)
        {
            this.txtDelCancel.Foreground = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#ff333333")));
        }

        /// <summary>
        /// Picture click: only items whose State is 1 respond. If the file is already on disk it
        /// opens at once; otherwise the item is downloaded and the completion handler opens it.
        /// </summary>
        private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm == null)
            {
                return;
            }
            Grid grd = sender as Grid;
            if (grd == null) { return; }
            var model = grd.DataContext as GroupImgItemModel;

            if (model != null)
            {
                if (model.State != 1)
                {
                    return;
                }
                if (File.Exists(model.LocalFilePath))
                {
                    OpenImage(model);
                }
                else
                {
                    // Subscribing before DownloadImage means a completion raised during the call
                    // is still caught.
                    model.DownloadImageComplate += img_DownloadImageComplate;
                    model.DownloadImage();
                }
            }
            else
            {
                return;
            }


        }

        void img_DownloadImageComplate(GroupImgItemModel img)
        {
            // Unsubscribes first so the handler fires once per subscription and does not keep the
            // control attached to the item.
            img.DownloadImageComplate -= img_DownloadImageComplate;
            OpenImage(img);
        }

        /// <summary>
        /// Opens the image viewer on the clicked image. The file check is repeated here, so if a
        /// download ends without a local file, nothing opens.
        /// </summary>
        private void OpenImage(GroupImgItemModel img)
        {
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm == null || img == null || vm.CurrentAblum == null)
            {
                return;
            }
            if (File.Exists(img.LocalFilePath))
            {
                ImageSearchModel searchmodel = null;
                var searchlist = new System.Collections.Generic.List<ImageSearchModel>();

                // Album cache folder: with GroupCache_AblumDir "D:\cache" and album id 7, images
                // go under "D:\cache\7".
                var ablumPath = vm.GroupCache_AblumDir + "\\" + vm.CurrentAblum.Record.id;
                foreach (var item in vm.CurrentAblum.ImgList)
                {
                    var localpath = "";
                    // Target file name is the record's rId, plus "." and the suffix when there is
                    // one: rId "abc" with suffix "jpg" gives "D:\cache\7\abc.jpg", and an empty
                    // suffix gives "D:\cache\7\abc".
                    if (string.IsNullOrWhiteSpace(item.Record.suffix))
                    {
                        localpath = ablumPath + "\\" + item.Record.rId;
                    }
                    else
                    {
                        localpath = ablumPath + "\\" + item.Record.rId + "." + item.Record.suffix;
                    }

                    // Images already on disk use their local path as both source and save path;
                    // the others use ImgURL as source and the cache path worked out above as where
                    // to save.
                    var groupSearch = new GroupImageSearchModel(File.Exists(item.LocalFilePath), File.Exists(item.LocalFilePath) ? item.LocalFilePath : item.ImgURL,
                         XFMainConfig.GetZenrerenResDownLoadUrl(item.Record.rId, false, true), File.Exists(item.LocalFilePath) ? item.LocalFilePath : localpath);
                    // Reference comparison; if img is not in ImgList, searchmodel stays null when
                    // it is passed to the viewer.
                    if (item == img)
                    {
                        searchmodel = groupSearch;
                    }
                    searchlist.Add(groupSearch);
                }

                // The viewer gets every image of the album plus the one to show first, and is a
                // single shared window reached through a static property.
                SearchImageWindowEx.SearchImageWin.InitImageList(searchlist, searchmodel);
                SearchImageWindowEx.SearchImageWin.Show();
            }
        }
        #endregion

        /// <summary>
        /// Loads further pictures for the open album; with no album open this does nothing.
        /// </summary>
        private void hypkGetMoreImg_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm == null)
            {
                return;
            }
            if (vm.CurrentAblum != null)
            {
                vm.CurrentAblum.GetNewPics(false);
            }
        }

        private void chkSelAllImage_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as GroupAblumViewModel;
            if (vm == null)
            {
                return;
            }
            if (vm.CurrentAblum != null)
            {
                // IsChecked is bool?, so an indeterminate checkbox counts as unchecked.
                vm.CurrentAblum.CheckAll(chkSelAllImage.IsChecked == true);
            }
        }

        private void EmojiTextblock_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void EmojiTextblock_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
        }
    }
}
