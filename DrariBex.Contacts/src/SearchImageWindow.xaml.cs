/*
 * Shows one image file in a reusable window with wheel zoom, drag panning, a thumbnail navigator,
 * previous/next browsing across image files found on disk, full-screen toggling and saving a copy.
 * Callers use the static instance and call InitImage or InitGroupNoticeImage. These load the
 * bitmap, reset the zoom text and window bounds, collect nearby images into imageFilelst sorted by
 * creation time, and size the thumbnail canvas cavs through InitZoom. The main view scr and the
 * thumbnail rectangle rect stay in step through one scale factor, cavs size over image size:
 * scrolling or zooming moves rect through SetRectSize, and dragging rect scrolls scr. Closing only
 * hides the window, so the same instance can be shown again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
namespace DrariBex.Contacts
{
    /// <summary>
    /// SearchImageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SearchImageWindow : Window
    {
        /// <summary>
        /// Path of the image shown now; the arrow handlers find it in imageFilelst by exact string
        /// match to pick its neighbours.
        /// </summary>
        string strCurrentImagePath;
        /// <summary>
        /// Window position captured in Window_ContentRendered; every InitImage call moves the
        /// window back there. Until the first render both values stay 0.
        /// </summary>
        private double firstleft;
        private double firsttop;
        /// <summary>
        /// The only instance, since the constructor is private; closing merely hides it (see
        /// Window_Closing), so it can be filled again by InitImage.
        /// </summary>
        public static readonly SearchImageWindow SearchImageWin = new SearchImageWindow();

        /// <summary>
        /// Browsable files in creation-time order, replaced only when InitImage finds files; an
        /// empty list makes both arrow handlers do nothing.
        /// </summary>
        List<string> imageFilelst = new List<string>();

        private SearchImageWindow()
        {
            InitializeComponent();
            // Resizing changes how much of the image fits, so the navigator rectangle and its
            // visibility are recomputed.
            this.SizeChanged += new SizeChangedEventHandler(SearchImageWindow_SizeChanged); 
        }

        /// <summary>
        /// True while the window fills the work area; btnMax_Click uses it to choose between
        /// enlarging and restoring from dLeft, dTop, dWidthBak and dHeightBak.
        /// </summary>
        private bool bMax;
        private double dWidthBak;
        private double dHeightBak;
        private double dLeft;
        private double dTop;
        /// <summary>
        /// Mouse position and scroll offsets saved on a left press in scr; scr_MouseMove adds the
        /// movement since then to these offsets. The wheel handler also refreshes the offsets.
        /// </summary>
        private Point startpoint;
        private double veroffset;
        private double horoffset;
        /// <summary>
        /// Drag state for the navigator rectangle: press point in cavs, whether the press started
        /// on rect, and rect's canvas position at that moment.
        /// </summary>
        private Point rectStartPoint;
        private bool isRectMouseOver;
        private double rectleft0;
        private double recttop0;
        /// <summary>
        /// Resets the window to its starting state and loads the given image: zoom text back to
        /// 100%, full-screen flag cleared with its icon and tooltip, and the window returned to its
        /// first rendered position at 1000 by 650. When a path is given, image files near it fill
        /// imageFilelst and the arrows are shown or hidden by the file's index. Without isGroupEx
        /// the search covers the parent of the file's folder; with it, the file's own folder.
        /// Returns false only when image is null.
        /// </summary>
        private bool InitImage(ImageSource imagesource, string strImagePath = null,bool isGroupEx=false)
        {
            this.txt.Text = "100%";
            this.bMax = false;
            BitmapImage image2 = new BitmapImage();
            image2.BeginInit();
            image2.UriSource = new Uri("/DrariBex.Contacts;component/Image/全屏.png", UriKind.RelativeOrAbsolute);
            image2.EndInit();
            this.imageMax.Source = image2;
            base.Left = this.firstleft;
            base.Top = this.firsttop;
            base.Width = 1000.0;
            base.Height = 650.0;
            this.btnMax.ToolTip = "全屏";
            this.image.Source = strImagePath;
            BitmapImage bmpImage = imagesource as BitmapImage;
            if (!string.IsNullOrWhiteSpace(strImagePath))
            {
                strCurrentImagePath = strImagePath;
                FileInfo[] files = null;
                if (!isGroupEx)
                {
                    GetImages(strCurrentImagePath, out files);
                }
                else
                {
                    GetImagesForGroupEx(strCurrentImagePath, out files);
                }
                if (files != null && files.Length > 0)
                {
                    // Sorting by creation time fixes the previous/next order that the arrow
                    // handlers walk.
                    var linqResult = files.OrderBy(item => item.CreationTime).Select(item => item.FullName);
                    imageFilelst = new List<string>(linqResult);
                    // Linear search for the current path; if it is absent, iIndex ends equal to
                    // Count.
                    int iIndex = 0;
                    foreach (string str in imageFilelst)
                    {
                        if (str == strCurrentImagePath)
                            break;
                        iIndex++;
                    }
                    // With one file the arrows are left as they were. Example: with 5 files, index
                    // 0 hides the left arrow and shows the right one; index 4 does the opposite.
                    if (imageFilelst.Count > 1)
                    {
                        if (iIndex == 0)
                        {
                            this.bdLeft.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            this.bdLeft.Visibility = System.Windows.Visibility.Visible;
                        }

                        if (iIndex == imageFilelst.Count - 1)
                        {
                            this.bdRight.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            this.bdRight.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
            }

            if (this.image != null)
            {
                // The image element takes the source's own size, which is the 100% that the zoom
                // text shows.
                this.image.Width = imagesource.Width;
                this.image.Height = imagesource.Height;


                // InitZoom runs last so the navigator is measured against the final image size.
                this.InitZoom(bmpImage);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Entry for an ordinary file; does nothing if the file does not exist. Browsing then
        /// covers image files under the parent of the file's folder.
        /// </summary>
        public void InitImage(string imagefile)
        {
            if (File.Exists(imagefile))
            {
                BitmapImage image2 = new BitmapImage();
                image2.BeginInit();
                image2.UriSource = new Uri(imagefile, UriKind.RelativeOrAbsolute);
                image2.EndInit();

                this.InitImage(image2, imagefile);
            }
        }

        /// <summary>
        /// Same as InitImage(string), except browsing stays within the file's own folder and its
        /// subfolders.
        /// </summary>
        public void InitGroupNoticeImage(string imagefile)
        {
            if (File.Exists(imagefile))
            {
                BitmapImage image2 = new BitmapImage();
                image2.BeginInit();
                image2.UriSource = new Uri(imagefile, UriKind.RelativeOrAbsolute);
                image2.EndInit();

                InitImage(image2, imagefile, true);
            }
        }

        /// <summary>
        /// Switches the shown image while browsing, without touching the window bounds or
        /// imageFilelst. It resets the zoom text to 100% and updates strCurrentImagePath so the
        /// next arrow press starts from here. It then rebuilds the navigator and sizes the image
        /// element to the pixel size.
        /// </summary>
        private bool SetImage(string strCurrentFileName)
        {
            this.txt.Text = "100%";
            BitmapImage image2 = new BitmapImage();
            image2.BeginInit();
            image2.UriSource = new Uri(strCurrentFileName, UriKind.RelativeOrAbsolute);
            image2.EndInit();
            this.image.Source = strCurrentFileName;
            strCurrentImagePath = strCurrentFileName;
            if (this.image != null)
            {
                InitZoom(image2);

                this.image.Width = image2.PixelWidth;
                this.image.Height = image2.PixelHeight;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the thumbnail: the image becomes the background of cavs, scaled to fit a 260 by
        /// 140 box, keeping its aspect ratio and never enlarged. Images wider than 260/140 (about
        /// 1.86) are bound by width, others by height. Example: 1000x500 has ratio 2.0, so cavs
        /// becomes 260 by 500*260/1000 = 130; 400x400 has ratio 1.0 and becomes 140 by 140; 200x100
        /// is under 260 wide and stays 200 by 100.
        /// </summary>
        public void InitZoom(BitmapImage image)
        {
            var maxSize = 260.0 / 140.0;
            var linqResult = (double)image.PixelWidth / image.PixelHeight;
            if (maxSize > linqResult)
            {
                if (image.PixelHeight > 140)
                {
                    this.cavs.Background = new ImageBrush(image);
                    this.cavs.Height = 140;
                    this.cavs.Width = image.PixelWidth * this.cavs.Height / image.PixelHeight;
                }
                else
                {
                    this.cavs.Background = new ImageBrush(image);
                    this.cavs.Width = image.PixelWidth;
                    this.cavs.Height = image.PixelHeight;
                }
            }
            else
            {
                if (image.PixelWidth > 260)
                {
                    this.cavs.Background = new ImageBrush(image);
                    this.cavs.Width = 260;
                    this.cavs.Height = image.PixelHeight * this.cavs.Width / image.PixelWidth;
                }
                else
                {
                    this.cavs.Background = new ImageBrush(image);
                    this.cavs.Width = image.PixelWidth;
                    this.cavs.Height = image.PixelHeight;
                }
            }
            // rect starts covering the whole thumbnail; SetRectSize then shrinks it to the share
            // that is visible.
            this.rect.Width = this.cavs.Width;
            this.rect.Height = this.cavs.Height;
            SetRectSize(this.scr.HorizontalOffset, this.scr.VerticalOffset);
        }

        void SearchImageWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetRectSize(this.scr.HorizontalOffset, this.scr.VerticalOffset);
        }

        /// <summary>
        /// Toggles between full screen and the earlier bounds. Enlarging saves the current bounds
        /// and stretches the window from (0,0) to the work area's bottom-right corner. Restoring
        /// puts the saved bounds back. Only the bounds change, not WindowState, and the icon and
        /// tooltip swap with the state.
        /// </summary>
        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            if (!bMax)
            {
                bMax = true;
                BitmapImage image2 = new BitmapImage();
                image2.BeginInit();
                image2.UriSource = new Uri("/DrariBex.Contacts;component/Image/缩小.png", UriKind.RelativeOrAbsolute);
                image2.EndInit();
                this.imageMax.Source = image2;
                dLeft = Left;
                dTop = Top;
                dWidthBak = Width;
                dHeightBak = Height;
                Left = 0;
                Top = 0;
                Width = SystemParameters.WorkArea.BottomRight.X;
                Height = SystemParameters.WorkArea.BottomRight.Y;

                this.btnMax.ToolTip = "缩小";
            }
            else
            {
                bMax = false;
                BitmapImage image2 = new BitmapImage();
                image2.BeginInit();
                image2.UriSource = new Uri("/DrariBex.Contacts;component/Image/全屏.png", UriKind.RelativeOrAbsolute);
                image2.EndInit();
                this.imageMax.Source = image2;
                Left = dLeft;
                Top = dTop;
                Width = dWidthBak;
                Height = dHeightBak;
                this.btnMax.ToolTip = "全屏";
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Pressing the left button anywhere that reaches this handler moves the window.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        /// <summary>
        /// Saves the shown image to a file chosen in a save dialog, with the current tick count
        /// plus .png as the suggested name. The image is reloaded from the path in image.Source and
        /// its pixels are converted to Pbgra32. They are copied straight into the locked buffer of
        /// a System.Drawing bitmap in Format32bppPArgb, which uses the same premultiplied 32-bit
        /// layout, and the bitmap is then written out. Any exception is caught and ignored, so a
        /// failure shows nothing.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.image != null)
                {
                    string strimagefile = this.image.Source;

                    BitmapImage newImg = new BitmapImage();
                    newImg.BeginInit();
                    newImg.UriSource = new Uri(strimagefile, UriKind.RelativeOrAbsolute);
                    newImg.EndInit();

                    if (newImg != null)
                    {
                        Microsoft.Win32.SaveFileDialog objSfd = new Microsoft.Win32.SaveFileDialog();
                        objSfd.Title = "保存";
                        objSfd.Filter = "png|*.png";
                        objSfd.FileName = string.Format("{0}.png", DateTime.Now.Ticks);
                        if (objSfd.ShowDialog() == true)
                        {
                            Size sDrawingAreaSize = new Size(newImg.Width, newImg.Height);
                            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(newImg.PixelWidth, newImg.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                            System.Drawing.Imaging.BitmapData data = bmp.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bmp.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                            FormatConvertedBitmap convertedImg = new FormatConvertedBitmap(newImg, PixelFormats.Pbgra32, null, 0);
                            // The buffer size is height times stride; Int32Rect.Empty copies the
                            // whole image.
                            convertedImg.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
                            bmp.UnlockBits(data);


                            bmp.Save(objSfd.FileName);
                            bmp.Dispose();
                        }
                    }
                }
            }
            catch
            { 
            }
        }

        /// <summary>
        /// Hides instead of closing so the static instance stays usable; btnClose and Escape both
        /// end up here.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Hide();
            e.Cancel = true;
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
            {
                ShowActivated = true;
            }
        }

        /// <summary>
        /// Remembers the position first shown so InitImage can return the window there.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            this.firstleft = this.Left;
            this.firsttop = this.Top;
            this.Activate();
        }

        /// <summary>
        /// Escape closes the window, which hides it; the arrow keys act like a click on a visible
        /// arrow. The handlers get null sender and args, which they do not read.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
            else if(e.Key == Key.Right)
            {
                if (this.bdRight.Visibility == Visibility.Visible)
                {
                    bdRight_MouseLeftButtonDown(null, null);
                }
            }
            else if (e.Key == Key.Left)
            {
                if (this.bdLeft.Visibility == Visibility.Visible)
                {
                    bdLeft_MouseLeftButtonDown(null, null);
                }
            }
        }

        /// <summary>
        /// Panning: the offset grows by start minus current position, so moving the mouse right by
        /// 30 scrolls left by 30 and the image follows the cursor. rect is then moved by the scale
        /// cavs/image. Example: offset 400 with cavs 260 wide and image 2000 wide puts rect at
        /// 400*0.13 = 52.
        /// </summary>
        private void scr_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var stopoint1 = e.GetPosition(this.scr);
                var x = startpoint.X - stopoint1.X;
                var y = startpoint.Y - stopoint1.Y;
                this.scr.ScrollToHorizontalOffset(horoffset + x);
                this.scr.ScrollToVerticalOffset(veroffset + y);
                var offx = this.scr.HorizontalOffset;
                var offy = this.scr.VerticalOffset;
                var left = offx * (this.cavs.Width / this.image.Width);
                var top = offy * (this.cavs.Height / this.image.Height);
                Canvas.SetLeft(this.rect, left);
                Canvas.SetTop(this.rect, top);
            }
        }

        /// <summary>
        /// Records the start point for panning. When both offsets are 0, the press drags the window
        /// instead, so an unscrolled image also serves as a handle to move the window.
        /// </summary>
        private void scr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startpoint = e.GetPosition(this.scr);
            veroffset = this.scr.VerticalOffset;
            horoffset = this.scr.HorizontalOffset;
            if (veroffset == 0 && horoffset == 0
                && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();  
            }
        }

        private void scr_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Wheel zoom in steps of 1.2, using the percent text as the zoom state. Zooming in is
        /// allowed below 1000% and zooming out above 10%. The percent is rounded to a whole number
        /// each step, and results of 99 to 102 (in) or 99 to 101 (out) snap to 100 so rounding
        /// drift returns to 100%. Example: 100 out gives 83, 69, 58; then in gives 70, 84, then
        /// 100.8 rounds to 101 and snaps to 100.
        /// </summary>
        private void scr_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            veroffset = this.scr.VerticalOffset;
            horoffset = this.scr.HorizontalOffset;
            if (e.Delta > 0)
            {
                double percent = double.Parse(this.txt.Text.TrimEnd(new char[] { '%' }));
                if (percent < 1000.0)
                {
                    percent = Math.Round(percent * 1.2, 0);
                    if (percent >= 99.0 && percent <= 102.0)
                    {
                        percent = 100.0;
                    }
                    this.txt.Text = percent.ToString() + "%";

                    // Zooming in grows each dimension by 20%; scrolling by half the growth keeps
                    // the view roughly centred. Example: a 1000-wide image grows by 200 and
                    // scrolls right by 100.
                    double ph = this.image.Height * 0.2 / 2;
                    double pw = this.image.Width * 0.2 / 2;
                    this.scr.ScrollToHorizontalOffset(horoffset + pw);
                    this.scr.ScrollToVerticalOffset(veroffset + ph);

                    this.image.Width = this.image.Width * 1.2;
                    this.image.Height = this.image.Height * 1.2;
                    // SetRectSize gets the intended offsets rather than scr's current ones.
                    SetRectSize(horoffset + pw, veroffset + ph);
                }
            }
            else
            {
                double percent = double.Parse(this.txt.Text.TrimEnd(new char[] { '%' }));
                if (percent > 10.0)
                {
                    percent = Math.Round(percent / 1.2, 0);
                    if (percent >= 99.0 && percent <= 101.0)
                    {
                        percent = 100.0;
                    }
                    this.txt.Text = percent.ToString() + "%";

                    // Zooming out divides by 1.2 and scrolls back by half of the 20% difference.
                    // Example: width 1200 becomes 1000 with a scroll of -100, undoing one zoom in.
                    double ph = -(this.image.Height / 1.2 * 0.2 / 2);
                    double pw = -(this.image.Width / 1.2 * 0.2 / 2);
                    this.scr.ScrollToHorizontalOffset(horoffset + pw);
                    this.scr.ScrollToVerticalOffset(veroffset + ph);
                    this.image.Width = this.image.Width / 1.2;
                    this.image.Height = this.image.Height / 1.2;

                    SetRectSize(horoffset + pw, veroffset + ph);
                }

            }
            // Marking the event handled stops scr from also scrolling on the wheel.
            e.Handled = true;
        }

        /// <summary>
        /// Sizes and places rect to mark the part of the image visible in scr, treating the
        /// viewport as the window size minus 10. Each axis is handled separately. If the image
        /// fits, rect spans that whole side of the thumbnail from 0. Otherwise its length is the
        /// viewport share times the thumbnail side, capped at the thumbnail, and its start is the
        /// offset scaled by cavs/image, not below 0. Example: window 1000, image 2000, cavs 260
        /// gives width 990/2000*260 ≈ 128.7, and offset 400 puts it at 52.
        /// </summary>
        private void SetRectSize(double dhoffset, double dvoffset)
        {
            // The navigator panel is hidden only when the image fits in both directions.
            if (this.Width - 10 > this.image.Width && this.Height - 10 > this.image.Height)
            {
                this.borderZoom.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.borderZoom.Visibility = Visibility.Visible;
            }
            if (this.Width - 10 > this.image.Width)
            {
                Canvas.SetLeft(this.rect, 0);
                this.rect.Width = this.cavs.Width;
            }
            else
            {
                if (this.Width - 10 <= this.image.Width)
                {
                    var left = dhoffset * (this.cavs.Width / this.image.Width);
                    if (left <= 0)
                    {
                        left = 0;
                    }
                    Canvas.SetLeft(this.rect, left);
                }
                this.rect.Width = (this.Width - 10) / this.image.Width * this.cavs.Width;
                if (this.rect.Width >= this.cavs.Width)
                {
                    this.rect.Width = this.cavs.Width;
                }
            }


            if (this.Height - 10 > this.image.Height)
            {
                Canvas.SetTop(this.rect, 0);
                this.rect.Height = this.cavs.Height;
            }
            else
            {
                if (this.Height - 10 <= this.image.Height)
                {
                    var top = dvoffset * (this.cavs.Height / this.image.Height);
                    if (top <= 0)
                    {
                        top = 0;
                    }
                    Canvas.SetTop(this.rect, top);
                }
                this.rect.Height = (this.Height - 10) / this.image.Height * this.cavs.Height;
                if (this.rect.Height >= this.cavs.Height)
                {
                    this.rect.Height = this.cavs.Height;
                }
            }
        }

        /// <summary>
        /// Starts dragging only when the press lands on rect; marking it handled keeps the press
        /// away from the window's drag handling.
        /// </summary>
        private void cavs_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.rect.IsMouseOver)
            {
                this.rectStartPoint = e.GetPosition(this.cavs);
                this.isRectMouseOver = true;
                rectleft0 = Canvas.GetLeft(this.rect);
                recttop0 = Canvas.GetTop(this.rect);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Moves rect by the mouse movement since the press and keeps it inside cavs. It then
        /// scrolls scr to match by dividing by the scale cavs/image, the inverse of scr_MouseMove.
        /// Example: left 52 with cavs 260 and image 2000 scrolls to 52/0.13 = 400.
        /// </summary>
        private void cavs_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.isRectMouseOver && e.LeftButton == MouseButtonState.Pressed)
            {
                var point2 = e.GetPosition(this.cavs);
                var X = point2.X - rectStartPoint.X;
                var Y = point2.Y - rectStartPoint.Y;
                Canvas.SetLeft(this.rect, rectleft0 + X);
                Canvas.SetTop(this.rect, recttop0 + Y);
                // The right and bottom clamps run before the left and top ones, so if rect is
                // larger than cavs the position ends at 0.
                if (this.rect.Width + X + rectleft0 >= this.cavs.Width)
                {

                    Canvas.SetLeft(this.rect, this.cavs.Width - this.rect.Width);
                }
                if (Canvas.GetLeft(this.rect) <= 0.0)
                {

                    Canvas.SetLeft(this.rect, 0);
                }
                if (this.rect.Height + Y + recttop0 >= this.cavs.Height)
                {

                    Canvas.SetTop(this.rect, this.cavs.Height - this.rect.Height);
                }
                if (Canvas.GetTop(this.rect) <= 0)
                {

                    Canvas.SetTop(this.rect, 0);
                }
                var left = Canvas.GetLeft(this.rect);
                var top = Canvas.GetTop(this.rect);

                var x = left / (this.cavs.Width / this.image.Width);
                var y = top / (this.cavs.Height / this.image.Height);
                this.scr.ScrollToHorizontalOffset(x);
                this.scr.ScrollToVerticalOffset(y);
            }
        }

        /// <summary>
        /// Ends the rect drag; later moves no longer scroll until another press on rect.
        /// </summary>
        private void cavs_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.isRectMouseOver = false;
            this.rectStartPoint = new Point(0, 0);
        }

        /// <summary>
        /// Shows the control bar stpControler only while the pointer is over this border.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            this.stpControler.Visibility = Visibility.Visible;

        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            this.stpControler.Visibility = Visibility.Collapsed; 
        }

        /// <summary>
        /// Hides the navigator; the next SetRectSize call shows it again if the image does not fit.
        /// </summary>
        private void btnZoomClose_Click(object sender, RoutedEventArgs e)
        {
            this.borderZoom.Visibility = Visibility.Collapsed; 
        }

        /// <summary>
        /// The left arrow swaps to its hover icon on enter and back on leave; the right arrow below
        /// does the same.
        /// </summary>
        private void bdLeft_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapImage imageleft = new BitmapImage();
            imageleft.BeginInit();
            imageleft.UriSource = new Uri("/DrariBex.Common;component/CustomResources/imgsearch/left_h.png", UriKind.RelativeOrAbsolute);
            imageleft.EndInit();
            this.imgleft.Source = imageleft;
        }

        private void bdLeft_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage imageleft = new BitmapImage();
            imageleft.BeginInit();
            imageleft.UriSource = new Uri("/DrariBex.Common;component/CustomResources/imgsearch/left.png", UriKind.RelativeOrAbsolute);
            imageleft.EndInit();
            this.imgleft.Source = imageleft;
        }

        /// <summary>
        /// Shows the previous file in imageFilelst. The index comes from a linear scan for the
        /// current path, and at index 0 nothing happens. If the current path is not in the list,
        /// the scan ends at Count and the last file is shown. Afterwards the arrows are updated by
        /// the same rule as in InitImage.
        /// </summary>
        private void bdLeft_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (imageFilelst != null && imageFilelst.Count > 0)
            {
                int iIndex = 0;
                foreach (string str in imageFilelst)
                {
                    if (str == strCurrentImagePath)
                        break;
                    iIndex++;
                }
                if (iIndex > 0)
                {
                    SetImage(imageFilelst[iIndex - 1]);

                    iIndex--;

                    if (imageFilelst.Count > 1)
                    {
                        if (iIndex == 0)
                        {
                            this.bdLeft.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            this.bdLeft.Visibility = System.Windows.Visibility.Visible;
                        }
                        if (iIndex == imageFilelst.Count - 1)
                        {
                            this.bdRight.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            this.bdRight.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                } 
            }
        }

        private void bdRight_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapImage imageright = new BitmapImage();
            imageright.BeginInit();
            imageright.UriSource = new Uri("/DrariBex.Common;component/CustomResources/imgsearch/right_h.png", UriKind.RelativeOrAbsolute);
            imageright.EndInit();
            this.imgright.Source = imageright;
        }

        private void bdRight_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage imageright = new BitmapImage();
            imageright.BeginInit();
            imageright.UriSource = new Uri("/DrariBex.Common;component/CustomResources/imgsearch/right.png", UriKind.RelativeOrAbsolute);
            imageright.EndInit();
            this.imgright.Source = imageright;
        }

        /// <summary>
        /// Shows the next file in imageFilelst. Nothing happens at the last index, or when the
        /// current path is not found because the scan then ends at Count. The arrows are updated as
        /// in InitImage.
        /// </summary>
        private void bdRight_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (imageFilelst != null && imageFilelst.Count > 0)
            {
                int iIndex = 0;
                foreach (string str in imageFilelst)
                {
                    if (str == strCurrentImagePath)
                        break;
                    iIndex++;
                }
                if (iIndex < imageFilelst.Count - 1)
                {
                    SetImage(imageFilelst[iIndex + 1]);

                    iIndex++;

                    if (imageFilelst.Count > 1)
                    {
                        if (iIndex == 0)
                        {
                            this.bdLeft.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            this.bdLeft.Visibility = System.Windows.Visibility.Visible;
                        }
                        if (iIndex == imageFilelst.Count - 1)
                        {
                            this.bdRight.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            this.bdRight.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects png, jpg, gif and bmp files in the parent of the image's folder and in every
        /// folder beneath it, so sibling folders are included. Each pattern is searched separately
        /// and the results are appended in that order before InitImage sorts them.
        /// </summary>
        private void GetImages(string strCurrentImagePath, out FileInfo[] files)
        {
            files = null;

            List<FileInfo> filelst = new List<FileInfo>();

            var dir = new FileInfo(strCurrentImagePath).Directory.Parent.GetFiles("*.png", SearchOption.AllDirectories);
            if (dir != null && dir.Length > 0)
            {
                filelst.AddRange(dir);
            }

            dir = new FileInfo(strCurrentImagePath).Directory.Parent.GetFiles("*.jpg", SearchOption.AllDirectories);
            if (dir != null && dir.Length > 0)
            {
                filelst.AddRange(dir);
            }

            dir = new FileInfo(strCurrentImagePath).Directory.Parent.GetFiles("*.gif", SearchOption.AllDirectories);
            if (dir != null && dir.Length > 0)
            {
                filelst.AddRange(dir);
            }

            dir = new FileInfo(strCurrentImagePath).Directory.Parent.GetFiles("*.bmp", SearchOption.AllDirectories);
            if (dir != null && dir.Length > 0)
            {
                filelst.AddRange(dir);
            }

            // files stays null when nothing is found, and InitImage then keeps the previous
            // imageFilelst.
            if (filelst != null && filelst.Count > 0)
            {
                files = filelst.ToArray();
            }
        }

        /// <summary>
        /// Same four patterns as GetImages, but searched from the image's own folder down through
        /// its subfolders.
        /// </summary>
        private void GetImagesForGroupEx(string strCurrentImagePath, out FileInfo[] files)
        {
            files = null;

            List<FileInfo> filelst = new List<FileInfo>();

            var dir = new FileInfo(strCurrentImagePath).Directory.GetFiles("*.png", SearchOption.AllDirectories);
            if (dir != null && dir.Length > 0)
            {
                filelst.AddRange(dir);
            }

            dir = new FileInfo(strCurrentImagePath).Directory.GetFiles("*.jpg", SearchOption.AllDirectories);
            if (dir != null && dir.Length > 0)
            {
                filelst.AddRange(dir);
            }

            dir = new FileInfo(strCurrentImagePath).Directory.GetFiles("*.gif", SearchOption.AllDirectories);
            if (dir != null && dir.Length > 0)
            {
                filelst.AddRange(dir);
            }

            dir = new FileInfo(strCurrentImagePath).Directory.GetFiles("*.bmp", SearchOption.AllDirectories);
            if (dir != null && dir.Length > 0)
            {
                filelst.AddRange(dir);
            }

            if (filelst != null && filelst.Count > 0)
            {
                files = filelst.ToArray();
            }
        }
    }
}
