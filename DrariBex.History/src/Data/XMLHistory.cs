/*
 * Serializable root for one conversation's history. XmlSerializer writes each entry of the records
 * list as a repeated RecordRow element directly under the XMLHistory root, with no wrapper element
 * around them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DrariBex.History.Data
{
    /// <summary>
    /// 一个会话的历史记录（xml 文件或数据库查询结果）
    /// </summary>
    [Serializable]
    [XmlRoot("XMLHistory")]
    public class XMLHistory
    {
        private List<RecordRow> records = new List<RecordRow>();

        /// <summary>
        /// 记录行
        /// </summary>
        [XmlElement("RecordRow")]
        public List<RecordRow> record
        {
            get { return records; }
            set { records = value; }
        }
    }
}
