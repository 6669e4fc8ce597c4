/*
 * Downloads one app package with WebClient into a per-app folder. When the download completes, it
 * either unpacks the package on a background thread (AppType 3) or hands the file to an
 * AppInsrallStoreViewModel that runs the installer. AppItem's IsDownLoading, AppCurrentSize and
 * IsUnZip flags track progress for the UI. The view model removes itself from the parent's
 * DownLoadAppList whenever the transfer ends, whether it succeeded, failed or was cancelled.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;
using DrariBex.Core;

namespace MeldeVel.Work
{
    /// <summary>
    /// 下载一个客户端应用（AppType 3 解压后运行，5 下载后安装）
    /// </summary>
    public class AppDownLoadStoreViewModel
    {
        private readonly MoreAppViewModel parentVM;

        /// <summary>
        /// Created by StartDownLoad and null until then.
        /// </summary>
        private WebClient client;

        public AppItemModel AppItem { get; set; }

        public AppDownLoadStoreViewModel(AppItemModel appItem, MoreAppViewModel parent)
        {
            AppItem = appItem;
            parentVM = parent;
        }

        /// <summary>
        /// 版本目录名（去掉 v）
        /// </summary>
        private string VersionDir
        {
            get
            {
                // A null version becomes an empty name, and every 'v' is removed, so "V1.2.3"
                // gives "1.2.3".
                string ver = (AppItem.AppVer ?? "").ToLower();
                return ver.Replace("v", "");
            }
        }

        /// <summary>
        /// 开始下载到 AppStore\应用id 下
        /// </summary>
        public void StartDownLoad()
        {
            string appDir = Path.Combine(ApplicationDataCacheDir.AppStoreInstallDir, AppItem.AppId);
            Directory.CreateDirectory(appDir);
            // For AppId "x" and version "1.2" the file is AppStoreInstallDir\x\1.2.zip for type 3,
            // otherwise AppStoreInstallDir\x\1.2.exe.
            string file = Path.Combine(appDir, VersionDir + (AppItem.AppType == 3 ? ".zip" : ".exe"));
            AppItem.IsDownLoading = true;
            client = new WebClient();
            // Shows the raw count of bytes received so far as text.
            client.DownloadProgressChanged += (s, e) => { AppItem.AppCurrentSize = e.BytesReceived.ToString(); };
            // file and appDir are captured so the completion handler works on the same paths used
            // to start the download.
            client.DownloadFileCompleted += (s, e) => DownLoadCompleted(e, file, appDir);
            client.DownloadFileAsync(new Uri(AppItem.AppUrl), file);
        }

        /// <summary>
        /// 中止下载，丢弃已下载的部分（下载结束时移出下载列表）
        /// </summary>
        public void StopDownLoad()
        {
            // If StartDownLoad was never called, only the flag below is cleared.
            if (client != null)
            {
                client.CancelAsync();
            }
            AppItem.IsDownLoading = false;
        }

        private void DownLoadCompleted(AsyncCompletedEventArgs e, string file, string appDir)
        {
            AppItem.IsDownLoading = false;
            // Removal happens before the outcome is checked, so failed and cancelled downloads
            // leave the list too.
            parentVM.DownLoadAppList.Remove(this);
            if (e.Cancelled || e.Error != null)
            {
                if (e.Error != null)
                {
                    DrariBex_Core_Log.WriteLog(e.Error, "应用下载失败：", AppItem.AppUrl);
                }
                File.Delete(file);
                return;
            }
            if (AppItem.AppType == 3)
            {
                AppItem.IsUnZip = true;
                new Thread(() =>
                {
                    try
                    {
                        // Extracts into a folder named after the version, next to the zip; the zip
                        // is deleted only when extraction succeeds.
                        ZipFile.ExtractToDirectory(file, Path.Combine(appDir, VersionDir));
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        DrariBex_Core_Log.WriteLog(ex, "应用解压失败：", file);
                    }
                    finally
                    {
                        // IsUnZip is cleared whether extraction succeeded or not.
                        AppItem.IsUnZip = false;
                    }
                }) { IsBackground = true }.Start();
            }
            else
            {
                AppInsrallStoreViewModel install = new AppInsrallStoreViewModel(AppItem, parentVM);
                // Additions take InstallLocker, the same lock the installer takes when it removes
                // itself after the process exits.
                lock (parentVM.InstallLocker)
                {
                    parentVM.InstallAppList.Add(install);
                }
                install.StartInstall(file);
            }
        }
    }
}
