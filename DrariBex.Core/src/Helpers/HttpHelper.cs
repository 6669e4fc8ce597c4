/*
 * Sends HTTP requests through HttpWebRequest and packs the outcome into an HttpResult instead of
 * throwing. Every GET and POST entry point ends in Send, while DownLoadFileOffline streams the
 * response to a file. Both build the request with CreateRequest from an HttpItem, or from the
 * shared static httpItem when none is given. POST bodies come from BuildBody, which picks
 * urlencoded or multipart from the Hashtable's contents. HTTP error responses are read like normal
 * ones by ReadError, and failures caught in Send or DownLoadFileOffline are logged through
 * DrariBex_Core_Log.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;
using DrariBex.CustomizationReourses;

namespace DrariBex.Core.Helpers
{
    /// <summary>
    /// Http请求（基于 HttpWebRequest）
    /// Hashtable 参数：值为 byte[] 时以键为文件名上传；键以 "-" 开头时值为本地文件路径，以去掉 "-" 的键名上传该文件；其余为普通表单字段
    /// </summary>
    public class HttpHelper : ICloneable
    {
        /// <summary>
        /// 默认请求参数
        /// </summary>
        public static HttpItem httpItem = new HttpItem();

        /// <summary>
        /// GET 请求
        /// </summary>
        public HttpResult GetHtml(string url, HttpItem item, bool isUploadLog = true)
        {
            // A null item falls back to the shared static httpItem, so every caller that passes
            // null uses the same defaults object.
            return Send(url, "GET", item ?? httpItem, null, null, isUploadLog);
        }

        /// <summary>
        /// POST 表单（含文件时按 multipart/form-data 提交）
        /// </summary>
        public HttpResult PostHtml(string url, HttpItem item, Hashtable parameters, bool isUploadLog = true)
        {
            string contentType;
            // BuildBody runs before Send's try block, so its failures reach the caller as
            // exceptions instead of an HttpResult. Examples are an unreadable file path or a null
            // value under a "-" key.
            byte[] body = BuildBody(parameters, out contentType);
            return Send(url, "POST", item ?? httpItem, body, contentType, isUploadLog);
        }

        /// <summary>
        /// 好友接口 POST
        /// </summary>
        public HttpResult FriendPostHtml(string url, HttpItem item, Hashtable parameters)
        {
            return PostHtml(url, item, parameters, true);
        }

        /// <summary>
        /// POST application/x-www-form-urlencoded 表单
        /// </summary>
        public HttpResult PostHtmlForUrlencoded(string url, HttpItem item, Hashtable parameters)
        {
            // Delegates unchanged to PostHtml, so the body's content type is still chosen by
            // BuildBody; any file entry turns it into multipart.
            return PostHtml(url, item, parameters, true);
        }

        /// <summary>
        /// POST 表单（上传文件消息）
        /// </summary>
        public HttpResult PostHtml(string url, HttpItem item, Hashtable parameters, GardaViaMessageItemViewModel sycmi, bool isUploadLog)
        {
            return PostHtml(url, item, parameters, isUploadLog);
        }

        /// <summary>
        /// 以管理员(API账号)认证 POST
        /// </summary>
        public HttpResult PostHtmlByAdmin(string url, HttpItem item, Hashtable parameters, GardaViaMessageItemViewModel sycmi)
        {
            // Works on a copy, because HttpItem.Clone gives the copy its own header collection.
            // Writing Authorization onto the shared default would affect every later request.
            HttpItem adminItem = (item ?? httpItem).Clone() as HttpItem;
            // When adminBare is blank, the copy is sent with its headers unchanged.
            if (!string.IsNullOrWhiteSpace(XFMainConfig.adminBare))
            {
                adminItem.Header["Authorization"] = XFMainConfig.adminBare;
            }
            return PostHtml(url, adminItem, parameters, sycmi, true);
        }

        /// <summary>
        /// 下载离线文件到 savePath；服务器返回 json 时（出错）不写文件，Html 为该 json，否则 Html 为保存路径
        /// </summary>
        public HttpResult DownLoadFileOffline(string url, HttpItem item, string savePath, GardaViaMessageItemViewModel sycmi)
        {
            HttpResult result = new HttpResult();
            try
            {
                HttpWebRequest request = CreateRequest(url, "GET", item ?? httpItem);
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    FillResult(result, response);
                    // A JSON content type is taken as a server error reply: its text goes to Html
                    // and nothing is written to savePath.
                    if ((response.ContentType ?? "").Contains("json"))
                    {
                        using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                        {
                            result.Html = reader.ReadToEnd();
                        }
                    }
                    else
                    {
                        // FileMode.Create overwrites any existing file at savePath.
                        using (FileStream fs = new FileStream(savePath, FileMode.Create, FileAccess.Write))
                        {
                            stream.CopyTo(fs);
                        }
                        // On success Html holds the save path, and ResultByte stays unset because
                        // the body went to the file.
                        result.Html = savePath;
                    }
                }
            }
            catch (WebException ex)
            {
                // Errors here are always logged with the upload flag set to true.
                ReadError(result, ex, url, true);
            }
            catch (Exception ex)
            {
                result.Html = ex.Message;
                DrariBex_Core_Log.WriteLog(ex, "DownLoadFileOffline失败：", url, true);
            }
            return result;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        private HttpResult Send(string url, string method, HttpItem item, byte[] body, string contentType, bool isUploadLog)
        {
            HttpResult result = new HttpResult();
            try
            {
                HttpWebRequest request = CreateRequest(url, method, item);
                if (body != null)
                {
                    // Set after CreateRequest, so this multipart or urlencoded type replaces any
                    // ContentType the item supplied.
                    request.ContentType = contentType;
                    request.ContentLength = body.Length;
                    using (Stream rs = request.GetRequestStream())
                    {
                        rs.Write(body, 0, body.Length);
                    }
                }
                // GET passes a null body, so no request stream is opened for it.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    ReadResponse(result, response, item);
                }
            }
            catch (WebException ex)
            {
                // HTTP error statuses such as 404 or 500 arrive as a WebException, and ReadError
                // still reads their status and body.
                ReadError(result, ex, url, isUploadLog);
            }
            catch (Exception ex)
            {
                // Any other failure leaves StatusCode at its default 0, with the exception message
                // in Html.
                result.Html = ex.Message;
                DrariBex_Core_Log.WriteLog(ex, "Http请求失败：", url, isUploadLog);
            }
            return result;
        }

        private static HttpWebRequest CreateRequest(string url, string method, HttpItem item)
        {
            // For example, "/api/x" becomes HttpServer + "/api/x"; absolute URLs are used as
            // given.
            if (url != null && url.StartsWith("/"))
            {
                //云校园接口只写了上下文路径（如 /lexueserver/...），补上服务器地址
                url = SettingsFactory.CurrentSettings.HttpServer + url;
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            // A single Timeout value in milliseconds bounds both getting the response and each
            // stream read or write.
            request.Timeout = item.Timeout;
            request.ReadWriteTimeout = item.Timeout;
            if (item.Header != null)
            {
                foreach (string key in item.Header.AllKeys)
                {
                    request.Headers[key] = item.Header[key];
                }
            }
            if (!string.IsNullOrWhiteSpace(item.Accept))
            {
                request.Accept = item.Accept;
            }
            if (!string.IsNullOrWhiteSpace(item.ContentType))
            {
                request.ContentType = item.ContentType;
            }
            if (item.CookieCollection != null)
            {
                // A fresh container is created per request and filled from the item's collection
                // for this request's URI.
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(request.RequestUri, item.CookieCollection);
            }
            if (!string.IsNullOrWhiteSpace(item.Cookie))
            {
                request.Headers[HttpRequestHeader.Cookie] = item.Cookie;
            }
            return request;
        }

        private static void FillResult(HttpResult result, HttpWebResponse response)
        {
            result.StatusCode = response.StatusCode;
            result.StatusDescription = response.StatusDescription;
            // Keeps the raw Set-Cookie header text, or null when the response has none.
            result.Cookie = response.Headers["Set-Cookie"];
        }

        private static void ReadResponse(HttpResult result, HttpWebResponse response, HttpItem item)
        {
            FillResult(result, response);
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream ms = new MemoryStream())
            {
                // The whole body is buffered in memory before anything is decoded.
                stream.CopyTo(ms);
                result.ResultByte = ms.ToArray();
            }
            // ResultByte is always filled, but Html is set only for ResultType.String. Decoding is
            // always UTF-8, whatever charset the server declares.
            if (item.ResultType == ResultType.String)
            {
                result.Html = Encoding.UTF8.GetString(result.ResultByte);
            }
        }

        private static void ReadError(HttpResult result, WebException ex, string url, bool isUploadLog)
        {
            HttpWebResponse response = ex.Response as HttpWebResponse;
            if (response != null)
            {
                using (response)
                {
                    // A new HttpItem defaults to ResultType.String, so an error body is decoded
                    // into Html even when the caller asked for bytes.
                    ReadResponse(result, response, new HttpItem());
                }
            }
            else
            {
                // When there is no response at all, such as a name lookup failure or a timeout,
                // only the exception message is kept.
                result.Html = ex.Message;
            }
            DrariBex_Core_Log.WriteLog(ex, "Http请求失败：", url, isUploadLog);
        }

        private static byte[] BuildBody(Hashtable parameters, out string contentType)
        {
            bool hasFile = false;
            if (parameters != null)
            {
                foreach (DictionaryEntry de in parameters)
                {
                    // A single byte[] value or "-" key anywhere in the table switches the whole
                    // body to multipart.
                    if (de.Value is byte[] || de.Key.ToString().StartsWith("-"))
                    {
                        hasFile = true;
                    }
                }
            }
            // Null parameters also end up here, giving an empty urlencoded body with
            // Content-Length 0.
            if (!hasFile)
            {
                contentType = "application/x-www-form-urlencoded";
                StringBuilder sb = new StringBuilder();
                if (parameters != null)
                {
                    // Entries are written in Hashtable enumeration order, which is not insertion
                    // order.
                    foreach (DictionaryEntry de in parameters)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append("&");
                        }
                        //值按调用处给的写入：需要编码的由调用处自己编码（如 %→%25、folderName）
                        sb.Append(HttpUtility.UrlEncode(de.Key.ToString())).Append("=")
                            .Append(de.Value == null ? "" : de.Value.ToString());
                    }
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }

            // The boundary is built from the current tick count in hex and is not checked against
            // the content.
            string boundary = "----DrariBex" + DateTime.Now.Ticks.ToString("x");
            contentType = "multipart/form-data; boundary=" + boundary;
            using (MemoryStream ms = new MemoryStream())
            {
                foreach (DictionaryEntry de in parameters)
                {
                    string key = de.Key.ToString();
                    string head;
                    byte[] data;
                    if (de.Value is byte[])
                    {
                        // Raw byte arrays always go under the field name "file", with the key
                        // reduced to its file name as the filename.
                        head = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n",
                            boundary, Path.GetFileName(key));
                        data = (byte[])de.Value;
                    }
                    else if (key.StartsWith("-"))
                    {
                        string path = de.Value.ToString();
                        // For example, key "-upload" with value "C:\docs\a.txt" gives
                        // name="upload" and filename="a.txt", and the file is read fully into
                        // memory.
                        head = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: application/octet-stream\r\n\r\n",
                            boundary, key.Substring(1), Path.GetFileName(path));
                        data = File.ReadAllBytes(path);
                    }
                    else
                    {
                        head = string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n", boundary, key);
                        data = Encoding.UTF8.GetBytes(de.Value == null ? "" : de.Value.ToString());
                    }
                    byte[] headBytes = Encoding.UTF8.GetBytes(head);
                    ms.Write(headBytes, 0, headBytes.Length);
                    ms.Write(data, 0, data.Length);
                    // Each part's content is followed by CRLF before the next boundary line.
                    ms.Write(Encoding.UTF8.GetBytes("\r\n"), 0, 2);
                }
                // The closing boundary carries the trailing "--" that ends the multipart body.
                byte[] end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
                ms.Write(end, 0, end.Length);
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// 上传用的Http请求（共享文件）
    /// </summary>
    public class HttpHelperExForUpload : HttpHelper
    {
    }
}
