/*
 * Modal prompt for a download choice: both download buttons close the window with DialogResult
 * true and differ only in IsCreateNew, while cancel closes it with false.
 */
#region Using Namespace

using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Windows.Threading;

#endregion

namespace DrariBex.SkyDrive.UpDownLoad
{
    /// <summary>
    /// DrariBex文件传输
    /// </summary>
    public partial class DownTipWindow : Window
    {
        //是否新建
        public bool IsCreateNew { get; private set; }

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public DownTipWindow()
        {
            InitializeComponent();
            titleBar.SetOwner(this, false);
        }

        #endregion

        #region EventCallBack


        private void btnDown1_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            // Setting DialogResult closes the dialog; IsCreateNew is assigned afterwards but stays
            // on the instance, so callers can read it after ShowDialog returns true.
            IsCreateNew = false;
        }

        private void btnDown2_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            IsCreateNew = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion
    }
}
