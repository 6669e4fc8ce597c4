/*
 * Runs a loopback HTTP listener on a background task that keeps answering requests until Dispose
 * closes it, so a test can serve several requests and inspect each afterwards. The dictionary
 * constructor strips the query and answers with the first value whose key ends the path, or with
 * an empty body when no key matches. Requests and Bodies are appended under one lock in the same
 * step, so an index refers to the same request in both lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace DrariBex.Tests.Core
{
    /// <summary>
    /// 在127.0.0.1上应答多次请求的平台（平台与云校园地址都指向它）：STS 请求答 OSS 配置（OSS 替身存入 OssRoot），
    /// 其余按 reply(请求地址) 应答（byte[] 原样，其余按 UTF-8 文本）；记下每次请求的地址与解码后的正文，及原始正文
    /// </summary>
    sealed class RouteServer : IDisposable
    {
        readonly HttpListener listener = CoreServer.Listen();
        public readonly List<string> Requests = new List<string>();
        public readonly List<byte[]> Bodies = new List<byte[]>();
        public readonly string OssRoot = Path.Combine(Path.GetTempPath(), "platform_oss_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// 按请求路径的结尾应答
        /// </summary>
        public RouteServer(Dictionary<string, string> replies)
            : this(url => replies.Where(p => url.Split('?')[0].EndsWith(p.Key)).Select(p => p.Value).FirstOrDefault() ?? "")
        {
        }

        public RouteServer(Func<string, object> reply)
        {
            // Points the environment variable at OssRoot before any request is served, so code
            // that reads it during the test finds a folder unique to this instance.
            Environment.SetEnvironmentVariable("ALIYUN_OSS_LOCAL_ROOT", OssRoot);
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    try
                    {
                        // GetContext blocks until a request arrives; once Dispose closes the
                        // listener it throws, and the task ends.
                        ctx = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    MemoryStream body = new MemoryStream();
                    ctx.Request.InputStream.CopyTo(body);
                    // STS requests get a fixed reply with bucket, endpoint and duration whatever
                    // reply would return; every other request is passed to reply with its raw URL,
                    // query included.
                    object answer = ctx.Request.RawUrl.Contains("/ossAuth/getStsInfo")
                        ? "{\"success\":true,\"data\":{\"bucket\":\"b1\",\"endpoint\":\"oss.local\",\"durationMillisecond\":3600000}}"
                        : reply(ctx.Request.RawUrl);
                    lock (Requests)
                    {
                        // Each entry is the raw URL, a space and the URL-decoded UTF-8 body, so a
                        // body userId=11%2C12 is logged as userId=11,12.
                        Requests.Add(ctx.Request.RawUrl + " " + HttpUtility.UrlDecode(Encoding.UTF8.GetString(body.ToArray())));
                        Bodies.Add(body.ToArray());
                    }
                    // A byte[] answer is sent unchanged; any other object is sent as the UTF-8
                    // bytes of its ToString.
                    ctx.Response.Close(answer as byte[] ?? Encoding.UTF8.GetBytes(answer.ToString()), true);
                }
            });
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
