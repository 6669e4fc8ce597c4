/*
 * Checks that deleting a friend is sent to the platform at the expected path and that the friend
 * then leaves both the friend view model's list and the user manager. The test fills the shared
 * GardaViaUserManager with two friends and builds ZenreRenFriendViewModel from it. It then posts
 * the delete through FensaVioProxy to a local CoreServer that answers success. Only after that
 * does it remove the friend on the client side.
 */
using System.Linq;
using DrariBex.ChartFriends.ViewModel;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using DrariBex.Core.Node;
using DrariBex.Tests.Core;
using Xunit;

namespace DrariBex.Tests.ChartFriends
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, so tests sharing the static managers
    /// and the local server cannot interleave.
    /// </summary>
    [Collection("Core")]
    public class FriendsTests
    {
        /// <summary>
        /// 删除好友：服务器确认后，好友从好友列表和管理器的好友中移除
        /// </summary>
        [Fact]
        public void DeleteFriend_RemovesTheFriendFromTheManagersList()
        {
            GardaViaUserManager users = GardaViaUserManager.GardaViaMnger;
            // The manager is reached through a static member, so friends left by earlier tests in
            // the same process must be cleared before seeding.
            users.ClearData();
            users.GardaViaLoginInfo = new GardaViaLoginData { userId = "u1", configs = new ConfigData { fleafXmppServer = "im.test" } };
            users.InitFriendTreeMT(new[]
            {
                new GardaViaFriend_MT { userId = "21", name = "王五", imUserId = "im21", role = "teacher" },
                new GardaViaFriend_MT { userId = "22", name = "赵六", imUserId = "im22", role = "teacher" },
            });
            ZenreRenFriendViewModel friends = ZenreRenFriendViewModel.FriendsViewModel;
            friends.InitData();
            NodeBase friend = friends.FriendList.First(f => f.Id == "21");

            FriendApplyReturn ret;
            // The server answers every request with status 200 and this JSON body. RawUrl shows
            // which path the proxy built from the login user "u1" and friend "21".
            using (CoreServer server = new CoreServer(200, "{\"Success\":true}"))
            {
                Assert.True(new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).DeleteFriend("21", out ret));
                Assert.Equal("/services/lexin/u1/friend/21/remove", server.RawUrl);
            }
            Assert.True(ret.Success);
            // The server call does not touch the lists. Removal is a separate step taken after the
            // success check, and the two assertions below check both places.
            friends.RemoveFriendFromList(friend);
            Assert.Equal(new[] { "22" }, users.GardaViaFriends.Select(f => f.Id).ToArray());
            Assert.DoesNotContain(friend, friends.FriendList);
        }
    }
}
