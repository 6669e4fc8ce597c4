/*
 * Thin wrappers that forward to NewLog.Instance.WriteDrariBex_Core_Log. The WriteLog overloads
 * pass an error with upload on by default. WriteLocalLog and WriteInfo pass upload off and set the
 * fourth flag to true.
 */
using System;
using DrariBex.Common;

namespace DrariBex.Core
{
    /// <summary>
    /// DrariBex核心模块日志（写入 NewLog 的 DrariBex_Core_Log）
    /// </summary>
    public class DrariBex_Core_Log
    {
        /// <summary>
        /// 写错误日志
        /// </summary>
        /// <param name="ex">异常（可为空）</param>
        /// <param name="info">说明</param>
        /// <param name="detail">附加信息</param>
        /// <param name="isUploadLog">是否上传</param>
        public static void WriteLog(Exception ex, string info, string detail = "", bool isUploadLog = true)
        {
            // detail is appended after a space only when it is non-empty; for example, info "x"
            // with detail "y" gives "x y".
            NewLog.Instance.WriteDrariBex_Core_Log(string.IsNullOrEmpty(detail) ? info : info + " " + detail, ex, isUploadLog);
        }

        public static void WriteLog(Exception ex)
        {
            // Passes an empty info, so the entry text comes only from the exception.
            WriteLog(ex, "");
        }

        public static void WriteLog(string info)
        {
            WriteLog(null, info);
        }

        /// <summary>
        /// 写本地信息日志（不上传）
        /// </summary>
        public static void WriteLocalLog(string info, string detail)
        {
            // Unlike WriteLog, the space is always added, even when detail is empty.
            NewLog.Instance.WriteDrariBex_Core_Log(info + " " + detail, null, false, true);
        }

        /// <summary>
        /// 写信息日志
        /// </summary>
        public static void WriteInfo(string info)
        {
            NewLog.Instance.WriteDrariBex_Core_Log(info, null, false, true);
        }

        public static void ChangeLogLevel()
        {
            NewLog.Instance.ChangeLogLevel();
        }
    }
}
