/*
 * Sends usage events to a remote proxy on a background thread, but only when the current settings'
 * school number is "ftypt". The static constructor runs once before first use: it prepares the
 * cache directory and turns on debug mode from the executable's config. UploadEvent checks
 * settings and data, then starts UploadEventMethod, which passes the event and debug flag to
 * FensaVioProxy. Each step swallows its exceptions, so callers never see a failure.
 */
using System;
using System.Linq;
using DrariBex.Core.Helpers;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.CustomizationReourses;

namespace DrariBex.Core.Data
{
    /// <summary>
    /// Holds one event's identifiers and type codes; an empty appId, userId or sessionId makes
    /// UploadEvent drop the event.
    /// </summary>
    public class FtEventData
    {
        public string appId;
        public string userId;
        public string sessionId;
        public int sourceType;
        public int visitType;

        public FtEventData(string appId,string userId,string sessionId,int sourceType,int visitType)
        {
            this.appId = appId;
            this.userId = userId;
            this.sessionId = sessionId;
            this.sourceType = sourceType;
            this.visitType = visitType;
        }
    }

    public class FtEventLog
    {
        public static readonly int event_login = 0;
        public static readonly int event_msg_click = 1;
        public static readonly int event_app_click = 2;
        public static readonly string login_appId = "login";
        public static readonly int client_type = 2;
        /// <summary>
        /// Set only by the static constructor and passed along with every upload.
        /// </summary>
        public static bool IsDebugMode = false;

        static FtEventLog()
        {
            try
            {
                string file = System.Windows.Forms.Application.ExecutablePath;
                ApplicationDataCacheDir.InitDir();
                System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(file);
                // Only the exact lowercase value "true" enables debug mode; a missing key or any
                // other value leaves it off.
                if (config.AppSettings.Settings.AllKeys.Contains("ShowMessage") && config.AppSettings.Settings["ShowMessage"].Value == "true")
                {
                    IsDebugMode = true;
                }
            }
            catch
            {
            }
        }

        public static void UploadEvent(FtEventData data)
        {
            try
            {
                if (SettingsFactory.CurrentSettings != null && SettingsFactory.CurrentSettings.SchoolNo == "ftypt")
                {
                    if (isParamLegal(data))
                    {
                        // Each event gets its own thread, so the caller never waits on the network
                        // call.
                        System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(UploadEventMethod));
                        thread.IsBackground = true; //设为后台线程
                        thread.Start(data);
                    }
                }
            }
            catch
            {
            }
        }

        private static bool isParamLegal(FtEventData data)
        {
            bool isLegal = true;

            // Null data also counts as illegal, so UploadEventMethod never receives it from
            // UploadEvent.
            if (data == null
                || string.IsNullOrEmpty(data.appId)
                || string.IsNullOrEmpty(data.sessionId)
                || string.IsNullOrEmpty(data.userId))
            {
                isLegal = false;
            }

            return isLegal;
        }

        public static void UploadEventMethod(object obj)
        {
            try
            {
                var httpItem = new HttpItem();
                FensaVioProxy proxy = new FensaVioProxy(httpItem);
                // Any argument that is not FtEventData becomes null here and is skipped without an
                // error.
                FtEventData data = obj as FtEventData;
                if (data != null)
                {
                    proxy.UploadEvent(data, IsDebugMode);
                }
            }
            catch
            {
            }
        }
    }
}
