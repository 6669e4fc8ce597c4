/*
 * Transfer panel with an upload tab and a download tab selected by the rbtnUp and rbtnDown radio
 * buttons. Adding an upload or download task passes the arguments unchanged to
 * TransmissionListViewModel and then checks the matching radio button, so the tab holding the new
 * task is brought to the front. rbtnUp_Checked reads rbtnUp.IsChecked and shows either the upload
 * page and buttons or the download ones, restyling both tab borders.
 */
#region Using Namespace

using System;
using System.Windows;
using System.Windows.Controls;
using DrariBex.SkyDrive.ViewModel;

#endregion

namespace DrariBex.SkyDrive.UpDownLoad
{
    /// <summary>
    /// DrariBex文件传输
    /// </summary>
    public partial class TransmissionList : UserControl
    {
        #region Variables

        // 界面对应ViewModel
        public TransmissionListViewModel ViewModel { get; protected set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public TransmissionList()
        {
            InitializeComponent();

            // Selects the upload tab at startup.
            rbtnUp.IsChecked = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 添加上传文件夹任务
        /// </summary>
        /// <param name="strFolderId">上传到指定的文件夹的Id</param>
        /// <param name="strFolderName">上传到指定的文件夹的Name</param>
        /// <param name="strRemark">文件夹压缩包对应的上传描述</param>
        /// <param name="filelst">文件夹名称</param>
        /// <param name="userids">文件夹名称</param>
        public void AddUploadLoadTask(string strFolderId, string strFolderName, string strRemark, System.Collections.Generic.List<string> filelst, System.Collections.Generic.List<string> userids)
        {
            // ViewModel is not assigned in this class and its setter is protected, so it must be
            // set before either Add method is called, or this call throws a
            // NullReferenceException.
            ViewModel.AddUpLoadTask(strFolderId, strFolderName, strRemark, filelst
                , userids);

            rbtnUp.IsChecked = true;
        }

        /// <summary>
        /// 添加下载任务
        /// </summary>
        /// <param name="strSaveFilePath">保存到的路径</param>
        /// <param name="isFile">文件或文件夹</param>
        /// <param name="strFileOrFolderId">文件或文件夹编号</param>
        /// <param name="strFileOrFolderName">文件或文件夹名称</param>
        public void AddDownLoadTask(string strSaveFilePath, bool isFile, string strFileOrFolderId, string strFileOrFolderName, double filesize)
        {
            ViewModel.AddDownLoadTask(strSaveFilePath, isFile, strFileOrFolderId, strFileOrFolderName, filesize);

            // Switches to the download tab after queueing, mirroring AddUploadLoadTask.
            rbtnDown.IsChecked = true;
        }

        #endregion

        #region EventCallBack

        /// <summary>
        /// 窗体关闭事件
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
        }

        #endregion

        private void rbtnUp_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so null takes the download branch just like false.
            if (rbtnUp.IsChecked == true)
            {
                // 显示左边的内容
                grdUpPage.Visibility = System.Windows.Visibility.Visible;

                grdDownPage.Visibility = System.Windows.Visibility.Collapsed;

                // 显示左边的按钮
                stkUpload.Visibility = System.Windows.Visibility.Visible;

                stkDownload.Visibility = System.Windows.Visibility.Collapsed;

                // The selected tab gets no bottom border so it joins the page beneath it, while
                // the other tab keeps a bottom border of 1; rbtnUp's right border stays 0 in both
                // states.
                Thickness tup = new Thickness(1, 1, 0, 0);
                rbtnUp.BorderThickness = tup;

                Thickness tdown = new Thickness(1, 1, 1, 1);
                rbtnDown.BorderThickness = tdown;
            }
            else
            {

                // 显示左边的内容
                grdUpPage.Visibility = System.Windows.Visibility.Collapsed;

                grdDownPage.Visibility = System.Windows.Visibility.Visible;

                // 显示左边的按钮
                stkUpload.Visibility = System.Windows.Visibility.Collapsed;

                stkDownload.Visibility = System.Windows.Visibility.Visible;

                Thickness tdown = new Thickness(1, 1, 1, 0);
                rbtnDown.BorderThickness = tdown;

                Thickness tup = new Thickness(1, 1, 0, 1);
                rbtnUp.BorderThickness = tup;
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
