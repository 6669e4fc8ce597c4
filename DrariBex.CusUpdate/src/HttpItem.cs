/*
 * Holds the settings for one HTTP request, which HttpHelper.GetHtml reads when it builds the
 * request.
 */
using System;
using System.Net;
using DrariBex.CusUpdate.Helpers;

namespace DrariBex.CusUpdate
{
    /// <summary>
    /// Http请求参数
    /// </summary>
    public class HttpItem : ICloneable
    {
        private WebHeaderCollection header = new WebHeaderCollection();

        /// <summary>
        /// 请求头
        /// </summary>
        public WebHeaderCollection Header
        {
            get { return header; }
        }

        /// <summary>
        /// 请求返回类型Content-Type
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// 请求标头值Accept
        /// </summary>
        public string Accept { get; set; }

        /// <summary>
        /// 返回数据类型
        /// </summary>
        public ResultType ResultType { get; set; }

        /// <summary>
        /// MemberwiseClone is shallow: a clone shares the same WebHeaderCollection, so adding a
        /// header through the clone also adds it to the original, for example HttpHelper.httpItem.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
