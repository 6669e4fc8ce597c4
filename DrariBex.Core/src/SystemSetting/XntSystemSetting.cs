/*
 * Per-user application settings serialized as XML, together with the user's window size and the
 * Windows autostart entry. The static SysSetting and UserPageSize hold the current values.
 * UpdateXntSystemSetting replaces both from the user's files and falls back to new defaults when a
 * file is missing or reads as null. SaveXntSystemSetting writes only the instance it is called on.
 * Autostart is a value under the current user's Run key. Setting or deleting it also changes
 * Useful.AutoSetup in memory, which is stored only by a later save.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using DrariBex.Common.Helpers;
using Microsoft.Win32;

namespace DrariBex.Core.SystemSetting
{
    /// <summary>
    /// 用户的系统设置（常规、漫游），保存在 当前用户目录\SystemSetting.xml；窗口大小保存在 History\PageSize
    /// </summary>
    [Serializable]
    public class XntSystemSetting
    {
        /// <summary>
        /// A key under HKEY_CURRENT_USER, so the autostart entry applies only to the current
        /// Windows user.
        /// </summary>
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string RunValueName = "DrariBex";

        /// <summary>
        /// 当前的系统设置
        /// </summary>
        public static XntSystemSetting SysSetting = new XntSystemSetting();

        /// <summary>
        /// 当前用户的窗口大小
        /// </summary>
        public static PageSize UserPageSize = new PageSize();

        /// <summary>
        /// 常规设置
        /// </summary>
        [XmlElement]
        public Useful Useful { get; set; } = new Useful();

        /// <summary>
        /// 漫游设置
        /// </summary>
        [XmlElement]
        public RoamingConfig RoamingCfg { get; set; } = new RoamingConfig();

        /// <summary>
        /// 声音设置
        /// </summary>
        [XmlElement]
        public SoundConfig SoundCfg { get; set; } = new SoundConfig();

        private static string SettingFile
        {
            // Recomputed on every access from CurUserDir, so the file follows the current user
            // directory.
            get { return Path.Combine(ApplicationDataCacheDir.CurUserDir, "SystemSetting.xml"); }
        }

        private static string PageSizeFile
        {
            get { return Path.Combine(ApplicationDataCacheDir.AppDataCacheDir, "History", "PageSize", new DirectoryInfo(ApplicationDataCacheDir.CurUserDir).Name, "PageSize.xml"); }
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        public bool SaveXntSystemSetting()
        {
            try
            {
                // Serializes this instance, not the static SysSetting, so it must be called on
                // SysSetting to store the current settings.
                XmlSerializerHelper<XntSystemSetting>.Serialize(SettingFile, this);
                return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "保存系统设置失败");
                return false;
            }
        }

        /// <summary>
        /// 读出当前用户保存的设置和窗口大小（没有保存过的用默认值）
        /// </summary>
        public void UpdateXntSystemSetting()
        {
            try
            {
                XntSystemSetting setting = null;
                if (File.Exists(SettingFile))
                {
                    // This instance method updates only the statics. Its own fields are neither
                    // read nor changed.
                    XmlSerializerHelper<XntSystemSetting>.DeSerialize(SettingFile, out setting);
                }
                SysSetting = setting ?? new XntSystemSetting();

                PageSize pageSize = null;
                if (File.Exists(PageSizeFile))
                {
                    XmlSerializerHelper<PageSize>.DeSerialize(PageSizeFile, out pageSize);
                }
                // If the settings file loads but reading the window size throws, SysSetting is
                // already replaced while UserPageSize keeps its old value.
                UserPageSize = pageSize ?? new PageSize();
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "读取系统设置失败");
            }
        }

        /// <summary>
        /// 是否已设为开机启动
        /// </summary>
        public bool GetRegistryKey()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey))
                {
                    // A missing key, a missing value or a registry error all give false.
                    return key != null && key.GetValue(RunValueName) != null;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "读取开机启动失败");
                return false;
            }
        }

        /// <summary>
        /// 设为开机启动
        /// </summary>
        public void SetRegistryKey()
        {
            try
            {
                // CreateSubKey opens the key for writing and creates it if it does not exist.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
                {
                    // The path is quoted so that an executable path with spaces still starts at
                    // logon.
                    key.SetValue(RunValueName, "\"" + System.Windows.Forms.Application.ExecutablePath + "\"");
                }
                // Reached only when the registry write did not throw.
                Useful.AutoSetup = true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "设置开机启动失败");
            }
        }

        /// <summary>
        /// 取消开机启动
        /// </summary>
        public void DeleteRegistryKey()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey, true))
                {
                    // DeleteValue throws for a missing value by default, so the value is deleted
                    // only when present.
                    if (key != null && key.GetValue(RunValueName) != null)
                    {
                        key.DeleteValue(RunValueName);
                    }
                }
                // The flag is cleared even when there was no entry to remove.
                Useful.AutoSetup = false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "取消开机启动失败");
            }
        }
    }
}
