/*
 * A dialog for sharing files in three modes: a private link with an extraction code, a public
 * link, or an inside-school share to selected people. The caller passes ids and names to InitData
 * and may call SetMode to hide the mode picker. On load, the embedded list's view model fetches
 * its data asynchronously. The radio buttons choose which panel is visible and what the OK button
 * says. The link buttons call the share service for the first file id only. OK closes with a true
 * result; in the inside mode it first stores the memo and requires at least one selected person.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.Data;
using System.Windows.Forms;
using DrariBex.Common;
using DrariBex.Common.TipWindow;
using DrariBex.SkyDrive.ViewModel;

namespace DrariBex.SkyDrive.View
{
    /// <summary>
    /// ShareForwardWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShareForwardWindow : Window
    {
        /// <summary>
        /// These are set by InitData. When fileIds is null or empty, both link buttons return
        /// without calling the service.
        /// </summary>
        string[] fileIds;
        string[] filenames;

        /// <summary>
        /// Stays null until OK is pressed in the inside-school mode, where it takes the memo text
        /// for the caller to read after the dialog.
        /// </summary>
        public string ShareMemo { get; private set; }

        public ShareForwardWindow()
        {
            InitializeComponent();
            titleBar.SetOwner(this, false);
            ShareMemo = null;

            this.Loaded += ShareForwardWindow_Loaded;

            // The dialog starts with the inside-school mode selected.
            rbtnSchool.IsChecked = true;
        }

        /// <summary>
        /// The list's view model is found through its DataContext. If the DataContext is not a
        /// SelectedAndSearchViewModel, nothing is loaded.
        /// </summary>
        void ShareForwardWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SelectedAndSearchViewModel vm = this.usercontrollist.DataContext as SelectedAndSearchViewModel;
            if (vm != null) vm.AsyncInitData();
        }

        /// <summary>
        /// 文件路径 和 文件名称
        /// </summary>
        /// <param name="filenames"></param>
        public void InitData(string[] fileIds, string[] filenames)
        {
            // Only the references are kept, so later changes to the caller's arrays are seen here.
            this.fileIds = fileIds;
            this.filenames = filenames;

            if (this.filenames != null && this.filenames.Length != 0)
            {
                // Each name is appended with a trailing comma, then the last commas are trimmed.
                // For example, "a.doc" and "b.xls" give "a.doc,b.xls,", which becomes
                // "a.doc,b.xls". A second call appends to the existing text.
                foreach (string filename in this.filenames)
                {
                    txtNames.Text += filename + ",";
                }

                txtNames.Text = txtNames.Text.TrimEnd(',');
            }
        }

        /// <summary>
        /// 是否仅仅分享 邀请分享
        /// </summary>
        public bool OnlyInsideShare { get; set; }

        /// <summary>
        /// Passing true hides the mode picker. Passing false only stores the flag and does not make
        /// a collapsed picker visible again.
        /// </summary>
        public void SetMode(bool isOnlyInsideShare = true)
        {
            this.OnlyInsideShare = isOnlyInsideShare;

            if (isOnlyInsideShare)
            {
                bdShareMode.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// One handler decides the panel from whichever radio is checked. Private is tested first,
        /// then public, and anything else falls through to the inside page. Link modes label OK as
        /// "close", because their links come from separate buttons; the inside mode labels it
        /// "done".
        /// </summary>
        private void rbtnPublic_Checked(object sender, RoutedEventArgs e)
        {
            //私密
            if (rbtnPrivate.IsChecked == true)
            {
                grdSharePrivatePage.Visibility = System.Windows.Visibility.Visible;
                grdSharePublicPage.Visibility = System.Windows.Visibility.Collapsed;
                grdShareInsidePage.Visibility = System.Windows.Visibility.Collapsed;
                btnOK.Content = "关闭";
                return;
            }

            //公开
            if (rbtnPublic.IsChecked == true)
            {
                grdSharePrivatePage.Visibility = System.Windows.Visibility.Collapsed;
                grdSharePublicPage.Visibility = System.Windows.Visibility.Visible;
                grdShareInsidePage.Visibility = System.Windows.Visibility.Collapsed;
                btnOK.Content = "关闭";
                return;
            }

            //校内
            grdSharePrivatePage.Visibility = System.Windows.Visibility.Collapsed;
            grdSharePublicPage.Visibility = System.Windows.Visibility.Collapsed;
            grdShareInsidePage.Visibility = System.Windows.Visibility.Visible;
            btnOK.Content = "完成";
        }

        /// <summary>
        /// A status of "1" shows the URL and swaps the create button for the copy button. A status
        /// of "0" shows the server's message. Null data or any other status shows a generic
        /// call-failed message.
        /// </summary>
        private void rbtnCreatePublicLink_Click(object sender, RoutedEventArgs e)
        {
            HttpShareResultRecord data = null;
            if (this.fileIds == null || this.fileIds.Length == 0) return;

            FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
            proxy.CreatePublicPrivateShare(this.fileIds[0], true, out data);

            if (data != null && data.status == "1")
            {
                txtPublicLink.Text = data.url;
                grdPublicLink.Visibility = System.Windows.Visibility.Visible;

                rbtnCopyPublicLink.Visibility = System.Windows.Visibility.Visible;
                rbtnCreatePublicLink.Visibility = System.Windows.Visibility.Collapsed;

                txtPublicTip.Visibility = System.Windows.Visibility.Collapsed;
                txtPublicError.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (data != null && data.status == "0")
            {
                txtPublicError.Text = data.msg;
            }
            else
            {
                txtPublicError.Text = "接口调用失败!";
            }
        }

        /// <summary>
        /// This mirrors the public link handler but passes false and also shows the returned
        /// password. The copy button offered afterwards copies both the link and the code.
        /// </summary>
        private void rbtnCreatePrivateLink_Click(object sender, RoutedEventArgs e)
        {
            HttpShareResultRecord data = null;
            if (this.fileIds == null || this.fileIds.Length == 0) return;

            FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
            proxy.CreatePublicPrivateShare(this.fileIds[0], false, out data);

            if (data != null && data.status == "1")
            {
                txtPrivateLink.Text = data.url;

                txtPrivatePwd.Text = data.password;


                grdPrivateLink.Visibility = System.Windows.Visibility.Visible;
                grdPrivateLinkPwd.Visibility = System.Windows.Visibility.Visible;

                rbtnCopyLinkAndPwd.Visibility = System.Windows.Visibility.Visible;
                rbtnCreatePrivateLink.Visibility = System.Windows.Visibility.Collapsed;

                txtPrivateTip.Visibility = System.Windows.Visibility.Collapsed;
                txtPrivateError.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (data != null && data.status == "0")
            {
                txtPrivateError.Text = data.msg;
            }
            else
            {
                txtPrivateError.Text = "接口调用失败!";
            }
        }

        private void rbtCopyLinkAndPwd_Click(object sender, RoutedEventArgs e)
        {
            // The clipboard text takes the form "链接:<url> 提取码:<code>", using whatever the two text
            // boxes currently hold.
            string text = "链接:" + this.txtPrivateLink.Text + " 提取码:" + txtPrivatePwd.Text;

            System.Windows.Forms.Clipboard.SetText(text);

            System.Windows.MessageBox.Show("已复制私密分享链接和提取码到剪切板!");
        }

        private void rbtnCopyPublicLink_Click(object sender, RoutedEventArgs e)
        {
            string text = "链接:" + this.txtPublicLink.Text;

            System.Windows.Forms.Clipboard.SetText(text);

            System.Windows.MessageBox.Show("已复制公开分享链接到剪切板!");
        }

        /// <summary>
        /// In both link modes, OK just closes the dialog, since the links were already created.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (rbtnPrivate.IsChecked == true)
            {
                this.DialogResult = true;
                return;
            }

            if (rbtnPublic.IsChecked == true)
            {
                this.DialogResult = true;
                return;
            }

            // The memo is stored before the selection check. If no one is selected, an alert
            // appears and the dialog stays open, and the memo is stored again on the next press.
            // If the view model is missing, the check is skipped and the dialog closes.
            this.ShareMemo = this.txtMemo.Text;
            SelectedAndSearchViewModel vm = this.usercontrollist.DataContext as SelectedAndSearchViewModel;
            if (vm != null && !vm.IsExistSelectedItem())
            {
                TipAlert alert = new TipAlert(DrariBex.Common.TipWindow.MessageBoxState.Alert, "尚未选择任何分享人员!", this);
                alert.ShowDialog();
                return;
            }

            this.DialogResult = true;
        }
    }
}
