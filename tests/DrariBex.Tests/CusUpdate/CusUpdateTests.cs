/*
 * Tests the update client's two version checks against a one-shot loopback HttpListener. For the
 * common check it verifies the query string and download URL; for the Zenreren check, the version
 * comparison and the handling of a server error. Serve stores the query of the single request it
 * answers in a field, which each test reads only after the proxy call has returned.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DrariBex.CusUpdate;
using Xunit;

namespace DrariBex.Tests.CusUpdate
{
    public class CusUpdateTests
    {
        /// <summary>
        /// Written by the listener task and read by the test after the synchronous proxy call
        /// returns.
        /// </summary>
        string query;

        /// <summary>
        /// 在127.0.0.1上起一个HttpListener, 应答一次请求并记下其query
        /// </summary>
        HttpListener Serve(int status, string body, out string url)
        {
            // Binding a TcpListener to port 0 and stopping it finds a port that is free at that
            // moment for HttpListener to take.
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            url = "http://127.0.0.1:" + port + "/check";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Answers exactly one request; a second request to the same listener gets no reply.
            Task.Run(() =>
            {
                HttpListenerContext ctx = listener.GetContext();
                query = ctx.Request.Url.Query;
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentLength64 = bytes.Length;
                // ContentLength64 is set before Close so the client receives the exact body
                // length.
                ctx.Response.Close(bytes, true);
            });
            return listener;
        }

        /// <summary>
        /// Serves a reply with serverVersion and force true, asserts that the call succeeded, and
        /// returns whether an update is reported for clientVersion.
        /// </summary>
        bool Zenreren(string clientVersion, string serverVersion, out string updateUrl)
        {
            string url;
            using (Serve(200, "{\"version\":\"" + serverVersion + "\",\"force\":true,\"url\":\"http://127.0.0.1/u.rar\",\"info\":\"x\"}", out url))
            {
                bool bUpdate, bforce;
                string strVersion, strInfo;
                Assert.True(new HttpProxy(new HttpItem()).GetZenrerenUpdateFlag(url, clientVersion,
                    out bUpdate, out bforce, out updateUrl, out strVersion, out strInfo));
                return bUpdate;
            }
        }

        [Fact]
        public void CommonUpdateFlag_NewerVersionGivesDownloadUrl()
        {
            string url;
            bool bUpdate, bforce;
            string strUpdateUrl, strVersion, strInfo;
            using (Serve(200, "{\"upgrade\":true,\"force\":false,\"url\":\"http://127.0.0.1/u.rar\",\"version\":\"3.1\",\"info\":\"修复\"}", out url))
            {
                // This HttpProxy is built with null, unlike the Zenreren helper, which passes a
                // new HttpItem.
                Assert.True(new HttpProxy(null).GetCommonUpdateFlag(url, "3.0", "im.school", "42",
                    out bUpdate, out bforce, out strUpdateUrl, out strVersion, out strInfo));
            }
            Assert.True(bUpdate);
            Assert.Equal("http://127.0.0.1/u.rar", strUpdateUrl);
            // The query carries version, a fixed client name, domain, a fixed type and schoolid,
            // in that order.
            Assert.Equal("?version=3.0&client=draribex&domain=im.school&type=windows&schoolid=42", query);
        }

        [Fact]
        public void ZenrerenUpdateFlag_SameVersionGivesNone()
        {
            string updateUrl;
            Assert.False(Zenreren("2.3.5", "2.3.5", out updateUrl));
        }

        [Fact]
        public void CompareVersion_DottedVersionsOfDifferentLengths()
        {
            string updateUrl;
            // With an equal prefix the longer version is newer: 2.3 against 2.3.1 reports an
            // update, and the reverse does not.
            Assert.True(Zenreren("2.3", "2.3.1", out updateUrl));
            Assert.Equal("http://127.0.0.1/u.rar", updateUrl);
            Assert.False(Zenreren("2.3.1", "2.3", out updateUrl));
        }

        [Fact]
        public void CompareVersion_ComparesPartsAsNumbers()
        {
            string updateUrl;
            // Parts are compared as numbers, so 10 beats 9; compared as text, 2.9 would look newer
            // than 2.10.
            Assert.True(Zenreren("2.9", "2.10", out updateUrl));
            Assert.False(Zenreren("2.10", "2.9", out updateUrl));
        }

        [Fact]
        public void UpdateFlag_ServerErrorReturnsFalse()
        {
            string url;
            bool bUpdate, bforce;
            string strUpdateUrl, strVersion, strInfo;
            using (Serve(500, "error", out url))
            {
                // A 500 reply makes the call return false and leaves bUpdate false.
                Assert.False(new HttpProxy(null).GetZenrerenUpdateFlag(url, "1.0",
                    out bUpdate, out bforce, out strUpdateUrl, out strVersion, out strInfo));
            }
            Assert.False(bUpdate);
        }
    }
}
