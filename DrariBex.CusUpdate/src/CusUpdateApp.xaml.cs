/*
 * Turns the updater's command line into launch settings, asks the view model whether an update is
 * offered, and then shows the update window or exits. The command line is joined with spaces and
 * split on commas into six or seven fields: main program path, update server host, client version,
 * app name, school id, check URL and an optional tip flag. OnStartup handles the first launch.
 * ActiveMainWindow runs the same check when a later launch is forwarded to the running instance,
 * and it reuses the window and view model created here. ApplicationDataCacheDir.InitData must run
 * before the view model's InitData, because InitData builds its archive path from the cache
 * directory.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.IO;
using System.Windows;

namespace DrariBex.CusUpdate
{
    public class CusUpdateApp:Application
    {
        #region 应用程序的启动
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                base.OnStartup(e);
                CusUpdateWindow cuw = null;
                if (e.Args != null && e.Args.Length > 0)
                {
                    string strConditon = null;
                    // Several arguments are joined again with single spaces, so a path the shell
                    // split at a space is put back together before the comma split; e.g. args
                    // "C:\My" and "App\a.exe,srv1,..." become "C:\My App\a.exe,srv1,...".
                    if (e.Args.Length > 1)
                    {
                        foreach (string strPara in e.Args)
                        {
                            strConditon += " " + strPara;
                        }
                        strConditon = strConditon.TrimStart(' ');
                    }
                    else
                    {
                        strConditon = e.Args[0];                       
                    }

                    string[] strArrParas = strConditon.Split(',');
                    // Fewer than six fields end the application without showing anything. Fields
                    // after the seventh are ignored, and the tip flag is read only when there are
                    // exactly seven.
                    if (strArrParas.Length < 6)
                    {
                        Shutdown();
                        return;
                    }
                    string strAppStartupPath = strArrParas[0];
                    string strUpdateServerHost = strArrParas[1];
                    string strClientVersion = strArrParas[2];
                    string strAppName = strArrParas[3];
                    string strSchoolId = strArrParas[4];
                    // The first field is the full executable path; e.g. C:\App\main.exe gives the
                    // directory C:\App, which becomes the extraction target, and the name
                    // main.exe, which is started again after the update.
                    FileInfo f = new FileInfo(strAppStartupPath);
                    strAppStartupPath = f.DirectoryName;
                    string strAppExcuteFileName = f.Name;
                    string strCheckVersionURL = strArrParas[5];
                    bool btip = false;
                    // Only text that Boolean.TryParse accepts as true sets the tip flag; anything
                    // else leaves it false.
                    if (strArrParas.Length == 7)
                        Boolean.TryParse(strArrParas[6], out btip);


                    CusUpdate_Log.WriteLog(strAppStartupPath + "\r\n"
                         + strUpdateServerHost + "\r\n"
                         + strClientVersion + "\r\n"
                         + strAppName + "\r\n"
                         + strSchoolId + "\r\n"
                         + strAppExcuteFileName + "\r\n");

                    ApplicationDataCacheDir.InitData(strUpdateServerHost); //初始化缓存目录地址


                    CusUpdateViewModel viewModel = new CusUpdateViewModel();
                    viewModel.InitData(strAppStartupPath, strUpdateServerHost, strClientVersion, strAppName, strSchoolId, strAppExcuteFileName, strCheckVersionURL);
                    // CheckUpdate is true only when the reply parsed and offered an update. The
                    // window then becomes MainWindow, so closing it ends the application.
                    if (viewModel.CheckUpdate())
                    {
                        cuw = new CusUpdateWindow();
                        viewModel.Owner = cuw;
                        cuw.DataContext = viewModel;
                        MainWindow = cuw;
                        ShutdownMode = ShutdownMode.OnMainWindowClose;
                        cuw.Show();
                        cuw.Activate();
                    }
                    else
                    {
                        // With no update but the tip flag set, the window still opens, and
                        // DisplayNewUpdate switches it straight to the completion panel.
                        if (btip)
                        {
                            cuw = new CusUpdateWindow();
                            viewModel.Owner = cuw;
                            cuw.DataContext = viewModel;
                            MainWindow = cuw;
                            ShutdownMode = ShutdownMode.OnMainWindowClose;
                            cuw.Show();
                            cuw.Activate();
                            cuw.DisplayNewUpdate();
                        }
                        else
                            Shutdown();
                    }
                }
                else
                {
                    // With no arguments no check is made; the window opens with an empty view
                    // model and the default ShutdownMode.
                    cuw = new CusUpdateWindow();
                    CusUpdateViewModel viewModel = new CusUpdateViewModel();
                    cuw.DataContext = viewModel;
                    viewModel.Owner = cuw;
                    MainWindow = cuw;
                    cuw.Show();
                    cuw.Activate();
                }
            }
            catch (Exception ex)
            {
                // Any exception during startup, such as a malformed path, is shown in full and
                // ends the application.
                MessageBox.Show(ex.ToString());
                Shutdown();
            }
        }


        /// <summary>
        /// Called for a forwarded later launch with arguments already parsed. It depends on
        /// MainWindow set by OnStartup, and it shuts down when that window's DataContext is not a
        /// CusUpdateViewModel.
        /// </summary>
        public void ActiveMainWindow(string strAppStartupPath, string strUpdateServerHost, string strClientVersion, string strAppName, string strSchoolId,
            string strAppExcuteFileName, string strCheckVersionURL,bool btip)
        {
            CusUpdateViewModel viewModel = MainWindow.DataContext as CusUpdateViewModel;
            if (viewModel != null)
            {
                ApplicationDataCacheDir.InitData(strUpdateServerHost); //初始化缓存目录地址

                viewModel.InitData(strAppStartupPath, strUpdateServerHost, strClientVersion, strAppName,strSchoolId, strAppExcuteFileName, strCheckVersionURL);
                // Same decision as in OnStartup, except the existing window is restored from
                // minimized and brought forward instead of being created.
                if (viewModel.CheckUpdate())
                {
                    MainWindow.Show();
                    MainWindow.Activate();
                    MainWindow.WindowState = WindowState.Normal;
                }
                else
                {
                    if (btip)
                    {
                        MainWindow.Show();
                        MainWindow.Activate();
                        MainWindow.WindowState = WindowState.Normal;
                        CusUpdateWindow cuw = MainWindow as CusUpdateWindow;
                        if (cuw != null)
                        {
                            cuw.DisplayNewUpdate();
                        }
                    }
                    else
                        Shutdown();
                }
            }
            else
            {
                Shutdown();
            }
        }
      
        #endregion
    }
}
