using System.Net;

namespace DrariBex.Core.Helpers
{
    /// <summary>
    /// Http返回结果
    /// </summary>
    public class HttpResult
    {
        /// <summary>
        /// 返回的文本（出错时为错误信息）
        /// </summary>
        public string Html { get; set; }

        /// <summary>
        /// 返回的字节（ResultType.Byte 时）
        /// </summary>
        public byte[] ResultByte { get; set; }

        /// <summary>
        /// 状态码（连接失败时为 0）
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// 状态说明
        /// </summary>
        public string StatusDescription { get; set; }

        /// <summary>
        /// 服务器返回的Cookie
        /// </summary>
        public string Cookie { get; set; }
    }
}
