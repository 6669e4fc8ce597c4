using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using DrariBex.CustomizationReourses;

namespace DrariBex.Tests.Contacts
{
    /// <summary>
    /// 在127.0.0.1上应答多次请求的平台（FensaVioServer 指向它）：STS 请求答 OSS 配置（OSS 替身存入临时文件夹），
    /// 其余按 reply(请求地址) 应答（byte[] 原样，其余按 UTF-8 文本）；记下每次请求的地址和内容
    /// </summary>
    sealed class PlatformServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly List<string> Requests = new List<string>();
        public readonly List<byte[]> Bodies = new List<byte[]>();
        public readonly string OssRoot = Path.Combine(Path.GetTempPath(), "platform_oss_" + Guid.NewGuid().ToString("N"));

        public PlatformServer(Func<string, object> reply)
        {
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            SettingsFactory.CurrentSettings.FensaVioServer = "http://127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("ALIYUN_OSS_LOCAL_ROOT", OssRoot);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    MemoryStream body = new MemoryStream();
                    ctx.Request.InputStream.CopyTo(body);
                    object answer = ctx.Request.RawUrl.Contains("/ossAuth/getStsInfo")
                        ? "{\"success\":true,\"data\":{\"bucket\":\"b1\",\"endpoint\":\"oss.local\",\"durationMillisecond\":3600000}}"
                        : reply(ctx.Request.RawUrl);
                    lock (Requests)
                    {
                        Requests.Add(ctx.Request.RawUrl + " " + HttpUtility.UrlDecode(Encoding.UTF8.GetString(body.ToArray())));
                        Bodies.Add(body.ToArray());
                    }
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
