/*
 * Code-behind for the photo upload panel. It creates an UploadPhotoViewModel as its DataContext,
 * gives it the group and albums through InitData, and passes file picking, album creation, upload,
 * clearing and single-image removal to that view model. The album combo box rcmbbox is positioned
 * here: on the current album, on the last album, or on the index the view model reports after
 * creating an album.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using System.Windows.Documents;
using DrariBex.Core.GardaVia;
using DrariBex.Core.GardaViaGroup.Data;

using System.Windows.Controls;
using Microsoft.Win32;
using DrariBex.CustomizationReourses;
using System.IO;
using DrariBex.Common.TipWindow;
using DrariBex.Common;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Proxy;
namespace DrariBex.Contacts.GroupExt
{
    public partial class UploadPhotoCtrl : UserControl
    {
        /// <summary>
        /// User id passed to CreateAblum and StartUpload.
        /// </summary>
        private string realUserId;

        public UploadPhotoCtrl(String realUserId)
        {
            InitializeComponent();
            this.realUserId = realUserId;
            // The owner is looked up on Loaded, once the control is placed in its host, not in the
            // constructor.
            this.Loaded += new System.Windows.RoutedEventHandler(UploadPhotoCtrl_Loaded);
            var vm = new UploadPhotoViewModel();
            this.DataContext = vm;
        }

        void UploadPhotoCtrl_Loaded(Object sender, System.Windows.RoutedEventArgs e)
        {
            var vm = this.DataContext as UploadPhotoViewModel;
            if (vm != null)
            {
                vm.Owner = FrameworkElementEx.GetOwner(this);
            }
        }

        public void InitData(String groupId, int fieldId, List<GroupPicItemModel> ablums, GroupPicItemModel current)
        {
            // Removes a ":{fieldId}" suffix; for example, "g1:3" with fieldId 3 becomes "g1".
            // Replace removes every occurrence.
            if (groupId.Contains(":" + fieldId))
            {
                groupId = groupId.Replace(":" + fieldId, "");
            }
            var vm = this.DataContext as UploadPhotoViewModel;
            if (vm != null)
            {
                vm.InitData(groupId, fieldId, ablums, current);
                if (ablums != null && ablums.Count > 0)
                {
                    if (current != null)
                    {
                        // Finds the index of current by reference comparison against each entry of
                        // ablums.
                        int index = 0;
                        foreach (var item in ablums)
                        {
                            if (item == current)
                            {
                                break;
                            }
                            index++;
                        }
                        rcmbbox.SelectedIndex = index;
                    }
                    else
                    {
                        // With no current album, the last album in the list is selected.
                        rcmbbox.SelectedIndex = ablums.Count - 1;
                    }
                }
            }
        }

        private void grdAdd_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            UploadPhotoViewModel vm = this.DataContext as UploadPhotoViewModel;
            if (vm == null)
            {
                return;
            }
            var ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Multiselect = true;
            ofd.Filter = "(*.jpg,*.png,*.bmp,*.gif)|*.jpg;*.png;*.bmp;*.gif";
            if (ofd.ShowDialog() == true)
            {
                bool hasOutOfLenghtImg = false;
                var ss = ofd.FileNames;
                if (ss != null && ss.Length > 0)
                {
                    List<string> fliterImgs = new List<string>();
                    foreach (var ssitem in ss)
                    {
                        var fileinfo = new FileInfo(ssitem);
                        if (fileinfo != null && fileinfo.Exists)
                        {
                            // Files larger than MaxImageFileSize are skipped, and one error tip
                            // appears after the remaining files have been added. Paths that do not
                            // exist are dropped without notice.
                            if (fileinfo.Length > SettingsFactory.CurrentSettings.MaxImageFileSize)
                            {
                                hasOutOfLenghtImg = true;
                            }
                            else
                            {
                                fliterImgs.Add(ssitem);
                            }
                        }
                    }
                    if (fliterImgs != null && fliterImgs.Count > 0)
                    {
                        ss = fliterImgs.ToArray();
                        vm.AddImgs(ss);
                    }
                    if (hasOutOfLenghtImg)
                    {
                        TipAlert tipalert = new TipAlert(MessageBoxState.Error, "原图大小超过20M,无法发送", System.Windows.Application.Current.MainWindow);
                        tipalert.ShowDialog();
                    }
                }
            }
        }

        #region 取消
        private void btnClose_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FrameworkElementEx.CloseOwner(this);
        }
        #endregion

        #region 新建相册
        private void rbtnCreateAblum_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var vm = this.DataContext as UploadPhotoViewModel;
            if (vm != null)
            {
                // The callback is set before CreateAblum so the view model can select the new
                // album. setSelectItem runs on the dispatcher and ignores indexes past the end of
                // the combo box items.
                vm.setComboxSelectIndex = new UploadPhotoViewModel.SetComboxSelectIndext(setSelectItem);
                vm.CreateAblum(realUserId);
            }
        }

        private void setSelectItem(int selectIndex)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (rcmbbox.Items != null && rcmbbox.Items.Count > selectIndex)
                {
                    rcmbbox.SelectedIndex = selectIndex;
                }
            }));
        }
        #endregion

        #region 开始上传
        private void rbtnStartUpload_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UploadPhotoViewModel vm = this.DataContext as UploadPhotoViewModel;
            if (vm != null)
            {
                // An upload needs a selected album; otherwise a tip asks the user to choose one.
                UploadAblumModel selectedAblum = rcmbbox.SelectedItem as UploadAblumModel;
                if (selectedAblum != null)
                {
                    vm.StartUpload(selectedAblum, realUserId);
                }
                else
                {
                    TipAlert tipalert = new TipAlert(MessageBoxState.Success, "还没有选择相册哦", FrameworkElementEx.GetOwner(this));
                    tipalert.ShowDialog();
                }
            }
        }
        #endregion

        #region 清除所有图片
        private void hypkClearAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var vm = this.DataContext as UploadPhotoViewModel;
            if (vm != null)
            {
                vm.ClearAllImgs();
            }
        }
        #endregion

        #region 移除某个图片
        private void btnRemoveImg_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var btn = sender as ThreeStateButton;
            if (btn == null)
            {
                return;
            }
            // Each remove button's DataContext is the UploadImgModel it belongs to, which
            // identifies the image to drop.
            var uimg = btn.DataContext as UploadImgModel;
            if (uimg == null)
            {
                return;
            }
            var vm = this.DataContext as UploadPhotoViewModel;
            if (vm != null)
            {
                vm.RemoveImg(uimg);
            }
        }
        #endregion


    }
}
