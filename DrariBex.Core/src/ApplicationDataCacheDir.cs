/*
 * Resolves and creates the local cache folders under an application folder in the roaming AppData.
 * Shared folders hang off AppDataCacheDir. Per-user folders hang off CurUserDir, which starts as
 * "Default" and moves to a folder named by the logged-in user's id when InitDir runs, so InitDir
 * has to run after login before per-user paths are read. Almost every path goes through Dir, so
 * reading a path also creates that folder if it is missing.
 */
using System;
using System.IO;
using DrariBex.Core.GardaVia;

namespace DrariBex.Core
{
    /// <summary>
    /// 本地缓存目录（%AppData%\XiaoXin，登录后按用户分目录）
    /// </summary>
    public class ApplicationDataCacheDir
    {
        /// <summary>
        /// 缓存根目录
        /// </summary>
        public static string AppDataCacheDir { get; private set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "XiaoXin");

        /// <summary>
        /// Each getter rebuilds its path on every read and creates the folder if it is missing, so
        /// the folder exists whenever the path is used.
        /// </summary>
        public static string AppDataUpDate { get { return Dir(AppDataCacheDir, "Update"); } }
        public static string AppStoreInstallDir { get { return Dir(AppDataCacheDir, "AppStore"); } }
        public static string AppHeaderDir { get { return Dir(AppDataCacheDir, "AppHeader"); } }
        public static string UserHeaderDir { get { return Dir(AppDataCacheDir, "UserHeader"); } }
        public static string CaptureImageDir { get { return Dir(AppDataCacheDir, "CaptureImage"); } }
        public static string WebCacheDir { get { return Dir(AppDataCacheDir, "WebCache"); } }
        public static string FileDownLoadCache { get { return Dir(AppDataCacheDir, "FileDownLoad"); } }

        /// <summary>
        /// 当前用户目录（InitDir 后为 根目录\用户id）
        /// </summary>
        public static string CurUserDir { get; private set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "XiaoXin", "Default");

        /// <summary>
        /// These resolve against CurUserDir at read time: a path read before InitDir points into
        /// the Default folder, and one read after points into the user's folder.
        /// </summary>
        public static string CurUserMessageDir { get { return Dir(CurUserDir, "Message"); } }
        public static string CurUserUnReadMessageDir { get { return Dir(CurUserDir, "UnReadMessage"); } }
        /// <summary>
        /// The Old* paths sit directly under the root and use Path.Combine instead of Dir, so
        /// reading them never creates a folder.
        /// </summary>
        public static string OldCurUserMessageDir { get { return Path.Combine(AppDataCacheDir, "Message"); } }
        public static string OldCurUserUnReadMessageDir { get { return Path.Combine(AppDataCacheDir, "UnReadMessage"); } }
        public static string GroupCacheDir { get { return Dir(CurUserDir, "Group"); } }
        public static string MyAppListConfigDir { get { return Dir(CurUserDir, "MyApp"); } }

        /// <summary>
        /// 按当前登录用户建立缓存目录
        /// </summary>
        public static void InitDir()
        {
            try
            {
                // userId stays null when there is no manager or no login info, and that case maps
                // to Default below.
                string userId = null;
                if (GardaViaUserManager.GardaViaMnger != null && GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo != null)
                {
                    userId = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId;
                }
                // A null, empty or whitespace id falls back to "Default"; for example, id "1001"
                // gives root\1001, created by Dir.
                CurUserDir = Dir(AppDataCacheDir, string.IsNullOrWhiteSpace(userId) ? "Default" : userId);
            }
            catch (Exception ex)
            {
                // If creation throws, the error is logged and CurUserDir keeps its previous value.
                DrariBex_Core_Log.WriteLog(ex, "创建缓存目录失败");
            }
        }

        /// <summary>
        /// Gives CurUserDir\Image\bare\name and creates CurUserDir\Image\bare; for example, bare
        /// "a" and name "x.png" give ...\Image\a\x.png.
        /// </summary>
        public static string GetGardaViaImageStoreDir(string bare, string dateTime, string name)
        {
            return StorePath("Image", bare, name);
        }

        public static string GetGardaViaIMImageStoreDir(string bare, string dateTime, string name)
        {
            return StorePath("IMImage", bare, name);
        }

        public static string GetGardaViaSoundStoreDir(string bare, string dateTime, string name)
        {
            return StorePath("Sound", bare, name);
        }

        public static string GetGardaViaIMSoundStoreDir(string bare, string dateTime, string name)
        {
            return StorePath("IMSound", bare, name);
        }

        public static string GetGardaViaFileStoreDir(string bare, string dateTime, string name, string source)
        {
            return StorePath("File", bare, name);
        }

        public static string GetGardaViaFaceStoreDir()
        {
            return Dir(CurUserDir, "Face");
        }

        public static string GetGardaViaIMFaceStoreDir()
        {
            return Dir(CurUserDir, "IMFace");
        }

        /// <summary>
        /// 联系人的存放目录（name 为空时）或其中的文件路径
        /// </summary>
        private static string StorePath(string kind, string bare, string name)
        {
            // A null bare becomes empty, so Path.Combine returns the kind folder itself and files
            // land directly in it.
            string dir = Dir(Path.Combine(CurUserDir, kind), bare ?? "");
            // With an empty or null name the directory itself is returned; otherwise a file path
            // inside it is returned, and that file is not created.
            return string.IsNullOrEmpty(name) ? dir : Path.Combine(dir, name);
        }

        /// <summary>
        /// Directory.CreateDirectory also creates missing parents, so a nested path such as
        /// CurUserDir\Image\bare works on the first call.
        /// </summary>
        private static string Dir(string parent, string name)
        {
            string dir = Path.Combine(parent, name);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }
    }
}
