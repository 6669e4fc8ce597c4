/*
 * Checks three helpers: Log writing into a per-day file under ApplicationData, ImageHelper
 * comparing bitmaps pixel by pixel, and RenameFileHelper choosing a free name by numbering a(1),
 * a(2) and so on.
 */
using System;
using System.IO;
using System.Threading;
using DrariBex.Common;
using DrariBex.Common.Helper;
using Xunit;

namespace DrariBex.Tests.Foundation
{
    public class CommonTests
    {
        [Fact]
        public void Log_WriteLog_LandsInTheDaysFileWithItsText()
        {
            string text = "log-test " + Guid.NewGuid();
            Log.WriteLog("FoundationTest", text);

            DateTime now = DateTime.Now;
            // Rebuilds the logger's file name: the log name, an underscore, then a four-digit
            // year, two-digit month and two-digit day of the local date, followed by 年, 月 and 日
            // respectively.
            string file = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ZalroVia\\Log\\FoundationTest_"
                + now.Year.ToString("0000") + "年" + now.Month.ToString("00") + "月" + now.Day.ToString("00") + "日.log";
            // Polls up to 100 times 50 ms, about five seconds, so a write that lands after
            // WriteLog returns still passes.
            for (int i = 0; i < 100 && !(File.Exists(file) && File.ReadAllText(file).Contains(text)); i++)
            {
                Thread.Sleep(50);
            }
            Assert.Contains(text, File.ReadAllText(file));
        }

        [Fact]
        public void ImageHelper_ImagesWithPaddedRows_CompareByTheirPixelsUpToTheLastRow()
        {
            using (var a = new System.Drawing.Bitmap(5, 4))
            using (var b = new System.Drawing.Bitmap(5, 4))
            {
                Assert.True(ImageHelper.IsSameImg(a, b));
                // The changed pixel is the last one of the last row, so the comparison has to
                // cover the whole image.
                b.SetPixel(4, 3, System.Drawing.Color.Red);
                Assert.False(ImageHelper.IsSameImg(a, b));
            }
        }

        [Fact]
        public void RenameFileHelper_PicksTheNextFreeName()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.txt"), "");
            File.WriteAllText(Path.Combine(dir, "a(1).txt"), "");

            // a.txt and a(1).txt exist, so the next free name is a(2).txt; a name not yet taken
            // comes back unchanged.
            Assert.Equal(Path.Combine(dir, "a(2).txt"), new RenameFileHelper().GetNewFileName(Path.Combine(dir, "a.txt")));
            Assert.Equal(Path.Combine(dir, "b.txt"), new RenameFileHelper().GetNewFileName(Path.Combine(dir, "b.txt")));

            File.WriteAllText(Path.Combine(dir, "src.txt"), "x");
            string renamed;
            // Copying onto the taken name a.txt writes to the next free name and returns it
            // through renamed.
            Assert.True(new RenameFileHelper().CopyFile(Path.Combine(dir, "src.txt"), Path.Combine(dir, "a.txt"), out renamed));
            Assert.Equal(Path.Combine(dir, "a(2).txt"), renamed);
            Assert.Equal("x", File.ReadAllText(renamed));
        }
    }
}
