using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DrariBex.CustomizationReourses;

namespace DrariBex.Tests.Core
{
    /// <summary>
    /// 在127.0.0.1上按请求路径的结尾应答的HttpListener（应答多次，记下每次的地址与解码后的正文）；平台与云校园地址都指向它
    /// </summary>
    sealed class RouteServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly List<string> Requests = new List<string>();

        public RouteServer(Dictionary<string, string> replies)
        {
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            SettingsFactory.CurrentSettings.FensaVioServer = "http://127.0.0.1:" + port;
            SettingsFactory.CurrentSettings.HttpServerIP = "127.0.0.1";
            SettingsFactory.CurrentSettings.HttpServerPort = port.ToString();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    try
                    {
                        ctx = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    string body = Uri.UnescapeDataString(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd());
                    lock (Requests)
                    {
                        Requests.Add(ctx.Request.RawUrl + " " + body);
                    }
                    string reply = replies.Where(p => ctx.Request.Url.AbsolutePath.EndsWith(p.Key)).Select(p => p.Value).FirstOrDefault() ?? "";
                    ctx.Response.Close(Encoding.UTF8.GetBytes(reply), false);
                }
            });
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
