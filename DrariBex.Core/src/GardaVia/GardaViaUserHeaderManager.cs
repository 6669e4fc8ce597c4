/*
 * Keeps a folder of downloaded avatar PNGs for one user and chooses which local file to show. The
 * constructor builds the folder path and creates the folder. The Load methods queue downloads on
 * one static scheduler that runs at most five at a time. They write each new image under a fresh
 * GUID name and pass the path, or null, to a callback on a worker thread. The lookup methods pick
 * files by creation time: the newest as the current avatar, the second newest as the previous one,
 * or a default image under the startup path. The static task factory and dicTask list are shared
 * by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using DrariBex.Common.Helper;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.XMessage;
using System.Windows;


namespace DrariBex.Core.GardaVia
{
    /// <summary>
    /// 思也草用户头像信息管理器
    /// </summary>
    public class GardaViaUserHeaderManager
    {
        /// <summary>
        /// 下载任务创建工厂
        /// </summary>
        public static readonly TaskFactory DownloadTaskFactory = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(5));
        //记录已添加的下载任务
        public static readonly List<string> dicTask = new List<string>();

        /// <summary>
        /// Set only in the constructor. Every save and lookup in this class reads and writes PNGs
        /// in this one folder.
        /// </summary>
        public string strUserHeaderDir
        {
            get;
            private set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="strUser"></param>
        /// <param name="isCache"></param>
        public GardaViaUserHeaderManager(string strUser, bool isCache = false)
        {
            //用户名中的特殊字符需要转义
            if (strUser.Contains(":") || strUser.Contains("\\") || strUser.Contains("/") || strUser.Contains("*") || strUser.Contains("?") || strUser.Contains("\"") || strUser.Contains("<") || strUser.Contains(">") || strUser.Contains("|"))
            {
                // Each of the nine characters becomes "@_t", so "a:b/c" turns into "a@_tb@_tc" and
                // can serve as a folder name. Names that differ only in these characters, such as
                // "a:b" and "a/b", share one folder. strUser must not be null, since Contains is
                // called on it.
                strUser = strUser.Replace(":", "@_t").Replace("\\", "@_t").Replace("/", "@_t").Replace("*", "@_t").Replace("?", "@_t").Replace("\"", "@_t").Replace("<", "@_t").Replace(">", "@_t").Replace("|", "@_t");
            }

            strUserHeaderDir = ApplicationDataCacheDir.UserHeaderDir + "\\" + strUser;


            if (isCache)
            {
                // With isCache set, the shared capture image directory replaces the per-user
                // folder, and the user name no longer affects the path.
                strUserHeaderDir = ApplicationDataCacheDir.CaptureImageDir;
            }

            // Creating the folder here lets the later GetFiles and Save calls assume it exists.
            if (!Directory.Exists(strUserHeaderDir))
            {
                Directory.CreateDirectory(strUserHeaderDir);
            }
        }

        /// <summary>
        /// 得到当前的用户头像
        /// </summary>
        public void InitUserHeader(string strUserId, Action<string> SaveImageCallBack)
        {
            // Any exception, from the folder scan or from a delete, is swallowed. This can happen
            // after the callback has already run.
            try
            {
                string strFileName = null;

                DirectoryInfo dirInfo = new DirectoryInfo(strUserHeaderDir);
                FileInfo[] fileInfos = dirInfo.GetFiles("*.png");
                // With no PNG in the folder the callback is not called at all.
                if (fileInfos != null && fileInfos.Length > 0)
                {
                    if (fileInfos.Length == 1)
                    {
                        strFileName = fileInfos[0].FullName;

                        if (SaveImageCallBack != null)
                        {
                            SaveImageCallBack(strFileName);
                        }
                    }
                    else
                    {
                        //取时间最新在最前面
                        List<FileInfo> lstFileInfo = new List<FileInfo>(from item in fileInfos orderby item.CreationTime descending select item);
                        //最后取出最后一张
                        strFileName = lstFileInfo[0].FullName;

                        // The callback gets the newest file before older ones are removed. With
                        // files made at t1 < t2 < t3, it receives the t3 file, and the t1 and t2
                        // files are deleted.
                        if (SaveImageCallBack != null)
                        {
                            SaveImageCallBack(strFileName);
                        }
                        //移除第一个
                        lstFileInfo.RemoveAt(0);
                        // This leaves at most one PNG in the folder when every delete succeeds.
                        foreach (FileInfo t in lstFileInfo)
                        {
                            t.Delete();
                        }
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// 异步下载头像
        /// </summary>
        /// <param name="strUserId"></param>
        /// <param name="SaveImageCallBack"></param>
        public void LoadHeader(string strUserId, Action<string> SaveImageCallBack, bool isSelf = false)
        {
            // The state object strUserId is handed to the proxy as the URL. The lambda has no
            // try/catch, so a download, decode or save exception ends the task without calling the
            // callback.
            DownloadTaskFactory.StartNew((e) =>
            {
                //得到url
                string strUserUrl = e.ToString();
                //拼接路径
                string strFileName = strUserHeaderDir + "\\" + Guid.NewGuid().ToString() + ".png";
                byte[] imageData = null;
                //下载头像
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                // The image bytes come back through the out parameter; null is treated as nothing
                // downloaded.
                proxy.DownLoadUserHeader(strUserUrl, out imageData);

                if (imageData != null)
                {
                    //在保存文件之前，判断是否已经下载过此图片
                    //得到本地的最近的头像
                    string strLastHeader = GetLocalUserHeader();
                    //判断是否有已经下载的图片
                    if (!string.IsNullOrWhiteSpace(strLastHeader))
                    {
                        //判断两张图片是否一样
                        using (MemoryStream stream = new MemoryStream(imageData))
                        {
                            using (Image img = Image.FromStream(stream))
                            {
                                Image lastimg = Image.FromFile(strLastHeader);
                                // Only an image that ImageHelper.IsSameImg reports as different is
                                // saved. For a match, strFileName becomes null, so the callback
                                // gets null even though data arrived, and the earlier file stays
                                // current.
                                if (!ImageHelper.IsSameImg(lastimg, img))
                                {
                                    img.Save(strFileName, ImageFormat.Png);
                                }
                                else
                                {
                                    //如果是同一张图片，保留之前下载的图片
                                    strFileName = null;
                                }

                                // Image.FromFile keeps the file open until the image is disposed,
                                // so this release lets that file be deleted or compared again
                                // later.
                                lastimg.Dispose();
                                img.Dispose();
                            }
                            stream.Dispose();
                            stream.Close();
                        }

                    }
                    else
                    {
                        using (MemoryStream stream = new MemoryStream(imageData))
                        {
                            using (Image img = Image.FromStream(stream))
                            {
                                img.Save(strFileName, ImageFormat.Png);
                                img.Dispose();
                            }
                            stream.Dispose();
                            stream.Close();
                        }
                    }

                    //回调
                    if (SaveImageCallBack != null)
                    {
                        // The callback receives the new file's path, or null when the image
                        // matched the local one.
                        SaveImageCallBack(strFileName);
                    }
                }
                else
                {
                    strFileName = null;
                    //回调
                    if (SaveImageCallBack != null)
                    {
                        SaveImageCallBack(strFileName);
                    }
                }

            }, strUserId);

            // The ID is recorded on the calling thread right after queuing, before the download
            // finishes, and only when isSelf is false.
            if (!isSelf)
            {
                dicTask.Add(strUserId);
            }
        }



        /// <summary>
        /// 异步下载头像
        /// </summary>
        /// <param name="strForumId"></param>
        /// <param name="SaveImageCallBack"></param>
        public void LoadGroupHeader(string strForumId, Action<string> SaveImageCallBack)
        {
            // Same flow as LoadHeader, but DownGroupHeader fetches the image, and a duplicate is
            // handled differently below.
            DownloadTaskFactory.StartNew((e) =>
            {
                //得到url
                string strForumIdUlr = e.ToString();
                //拼接路径
                string strFileName = strUserHeaderDir + "\\" + Guid.NewGuid().ToString() + ".png";
                byte[] imageData = null;
                //下载头像
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                proxy.DownGroupHeader(strForumIdUlr, out imageData);

                if (imageData != null)
                {
                    //在保存文件之前，判断是否已经下载过此图片

                    //得到本地的最近的头像
                    string strLastHeader = GetLocalUserHeader();

                    //判断是否有已经下载的图片
                    if (!string.IsNullOrWhiteSpace(strLastHeader))
                    {
                        //判断两张图片是否一样
                        using (MemoryStream stream = new MemoryStream(imageData))
                        {
                            using (Image img = Image.FromStream(stream))
                            {
                                Image lastimg = Image.FromFile(strLastHeader);
                                if (!ImageHelper.IsSameImg(lastimg, img))
                                {
                                    img.Save(strFileName, ImageFormat.Png);
                                }
                                else
                                {
                                    // Unlike LoadHeader, a matching image passes the existing
                                    // file's path rather than null, so the callback gets a usable
                                    // path whenever data arrived.
                                    strFileName = strLastHeader;
                                }

                                lastimg.Dispose();
                                img.Dispose();
                            }
                            stream.Dispose();
                            stream.Close();
                        }

                    }
                    else
                    {
                        using (MemoryStream stream = new MemoryStream(imageData))
                        {
                            using (Image img = Image.FromStream(stream))
                            {
                                img.Save(strFileName, ImageFormat.Png);
                                img.Dispose();
                            }
                            stream.Dispose();
                            stream.Close();
                        }
                    }

                    //回调
                    if (SaveImageCallBack != null)
                    {
                        // The change message is sent only when a callback was given and the
                        // resolved file exists. This includes the duplicate case, so it also goes
                        // out when the image did not change.
                        if (!string.IsNullOrWhiteSpace(strFileName) && File.Exists(strFileName))
                        {
                            //发送消息通知头像已经改变
                            XMessageManager.MessageMnger.SendMsg_ChangeGroupHeader(strForumIdUlr);
                        }
                        SaveImageCallBack(strFileName);
                    }
                }
                else
                {
                    strFileName = null;
                    //回调
                    if (SaveImageCallBack != null)
                    {
                        SaveImageCallBack(strFileName);
                    }
                }

            }, strForumId);

            // Every group request is recorded here, with no isSelf-style filter.
            dicTask.Add(strForumId);
        }


        /// <summary>
        /// 异步下载头像
        /// </summary>
        /// <param name="strUserId"></param>
        /// <param name="SaveImageCallBack"></param>
        public void LoadSearchHeader(string strUserId, bool isGroup, Action<string> SaveImageCallBack)
        {
            // No comparison with local files is made here: every successful download is saved as a
            // new GUID-named PNG. isGroup selects which proxy call fetches it, and nothing is
            // added to dicTask.
            DownloadTaskFactory.StartNew((e) =>
            {
                //得到url
                string strUserUrl = e.ToString();
                //拼接路径
                string strFileName = strUserHeaderDir + "\\" + Guid.NewGuid().ToString() + ".png";
                byte[] imageData = null;
                //下载头像
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                if (isGroup)
                {
                    proxy.DownGroupHeader(strUserUrl, out imageData);
                }
                else
                {
                    proxy.DownLoadUserHeader(strUserUrl, out imageData);
                
                }

                if (imageData != null)
                {
                    using (MemoryStream stream = new MemoryStream(imageData))
                    {
                        using (Image img = Image.FromStream(stream))
                        {
                            img.Save(strFileName, ImageFormat.Png);
                            img.Dispose();
                        }
                        stream.Dispose();
                        stream.Close();
                    }

                    //回调
                    if (SaveImageCallBack != null)
                    {
                        SaveImageCallBack(strFileName);
                    }
                }
                else
                {
                    strFileName = null;
                    //回调
                    if (SaveImageCallBack != null)
                    {
                        SaveImageCallBack(strFileName);
                    }
                }

            }, strUserId);
        }


        /// <summary>
        /// 得到最近的本地头像
        /// </summary>
        /// <returns></returns>
        public string GetLocalUserHeader()
        {
            // Called from the download tasks as well as by callers, so it may run on worker
            // threads. Any error makes it return null.
            try
            {
                string strFileName = null;

                DirectoryInfo dirInfo = new DirectoryInfo(strUserHeaderDir);
                FileInfo[] fileInfos = dirInfo.GetFiles("*.png");
                if (fileInfos != null && fileInfos.Length > 0)
                {
                    if (fileInfos.Length == 1)
                    {
                        strFileName = fileInfos[0].FullName;
                    }
                    else
                    {
                        //取时间最新在最前面
                        //最后取出第一张
                        strFileName = (from item in fileInfos orderby item.CreationTime descending select item).ElementAt(0).FullName;
                    }

                    return strFileName;
                }
            }
            catch
            {
            }

            // Reached when the folder has no PNG or the scan throws.
            return null;
        }

        /// <summary>
        /// 获取上一张用户头像或者默认用户头像
        /// </summary>
        /// <param name="strUserId"></param>
        /// <returns></returns>
        public string GetfriendLastHeader(string strUserId)
        {
            // Unlike the other lookups, this one has no try/catch, so a missing folder throws to
            // the caller.
            string strFileName = null;

            DirectoryInfo dirInfo = new DirectoryInfo(strUserHeaderDir);
            FileInfo[] fileInfos = dirInfo.GetFiles("*.png");
            //让用户有足够的时间看到新头像
            if (fileInfos != null && fileInfos.Length > 1)
            {
                //取时间最新在最前面
                List<FileInfo> lstFileInfo = new List<FileInfo>(from item in fileInfos orderby item.CreationTime descending select item);

                //最后取出，倒数第二张
                strFileName = lstFileInfo[1].FullName;
            }
            else
            {
                //默认头像
                strFileName = System.Windows.Forms.Application.StartupPath + "\\Images\\defaultheaderImage.png";
            }

            return strFileName;
        }




        /// <summary>
        /// 得到最近的本地头像
        /// </summary>
        /// <param name="strUserId"></param>
        /// <returns></returns>
        public string GetRelativeHeader(string strUserId)
        {
            // Returns the newest PNG like GetLocalUserHeader, but falls back to the default image
            // instead of null and does not catch exceptions.
            string strFileName = null;

            DirectoryInfo dirInfo = new DirectoryInfo(strUserHeaderDir);
            FileInfo[] fileInfos = dirInfo.GetFiles("*.png");
            if (fileInfos != null && fileInfos.Length > 0)
            {
                if (fileInfos.Length == 1)
                {
                    strFileName = fileInfos[0].FullName;
                }
                else
                {
                    //取时间最新在最前面
                    List<FileInfo> lstFileInfo = new List<FileInfo>(from item in fileInfos orderby item.CreationTime descending select item);
                    //最后取出，最近一张
                    strFileName = lstFileInfo[0].FullName;
                }
            }
            else
            {
                //默认头像
                strFileName = System.Windows.Forms.Application.StartupPath + "\\Images\\defaultheaderImage.png";
            }

            // Never null: either a file from the folder or the default image path.
            return strFileName;
        }
    }
}
