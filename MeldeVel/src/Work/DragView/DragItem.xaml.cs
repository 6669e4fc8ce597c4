/*
 * Read-only app tile that opens its app on a left-button release, but only when the press also
 * started on the image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DrariBex.Common.Helper;
using DrariBex.Common.TipWindow;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;

namespace MeldeVel.Work.DragView
{
    /// <summary>
    /// Interaction logic for DragItem.xaml
    /// </summary>
    public partial class DragItem : UserControl
    {
        public DragItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True when the pointer entered the image with the left button already held, as when a
        /// press began elsewhere; a release in that state is not treated as a click.
        /// </summary>
        private bool bCanClick;
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var image = sender as Image;
            if (image != null && !bCanClick)
            {
                var var = image.DataContext as AppItemModel;
                if (var != null && var.ParentVM.ParentVM != null)
                {
                    var.ParentVM.ParentVM.AppItemClick(var); 
                }
            }
        }

        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                bCanClick = true;
            }
            else
            {
                bCanClick = false;
            }
        }

        /// <summary>
        /// A press on the image resets the flag, so the matching release counts as a click.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bCanClick = false;
        }
    }
}
