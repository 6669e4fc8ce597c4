/*
 * Keeps one process-wide settings object that is loaded from AppSetupConfig.xml in the application
 * data cache directory and written back to that same file. The static instance is built once,
 * during type initialization, so the load happens on first use of the class. If the file is
 * missing or deserializes to null, defaults are used, and load errors are logged rather than
 * thrown. Both Save overloads serialize whatever object AppSetupConfig currently holds.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using Microsoft.Win32;
using DrariBex.Common.Helpers;

namespace DrariBex.Core
{
    public class AppSetupConfigManager
    {
        private AppSetupConfigManager()
        {
            try
            {
               
                // The path is fixed here for the instance's lifetime; every later Save writes to
                // it.
                strAppSetupConfigPath =  ApplicationDataCacheDir.AppDataCacheDir + "\\AppSetupConfig.xml";
                //获取配置文件
                if (File.Exists(strAppSetupConfigPath))
                {
                    //反序列化应用程序配置
                    XmlSerializerHelper<AppSetupConfig>.DeSerialize(strAppSetupConfigPath, out appSetupConfig);
                }
                //如果配置文件为空，那么使用默认的配置
                if (appSetupConfig == null)
                {
                    appSetupConfig = new AppSetupConfig();
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "AppSetupConfigManager启动应用程序配置文件失败", "", true);
            }
        }
        /// <summary>
        /// Static readonly field initialization runs the private constructor exactly once, which
        /// makes this the only instance.
        /// </summary>
        public static readonly AppSetupConfigManager AppSetupMnger = new AppSetupConfigManager();
        /// <summary>
        /// Instance field initializers run before the constructor body, so the config is already a
        /// default object even when no file exists.
        /// </summary>
        private AppSetupConfig appSetupConfig = new AppSetupConfig();
        private string strAppSetupConfigPath;
        /// <summary>
        /// Callers may swap in a whole new object; if they set null, the next Save replaces it with
        /// defaults before writing.
        /// </summary>
        public AppSetupConfig AppSetupConfig
        {
            get { return appSetupConfig; }
            set { appSetupConfig = value; }
        }

        /// <summary>
        /// 保存应用程序配置文件
        /// </summary>
        /// <param name="windowposition"></param>
        public void Save(Rect windowposition)
        {
            if (appSetupConfig == null)
            {
                appSetupConfig = new AppSetupConfig();
            }

            // The bounds are stored on the shared object before serializing, so the file also
            // keeps the current skin and tray setting.
            appSetupConfig.WindowPosition = windowposition;
            XmlSerializerHelper<AppSetupConfig>.Serialize(strAppSetupConfigPath, appSetupConfig);

        }
        public void Save()
        {
            if (appSetupConfig == null)
            {
                appSetupConfig = new AppSetupConfig();
            }
            XmlSerializerHelper<AppSetupConfig>.Serialize(strAppSetupConfigPath, appSetupConfig);
        }
    }
}
