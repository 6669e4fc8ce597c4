/*
 * Checks the client's update decision by calling the proxy's update-flag query against a local
 * CoreServer that sends a fixed version reply, then asserting which server versions count as newer
 * than the client's. HasNewVersion makes the request and checks the URL, and the two facts feed it
 * version pairs.
 */
using System;
using System.Text;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.Helpers;
using DrariBex.Tests.Core;
using Xunit;

namespace DrariBex.Tests.Login
{
    /// <summary>
    /// UpdataManager.StartUpUpdateApp 的线程体引用 System.Windows.Application，Mono 下无法编译执行；
    /// 这里按它的做法（同样的请求头、本地版本、学校id）调用它所依赖的版本判断
    /// </summary>
    [Collection("Core")]
    public class LoginTests
    {
        /// <summary>
        /// Sends the same headers the update thread uses and serves a reply whose version is
        /// serverVersion with force true. It asserts that the call succeeded and hit the
        /// schoolId=s1 config path, then returns the proxy's hasNewVersion.
        /// </summary>
        bool HasNewVersion(string clientVersion, string serverVersion)
        {
            HttpItem reqHeader = new HttpItem();
            reqHeader.Header["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("<username>:<password>"));
            reqHeader.ContentType = @"application/x-www-form-urlencoded";
            reqHeader.Accept = "application/json";
            bool hasNewVersion, forceUpdate;
            string versionDesc, downUrl, downUser;
            using (CoreServer server = new CoreServer(200, "{\"version\":\"" + serverVersion + "\",\"force\":true,\"url\":\"http://127.0.0.1/u.rar\",\"info\":\"x\"}"))
            {
                Assert.True(new FensaVioProxy(reqHeader).GetZenrerenUpdateFlag(clientVersion, "s1",
                    out hasNewVersion, out forceUpdate, out versionDesc, out downUrl, out downUser));
                // The school id passed in ("s1") must come back as the schoolId query of the
                // version-config path.
                Assert.Equal("/services/lexin/config/pc-xfnormal-version?schoolId=s1", server.RawUrl);
            }
            // force:true in the reply must reach forceUpdate whatever the versions are.
            Assert.True(forceUpdate);
            return hasNewVersion;
        }

        [Fact]
        public void UpdateCheck_ComparesVersionToDecideUpdate()
        {
            Assert.True(HasNewVersion("2.3.5", "2.3.6"));
            Assert.False(HasNewVersion("2.3.5", "2.3.5"));
            Assert.False(HasNewVersion("2.3.5", "2.3.4"));
        }

        [Fact]
        public void UpdateCheck_ComparesVersionPartsAsNumbers()
        {
            // In a text comparison "10" sorts before "9", so passing these shows that each
            // dot-separated part is compared as a number.
            Assert.True(HasNewVersion("2.3.9", "2.3.10"));
            Assert.False(HasNewVersion("2.3.10", "2.3.9"));
        }
    }
}
