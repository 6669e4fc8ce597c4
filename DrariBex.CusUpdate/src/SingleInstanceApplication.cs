/*
 * Entry point that uses the Visual Basic application framework to keep the updater to one running
 * instance. The first launch creates CusUpdateApp and runs it inside OnStartup, which blocks until
 * the WPF application ends. A later launch does not start a second updater. Its command line is
 * delivered to OnStartupNextInstance in the first process, parsed the same way as in
 * CusUpdateApp.OnStartup, and passed to ActiveMainWindow. ApplicationDataCacheDir holds the cache
 * paths the view model and window share.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.IO;
using Microsoft.VisualBasic.ApplicationServices;

namespace DrariBex.CusUpdate
{
    public class Startup
    {
        [STAThreadAttribute()]
        public static void Main(string[] args)
        {
            SingleInstanceApplicationWrapper wrapper = new SingleInstanceApplicationWrapper();
            wrapper.Run(args);
        }
    }

    public class SingleInstanceApplicationWrapper : WindowsFormsApplicationBase
    {
        public CusUpdateApp app;

        public SingleInstanceApplicationWrapper()
        {
            // Makes the framework send later launches to OnStartupNextInstance instead of running
            // them.
            this.IsSingleInstance = true;

        }

        // 创建一个WPF Application子类的实例，并且运行相应的应用程序
        protected override bool OnStartup(StartupEventArgs eventArgs)
        {
            // First time _app is launched
            app = new CusUpdateApp();
            // Run blocks until the WPF application shuts down. Returning false afterwards stops
            // the framework from going on to its own run loop.
            app.Run();

            return false;
        }

        // 当应用程序为单例应用程序时，应用程序辨识是否已经打开多个实例，如果应用程序已运行，会触发EventHandler
        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            // Subsequent launches
            if (app != null)
            {
                // Repeats CusUpdateApp's parsing: arguments joined with spaces and split on
                // commas, at least six fields required, tip flag read only with exactly seven.
                if (eventArgs.CommandLine != null && eventArgs.CommandLine.Count > 0)
                {
                    string strConditon = null;
                    if (eventArgs.CommandLine.Count > 1)
                    {
                        foreach (string strPara in eventArgs.CommandLine)
                        {
                            strConditon += " " + strPara;
                        }
                        strConditon = strConditon.TrimStart(' ');
                    }
                    else
                    {
                        strConditon = eventArgs.CommandLine[0];
                    }
                    string[] strArrParas = strConditon.Split(',');
                    if (strArrParas.Length < 6)
                    {
                        // Too few fields shut down the running updater, not only this launch.
                        app.Shutdown();
                        return;
                    }
                    string strAppStartupPath = strArrParas[0];
                    string strUpdateServerHost = strArrParas[1];
                    string strClientVersion = strArrParas[2];
                    string strAppName = strArrParas[3];
                    string strSchoolId = strArrParas[4];
                    FileInfo f = new FileInfo(strAppStartupPath);
                    strAppStartupPath = f.DirectoryName;
                    string strAppExcuteFileName = f.Name;
                    string strCheckVersionURL = strArrParas[5];

                    bool btip = false;
                    if (strArrParas.Length == 7)
                        Boolean.TryParse(strArrParas[6], out btip);
                    app.ActiveMainWindow(strAppStartupPath, strUpdateServerHost, strClientVersion, strAppName, strSchoolId, strAppExcuteFileName, strCheckVersionURL,btip);
                }
            }
        }
    }

    public class ApplicationDataCacheDir
    {
        public static string AppDataCacheDir { get; private set; }


        public static string AppDataUpDate { get; private set; }

        public static string AppUpdateServerHost { get; private set; }

        /// <summary>
        /// Builds the cache paths under the user's roaming application data folder and creates
        /// missing folders; e.g. AppDataUpDate becomes &lt;ApplicationData&gt;\&lt;cache
        /// folder&gt;\Update. A failure is logged, and any path not yet set keeps its old value.
        /// </summary>
        public static void InitData(string strUpdateServer)
        {
            try
            {
                // The folders do not depend on the host; the archive file names carry it instead.
                AppUpdateServerHost = strUpdateServer;
                AppDataCacheDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\XiaoXin";
                if (!System.IO.Directory.Exists(AppDataCacheDir))
                {
                    System.IO.Directory.CreateDirectory(AppDataCacheDir);
                }
                AppDataUpDate = AppDataCacheDir + @"\Update";
                if (!System.IO.Directory.Exists(AppDataUpDate))
                {
                    System.IO.Directory.CreateDirectory(AppDataUpDate);
                }
            }
            catch(Exception ex)
            {
                CusUpdate_Log.WriteLog("创建缓存目录失败"+ex.ToString());
            }
        }
    }
}
