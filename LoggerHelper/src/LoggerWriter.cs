/*
 * Writes log events to disk as XML files and later clears them through a single background drain
 * thread. DoLog starts a thread for each event. That thread saves the event under a unique name in
 * the roaming application data folder. It then queues the path in UploadFileList under
 * UploadLocker and starts the drain thread if none is running. The drain thread also picks up XML
 * files from a history folder beside the executable. It deletes each queued file in turn and exits
 * when the list is empty. Init stores the app identifiers and restarts that thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DrariBex.Common.Helpers;

namespace LoggerHelper
{
    public class LoggerWriter
    {
        /// <summary>
        /// This shared instance is created at type load, so its constructor prepares the folder
        /// before any Init or DoLog call.
        /// </summary>
        public static LoggerWriter LogWriter = new LoggerWriter();

        public Thread UploadThread;
        /// <summary>
        /// This stays null if the folder-path lookup throws in the constructor.
        /// </summary>
        private string DataEmbeddingDir;
        public Object UploadLocker = new Object();
        /// <summary>
        /// These are full paths waiting for the drain thread, in arrival order. The drain thread
        /// always takes index 0.
        /// </summary>
        public List<string> UploadFileList = new List<string>();

        private string appId = "";
        private string appVersion = "";
        private string platformId = "";
        /// <summary>
        /// The match is an exact string comparison, so an ID with spaces or another format is
        /// rejected.
        /// </summary>
        private List<string> eventIdList = new List<string>{
                                "16111001",
                                "16111051","16111052","16111058","16111059","16111060",
                                "16111064","16111065","16111067",
                                "16111072","16111073","16111074","16111075","16111076",
                                "16111088","16111089","16111090","16111091","16111092","16111093",
                                "16111094",
                                "16111409",
                                "16111414","16111415","16111416","16111418","16111419","16111420",
                                "16111751","16111752","16111753","16111754","16111755","16111756",
                                "16111757","16111758","16111759","16111760","16111761","16111762",
                                "16111763","16111764","16111765","16111766",
                                "16112111",
                                "16112451","16112452"
            };

        public LoggerWriter()
        {
            try
            {
                DataEmbeddingDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\DrariBex\\DataEmbeddingDir\\";
                if (!Directory.Exists(DataEmbeddingDir))
                    Directory.CreateDirectory(DataEmbeddingDir);
            }
            catch (Exception ex)
            {
                DrariBex.Common.Log.WriteLog("DrariBex_DrariBexBigData_Log", ex.ToString());
            }


        }

        /// <summary>
        /// The queue is emptied here, but the files behind those paths stay on disk. A running
        /// drain thread gets up to 60 seconds (1000 * 60 ms) to finish before it is aborted, and
        /// then a new one starts.
        /// </summary>
        public void Init(string appId, string appVersion, string platformId)
        {
            try
            {
                this.appId = appId;
                this.appVersion = appVersion;
                this.platformId = platformId;
                try
                {
                    Monitor.Enter(UploadLocker);
                    UploadFileList.Clear();
                    Monitor.Exit(UploadLocker);

                    if (UploadThread != null && UploadThread.IsAlive)
                    {
                        UploadThread.Join(1000 * 60);
                        if (UploadThread.IsAlive)
                            UploadThread.Abort();
                    }
                }
                catch { }

                // The thread is marked as background so it does not keep the process alive at
                // exit.
                UploadThread = new Thread(UploadLogFile)
                {
                    IsBackground = true
                };
                UploadThread.Start();
            }
            catch (Exception ex)
            {
                DrariBex.Common.Log.WriteLog("DrariBex_DrariBexBigData_Log", ex.ToString());
            }
        }

        /// <summary>
        /// A null data throws inside the try. The exception is logged and the method returns false.
        /// </summary>
        private bool CheckIfNeedLog(DrariBexLogData data)
        {
            try
            {
                return this.eventIdList.Contains(data.eventId);
            }
            catch (Exception ex)
            {
                DrariBex.Common.Log.WriteLog("DrariBex_DrariBexBigData_Log", ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// A null eventId simply returns false, because no list entry is null.
        /// </summary>
        public bool CheckIfNeedLog(string eventId)
        {
            try
            {
                return this.eventIdList.Contains(eventId);
            }
            catch (Exception ex)
            {
                DrariBex.Common.Log.WriteLog("DrariBex_DrariBexBigData_Log", ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// This returns at once. Each call runs on its own foreground thread, so files are not
        /// guaranteed to be created in call order.
        /// </summary>
        public void DoLog(DrariBexLogData data)
        {
            //写本地文件
            Thread t = new Thread(DoLog);
            t.Start(data);
        }

        private void DoLog(Object obj)
        {
            // An object that is not a DrariBexLogData is ignored without logging.
            DrariBexLogData data = obj as DrariBexLogData;
            if (data != null)
            {
                try
                {
                    // Windows file names cannot hold colons, so a time such as 10:15:30 becomes
                    // 10.15.30.
                    string timeStamp = data.timeStamp.Replace(":", ".");

                    string targetDir = DataEmbeddingDir;
                    string desFilename = timeStamp;
                    int fileCount = 0;
                    // This finds the first free name. If 10.15.30.xml exists, it tries
                    // 10.15.30_1.xml, then 10.15.30_2.xml, and so on.
                    while (File.Exists(targetDir + desFilename + ".xml"))
                    {
                        fileCount++;
                        desFilename = timeStamp + "_" + fileCount;
                    }
                    // This recreates the folder if it was removed after the constructor ran.
                    if (!Directory.Exists(targetDir))
                        Directory.CreateDirectory(targetDir);

                    XmlSerializerHelper<DrariBexLogData>.Serialize(targetDir + desFilename + ".xml", data);

                    // A path is queued only once. A drain thread starts here only if none is
                    // alive, so events logged before Init are still processed.
                    Monitor.Enter(UploadLocker);
                    if (!UploadFileList.Contains(targetDir + desFilename + ".xml"))
                    {
                        UploadFileList.Add(targetDir + desFilename + ".xml");
                        if (UploadThread == null || !UploadThread.IsAlive)
                        {
                            UploadThread = new Thread(UploadLogFile)
                            {
                                IsBackground = true
                            };
                            UploadThread.Start();
                        }
                    }
                    Monitor.Exit(UploadLocker);
                }
                catch (Exception ex)
                {
                    DrariBex.Common.Log.WriteLog("DrariBex_DrariBexBigData_Log", ex.ToString());
                }
            }
        }

        /// <summary>
        /// This drains UploadFileList. It first queues leftover XML files from the history folder.
        /// Then it takes the head path, waits 500 ms, deletes the file if it exists and removes the
        /// path. It returns when the list is empty.
        /// </summary>
        private void UploadLogFile()
        {
            string logDir = System.Windows.Forms.Application.StartupPath + "\\DrariBexHistory\\";
            if (!Directory.Exists(logDir))
                Directory.CreateDirectory(logDir);
            string[] fs;
            fs = Directory.GetFiles(logDir, "*.xml");
            if (fs != null && fs.Length > 0)
            {
                foreach (string str in fs)
                {
                    // A history file that is already queued is not added a second time.
                    if (!UploadFileList.Contains(str))
                        UploadFileList.Add(str);
                }
            }

            try
            {
                while (true)
                {
                    string file = "";
                    // The lock is held only while reading the head, so DoLog threads can add paths
                    // during the wait and the delete.
                    Monitor.Enter(UploadLocker);
                    if (UploadFileList != null && UploadFileList.Count > 0)
                    {
                        file = UploadFileList[0];
                    }
                    else
                    {
                        Monitor.Exit(UploadLocker);
                        break;
                    }
                    Monitor.Exit(UploadLocker);

                    if (!string.IsNullOrWhiteSpace(file) && File.Exists(file))
                    {
                        Thread.Sleep(500);
                        try
                        {
                            // Delete errors are swallowed. The path is still removed below, so a
                            // file that could not be deleted is not retried.
                            File.Delete(file);
                        }
                        catch { }
                    }

                    Monitor.Enter(UploadLocker);
                    // The path is removed even when its file was already gone, which stops the
                    // loop from repeating the same head forever.
                    if (UploadFileList.Contains(file))
                        UploadFileList.Remove(file);
                    Monitor.Exit(UploadLocker);
                }
            }
            catch (Exception ex)
            {
                DrariBex.Common.Log.WriteLog("DrariBex_DrariBexBigData_Log", ex.ToString());
            }
        }

    }
}
