/*
 * Holds the window's height, width and maximized flag as bindable properties that raise change
 * notifications, and writes them as XML into a per-user folder. SavePageSize starts from the
 * History\PageSize folder under the application data cache, appends the logged-in user's id,
 * creates that folder if it is absent, and then serializes the whole object there.
 */
using GalaSoft.MvvmLight;
using System;
using System.IO;
using System.Xml.Serialization;
using DrariBex.Common.Helpers;
using DrariBex.Core.GardaVia;

namespace DrariBex.Core.SystemSetting
{
    [Serializable]
    public class PageSize : ViewModelBase
    {
        /// <summary>
        /// XmlSerializer writes only public members, so this value is stored through the public
        /// PageHeight property rather than through this field.
        /// </summary>
        [XmlElement]
        private double pageHeight = 644;
        [XmlElement]
        public double PageHeight
        {
            get { return pageHeight; }
            set
            {
                pageHeight = value;
                RaisePropertyChanged("PageHeight");
            }
        }

        private double pageWidth = 926;
        [XmlElement]
        public double PageWidth
        {
            get { return pageWidth; }
            set
            {
                pageWidth = value;
                RaisePropertyChanged("PageWidth");
            }
        }

        private bool isMax;
        [XmlElement]
        public bool IsMax
        {
            get { return isMax; }
            set
            {
                isMax = value;
                RaisePropertyChanged("IsMax");
            }
        }

        /// <summary>
        /// 保存页面大小
        /// </summary>
        public bool SavePageSize(bool isPersonal = true)
        {
            string filePath = ApplicationDataCacheDir.AppDataCacheDir + "\\History\\PageSize";
            // When no user is logged in or the user id is blank, nothing is written, yet the
            // method still returns true.
            if (GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo != null && !string.IsNullOrWhiteSpace(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId))
            {
                filePath = Path.Combine(filePath, GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId);
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                XmlSerializerHelper<PageSize>.Serialize(filePath + "\\PageSize.xml", this);
            }
            return true;
        }
    }
}
