/*
 * Writes an exception and a message to a temporary log file and uploads it through FensaVioProxy.
 * This happens only when an HTTP session item exists. The work runs on a thread pool thread, so
 * the caller does not wait for the upload.
 */
using System;
using System.IO;
using System.Threading;
using DrariBex.Core.FensaVio.Proxy;

namespace DrariBex.Core.Data
{
    /// <summary>
    /// 错误日志上传（NewLog.uploadMsgLog）：登录后把错误写成文件上传到平台
    /// </summary>
    public static class UploadLog
    {
        public static void UploadLogFile(Exception ex, string msg)
        {
            // A null ZenreRenHttpItem is treated as not logged in, and the error is then dropped
            // without an upload.
            if (FensaVioProxy.ZenreRenHttpItem == null)
            {
                //未登录
                return;
            }
            ThreadPool.QueueUserWorkItem((state) =>
            {
                try
                {
                    // The GUID in the file name keeps concurrent uploads from writing to the same
                    // file.
                    string file = Path.Combine(Path.GetTempPath(), "DrariBex_" + Guid.NewGuid().ToString("N") + ".log");
                    File.WriteAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + msg + Environment.NewLine + ex);
                    new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).UploadLogFile(file);
                    File.Delete(file);
                }
                catch
                {
                }
            });
        }
    }
}
