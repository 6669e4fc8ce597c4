/*
 * Makes the program single-instance through the Visual Basic WindowsFormsApplicationBase: a second
 * launch is routed to OnStartupNextInstance in the first process, which activates its main window.
 * When it is not started with the "task" argument and runs as administrator on a non-XP system,
 * OnStartup registers a Task Scheduler task. That task starts the same executable with "task" at
 * LUA run level, and the current process then exits. Otherwise, or when registration fails, it
 * runs WpfApp on this thread. OnStartup returns false on every path, so the base class never shows
 * a main form.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Windows;
using Microsoft.VisualBasic.ApplicationServices;
namespace MeldeVel
{
    /// <summary>
    /// 确保应用以单例方式启动
    /// </summary>
    public class SingleInstanceApplicationWrapper : WindowsFormsApplicationBase
    {
        /// <summary>
        /// Null until OnStartup creates it, which is why OnStartupNextInstance checks it.
        /// </summary>
        WpfApp app;

        /// <summary>
        /// 构造
        /// </summary>
        public SingleInstanceApplicationWrapper()
        {
            this.IsSingleInstance = true;
            this.ShutdownStyle = Microsoft.VisualBasic.ApplicationServices.ShutdownMode.AfterMainFormCloses;
        }

        /// <summary>
        /// 启动时被框架调用
        /// </summary>
        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs)
        {
            try
            {
                DrariBex.Common.NewLog.Instance.uploadMsgLog = new DrariBex.Common.NewLog.UploadMsgLog(DrariBex.Core.Data.UploadLog.UploadLogFile);
                bool xpFlag = false;
                //操作系统uac机制相关设置
                Version osVersion = Environment.OSVersion.Version;
                //windows xp
                if ((osVersion.Major == 5 && osVersion.Minor <= 1))
                {
                    xpFlag = true;
                }
                //win 7
                else if ((osVersion.Major == 6 && osVersion.Minor >= 0))
                {
                    xpFlag = false;
                }
                else if ((osVersion.Major >= 6))
                {
                    xpFlag = false;
                }
                else
                {
                    xpFlag = true;
                }

                // A first argument of "task" marks a launch from the scheduled task, which skips
                // registration again and prevents a relaunch loop.
                if (eventArgs.CommandLine.Count == 0 || eventArgs.CommandLine[0] != "task")
                {
                    if (!xpFlag && new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
                    {
                        try
                        {
                            // Removed first because AddTaskSchedurler registers nothing if a task
                            // with this name already exists.
                            RemoveTaskSchedurler();
                            if (AddTaskSchedurler())
                            {
                                // Returning false ends this process; the scheduled copy starts in
                                // its place.
                                return false;
                            }
                        }
                        catch (Exception ex)
                        {
                            DrariBex.Core.DrariBex_Core_Log.WriteLog(ex);
                        }
                    }
                }

                app = new WpfApp();
                // Run blocks until the WPF application exits.
                app.Run();
            }
            catch (Exception ex)
            {
                DrariBex.Core.DrariBex_Core_Log.WriteLog(ex);
            }
            return false;
        }

        /// <summary>
        /// 增加计划任务
        /// </summary>
        static bool AddTaskSchedurler()
        {
            bool flag = false;
            Microsoft.Win32.TaskScheduler.TaskService ts = new Microsoft.Win32.TaskScheduler.TaskService();

            // Trim removes any '.', 'e' or 'x' characters from both ends, not the suffix as a
            // string, so "MeldeVel.exe" becomes "MeldeVel".
            string name = new FileInfo(System.Windows.Forms.Application.ExecutablePath).Name.Trim(".exe".ToCharArray());

            Microsoft.Win32.TaskScheduler.TimeTrigger timeTrigger = new Microsoft.Win32.TaskScheduler.TimeTrigger();
            timeTrigger.StartBoundary = DateTime.Now;

            // If a task with this name already exists, the loop breaks at once and flag stays
            // false.
            Microsoft.Win32.TaskScheduler.Task t = ts.GetTask(name);

            for (int i = 0; i < 10; i++)
            {
                if (t != null)
                {
                    break;
                }
                Microsoft.Win32.TaskScheduler.TaskDefinition td = ts.NewTask();
                td.RegistrationInfo.Description = "Start " + name + " Service";
                td.Principal.RunLevel = Microsoft.Win32.TaskScheduler.TaskRunLevel.LUA;

                timeTrigger = new Microsoft.Win32.TaskScheduler.TimeTrigger();
                // Attempt i starts at now plus 1500 + 2000·i ms, so the starts are 1.5 s, 3.5 s
                // and so on up to 19.5 s over ten attempts. Each trigger stays valid for 60 s.
                timeTrigger.StartBoundary = DateTime.Now.AddMilliseconds((double)(i * 1000 * 2 + 1500));
                timeTrigger.EndBoundary = timeTrigger.StartBoundary.AddMilliseconds((double)1000 * 60);

                // Runs this same executable with "task", which the check in OnStartup recognises.
                Microsoft.Win32.TaskScheduler.ExecAction ea = new Microsoft.Win32.TaskScheduler.ExecAction(System.Windows.Forms.Application.ExecutablePath, "task");

                td.Triggers.Add(timeTrigger);
                td.Actions.Add(ea);

                td.Settings.RunOnlyIfIdle = false;
                td.Settings.DisallowStartIfOnBatteries = false;
                td.Settings.StopIfGoingOnBatteries = false;
                td.Settings.AllowDemandStart = false;
                td.Settings.StartWhenAvailable = true;
                td.Settings.Priority = System.Diagnostics.ProcessPriorityClass.RealTime;
                td.Settings.MultipleInstances = Microsoft.Win32.TaskScheduler.TaskInstancesPolicy.StopExisting;
                ts.RootFolder.RegisterTaskDefinition(name, td);

                // If fewer than 500 ms remain before the trigger once registration finishes, the
                // task is deleted and the loop retries with a later start. Otherwise registration
                // counts as a success.
                if (DateTime.Now.AddMilliseconds((double)500) >= timeTrigger.StartBoundary)
                {
                    RemoveTaskSchedurler();
                    t = ts.GetTask(name);
                }
                else
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// 移除计划任务
        /// </summary>
        static void RemoveTaskSchedurler()
        {
            Microsoft.Win32.TaskScheduler.TaskService ts = new Microsoft.Win32.TaskScheduler.TaskService();
            string name = new FileInfo(System.Windows.Forms.Application.ExecutablePath).Name.Trim(".exe".ToCharArray());
            if (ts.GetTask(name) != null)
            {
                // Deletes the task of this name from the root folder, so the next registration
                // starts fresh.
                ts.RootFolder.DeleteTask(name, true);
            }
        }

        /// <summary>
        /// 第二个实例再启动
        /// </summary>
        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            // Only activates the running window; the new instance's command line is not used.
            if (this.app != null)
            {
                app.ActiveMainWindow();
            }
        }
    }
}
