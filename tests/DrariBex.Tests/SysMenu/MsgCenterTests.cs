/*
 * Drives the message-center view model against a RouteServer keyed by path. It loads page 2 of
 * category c1, then opens a message, which marks it read and reloads the category counts; the
 * requests are checked in order.
 */
using System.Collections.Generic;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.GardaVia;
using DrariBex.SysMenu.ViewModel;
using DrariBex.Tests.Core;
using Xunit;

namespace DrariBex.Tests.SysMenu
{
    [Collection("Core")]
    public class MsgCenterTests
    {
        /// <summary>
        /// 消息中心：取所选分类某一页的消息；打开消息时设为已读，再重取各类未读数
        /// </summary>
        [Fact]
        public void MsgCenter_LoadsCategoryPage_OpeningMarksReadAndRefreshesCounts()
        {
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userId = "u1" };
            MsgCenterViewModel vm = MsgCenterViewModel.MsgCenterVM;
            using (RouteServer server = new RouteServer(new Dictionary<string, string>
            {
                { "/msgcenter/u1/list", "{\"success\":true,\"count\":45,\"list\":[{\"id\":\"m7\",\"message\":\"开会\",\"url\":\"\"}]}" },
                { "/change/readed", "{\"success\":true}" },
                { "/category/list", "{\"success\":true,\"list\":[{\"id\":\"c1\",\"text\":\"通知\",\"count\":4}]}" },
            }))
            {
                // A count of 45 at 20 per page gives 3 pages (45 / 20, rounded up).
                Assert.True(vm.LoadMsgList(new CategoryData { id = "c1", count = 5 }, 2));
                Assert.Equal(2, vm.Page);
                Assert.Equal(3, vm.PageCount);
                Assert.Equal("开会", vm.MsgList[0].message);

                vm.OpenMsg(vm.MsgList[0]);
                // The recorded entry ends with a space after the path and query; the query carries
                // page, limit 20, device and type.
                Assert.Equal("/services/lexin/msgcenter/u1/list?page=2&limit=20&device=pc&type=c1 ", server.Requests[0]);
                Assert.StartsWith("/services/lexin/msgcenter/u1/change/readed ", server.Requests[1]);
                Assert.Contains("messageId=m7", server.Requests[1]);
                Assert.StartsWith("/services/lexin/msgcenter/u1/category/list", server.Requests[2]);
            }
            // The count of 4 comes from the reloaded category list, not from the 5 passed in
            // earlier.
            Assert.Equal(4, MsgCenterViewModel.MsgCategoryList[0].count);
        }
    }
}
