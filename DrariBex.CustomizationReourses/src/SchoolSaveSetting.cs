/*
 * Carries the school configuration the server sends, entirely as strings except IsHavaPlatfrom.
 * BaseSettings.ToValues copies a subset of these by property name, and SetValue converts the text
 * to each target type there. A null or empty string therefore means "leave the current value". The
 * nullable bool expresses the same thing for the platform flag.
 */
namespace DrariBex.CustomizationReourses
{
    /// <summary>
    /// 登录后由服务器下发的学校配置（pcXxConfig），交给 BaseSettings.ReadFromSetting / SaveToLocalSetting
    /// </summary>
    public class SchoolSaveSetting
    {
        public string SkyDrivePTContext { get; set; }
        public string DrariBexPTContext { get; set; }
        public string HttpServerIP { get; set; }
        public string HttpServerPort { get; set; }
        public string P2pServer { get; set; }
        public string OfflineFileServer { get; set; }
        public string UpDownloadFileIP { get; set; }
        public string PortList { get; set; }
        public string ClientResourceName { get; set; }
        public string CustomizationSchoolNo { get; set; }
        public string XXConfig { get; set; }
        /// <summary>
        /// These flag strings become bools only if they read "true" or "false" in any case. Any
        /// other text leaves the BaseSettings value as it was.
        /// </summary>
        public string ShowSaveToSkyAction { get; set; }
        public string IsSaveToSkyDrive { get; set; }
        public string ShowResUploadTool { get; set; }
        public string ResServerContextPath { get; set; }
        public string AppName { get; set; }
        public string MainTtile { get; set; }
        public string NotifyTip { get; set; }
        public string SchoolName { get; set; }
        public string RequestPrefixes { get; set; }
        public string CheckVersionHost { get; set; }
        public string SkyDriveName { get; set; }
        public string TransferBySocket { get; set; }
        public string ObnezaUrl { get; set; }
        public string MaxFileCountInFolder { get; set; }
        /// <summary>
        /// Parsed as int and long with invariant culture, with no separators allowed. Out-of-range
        /// or non-numeric text keeps the default of 1000 files or 1 GiB.
        /// </summary>
        public string MaxFileSize { get; set; }
        public string MaxFileCount { get; set; }
        public string LastLoginSchoolId { get; set; }
        public string LastLoginGardaViaSchoolId { get; set; }
        public string SchoolNorrolixUrl { get; set; }

        /// <summary>
        /// 是否有平台；未赋值（网盘登录）时不改动当前设置
        /// </summary>
        public bool? IsHavaPlatfrom { get; set; }
    }
}
