/*
 * Checks link-preview parsing against a one-off HttpListener on a free loopback port. A page with
 * a title, description and icon yields those three fields, and a port with nothing listening
 * yields null.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DrariBex.Contacts.HTMLParse;
using Xunit;

namespace DrariBex.Tests.Contacts
{
    public class HtmlParseTests
    {
        [Fact]
        public void SharedLink_GivesThePageTitleDescriptionAndIcon()
        {
            // Binding to port 0 lets the OS pick a free port. The probe is stopped so the
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/page";
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                new Thread(() =>
                {
                    // Exactly two requests are served: the warm-up download and the parse.
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext ctx = listener.GetContext();
                        byte[] body = Encoding.UTF8.GetBytes("<html><head><title>校园通知</title><meta name=\"description\" content=\"明天&amp;后天放假\">"
                            + "<link rel=\"shortcut icon\" href=\"/fav.ico\"></head><body><img src=\"a.png\">正文</body></html>");
                        ctx.Response.ContentType = "text/html; charset=utf-8";
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                }) { IsBackground = true }.Start();
                //先取一次：解析限时2秒，首个请求在繁忙的机器上可能超时
                new WebClient().DownloadData(url);

                ParseResult result = HtmlParse.ParseHtml(url);

                Assert.Equal("校园通知", result.Title);
                // The &amp; entity in the meta content comes back decoded.
                Assert.Equal("明天&后天放假", result.Description);
                // The shortcut icon is chosen over the body image, and the expected URL is the
                // page URL with the href appended.
                Assert.Equal(url + "/fav.ico", result.ImgUrl);
            }
        }

        [Fact]
        public void UnreachablePage_GivesNoPreview()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // The freed port has no listener, so the fetch fails and no result object is returned.
            Assert.Null(HtmlParse.ParseHtml("http://127.0.0.1:" + port + "/none"));
        }
    }
}
