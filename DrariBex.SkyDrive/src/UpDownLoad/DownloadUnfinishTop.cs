/*
 * XML-serializable snapshot of downloads that have not finished. XmlSerializer writes a
 * DownloadUnfinish root holding a List element with one ListItem per DownloadUnfinishFileModel,
 * each carrying Id, Name, IsFile and SaveFilePath as child elements. Reading the XML back rebuilds
 * the same list of entries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;

namespace DrariBex.SkyDrive.UpDownLoad
{
    /// <summary>
    /// 保存未完成的下载任务
    /// </summary>
    [Serializable]
    [XmlRoot("DownloadUnfinish")]
    public class DownloadUnfinishTop
    {
        #region Variables

        /// <summary>
        /// 没有完成的文件列表
        /// </summary>
        private System.Collections.Generic.List<DownloadUnfinishFileModel> list;

        #endregion

        #region Properties

        /// <summary>
        /// 未完成的文件列表
        /// </summary>
        [XmlArray("List"), XmlArrayItem("ListItem")]
        public System.Collections.Generic.List<DownloadUnfinishFileModel> List
        {
            // The list starts null; whoever builds a snapshot must assign a list before adding
            // entries to it.
            get { return list; }
            set { list = value; }
        }

        #endregion

    }

    /// <summary>
    /// 文件数据类
    /// </summary>
    [Serializable]
    public class DownloadUnfinishFileModel
    {
        #region Variables

        /// <summary>
        /// 文件ID
        /// </summary>
        private string strId;

        /// <summary>
        /// 文件名称
        /// </summary>
        private string strName;

        /// <summary>
        /// 保存到哪
        /// </summary>
        private string strSaveFilePath;

        /// <summary>
        /// 是否是文件
        /// </summary>
        private bool isFile = true;

        #endregion

        #region ConstructorMethod

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create each item while
        /// deserializing.
        /// </summary>
        public DownloadUnfinishFileModel()
        {
        }
        #endregion

        #region Properties

        
        /// <summary>
        /// 文件ID
        /// </summary>
        [XmlElement]
        public string Id
        {
            get { return strId; }
            set { strId = value; }
        }

        /// <summary>
        /// 文件名称
        /// </summary>
        [XmlElement]
        public string Name
        {
            get { return strName; }
            set { strName = value; }
        }

        /// <summary>
        /// 是否是文件
        /// </summary>
        [XmlElement]
        public bool IsFile
        {
            // Because the backing field starts true, a ListItem with no IsFile element
            // deserializes as a file rather than a folder.
            get { return isFile; }
            set { isFile = value; }
        }

        /// <summary>
        /// 保存到哪
        /// </summary>
        [XmlElement]
        public string SaveFilePath
        {
            // Local path the downloaded item is written to, kept alongside Id so an entry can be
            // matched to both its source and its destination.
            get { return strSaveFilePath; }
            set { strSaveFilePath = value; }
        }
        #endregion

    }
}
