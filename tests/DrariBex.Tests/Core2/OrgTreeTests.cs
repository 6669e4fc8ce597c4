using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using DrariBex.CustomizationReourses;
using Xunit;

namespace DrariBex.Tests.Core2
{
    [Collection("Core")]
    public class OrgTreeTests
    {
        /// <summary>
        /// 组织机构：SyncGetOrgList 由平台的部门列表（127.0.0.1上的HttpListener）生成部门和教师，
        /// 联系人刷新时 GetOnlineStatus 以这些用户ID取在线状态
        /// </summary>
        [Fact]
        public void SyncGetOrgListBuildsDepartmentsAndUsersAndOnlineStatusComesForThem()
        {
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            SettingsFactory.CurrentSettings.FensaVioServer = "http://127.0.0.1:" + port;
            List<string> requests = new List<string>();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { return; }
                    string url = ctx.Request.RawUrl;
                    lock (requests) { requests.Add(url + " " + new StreamReader(ctx.Request.InputStream).ReadToEnd()); }
                    string reply = url.Contains("/teacher/organization") ? "{\"success\":true,\"lastSyncDateline\":\"2024-05-02 09:00:00\",\"list\":[{\"id\":1,\"name\":\"教务处\",\"childs\":[{\"id\":2,\"name\":\"教研组\",\"list\":[{\"userId\":12,\"name\":\"李四\",\"imUserId\":\"im12\"}]}],\"list\":[{\"userId\":11,\"name\":\"张三\",\"imUserId\":\"im11\"}]}],\"teacher\":[{\"userId\":13,\"name\":\"王五\"}]}"
                        : url.Contains("/multi_status") ? "{\"data\":{\"11\":{\"pc\":\"online\"},\"12\":{}}}"
                        : "{}";
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    ctx.Response.ContentLength64 = bytes.Length;
                    ctx.Response.Close(bytes, true);
                }
            });
            GardaViaUserManager users = GardaViaUserManager.GardaViaMnger;
            users.ClearData();
            users.GardaViaLoginInfo = new GardaViaLoginData { userId = "u7", schoolId = "s1", schoolName = "一中", schoolUsername = "zhang", configs = new ConfigData { fleafXmppServer = "im.test" } };
            OnOfflineStatusData status;

            users.SyncGetOrgList();
            bool gotStatus = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetOnlineStatus(users.Users.Keys.OrderBy(id => id).ToList(), out status);
            listener.Close();

            Assert.StartsWith("/services/lexin/pm/u7/teacher/organization?version=2&schoolId=s1&username=zhang", requests[0]);
            Assert.True(users.IsInitOrgSucces);
            Assert.Equal("2024-05-02 09:00:00", users.LastSyncDateline);
            Assert.Equal(new[] { "教务处", "一中" }, users.Teachers.Select(n => n.Name));
            Assert.Equal(new[] { "教研组", "张三" }, users.Teachers[0].Children.Select(n => n.Name));
            Assert.Equal("李四", users.Teachers[0].Children[0].Children[0].Name);
            Assert.Equal("教务处\\教研组", users.Users["12"].ParentName);
            Assert.Equal("一中", users.Users["13"].ParentName);
            Assert.Equal("im11", users.Users["11"].ImUserId);
            Assert.True(gotStatus);
            Assert.Equal("/client-tigase-api/api/multi_status userId=11,12,13", WebUtility.UrlDecode(requests.Last()));
            Assert.NotEmpty(status.data["11"]);
            Assert.Empty(status.data["12"]);
        }
    }
}
