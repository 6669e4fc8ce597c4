/*
 * Walks the find-people and find-group flow through one proxy and a route server whose replies are
 * keyed by path fragments, so each call receives its own JSON. Requests are checked by index in
 * call order: apply list, people search, friend apply, group search, group apply.
 */
using System.Collections.Generic;
using System.Linq;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using DrariBex.Tests.Core;
using Xunit;

namespace DrariBex.Tests.Contacts
{
    [Collection("Core")]
    public class SearchAndAddTests
    {
        /// <summary>
        /// 找人找群：已发出的申请（My 为 1）、按关键字分页搜人、申请加好友、搜群、加群被拒（群已满员）
        /// </summary>
        [Fact]
        public void SearchPeopleAndGroups_ApplyToThem()
        {
            // Only the user id is needed, and it is the u1 inside every routed path.
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userId = "u1" };
            FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
            using (RouteServer server = new RouteServer(new Dictionary<string, string>
            {
                { "/u/u1/apply/list", "{\"success\":true,\"list\":[{\"Uid\":\"u8\",\"My\":\"1\"},{\"Uid\":\"u9\",\"My\":\"0\"}]}" },
                { "/u1/search/1/users", "{\"count\":13,\"list\":[{\"Name\":\"张三\",\"Uid\":\"u8\"},{\"Name\":\"张四\",\"Uid\":\"u9\"}]}" },
                { "/u1/friend/u9/apply", "{\"Success\":true,\"Message\":\"\"}" },
                { "/forum/u1/search", "{\"success\":true,\"total\":1,\"list\":[{\"id\":\"g1\",\"name\":\"张三的群\",\"status\":\"0\"}]}" },
                { "/forum/g1/apply/u1/submit", "{\"success\":false,\"msg\":\"群已满员\"}" },
            }))
            {
                CheckMsgResult applied;
                Assert.True(proxy.GetApplyFriAndGroupList(out applied));
                // Of the two applications, only the one with My equal to "1" counts as sent by
                // this user.
                Assert.Equal(new[] { "u8" }, applied.list.Where(a => a.My == "1").Select(a => a.Uid).ToArray());

                FriendSearchResult people;
                Assert.True(proxy.GetSearchFriendList("张%", null, 1, 12, out people));
                // count is the total number of matches, 13 here, while the page itself holds two
                // entries.
                Assert.Equal(13, people.count);
                Assert.Equal(new[] { "u8", "u9" }, people.list.Select(p => p.Uid).ToArray());
                Assert.Contains("search=张%", server.Requests[1]);
                // The % in the keyword must reach the server as it is, not escaped to %25.
                Assert.DoesNotContain("%25", server.Requests[1]);
                Assert.Contains("limit=12", server.Requests[1]);

                FriendApplyReturn apply;
                Assert.True(proxy.ApplyFriend("u9", "你好", out apply));
                Assert.True(apply.Success);
                Assert.Contains("script=你好", server.Requests[2]);

                GroupSearchResult groups;
                Assert.True(proxy.GetSearchGroupList("张三", 1, 10, out groups));
                Assert.Equal("g1", groups.list.Single().id);
                Assert.Contains("page=1", server.Requests[3]);

                CommonResult refused;
                // A reply with success false makes the call return false, but it still hands back
                // the server message.
                Assert.False(proxy.ApplyAddGroup("g1", "加我", out refused));
                Assert.Equal("群已满员", refused.msg);
                Assert.Contains("script=加我", server.Requests[4]);
            }
        }
    }
}
