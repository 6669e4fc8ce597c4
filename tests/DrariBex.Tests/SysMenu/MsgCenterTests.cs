using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.GardaVia;
using DrariBex.CustomizationReourses;
using DrariBex.SysMenu.ViewModel;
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
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            SettingsFactory.CurrentSettings.FensaVioServer = "http://127.0.0.1:" + port;
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userId = "u1" };
            List<string> requests = new List<string>();
            HttpListener http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            Task.Run(() =>
            {
                for (int i = 0; i < 3; i++)
                {
                    HttpListenerContext ctx = http.GetContext();
                    requests.Add(ctx.Request.RawUrl + " " + new StreamReader(ctx.Request.InputStream).ReadToEnd());
                    string reply = "{\"success\":true,\"count\":45,\"list\":[{\"id\":\"m7\",\"message\":\"开会\",\"url\":\"\"}]}";
                    if (ctx.Request.Url.AbsolutePath.EndsWith("/change/readed"))
                    {
                        reply = "{\"success\":true}";
                    }
                    else if (ctx.Request.Url.AbsolutePath.EndsWith("/category/list"))
                    {
                        reply = "{\"success\":true,\"list\":[{\"id\":\"c1\",\"text\":\"通知\",\"count\":4}]}";
                    }
                    ctx.Response.Close(Encoding.UTF8.GetBytes(reply), false);
                }
            });

            MsgCenterViewModel vm = MsgCenterViewModel.MsgCenterVM;
            Assert.True(vm.LoadMsgList(new CategoryData { id = "c1", count = 5 }, 2));
            Assert.Equal(2, vm.Page);
            Assert.Equal(3, vm.PageCount);
            Assert.Equal("开会", vm.MsgList[0].message);

            vm.OpenMsg(vm.MsgList[0]);
            http.Close();
            Assert.Equal("/services/lexin/msgcenter/u1/list?page=2&limit=20&device=pc&type=c1 ", requests[0]);
            Assert.StartsWith("/services/lexin/msgcenter/u1/change/readed ", requests[1]);
            Assert.Contains("messageId=m7", requests[1]);
            Assert.StartsWith("/services/lexin/msgcenter/u1/category/list", requests[2]);
            Assert.Equal(4, MsgCenterViewModel.MsgCategoryList[0].count);
        }
    }
}
