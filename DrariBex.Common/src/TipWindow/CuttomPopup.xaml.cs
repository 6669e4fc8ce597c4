/*
 * Shows a message in a popup near the bottom-right of the desktop work area that closes itself
 * after a countdown or when its button is clicked. The constructor places it and starts a
 * one-second WinForms timer, and each tick lowers a counter until the popup closes and the timer
 * stops.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DrariBex.Common.TipWindow
{
    /// <summary>
    /// CuttomPopup.xaml 的交互逻辑
    /// </summary>
    public partial class CuttomPopup : Popup
    {
        System.Windows.Forms.Timer timer;
        /// <summary>
        /// Starting at 5, six ticks take this to -1, so the seventh tick closes the popup, about
        /// seven seconds after construction rather than after opening.
        /// </summary>
        int i = 5;
        public CuttomPopup()
        {
            InitializeComponent();
            this.Opened += new EventHandler(CustomPopup_Opened);
            // The offsets are measured back from the work area's bottom-right corner and act as
            // screen coordinates because Placement is Absolute.
            VerticalOffset = SystemParameters.WorkArea.BottomRight.Y - 160;
            HorizontalOffset = SystemParameters.WorkArea.BottomRight.X - 240;
            timer = new System.Windows.Forms.Timer();
            timer.Interval = 1000;
            timer.Tick += new System.EventHandler(timer_Tick);
            timer.Start();
            Placement = PlacementMode.Absolute;
        }
        public CuttomPopup(string strMsg)
            : this()
        {
            lb.Text = strMsg;
        }
        private void CustomPopup_Opened(object sender, EventArgs e)
        {

        }

        private void timer_Tick(object sender, System.EventArgs e)
        {
            if (i < 0)
            {
                IsOpen = false;
                timer.Stop();
                return;
            }
            i--;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.IsOpen = false;
            this.timer.Stop();
        }
    }
}
