/*
 * Converts and loads images for WPF and compares images or byte arrays. A GDI+ bitmap becomes a
 * WPF ImageSource through a native HBITMAP that is freed right after the pixels are copied. Files
 * are loaded into frozen BitmapImages. GetImageSource picks a source for a string: an existing
 * file, the newest PNG in the same folder when a local file is missing, an http or https address,
 * or an application resource, with a default header image when resource loading throws. IsSameImg
 * compares pixels after converting both images to 24-bit RGB, IsSameBytes compares raw arrays, and
 * the static methods share no state.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Resources;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.ComponentModel;

namespace DrariBex.Common.Helper
{
    public class ImageHelper
    {
        /// <summary>
        /// Delete Object
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// change bitmap to imagesource
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static System.Windows.Media.ImageSource ChangeBitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            IntPtr hBitmap;
            try
            {
                // GetHbitmap allocates a native GDI bitmap; a failure here is logged and the
                // method returns null instead of throwing.
                hBitmap = bitmap.GetHbitmap();
            }
            catch (Exception ex)
            {
                NewLog.Instance.WriteCommon_log("bitmap to imagesource 失败：", ex);
                return null;
            }
            // CreateBitmapSourceFromHBitmap copies the pixels into a WPF bitmap, so the handle is
            // no longer needed once this returns; Int32Rect.Empty takes the whole bitmap.
            System.Windows.Media.ImageSource wpfBitmap =


                  System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                       hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty,
                          BitmapSizeOptions.FromEmptyOptions());
            // Deleting the handle keeps each call from leaking a GDI object; because the import
            // sets SetLastError, Win32Exception picks up the native error code when deletion
            // fails.
            if (!DeleteObject(hBitmap))
            {
                throw new Win32Exception();
            }
            return wpfBitmap;
        }


        /// <summary> 
        /// 根据文件路径返回BitmapImage对象 
        /// </summary> 
        /// <param name="strFilePath">图像文件的路径</param> 
        /// <returns></returns> 
        public static BitmapImage GetBitmapImage(string strFilePath)
        {
            BitmapImage image = new BitmapImage();

            // FileShare.ReadWrite lets the file be opened even while another process has it open
            // for writing.
            using (FileStream fs = new FileStream(strFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // 使用 BeginInit 和 EndInit 方法来指定初始化的开始和结束 
                image.BeginInit();
                // 设置 StreamSource 的 Stream 是 FileStream 对象 
                image.StreamSource = fs;
                // OnLoad decodes the whole image during EndInit, which is what allows the stream
                // to be closed when the using block ends.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();

                // Freezing makes the image read-only and usable from threads other than the one
                // that created it.
                image.Freeze();

                fs.Close();

                return image;
            }


        }


        /// <summary>
        /// 比较两个图片是否相同，相同返回true，否则返回flase
        /// </summary>
        public static bool IsSameImg(System.Drawing.Image img0, System.Drawing.Image img1)
        {
            // Images of different sizes are reported as different without reading any pixels.
            if (img0.Width == img1.Width && img0.Height == img1.Height)
            {
                System.Drawing.Bitmap bmp0 = new System.Drawing.Bitmap(img0);
                System.Drawing.Bitmap bmp1 = new System.Drawing.Bitmap(img1);
                // Both copies are locked as 24bpp RGB, so images stored in different pixel formats
                // are compared by colour alone and alpha plays no part.
                System.Drawing.Imaging.BitmapData data0 = bmp0.LockBits(new System.Drawing.Rectangle(0, 0, img0.Width, img0.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                System.Drawing.Imaging.BitmapData data1 = bmp1.LockBits(new System.Drawing.Rectangle(0, 0, img0.Width, img0.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                IntPtr ptr0 = data0.Scan0;
                // Stride is the byte width of a row including padding; its absolute value is taken
                // since a bottom-up bitmap can report a negative stride.
                int length0 = Math.Abs(data0.Stride) * data0.Height;
                byte[] bytes0 = new byte[length0];
                Marshal.Copy(ptr0, bytes0, 0, length0);
                bmp0.UnlockBits(data0);
                IntPtr ptr1 = data1.Scan0;
                int length1 = Math.Abs(data1.Stride) * data1.Height;
                byte[] bytes1 = new byte[length1];
                Marshal.Copy(ptr1, bytes1, 0, length1);
                bmp1.UnlockBits(data1);
                // With equal sizes and the same forced format the lengths match; the check also
                // guards the indexing of bytes1 below.
                if (length0 != length1)
                    return false;
                for (int i = 0; i < length0; i++)
                {
                    // Rows are padded to a multiple of four bytes, so padding is skipped: for
                    // width 10 a row holds 30 pixel bytes and a stride of 32, and offsets 30 and
                    // 31 of each row are ignored.
                    if (i % Math.Abs(data0.Stride) >= data0.Width * 3)
                        continue;
                    if (bytes0[i] != bytes1[i])
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 比较两个图片是否相同，相同返回true，否则返回flase
        /// </summary>
        public static bool IsSameImg(System.Drawing.Image img0, string strImagePath)
        {
            // The loaded image is disposed after the comparison so the file is not kept locked;
            // img0 stays owned by the caller.
            using (System.Drawing.Image img1 = System.Drawing.Image.FromFile(strImagePath))
            {
                return IsSameImg(img0, img1);
            }

        }

        public static bool IsSameBytes(byte[] bts0, byte[] bts1)
        {
            // A null array or a length mismatch counts as different, so two nulls give false while
            // two empty arrays give true.
            if (bts0 != null && bts1 != null && bts1.Length == bts0.Length)
            {
                int i = 0;
                foreach (byte bt in bts0)
                {
                    if (bt != bts1[i])
                        return false;
                    i++;
                }
                return true;
            }
            return false;
        }

        public static System.Windows.Media.ImageSource GetImageSource(string strImagePathOrResource)
        {
            #region 从文件中加载
            // An existing file is read fully into memory first, so the file handle is closed and
            // the BitmapImage decodes from a MemoryStream.
            if (System.IO.File.Exists(strImagePathOrResource))
            {
                BinaryReader fileBR = new BinaryReader(System.IO.File.OpenRead(strImagePathOrResource));
                FileInfo fi = new FileInfo(strImagePathOrResource);
                // The size is cast to int, which limits this path to files under 2 GB.
                int length = (int)fi.Length;
                byte[] bytes = fileBR.ReadBytes(length);
                fileBR.Close();
                System.Windows.Media.Imaging.BitmapImage src = new System.Windows.Media.Imaging.BitmapImage();
                src.BeginInit();
                src.StreamSource = new MemoryStream(bytes);
                src.EndInit();
                return src;
            }
            #endregion
            // RelativeOrAbsolute lets the same string parse as a local path, a web address or a
            // pack resource path; the branches below tell these apart.
            Uri outUri = new Uri(strImagePathOrResource, UriKind.RelativeOrAbsolute);
            #region 如果未找到，尝试查询最近修改的图片
            //如果是Uri
            if (!System.IO.File.Exists(strImagePathOrResource) && !strImagePathOrResource.Contains("http:") && outUri.IsAbsoluteUri && outUri.IsFile)
            {
                string strNewPicPath = null;
                FileInfo fi = new FileInfo(strImagePathOrResource);
                FileInfo[] files = fi.Directory.Exists ? fi.Directory.GetFiles("*.png", SearchOption.TopDirectoryOnly) : null;
                if (files != null && files.Length > 0)
                {
                    strNewPicPath = files.OrderByDescending(item => item.CreationTime).ElementAt(0).FullName;
                }
                else
                {
                    //代替静默下载的标记图片
                    strNewPicPath = "/DrariBex.Common;component/CustomResources/lianxiren/defaultheader.png";
                }
                // The recursion ends after one more step: a chosen PNG exists and takes the file
                // branch, and the relative resource path is not an absolute URI, so it falls
                // through to the resource branch.
                return GetImageSource(strNewPicPath);
            }
            #endregion
            #region 从网络获取图片
            else if (outUri.IsAbsoluteUri && (strImagePathOrResource.Contains("http:") || outUri.Scheme == Uri.UriSchemeHttps))
            {
                // Create source.
                System.Windows.Media.Imaging.BitmapImage bi = new System.Windows.Media.Imaging.BitmapImage();
                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                bi.BeginInit();
                bi.UriSource = new Uri(strImagePathOrResource, UriKind.RelativeOrAbsolute);
                bi.EndInit();
                return bi;
            }
            #endregion
            #region 从资源文件中加载
            try
            {
                // GetResourceStream resolves pack or application-relative URIs to embedded
                // resources; when it returns null the URI is handed to UriSource instead.
                StreamResourceInfo sri = System.Windows.Application.GetResourceStream(outUri);
                if (sri != null)
                {
                    System.Windows.Media.Imaging.BitmapImage src = new System.Windows.Media.Imaging.BitmapImage();
                    src.BeginInit();
                    src.StreamSource = sri.Stream;
                    src.EndInit();

                    return src;
                }
                else
                {
                    System.Windows.Media.Imaging.BitmapImage src = new System.Windows.Media.Imaging.BitmapImage();
                    src.BeginInit();
                    src.UriSource = new Uri(strImagePathOrResource, UriKind.RelativeOrAbsolute);
                    src.EndInit();
                    return src;
                }
            }
            #endregion
            catch (Exception ex)
            {
                // Any exception from the resource lookup, such as an unknown resource name, is
                // logged with the requested string and answered with the default header image.
                NewLog.Instance.WriteCommon_log("ImageHelper:" + strImagePathOrResource + "\r\n失败原因:", ex);
                //代替静默下载的标记图片
                System.Windows.Media.Imaging.BitmapImage src = new System.Windows.Media.Imaging.BitmapImage();
                src.BeginInit();
                src.UriSource = new Uri("/DrariBex.Common;component/CustomResources/lianxiren/defaultheader.png", UriKind.RelativeOrAbsolute);
                src.EndInit();
                return src;
            }

        }
    }
}
