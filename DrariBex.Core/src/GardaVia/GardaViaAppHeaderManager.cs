/*
 * Downloads an application icon from a URL on a shared scheduler that runs at most five downloads
 * at a time, and caches it in the app header directory. The cached file's name is the
 * ServiceUtils.GetMD5Hash value of the URL. If that file already exists, the callback gets its
 * path with no download. Otherwise the bytes are decoded as an image, saved, and the path is
 * passed on. Any exception is logged, and the callback is then not reached.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using System.Drawing;
using System.Net;
using DrariBex.Core.FensaVio.Proxy;


namespace DrariBex.Core.GardaVia
{
    /// <summary>
    /// 摘要：思也草软件头像管理器
    /// </summary>
    public class GardaViaAppHeaderManager
    {
        /// <summary>
        /// 下载任务创建工厂
        /// </summary>
        public static readonly TaskFactory AppHeaderDownloadTaskFactory = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(5));



        /// <summary>
        /// 应用程序头像存储目录
        /// </summary>
        public string UserAppHeaderDir
        {
            get;
            private set;
        }

        /// <summary>
        /// The directory is read once here and kept for the life of the instance; the constructor
        /// does not create it.
        /// </summary>
        public GardaViaAppHeaderManager()
        {
            UserAppHeaderDir = ApplicationDataCacheDir.AppHeaderDir;
        }


        /// <summary>
        /// 异步下载头像
        /// </summary>
        /// <param name="strUrl"></param>
        /// <param name="SaveImageCallBack"></param>
        public void LoadHeader(string strUrl, Action<string> SaveImageCallBack)
        {
            // An empty or whitespace URL returns at once, with no task queued and no callback.
            if (string.IsNullOrWhiteSpace(strUrl))
            {
                return;
            }

            // The URL travels as the task's state object and is read back with e.ToString().
            // LoadHeader returns straight away, so the callback runs on a scheduler thread, not on
            // the caller's thread.
            AppHeaderDownloadTaskFactory.StartNew((e) =>
            {
                try
                {
                    //图片加密存储的目录
                    string strHashCodeFileName = ServiceUtils.GetMD5Hash(e.ToString());
                    // The same URL always maps to the same file name, so a repeat request for it
                    // takes the File.Exists branch below.
                    string strFileName = UserAppHeaderDir + "\\" + strHashCodeFileName;

                    //如果下载过，直接回调
                    if (File.Exists(strFileName))
                    {
                        if (SaveImageCallBack != null)
                        {
                            SaveImageCallBack(strFileName);
                        }
                        return;
                    }

                    WebClient wc = new WebClient();
                    byte[] imageData = wc.DownloadData(e.ToString());
                    if (imageData != null)
                    {
                        using (MemoryStream stream = new MemoryStream(imageData))
                        {
                            using (Image img = Image.FromStream(stream))
                            {
                                img.Save(strFileName);
                            }
                        }
                    }
                    else
                    {
                        // A null download result is reported to the callback as a null path.
                        strFileName = null;
                    }

                    //回调
                    if (SaveImageCallBack != null)
                    {
                        SaveImageCallBack(strFileName);
                    }
                }
                catch (Exception ex)
                {
                    // Download, decode, save and callback errors all land here, so a failed
                    // request never calls the callback.
                    DrariBex_Core_Log.WriteLog(ex, "下载图标失败, 原因如下:", "", false);
                }

            }, strUrl);
        }
    }
}
