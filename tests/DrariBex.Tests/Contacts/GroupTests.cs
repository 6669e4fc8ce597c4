/*
 * Tests the group features against a local route server: each test points a proxy or view model at
 * it, makes a call, then checks both the parsed result and the request text the server recorded.
 * Each recorded request starts with the path and a space, and any posted fields follow in the same
 * string. That is why path checks include the trailing space and field checks use Contains. The
 * notice and album tests also write a temporary file, push it through the upload path, and count
 * the files that land under the server's OSS folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DrariBex.Contacts.GroupExt;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using DrariBex.Tests.Core;
using Xunit;

namespace DrariBex.Tests.Contacts
{
    /// <summary>
    /// 群组：群列表（取列表、退出、解散），创建群（提交选中的成员），群公告（附件经 OSS 替身），群相册（建相册、传照片）
    /// </summary>
    [Collection("Core")]
    public class GroupTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this resets the shared login singleton
        /// before each one. The "Core" collection keeps these tests from running in parallel with
        /// the other tests that overwrite the same state.
        /// </summary>
        public GroupTests()
        {
            // The user id and school username set here are the u1 and username=zhang that the
            // expected paths and fields below embed.
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userId = "u1", imUserId = "im1", schoolUsername = "zhang", configs = new ConfigData { fleafXmppServer = "im.test" } };
            GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo = new NorrolixLoginData();
        }

        /// <summary>
        /// GroupListViewModel.InitData、LeaveGroup、DeleteGroup 调用的平台接口（视图模型带 WPF 的 Visibility 字段，在 Mono 下载入不了）
        /// </summary>
        [Fact]
        public void GroupList_GetGroupListParsesGroups_LeaveAndDismissReadTheReply()
        {
            // Every non-cancel path gets the two-group list. Cancel paths answer "false" for group
            // 14 and "true" for any other group, which gives the true results for group 11 and the
            // false results for group 14.
            using (RouteServer server = new RouteServer(url => !url.Contains("/cancel")
                ? "[{\"id\":11,\"name\":\"一班\",\"set\":1,\"fieldId\":1,\"memberType\":0,\"total\":40},{\"id\":14,\"name\":\"兴趣群\",\"fieldId\":3,\"memberType\":2,\"total\":5}]"
                : url.Contains("/forum/14/") ? "false" : "true"))
            {
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                GardaViaGroupRecord[] records;
                Assert.True(proxy.GetGroupList(out records));
                Assert.Equal("/services/lexin/forum/u1/list?username=zhang&version=2 ", server.Requests[0]);
                Assert.Equal(new long[] { 11, 14 }, records.Select(r => r.id));
                Assert.Equal("兴趣群", records[1].name);
                // The second group has no "set" field in the reply, so it parses to the default 0.
                Assert.Equal(new[] { 1, 0 }, records.Select(r => r.set));
                Assert.Equal(new[] { 1, 3 }, records.Select(r => r.fieldId));
                Assert.Equal(new[] { 0, 2 }, records.Select(r => r.memberType));

                Assert.True(proxy.LeaveGroup("u1", "11"));
                // Leaving sends the username and group id as query fields, while dismissing sends
                // only the fieldId given as its third argument.
                Assert.Equal("/services/lexin/forum/11/user/u1/cancel?username=zhang&groupId=11 ", server.Requests[1]);
                Assert.True(proxy.DeleteGroup("u1", "11", "1"));
                Assert.Equal("/services/lexin/forum/11/user/u1/cancel?fieldId=1 ", server.Requests[2]);
                // This is the same cancel path shape but for group 14, so the reply is "false" and
                // both calls report failure.
                Assert.False(proxy.DeleteGroup("u1", "14", "3"));
                Assert.False(proxy.LeaveGroup("u1", "14"));
            }
        }

        /// <summary>
        /// CreateGroupViewModel.CreateGroup 把选中的成员交给 FensaVioProxy.CreateGroup（视图模型带 WPF 的 Window，在 Mono 下载入不了）
        /// </summary>
        [Fact]
        public void CreateGroup_PostsTheChosenMembers_NoMembersPostsNothing()
        {
            // Every request gets the same success reply, carrying forumId 21.
            using (RouteServer server = new RouteServer(url => "{\"success\":true,\"forumId\":21,\"name\":\"备课组\",\"fieldId\":3}"))
            {
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                CreateGroupComplateRecord record;
                // An empty member list makes the call return false before any request is made, and
                // the empty request log confirms it.
                Assert.False(proxy.CreateGroup("u1", "", "备课组", out record));
                Assert.Empty(server.Requests);

                Assert.True(proxy.CreateGroup("u1", "p1,p2", "备课组", out record));
                // Single also proves that the earlier empty-member call sent nothing.
                string request = server.Requests.Single();
                Assert.StartsWith("/services/lexin/forum/user/u1/create ", request);
                Assert.Contains("fuids=p1,p2", request);
                Assert.Contains("name=备课组", request);
                Assert.Contains("username=zhang", request);
                Assert.True(record.success);
                Assert.Equal(21L, record.forumId);
            }
        }

        [Fact]
        public void GroupNotice_PublishWithAttachment_GoesThroughOss()
        {
            // A GUID in the name keeps repeated runs from colliding in the shared temp folder.
            string file = Path.Combine(Path.GetTempPath(), "公告附件_" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, "附件内容");
            GroupNoticeViewModel notice = new GroupNoticeViewModel("u1");
            // The values 31 and 3 reappear in the expected save path, right after the user id.
            notice.InitData("31", 3, 2, "兴趣群");
            notice.CreateTitle = "周五活动";
            notice.CreateContent = "下午三点";
            notice.AddDocRes(new[] { file });
            using (RouteServer server = new RouteServer(url => "{\"success\":true}"))
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                bool published = false;
                // PublishNotice completes off the calling thread, so the test waits up to 20
                // seconds on the completion event instead of asserting right after the call.
                notice.PublishNoticeComplate += (ok, msg) => { published = ok; done.Set(); };
                notice.PublishNotice();
                Assert.True(done.WaitOne(20000));
                Assert.True(published);
                // Last picks the final request, the notice save, whatever other requests came
                // before it.
                string request = server.Requests.Last();
                Assert.StartsWith("/services/lexin/forum/u1/31/3/notice/oss/save ", request);
                Assert.Contains("title=周五活动", request);
                Assert.Contains("jsonData=[{", request);
                // Exactly one .txt under the OSS folder shows the attachment was stored once.
                Assert.Single(Directory.GetFiles(server.OssRoot, "*.txt", SearchOption.AllDirectories));
            }
            File.Delete(file);
        }

        /// <summary>
        /// GroupNoticeViewModel.GetNewNotices：往下取更多公告时没有更旧的了，“更多”不再显示
        /// </summary>
        [Fact]
        public void GroupNotice_MoreFindsNothingOlder_HasMoreIsCleared()
        {
            GroupNoticeViewModel notice = new GroupNoticeViewModel("u1");
            notice.InitData("31", 3, 2, "兴趣群");
            // Starting from true lets the test see an empty page clear the flag.
            notice.IsHaveMore = true;
            using (RouteServer server = new RouteServer(url => "{\"list\":[]}"))
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                // The handler is subscribed before the call so the IsBusy drop at the end of the
                // load is not missed.
                notice.PropertyChanged += (o, e) => { if (e.PropertyName == "IsBusy" && !notice.IsBusy) done.Set(); };
                // false is the argument used here for fetching older notices.
                notice.GetNewNotices(false);
                Assert.True(done.WaitOne(20000));
                Assert.Contains("/notice", server.Requests.Single());
                Assert.False(notice.IsHaveMore);
            }
        }

        [Fact]
        public void GroupAblum_CreateThenUploadPhoto()
        {
            string photo = Path.Combine(Path.GetTempPath(), "照片_" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(photo, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            // Only the album-creation path ends with /album/save. The later /album/oss/save does
            // not, so it gets the plain success reply.
            using (RouteServer server = new RouteServer(url => url.EndsWith("/album/save") ? "{\"success\":true,\"id\":\"a7\"}" : "{\"success\":true}"))
            {
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                string ablumId, msg;
                Assert.True(proxy.CreateGroupAblum("u1", "31", 3, "春游", "四月", out ablumId, out msg));
                Assert.Equal("a7", ablumId);
                // The entry is cut after its first space so only the path is compared.
                Assert.Equal("/services/lexin/forum/u1/31/3/album/save ", server.Requests[0].Substring(0, server.Requests[0].IndexOf(' ') + 1));

                // The upload URL is built from the same user, group and 3 used to create the
                // album.
                string url = XFMainConfig.OperateOSSGroupAblumUrl("u1", "31", 3);
                string json;
                // A return of 1 is treated as success, and the JSON output describes the uploaded
                // photo. It is wrapped in brackets to form the jsonData array.
                Assert.Equal(1, new UploadImgModel(photo).StartUpload(url, ablumId, false, "31", "3", out json));
                Assert.True(proxy.UploadGroupPicture(url, "[" + json + "]", "31", "3", ablumId, "u1"));
                string request = server.Requests.Last();
                Assert.StartsWith("/services/lexin/forum/u1/31/3/album/oss/save ", request);
                Assert.Contains("id=a7", request);
                Assert.Contains("jsonData=[{", request);
                // A single .png under the OSS folder confirms the photo was stored once.
                Assert.Single(Directory.GetFiles(server.OssRoot, "*.png", SearchOption.AllDirectories));
            }
            File.Delete(photo);
        }
    }
}
