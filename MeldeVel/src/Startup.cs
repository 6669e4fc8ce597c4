/*
 * Main creates the logger instance, runs the application through SingleInstanceApplicationWrapper
 * and destroys the logger when Run returns. It then leaves only the earliest-started process with
 * this executable's name open. WpfApp sets the theme, header cache cleanup, localization and
 * shutdown mode. It then shows one of two login flows, chosen by the SchoolNo setting, and keeps
 * that flow's object in a field. Unhandled exceptions from the UI dispatcher and from other
 * threads are both logged; UI ones are marked handled so the application keeps running.
 */
using System;
using System.Linq;
using System.Windows;
using MeldeVel.ViewModel;
using System.Windows.Controls;
using DrariBex.Core;
using DrariBex.Core.GardaVia;


namespace MeldeVel
{
    public class WpfApp:Application
    {
        public static System.Threading.Mutex mutex = null;

        /// <summary>
        /// 登录与主界面切换（消息只弱引用它，须由此持有）
        /// </summary>
        private gardavex.GardavexViewMnger gardavexMnger;
        /// <summary>
        /// OnStartup sets only one of this field and gardavexMnger, depending on SchoolNo.
        /// </summary>
        private ComLogin.CommonLoginViewModel commonLoginVM;

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                base.OnStartup(e);

                Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                new DrariBex.ResourceDictionary.DrariBexTheme();
                DrariBex.History.ClearCacheHelper.ClearUserHeaderDir();

                Telerik.Windows.Controls.LocalizationManager.Manager = new DrariBex.Common.Localization.CustomLocalizationManager();
                this.ShutdownMode = ShutdownMode.OnMainWindowClose;


                if (DrariBex.CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "dx" || DrariBex.CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo=="hdsyex")
                {
                    // MainViewModel.MainVM is read before the login is shown in both branches; the
                    // local is not used afterward.
                    MainViewModel tmpMain = MainViewModel.MainVM;
                    gardavexMnger = new gardavex.GardavexViewMnger();
                    gardavexMnger.ShowLogin();
                }
                else
                {
                    MainViewModel tmpMain1 = MainViewModel.MainVM;
                    commonLoginVM = new ComLogin.CommonLoginViewModel();
                    commonLoginVM.ShowLogin();
                }
            }
            catch (Exception excep)
            {

                // Any failure during startup is logged and ends the application.
                DrariBex_Core_Log.WriteLog(excep, "", "", true);
                this.Shutdown();
            }
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            DrariBex_Core_Log.WriteLog(e.ExceptionObject as Exception, "非ui线程发现未处理异常:  ", "", true);
        }

        void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            DrariBex_Core_Log.WriteLog(e.Exception, "ui线程发现未处理异常: ", "", true);
            // Marking it handled keeps the dispatcher running after the log; the AppDomain handler
            // above cannot prevent termination, so those exceptions are only logged.
            e.Handled = true;
        }

        /// <summary>
        /// Show, Activate and a Normal window state bring the main window back even when it was
        /// hidden or minimized; nothing happens before MainWindow is set.
        /// </summary>
        public void ActiveMainWindow()
        {
            if (MainWindow != null)
            {
                MainWindow.Show();
                MainWindow.Activate();
                MainWindow.WindowState = WindowState.Normal;
            }
        }
    }

    public class Startup
    {
        [STAThread]
        public static void Main(string[] args)
        {
            LoggerHelper.BigDataLogger.LoggerInstance.CreateInstance("1611", "1001");

            SingleInstanceApplicationWrapper wrapper = new SingleInstanceApplicationWrapper();
            wrapper.Run(args);
            LoggerHelper.BigDataLogger.LoggerInstance.DestroyInstance();

          

            // After Run returns, processes with this executable's file name (extension stripped)
            // are ordered by start time; the earliest is kept, and each later one is asked to
            // close its main window.
            System.IO.FileInfo fileinfo = new System.IO.FileInfo(System.Windows.Forms.Application.ExecutablePath);
            System.Diagnostics.Process[] pro = System.Diagnostics.Process.GetProcessesByName(fileinfo.Name.Replace(fileinfo.Extension, ""));
            if (pro != null && pro.Length > 0)
            {
                var orderly = from prc in pro
                              orderby prc.StartTime ascending
                              select prc;
                System.Diagnostics.Process first = null;
                foreach (var p in orderly)
                {
                    if (first == null)
                    {
                        first = p;
                    }
                    else
                    {
                        p.CloseMainWindow();
                    }
                }
            }
        }
    }
}
