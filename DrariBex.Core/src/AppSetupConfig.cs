/*
 * Holds the application settings that are persisted as XML: the main window's bounds and two
 * display preferences. The XmlRoot and XmlElement names fix the element names used on write and
 * read-back, so renaming one leaves that value at its default when older files are loaded.
 */
using System;
using System.Xml.Serialization;
using System.Windows;

namespace DrariBex.Core
{
    /// <summary>
    /// 应用软件配置
    /// </summary>
    [Serializable]
    [XmlRoot("AppSetupConfig")]
    public class AppSetupConfig
    {
        /// <summary>
        /// 窗口的位置
        /// </summary>
        private Rect windowPosition;

        /// <summary>
        /// 是否不提示在托盘
        /// </summary>
        private bool bNotTipTaskIcon = false;

        /// <summary>
        /// 窗口位置
        /// </summary>
        [XmlElement("WindowPosition")]
        public Rect WindowPosition
        {
            get { return windowPosition; }
            set { windowPosition = value; }
        }

        /// <summary>
        /// 是否不提示托盘
        /// </summary>
        [XmlElement("NotTipTaskIcon")]
        public bool NotTipTaskIcon
        {
            get { return bNotTipTaskIcon; }
            set { bNotTipTaskIcon = value; }
        }

        [XmlElement("SkinName")]
        public string SkinName
        {
            get { return strSkinName; }
            set { strSkinName = value; }
        }


        /// <summary>
        /// This default applies to a freshly constructed config and to a loaded file that has no
        /// SkinName element, because XmlSerializer only overwrites elements it finds.
        /// </summary>
        private string strSkinName = "默认皮肤";


    }
}
