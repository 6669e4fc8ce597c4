/*
 * Holds the update state the window binds to and performs the two working steps: asking the server
 * for an offer and installing a downloaded archive. InitData must be called first, since
 * CheckUpdate and Update read the fields it sets. CheckUpdate chooses one of two HttpProxy queries
 * from the check URL. On success it fills the bound texts and the download address. Update runs on
 * a background thread: it closes the running program by window title and by process name, extracts
 * the archive over the program directory, restarts the program, and reports the result to the
 * Owner window through the dispatcher.
 */
using GalaSoft.MvvmLight;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.Web;

namespace DrariBex.CusUpdate
{
    public class CusUpdateViewModel:ViewModelBase
    {
        /// <summary>
        /// Win32 imports Update uses to find a window by its title, send it a message and map it to
        /// its owning process.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(int hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32", CharSet = CharSet.None, ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetWindowThreadProcessId(IntPtr hwnd, out int pid);



        /// <summary>
        /// Backing fields for the bound properties; SchoolId has no property and is passed only to
        /// the common update query.
        /// </summary>
        private string strClientVersion, strAppName, SchoolId, strAppExcuteFileName, strUptxt, strSerVersion;
        private string appNameTitle;
        /// <summary>
        /// Set by InitData. AppStartupPath is the directory the archive is extracted into, and
        /// UpdateServerHost also names the archive files.
        /// </summary>
        public string AppStartupPath, UpdateServerHost;

        public CusUpdateWindow Owner { get; set; }

        /// <summary>
        /// Each bound property raises PropertyChanged with its own name so the window refreshes; a
        /// field written directly notifies nothing.
        /// </summary>
        public string Uptxt
        {
            get
            {
                return strUptxt;
            }
            set
            {
                strUptxt = value;
                this.RaisePropertyChanged("Uptxt");
            }
        }

        public string SerVersion
        {
            get
            {
                return strSerVersion;
            }
            set
            {
                strSerVersion = value;
                this.RaisePropertyChanged("SerVersion");
            }
        }

        public string ClientVersion
        {
            get
            {
                return strClientVersion;
            }
            set
            {
                strClientVersion = value;
                this.RaisePropertyChanged("ClientVersion");
            }
        }

        public string AppName
        {
            get
            {
                return strAppName;
            }
            set
            {
                strAppName = value;
                this.RaisePropertyChanged("AppName");
            }
        }

        public string AppNameTitle
        {
            get
            {
                return appNameTitle;
            }
            set
            {
                appNameTitle = value;
                this.RaisePropertyChanged("AppNameTitle");
            }
        }



        public string AppExcuteFileName
        {
            get
            {
                return strAppExcuteFileName;
            }
            set
            {
                strAppExcuteFileName = value;
                this.RaisePropertyChanged("AppExcuteFileName");
            }
        }

        /// <summary>
        /// 是否需要更新
        /// </summary>
        public bool IsUpdate { get; set; }
        /// <summary>
        /// 是否需要强制更新
        /// </summary>
        public bool IsForce { get; set; }
        /// <summary>
        /// 更新包下载地址
        /// </summary>
        public string DownLoadUrl { get; set; }
        /// <summary>
        /// 下载到的RAR文件地址
        /// </summary>
        public string UpdateRarPath { get; set; }

        /// <summary>
        /// Its content decides which server query CheckUpdate uses.
        /// </summary>
        public string CheckVersionURL { get; set; }

