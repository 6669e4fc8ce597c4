/*
 * Fills the shared user manager with one department of two users, one friend and one group. It
 * then runs GetMatchItems on a name, on pinyin initials and on text that matches nothing. Results
 * form a flat list in which each category's header item comes before its matches.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.GardaVia;
using DrariBex.Core.Node;
using DrariBex.Core.Search;
using Xunit;

namespace DrariBex.Tests.Core
{
    [Collection("Core")]
    public class UserSearchTests
    {
        [Fact]
        public void MatchesOrgUsersFriendsAndGroupsByNameAndPinyin()
        {
            GardaViaUserManager users = GardaViaUserManager.GardaViaMnger;
            users.ClearData();
            users.GardaViaLoginInfo = new GardaViaLoginData { schoolId = "s1", schoolName = "一中", configs = new ConfigData { fleafXmppServer = "im.test" } };
            users.InitTeacher(new GardaViaOrgChartList
            {
                list = new[] { new GardaViaOrgNodel { id = 1, name = "教务处", list = new[] { new GardaViaUser { userId = 11, name = "张三", imUserId = "im11" }, new GardaViaUser { userId = 12, name = "李四" } } } }
            });
            users.InitFriendTreeMT(new[] { new GardaViaFriend_MT { userId = "21", name = "王五", imUserId = "im21", role = "teacher" } });
            // The group's name contains the searched name, so it also matches, under its own
            // header.
            users.Groups = new ObservableCollection<NodeBase> { NodeFactory.GetGroupNode("31", "张三的群", 0, 3, 2, 5) };

            List<SearchItemModel> byName = users.GetMatchItems("张三");
            // WW matches the friend through the initials of its name's pinyin, not through its
            // characters.
            List<SearchItemModel> byPinyin = users.GetMatchItems("WW");

            Assert.Equal(new[] { "组织机构", "张三", "群组", "张三的群" }, byName.Select(i => i.Name));
            Assert.Equal("教务处", byName[1].Description);
            // A bare JID made of the user id and the fleafXmppServer domain resolves to the same
            // object that Users stores.
            Assert.Same(users.GetUser("11@im.test"), users.Users["11"]);
            Assert.Equal(new[] { "好友", "王五" }, byPinyin.Select(i => i.Name));
            Assert.Equal(SearchItemItemType.Friend, byPinyin[1].ItemType);
            Assert.Equal("21", byPinyin[1].Id);
            // No match gives an empty list, header items included.
            Assert.Empty(users.GetMatchItems("赵"));
        }
    }
}
