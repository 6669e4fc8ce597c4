/*
 * Builds the organization tree from one platform reply served by RouteServer, then asks
 * FensaVioProxy for the online status of every user the tree produced. It checks both requests and
 * the resulting nodes and users. ClearData and a new GardaViaLoginInfo reset the shared user
 * manager first.
 */
using System.Collections.Generic;
using System.Linq;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using Xunit;

namespace DrariBex.Tests.Core
{
    /// <summary>
    /// xUnit runs tests of one collection one after another, so tests sharing the
    /// GardaViaUserManager singleton never overlap.
    /// </summary>
    [Collection("Core")]
    public class OrgTreeTests
    {
        /// <summary>
        /// 组织机构：SyncGetOrgList 由平台的部门列表（127.0.0.1上的 RouteServer）生成部门和教师，
        /// 联系人刷新时 GetOnlineStatus 以这些用户ID取在线状态
        /// </summary>
        [Fact]
        public void SyncGetOrgListBuildsDepartmentsAndUsersAndOnlineStatusComesForThem()
        {
            // The reply holds a department whose child department has one user and which has one
            // direct user, plus a school-level teacher list with a third user; status reports data
            // for 11 and an empty object for 12.
            RouteServer server = new RouteServer(new Dictionary<string, string>
            {
                { "/teacher/organization", "{\"success\":true,\"lastSyncDateline\":\"2024-05-02 09:00:00\",\"list\":[{\"id\":1,\"name\":\"教务处\",\"childs\":[{\"id\":2,\"name\":\"教研组\",\"list\":[{\"userId\":12,\"name\":\"李四\",\"imUserId\":\"im12\"}]}],\"list\":[{\"userId\":11,\"name\":\"张三\",\"imUserId\":\"im11\"}]}],\"teacher\":[{\"userId\":13,\"name\":\"王五\"}]}" },
                { "/multi_status", "{\"data\":{\"11\":{\"pc\":\"online\"},\"12\":{}}}" },
            });
            GardaViaUserManager users = GardaViaUserManager.GardaViaMnger;
            users.ClearData();
            users.GardaViaLoginInfo = new GardaViaLoginData { userId = "u7", schoolId = "s1", schoolName = "一中", schoolUsername = "zhang", configs = new ConfigData { fleafXmppServer = "im.test" } };
            OnOfflineStatusData status;

            users.SyncGetOrgList();
            // The keys are sorted so the status request lists the ids as 11,12,13, the order the
            // last assertion expects.
            bool gotStatus = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetOnlineStatus(users.Users.Keys.OrderBy(id => id).ToList(), out status);
            // Disposing before the asserts closes the listener, so Requests no longer grows while
            // it is read.
            server.Dispose();

            Assert.StartsWith("/services/lexin/pm/u7/teacher/organization?version=2&schoolId=s1&username=zhang", server.Requests[0]);
            Assert.True(users.IsInitOrgSucces);
            Assert.Equal("2024-05-02 09:00:00", users.LastSyncDateline);
            // The top level holds the department and a node named after schoolName that collects
            // the teachers outside any department; within a department, child departments come
            // before its own users.
            Assert.Equal(new[] { "教务处", "一中" }, users.Teachers.Select(n => n.Name));
            Assert.Equal(new[] { "教研组", "张三" }, users.Teachers[0].Children.Select(n => n.Name));
            Assert.Equal("李四", users.Teachers[0].Children[0].Children[0].Name);
            // ParentName joins the department path with a backslash.
            Assert.Equal("教务处\\教研组", users.Users["12"].ParentName);
            Assert.Equal("一中", users.Users["13"].ParentName);
            Assert.Equal("im11", users.Users["11"].ImUserId);
            Assert.True(gotStatus);
            Assert.Equal("/client-tigase-api/api/multi_status userId=11,12,13", server.Requests.Last());
            Assert.NotEmpty(status.data["11"]);
            Assert.Empty(status.data["12"]);
        }
    }
}
