/*
 * Shows one image at a time from a shared list of chat messages in a single reusable window, and
 * lets the user zoom, rotate, drag to pan, save, copy, and step to neighbouring image messages
 * with the arrow keys. ShowImageView either creates the window or, if it is already open, reloads
 * it with a new message id. The static imageWin, isOpen and messagelist fields hold that one
 * instance and the list it searches. LoadImage and the arrow-key handler each turn a message into
 * a file path through ContactWindowBase.GetImagePath, read its pixel size with System.Drawing, and
 * size imgPanel to match. The zoom handlers then scale from those stored sizes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using DrariBex.Core.GardaVia;
using System.Collections.ObjectModel;
using System.Windows.Interop;
using System.Collections.Concurrent;
using DrariBex.Core.Node;
using System.Windows.Threading;
using TencentIMSDK;

namespace DrariBex.Contacts
{
    /// <summary>
    /// ImageViewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageViewWindow : Window
    {
        /// <summary>
        /// The single shared viewer; it is only meaningful while isOpen is true, which the Closed
        /// handler clears.
        /// </summary>
        private static ImageViewWindow imageWin = null;
        private static bool isOpen = false;
        NodeBase vm;
        string imageId;
        int imageWidth;
        int imageHeight;
        string imagefile;
        GardaViaMessageItemViewModel currentMsg;
        /// <summary>
        /// Searched by LoadImage and the arrow keys. It is replaced on every ShowImageView call, so
        /// a new call also changes what an already open window navigates through.
        /// </summary>
        private static ObservableCollection<GardaViaMessageItemViewModel> messagelist = new ObservableCollection<GardaViaMessageItemViewModel>();


        #region publicmethod

        public static void ShowImageView(NodeBase vm, string id, ObservableCollection<GardaViaMessageItemViewModel> messagelist)
        {
            // With no list passed, the list falls back to the one on vm's chat view, so vm must be
            // non-null in that case.
            if (messagelist == null)
            {
                ImageViewWindow.messagelist = vm.GetChartView().Messagelist;
            }
            else
            {
                ImageViewWindow.messagelist = messagelist;
            }
            // Only one viewer exists at a time; a later call reuses it instead of opening a second
            // window.
            if (!isOpen)
            {
                imageWin = new ImageViewWindow(vm, id);
                imageWin.Closed += new EventHandler(imageWin_Closed);
                isOpen = true;

                // The constructor ignores its arguments, so id and vm are set here before Show.
                // Window_Loaded then calls LoadImage, which needs both.
                imageWin.imageId = id;
                imageWin.vm = vm;

                imageWin.Show();
            }
            else
            {
                imageWin.ReloadImage(vm, id);
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public static void CloseImageView()
        {
            if (isOpen)
            {
                imageWin.Close();
            }
        }

        /// <summary>
        /// Static, so isOpen is cleared however the window closes: the close button, CloseImageView
        /// or the system.
        /// </summary>
        static void imageWin_Closed(object sender, EventArgs e)
        {
            isOpen = false;
        }
        #endregion //publicmethod
        private ImageViewWindow(NodeBase vm, string id)
        {
            InitializeComponent();
        }


        private void ReloadImage(NodeBase vm, string id)
        {
            this.vm = vm;
            this.imageId = id;
            LoadImage();
        }
        /// <summary>
        /// scale is the zoom factor relative to the image's pixel size, and step is the change per
        /// click or wheel notch. rotateCount picks 0, 90, 180 or 270 degrees.
        /// </summary>
        double scale = 1;
        double step = 0.2;
        private int rotateCount = 0;
        /// <summary>
        /// Takes the first message in messagelist whose UUID equals imageId. Nothing changes if vm
        /// or the list is null, no message matches, or the match's Type is not "1".
        /// </summary>
        private void LoadImage()
        {
            if (this.vm != null && messagelist != null)
            {
                var list = messagelist.Where(item => { return item.UUID == imageId; });
                if (list != null && list.Count() > 0)
                {
                    currentMsg = list.ElementAt(0);
                    if (currentMsg.Type == "1")
                    {
                        this.imagefile = ContactWindowBase.GetImagePath(currentMsg);
                        // An empty path returns early and leaves the previously shown image in
                        // place.
                        if (string.IsNullOrWhiteSpace(imagefile))
                            return;
                        // The file is opened only to read width and height. The using block closes
                        // the stream before imgPanel is pointed at the path.
                        using (System.IO.FileStream fs = new System.IO.FileStream(imagefile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            System.Drawing.Image img = System.Drawing.Image.FromStream(fs);
                            imageWidth = img.Width;
                            imageHeight = img.Height;
                            // The panel starts at the image's pixel size, which is scale 1. The
                            // zoom handlers multiply the stored imageWidth and imageHeight, not
                            // the current panel size.
                            imgPanel.Width = imageWidth;
                            imgPanel.Height = imageHeight;
                        }
                        imgPanel.Source = this.imagefile;
                    }
                }
            }
        }

        #region event
        /// <summary>
        /// The first load happens here because ShowImageView sets imageId and vm after construction
        /// but before Show.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadImage();
        }

        private void btnMinimum_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Swaps the maximize button for the restore button. btnReduction_Click only restores the
        /// window state and does not swap them back.
        /// </summary>
        private void btnMaxmum_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Maximized;
            btnMaxmum.Visibility = System.Windows.Visibility.Collapsed;
            btnReduction.Visibility = System.Windows.Visibility.Visible;

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            btnReduction.Visibility = System.Windows.Visibility.Collapsed;
            btnMaxmum.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnReduction_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Normal;
        }

        /// <summary>
        /// Each click adds step until scale reaches 5. For example, a 400x300 image at scale 1.2
        /// becomes 480x360.
        /// </summary>
        private void btnFangda_Click(object sender, RoutedEventArgs e)
        {
            if (this.scale >= 5)
                return;
            this.scale += this.step;
            // The int cast truncates the scaled size toward zero.
            this.imgPanel.Height = (int)(this.imageHeight * this.scale);
            this.imgPanel.Width = (int)(this.imageWidth * this.scale);
        }

        private void btnSuoxiao_Click(object sender, RoutedEventArgs e)
        {
            // Stops once scale is at or below step, so from 1 it goes down to about 0.2 and never
            // reaches zero.
            if (this.scale <= step)
                return;
            this.scale -= this.step;
            this.imgPanel.Height = (int)(this.imageHeight * this.scale);
            this.imgPanel.Width = (int)(this.imageWidth * this.scale);
        }

        /// <summary>
        /// rotateCount cycles 1, 2, 3, 0 across clicks, and each value maps to a quarter turn more
        /// on imgRotateTransform.
        /// </summary>
        private void btnXuanzhuan_Click(object sender, RoutedEventArgs e)
        {
            this.rotateCount++;
            if (this.rotateCount >= 4)
            {
                rotateCount = 0;
            }
            switch (this.rotateCount)
            {
                case 0:
                    this.imgRotateTransform.Angle = 0;
                    break;
                case 1:
                    this.imgRotateTransform.Angle = 90;
                    break;
                case 2:
                    this.imgRotateTransform.Angle = 180;
                    break;
                case 3:
                    this.imgRotateTransform.Angle = 270;
                    break;
                default:
                    break;
            }
        }

        private void btnBaocun_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.Title = "保存";
            string extension = System.IO.Path.GetExtension(this.imagefile);
            dialog.Filter = string.Format("{0}|*.{0}", extension);
            // The suggested name is the current tick count followed by the source file's
            // extension.
            dialog.FileName = string.Format("{0}" + System.IO.Path.GetExtension(this.imagefile), DateTime.Now.Ticks);
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (!System.IO.File.Exists(this.imagefile))
                    return;

                // Overwrites any file at the chosen path; the earlier check returns silently if
                // the source file no longer exists.
                System.IO.File.Copy(this.imagefile, dialog.FileName, true);


            }
        }

        /// <summary>
        /// GIF files go to the clipboard as the System.Drawing.Image under a ".gif" format name.
        /// Other files are re-encoded into a BitmapImage and placed with SetImage.
        /// </summary>
        private void btnFuzhi_Click(object sender, RoutedEventArgs e)
        {

            if (!System.IO.File.Exists(this.imagefile))
                return;

            // Image.FromFile keeps the file open until Dispose at the end of this method.
            System.Drawing.Image img = System.Drawing.Image.FromFile(this.imagefile);

            if (System.IO.Path.GetExtension(this.imagefile).ToLower() == ".gif")
            {
                System.Windows.Forms.DataFormats.GetFormat(".gif");
                System.Windows.Clipboard.SetData(".gif", img);

            }
            else
            {
                MemoryStream ms = new MemoryStream();
                // Saves in the image's own encoding. The BitmapImage gets its own copy of the
                // bytes, so ms can be closed after EndInit.
                img.Save(ms, img.RawFormat);
                BitmapImage bm = new BitmapImage();
                bm.BeginInit();
                bm.StreamSource = new MemoryStream(ms.ToArray());

                bm.EndInit();
                ms.Close();
                System.Windows.Clipboard.SetImage(bm);
            }
            img.Dispose();
        }
        #endregion //event

        /// <summary>
        /// Left and Right search from the current message's index for the nearest earlier or later
        /// message of Type "1" and show it, resetting scale and rotateCount. Nothing changes if
        /// currentMsg is not in the list or no such message exists.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (this.IsLoaded)
            {
                if (e.Key == Key.Left)
                {
                    // currentMsg comes from the last load. IndexOf gives -1 if the list has since
                    // been replaced, and the key then does nothing.
                    int index = messagelist.IndexOf(currentMsg);
                    if (index != -1)
                    {
                        for (int i = index - 1; i >= 0; i--)
                        {
                            if (messagelist[i].Type == "1")
                            {
                                currentMsg = messagelist[i];
                                this.imagefile = ContactWindowBase.GetImagePath(currentMsg);
                                // An empty path ends the search instead of moving on to the next
                                // candidate.
                                if (string.IsNullOrWhiteSpace(imagefile))
                                    return;
                                using (System.IO.FileStream fs = new System.IO.FileStream(imagefile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                                {
                                    System.Drawing.Image img = System.Drawing.Image.FromStream(fs);
                                    imageWidth = img.Width;
                                    imageHeight = img.Height;
                                    imgPanel.Width = imageWidth;
                                    imgPanel.Height = imageHeight;
                                }
                                imgPanel.Source = this.imagefile;
                                this.scale = 1;
                                this.rotateCount = 0;
                                return;

                            }
                        }

                    }
                }
                else if (e.Key == Key.Right)
                {
                    int index = messagelist.IndexOf(currentMsg);
                    if (index != -1)
                    {
                        for (int i = (index + 1); i < messagelist.Count; i++)
                        {
                            if (messagelist[i].Type == "1")
                            {
                                currentMsg = messagelist[i];
                                this.imagefile = ContactWindowBase.GetImagePath(currentMsg);
                                if (string.IsNullOrWhiteSpace(imagefile))
                                    return;
                                using (System.IO.FileStream fs = new System.IO.FileStream(imagefile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                                {
                                    System.Drawing.Image img = System.Drawing.Image.FromStream(fs);
                                    imageWidth = img.Width;
                                    imageHeight = img.Height;
                                    imgPanel.Width = imageWidth;
                                    imgPanel.Height = imageHeight;

                                }
                                imgPanel.Source = this.imagefile;
                                this.scale = 1;
                                this.rotateCount = 0;
                                return;

                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Drag-to-pan state: isDown is true while a button is held, and xOffset and yoffset are
        /// the scroll offsets at the moment of the press.
        /// </summary>
        bool isDown = false;
        double xOffset = 0, yoffset = 0;
        /// <summary>
        /// Any mouse button starts a drag; the press point and current offsets are the baseline for
        /// scvImage_MouseMove.
        /// </summary>
        private void ScrollViewer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.mouseDownPoint = e.GetPosition(this.scvImage);
            this.isDown = true;
            this.xOffset = this.scvImage.HorizontalOffset;
            this.yoffset = this.scvImage.VerticalOffset;
        }

        private void ScrollViewer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.isDown = false;
        }

        /// <summary>
        /// Leaving the viewer ends the drag, so a release made outside it cannot leave panning
        /// stuck on.
        /// </summary>
        private void ScrollViewer_MouseLeave(object sender, MouseEventArgs e)
        {
            this.isDown = false;
        }
        Point mouseDownPoint;
        /// <summary>
        /// The content follows the mouse: the new offset is the offset at press minus the movement,
        /// clamped to 0 and the scrollable size. For example, press at x=100 with offset 50, then
        /// move to x=70: 50-(-30)=80.
        /// </summary>
        private void scvImage_MouseMove(object sender, MouseEventArgs e)
        {
            // Any mouse movement discards partly accumulated wheel delta.
            detalTotal = 0;
            if (isDown == true)
            {
                var pt = e.GetPosition(this.scvImage);
                var detaX = pt.X - this.mouseDownPoint.X;
                var detaY = pt.Y - this.mouseDownPoint.Y;
                double scrollX = xOffset - detaX;
                double scrollY = yoffset - detaY;
                scrollX = Math.Min(Math.Max(scrollX, 0), this.scvImage.ScrollableWidth);
                scrollY = Math.Min(Math.Max(scrollY, 0), this.scvImage.ScrollableHeight);
                this.scvImage.ScrollToHorizontalOffset(scrollX);
                this.scvImage.ScrollToVerticalOffset(scrollY);
            }

        }
        /// <summary>
        /// Accumulates negated wheel deltas, so rolling up (positive Delta) drives it negative.
        /// </summary>
        double detalTotal = 0;

        /// <summary>
        /// One standard 120 notch up reaches -120 and zooms in, and one notch down reaches +120 and
        /// zooms out. Smaller deltas add up until they reach ±120.
        /// </summary>
        private void imgPanel_MouseWheel(object sender, MouseWheelEventArgs e)
        {//放大缩小
            detalTotal += -e.Delta;
            if (detalTotal <= -120)
            {
                detalTotal = 0;

                // This limit differs from btnFangda_Click: from scale 1 it still steps from 5.0 to
                // about 5.2 before stopping.
                if (this.scale >= 5.1)
                {
                    return;
                }
                this.scale += this.step;
                this.imgPanel.Height = (int)(this.imageHeight * this.scale);
                this.imgPanel.Width = (int)(this.imageWidth * this.scale);
            }
            else if (detalTotal >= 120)
            {
                // Zoom-out by wheel stops at 0.3 or below, so from scale 1 the lowest reached is
                // about 0.2.
                if (this.scale <= 0.3)
                {
                    return;
                }
                this.scale -= this.step;
                this.imgPanel.Height = (int)(this.imageHeight * this.scale);
                this.imgPanel.Width = (int)(this.imageWidth * this.scale);
                detalTotal = 0;
            }
        }
    }
}
