/*
 * Code-behind for a transfer window with separate upload and download pages, backed by a
 * NewUpLoadViewModelEx that serves as its DataContext. Callers add tasks through the two public
 * methods. Each one passes the data to the view model, checks the radio button for the matching
 * page, restores a minimized window and brings it forward. The rbtnUp Checked handler switches
 * pages by toggling which grid and stack panel is visible.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DrariBex.SkyDrive.ViewModel;
using DrariBex.SkyDrive.DataTemplateSel;
using DrariBex.Core.Data;
using DrariBex.Common;
namespace DrariBex.SkyDrive.View
{
    /// <summary>
    /// NewUpLoadView.xaml 的交互逻辑
    /// </summary>
    public partial class NewUpLoadView : Window
    {
        public NewUpLoadViewModelEx ViewModel { get; protected set; }

       

        public NewUpLoadView()
        {
            InitializeComponent();
            titleBar.SetOwner(this,false);
            // The view model gets a back-reference to this window before becoming the DataContext,
            // so bindings see an owned view model.
            ViewModel = new NewUpLoadViewModelEx(5);
            ViewModel.Owner = this;
            DataContext = ViewModel;
            // Checking the upload radio button makes the upload page the starting view.
            rbtnUp.IsChecked = true;
        }

        public void AddUploadLoadTask(string strFolderId, string strFolderName, string strRemark, List<string> filelst, List<string> userids)
        {
            ViewModel.AddUpLoadTask(strFolderId, strFolderName, strRemark, filelst, userids);
            rbtnUp.IsChecked = true;
            if (WindowState == WindowState.Minimized)
            {

                WindowState = WindowState.Normal;
            }
            Show();
            this.Activate();
        }

        /// <summary>
        /// Unlike AddUploadLoadTask, this shows and activates the window before the task is queued,
        /// and restores a minimized window only at the end.
        /// </summary>
        public void AddDownLoadTask(string strSaveFilePath, bool isFile, string strFileOrFolderId, string strFileOrFolderName, double filesize)
        {
            this.Show();
            this.Activate();

            ViewModel.AddDownLoadTask(strSaveFilePath, isFile, strFileOrFolderId, strFileOrFolderName, filesize);
            rbtnDown.IsChecked = true;
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Covers both states of rbtnUp. When it is checked, the upload grid and panel show and the
        /// download ones collapse; otherwise the reverse happens. The selected tab loses its bottom
        /// border. For example, with upload selected the thicknesses are up (1,1,0,0) and down
        /// (1,1,1,1), and with download selected they are down (1,1,1,0) and up (1,1,0,1).
        /// </summary>
        private void rbtnUp_Checked(object sender, RoutedEventArgs e)
        {
            if (rbtnUp.IsChecked == true)
            {
                grdUpPage.Visibility = Visibility.Visible;

                grdDownPage.Visibility = Visibility.Collapsed;

                stkUpload.Visibility = Visibility.Visible;

                stkDownload.Visibility = Visibility.Collapsed;
                rbtnUp.BorderThickness = new Thickness(1, 1, 0, 0);

                rbtnDown.BorderThickness = new Thickness(1, 1, 1, 1);
            }
            else
            {
                grdUpPage.Visibility = Visibility.Collapsed;

                grdDownPage.Visibility = Visibility.Visible;

                stkUpload.Visibility = Visibility.Collapsed;

                stkDownload.Visibility = Visibility.Visible;

                rbtnDown.BorderThickness = new Thickness(1, 1, 1, 0);

                rbtnUp.BorderThickness = new Thickness(1, 1, 0, 1);
            }
        }

        private void rbtnDownStopAll_Click(object sender, RoutedEventArgs e)
        {

        }

        private void rbtnDownStartAll_Click(object sender, RoutedEventArgs e)
        {

        }

        private void rbtnUpStopAll_Click(object sender, RoutedEventArgs e)
        {

        }

        private void rbtnUpStartAll_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
