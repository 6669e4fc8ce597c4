/*
 * Models a login or school-settings reply as plain fields, and GetSchoolSetting in the proxy
 * deserializes JSON into GardaViaLoginData and accepts it only when success is true. The nested
 * ConfigData holds configuration strings, and PcConfig is a small id, value and text triple.
 */
namespace DrariBex.Core.FensaVio.Data
{
    public class GardaViaLoginData
    {
        public bool success;
        public ConfigData configs;
        public bool isOrg;
        public bool isQrcode;
        public string imUserId;
        public bool isMultipleIdentities;
        /// <summary>
        /// These string fields are initialized to empty, so a freshly constructed object reports ""
        /// rather than null for each of them.
        /// </summary>
        public string message = "";
        public string userId = "";
        public string userName = "";
        public string username = "";
        public string schoolId = "";
        public string fleafSchoolId = "";
        public string schoolName = "";
        public string schoolUsername = "";
        public string status = "";
        public string authType = "";
        public string organization_type = "";
        public string role = "";
        public string platformUsername = "";

        public string accountId = "";
        public string mac = "";

    }
    public class ConfigData
    {
        public string defaultTabSetting;//配置中心相关设置登录跳转页面
        public string pcXxConfig;//PC端显示菜单项
        /// <summary>
        /// Only some config fields start as empty: defaultTabSetting, pcXxConfig and tgt stay null
        /// until assigned.
        /// </summary>
        public string tabNotShowSetting = "";//教育云视频tab是否现实
        public string tgt;//OA获取token
        public string isSupportAccountModify = "";//账户是否可进行修改
        public string fleafXmppServer = "";//IM群组服务器
        public string fleafXmppIP = "";//IM通信服务器IP
        public string fleafXmppPort = "";//IM通信服务器端口
        public string cloudNorrolixUrl = "";//云教学url
    }

    public class PcConfig
    {
        public string id;
        public string value;
        public string text;
    }
}