        //初始化数据
        public void InitData(string strAppStartupPath, string strUpdateServerHost,
            string strClientVersion, string strAppName, string strSchoolId, 
            string strAppExcuteFileName, string strCheckVersionURL)
        {
            this.AppStartupPath = strAppStartupPath;
            this.UpdateServerHost = strUpdateServerHost;
            ClientVersion = strClientVersion;
            AppNameTitle = strAppName + "升级助手";
            AppName = strAppName;
            SchoolId = strSchoolId;
            AppExcuteFileName = strAppExcuteFileName;
            CheckVersionURL = strCheckVersionURL;
            // Requires ApplicationDataCacheDir.InitData to have run; e.g. host srv1 gives
            // <AppDataUpDate>\srv1_Update.rar, the same name the window moves the finished
            // download to.
            UpdateRarPath = ApplicationDataCacheDir.AppDataUpDate + @"\" + UpdateServerHost + "_Update.rar";

        }
        //检查更新
        /// <summary>
        /// 检查更新
        /// </summary>
        public bool CheckUpdate()
        {
            
            // The default proxy clones the shared HttpHelper settings. The else branch replaces it
            // with one that carries Basic authorization and JSON accept headers.
            HttpProxy hpUtility = new HttpProxy(null);
            bool bUpdate = false;
            bool bforce = false;
            string strUpdateUrl = null;

            string strVersion = null;
            string strInfo = null;

            bool bGet = false;
            // A check URL containing a fixed host fragment uses the common query, which sends
            // version, host and school id and takes the server's upgrade flag. Any other URL, null
            // included, uses the query that compares versions locally.
            if (CheckVersionURL != null && CheckVersionURL.Contains("updates.vendor.example"))
            {

                bGet = hpUtility.GetCommonUpdateFlag(CheckVersionURL, ClientVersion, UpdateServerHost, SchoolId, out bUpdate, out bforce,
                out strUpdateUrl, out strVersion, out strInfo);
            }
            else 
            {
                HttpItem item = new HttpItem();
                // Basic scheme: user and password joined by a colon, encoded as UTF-8, then as
                // Base64.
                item.Header["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("YOUR_USER" + ":" + "YOUR_PASSWORD"));
                item.ContentType = "application/x-www-form-urlencoded";
                item.Accept = "application/json";
                hpUtility = new HttpProxy(item);
                bGet = hpUtility.GetZenrerenUpdateFlag(CheckVersionURL, ClientVersion, out bUpdate, out bforce,
               out strUpdateUrl, out strVersion, out strInfo);
            }
            // Properties are written only when the reply parsed and offered an update; otherwise
            // they keep values from an earlier check, which matters because a forwarded launch
            // reruns the check on the same view model.
            if (bGet && bUpdate)
                {
                    /////请求更新成功
                    this.IsUpdate = bUpdate;
                    this.IsForce = bforce;
                    // HTML entities in the URL, such as &amp;, are decoded before it becomes the
                    // download address.
                    strUpdateUrl = HttpUtility.HtmlDecode(strUpdateUrl);
                    DownLoadUrl = strUpdateUrl; ;
                    SerVersion = "发现新版本" + strVersion;
                    Uptxt = "升级内容: " + strInfo;
                    return true;
                }
           
            
            return false;
          
          
        }


        /// <summary>
        /// 开始更新程序
        /// </summary>
        public bool Update(string strUpdateRarPath)
        {
            // All the work runs on a new thread and Update returns true at once, so the result is
            // visible only through the Owner window changes in the finally block.
            Thread th = new Thread(() =>
            {
                // Up to five rounds look for a window titled AppName. Each window found gets a
                // message, and its process gets three seconds to exit before it is killed. A round
                // that finds no window still counts, so the loop ends after five rounds.
                int count = 5;
                while (count > 0)
                {
                    IntPtr hwd = FindWindow(null, AppName);  //第一个参数是类名，在spy中查找出来的,第二个是窗体标题
                    if (hwd != IntPtr.Zero)
                    {
                        int winPid = 0;
                        // If the process lookup throws, processById stays null: the message is
                        // still sent, but no wait or kill follows.
                        GetWindowThreadProcessId(hwd, out winPid);//获取win窗体对应的pid
                        Process processById = null;
                        try
                        {
                            processById = Process.GetProcessById(winPid);
                        }
                        catch (Exception ex)
                        {
                            CusUpdate_Log.WriteLog("未找到窗口对应的进程" + ex.ToString());
                        }
                        try
                        {
                            // SendMessage is synchronous, so this thread blocks until the target
                            // window has handled the message.
                            SendMessage(hwd.ToInt32(), 0x800, new IntPtr(0x000E), IntPtr.Zero);
                        }
                        catch (System.Exception ex)
                        {
                            CusUpdate_Log.WriteLog("关闭主程序失败：" + ex.ToString());
                        }
                        
                        if (processById != null)
                        {
                            processById.WaitForExit(3000);//等待3秒
                            if (processById.HasExited == false)
                            {
                                processById.Kill();
                            }
                        }
                    }
                    count--;
                }


                // The same five-round close sequence for a second window with a fixed title.
                count = 5;
                while (count > 0)
                {
                    //处理云盘的正常退出
                    IntPtr hwd = FindWindow(null, "教师云盘");  //第一个参数是类名，在spy中查找出来的,第二个是窗体标题
                    if (hwd != IntPtr.Zero)
                    {
                        int winPid = 0;
                        GetWindowThreadProcessId(hwd, out winPid);//获取win窗体对应的pid
                        Process processById = null;
                        try
                        {
                            processById = Process.GetProcessById(winPid);
                        }
                        catch (Exception ex)
                        {
                            CusUpdate_Log.WriteLog("未找到窗口对应的进程" + ex.ToString());
                        }
                        try
                        {
                            SendMessage(hwd.ToInt32(), 0x800, new IntPtr(0x000E), IntPtr.Zero);
                        }
                        catch (System.Exception ex)
                        {
                            CusUpdate_Log.WriteLog("关闭云盘主程序失败：" + ex.ToString());
                        }

                        if (processById != null)
                        {
                            processById.WaitForExit(3000);//等待3秒
                            if (processById.HasExited == false)
                            {
                                processById.Kill();
                            }
                        }
                    }
                    count--;
                }

                #region 弱杀主程序流程
                try
                {
                    // Any processes still running under two fixed names are killed outright. A
                    // failed kill is logged and the remaining processes are still tried.
                    Process[] procArray = Process.GetProcessesByName("MeldeVel");
                    if ((procArray != null) && (procArray.Length > 0))
                    {
                        foreach (Process proc in procArray)
                        {
                            try
                            {
                                proc.Kill();
                            }
                            catch (System.Exception ex)
                            {
                                CusUpdate_Log.WriteLog("强制关闭失败：" + ex.ToString());
                            }
                        }
                    }
                    //处理云盘没有退出情况
                    procArray = Process.GetProcessesByName("SkyDrive1");
                    if ((procArray != null) && (procArray.Length > 0))
                    {
                        foreach (Process proc in procArray)
                        {
                            try
                            {
                                proc.Kill();
                            }
                            catch (System.Exception ex)
                            {
                                CusUpdate_Log.WriteLog("强制关闭失败：" + ex.ToString());
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    CusUpdate_Log.WriteLog("强制关闭失败：" + ex.ToString());
                }
                #endregion

                #region 解压缩压缩包到主程序完成
                // Becomes true only after extraction succeeds; the finally block reads it to
                // choose between the success and failure views.
                bool bExtracted = false;
                try
                {
                    // Extracts every entry with its folder path into the program directory and
                    // overwrites existing files.
                    SharpCompress.Archives.ArchiveFactory.WriteToDirectory(
                        strUpdateRarPath,
                        AppStartupPath,
                        new SharpCompress.Common.ExtractionOptions { Overwrite = true, ExtractFullPath = true });
                    bExtracted = true;
                    // bExtracted is already true here, so if starting the program or deleting the
                    // archive throws, the exception is logged and the window still reports
                    // success.
                    Process.Start(AppStartupPath + "\\" + AppExcuteFileName);
                    if (System.IO.File.Exists(strUpdateRarPath))
                    {
                        // The archive is deleted only after a successful extraction; a failed
                        // extraction leaves it in place.
                        System.IO.File.Delete(strUpdateRarPath);
                    }
                    return;
                }
                catch (System.Exception ex)
                {
                    CusUpdate_Log.WriteLog("解压失败：" + ex.ToString());
                    return;
                }
                finally
                {
                    // Runs on both outcomes and goes through the dispatcher because this is a
                    // background thread. On failure the completion text and the Retry and Close
                    // buttons change before the completion panel replaces the progress panel.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (!bExtracted)
                        {
                            Owner.txtComplate.Text = "升级失败!";
                            Owner.btnRetry.Visibility = Visibility.Visible;
                            Owner.btnClose1.Visibility = Visibility.Collapsed;
                        }
                        Owner.grdUpdateComplateView.Visibility = Visibility.Visible;
                        Owner.grdUpdateView.Visibility = Visibility.Hidden;
                    }));
                }
                #endregion
            });
            th.Start();
            return true;
        }
        
    }
}
