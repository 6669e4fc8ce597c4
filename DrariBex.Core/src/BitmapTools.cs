/*
 * Checks whether an image file already has a pixel duplicate among the files of a folder. The
 * source is decoded once and its pixels are copied out as 32-bit ARGB bytes. Each folder file is
 * then decoded into the same layout and passed with the source bytes to CompareBmpByte, stopping
 * at the first match. Every exception is swallowed, so any failure yields false unless a match was
 * already found.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices ;
using System;
namespace DrariBex.Core
{
    public class BitmapTools
    {
        public static bool IsHaveSamePic(string imagePath, string faceTargetDir) //判断是否有刚存储的图片文件
        {
            bool IFSAME = false;
            try
            {
                Bitmap src = new Bitmap(imagePath);
                System.Drawing.Imaging.BitmapData srcBmData = new System.Drawing.Imaging.BitmapData();

                // Requesting Format32bppArgb converts both images to one byte layout, so JPEG, PNG
                // and BMP files become directly comparable.
                src.LockBits(new System.Drawing.Rectangle(0, 0, src.Width, src.Height), 
                   System.Drawing.Imaging.ImageLockMode.ReadWrite,
                   System.Drawing.Imaging.PixelFormat.Format32bppArgb, srcBmData);

                try
                {
                    // Stride times height is the full locked buffer, e.g. a 100x50 image has
                    // stride 400 and gives 20000 bytes.
                    byte[] TextPicCharater = new byte[srcBmData.Stride * srcBmData.Height];
                    Marshal.Copy(srcBmData.Scan0, TextPicCharater, 0, TextPicCharater.Length);

                    // GetFiles lists only the top level of the folder, and the order of its
                    // results is not guaranteed.
                    DirectoryInfo derectoryInfo = new DirectoryInfo(faceTargetDir);
                    foreach (FileInfo file in derectoryInfo.GetFiles())
                    {
                        // A file that cannot be opened as an image throws here, outside the
                        // per-file try, and the outer catch then ends the whole scan with false.
                        Bitmap bmp = new Bitmap(file.FullName);

                        System.Drawing.Imaging.BitmapData bmData = new System.Drawing.Imaging.BitmapData(); 
                        bmp.LockBits(
                            new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), 
                            System.Drawing.Imaging.ImageLockMode.ReadWrite,
                            System.Drawing.Imaging.PixelFormat.Format32bppArgb, 
                            bmData);
                        try
                        {
                            byte[] TargetCharater = new byte[bmData.Stride * bmData.Height];
                            Marshal.Copy(bmData.Scan0, TargetCharater, 0, TargetCharater.Length);

                            if (CompareBmpByte(TextPicCharater, TargetCharater))
                            {
                                // 图片相等
                                IFSAME = true;
                                // Each candidate is unlocked before it is disposed, including on
                                // the match path before the break.
                                bmp.UnlockBits(bmData);
                                bmp.Dispose();
                                break;
                            }
                            bmp.UnlockBits(bmData);
                            bmp.Dispose();

                        }
                        catch
                        {
                            bmp.UnlockBits(bmData);
                            bmp.Dispose();
                        }

                    }
                    src.UnlockBits(srcBmData);
                    src.Dispose();
                }
                catch
                {
                    src.UnlockBits(srcBmData);
                    src.Dispose();
                }

            }
            catch (System.Exception)
            {

            }
            return IFSAME;
        }

        //比较两幅图像字节数组:
        private static bool CompareBmpByte(byte[] BTS1, byte[] BTS2)
        {
            bool isSame = true;
            try
            {
                //两个位图字节长度不等
                if (BTS1.Length != BTS2.Length)
                {
                    isSame = false;
                }

                else //两个位图字节长度相等
                {
                    // 为提高效率,每隔4个字节探测校验
                    int i = 0;
                    while (i <= BTS1.Length - 10)
                    {
                        if (BTS1[i] != BTS2[i])
                        {
                            isSame = false;
                            break;
                        }
                        else
                        {
                            i += 4;
                        }
                    }
                }
            }
            catch
            {
            }
            return isSame;
        }
    }

}
