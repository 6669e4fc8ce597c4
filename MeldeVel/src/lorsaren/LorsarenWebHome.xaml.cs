/*
 * Code-behind for a home entry control: pointer enter swaps in the highlighted icon and hover text
 * colour, pointer leave restores the normal icon and grey text, and a left click hands off to a
 * shared service to open the campus space.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;

namespace MeldeVel.lorsaren
{
    /// <summary>
    /// Interaction logic for LorsarenWebHome.xaml
    /// </summary>
    public partial class LorsarenWebHome : UserControl
    {
        public LorsarenWebHome()
        {
            // Must run first: it creates imgWebhome and txtWebHome, which the handlers below
            // assign to.
            InitializeComponent();
        }
        /// <summary>
        /// 鼠标进入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // A new image is built on every enter rather than cached, and it replaces the current
            // Source.
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri("/DrariBex.Common;component/CustomResources/newmainview/yunpingtai_h.png", UriKind.RelativeOrAbsolute);
            bi.EndInit();
            imgWebhome.Source = bi;
            // ConvertFromString parses the ARGB hex text into a boxed Color, which is cast before
            // being wrapped in a brush.
            txtWebHome.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4C8DF3")); ;
        }
        /// <summary>
        /// 鼠标移出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri("/DrariBex.Common;component/CustomResources/newmainview/yunpingtai.png", UriKind.RelativeOrAbsolute);
            bi.EndInit();
            imgWebhome.Source = bi;
            txtWebHome.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff666666")); ;
        }
        /// <summary>
        /// 进入互动空间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // No state is checked here, so each click calls the service again.
            DrariBex.Core.ServiceUtils.EnterLorsarenCampus();
        }
    }
}
