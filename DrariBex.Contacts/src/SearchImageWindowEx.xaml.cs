/*
 * Shows one picture at a time from a list of images. The user can step left and right through the
 * list, zoom with the mouse wheel, pan by dragging, and move a marker rectangle over a small
 * overview copy to choose the visible part. The window can also be stretched to the work area, and
 * the current picture can be saved. Every entry point builds a list and ends in InitImageList,
 * which resets the window through Init, finds the current index, fits the picture with
 * SetImageSize and builds the overview with InitZoom. The zoom percent lives only as text in txt
 * ("N%") and is parsed back by the wheel and mouse-down handlers. curIndex and ImageList are
 * shared by the navigation methods, and a static instance is kept whose Closing handler hides it
 * instead of closing it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace DrariBex.Contacts
{
    /// <summary>
    /// SearchImageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SearchImageWindowEx : Window
    {
        /// <summary>
        /// Captured once in Window_ContentRendered; Init moves the window back to this point every
        /// time a new list is shown.
        /// </summary>
        private double firstleft;  // 记录界面首次显示的坐标点
        private double firsttop;
        /// <summary>
        /// Index of the displayed picture in ImageList; set by InitImageList and moved one step at
        /// a time by TurnLeftRight.
        /// </summary>
        private int curIndex;

        /// <summary>
        /// With bStatic true, Window_Closing hides the window instead of closing it, so one
        /// instance can be shown again and again; the flag is stored before InitializeComponent so
        /// it is in place before any event can fire.
        /// </summary>
        public SearchImageWindowEx(bool bStatic = true)
        {
            this.isStatic = bStatic;
            InitializeComponent();
            // A new window size changes how much of the picture is visible, so the overview marker
            // is recomputed at the current scroll offsets.
            this.SizeChanged += new SizeChangedEventHandler(SearchImageWindow_SizeChanged);
        }

        private void Init()
        {
            // Resets geometry to the first-rendered position and the default 1000 x 650 size,
            // which are the same defaults SetImageSize falls back to before layout. It clears the
            // maximized flag and its icon and hides both arrows; UpdateLeftRight re-shows the
            // arrows afterwards.
            Left = firstleft;
            Top = firsttop;
            Width = 1000;
            Height = 650;
            txt.Text = "100%";
            bMax = false;

            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(@"/DrariBex.Contacts;component/Image/全屏.png",
                UriKind.RelativeOrAbsolute);
            bi.EndInit();
            imageMax.Source = bi;

            bdRight.Visibility = System.Windows.Visibility.Collapsed;
            bdLeft.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 设置图片左右切换的Visibility = false
        /// </summary>
        private void UpdateLeftRight(int index)
        {
            // Both arrows are hidden first and then re-shown only where a neighbour exists. For
            // example, with 3 images at index 0 only the right arrow shows, and at index 2 only
            // the left one; a single image shows neither.
            bdLeft.Visibility = System.Windows.Visibility.Collapsed;
            bdRight.Visibility = System.Windows.Visibility.Collapsed;

            if (ImageList.Count > 1)
            {
                if (index > 0)
                {
                    bdLeft.Visibility = Visibility.Visible;
                }

                if (index < ImageList.Count - 1)
                {
                    bdRight.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 提供初始化的图片集合
        /// </summary>
        /// <param name="imglist">List</param>
        public void InitImageList(List<ImageSearchModel> imglist, ImageSearchModel current)
        {
            // A null current item or a null or empty list returns without touching the window, so
            // whatever was shown before stays.
            if (current == null || imglist == null || imglist.Count == 0)
            {
                return;
            }

            ImageList = imglist;
            // Init runs before the index lookup because it hides the arrows that UpdateLeftRight
            // then re-enables.
            Init();

            // The index is found by comparing ImagePath strings, and the first match wins when
            // paths repeat. When no path matches, the loop runs out with index equal to
            // imglist.Count.
            int index = 0;
            foreach (var item in imglist)
            {
                if (item.ImagePath == current.ImagePath)
                {
                    break;
                }
                else
                {
                    index++;
                }
            }

            curIndex = index;
            UpdateLeftRight(index);

            // The image element receives the path string, while a separate BitmapImage is decoded
            // from the same path only to read pixel sizes for fitting and for the overview.
            image.Source = current.ImagePath;

            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(current.ImagePath, UriKind.RelativeOrAbsolute);
            bi.EndInit();
            SetImageSize(bi);
            InitZoom(bi);
        }

        private void SetImageSize(BitmapImage bitmapimg)
        {
            // These defaults are used while the window has no layout yet (ActualWidth/ActualHeight
            // are 0), and they match the size Init sets.
            double actwidth = 1000;
            double actheight = 650;
            int percent = 100;

            if (this.ActualHeight > 0 && this.ActualWidth > 0)
            {
                actwidth = this.ActualWidth;
                actheight = this.ActualHeight;
            }

            if (bitmapimg != null)
            {
                // A picture that fits inside the width less a 10-pixel margin and inside the
                // height is shown at its native pixel size, and the percent stays 100.
                if (bitmapimg.PixelWidth <= actwidth - 10 &&
                    bitmapimg.PixelHeight <= actheight)
                {
                    image.Width = bitmapimg.PixelWidth;
                    image.Height = bitmapimg.PixelHeight;
                }
                else if ((double)bitmapimg.PixelWidth / bitmapimg.PixelHeight >
                         actwidth / actheight)
                {
                    if (bitmapimg.PixelWidth > actwidth - 10)
                    {
                        image.Width = actwidth - 10;
                    }
                    else
                    {
                        image.Width = bitmapimg.PixelWidth;
                    }
                    image.Height = ((image.Width / bitmapimg.PixelWidth) * bitmapimg.PixelHeight);
                    percent = (int)((image.Width / bitmapimg.PixelWidth) * 100);
                }
                else
                {
                    if (bitmapimg.PixelHeight > actheight - 10)
                    {
                        image.Height = actheight - 10;
                    }
                    else
                    {
                        image.Height = bitmapimg.PixelHeight;
                    }

                    image.Width = ((image.Height / bitmapimg.PixelHeight) * bitmapimg.PixelWidth);
                    percent = (int)((image.Width / bitmapimg.PixelWidth) * 100);
                }
            }
            // The wheel and mouse-down handlers parse this text back after trimming '%', so it
            // must stay a number followed by '%'.
            txt.Text = percent.ToString() + "%";
        }

        /// <summary>
        /// 提供初始化的图片
        /// </summary>
        /// <param name="imagepath"></param>
        public void InitImage(string imagepath)
        {
            // A single path is wrapped in a one-item list, so both arrows stay hidden.
            ImageSearchModel current = new ImageSearchModel(true, imagepath);
            List<ImageSearchModel> imgList = new List<ImageSearchModel>();
            imgList.Add(current);

            InitImageList(imgList, current);
        }

        /// <summary>
        /// 提供初始化的图片 聊天室
        /// </summary>
        /// <param name="imagepath"></param>
        public bool InitImageForChart(string imagepath)
        {
            //1、处理为标准的list
            FileInfo[] fileinfos = null;
            // GetImagesForChart may rewrite imagepath through ref, for example to a .gif copy, so
            // the match below compares against the rewritten path.
            GetImagesForChart(ref imagepath, out fileinfos);
            if (fileinfos == null || fileinfos.Length == 0)
            {
                return false;
            }

            ImageSearchModel current = null;
            List<ImageSearchModel> imgList = new List<ImageSearchModel>();
            foreach (var item in fileinfos)
            {
                ImageSearchModel img = new ImageSearchModel(true, item.FullName);
                // current is chosen by FullName equality; if nothing matches it stays null and
                // InitImageList returns without change, while this method still reports true.
                if (item.FullName == imagepath)
                {
                    current = img;
                }
                imgList.Add(img);
            }

            InitImageList(imgList, current);

            return true;
        }

        /// <summary>
        /// Looks up the entry whose ImagePath equals imagepath and passes a new model with that
        /// path as current. InitImageList matches by path, so it finds the entry in the unchanged
        /// imglist. The method returns true in every case.
        /// </summary>
        public bool InitImageForChart(string imagepath, List<ImageSearchModel> imglist)
        {
            ImageSearchModel current = null;
            foreach (var item in imglist)
            {
                ImageSearchModel img = new ImageSearchModel(true, item.ImagePath);
                if (item.ImagePath == imagepath)
                {
                    current = img;
                }
            }

            InitImageList(imglist, current);

            return true;
        }

        /// <summary>
        /// 一直保持原大小进行显示
        /// </summary>
        /// <param name="strCurrentFileName">图片路径</param>
        private bool SetImage(string strCurrentFileName)
        {
            // The text is reset to 100% first; SetImageSize then overwrites it with the actual fit
            // percent. The path goes to the image element, and the decoded bitmap drives sizing
            // and the overview.
            txt.Text = "100%";
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(strCurrentFileName, UriKind.RelativeOrAbsolute);
            bi.EndInit();
            image.Source = strCurrentFileName;

            if (image != null)
            {
                SetImageSize(bi);

                InitZoom(bi);

                return true;
            }

            return false;
        }

        private void InitZoom(BitmapImage image)
        {
            // The overview box is 260 x 140, and the picture's aspect ratio is compared with the
            // box's ratio of about 1.857. A relatively taller picture is capped at 140 high: 1000
            // x 2000 (ratio 0.5) gives 70 x 140. A wider one is capped at 260 wide: 2000 x 1000
            // (ratio 2) gives 260 x 130. Smaller pictures keep their native size. The picture
            // itself is painted as the canvas background.
            double dirRatio = 260.0 / 140;
            double ratio = ((double)image.PixelWidth / image.PixelHeight);
            if (dirRatio > ratio)
            {
                if (image.PixelHeight > 140)
                {
                    cavs.Background = new ImageBrush(image);
                    cavs.Height = 140;
                    cavs.Width = image.PixelWidth * cavs.Height / image.PixelHeight;
                }
                else
                {
                    cavs.Background = new ImageBrush(image);
                    cavs.Width = image.PixelWidth;
                    cavs.Height = image.PixelHeight;
                }
            }
            else
            {
                if (image.PixelWidth > 260)
                {
                    cavs.Background = new ImageBrush(image);
                    cavs.Width = 260;
                    cavs.Height = image.PixelHeight * cavs.Width / image.PixelWidth;
                }
                else
                {
                    cavs.Background = new ImageBrush(image);
                    cavs.Width = image.PixelWidth;
                    cavs.Height = image.PixelHeight;
                }
            }

            // The marker first covers the whole overview, and SetRectSize then shrinks it to the
            // fraction of the picture actually visible.
            rect.Width = cavs.Width;
            rect.Height = cavs.Height;
            SetRectSize(scr.HorizontalOffset, scr.VerticalOffset);
        }

        /// <summary>
        /// 是否是静态类方式弹出图片控件
        /// </summary>
        private bool isStatic = true;
        /// <summary>
        /// True while the window is stretched to the work area; btnMax_Click flips it, and Init
        /// clears it.
        /// </summary>
        private bool bMax = false;
        /// <summary>
        /// The geometry saved before stretching (dWidthBak, dHeightBak, dLeft, dTop), restored on
        /// the next click.
        /// </summary>
        private double dWidthBak;
        private double dHeightBak;
        private double dLeft;
        private double dTop;

        /// <summary>
        /// 鼠标移动起始坐标
        /// </summary>
        private Point startpoint = new Point(0, 0);
        /// <summary>
        /// 垂直方向偏移
        /// </summary>
        private double veroffset = 0;
        /// <summary>
        /// 水平方向偏移
        /// </summary>
        private double horoffset = 0;

        /// <summary>
        /// State for dragging the overview marker: the press point in cavs, whether the press began
        /// on the marker, and the marker's position at that moment.
        /// </summary>
        private Point rectStartPoint = new Point(0, 0);
        private bool isRectMouseOver = false;
        private double rectleft0 = 0;
        private double recttop0 = 0;

        private void SearchImageWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetRectSize(scr.HorizontalOffset, scr.VerticalOffset);
        }

        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            if (!bMax)  // 最大化
            {
                bMax = true;

                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = new Uri(@"/DrariBex.Contacts;component/Image/缩小.png",
                    UriKind.RelativeOrAbsolute);
                bi.EndInit();
                imageMax.Source = bi;

                // Current geometry is saved before it is overwritten, so the second click can
                // restore it.
                dLeft = Left;
                dTop = Top;
                dWidthBak = Width;
                dHeightBak = Height;

                // 设置左上角坐标
                Left = 0;
                Top = 0;

                // 设置宽度，高度
                System.Windows.Point p = System.Windows.SystemParameters.WorkArea.BottomRight;
                Width = p.X;
                p = System.Windows.SystemParameters.WorkArea.BottomRight;
                Height = p.Y;

                btnMax.ToolTip = "缩小";
            }
            else   // 最小化
            {
                bMax = false;

                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = new Uri(@"/DrariBex.Contacts;component/Image/全屏.png",
                    UriKind.RelativeOrAbsolute);
                bi.EndInit();
                imageMax.Source = bi;

                Left = dLeft;
                Top = dTop;
                Width = dWidthBak;
                Height = dHeightBak;

                btnMax.ToolTip = "全屏";
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove is called only while the left button is down, which is when WPF allows
                // it.
                DragMove();
            }
        }

        /// <summary>
        /// 图片另存
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // GIF files are copied byte for byte so their frames survive; other formats are
            // re-encoded from a decoded bitmap. All of the work sits in a try with an empty catch,
            // so a failed load, dialog or write ends silently.
            try
            {
            if (image != null)
            {
                string currentPath = image.Source;
                bool isGif = false;

                //区分动态和静态图片
                if (File.Exists(currentPath))
                {
                    // System.Drawing is used here only to read the file's real format, independent
                    // of its extension.
                    System.Drawing.Image currentImgInfo = System.Drawing.Image.FromFile(currentPath);
                    BitmapImage bi = new BitmapImage();
                    if (currentImgInfo != null && currentImgInfo.RawFormat.Equals(ImageFormat.Gif))
                    {
                        isGif = true;
                    }
                    else
                    {
                        bi.BeginInit();
                        bi.UriSource = new Uri(currentPath, UriKind.RelativeOrAbsolute);
                        bi.EndInit();
                    }

                    //非gif 且Bi无效，则返回
                    if (!isGif && bi == null)
                    {
                        return;
                    }

                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.Title = "保存";
                    if (isGif)
                    {
                        sfd.Filter = "gif|*.gif";
                        // The suggested file name is the current tick count, so successive saves
                        // get different default names.
                        sfd.FileName = string.Format("{0}.gif", DateTime.Now.Ticks);
                    }
                    else
                    {
                        sfd.Filter = "png|*.png";
                        sfd.FileName = string.Format("{0}.png", DateTime.Now.Ticks);
                    }

                    if (sfd.ShowDialog() == true)
                    {
                        if (isGif)
                        {
                            File.Copy(currentPath, sfd.FileName, true);
                        }
                        else
                        {
                            Size oldsize = new Size(bi.Width, bi.Height);
                            // The GDI+ bitmap uses premultiplied 32-bit ARGB, whose byte layout
                            // matches WPF's Pbgra32. The converted pixels can therefore be copied
                            // straight into the locked memory, using height × stride bytes and the
                            // GDI+ stride.
                            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(bi.PixelWidth, bi.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                            BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bitmap.Size), ImageLockMode.WriteOnly,
                                                              System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                            new FormatConvertedBitmap(bi, PixelFormats.Pbgra32, null, 0).CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);  //把图像数據拷貝到System.Drawing.Bitmap的數據內存中。
                            bitmap.UnlockBits(data);
                            bitmap.Save(sfd.FileName);
                            bitmap.Dispose();
                        }
                    }
                }
            }
            }
            catch
            { }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        { 
            // Only the shared static window hides and cancels the close; WPF cannot show a window
            // again after it has closed. Escape and the close button also go through Close, so
            // they hide it too.
            if (isStatic)
            {
                this.Hide();
                e.Cancel = true;
            }
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
            {
                this.ShowActivated = true;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // ContentRendered fires after the first render, so this records the window's starting
            // position for Init to restore.
            firstleft = Left;
            firsttop = Top;

            this.Activate();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
            else if (e.Key == Key.Right)
            {
                // The arrow keys act only when the matching arrow is visible, that is when a
                // neighbouring image exists. They reuse the click handlers, which ignore their
                // arguments, so null is passed.
                if (this.bdRight.Visibility == System.Windows.Visibility.Visible)
                {
                    bdRight_MouseLeftButtonDown(null, null);
                }
            }
            else if (e.Key == Key.Left)
            {
                if (this.bdLeft.Visibility == System.Windows.Visibility.Visible)
                {
                    bdLeft_MouseLeftButtonDown(null, null);
                }
            }
        }

        private void scr_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Panning moves the scroll offsets opposite to the pointer and measures from the
                // offsets saved at the press, so the picture follows the cursor.
                Point temppoint = e.GetPosition(scr);
                double dx = startpoint.X - temppoint.X;
                double dy = startpoint.Y - temppoint.Y;
                scr.ScrollToHorizontalOffset(horoffset + dx);
                scr.ScrollToVerticalOffset(veroffset + dy);

                double dh = scr.HorizontalOffset;
                double dv = scr.VerticalOffset;
                // The scroll offset is mapped into overview coordinates by the overview-to-picture
                // ratio. Example: picture 2000 wide, overview 260, offset 500 gives a marker left
                // of 65.
                double dch = dh * (cavs.Width / image.Width);
                double dcv = dv * (cavs.Height / image.Height);

                Canvas.SetLeft(rect, dch);
                Canvas.SetTop(rect, dcv);
            }
        }

        private void scr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startpoint = e.GetPosition(scr);
            veroffset = scr.VerticalOffset;
            horoffset = scr.HorizontalOffset;

            // When nothing is scrolled and the zoom is at most 100%, a drag on the picture moves
            // the window instead of panning it.
            if (veroffset == 0 && horoffset == 0 && e.LeftButton == MouseButtonState.Pressed &&
                 double.Parse(txt.Text.TrimEnd(new char[] { '%' })) <= 100)
            {
                DragMove();
            }
        }

        private void scr_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
        }

        /// <summary>
        /// 图片缩放
        /// </summary>
        private void scr_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Offsets are saved so the zoom can keep the view centred. Each wheel notch scales by
            // 1.2, within the limits of 1000% when zooming in and 10% when zooming out.
            veroffset = scr.VerticalOffset;
            horoffset = scr.HorizontalOffset;
            double scaleratio = 1.2;

            if (e.Delta > 0)// 放大
            {
                double ddd = double.Parse(txt.Text.TrimEnd(new char[] { '%' }));
                if (ddd >= 1000)
                {
                    return;
                }

                double temp = ddd;
                ddd = Math.Round(ddd * scaleratio, 0);

                // A step that lands in [100, 120) is pulled to exactly 100, and the ratio is
                // recomputed so the picture returns to native size. Example: 90 × 1.2 = 108 snaps
                // to 100 with ratio 100/90 ≈ 1.111.
                if (ddd >= 100 && ddd < 120)
                {
                    ddd = 100;
                    scaleratio = ddd / temp;
                }
                txt.Text = ddd.ToString() + "%";
               
                // The offsets shift by half of the growth so the centre stays put. Example: 1000
                // wide at ratio 1.2 gives 1200 wide, shifted by 100.
                double dchangev = image.Height * (scaleratio - 1) / 2;
                double dchangeh = image.Width * (scaleratio - 1) / 2;
                
                scr.ScrollToHorizontalOffset(horoffset + dchangeh);
                scr.ScrollToVerticalOffset(veroffset + dchangev);
               
                image.Width = image.Width * scaleratio;
                image.Height = image.Height * scaleratio;
                
                SetRectSize(horoffset + dchangeh, veroffset + dchangev);
            }
            else // 缩小
            {
                double ddd = double.Parse(txt.Text.TrimEnd(new char[] { '%' }));
                if (ddd <= 10)
                {
                    return;
                }

                double temp = ddd;
                ddd = Math.Round(ddd / scaleratio, 0);

                // When zooming out, a result in (83, 100] also snaps to 100. Example: 110 / 1.2 =
                // 91.67 rounds to 92, which snaps to 100 with ratio 1.1.
                if (ddd > 83 && ddd <= 100)
                {
                    ddd = 100;
                    scaleratio = temp / ddd;
                }
                txt.Text = ddd.ToString() + "%";

                // The shift is half the shrink, computed from the new size: 1200 / 1.2 = 1000, and
                // 1000 × 0.2 / 2 = 100, taken negative.
                double dchangev = -(image.Height / scaleratio * (scaleratio - 1) / 2);
                double dchangeh = -(image.Width / scaleratio * (scaleratio - 1) / 2);

                scr.ScrollToHorizontalOffset(horoffset + dchangeh);
                scr.ScrollToVerticalOffset(veroffset + dchangev);

                image.Width = image.Width / scaleratio;
                image.Height = image.Height / scaleratio;
                
                SetRectSize(horoffset + dchangeh, veroffset + dchangev);
            }

            // Marking the wheel event handled keeps the ScrollViewer from also scrolling on it.
            e.Handled = true;
        }
        private void SetRectSize(double dhoffset, double dvoffset)
        {
            // The overview panel appears only when the picture exceeds the window, less a 10-pixel
            // margin, in at least one dimension. The measure is the window's set Width/Height, not
            // the viewport.
            if ((this.Width - 10) >= image.Width &&
                (this.Height - 10) >= image.Height)
            {
                borderZoom.Visibility = Visibility.Collapsed;
            }
            else
            {
                borderZoom.Visibility = Visibility.Visible;
            }

            //水平方向
            if ((this.Width - 10) > image.Width)
            {
                Canvas.SetLeft(rect, 0);
                rect.Width = cavs.Width;
            }
            else if ((this.Width - 10) <= image.Width)
            {
                // On an axis where the picture overflows, the marker starts at offset ×
                // overview/picture, clamped at 0. Its length is the visible fraction of the
                // overview, capped at its full size. Example: window 1010, picture 2000, overview
                // 260 gives a width of 130 and, at offset 500, a left of 65.
                double left = dhoffset * (cavs.Width / image.Width);
                if (left <= 0)
                {
                    left = 0;
                }
                Canvas.SetLeft(rect, left);

                rect.Width = ((this.Width - 10) / image.Width) * cavs.Width;
                if (rect.Width >= cavs.Width)
                {
                    rect.Width = cavs.Width;
                }
            }

            //垂直方向
            if ((this.Height - 10) > image.Height)
            {
                Canvas.SetTop(rect, 0);
                rect.Height = cavs.Height;
            }
            else if ((this.Height - 10) <= image.Height)
            {
                double top = dvoffset * (cavs.Height / image.Height);
                if (top <= 0)
                {
                    top = 0;
                }
                Canvas.SetTop(rect, top);

                rect.Height = ((this.Height - 10) / image.Height) * cavs.Height;
                if (rect.Height >= cavs.Height)
                {
                    rect.Height = cavs.Height;
                }
            }
        }

        private void cavs_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A drag starts only when the press lands on the marker itself. Marking the press
            // handled keeps it from reaching handlers further up, such as window dragging.
            if (rect.IsMouseOver)
            {
                rectStartPoint = e.GetPosition(cavs);
                isRectMouseOver = true;

                rectleft0 = Canvas.GetLeft(rect);
                recttop0 = Canvas.GetTop(rect);
            }
            e.Handled = true;
        }

        private void cavs_MouseMove(object sender, MouseEventArgs e)
        {
            if (isRectMouseOver && e.LeftButton == MouseButtonState.Pressed)
            {
                var temppoint = e.GetPosition(cavs);
                double dx = temppoint.X - rectStartPoint.X;
                double dy = temppoint.Y - rectStartPoint.Y;

                // The marker follows the pointer by its delta from the press point. It is then
                // clamped into [0, overview − marker], where the right-edge test uses the
                // unclamped sum.
                Canvas.SetLeft(rect, rectleft0 + dx);
                Canvas.SetTop(rect, recttop0 + dy);

                //水平方向控制
                if (rect.Width + (dx + rectleft0) >= cavs.Width)
                {
                    Canvas.SetLeft(rect, cavs.Width - rect.Width);
                }
                if (Canvas.GetLeft(rect) <= 0)
                {
                    Canvas.SetLeft(rect, 0);
                }

                //垂直方向控制
                if (rect.Height + (dy + recttop0) >= cavs.Height)
                {
                    Canvas.SetTop(rect, cavs.Height - rect.Height);
                }
                if (Canvas.GetTop(rect) <= 0)
                {
                    Canvas.SetTop(rect, 0);
                }

                double dch = Canvas.GetLeft(rect);
                double dcv = Canvas.GetTop(rect);
                // The inverse of the mapping in scr_MouseMove: a marker left of 65 on a 260-wide
                // overview of a 2000-wide picture scrolls to offset 500.
                double dh = dch / (cavs.Width / image.Width);
                double dv = dcv / (cavs.Height / image.Height);
                scr.ScrollToHorizontalOffset(dh);
                scr.ScrollToVerticalOffset(dv);
            }
        }

        private void cavs_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the button ends the marker drag, so later moves are ignored until the next
            // press on the marker.
            isRectMouseOver = false;
            rectStartPoint = new Point(0, 0);
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // The control strip is visible only while the pointer is over this border.
            stpControler.Visibility = Visibility.Visible;
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            stpControler.Visibility = Visibility.Collapsed;
        }

        private void btnZoomClose_Click(object sender, RoutedEventArgs e)
        {
            // Hides the overview only until the next SetRectSize call, for example after a resize,
            // zoom or new picture, which may show it again.
            borderZoom.Visibility = Visibility.Collapsed;
        }

        private void bdLeft_MouseEnter(object sender, MouseEventArgs e)
        {
            // Swaps the arrow icon for its hover version, and MouseLeave swaps it back.
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/imgsearch/left_h.png",
                UriKind.RelativeOrAbsolute);
            bi.EndInit();
            imgleft.Source = bi;
        }

        private void bdLeft_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/imgsearch/left.png",
                UriKind.RelativeOrAbsolute);
            bi.EndInit();
            imgleft.Source = bi;
        }

        private void bdLeft_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TurnLeftRight(true);
        }

        void imgmodel_DownloadComplate(object sender, string obj)
        {
            ImageSearchModel img = sender as ImageSearchModel;
            // The handler unsubscribes itself, so each download shows its picture once and
            // repeated navigation does not stack handlers. The display work is queued on the
            // application dispatcher, so the event may be raised off the UI thread. obj is the
            // path passed to SetImage.
            img.DownloadComplate -= new Action<object, string>(imgmodel_DownloadComplate);
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                txtPercent.DataContext = null;
                SetImage(obj);
            }));
        }

        public void TurnLeftRight(bool isLeft)
        {
            // A null or empty list makes navigation do nothing.
            if (ImageList == null || ImageList.Count == 0)
            {
                return;
            }

            // The index moves one step and stays at the ends; moving past an end reloads the same
            // picture.
            if (isLeft)
            {
                if (curIndex > 0)
                {
                    curIndex--;
                }
            }
            else
            {
                if (curIndex < ImageList.Count - 1)
                {
                    curIndex++;
                }
            }

            UpdateLeftRight(curIndex);

            ImageSearchModel current = ImageList[curIndex];

            //下载图片
            if (!current.IsLocal)
            {
                txtPercent.DataContext = current;
                current.DownloadComplate += new Action<object, string>(imgmodel_DownloadComplate);
                current.Download();
            }
            else
            {
                SetImage(current.ImagePath);
            }
        }

        private void bdRight_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/imgsearch/right_h.png",
                UriKind.RelativeOrAbsolute);
            bi.EndInit();
            imgright.Source = bi;
        }

        private void bdRight_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(@"/DrariBex.Common;component/CustomResources/imgsearch/right.png",
                UriKind.RelativeOrAbsolute);
            bi.EndInit();
            imgright.Source = bi;
        }

        private void bdRight_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TurnLeftRight(false);
        }

        /// <summary>
        /// 聊天室专用消息记录  获取当前图片所在目录下的图片文件，无后缀的gif文件复制为.gif
        /// </summary>
        /// <param name="strCurrentImagePath">当前路径</param>
        /// <param name="files">filelist</param>
        /// <returns>false为该控件不支持</returns>
        private bool GetImagesForChart(ref string strCurrentImagePath, out FileInfo[] files)
        {
            // files stays null unless at least one image is found. The method returns false only
            // for a file of unsupported real format; callers must check files as well as the
            // result.
            files = null;
            var imgPath = new List<FileInfo>();
            string imagePath = strCurrentImagePath;
            // The extension is whatever follows the last dot, lowercased; a path with no dot makes
            // the whole path the extension.
            int index1 = imagePath.LastIndexOf('.') + 1;
            string media_type = imagePath.Substring(index1, imagePath.Length - index1);
            media_type = media_type.ToLower(); //文件类型

            if (media_type != "jpg" && media_type != "png" &&
                media_type != "gif" && media_type != "jpeg" &&
                media_type != "bmp" && media_type != "ico")
            {
                // For an unknown extension, the real format is read from the file contents.
                System.Drawing.Image currentImgInfo = System.Drawing.Image.FromFile(strCurrentImagePath);

                int index2 = strCurrentImagePath.LastIndexOf('\\') + 1;
                int index3 = strCurrentImagePath.LastIndexOf('.');
                // If the last dot lies in a directory name rather than the file name, the name
                // runs to the end. Example: in C:\a.b\pic the name is "pic".
                if (index3 < index2)
                {
                    index3 = strCurrentImagePath.Length;
                }
                var filename = strCurrentImagePath.Substring(index2, index3 - index2);
                string path = strCurrentImagePath.Substring(0, index2);
                if (currentImgInfo.RawFormat.Equals(ImageFormat.Gif))
                {
                    // A GIF without a .gif extension is copied beside the original under the same
                    // name with .gif added. The ref path is switched to the copy so callers match
                    // against it, and the scan below finds it.
                    path = path + filename + ".gif";
                    File.Copy(strCurrentImagePath, path, true);
                    strCurrentImagePath = path;
                }
                else if (currentImgInfo.RawFormat.Equals(ImageFormat.Jpeg) || currentImgInfo.RawFormat.Equals(ImageFormat.Png) || currentImgInfo.RawFormat.Equals(ImageFormat.Bmp))
                {
                    // A JPEG, PNG or BMP keeps its path and is added up front, because the
                    // extension filter below would not pick it up.
                    imgPath.Add(new FileInfo(strCurrentImagePath));
                }
                else
                {
                    return false; //ico格式的文件直接点进来是不支持的
                }
            }

            // The scan starts at the parent of the picture's folder and includes all subfolders,
            // so sibling folders' images join the list.
            string curfilepath = new FileInfo(strCurrentImagePath).Directory.Parent.FullName;
            var filenames = Directory.GetFiles(curfilepath, "*.*", SearchOption.AllDirectories);

            // Only the listed extensions are kept, case-insensitively. Any path with a \scale\
            // folder segment is excluded.
            var imgfiles = filenames.Where(s =>
                                         (   s.ToLower().EndsWith(".jpg")
                                          || s.ToLower().EndsWith(".gif")
                                          || s.ToLower().EndsWith(".bmp")
                                          || s.ToLower().EndsWith(".png")
                                          || s.ToLower().EndsWith(".ico")
                                          || s.ToLower().EndsWith(".jpeg"))
                                          && !s.Contains("\\scale\\"));
            foreach (var item in imgfiles)
            {
                var fi = new FileInfo(item);
                if (fi.Exists)
                {
                    imgPath.Add(fi);
                }
            }


            if (imgPath != null && imgPath.Count > 0)
            {
                files = imgPath.ToArray();
                // Files are sorted by creation time, oldest first, which sets the left-to-right
                // browsing order.
                Array.Sort(files, (x, y) => { return x.CreationTime.CompareTo(y.CreationTime); });
            }


            return true;
        }

        //利用静态成员模式，构造弹出框，因为登录的用户几乎不会一次看几百个图片，所以在内存中长期存在，便于使用，无需实例创建和析构浪费时间 ：）
        public static readonly SearchImageWindowEx SearchImageWin = new SearchImageWindowEx(true);


        /// <summary>
        /// 图片集合
        /// </summary>
        public List<ImageSearchModel> ImageList { get; set; }
    }

}
