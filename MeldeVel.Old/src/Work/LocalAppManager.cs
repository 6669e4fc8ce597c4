namespace MeldeVel.Work
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using MeldeVel.ViewModel;
    using DrariBex.Core;
    using DrariBex.Core.Helpers;
    using DrariBex.Core.GardaVia;
    using System.Windows.Interop;
    using System.Windows;
    using DrariBex.Common.Helpers;
    using GalaSoft.MvvmLight.Messaging;
    using DrariBex.Common;

    public class LocalAppManager
    {
        /// <summary>
        /// 本地保存的应用列表的配置文件地址
        /// </summary>
        public string LocalAppConfigPath { get; private set; }
        /// <summary>
        /// 本地保存的应用程序的下载地址
        /// </summary>
        public string LocalAppExePath { get; private set; }

        public XMLAppConfig AppConfig { get; set; }

        public static readonly LocalAppManager Mnger = new LocalAppManager();
        private LocalAppManager()
        {
            
        }

        public void InitData()
        {
            this.LocalAppConfigPath = ApplicationDataCacheDir.MyAppListConfigDir + "\\" + GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.accountId + "@" + GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.configs.fleafXmppServer + "_AppList.xml";
            XMLAppConfig t = null;
            XmlSerializerHelper<XMLAppConfig>.DeSerialize(this.LocalAppConfigPath, out t);
            if (t != null && !string.IsNullOrWhiteSpace(t.AppDownloadDir))
            {
                LocalAppExePath = t.AppDownloadDir;
            }
            else
            {
                if (t == null)
                {
                    t = new XMLAppConfig();
                    t.AppTypeItems = new List<XMLAppType>();
                    t.AppTypeItems.Add(new XMLAppType() { AppTypeName = "默认" });
                }
                LocalAppExePath = ApplicationDataCacheDir.AppDataCacheDir + "\\AppDownload";
                if (!Directory.Exists(this.LocalAppExePath))
                {
                    Directory.CreateDirectory(LocalAppExePath);
                }
            }
            
            this.AppConfig = t;
        }

        public void Save(List<AppTypeModel> applist)
        {
            if (this.AppConfig != null && this.AppConfig.AppTypeItems != null)
            {
                this.AppConfig.AppTypeItems.Clear();
            }
            this.AppConfig.AppDownloadDir = this.LocalAppExePath;
            if (applist != null && applist.Count > 0)
            {
                XMLAppType xmlType;
                foreach (var type in applist)
                {
                    xmlType = new XMLAppType(type.AppTypeName);
                    xmlType.IsExpand = type.IsExpand;
                    xmlType.AppTypeId = type.AppTypeId;
                    if (type.AppItems != null && type.AppItems.Count > 0)
                    {
                        xmlType.AppItems = new List<XMLAppItem>();
                        foreach (var item in type.AppItems)
                        {
                            xmlType.AppItems.Add(new XMLAppItem(item.AppName, item.AppExeName, item.AppPath, item.AppSize, item.AppIcon, item.AppType, item.AppId, item.AppVer, item.AppUrl));
                        }
                    }
                    this.AppConfig.AppTypeItems.Add(xmlType);
                }
            }
            XmlSerializerHelper<XMLAppConfig>.Serialize(this.LocalAppConfigPath, this.AppConfig);
        }
    }

    [Serializable]
    public class XMLAppConfig
    {
        private List<XMLAppType> apptypeItems;
        [System.Xml.Serialization.XmlArray("AppTypeItems"), System.Xml.Serialization.XmlArrayItem("AppTypeItem")]
        public List<XMLAppType> AppTypeItems
        {
            get { return this.apptypeItems; }
            set { this.apptypeItems = value; }
        }
        [System.Xml.Serialization.XmlElement]
        public string AppDownloadDir { get; set; }
    }

    [Serializable]
    public class XMLAppType
    {
        [System.Xml.Serialization.XmlElement]
        public bool IsExpand { get; set; }

        private List<XMLAppItem> appItems;
        [System.Xml.Serialization.XmlElement]
        public string AppTypeName { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string AppTypeId { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string AppIsDefault { get; set; }
        [System.Xml.Serialization.XmlArray("AppItems"), System.Xml.Serialization.XmlArrayItem("AppItem")]
        public List<XMLAppItem> AppItems
        {
            get { return this.appItems; }
            set { this.appItems = value; }
        }

        public XMLAppType()
        {

        }

        public XMLAppType(string strapptypename)
        {
            this.AppTypeName = strapptypename;
        }
    }
#if !XMLAPPITEM_IN_MOREAPPCTRL // 链入 MeldeVel 时不编此类，用 MeldeVel Work/MoreAppCtrl.xaml.cs 中的同名类
    [Serializable]
    public class XMLAppItem
    {
        private int iAppType;
        [System.Xml.Serialization.XmlElement]
        public string AppName { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string AppId { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string AppSize { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string AppIcon { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string AppExeName { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string AppExePath { get; set; }
        [System.Xml.Serialization.XmlElement]
        public int AppType { get { return this.iAppType; } set { this.iAppType = value; } }
        [System.Xml.Serialization.XmlElement]
        public string AppVer { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string AppUrl { get; set; }
        public XMLAppItem()
        {
        }
        public XMLAppItem(string strAppName, string strAppExeName, string strAppExePath, string strAppSize, string strAppIcon, int iappType, string appId, string appVer, string appUrl)
        {
            this.AppName = strAppName;
            this.AppExeName = strAppExeName;
            this.AppExePath = strAppExePath;
            this.AppSize = strAppSize;
            this.AppIcon = strAppIcon;
            this.AppType = iappType;
            this.AppId = appId;
            this.AppVer = appVer;
            this.AppUrl = appUrl;
        }
    }
#endif
}
