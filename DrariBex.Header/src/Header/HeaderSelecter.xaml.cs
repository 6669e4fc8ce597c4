/*
 * Lets the user pick a header image. A file chosen from disk is shown scaled on a canvas, and a
 * draggable frame (thumbEx1) marks the crop area. Each drag end re-crops the original bitmap into
 * 50- and 100-pixel previews. Confirming on the custom tab crops once more, writes the 100-by-100
 * result as a PNG in the capture directory, stores its path in the view model's CurrentURL and
 * closes the window. The window keeps two copies of the loaded image, and InitImage must run
 * before any crop can succeed. Two tab grids switch between the custom crop area and a default
 * header list.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Drawing.Imaging;
using System.Drawing;
using DrariBex.Header.ViewModel;
using DrariBex.Common.TipWindow;
using DrariBex.CustomizationReourses;
using DrariBex.Core;
using Microsoft.Win32;
using DrariBex.Common;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Brushes = System.Windows.Media.Brushes;

namespace DrariBex.Header
{
    /// <summary>
    /// HeaderSelecter.xaml 的交互逻辑
    /// </summary>
    public partial class HeaderSelecter : Window
    {
        /// <summary>记录是否使用的是群头像</summary>
        private bool isGroupHeader = false;
        /// <summary>
        /// WPF copy of the loaded image. SelectCustom1 reads its DIP size and DPI from it to map
        /// canvas coordinates back to pixels; it is null until InitImage runs.
        /// </summary>
        private BitmapImage bitmapimagetemp;
        /// <summary>
        /// GDI+ copy of the same file, which crops are cloned from. InitImage disposes the previous
        /// one before loading a new path.
        /// </summary>
        private Bitmap bitmap;
        /// <summary>记录是否使用的是群头像</summary>
        public bool IsGroupHeader
        {
            // Setting true locks the window to the custom crop area by collapsing both tab
            // headers, the default list and bdHeader. Setting false changes no visibility and
            // leaves the current layout as it is.
            set
            {
                isGroupHeader = value;
                if (value)
                {
                    //将控件隐藏掉
                    grdLocal.Visibility = System.Windows.Visibility.Collapsed;
                    grdDef.Visibility = System.Windows.Visibility.Collapsed;
                    grdcus.Visibility = System.Windows.Visibility.Visible;
                    this.Defaultheaderlist.Visibility = System.Windows.Visibility.Collapsed;
                    this.bdHeader.Visibility = Visibility.Collapsed;
                }
            }
            get
            {
                return isGroupHeader;
            }
        }
        public HeaderSelecter()
        {
            InitializeComponent();
            // The view model gets a back reference to this window; btnOK_Click and SelectCustom1
            // later read and write its CurrentURL.
            this.DataContext = new HeaderSelecterViewModel() { owner = this };
            thumbEx1.ThumbDragDelta += new DragDeltaEventHandler(thumbEx1_ThumbDragDelta);
            thumbEx1.ThumbDragComplate += new DragCompletedEventHandler(thumbEx1_ThumbDragComplate);
            // The crop frame stays hidden until InitImage shows it, and btnOK_Click uses its
            // visibility to tell whether an image has been loaded.
            this.thumbEx1.Visibility = Visibility.Hidden;
            this.Title = SettingsFactory.CurrentSettings.AppName;
            // Has no visible effect, since the setter only changes controls on true; it only
            // resets the backing field.
            IsGroupHeader = false;
        }

        private void thumbEx1_ThumbDragComplate(object sender, DragCompletedEventArgs e)
        {
            // Refreshes the previews without saving when a drag ends, so the file is written only
            // on confirmation.
            SelectCustom1(false);
        }

        #region Option An :选择个人头像时候进行拖动和缩放，剪切头像范围,头像尽量小。
        ///  <summary>
        /// 这是方案A的实现
        ///  </summary>
        private void thumbEx1_ThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Moves the frame by the drag delta, then clamps it so it stays fully inside the
            // canvas's rendered size. For example, with a 350-wide canvas and a 100-wide frame
            // dragged to left 300, the left edge is pulled back to 250; a negative left becomes 0.
            double width = this.cav.ActualWidth;
            double height = this.cav.ActualHeight;
            Canvas.SetLeft(thumbEx1, Canvas.GetLeft(thumbEx1) + e.HorizontalChange);
            Canvas.SetTop(thumbEx1, Canvas.GetTop(thumbEx1) + e.VerticalChange);
            double left = Canvas.GetLeft(thumbEx1);
            double top = Canvas.GetTop(thumbEx1);
            if (left + this.thumbEx1.Width > width)
            {
                Canvas.SetLeft(thumbEx1, width - this.thumbEx1.Width);
            }
            else if (left < 0)
            {
                Canvas.SetLeft(thumbEx1, 0);
            }

            if (top + this.thumbEx1.Height > height)
            {
                Canvas.SetTop(thumbEx1, height - this.thumbEx1.Height);
            }
            else if (top < 0)
            {
                Canvas.SetTop(thumbEx1, 0);
            }
        }
        #endregion

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // On the custom tab, a visible frame means an image was loaded, so the crop is saved
            // and CurrentURL is set. With no image, the user is told to pick one and the window
            // stays open.
            if (this.grdcus.Visibility == Visibility.Visible)
            {
                if (this.thumbEx1.Visibility == Visibility.Visible)
                {
                    SelectCustom1(true); 
                
                }
                else
                {
                    TipAlert tipalert = new TipAlert(MessageBoxState.Error, "尚未选择图片, 请选择!", this);
                    tipalert.ShowDialog();
                    return;
                }
            }
            // SelectCustom1 only logs a failed save, so this check is what keeps the window open
            // when CurrentURL is still empty, on either tab.
            var hsvm = this.DataContext as HeaderSelecterViewModel;
            if (hsvm != null && string.IsNullOrWhiteSpace(hsvm.CurrentURL))
            {
                TipAlert tipalert = new TipAlert(MessageBoxState.Error, "尚未选择图片, 请选择!", this);
                tipalert.ShowDialog();
                return;
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 初始化显示的图片
        /// </summary>
        public bool InitImage(string strImagePath)
        {
            // Loads the file twice, as a WPF BitmapImage for display and as a GDI+ Bitmap for
            // cropping, then sizes the canvas. Images wider than 350 or taller than 260 are scaled
            // to fit with their aspect ratio kept; smaller ones are shown at pixel size. If
            // scaling would make either side less than 20, it alerts and returns false.
            this.thumbEx1.Visibility = Visibility.Visible;
            BitmapImage bitmapimage = new BitmapImage();
            bitmapimage.BeginInit();
            bitmapimage.UriSource = new Uri(strImagePath, UriKind.RelativeOrAbsolute);
            bitmapimage.EndInit();

            // Releases the previous GDI+ bitmap before replacing it, since each call loads a new
            // one.
            if (this.bitmap != null)
            {
                this.bitmap.Dispose();
                this.bitmap = null;
            }

            this.bitmap = new Bitmap(strImagePath);

            this.bitmapimagetemp = bitmapimage;
            //缩放
            if (bitmapimage != null)
            {
                if (bitmapimage.PixelWidth > 350 || bitmapimage.PixelHeight > 260)
                {
                    double newWidth = 0;
                    double newHeight = 0;
                    //以最大260 or 350 缩放
                    double imageBL = 260 / 350d;
                    double imageBLtemp = (double)bitmapimage.PixelHeight / (double)bitmapimage.PixelWidth;

                    // newWidth ends up holding the canvas height and newHeight the canvas width,
                    // as the assignments to cav below show. A 400x800 image (ratio 2) gives a
                    // canvas 130 wide and 260 tall; a 700x400 image (ratio 0.57) takes the else
                    // branch and gives 350 wide by 200 tall.
                    if (imageBLtemp > imageBL)
                    {
                        newWidth = 260;
                        newHeight = (double)bitmapimage.PixelWidth / (double)bitmapimage.PixelHeight * 260d;
                    }
                    else
                    {
                        newWidth = (double)bitmapimage.PixelHeight / (double)bitmapimage.PixelWidth * 350d;
                        newHeight = 350;
                    }



                    // Very elongated images fail here; for example, a 2000x50 image would scale to
                    // 350 by 8.75.
                    if (newHeight < 20 || newWidth < 20)
                    {
                        TipAlert tipalert = new TipAlert(MessageBoxState.Error, "图片尺寸不满足条件, 缩放后的尺寸小于20*20。", this.Owner);
                        tipalert.ShowDialog();
                        return false;
                    }

                    // The canvas size set here is what SelectCustom1 later divides by to get the
                    // image-to-canvas scale.
                    ImageBrush imgbrush = new ImageBrush(bitmapimage.Clone());
                    this.cav.Background = imgbrush;
                    this.cav.Width = newHeight;
                    this.cav.Height = newWidth;
                    imgbrush.Stretch = Stretch.Fill;
                    thumbEx1.SetMaxWidthAndHeight(newHeight, newWidth);


                }
                else
                {
                    //小于350 * 260 地话 直接显示
                    ImageBrush imgbrush = new ImageBrush(bitmapimage.Clone());
                    this.cav.Background = imgbrush;
                    this.cav.Width = bitmapimage.PixelWidth;
                    this.cav.Height = bitmapimage.PixelHeight;
                    imgbrush.Stretch = Stretch.Fill;
                    thumbEx1.SetMaxWidthAndHeight(this.cav.Width, this.cav.Height);

                }

                // Resets the frame to the top-left corner, so a position left over from a
                // previous, larger image cannot lie outside the new canvas.
                Canvas.SetLeft(thumbEx1, 0);
                Canvas.SetTop(thumbEx1, 0);
                return true;
            }
            else
            {
                TipAlert tipalert = new TipAlert(MessageBoxState.Error, "获取图片数据失败, 请检查图片是否被占用或者更换图片。", this.Owner);
                tipalert.ShowDialog();
                return false;
            }


        }

        private void btnAddImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "图片格式文件|*.png;*.jpg;*.jpeg;*.ico";
            //是此头像框显示
            if (dialog.ShowDialog() == true)
            {
                // A rejected image returns before cropping. An accepted one gets its previews
                // drawn at once but is not saved until OK.
                if (!InitImage(dialog.FileName))
                {
                    return;
                }
                else
                {
                    SelectCustom1();
                }
            }
        }


        public void SaveBitmap(Bitmap bmp, out string filename)
        {
            //默认图片文件名
            filename = string.Format("{0}.png", ApplicationDataCacheDir.CaptureImageDir + "\\" + DateTime.Now.Ticks / 10000);
            
            System.IO.FileStream stream = new System.IO.FileStream(filename, System.IO.FileMode.OpenOrCreate);
            
            bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Png);

            stream.Flush();
            stream.Close();
        }

        /// <summary>
        /// 选择图片截取图
        /// </summary>
        private void SelectCustom1(bool bSave = false)
        {
            // Maps the frame's canvas rectangle to pixels of the original bitmap. The scale is the
            // BitmapImage's DIP size over the canvas size, and the DPI factor turns DIPs back into
            // pixels. For a 700x400 image at 96 DPI on a 350x200 canvas the scale is 2, so a
            // 100-by-100 frame at left 10, top 5 crops 200 by 200 pixels starting at 20,10.
            try
            {
                double canwidth = this.cav.Width;
                double canheight = this.cav.Height;
                double left = Canvas.GetLeft(thumbEx1);
                double top = Canvas.GetTop(thumbEx1);
                double width = this.thumbEx1.Width;
                double height = this.thumbEx1.Height;
                //以左上角为切图点
                //按比例画图
                double widthBL = this.bitmapimagetemp.Width / canwidth;
                double heigthBL = this.bitmapimagetemp.Height / canheight;
                double dpix = this.bitmapimagetemp.DpiX / 96d;
                double dpiy = this.bitmapimagetemp.DpiY / 96d;
                double l = (left * widthBL * dpix);
                double t = (top * heigthBL * dpiy);
                double w = width * widthBL * dpix;
                double h = height * heigthBL * dpiy;
                // Clone throws if the truncated rectangle reaches outside the bitmap. The
                // exception is caught below, before any preview or CurrentURL has changed.
                using (Bitmap newBitmap = this.bitmap.Clone(new Rectangle(new Point((int)l, (int)(t)), new System.Drawing.Size((int)w, (int)h)), PixelFormat.Format32bppPArgb))
                {
                    using (var newSbitmap = new Bitmap(newBitmap, 50, 50))
                    {
                        // Each preview is encoded to PNG in memory and loaded as a BitmapImage
                        // from that stream, which turns the GDI+ bitmap into something a WPF brush
                        // can use.
                        MemoryStream memstream = new MemoryStream();
                        newSbitmap.Save(memstream, ImageFormat.Png);
                        BitmapImage bitmapimageTile = new BitmapImage();
                        bitmapimageTile.BeginInit();
                        bitmapimageTile.StreamSource = memstream;
                        bitmapimageTile.EndInit();
                        this.rect0.Fill = new ImageBrush(bitmapimageTile);
                    }

                    using (var newSbitmap = new Bitmap(newBitmap, 100, 100))
                    {
                        MemoryStream memstream = new MemoryStream();
                        newSbitmap.Save(memstream, ImageFormat.Png);
                        BitmapImage bitmapimageTile = new BitmapImage();
                        bitmapimageTile.BeginInit();
                        bitmapimageTile.StreamSource = memstream;
                        bitmapimageTile.EndInit();
                        this.rect.Fill = new ImageBrush(bitmapimageTile);

                        // Only the 100x100 version is saved, and only when the caller passes true.
                        if (bSave)
                        {
                            string filename = null;
                            SaveBitmap(newSbitmap, out filename);

                            // CurrentURL is set only once the file is confirmed on disk;
                            // btnOK_Click relies on it being non-empty.
                            if (File.Exists(filename))
                            {
                                var hsvm = this.DataContext as HeaderSelecterViewModel;
                                if (hsvm != null)
                                {
                                    hsvm.CurrentURL = filename;
                                }

                            }


                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Any failure, including a crop attempted before an image is loaded, is logged
                // here and not rethrown.
                DrariBex_Header_log.WriteLog(exp.ToString());
            }

        }


        private void button1_Click(object sender, RoutedEventArgs e)
        {
            SelectCustom1();
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws unless the left mouse button is down, hence the state check.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Shared click handler for the two tab grids, told apart by the sender's Name: grdLocal
        /// shows the custom crop area, and any other grid shows the default header list. The
        /// clicked tab turns blue with a 2-pixel bottom border and the other turns grey; clicking
        /// the already active tab does nothing.
        /// </summary>
        private void grdLocal_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var src = sender as Grid;
            if (src != null)
            {
                if (src.Name == "grdLocal")
                {
                    if (this.grdcus.Visibility != System.Windows.Visibility.Visible)
                    {
                        this.grdcus.Visibility = System.Windows.Visibility.Visible;
                        this.Defaultheaderlist.Visibility = System.Windows.Visibility.Collapsed;
                        txtlocal.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF498DE4"));
                        txtdef.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff666666"));
                        bdlocal.BorderThickness = new Thickness(0, 0, 0, 2);
                        bdlocal.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF498DE4"));
                        bddef.BorderThickness = new Thickness(0);
                        bddef.BorderBrush = Brushes.Transparent;
                    }
                }
                else
                {
                    if (this.grdcus.Visibility == System.Windows.Visibility.Visible)
                    {
                        this.grdcus.Visibility = System.Windows.Visibility.Collapsed;
                        this.Defaultheaderlist.Visibility = System.Windows.Visibility.Visible;
                        txtlocal.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff666666"));
                        txtdef.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF498DE4"));
                        bddef.BorderThickness = new Thickness(0, 0, 0, 2);
                        bddef.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF498DE4"));
                        bdlocal.BorderThickness = new Thickness(0);
                        bdlocal.BorderBrush = Brushes.Transparent;
                    }
                }
            }
        }

        /// <summary>
        /// Hover highlight for the two tab grids. Only the inactive tab's text turns blue on enter,
        /// so the active tab's colour is left alone.
        /// </summary>
        private void grdLocal_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var src = sender as Grid;
            if (src != null)
            {
                if (src.Name == "grdLocal")
                {
                    if (this.grdcus.Visibility != System.Windows.Visibility.Visible)
                    {
                        txtlocal.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF498DE4"));
                    }
                }
                else
                {
                    if (this.grdcus.Visibility == System.Windows.Visibility.Visible)
                    {
                        txtdef.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF498DE4"));
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the hover highlight on the inactive tab only, restoring the grey the click
        /// handler uses.
        /// </summary>
        private void grdLocal_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var src = sender as Grid;
            if (src != null)
            {
                if (src.Name == "grdLocal")
                {
                    if (this.grdcus.Visibility != System.Windows.Visibility.Visible)
                    {
                        txtlocal.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff666666"));
                    }
                }
                else
                {
                    if (this.grdcus.Visibility == System.Windows.Visibility.Visible)
                    {
                        txtdef.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff666666"));
                    }
                }
            }
        }
    }
}
