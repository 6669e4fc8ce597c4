/*
 * Runs a downloaded installer for one app and keeps AppItem.IsInstalling set until the process
 * exits or fails to start. It then removes itself from the parent's InstallAppList under
 * InstallLocker.
 */
using System;
using System.Diagnostics;
using DrariBex.Core;

namespace MeldeVel.Work
{
    /// <summary>
    /// 安装一个下载好的客户端应用（AppType 5）
    /// </summary>
    public class AppInsrallStoreViewModel
    {
        private readonly MoreAppViewModel parentVM;

        private Process process;

        public AppItemModel AppItem { get; set; }

        public AppInsrallStoreViewModel(AppItemModel appItem, MoreAppViewModel parent)
        {
            AppItem = appItem;
            parentVM = parent;
        }

        /// <summary>
        /// 运行安装程序，结束后移出安装列表
        /// </summary>
        public void StartInstall(string setupFile)
        {
            AppItem.IsInstalling = true;
            try
            {
                // Process.Start can return null when no new process is started; the resulting
                // exception reaches the catch below, which ends the install state.
                process = Process.Start(setupFile);
                process.EnableRaisingEvents = true;
                // Exited fires on a worker thread; InstallEnd takes InstallLocker before touching
                // the shared list.
                process.Exited += (s, e) => InstallEnd();
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "应用安装失败：", setupFile);
                InstallEnd();
            }
        }

        /// <summary>
        /// 结束安装状态
        /// </summary>
        public void StopInstall()
        {
            // Only clears the flag; the entry stays in InstallAppList and the process keeps
            // running.
            AppItem.IsInstalling = false;
        }

        private void InstallEnd()
        {
            StopInstall();
            lock (parentVM.InstallLocker)
            {
                parentVM.InstallAppList.Remove(this);
            }
        }
    }
}
