/*
 * XML-serializable list of one group's file download records, each holding the source url, the
 * local save path and the size in bytes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DrariBex.History.Data
{
    /// <summary>
    /// 一个群的群文件（或群公告附件）下载记录
    /// </summary>
    [Serializable]
    [XmlRoot("XMLGroupFileHistory")]
    public class XMLGroupFileHistory
    {
        /// <summary>
        /// Starts with an empty list, so a new instance serializes with no rows instead of null.
        /// </summary>
        private List<GroupFileDownloadRecordRow> records = new List<GroupFileDownloadRecordRow>();

        /// <summary>
        /// 记录行，最近下载的在前
        /// </summary>
        [XmlElement("GroupFileDownloadRecordRow")]
        public List<GroupFileDownloadRecordRow> record
        {
            // Each item is written as a repeated GroupFileDownloadRecordRow element directly under
            // the root, with no wrapping list element.
            get { return records; }
            // Assigning null replaces the list, so later reads return null.
            set { records = value; }
        }
    }

    /// <summary>
    /// 一条下载记录
    /// </summary>
    [Serializable]
    public class GroupFileDownloadRecordRow
    {
        /// <summary>
        /// 下载地址
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 保存路径
        /// </summary>
        public string LocalFilePath { get; set; }
        /// <summary>
        /// 文件大小（字节）
        /// </summary>
        public double TotalSize { get; set; }
    }
}
