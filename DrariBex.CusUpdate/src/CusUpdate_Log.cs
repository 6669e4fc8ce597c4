/*
 * Appends timestamped lines to CusUpdate_Log.txt in the application base directory, with a static
 * lock so that writes from different threads don't interleave.
 */
using System;
using System.IO;

namespace DrariBex.CusUpdate
{
    /// <summary>
    /// 升级程序日志, 写在程序目录下的CusUpdate_Log.txt
    /// </summary>
    public class CusUpdate_Log
    {
        private static readonly object lockObj = new object();

        public static void WriteLog(string strLogText)
        {
            // Any exception, such as a locked file, is swallowed, so a failed write is lost
            // without notice.
            try
            {
                lock (lockObj)
                {
                    File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CusUpdate_Log.txt"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + strLogText + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
