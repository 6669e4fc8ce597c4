/*
 * Code-behind for an app icon. Releasing the left button on the image forwards its AppItemModel to
 * the grandparent view model's AppItemClick.
 */
namespace MeldeVel.Work.DragView
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class DragItem : UserControl
    {
        public DragItem()
        {
            InitializeComponent();
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            if(img != null)
            {
                if (!bCanClick)
                {
                    AppItemModel vmmodel = img.DataContext as AppItemModel;
                    if (vmmodel != null)
                    {
                        if (vmmodel.ParentVM.ParentVM != null)
                        {
                            vmmodel.ParentVM.ParentVM.AppItemClick(vmmodel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the pointer entered the image with the left button already held. Pressing on
        /// the image clears it, so a press-and-release on the image counts as a click while a drag
        /// ending over it does not.
        /// </summary>
        bool bCanClick;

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

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bCanClick = false;
        }
    }
}
