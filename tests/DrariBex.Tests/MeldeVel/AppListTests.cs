/*
 * Tests the platform calls behind the app panel and the quick links, each against a local
 * CoreServer that answers with a fixed status and JSON body and records the request path and body.
 * The first test drives FensaVioProxy through one catalogue page, a refused page, and adding an
 * app with and without success. The second runs CommonLinkManager.Init and checks both the request
 * it sends and the list it keeps. Each test sets the shared logged-in user first, because its user
 * id goes into the request, and the "Core" collection stops xUnit from running these tests in
 * parallel with others that use the same singletons.
 */
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using DrariBex.QuickLink.ViewModel;
using DrariBex.Tests.Core;
using Xunit;

namespace DrariBex.Tests.MeldeVel
{
    /// <summary>
    /// 应用面板与快速链接。应用面板的 MoreAppViewModel 带 WPF 类型的字段，Mono 下不能加载：这里按它的 InitData
    /// （应用广场分页取，每页50条，平台答失败即停）和添加应用（MoreAppCtrl.AddItemToMyApp）的做法调用平台接口
    /// </summary>
    [Collection("Core")]
    public class AppListTests
    {
        [Fact]
        public void AppList_PagesTheCatalogue_AndAddsAnAppToMyApps()
        {
            // The proxy reads this user id when it builds the path, which is why the expected URL
            // contains /u5/.
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userId = "u5" };
            FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
            AllAppDataList page;
            using (CoreServer server = new CoreServer(200, "{\"success\":true,\"page\":2,\"records\":51,\"apps\":[{\"id\":\"a51\",\"appTerminalType\":\"3\",\"name\":\"阅卷\",\"url\":\"http://127.0.0.1/yj.zip\",\"sysApp\":false}]}"))
            {
                // Page 2 with a limit of 50 follows the panel's paging; scope and type travel as
                // form fields in the body, not in the URL.
                Assert.True(proxy.GetAllAppList(2, 50, "school", "", "web", "web", "web", out page));
                Assert.Equal("/services/lexin/appstore/u5/list", server.RawUrl);
                Assert.Contains("page=2", server.Body);
                Assert.Contains("limit=50", server.Body);
                Assert.Contains("appScope=school", server.Body);
                Assert.Contains("appType=web", server.Body);
            }
            Assert.Equal("阅卷", page.apps[0].name);
            Assert.Equal("3", page.apps[0].appTerminalType);
            // A reply with success false makes GetAllAppList return false, the signal on which
            // paging stops.
            using (new CoreServer(200, "{\"success\":false}"))
            {
                Assert.False(proxy.GetAllAppList(3, 50, "school", "", "web", "web", "web", out page));
            }

            OperateData result;
            using (CoreServer server = new CoreServer(200, "{\"success\":true}"))
            {
                // The app id and the operation name both become path segments after the user id.
                Assert.True(proxy.OperateAppList("a51", "add", out result));
                Assert.Equal("/services/lexin/appstore/u5/a51/add", server.RawUrl);
            }
            //添加失败时显示平台给出的原因
            using (new CoreServer(200, "{\"success\":false,\"msg\":\"应用已停用\"}"))
            {
                // Even on failure the reply's msg is parsed into result, so the reason can be
                // shown.
                Assert.False(proxy.OperateAppList("a51", "add", out result));
                Assert.Equal("应用已停用", result.msg);
            }
        }

        /// <summary>
        /// 登录后（MainViewModel.InitData）取用户收藏的应用，快速链接弹窗显示它们
        /// </summary>
        [Fact]
        public void QuickLinks_AreLoadedForTheUserAfterLogin()
        {
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userId = "u6" };
            using (CoreServer server = new CoreServer(200, "{\"Data\":[{\"Id\":\"a7\",\"Name\":\"成绩查询\",\"Url\":\"http://127.0.0.1/cj\",\"Icon\":\"cj.png\"}]}"))
            {
                // Init sends the current user's id in the request body and fills QuickLinkList
                // from the reply's Data array.
                CommonLinkManager.Mnger.Init();
                Assert.EndsWith("/cloud/app/quickEnter.do", server.RawUrl);
                Assert.Contains("userId=u6", server.Body);
            }
            Assert.Equal("成绩查询", CommonLinkManager.Mnger.QuickLinkList[0].Name);
            Assert.Equal("http://127.0.0.1/cj", CommonLinkManager.Mnger.QuickLinkList[0].Url);
        }
    }
}
