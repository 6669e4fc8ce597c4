/*
 * XML-serializable snapshot of uploads that have not finished, the upload counterpart of
 * DownloadUnfinishTop. An UploadUnfinish root holds a List element with one ListItem per
 * UploadUnfinishFileModel, each written as Name, IsFile and LocalFilePath child elements. Unlike
 * download entries, no Id or save path is stored.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;

namespace DrariBex.SkyDrive.UpDownLoad
{
    /// <summary>
    /// 保存未完成的上传任务
    /// </summary>
    [Serializable]
    [XmlRoot("UploadUnfinish")]
    public class UploadUnfinishTop
    {
        #region Variables

        /// <summary>
        /// 没有完成的文件列表
        /// </summary>
        private System.Collections.Generic.List<UploadUnfinishFileModel> list;

        #endregion

        #region Properties

        /// <summary>
        /// 未完成的文件列表
        /// </summary>
        [XmlArray("List"), XmlArrayItem("ListItem")]
        public System.Collections.Generic.List<UploadUnfinishFileModel> List
        {
            // The list starts null and has to be assigned before entries are added.
            get { return list; }
            set { list = value; }
        }

        #endregion

    }

    /// <summary>
    /// 文件数据类
    /// </summary>
    [Serializable]
    public class UploadUnfinishFileModel
    {
        #region Variables

        /// <summary>
        /// 文件名称
        /// </summary>
        private string strName;

        
        /// <summary>
        /// 本地文件文件路径
        /// </summary>
        private string strLocalFilePath;



        #endregion

        #region ConstructorMethod

        /// <summary>
        /// Public parameterless constructor required by XmlSerializer.
        /// </summary>
        public UploadUnfinishFileModel()
        {
        }
        #endregion

        #region Properties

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
            // Backed by isFile, declared at the end of the class and initialized to true, so
            // entries with no IsFile element read back as files.
            get { return isFile; }
            set { isFile = value; }
        }

        /// <summary>
        /// 本地文件文件路径
        /// </summary>
        [XmlElement]
        public string LocalFilePath
        {
            get { return strLocalFilePath; }
            set { strLocalFilePath = value; }
        }

        #endregion


        /// <summary>
        /// 是否是文件
        /// </summary>
        private bool isFile = true;
    }
}
