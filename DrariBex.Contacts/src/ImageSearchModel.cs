/*
 * Represents one image in the image viewer and fetches it to disk on demand. Download runs on a
 * background thread. If the image is not local, it picks the URL (DownloadUrl, else ImagePath) and
 * the target (SavePath, else a GUID-named temp file). It then downloads, points ImagePath at the
 * file, sets IsLocal, and raises DownloadComplate with the local path. A local image raises the
 * event at once. A failure is logged and raises no event.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace DrariBex.Contacts
{
    /// <summary>
    /// 看图窗口（SearchImageWindowEx）中的一张图片
    /// </summary>
    public class ImageSearchModel
    {
        /// <param name="isLocal">图片是否已在本地</param>
        /// <param name="imagePath">本地路径，或未下载时的网络地址</param>
        public ImageSearchModel(bool isLocal, string imagePath)
        {
            IsLocal = isLocal;
            ImagePath = imagePath;
        }

        /// <summary>
        /// 图片是否已在本地
        /// </summary>
        public bool IsLocal { get; set; }

        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// 下载地址，为空时用ImagePath
        /// </summary>
        protected string DownloadUrl { get; set; }

        /// <summary>
        /// 下载保存路径，为空时存到临时目录
        /// </summary>
        protected string SavePath { get; set; }

        /// <summary>
        /// 下载完成（发送者，本地路径）
        /// </summary>
        public event Action<object, string> DownloadComplate;

        /// <summary>
        /// 在后台下载图片，完成后触发DownloadComplate
        /// </summary>
        public void Download()
        {
            Thread th = new Thread(() =>
            {
                try
                {
                    if (!IsLocal)
                    {
                        string url = string.IsNullOrEmpty(DownloadUrl) ? ImagePath : DownloadUrl;
                        // The temp file takes the extension of the URL's path only. A URL whose
                        // path ends in .jpg, followed by a query string, gives a .jpg file.
                        string savePath = string.IsNullOrEmpty(SavePath) ? Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(new Uri(url).AbsolutePath)) : SavePath;
                        using (WebClient client = new WebClient())
                        {
                            client.DownloadFile(url, savePath);
                        }
                        ImagePath = savePath;
                        IsLocal = true;
                    }
                    // Raised on the worker thread, so handlers that touch UI must marshal to the
                    // Dispatcher.
                    DownloadComplate?.Invoke(this, ImagePath);
                }
                catch (Exception ex)
                {
                    DrariBex_Contacts_Log.WriteLog("图片下载失败：" + ImagePath + " " + ex.Message);
                }
            });
            th.IsBackground = true;
            th.Start();
        }
    }
}
