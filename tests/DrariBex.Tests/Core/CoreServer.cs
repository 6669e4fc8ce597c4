/*
 * Provides a one-shot HTTP server for proxy tests. Creating it points the platform and cloud
 * settings at a fresh loopback port, and a background task answers the first request with the
 * given status and body. The request's raw URL, Authorization header and body are stored for the
 * assertions.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DrariBex.CustomizationReourses;

namespace DrariBex.Tests.Core
{
    /// <summary>
    /// 在127.0.0.1上应答一次请求的HttpListener；平台与云校园地址都指向它
    /// </summary>
    sealed class CoreServer : IDisposable
    {
        /// <summary>
        /// Listen runs at field initialisation, so the settings are redirected before the
        /// constructor starts the task.
        /// </summary>
        readonly HttpListener listener = Listen();
        public string RawUrl, Authorization, Body;

        public CoreServer(int status, string reply)
        {
            Task.Run(() =>
            {
                // Only one request is taken, so a second call to this server gets no answer.
                HttpListenerContext ctx = listener.GetContext();
                RawUrl = ctx.Request.RawUrl;
                Authorization = ctx.Request.Headers["Authorization"];
                Body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                // The fields are filled before the reply is sent, so once the client has its
                // response they can be read.
                ctx.Response.StatusCode = status;
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.Close(bytes, true);
            });
        }

        /// <summary>
        /// 在127.0.0.1的空闲端口上起HttpListener，平台与云校园地址都指向它
        /// </summary>
        public static HttpListener Listen()
        {
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            // Both the platform and cloud addresses point here, so calls to either one reach this
            // listener.
            SettingsFactory.CurrentSettings.FensaVioServer = "http://127.0.0.1:" + port;
            SettingsFactory.CurrentSettings.HttpServerIP = "127.0.0.1";
            SettingsFactory.CurrentSettings.HttpServerPort = port.ToString();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            return listener;
        }

        public void Dispose()
        {
            // Closing stops the listener and frees the port.
            listener.Close();
        }
    }
}
