/*
 * Keeps a per-group XML list of download records in the group cache directory, newest first. The
 * public constructor and GroupNoticeFileHistory differ only in the file name they pass to the
 * protected constructor, which builds HistoryFile. AddHistoryRecord reads the whole file, inserts
 * a record at the front and writes it all back. GetMsgHistoryRecord reads the file back and trims
 * it to the first maxCount entries.
 */
using System;
using System.IO;
using DrariBex.Common.Helpers;
using DrariBex.Core;
using DrariBex.History.Data;

namespace DrariBex.History
{
    /// <summary>
    /// 群文件下载记录，每个群一个 xml 文件（群缓存目录下）
    /// </summary>
    public class GroupFileHistory
    {
        /// <summary>
        /// 记录文件全名
        /// </summary>
        public string HistoryFile { get; private set; }

        /// <param name="strGroupBare">群jid</param>
        /// <param name="isDatabaseSave">是否是数据库存储（下载记录只存 xml）</param>
        public GroupFileHistory(string strGroupBare, bool isDatabaseSave)
            : this(strGroupBare, isDatabaseSave, "GroupFileDownload.xml")
        {
        }

        protected GroupFileHistory(string strGroupBare, bool isDatabaseSave, string fileName)
        {
            // A null group id falls back to a tempData folder. Each ':', '/' and '\' is replaced
            // with @_t so the id forms a single folder name; for example, "a/b" becomes "a@_tb".
            string dir = (strGroupBare ?? "tempData").Replace(":", "@_t").Replace("/", "@_t").Replace("\\", "@_t");
            HistoryFile = Path.Combine(ApplicationDataCacheDir.GroupCacheDir, dir, fileName);
        }

        /// <summary>
        /// 读出最近的 maxCount 条下载记录
        /// </summary>
        public bool GetMsgHistoryRecord(ref XMLGroupFileHistory history, int maxCount)
        {
            // history is cleared first, so every false return leaves it null. A missing file, a
            // null result or any read exception is reported as false.
            history = null;
            try
            {
                if (!File.Exists(HistoryFile))
                {
                    return false;
                }
                XmlSerializerHelper<XMLGroupFileHistory>.DeSerialize(HistoryFile, out history);
                if (history != null && history.record.Count > maxCount)
                {
                    // AddHistoryRecord inserts at index 0, so the first entries are the newest.
                    // For example, 50 records with maxCount 20 keeps indexes 0 to 19 and removes
                    // 30. A negative maxCount makes RemoveRange throw, and the catch turns that
                    // into false.
                    history.record.RemoveRange(maxCount, history.record.Count - maxCount);
                }
                return history != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 记入一条下载记录（放在最前）
        /// </summary>
        public void AddHistoryRecord(GroupFileDownloadRecordRow record)
        {
            XMLGroupFileHistory history = null;
            // This method has no try/catch, so exceptions from the serializer helper reach the
            // caller. A missing file or a null result starts a new, empty history.
            if (File.Exists(HistoryFile))
            {
                XmlSerializerHelper<XMLGroupFileHistory>.DeSerialize(HistoryFile, out history);
            }
            if (history == null)
            {
                history = new XMLGroupFileHistory();
            }
            // The new record goes to index 0 and the whole list is written back, so each add
            // rewrites the entire file.
            history.record.Insert(0, record);
            XmlSerializerHelper<XMLGroupFileHistory>.Serialize(HistoryFile, history);
        }
    }

    /// <summary>
    /// 群公告附件下载记录
    /// </summary>
    public class GroupNoticeFileHistory : GroupFileHistory
    {
        public GroupNoticeFileHistory(string strGroupBare, bool isDatabaseSave)
            : base(strGroupBare, isDatabaseSave, "GroupNoticeDownload.xml")
        {
        }
    }
}
