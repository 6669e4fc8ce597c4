/*
 * Changes the avatar through PerHeaderViewModel, then deletes the local header cache and reloads
 * the avatar through GardaViaUserHeaderManager. A RouteServer answers every request with the same
 * PNG bytes. The first request must be the upload carrying those bytes and the second the avatar
 * download, and the reloaded image must keep its width and red pixel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.GardaVia;
using DrariBex.Header.ViewModel;
using DrariBex.Tests.Core;
using Xunit;

namespace DrariBex.Tests.Header
{
    /// <summary>
    /// 修改头像：选定的图片经 UploadUserHeader 传到平台，清掉本地缓存后 DownLoadUserHeader 再读回
    /// </summary>
    [Collection("Core")]
    public class HeaderTests
    {
        [Fact]
        public void SetCurrentURI_UploadsThePicture_LoadHeaderReadsItBack()
        {
            // A random user id keeps headers cached by earlier runs out of the way.
            string userId = "h" + Guid.NewGuid().ToString("N").Substring(0, 8);
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userId = userId, schoolUsername = "zhang", configs = new ConfigData { fleafXmppServer = "im.test" } };
            string picture = Path.Combine(Path.GetTempPath(), "头像_" + Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bmp = new Bitmap(4, 3))
            {
                bmp.SetPixel(1, 1, Color.Red);
                bmp.Save(picture, ImageFormat.Png);
            }
            byte[] bytes = File.ReadAllBytes(picture);
            // Code page 28591 maps each byte to exactly one character, so Contains on the strings
            // finds the PNG bytes inside the larger upload body.
            Encoding latin1 = Encoding.GetEncoding(28591);
            using (RouteServer server = new RouteServer(url => bytes))
            {
                PerHeaderViewModel.UserHeader.SetCurrentURI(picture);
                Assert.StartsWith("/services/lexin/user/" + userId + "/avatar/upload ", server.Requests[0]);
                Assert.Contains(latin1.GetString(bytes), latin1.GetString(server.Bodies[0]));
                // CurrentURI must name a file holding exactly the picture bytes.
                Assert.Equal(bytes, File.ReadAllBytes(PerHeaderViewModel.UserHeader.CurrentURI));

                string bare = XFMainConfig.GetJid(userId).Bare;
                // Removing the header directory forces LoadHeader to fetch from the server instead
                // of reading the cache.
                Directory.Delete(new GardaViaUserHeaderManager(bare).strUserHeaderDir, true);
                string saved = null;
                using (ManualResetEvent done = new ManualResetEvent(false))
                {
                    // LoadHeader reports the saved path through the callback, so the test waits up
                    // to 20 seconds for it.
                    new GardaViaUserHeaderManager(bare).LoadHeader(userId, path => { saved = path; done.Set(); }, true);
                    Assert.True(done.WaitOne(20000));
                }
                Assert.StartsWith("/account/" + userId + "/avatar?default=false", server.Requests[1]);
                using (Bitmap back = new Bitmap(saved))
                {
                    Assert.Equal(4, back.Width);
                    Assert.Equal(Color.Red.ToArgb(), back.GetPixel(1, 1).ToArgb());
                }
            }
            File.Delete(picture);
        }
    }
}
