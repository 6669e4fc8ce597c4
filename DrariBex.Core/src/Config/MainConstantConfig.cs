/*
 * Builds server addresses from the settings object returned by SettingsFactory.CurrentSettings.
 * Each property reads that object at call time and nothing is cached here. After SetIP changes the
 * host and port, every URL read afterwards uses the new values.
 */
using DrariBex.CustomizationReourses;

namespace DrariBex.Core.Config
{
    /// <summary>
    /// 云校园服务器地址（取自学校定制配置 SettingsFactory.CurrentSettings）。
    /// 树中没有给出路径的接口（登录、群组、通讯录、组织架构、学校列表、统计），路径按接口名写在 SERVER_CONTEXTPATH 下
    /// </summary>
    public class MainConstantConfig
    {
        /// <summary>
        /// Re-reads CurrentSettings on every access, so a replaced settings object is picked up as
        /// well.
        /// </summary>
        private static BaseSettings Settings
        {
            get { return SettingsFactory.CurrentSettings; }
        }

        /// <summary>
        /// 平台版本（选择学校时设置）
        /// </summary>
        public static string PTVersion { get; private set; }

        /// <summary>
        /// 选择学校后设置服务器地址和端口
        /// </summary>
        public static void SetIP(string ip, string port, string ptVersion)
        {
            // Writes into the shared settings object, so any other code reading the same settings
            // sees the new host and port; PTVersion is kept only in this class.
            Settings.HttpServerIP = ip;
            Settings.HttpServerPort = port;
            PTVersion = ptVersion;
        }

        /// <summary>
        /// Host only, without the port.
        /// </summary>
        public static string IP
        {
            get { return Settings.HttpServerIP; }
        }

        public static string ClientResourceName
        {
            get { return Settings.ClientResourceName; }
        }

        /// <summary>
        /// 服务器地址加上下文路径
        /// </summary>
        public static string SERVER_CONTEXTPATH
        {
            // Taken from the settings object, and used as the prefix of every endpoint below.
            get { return Settings.HttpServerWithContext; }
        }

        /// <summary>
        /// 文件上传下载服务器（与云校园同一主机）
        /// </summary>
        public static string FileUpOrDownloadIP
        {
            // Returns the same value as IP.
            get { return Settings.HttpServerIP; }
        }

        /// <summary>
        /// 文件下载端口（资源服务器的 TCP 端口，同资源库上传）
        /// </summary>
        public static int DownloadFilePort = 2524;

        /// <summary>
        /// Each endpoint is the context path plus a fixed path; for example, a context path P gives
        /// P + "/login.do".
        /// </summary>
        public static string ECAMPUS_LOGINPATH { get { return SERVER_CONTEXTPATH + "/login.do"; } }
        public static string FINDGROUPURL { get { return SERVER_CONTEXTPATH + "/group/findGroup.do"; } }
        public static string FINDGROUPMEMBERURL { get { return SERVER_CONTEXTPATH + "/group/findGroupMember.do"; } }
        public static string GetDepartmentAndTeacher { get { return SERVER_CONTEXTPATH + "/department/getDepartmentAndTeacher.do"; } }
        public static string getAddresslist { get { return SERVER_CONTEXTPATH + "/department/getAddresslist.do"; } }
        public static string Get_OrgChart_URL { get { return SERVER_CONTEXTPATH + "/department/getOrgChart.do"; } }
        public static string Get_Dictrictlevel_OrgChart_URL { get { return SERVER_CONTEXTPATH + "/department/getDictrictlevelOrgChart.do"; } }
        public static string GET_COMMON_SCHOOLLIST_URL { get { return SERVER_CONTEXTPATH + "/school/getCommonSchoolList.do"; } }

        /// <summary>
        /// 通用更新检查（同 XFMainConfig.GetUpdateCheckUrl）
        /// </summary>
        public static string GET_COMMON_UPDATEFLAG_URL { get { return string.Format("http://{0}/checkVersion", Settings.CheckVersionHost); } }

        /// <summary>
        /// 统计页（接在 fleafServer 后，后面接学校id）
        /// </summary>
        public static string BaiduStaticURL = "/statistics.html?schoolId=";
    }
}
