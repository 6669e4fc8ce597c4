/*
 * Collects the applicant's message for a request to join a group. InitData fills the window with
 * the user's name, header image and the group name. OK stores the typed text in ApplyDsp and
 * closes with DialogResult true, while Close closes with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DrariBex.Contacts
{
    /// <summary>
    /// ApplyforGroup.xaml 的交互逻辑
    /// </summary>
    public partial class ApplyforGroup : Window
    {
        public ApplyforGroup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set only by the OK handler, so it stays null when the window is closed any other way.
        /// </summary>
        public string ApplyDsp { get; set; }

        private string strUserId;
        private string strGroupId;

        /// <summary>
        /// Call before showing the window. The header string is parsed with RelativeOrAbsolute, so
        /// a relative resource path or an absolute address both load, but a null or malformed
        /// string makes the Uri constructor throw.
        /// </summary>
        public void InitData(string strUserName, string strUserId, string strUserHeaderURL, string strGroupName, string strGroupId)
        { 
            this.strUserId = strUserId;
            this.strGroupId = strGroupId;

            txtName.Text = strUserName;
            txtName1.Text = strUserName;

            BitmapImage bm = new BitmapImage();
            bm.BeginInit();

            bm.UriSource = new Uri(strUserHeaderURL, UriKind.RelativeOrAbsolute);
            bm.EndInit();

            imgHeader.Source = bm;
            txtGrroupName.Text = strGroupName;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.ApplyDsp = this.txtCheckMsg.Text;
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 标题拖动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // WPF's DragMove throws unless the left button is held, so the check keeps a stray
            // event from raising an exception.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
