/*
 * Performs a synchronous HTTP GET using the content type, Accept value and extra headers from an
 * HttpItem, and returns the response body read as UTF-8 in HttpResult.Html. The static httpItem
 * holds one shared default set of parameters. ResultType offers only the String option.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace DrariBex.CusUpdate.Helpers
{
    /// <summary>
    /// 结果返回类型
    /// </summary>
    public enum ResultType
    {
        String//结果按照字符串形式返回
    }

    /// <summary>
    /// Http返回结果
    /// </summary>
    public class HttpResult
    {
        /// <summary>
        /// 返回的String类型数据
        /// </summary>
        public string Html { get; set; }
    }

    /// <summary>
    /// Http连接操作帮助类
    /// </summary>
    public class HttpHelper
    {
        /// <summary>
        /// 默认请求参数
        /// </summary>
        public static HttpItem httpItem = new HttpItem();

        /// <summary>
        /// 以GET方式请求url, 返回结果
        /// </summary>
        public HttpResult GetHtml(string strUrl, HttpItem item)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strUrl);
            request.Method = "GET";
            request.ContentType = item.ContentType;
            request.Accept = item.Accept;
            // Every header in item.Header is copied onto the request, so item must not be null.
            foreach (string key in item.Header.AllKeys)
            {
                request.Headers[key] = item.Header[key];
            }
            HttpResult result = new HttpResult();
            // GetResponse throws WebException on network failures and error status codes; nothing
            // here catches it, so callers must.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                result.Html = reader.ReadToEnd();
            }
            return result;
        }
    }
}
