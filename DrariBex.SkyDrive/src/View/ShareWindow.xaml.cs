/*
 * Code-behind of a modal dialog that shares files with other users. The caller first calls
 * InitData with the file names and the id of a user to preselect, then shows the dialog. On a true
 * DialogResult the caller can read ShareMemo and call GetCurrentFolder to get the memo and the
 * folder chosen in the folder tree. The confirm handler closes the dialog only when the user
 * list's view model reports a selection.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using DrariBex.Common;
using DrariBex.Common.TipWindow;

using DrariBex.Core.ViewModel;
using DrariBex.Core.Proxy;
using DrariBex.Core.Data;


using DrariBex.SkyDrive.ViewModel;
using DrariBex.Common.Helper;
using Microsoft.Win32;


namespace DrariBex.SkyDrive.View
{
    /// <summary>
    /// ShareWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShareWindow : Window
    {
        /// <summary>
        /// Holds the array passed to InitData, so the caller's array is shared rather than copied.
        /// </summary>
        private String[] filenames;

        /// <summary>
        /// Stays null from the constructor until the confirm button is clicked, so a cancelled
        /// dialog leaves it null.
        /// </summary>
        public string ShareMemo
        {
            get;
            private set;
        }

        public ShareWindow()
        {
            InitializeComponent();
            this.titleBar.SetOwner(this, false);

            this.ShareMemo = null;

            // The folder tree gets its own view model, and GetCurrentFolder reads the selection
            // back from it.
            this.foldertree.DataContext = new UploadFolderTreeViewModel();
        }

        /// <summary>
        /// Both outputs are set to null first and then filled by the folder tree's own
        /// GetCurrentFolder.
        /// </summary>
        public void GetCurrentFolder(out string strFolderName, out string strFolderId)
        {
            strFolderId = null;
            strFolderName = null;

            this.foldertree.GetCurrentFolder(out strFolderName, out strFolderId);
        }

        public void InitData(String[] filenames, string strOtherUserId)
        {
            this.filenames = filenames;
            // A null or empty array leaves the name box untouched.
            if ((null != filenames) && (0 != filenames.Length))
            {
                foreach (string filename in filenames)
                {
                    txtNames.Text += filename + "," ;
                }

                // Each name is followed by a comma, so the trailing one is trimmed: "a.txt" and
                // "b.txt" become "a.txt,b.txt," and then "a.txt,b.txt".
                txtNames.Text = txtNames.Text.TrimEnd(',');
            }


            #region 显示所有可选人员

            if (DrariBexUserManager.Instence.OrgChartInfo.Friend != null)
            {
                ObservableCollection<TreeListItemViewModel> friendlist = new ObservableCollection<TreeListItemViewModel>();
                foreach (OrgChartTree src in DrariBexUserManager.Instence.OrgChartInfo.Friend)
                {
                    TreeListItemViewModel element = new TreeListItemViewModel(src);

                    if (DrariBexUserManager.Instence.CurrentUser != null
                        && src.Id == "myFriend" + DrariBexUserManager.Instence.CurrentUser.TreeItem.Username)
                    {
                        if (element.ChildrenCountDis == null)
                        {
                            element.SetChildrenCountDis();
                        }
                        friendlist.Insert(0, element);

                    }
                    else
                    {
                        if (element.ChildrenCountDis == null)
                        {
                            element.SetChildrenCountDis();
                        }
                        friendlist.Add(element);
                    }


                }
            }
            // Preselects the user given by strOtherUserId in the user list before that list loads
            // its data.
            this.usercontrollist.SelCurUserForUserId(strOtherUserId);

            SelectedAndSearchViewModel svm = this.usercontrollist.DataContext as SelectedAndSearchViewModel;
            if (svm != null)
            {
                // The data load only starts when the user list's DataContext is a
                // SelectedAndSearchViewModel, and otherwise it is skipped.
                svm.AsyncInitData();
            }

            #endregion
        }



        /// <summary>
        /// The memo is stored before the selection check, so it is kept even when the warning keeps
        /// the dialog open.
        /// </summary>
        private void RadButton_Click_2(object sender, RoutedEventArgs e)
        {
            this.ShareMemo = this.txtMemo.Text;

            SelectedAndSearchViewModel ctrl = this.usercontrollist.DataContext as SelectedAndSearchViewModel;

            // If no user is selected, the warning is shown and the method returns without setting
            // DialogResult, so the dialog stays open. If the DataContext is not a
            // SelectedAndSearchViewModel, the check is skipped and the dialog closes with true.
            if (ctrl != null && !ctrl.IsExistSelectedItem())
            {
                TipAlert ta = new TipAlert(MessageBoxState.Warn, "尚未选择任何分享人员!",this);
                ta.ShowDialog();
                return;
            }
            this.DialogResult = true;
        }

    }
}
