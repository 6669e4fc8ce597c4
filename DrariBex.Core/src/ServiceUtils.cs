/*
 * Static helpers that read the machine's MAC address, hash a string with MD5, and open web
 * addresses. Each open and enter method builds its address with GetBrowseByUrl, which passes title
 * and url as a two-element array to getAuthenticationSecurity. The result then goes to
 * defaultOpenBrowse, which starts it with Process.Start and logs failures instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using DrariBex.CustomizationReourses;

namespace DrariBex.Core
{
    /// <summary>
    /// 常用服务：本机MAC、MD5、用浏览器打开网址
    /// </summary>
    public class ServiceUtils
    {
        /// <summary>
        /// 服务器时间与本机时间之差（登录后重置）
        /// </summary>
        public static long systemTime = 0;

        /// <summary>
        /// 本机第一块在用网卡的MAC地址
        /// </summary>
        public static string GetMAC()
        {
            try
            {
                // Takes interfaces that are up and not loopback, and picks the first, in the order
                // the system lists them, that has a non-empty physical address.
                NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .FirstOrDefault(n => n.GetPhysicalAddress().GetAddressBytes().Length > 0);
                // Bytes are written as two uppercase hex digits joined by hyphens, such as
                // "00-1A-2B-3C-4D-5E". The result is "" when no interface qualifies.
                return nic == null ? "" : string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetMAC失败");
                return "";
            }
        }

        /// <summary>
        /// 字符串的MD5（32位小写）
        /// </summary>
        public static string GetMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                // A null input is hashed as an empty string. The text is encoded as UTF-8 before
                // hashing.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? ""));
                // Each of the 16 hash bytes becomes two lowercase hex digits, giving 32
                // characters.
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// 带认证的访问地址（param[0] 标题，param[1] 网址）
        /// </summary>
        public static string getAuthenticationSecurity(string[] param)
        {
            // Returns the second element, or "" when the array is null or has fewer than two
            // items.
            return param != null && param.Length > 1 ? param[1] : "";
        }

        /// <summary>
        /// 内嵌浏览器打开的地址
        /// </summary>
        public static string GetBrowseByUrl(string url, string title)
        {
            // The title goes first and the url second, so the url is what comes back.
            return getAuthenticationSecurity(new string[] { title, url });
        }

        /// <summary>
        /// 用默认浏览器打开
        /// </summary>
        public static void defaultOpenBrowse(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "打开网址失败：", url);
            }
        }

        public static void openBrowseByUrl(string url, string title, bool isApp)
        {
            defaultOpenBrowse(GetBrowseByUrl(url, title));
        }

        public static void openBrowseByUrlApp(string url, string appName)
        {
            defaultOpenBrowse(GetBrowseByUrl(url, appName));
        }

        public static void OpenCenterBrowseByUrlApp(string url, string appName, bool isApp)
        {
            defaultOpenBrowse(GetBrowseByUrl(url, appName));
        }

        /// <summary>
        /// 打开资源服务器的网址：url 是以“/”开头的路径，接在 contextPath 的主机之后
        /// </summary>
        public static void openBrowseByUrlUseContext(string url, string title, string contextPath)
        {
            defaultOpenBrowse(GetBrowseByUrl(new Uri(new Uri(contextPath), url).AbsoluteUri, title));
        }

        /// <summary>
        /// 进入数字校园
        /// </summary>
        public static void enterDigitalCampus()
        {
            defaultOpenBrowse(GetBrowseByUrl(SettingsFactory.CurrentSettings.HttpServerWithContext, "数字校园"));
        }

        /// <summary>
        /// 进入互动空间
        /// </summary>
        public static void EnterLorsarenCampus()
        {
            defaultOpenBrowse(GetBrowseByUrl(SettingsFactory.CurrentSettings.FensaVioServer, "互动空间"));
        }
    }
}
