/*
 * Queues log texts and writes them to per-name, per-day text files under the user's application
 * data folder. The static constructor builds the folder from the AppExcuteFileName app setting or
 * a built-in name, creates its Log subfolder, and starts one thread-pool loop. That loop dequeues
 * entries and appends each one to its file. WriteLog only enqueues, under a lock on LogQueues,
 * while WriteLogToFile appends synchronously when called directly. The date in file names is fixed
 * when the class is first used and is never refreshed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace DrariBex.Common
{
    public static class Log
    {
        /// <summary>
        /// 日志记录队列
        /// </summary>
        public static Queue<LogInfo> LogQueues = new Queue<LogInfo>();

        /// <summary>
        /// Set once in the static constructor.
        /// </summary>
        static string strAppDataDir = null;
        static string strAppDataLogDir = null;
        static string strDate = null;

        /// <summary>
        /// Log静态构造函数
        /// </summary>
        static Log()
        {
            // Built once as a four-digit year, two-digit month and two-digit day, joined by the
            // characters 年, 月 and 日.
            strDate = DateTime.Now.Year.ToString("0000") + "年" +
                      DateTime.Now.Month.ToString("00") + "月" +
                      DateTime.Now.Day.ToString("00") + "日";

            try
            {
                // Folder name used when appSettings has no AppExcuteFileName key.
                string appExcuteFileName = "ZalroVia";
                if(ConfigurationManager.AppSettings.AllKeys.Contains("AppExcuteFileName"))
                {
                    appExcuteFileName = ConfigurationManager.AppSettings["AppExcuteFileName"];
                }
                strAppDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                            + "\\" + appExcuteFileName;

                if (!Directory.Exists(strAppDataDir))
                {
                    Directory.CreateDirectory(strAppDataDir);
                }

                strAppDataLogDir = strAppDataDir + "\\Log";

                if (!Directory.Exists(strAppDataLogDir))
                {
                    Directory.CreateDirectory(strAppDataLogDir);

                    if (!Directory.Exists(strAppDataLogDir))
                    {
                        // Returning here skips RunWriteLog, so entries queued by WriteLog are
                        // never written.
                        return;
                    }
                }

                // Reached only once the log folder exists. Any exception during setup is
                // swallowed, and the writer loop is then not started.
                RunWriteLog();
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 启动日志运行线程
        /// </summary>
        static void RunWriteLog()
        {
            // A single pool thread polls the queue forever and sleeps 50 ms whenever the queue is
            // empty.
            ThreadPool.QueueUserWorkItem(obj =>
            {
                while (true)
                {
                    if (LogQueues != null && LogQueues.Count > 0)
                    {
                        LogInfo log;
                        lock (LogQueues)
                        {
                            // Dequeues under the same lock that WriteLog holds while enqueuing.
                            log = LogQueues.Dequeue();
                        }

                        // An entry with a blank file name is discarded after being dequeued.
                        if (!string.IsNullOrWhiteSpace(log.LogFileName))
                        {
                            WriteLogToFile(log.LogFileName, log.LogContent);
                        }
                        else
                        {
                            Thread.Sleep(50);
                        }
                    }
                    else
                    {
                        Thread.Sleep(50);
                    }
                }
            });
        }

        /// <summary>
        /// 写日志到文件
        /// </summary>
        /// <param name="strLogFileName"></param>
        /// <param name="strLogText"></param>
        public static void WriteLogToFile(string strLogFileName, string strLogText)
        {
            try
            {
                // Strips a trailing .log so the extension is not doubled; for example, app.log
                // becomes app.
                if (strLogFileName.Contains(".log"))
                {
                    strLogFileName = strLogFileName.TrimEnd('g').TrimEnd('o').TrimEnd('l').TrimEnd('.');
                }

                // For example, the name app gives app_ followed by the date and .log, inside the
                // Log folder.
                string strFilePath = strAppDataLogDir + "\\" + strLogFileName + "_" + strDate + ".log";

                DateTime dt = DateTime.Now;
                // The fields are not zero-padded, so 9:05:03 is written as 9:5:3.
                string strLogTime = string.Format("{0}/{1}/{2} {3}:{4}:{5}", dt.Year, dt.Month, dt.Day,
                                        dt.Hour, dt.Minute, dt.Second);
                string strLongContent = string.Format("---------------{0}--------------\r\n{1}\r\n", strLogTime, strLogText);
                File.AppendAllText(strFilePath, strLongContent);
            }
            catch (Exception exp)
            {
                // Any failure is swallowed, and the entry is not retried.
                exp.ToString();
            }
        }

        /// <summary>
        /// 像队列中添加日志记录
        /// </summary>
        /// <param name="strLogFileName"></param>
        /// <param name="strLogText"></param>
        public static void WriteLog(string strLogFileName, string strLogText)
        {
            try
            {
                // Only enqueues; the background loop does the disk write.
                lock (LogQueues)
                {
                    LogQueues.Enqueue(new LogInfo() { LogFileName = strLogFileName, LogContent = strLogText });
                }
            }
            catch (Exception exp)
            {
                exp.ToString();
            }
        }
    }
}
