/*
 * A user control that creates its own UploadViewModel, makes it the DataContext for its bindings
 * and forwards owner setup and upload requests to it unchanged. It has two entry points, one for a
 * single recipient id and one for a list of user ids.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;


using DrariBex.SkyDrive.ViewModel;
using DrariBex.Common.TipWindow;


namespace DrariBex.SkyDrive.View
{
    /// <summary>
    /// UploadControl.xaml 的交互逻辑
    /// </summary>
    public partial class UploadControl : UserControl
    {
        public UploadViewModel ViewModel
        {
            get;
            private set;
        }

        public UploadControl()
        {
            InitializeComponent();

            // The view model is created here and the setter is private, so this is its only
            // assignment.
            ViewModel = new UploadViewModel();
            this.DataContext = ViewModel;
        }


        private System.Windows.Window owner;

        /// <summary>
        /// The owner is kept in this control and also handed to the view model.
        /// </summary>
        public void InitOwner(System.Windows.Window owner)
        {
            this.owner = owner;

            if(null != ViewModel)
            {
                ViewModel.InitOwner(owner);
            }
        }


        /// <summary>
        /// strTeacherId names one recipient and is passed to the view model unchanged.
        /// </summary>
        public void AddUploadData(string strFolderName, string strFolderId ,
                List<string> filelst, string strTeacherId)
        {
            if (ViewModel != null)
            {
                ViewModel.AddUploadData(strFolderName, strFolderId, filelst, strTeacherId);
            }
        }

        /// <summary>
        /// Works like AddUploadData, but takes a list of user ids.
        /// </summary>
        public void AddUpLoadDataInGroup(string strFolderName, string strFolderId,
                List<string> filelst,
                List<string> userids)
        {
            if (ViewModel != null)
            {
                ViewModel.AddUpLoadDataInGroup(strFolderName, strFolderId, filelst, userids);
            }
        }
    }
}
