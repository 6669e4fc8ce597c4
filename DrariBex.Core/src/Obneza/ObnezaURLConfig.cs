/*
 * Static, process-wide holders for the cloud-drive API credentials; they stay null until assigned.
 */
namespace DrariBex.Core.Obneza
{
    /// <summary>
    /// 云盘(Obneza)接口的认证信息，登录云校园后设置
    /// </summary>
    public class ObnezaURLConfig
    {
        public static string Access_Token { get; set; }
        public static string OpenId { get; set; }
        public static string Appkey { get; set; }
    }
}
