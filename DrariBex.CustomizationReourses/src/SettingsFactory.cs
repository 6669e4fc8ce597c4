/*
 * Lazily builds the one BaseSettings instance the program shares. The first read of
 * CurrentSettings loads the shipped file beside the exe, then the AppData file, so any item
 * present in both takes the AppData value. The instance is cached afterwards. Later file changes,
 * including those from SaveToLocalSetting, do not reach it; only calls such as ReadFromSetting
 * update it. InternalsVisibleTo lets the test assembly call Load and read the two paths directly.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DrariBex.Tests")]

namespace DrariBex.CustomizationReourses
{
    /// <summary>
    /// 学校定制配置的入口：先读 exe 旁随程序发布的 CustomizationSettings.xml，
    /// 再读登录后保存在本机 AppData 下的同名文件（覆盖前者）
    /// </summary>
    public static class SettingsFactory
    {
        /// <summary>
        /// 随程序发布的配置文件（exe 旁）
        /// </summary>
        internal static readonly string SettingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CustomizationSettings.xml");

        /// <summary>
        /// 登录后保存的学校配置（%AppData%\XiaoXin\CustomizationSettings.xml）
        /// </summary>
        internal static readonly string LocalSettingFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "XiaoXin", "CustomizationSettings.xml");

        /// <summary>
        /// Guards the lazy creation below. currentSettings stays null until the first successful
        /// Load.
        /// </summary>
        private static readonly object locker = new object();
        private static BaseSettings currentSettings;

        /// <summary>
        /// 当前学校配置（整个程序共用一个实例）
        /// </summary>
        public static BaseSettings CurrentSettings
        {
            get
            {
                // Threads racing on the first read all get the same instance, and the files are
                // read only once.
                lock (locker)
                {
                    if (currentSettings == null)
                    {
                        // If Load throws, for example on malformed XML, currentSettings stays
                        // null. The exception leaves this getter, and the next read tries again.
                        currentSettings = Load(SettingsFile, LocalSettingFile);
                    }
                    return currentSettings;
                }
            }
        }

        /// <summary>
        /// 依次读取配置文件（不存在的跳过），后读的覆盖先读的；文件中没有的项取默认值
        /// </summary>
        internal static BaseSettings Load(params string[] files)
        {
            BaseSettings settings = new BaseSettings();
            foreach (string file in files)
            {
                // A missing file is skipped, so with neither file present every property keeps its
                // initializer default.
                if (File.Exists(file))
                {
                    settings.ReadFromFile(file);
                }
            }
            return settings;
        }
    }
}
