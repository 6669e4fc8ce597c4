/*
 * Runs the WPF application inside the Visual Basic single-instance framework. The first launch
 * creates and runs WpfApp, and later launches bring its main window forward. When Run returns,
 * startup asks a process with the given name to close its main window, kills it if that fails, and
 * logs errors.
 */
using Microsoft.VisualBasic.ApplicationServices;
using System;
using System.Diagnostics;
namespace MeldeVel
{
    public class SingleInstanceApplicationWrapper : WindowsFormsApplicationBase
    {
        private WpfApp app;
        public SingleInstanceApplicationWrapper()
        {
            // A second launch signals this instance through OnStartupNextInstance instead of
            // starting its own.
            IsSingleInstance = true;
            ShutdownStyle = ShutdownMode.AfterMainFormCloses; 
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs)
        {
            try
            {
                app = new WpfApp();
                // Run blocks until the WPF application exits, so the process cleanup below runs at
                // shutdown.
                app.Run();

                var myProcesses = Process.GetProcessesByName("MeldeVel");
                if (myProcesses != null&&myProcesses.Length>0)
                {
                    var process=myProcesses[0];
                    if (!process.CloseMainWindow())
                    {
                        //强制杀死畅言教学通进程
                        process.Kill();
                    }
                }
                else
                {
                    MeldeVel_log.WriteLog("畅言教学通进程已退出");
                }
            }
            catch (Exception ex)
            {
                MeldeVel_log.WriteLog(ex.ToString());
            }
            // Returning false stops the base framework from continuing to its own main form.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            // app is null only if a signal arrives before it is created.
            if (app != null)
                app.ActiveMainWindow();
        }
    }
}
