/*
 * Holds one school's customization values, each starting from the default in its initializer. Two
 * sources can overwrite them. ReadFromFile reads an XML file and ReadFromSetting reads the
 * server's SchoolSaveSetting, which ToValues first maps to property names. Both hand every
 * name/string pair to SetValue, which finds the public property by reflection and converts the
 * text, keeping the old value when the text is empty or unusable. SaveToLocalSetting writes the
 * same ToValues pairs as XML to SettingsFactory.LocalSettingFile, so a later ReadFromFile of that
 * file applies them again. HttpServer, HttpServerWithContext and FensaVioServerNoPrefixes are
 * recomputed from the stored values on every read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace DrariBex.CustomizationReourses
{
    /// <summary>
    /// 学校定制配置：学校编号、名称、各服务器地址、定制图片等。
    /// 配置文件中每项一个元素，元素名即属性名；文件中没有（或为空）的项保留此处的默认值
    /// </summary>
    public class BaseSettings
    {
        #region 学校与程序

        /// <summary>
        /// 学校编号（dx、hdsyex 显示专用登录窗口等）
        /// </summary>
        public string SchoolNo { get; set; } = "";

        /// <summary>
        /// 学校名称（版权信息、主窗口）
        /// </summary>
        public string SchoolName { get; set; } = "";

        /// <summary>
        /// 程序名称（窗口标题、快捷方式名）
        /// </summary>
        public string AppName { get; set; } = "";

        /// <summary>
        /// 客户端版本（检查更新时上报）
        /// </summary>
        public string ClientVersion { get; set; } = "";

        /// <summary>
        /// 版本标识（cyjxt、szjxt 登录时上报的 versionIdentifier）
        /// </summary>
        public string AppSign { get; set; } = "";

        /// <summary>
        /// 打开第三方应用时传递的 OpenID
        /// </summary>
        public string OpenId { get; set; } = "";

        /// <summary>
        /// XMPP 资源名（含 -feedback 时处理消息回执）
        /// </summary>
        public string ClientResourceName { get; set; } = "";

        /// <summary>
        /// 平台类型
        /// </summary>
        public DrariBexConfig XXConfig { get; set; }

        /// <summary>
        /// 是否有平台
        /// </summary>
        public bool IsHavePlatform { get; set; }

        /// <summary>
        /// 是否畅言用户（登录后按身份设置）
        /// </summary>
        public bool IsObneza { get; set; }

        /// <summary>
        /// 消息右键菜单是否显示“保存到云盘”
        /// </summary>
        public bool ShowSaveToSkyAction { get; set; } = true;

        /// <summary>
        /// 是否加载资源库上传工具
        /// </summary>
        public bool ShowResUploadTool { get; set; }

        /// <summary>
        /// 上次登录的网盘学校ID（网盘检查更新）
        /// </summary>
        public string LastLoginSchoolId { get; set; } = "";

        /// <summary>
        /// 上次登录的学校ID（检查更新，为空则不检查）
        /// </summary>
        public string LastLoginGardaViaSchoolId { get; set; } = "";

        #endregion

        #region 服务器地址

        /// <summary>
        /// 平台服务地址（如 http://host:port），/services/lexin/... 接口都以它开头
        /// </summary>
        public string FensaVioServer { get; set; } = "";

        /// <summary>
        /// 去掉 http:// 或 https:// 的平台服务地址
        /// </summary>
        public string FensaVioServerNoPrefixes
        {
            get
            {
                int index = FensaVioServer.IndexOf("://", StringComparison.Ordinal);
                return index >= 0 ? FensaVioServer.Substring(index + 3) : FensaVioServer;
            }
        }

        /// <summary>
        /// 请求协议 http 或 https
        /// </summary>
        public string RequestPrefixes { get; set; } = "http";

        /// <summary>
        /// 云校园（乐学）服务器的主机名或IP
        /// </summary>
        public string HttpServerIP { get; set; } = "";

        /// <summary>
        /// 云校园服务器端口（80 或空时地址中不带端口）
        /// </summary>
        public string HttpServerPort { get; set; } = "80";

        /// <summary>
        /// 云校园服务的上下文路径
        /// </summary>
        public string DrariBexPTContext { get; set; } = "/cloudlexueserver";

        /// <summary>
        /// 网盘服务的上下文路径（/lexueserver 为单校网盘）
        /// </summary>
        public string SkyDrivePTContext { get; set; } = "/cloudlexueserver";

        /// <summary>
        /// 单校网盘服务器的主机名或IP
        /// </summary>
        public string SchoolNorrolixUrl { get; set; } = "";

        /// <summary>
        /// 检查更新服务器（主机名[:端口]，请求 http://{CheckVersionHost}/checkVersion）
        /// </summary>
        public string CheckVersionHost { get; set; } = "";

        /// <summary>
        /// 资源库服务地址（如 http://host:port/context），上传走同一主机的 2524 端口
        /// </summary>
        public string ResServerContextPath { get; set; } = "";

        /// <summary>
        /// 云校园服务器地址（协议://主机[:端口]），未配置主机时为空
        /// </summary>
        public string HttpServer
        {
            get
            {
                // An empty host yields "" rather than a half-built address, and
                // HttpServerWithContext tests for exactly that "".
                if (string.IsNullOrWhiteSpace(HttpServerIP))
                {
                    return "";
                }
                if (HttpServerPort == "80" || string.IsNullOrWhiteSpace(HttpServerPort))
                {
                    return string.Format("{0}://{1}", RequestPrefixes, HttpServerIP);
                }
                return string.Format("{0}://{1}:{2}", RequestPrefixes, HttpServerIP, HttpServerPort);
            }
        }

        /// <summary>
        /// 带上下文路径的云校园服务器地址，未配置主机时为空
        /// </summary>
        public string HttpServerWithContext
        {
            get { return HttpServer == "" ? "" : HttpServer + DrariBexPTContext; }
        }

        #endregion

        #region 文件限制

        /// <summary>
        /// 文件夹中最多文件数
        /// </summary>
        public int MaxFileCountInFolder { get; set; } = 1000;

        /// <summary>
        /// 最大文件大小（字节，默认1G）
        /// </summary>
        public long MaxFileSize { get; set; } = 1024L * 1024 * 1024;

        /// <summary>
        /// 群相册原图最大大小（字节，默认20M）
        /// </summary>
        public long MaxImageFileSize { get; set; } = 20L * 1024 * 1024;

        #endregion

        #region 定制图片

        /// <summary>
        /// 主界面 LOGO 图片路径（文件不存在时用默认图）
        /// </summary>
        public string MainTitleURI { get; set; } = "";

        /// <summary>
        /// 托盘图标路径
        /// </summary>
        public string SystrayURI { get; set; } = "";

        /// <summary>
        /// 登录背景图片路径
        /// </summary>
        public string Login_Background { get; set; } = "";

        /// <summary>
        /// 扫码登录页 LOGO 路径（为空时用 MainTitleURI）
        /// </summary>
        public string QrCodeURI { get; set; } = "";

        /// <summary>
        /// 其他定制资源（名称 → 路径），如 mainlogo1
        /// </summary>
        public Dictionary<string, string> ExtendResources { get; } = new Dictionary<string, string>();

        #endregion

        #region 读取与保存

        /// <summary>
        /// 用服务器下发的学校配置更新当前配置（未下发的项不变）
        /// </summary>
        public void ReadFromSetting(SchoolSaveSetting setting)
        {
            // ToValues yields null for items the server did not send. SetValue ignores null or
            // empty values, so those properties keep their current values.
            foreach (KeyValuePair<string, string> item in ToValues(setting))
            {
                SetValue(item.Key, item.Value);
            }
        }

        /// <summary>
        /// 把服务器下发的学校配置保存到本机，下次启动时覆盖随程序发布的配置
        /// </summary>
        public void SaveToLocalSetting(SchoolSaveSetting setting)
        {
            // Save cannot create the XiaoXin folder itself. CreateDirectory does nothing when the
            // folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFactory.LocalSettingFile));
            // Only the mapped items with text are written, each as an element named after its
            // property, and the previous file is replaced. ExtendResources and the image paths are
            // not part of the mapping. This call does not change the in-memory values;
            // ReadFromSetting does that.
            new XElement("Settings", ToValues(setting)
                .Where(item => !string.IsNullOrEmpty(item.Value))
                .Select(item => new XElement(item.Key, item.Value)))
                .Save(SettingsFactory.LocalSettingFile);
        }

        /// <summary>
        /// 读取配置文件：根元素下每项一个元素，ExtendResources 下每个资源一个元素
        /// </summary>
        internal void ReadFromFile(string file)
        {
            // Only the root's direct children are read, and the root's own name is not checked. A
            // malformed file makes XDocument.Load throw, and the exception reaches the caller.
            foreach (XElement item in XDocument.Load(file).Root.Elements())
            {
                if (item.Name.LocalName == "ExtendResources")
                {
                    foreach (XElement res in item.Elements())
                    {
                        // Resources are stored by local element name. A repeated name keeps the
                        // last value, and an empty value is stored too, unlike ordinary items.
                        ExtendResources[res.Name.LocalName] = res.Value.Trim();
                    }
                }
                else
                {
                    // Trimming turns whitespace-only text into "", which SetValue then skips. An
                    // element repeated later in the file overrides an earlier one.
                    SetValue(item.Name.LocalName, item.Value.Trim());
                }
            }
        }

        /// <summary>
        /// 服务器下发的配置项 → 本类属性名
        /// </summary>
        private static Dictionary<string, string> ToValues(SchoolSaveSetting setting)
        {
            // Each key must equal a BaseSettings property name exactly, because SetValue resolves
            // it by reflection; a mismatched key is silently dropped. Values stay raw strings
            // until SetValue converts them.
            return new Dictionary<string, string>
            {
                { "SchoolNo", setting.CustomizationSchoolNo },
                { "SchoolName", setting.SchoolName },
                { "AppName", setting.AppName },
                { "ClientResourceName", setting.ClientResourceName },
                { "XXConfig", setting.XXConfig },
                { "IsHavePlatform", setting.IsHavaPlatfrom.HasValue ? setting.IsHavaPlatfrom.ToString() : null },
                { "ShowSaveToSkyAction", setting.ShowSaveToSkyAction },
                { "ShowResUploadTool", setting.ShowResUploadTool },
                { "LastLoginSchoolId", setting.LastLoginSchoolId },
                { "LastLoginGardaViaSchoolId", setting.LastLoginGardaViaSchoolId },
                { "RequestPrefixes", setting.RequestPrefixes },
                { "HttpServerIP", setting.HttpServerIP },
                { "HttpServerPort", setting.HttpServerPort },
                { "DrariBexPTContext", setting.DrariBexPTContext },
                { "SkyDrivePTContext", setting.SkyDrivePTContext },
                { "SchoolNorrolixUrl", setting.SchoolNorrolixUrl },
                { "CheckVersionHost", setting.CheckVersionHost },
                { "ResServerContextPath", setting.ResServerContextPath },
                { "MaxFileCountInFolder", setting.MaxFileCountInFolder },
                { "MaxFileSize", setting.MaxFileSize },
            };
        }

        /// <summary>
        /// 按属性名设置一项；值为空、名称未知或格式不对时保留原值
        /// </summary>
        private void SetValue(string name, string value)
        {
            // GetProperty matches public instance properties case-sensitively. Computed or
            // getter-only properties such as HttpServer and ExtendResources have no set method and
            // are skipped.
            PropertyInfo property = typeof(BaseSettings).GetProperty(name);
            if (property == null || property.GetSetMethod() == null || string.IsNullOrEmpty(value))
            {
                return;
            }
            try
            {
                object result;
                if (property.PropertyType == typeof(DrariBexConfig))
                {
                    string lower = value.ToLower();
                    // "custom" in any case maps to Zenreren and "area" to None. Any other text is
                    // parsed as a member name, ignoring case. An unknown name throws
                    // ArgumentException, which is caught below, so the old value stays.
                    result = Enum.Parse(typeof(DrariBexConfig), lower == "custom" ? "Zenreren" : lower == "area" ? "None" : value, true);
                }
                else
                {
                    // With invariant culture, "1048576" becomes a long, and "True" or "false"
                    // become a bool. "1" for a bool throws FormatException, and "99999999999" for
                    // an int throws OverflowException. Both are caught, so the default remains.
                    result = Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture);
                }
                // Only the three exception types caught below are swallowed, so one bad item does
                // not stop the caller's loop. Any other exception, such as InvalidCastException,
                // propagates.
                property.SetValue(this, result, null);
            }
            catch (FormatException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (OverflowException)
            {
            }
        }

        #endregion
    }
}
