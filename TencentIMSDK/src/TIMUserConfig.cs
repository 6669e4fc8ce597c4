/*
 * Collects the app id, user identity and option settings that TIMManager turns into the JSON for
 * TIMInit and TIMSetConfig.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TencentIMSDK
{
    public class TIMUserConfig
    {
        Dictionary<string, object> SetConfig = new Dictionary<string, object>();
        Dictionary<string, object> UserConfig = new Dictionary<string, object>();
        Dictionary<string, object> SDKConfig = new Dictionary<string, object>();

        public UInt64 AppID { get; set; }
        public string User_ID { get; set; }
        public string User_sign { get; set; }


        public string GetSDKConfig()
        {
            // Rebuilt on each call, so calling it twice gives the same JSON instead of a
            // duplicate-key exception; both paths are the application's base directory.
            SDKConfig.Clear();
            SDKConfig.Add("sdk_config_config_file_path", AppDomain.CurrentDomain.BaseDirectory);
            SDKConfig.Add("sdk_config_log_file_path", AppDomain.CurrentDomain.BaseDirectory);
            return JsonConvert.SerializeObject(SDKConfig);
        }


        public string GetUserConfig()
        {
            // Nests UserConfig under set_config_user_config by reference; only options added
            // before this call appear in the JSON, so the setters must run before Init or
            // SetConfig.
            SetConfig["set_config_user_config"] = UserConfig;
            return JsonConvert.SerializeObject(SetConfig);
        }


        /// <summary>
        /// 设置日志
        /// </summary>
        public void SetLogLevel(int logLevel)
        {
            // Dictionary.Add throws ArgumentException when the key is already present, so each
            // setter can succeed only once per instance.
            SetConfig.Add("set_config_log_level", logLevel);
        }

        /// <summary>
        /// 是否禁用未读回执(true:禁用; false: 启用)
        /// </summary>
        public void DisableReadReceipt(bool disableReadReceipt)
        {
            UserConfig.Add("user_config_is_read_receipt", disableReadReceipt);
        }

        /// <summary>
        /// 是否禁用文件存储(true:禁用; false: 启用)
        /// </summary>
        public void DisableStorage(bool disableStorage)
        {
            UserConfig.Add("user_config_is_is_disable_storage", disableStorage);
        }
        /// <summary>
        /// 是否禁用上报 (true:禁用; false: 启用)
        /// </summary>
        public void DisableAutoReport(bool disableAutoReport)
        {
            UserConfig.Add("user_config_is_sync_report", disableAutoReport);
        }
    }
}
