/*
 * Turns a bound path into a BitmapImage. If the path names an existing local file, the whole file
 * is read into memory and the image decodes from a MemoryStream. Otherwise the path is given to
 * the image as a relative or absolute URI. Null input, or any exception while loading, gives null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.IO;

namespace DrariBex.Contacts.Converter
{
    /// <summary>
    /// 根据本地图片路径，加载成图片资源
    /// </summary>
    public class ImageURLToBtyesConverter : IValueConverter
    {        
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {            
            if (value != null)
            {
                try
                {
                    string path = value.ToString();
                    if (File.Exists(path))  //判断本地路径下是否存在文件
                    {
                        #region BinaryReader
                        // The bytes are read and the reader is closed before decoding, so the
                        // image holds only the in-memory copy and no open handle on the file.
                        BinaryReader br = new BinaryReader(File.OpenRead(path));
                        FileInfo f = new FileInfo(path);
                        byte[] byteFile = br.ReadBytes((int)f.Length);
                        br.Close();

                        //流转换成图片
                        BitmapImage bImage = new BitmapImage();
                        bImage.BeginInit();
                        bImage.StreamSource = new MemoryStream(byteFile);
                        bImage.EndInit();
                        #endregion

                        return bImage;
                    }
                    else
                    {
                        BitmapImage bImage = new BitmapImage();
                        bImage.BeginInit();
                        // A path that is neither an existing file nor a valid URI makes the Uri
                        // constructor throw, and the catch below turns that into null.
                        bImage.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                        bImage.EndInit();
                        return bImage;
                    }
                }
                catch (Exception exc)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
