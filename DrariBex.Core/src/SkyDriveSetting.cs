/*
 * Holds three cloud-drive UI flags as a single shared instance that is loaded once from an XML
 * file in the application data cache directory. The static constructor deserializes that file, or
 * creates a default instance when the file is missing. Each property raises a change notification
 * so bound views refresh, and SaveSkyDriveSetting writes the whole object back to the same file.
 */
using GalaSoft.MvvmLight;
using System;
using System.Xml.Serialization;
using System.IO;

namespace DrariBex.Core
{
    [Serializable]
    [XmlRoot("SkyDriveSetting")]
    public class SkyDriveSetting : ViewModelBase
    {
        /// <summary>
        /// Shared instance created by the static constructor; code elsewhere reads and changes this
        /// object and later calls SaveSkyDriveSetting on it.
        /// </summary>
        public static SkyDriveSetting skyDriveSettting;
        static SkyDriveSetting()
        {
            //程序启动前加载程序运行配置
            skyDriveSettting = GetSkyDriveSetting();
            // A missing file gives null, so first runs start from the defaults: IsFirstOpen true
            // and both other flags false.
            if (skyDriveSettting == null)
            {
                skyDriveSettting = new SkyDriveSetting();
            }
        }
        private bool _isFirstOpen = true;
        private bool _isShowShareAfterUpload;

        public SkyDriveSetting()
        {
        }

        /// <summary>
        /// Without an explicit name, XmlSerializer uses the property name as the element name, so
        /// renaming a property stops older files from loading that value.
        /// </summary>
        [XmlElement]
        public bool IsFirstOpen
        {
            get { return _isFirstOpen; }
            set
            {
                _isFirstOpen = value;
                RaisePropertyChanged("IsFirstOpen");
            }
        }
        [XmlElement]
        public bool IsShowShareAfterUpload
        {
            get { return _isShowShareAfterUpload; }
            set
            {
                _isShowShareAfterUpload = value;
                RaisePropertyChanged("IsShowShareAfterUpload");
            }
        }

        private bool _isUpgradeFirstStart;

        /// <summary>
        /// 云盘升级后，用于引导用户操作
        /// </summary>
        [XmlElement]
        public bool IsUpgrageFirstStart
        {
            // The element name comes from the spelling IsUpgrageFirstStart, and the string passed
            // to RaisePropertyChanged must match it for bindings to update.
            get { return _isUpgradeFirstStart; }
            set
            {
                _isUpgradeFirstStart = value;
                RaisePropertyChanged("IsUpgrageFirstStart");
            }
        }

        static SkyDriveSetting GetSkyDriveSetting()
        {
            SkyDriveSetting skyDriveSetting = null;
            string strSettingFile = ApplicationDataCacheDir.AppDataCacheDir + "\\SkyDriveSetting.xml";
            if(File.Exists(strSettingFile))
            {
                // Deserialization goes through XmlSerializer, which needs the public parameterless
                // constructor above to build the object.
                DrariBex.Common.Helpers.XmlSerializerHelper<SkyDriveSetting>.DeSerialize(strSettingFile, out skyDriveSetting);
                return skyDriveSetting;
            }
            else
            {
                return null;
            }
        }
        public bool SaveSkyDriveSetting()
        {
            string strSettingFile = ApplicationDataCacheDir.AppDataCacheDir + "\\SkyDriveSetting.xml";
            // An empty file is created and closed first, before serialization writes to the path;
            // the method returns true whenever Serialize does not throw.
            if (!File.Exists(strSettingFile))
            {
                FileStream f = File.Create(strSettingFile);
                if (null != f)
                {
                    f.Close();
                }
            }
             DrariBex.Common.Helpers.XmlSerializerHelper<SkyDriveSetting>.Serialize(strSettingFile, this);
            return true;
        }
    }
}
