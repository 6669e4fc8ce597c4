/*
 * Checks that fetching another user's profile sends the logged-in user as vuid. It also checks
 * that a pending email is shown in place of an empty one.
 */
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using DrariBex.Tests.Core;
using Xunit;

namespace DrariBex.Tests.Contacts
{
    [Collection("Core")]
    public class UserInfoTests
    {
        /// <summary>
        /// 资料：以自己的身份取另一个用户的资料，未验证的邮箱标为待验证
        /// </summary>
        [Fact]
        public void GetSelfUserInfo_OfAnotherUser()
        {
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userId = "me" };
            GardaViaUserInfo info;
            using (CoreServer server = new CoreServer(200, "{\"Name\":\"王五\",\"SchoolName\":\"一中\",\"email\":\"\",\"needConfirmEmail\":\"w5@school.test\"}"))
            {
                Assert.True(new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetSelfUserInfo("u7", out info));
                // "me" comes from the login info set above, and u7 comes from the call.
                Assert.Equal("/services/lexin/u/u7/info?flag=1&platverson=1&vuid=me", server.RawUrl);
            }
            Assert.Equal("王五", info.Name);
            Assert.Equal("一中", info.SchoolName);
            // With email empty, the shown value is needConfirmEmail followed by the pending mark.
            Assert.Equal("w5@school.test(待验证)", info.email);
        }
    }
}
