/*
 * Checks the session list that the shared CurrentContactViewModel builds after login. The fixed
 * entries depend on whether the user has several identities, and identity count messages update
 * the third entry in place.
 */
using System.Linq;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.GardaVia;
using DrariBex.Core.XMessage;
using Xunit;

namespace DrariBex.Tests.Contacts
{
    [Collection("Core")]
    public class SessionListTests
    {
        /// <summary>
        /// 登录后会话列表有消息中心、工作通知，多身份时还有其他身份，其未读数与最后消息来自 AddIdentityCount
        /// </summary>
        [Fact]
        public void AfterLogin_ListHoldsFixedEntries_OtherIdentityTakesItsCount()
        {
            CurrentContactViewModel vm = CurrentContactViewModel.CurrentContactVM;
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userId = "u1", isMultipleIdentities = true };
            vm.InitData();
            // With isMultipleIdentities set, the list holds exactly these three entries in this
            // order.
            Assert.Equal(new[] { ContactType.MsgCenter, ContactType.WorkNotice, ContactType.OtherIdentity }, vm.CurrentContacts.Select(p => p.MsgType).ToArray());
            Assert.Equal(new[] { "消息中心", "工作通知", "其他身份" }, vm.CurrentContacts.Select(p => p.Name).ToArray());

            // The text is split at the first semicolon only. So 3 becomes the unread count, and
            // the rest, which still holds its own semicolon, becomes the last message.
            XMessageManager.MessageMnger.SendMsg_AddIdentityCount("3;你好;明天见");
            CheckeMsgModel identity = vm.CurrentContacts[2];
            Assert.Equal(3, identity.MsgCount);
            Assert.Equal("你好;明天见", identity.Msg);
            // A bare count resets the unread number but leaves the last message as it was.
            XMessageManager.MessageMnger.SendMsg_AddIdentityCount("0");
            Assert.Equal(0, identity.MsgCount);
            Assert.Equal("你好;明天见", identity.Msg);

            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userId = "u1" };
            vm.InitData();
            Assert.Equal(new[] { ContactType.MsgCenter, ContactType.WorkNotice }, vm.CurrentContacts.Select(p => p.MsgType).ToArray());
            // The view model is a shared singleton, so it is cleaned up for later tests.
            vm.Cleanup();
        }
    }
}
