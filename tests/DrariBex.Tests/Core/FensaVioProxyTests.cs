/*
 * Tests FensaVioProxy calls one at a time against a CoreServer, checking the URL, header or body
 * the proxy sent and how it reads the reply. The login cases cover basic auth, the encrypted user
 * path, server errors, empty replies and JSON escaping. The remaining tests cover school settings,
 * chat days, group members (which are also kept in the local database), cloud drive files, and the
 * round trip of XFCryptUtil.
 */
using System;
using System.Text;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Helper;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using Xunit;

namespace DrariBex.Tests.Core
{
    [Collection("Core")]
    public class FensaVioProxyTests
    {
        /// <summary>
        /// Disposes the server once the login returns, so each login test uses its own single-use
        /// listener.
        /// </summary>
        static bool Login(CoreServer server, out GardaViaLoginData data, out string errorTip, out string encrypted)
        {
            using (server)
            {
                return new FensaVioProxy().Login("zhang", "pw1", out data, out errorTip, out encrypted, false);
            }
        }

        [Fact]
        public void Login_SendsBasicAuthAndEncryptedUser_ParsesReply()
        {
            CoreServer server = new CoreServer(200, "{\"success\":true,\"userId\":\"u42\",\"schoolId\":\"s1\"}");
            GardaViaLoginData data;
            string errorTip, encrypted;
            Assert.True(Login(server, out data, out errorTip, out encrypted));
            Assert.Equal("u42", data.userId);
            // The header must be the Basic scheme over the UTF-8 base64 of the API user and
            // password joined by a colon.
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(FensaVioProxy.API_USERNAME + ":" + FensaVioProxy.API_PASSWORD)), server.Authorization);
            // The encrypted credentials go into the path, followed by a mac query.
            Assert.StartsWith("/services/lexin/login/" + encrypted + "?mac=", server.RawUrl);
            // The plaintext is JSON with password before username, and encrypting it with the same
            // key must give the same text.
            Assert.Equal(new XFCryptUtil("<CRYPT_KEY>").Encrypt("{\"password\":\"pw1\",\"username\":\"zhang\"}"), encrypted);
            // The shared HTTP item carries the same header the server received.
            Assert.Equal(FensaVioProxy.ZenreRenHttpItem.Header["Authorization"], server.Authorization);
        }

        [Fact]
        public void Login_ServerError_ReportsConnectFailure()
        {
            GardaViaLoginData data;
            string errorTip, encrypted;
            // A 500 status gives the connection failure tip.
            Assert.False(Login(new CoreServer(500, "oops"), out data, out errorTip, out encrypted));
            Assert.Equal("连接服务器失败！", errorTip);
        }

        [Fact]
        public void Login_EmptyReply_ReportsNoInfo()
        {
            GardaViaLoginData data;
            string errorTip, encrypted;
            // A 200 with an empty body gives the missing-info tip, which differs from the
            // connection tip.
            Assert.False(Login(new CoreServer(200, ""), out data, out errorTip, out encrypted));
            Assert.Equal("获取信息失败！", errorTip);
        }

        [Fact]
        public void Login_PasswordWithQuote_SendsValidJson()
        {
            GardaViaLoginData data;
            string errorTip, encrypted;
            using (new CoreServer(200, "{\"success\":true,\"userId\":\"u42\"}"))
            {
                Assert.True(new FensaVioProxy().Login("zhang", "my\"pw", out data, out errorTip, out encrypted, false));
            }
            // The quote in the password is escaped inside the JSON before encryption.
            Assert.Equal(new XFCryptUtil("<CRYPT_KEY>").Encrypt("{\"password\":\"my\\\"pw\",\"username\":\"zhang\"}"), encrypted);
        }

        [Fact]
        public void GetSchoolSetting_EmptyReply_ReportsFailure()
        {
            GardaViaLoginData data;
            using (new CoreServer(200, ""))
            {
                Assert.False(new FensaVioProxy().GetSchoolSetting("u42", out data));
            }
        }

        [Fact]
        public void XFCryptUtil_RoundTrip()
        {
            XFCryptUtil util = new XFCryptUtil(XFCryptUtil.strKey4ye);
            string text = "zhang|密码1";
            // Encryption must change the text, and decrypting the hex output must give back the
            // original, including the non-ASCII part.
            Assert.NotEqual(text, util.ThreeDesEncryptHEX(text));
            Assert.Equal(text, util.ThreeDesDecryptHEX(util.ThreeDesEncryptHEX(text)));
        }

        [Fact]
        public void HasRecordDay_PostsRangeAndParsesDays()
        {
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userId = "u42" };
            HasRecordDay days;
            using (CoreServer server = new CoreServer(200, "{\"list\":[\"2024-05-01\",\"2024-05-03\"]}"))
            {
                Assert.True(new FensaVioProxy().HasRecordDay("u42", "friend", "u7", 1, 2, out days));
                Assert.Equal("/services/lexin/im/u42/friend/u7/haveChatDate", server.RawUrl);
                // The target id is sent again in the posted body.
                Assert.Contains("toId=u7", server.Body);
            }
            Assert.Equal(new[] { "2024-05-01", "2024-05-03" }, days.list);
        }

        [Fact]
        public void GetGroupMembers_ParsesMembersAndKeepsThemLocally()
        {
            // The database is opened first because the call stores the raw reply under the group
            // id.
            CoreDatabase.Open();
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userId = "u42", schoolId = "s1", schoolUsername = "zhang" };
            GardaViaOrgChartRecord[] members;
            string reply = "[{\"id\":\"u1\",\"text\":\"李四\"}]";
            using (CoreServer server = new CoreServer(200, reply))
            {
                Assert.True(new FensaVioProxy().GetGroupMembers("g9", out members));
                // The school id from the login info goes into the path, and the school username
                // goes into the body.
                Assert.Equal("/services/lexin/school/s1/forum/g9/members", server.RawUrl);
                Assert.Equal("username=zhang", server.Body);
            }
            Assert.Single(members);
            // The stored value is the reply text, unchanged.
            Assert.Equal(reply, DataBaseManager.GetGroupMemberByGroupId("g9"));
        }

        [Fact]
        public void GetMyDocumentFiles_ParsesCloudDrivePage()
        {
            GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo = new NorrolixLoginData();
            RecvFileListInfo files;
            using (CoreServer server = new CoreServer(200, "{\"files\":[{\"id\":\"f1\",\"fileName\":\"a.doc\"}],\"totalCount\":1,\"totalpages\":1}"))
            {
                Assert.True(new FensaVioProxy().GetMyDocumentFiles("document", 1, 20, "scrq", "desc", out files));
                Assert.StartsWith("/cloudlexueserver/", server.RawUrl);
                // Page size and sort order are posted in the body, not in the URL.
                Assert.Contains("limit=20", server.Body);
                Assert.Contains("sequence=desc", server.Body);
            }
            Assert.Equal("a.doc", files.files[0].fileName);
            Assert.Equal(1, files.totalCount);
        }
    }
}
