using System;
using System.Net;

namespace DrariBex.Core.Helpers
{
    /// <summary>
    /// Http请求参数（请求头、Cookie、超时、返回类型）
    /// </summary>
    public class HttpItem : ICloneable
    {
        /// <summary>
        /// 请求地址
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// 请求方式（GetHtml 用 GET，PostHtml 用 POST）
        /// </summary>
        public string Method { get; set; } = "GET";

        /// <summary>
        /// 附加的请求头
        /// </summary>
        public WebHeaderCollection Header { get; set; } = new WebHeaderCollection();

        /// <summary>
        /// 请求内容类型
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// 可接受的返回类型
        /// </summary>
        public string Accept { get; set; }

        /// <summary>
        /// 超时（毫秒）
        /// </summary>
        public int Timeout { get; set; } = 100000;

        /// <summary>
        /// 字符串形式的Cookie
        /// </summary>
        public string Cookie { get; set; }

        /// <summary>
        /// Cookie集合
        /// </summary>
        public CookieCollection CookieCollection { get; set; }

        /// <summary>
        /// 返回结果的形式
        /// </summary>
        public ResultType ResultType { get; set; } = ResultType.String;

        /// <summary>
        /// 复制（请求头单独复制，修改副本不影响原来的）
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone shares every reference, CookieCollection included. Only Header is
            // replaced below.
            HttpItem item = (HttpItem)MemberwiseClone();
            item.Header = new WebHeaderCollection();
            if (Header != null)
            {
                // Copies the existing headers, so adding or changing headers on the clone leaves
                // the original untouched.
                item.Header.Add(Header);
            }
            return item;
        }
    }
}
