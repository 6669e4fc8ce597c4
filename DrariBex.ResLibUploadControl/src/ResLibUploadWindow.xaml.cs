/*
 * Hosts the upload control in a window that can be dragged and resized, and passes ExistUploading
 * and StopUpload through to that control for the manager's close handling. Three thumbs resize the
 * window by drag deltas, keeping the height at 492 or more and the width at 400 or more.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using Telerik.Windows.Controls;

namespace DrariBex.ResLibUploadControl.ResLib
{
    /// <summary>
    /// Interaction logic for ResLibUploadWindow.xaml
    /// </summary>
    public partial class ResLibUploadWindow : Window
    {
        public ResLibUploadWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A drag that would take Height below 492 is ignored rather than clamped. With Height 500
        /// and a change of -10, the result 490 fails the check and Height stays 500. If Height is
        /// already under 492, it is snapped back to 492.
        /// </summary>
        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (this.Height >= 492)
            {
                if (this.Height + e.VerticalChange >= 492)
                    this.Height += e.VerticalChange;
            }
            else
            {
                this.Height = 492;
            }
        }

        private void Thumb_DragDelta_1(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (this.Width >= 400)
            {
                if (this.Width + e.HorizontalChange >= 400)
                {
                    this.Width += e.HorizontalChange;
                    if (this.Width <= 400) this.Width = 400;
                }
            }
            else
            {
                this.Width = 400;
            }
        }

        /// <summary>
        /// This corner thumb applies the height and width rules independently, so a diagonal drag
        /// can change one dimension while the other is rejected.
        /// </summary>
        private void Thumb_DragDelta_2(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (this.Height >= 492)
            {
                if (this.Height + e.VerticalChange >= 492)
                {
                    this.Height += e.VerticalChange;
                }
            }
            else
            {
                this.Height = 492;
            }

            if (this.Width >= 400)
            {
                if (this.Width + e.HorizontalChange >= 400)
                {
                    this.Width += e.HorizontalChange;
                    if (this.Width <= 400) this.Width = 400;
                }
            }
            else
            {
                this.Width = 400;
            }
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // When the window was created by ResLibUploadMnger.Init, Close raises its Closing
            // handler, which cancels the close and hides the window instead.
            this.Close();
        }
        public bool ExistUploading()
        {
            return this.uploadctrl.ExistUploading();
        }
        public void StopUpload()
        {
            this.uploadctrl.StopUpload();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove is called only while the left button is down, because it throws
                // otherwise.
                this.DragMove();
            }
        }
    }
}
