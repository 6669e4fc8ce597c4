/*
 * Checks on a background thread whether a newer client version exists and, if one does, copies the
 * updater executable and its dependencies into the app-data update folder and launches it with the
 * check results as arguments. Settings decide which term ID and server base are used, and
 * isSkyDrive switches between two proxy queries and two argument layouts. Results reach the user
 * through XMessageManager messages. A forced update posts ForceUpdate to the UI dispatcher, which
 * shows a dialog once and shuts the application down. The static isFirstEnter flag is the only
 * state kept between calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using DrariBex.CustomizationReourses;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.Helpers;
using System.Net;

using System.IO;
using System.Windows;
using System.Threading;
using DrariBex.Common;
using System.Security.Principal;
using DrariBex.Core.XMessage;
using System.Windows.Threading;
using DrariBex.Common.TipWindow;


namespace DrariBex.Login.ViewModel
{
    /// <summary>
    /// 更新启动管理类
    /// </summary>
    public static class UpdataManager
    {

        /// <summary>
        /// 启动检查更新程序
        /// </summary>
        public static void StartUpUpdateApp(bool bTip = false,bool isSkyDrive = false)
        {
            // The check runs on a new thread so that network and file work never block the caller.
            // The thread is a foreground thread, so the process stays alive until it finishes.
            Thread thread = new Thread(() =>
            {
                try
                {
                    bool hasNewVersion = false;//是否有新版本
                    bool forceUpdate = false;//是否强制更新
                    string versionDesc = null;
                    string downUrl = null;
                    string downUser = null;
                    string nZenrerenPlatformUrl = "";
                    // The normal path uses LastLoginGardaViaSchoolId and quietly gives up when it
                    // is blank. The isSkyDrive path switches to LastLoginSchoolId and does no
                    // blank check.
                    string nTrainTermId = CustomizationReourses.SettingsFactory.CurrentSettings.LastLoginGardaViaSchoolId;
                    if(isSkyDrive)
                    {
                        nTrainTermId = CustomizationReourses.SettingsFactory.CurrentSettings.LastLoginSchoolId;
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(nTrainTermId))
                        {
                            return;
                        }
                    }

                    // Picks the server base. With a platform, HttpServerIP is used when
                    // DrariBexPTContext contains "cloud", and the fixed "default_platform"
                    // otherwise. Without a platform, FensaVioServerNoPrefixes is used. The same
                    // value is later passed as the updater's second argument.
                    if (CustomizationReourses.SettingsFactory.CurrentSettings.IsHavePlatform)
                    {
                        if (CustomizationReourses.SettingsFactory.CurrentSettings.DrariBexPTContext.Contains("cloud"))
                        {
                            nZenrerenPlatformUrl = CustomizationReourses.SettingsFactory.CurrentSettings.HttpServerIP;
                        }
                        else
                        {
                            nZenrerenPlatformUrl = "default_platform";
                        }
                    }
                    else
                    {
                        nZenrerenPlatformUrl = CustomizationReourses.SettingsFactory.CurrentSettings.FensaVioServerNoPrefixes;
                    }

                    // This proxy is used only by the isSkyDrive branch. The other branch replaces
                    // it with one built from a custom header.
                    FensaVioProxy DrariBexProxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                    string suiteCode = "draribex";
                    bool successGetFlag = false;
                    if(isSkyDrive)
                    {
                        suiteCode = "SkyDrive";
                        successGetFlag = DrariBexProxy.GetCommonUpdateFlag(CustomizationReourses.SettingsFactory.CurrentSettings.ClientVersion, nZenrerenPlatformUrl, nTrainTermId, suiteCode,
                        out hasNewVersion, out forceUpdate, out versionDesc, out downUrl, out downUser);
                    }
                    else
                    {
                        //提交header
                        HttpItem reqHeader = new HttpItem();
                        // The header carries Basic credentials, built from the UTF-8 bytes of a
                        // fixed user:password string encoded as Base64, and asks for a JSON reply
                        // to a form-encoded request.
                        reqHeader.Header["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("<username>:<password>"));
                        reqHeader.ContentType = @"application/x-www-form-urlencoded";
                        reqHeader.Accept = "application/json";

                        DrariBexProxy = new FensaVioProxy(reqHeader);
                        successGetFlag = DrariBexProxy.GetZenrerenUpdateFlag(CustomizationReourses.SettingsFactory.CurrentSettings.ClientVersion, nTrainTermId,
                      out hasNewVersion, out forceUpdate, out versionDesc, out downUrl, out downUser);
                    }
              

                    // When the query fails, the user is told only if bTip is set. An automatic
                    // check stays silent.
                    if (successGetFlag)
                    {
                        // For an automatic check (bTip false) with CheckUpdateWhenSetup off, only
                        // a new forced version goes on. For example, hasNewVersion true with
                        // forceUpdate false returns here with no message.
                        if (!bTip)
                        {
                            if (!DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.CheckUpdateWhenSetup)
                            {
                                if (!(hasNewVersion && forceUpdate))
                                {
                                    return;
                                }
                            }
                        }


                        bool needUpdate = false;
                        // With CheckUpdateWhenSetup on, the "already latest" message is sent even
                        // for an automatic check. The "new version" message, by contrast, needs
                        // bTip.
                        if (hasNewVersion == false)
                        {
                            //没有新版本
                            XMessageManager.MessageMnger.SendMsg_CheckUpdateMsg("当前已是最新版本!");
                            needUpdate = false;
                        }
                        else
                        {
                            if (bTip)
                            {
                                XMessageManager.MessageMnger.SendMsg_CheckUpdateMsg("发现新版本!");
                            }
                            needUpdate = true;
                        }

                        if (needUpdate)
                        {
                            // The d-prefixed paths are copies in the app-data update folder and
                            // the s-prefixed paths are the installed originals. The updater is
                            // launched from the copy.
                            string dUpdateFile = ApplicationDataCacheDir.AppDataUpDate + "\\DrariBex.CusUpdate.exe";
                            string dUpdateFWorkf = ApplicationDataCacheDir.AppDataUpDate + "\\GalaSoft.MvvmLight.WPF4.dll";
                            string dUpdateFWorkf2 = ApplicationDataCacheDir.AppDataUpDate + "\\SharpCompress.dll";
                            string sUpdateFile = System.Windows.Forms.Application.StartupPath + "\\DrariBex.CusUpdate.exe";
                            string sUpdateFWorkf = System.Windows.Forms.Application.StartupPath + "\\GalaSoft.MvvmLight.WPF4.dll";
                            string sUpdateFWorkf2 = System.Windows.Forms.Application.StartupPath + "\\SharpCompress.dll";
                            //处理c++库
                            string dCppLibFilePath = ApplicationDataCacheDir.AppDataUpDate + "\\d3dcompiler_43.dll";
                            string dCppLibFilePath2 = ApplicationDataCacheDir.AppDataUpDate + "\\d3dcompiler_47.dll";
                            string sCppLibFilePath = System.Windows.Forms.Application.StartupPath + "\\d3dcompiler_43.dll";
                            string sCppLibFilePath2 = System.Windows.Forms.Application.StartupPath + "\\d3dcompiler_47.dll";

                           
                            // The first copy never overwrites. After that, the copy is refreshed
                            // whenever its write time differs from the original's in either
                            // direction, not only when the original is newer.
                            if (!File.Exists(dUpdateFile))
                            {
                                File.Copy(sUpdateFile, dUpdateFile);
                            }
                            else
                            {
                                //对比修改日期时间，如果更新则复制新版
                                DateTime sDateTime = new FileInfo(sUpdateFile).LastWriteTime;
                                DateTime dDateTime = new FileInfo(dUpdateFile).LastWriteTime;
                                if (sDateTime != dDateTime)
                                {
                                    //先关闭升级程序
                                    Process[] currentApps = Process.GetProcessesByName("DrariBex.CusUpdate");
                                    // Only the first process with this name is handled. If
                                    // CloseMainWindow returns false, it is killed. A running copy
                                    // would lock the file and make the overwriting File.Copy
                                    // throw.
                                    if (currentApps != null && currentApps.Length > 0 && !currentApps[0].CloseMainWindow())
                                    {
                                        currentApps[0].Kill();
                                    }

                                    File.Copy(sUpdateFile, dUpdateFile, true);
                                }
                            }

                            // These two libraries are copied only when missing and are never
                            // refreshed, unlike the updater executable.
                            if (!File.Exists(dUpdateFWorkf))
                            {
                                File.Copy(sUpdateFWorkf, dUpdateFWorkf);
                            }

                            if (!File.Exists(dUpdateFWorkf2))
                            {
                                File.Copy(sUpdateFWorkf2, dUpdateFWorkf2);
                            }

                            //SharpCompress 所依赖的程序集及升级程序的配置（绑定重定向）也放到升级程序旁
                            foreach (string strDepend in new string[] { "System.Memory.dll", "System.Buffers.dll", "System.Numerics.Vectors.dll", "System.Runtime.CompilerServices.Unsafe.dll",
                                "System.Text.Encoding.CodePages.dll", "System.Threading.Tasks.Extensions.dll", "Microsoft.Bcl.AsyncInterfaces.dll", "ZstdSharp.dll", "DrariBex.CusUpdate.exe.config" })
                            {
                                // A missing source file makes File.Copy throw. The outer catch
                                // then logs it and the updater is not launched.
                                if (!File.Exists(ApplicationDataCacheDir.AppDataUpDate + "\\" + strDepend))
                                {
                                    File.Copy(System.Windows.Forms.Application.StartupPath + "\\" + strDepend, ApplicationDataCacheDir.AppDataUpDate + "\\" + strDepend);
                                }
                            }

                            // The d3dcompiler copies are optional. They are skipped when the
                            // source is absent, and a failure is only logged, so the launch goes
                            // on.
                            try
                            {
                                if (!File.Exists(dCppLibFilePath))
                                {
                                    if (File.Exists(sCppLibFilePath))
                                    {
                                        File.Copy(sCppLibFilePath, dCppLibFilePath);
                                    }
                                }
                                if (!File.Exists(dCppLibFilePath2))
                                {
                                    if (File.Exists(sCppLibFilePath2))
                                    {
                                        File.Copy(sCppLibFilePath2, dCppLibFilePath2);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                NewLog.Instance.WriteCommon_log("启动升级程序复制失败! ", ex);
                            }

                            // Seven comma-separated fields are passed: client exe path, server
                            // base, client version, app name, term ID, check URL and bTip. bTip is
                            // formatted as "True" or "False".
                            string nparam = "{0},{1},{2},{3},{4},{5},{6}";
                            string arg = string.Format(nparam,
                         System.Windows.Forms.Application.ExecutablePath,//client exe
                         nZenrerenPlatformUrl,//up server base
                         CustomizationReourses.SettingsFactory.CurrentSettings.ClientVersion,
                         CustomizationReourses.SettingsFactory.CurrentSettings.AppName,
                         nTrainTermId,
                         XFMainConfig.GetZenrerenUpdateCheckUrl(nTrainTermId),
                         bTip);
                            // The isSkyDrive layout differs only in the sixth field, which uses
                            // the general GetUpdateCheckUrl instead of the per-term URL.
                            if(isSkyDrive)
                            {
                                string nSkyDriveparam = "{0},{1},{2},{3},{4},{5},{6}";
                                 arg = string.Format(nSkyDriveparam,
                     System.Windows.Forms.Application.ExecutablePath,//client exe
                     nZenrerenPlatformUrl,//up server base
                     CustomizationReourses.SettingsFactory.CurrentSettings.ClientVersion,
                     CustomizationReourses.SettingsFactory.CurrentSettings.AppName,
                     nTrainTermId,
                     XFMainConfig.GetUpdateCheckUrl,
                     bTip);
                            }
                            

                            // An administrator starts the updater directly. Otherwise the "runas"
                            // verb, which needs UseShellExecute set to true, asks for elevation.
                            // If the user declines, Process.Start throws and the error is only
                            // logged.
                            WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                            if (pricipal.IsInRole(WindowsBuiltInRole.Administrator))  // 判断当前登录用户是否为管理员 
                            {
                                ProcessStartInfo updateStartInfo = new ProcessStartInfo(dUpdateFile, arg);
                                updateStartInfo.UseShellExecute = true;
                                Process.Start(updateStartInfo);
                            }
                            else
                            {
                                NewLog.Instance.WriteInfo("无管理员权限, 需要请求管理员权限");
                                ProcessStartInfo startInfo = new ProcessStartInfo(dUpdateFile, arg);
                                startInfo.UseShellExecute = true;
                                startInfo.WorkingDirectory = Environment.CurrentDirectory;
                                startInfo.Verb = "runas";                    // 以管理员身份运行
                                try
                                {
                                    Process.Start(startInfo);
                                }
                                catch (Exception ex)
                                {
                                    NewLog.Instance.WriteCommon_log("启动升级程序失败! ", ex);
                                }
                            }
                            // ForceUpdate creates a window and uses
                            // Application.Current.MainWindow, so it is posted to the UI dispatcher
                            // instead of being run on this worker thread. It is posted even when
                            // starting the updater failed in the non-admin branch.
                            if (forceUpdate)
                            {
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    ForceUpdate();
                                }));
                             }
                            
                        }

                    }
                    else
                    {
                        //检查更新失败
                        if (bTip)
                        {
                            XMessageManager.MessageMnger.SendMsg_CheckUpdateMsg("检查更新失败, 请重试!");
                        }
                    }


                }
                catch (Exception ex)
                {
                    // Any failure in the check, the copies or the launch ends up here and is only
                    // logged. The user is not told, even when bTip is set.
                    NewLog.Instance.WriteCommon_log("启动升级程序失败! ", ex);
                }
            });
            thread.Start();
        }

        /// <summary>
        /// Makes the forced-update dialog and shutdown happen once per process, even when several
        /// checks report a forced update.
        /// </summary>
        private static bool isFirstEnter = true;
        private static void ForceUpdate()
        {
            if (isFirstEnter)
            {
                isFirstEnter = false;

                TipAlert nTipAlert = new TipAlert(MessageBoxState.OK, "当前版本过低,请升级后使用!", Application.Current.MainWindow);
                // ShowDialog blocks until the user confirms. Only then are the main window's Tag
                // set and Shutdown called.
                nTipAlert.ShowDialog();
                //强制修改为可退出
                Application.Current.MainWindow.Tag = "True";
                //关闭程序
                Application.Current.Shutdown();
            }

         

        }
    }
}
