/*
 * Drives login flows end to end against an in-process HTTP platform: account login, refused login
 * and QR-code login, plus reading back the saved app list and moving old XML chat history into the
 * database. Platform takes a free loopback port, makes it the platform server address in the
 * current settings, and answers each request from a test-supplied function of the raw URL.
 * WaitLoginOK registers for the HttpLoginOK message, starts a login, and polls the shared login
 * view model's IsBusy flag until it clears or about ten seconds pass. Tests share singletons
 * (LoginVM, GardaViaMnger, LocalAppManager), so each test sets the state it asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using DrariBex.Core.XMessage;
using DrariBex.CustomizationReourses;
using DrariBex.History;
using DrariBex.History.Data;
using DrariBex.Tests.Core;
using DrariBex.Login.ViewModel;
using MeldeVel.Work;
using Xunit;

namespace DrariBex.Tests.MeldeVel
{
    /// <summary>
    /// MeldeVel 的登录、扫码登录与应用列表。登录成功后 MainViewModel.InitData 要用带 WPF 类型的类（组织机构节点、群列表），
    /// Mono 下不能执行：测试止于它所处理的 HttpLoginOK 消息
    /// </summary>
    [Collection("Core")]
    public class MeldeVelTests
    {
        /// <summary>
        /// 127.0.0.1 上的平台：按地址中的片段应答，平台与云平台地址都指向它
        /// </summary>
        sealed class Platform : IDisposable
        {
            /// <summary>
            /// Listens on the chosen port. The constructor starts it and Dispose closes it, which
            /// makes GetContext throw and ends the serving loop.
            /// </summary>
            readonly HttpListener listener = new HttpListener();
            public readonly string Url;
            /// <summary>
            /// Raw URLs (path plus query) of the requests received, in arrival order; the serving
            /// task adds to it under a lock on the list itself.
            /// </summary>
            public readonly List<string> Requests = new List<string>();

            /// <summary>
            /// reply maps a raw URL to a JSON body; a null result is sent as {"success":false}.
            /// </summary>
            public Platform(Func<string, string> reply)
            {
                // Binding to port 0 lets the OS pick a free port; the port is read and the
                // listener stopped so that HttpListener can take it.
                TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
                tcp.Start();
                int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
                tcp.Stop();
                Url = "http://127.0.0.1:" + port;
                // The settings change is process-wide: later proxy calls that read FensaVioServer
                // go to this listener.
                SettingsFactory.CurrentSettings.FensaVioServer = Url;
                listener.Prefixes.Add(Url + "/");
                listener.Start();
                // A single background task serves requests one at a time until the listener stops.
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext ctx;
                        // GetContext throws once the listener is closed; the loop then returns
                        // without rethrowing.
                        try { ctx = listener.GetContext(); } catch { return; }
                        lock (Requests) { Requests.Add(ctx.Request.RawUrl); }
                        byte[] bytes = Encoding.UTF8.GetBytes(reply(ctx.Request.RawUrl) ?? "{\"success\":false}");
                        ctx.Response.ContentLength64 = bytes.Length;
                        // ContentLength64 is set before Close so the body goes out with a known
                        // length; passing true makes Close block until the bytes are sent.
                        ctx.Response.Close(bytes, true);
                    }
                });
            }

            public void Dispose()
            {
                listener.Close();
            }
        }

        /// <summary>
        /// 等待 HttpLoginOK（MainViewModel.On_HttpLoginOK 处理它并开始加载数据）
        /// </summary>
        static string WaitLoginOK(Action login)
        {
            // Stays null unless an HttpLoginOK message arrives; that message's Notification text
            // becomes the result.
            string url = null;
            XFMessageManager messages = new XFMessageManager();
            // Registration comes before login() so that a message sent during the call is not
            // missed.
            messages.AddMessage<NotificationMessage>(messages, XMessageType.HttpLoginOK, m => { url = m.Notification; });
            login();
            // Waits at most 100 × 100 ms (about 10 s) and stops early once the login view model
            // clears IsBusy, which marks the end of the login attempt.
            for (int i = 0; i < 100 && LoginUsrCtrlViewModel.LoginVM.IsBusy; i++)
            {
                Thread.Sleep(100);
            }
            // Unregisters so that login messages from later tests do not reach this closure.
            messages.UnRegisterXMessage();
            return url;
        }

        [Fact]
        public void Login_TeacherAccount_LogsInToPlatformAndCloud_ThenSendsHttpLoginOK()
        {
            // Captured by the reply lambda, which lists the platform's own port as HttpServerPort;
            // it is set from server.Url right after construction, before any request arrives.
            string cloud = null;
            // Routes by path prefix: /services/lexin/login/ returns the user and the school
            // config, /services/lexin/token/ returns the token, and /lexueserver answers the cloud
            // login. Every other path gets the failure body.
            using (Platform server = new Platform(url =>
                url.StartsWith("/services/lexin/login/") ? "{\"success\":true,\"userId\":\"u7\",\"schoolId\":\"s1\",\"schoolUsername\":\"zhang\",\"fleafSchoolId\":\"f1\",\"configs\":{\"pcXxConfig\":\"[{\\\"id\\\":\\\"XXConfig\\\",\\\"value\\\":\\\"custom\\\"},{\\\"id\\\":\\\"RequestPrefixes\\\",\\\"value\\\":\\\"http\\\"},{\\\"id\\\":\\\"HttpServerIP\\\",\\\"value\\\":\\\"127.0.0.1\\\"},{\\\"id\\\":\\\"HttpServerPort\\\",\\\"value\\\":\\\"" + new Uri(cloud).Port + "\\\"},{\\\"id\\\":\\\"DrariBexPTContext\\\",\\\"value\\\":\\\"/lexueserver\\\"}]\"}}"
                : url.StartsWith("/services/lexin/token/") ? "{\"success\":true,\"token\":\"tk1\"}"
                : url.StartsWith("/lexueserver") ? "{\"success\":true,\"username\":\"张老师\",\"schoolId\":\"s1\",\"token\":\"nx\"}"
                : null))
            {
                // Must be set before the login runs, because the login reply reads it to fill in
                // the port.
                cloud = server.Url;
                LoginUsrCtrlViewModel vm = LoginUsrCtrlViewModel.LoginVM;
                vm.UserName = "zhang";
                vm.Password = "pw1";
                // RememberPassword is on so that GetLoginConfig after the block returns the saved
                // name and password.
                vm.RememberPassword = true;
                vm.AutoLogin = false;

                //学校自建服务器（XXConfig=custom）：云平台地址由学校配置拼出，随 HttpLoginOK 交给 MainViewModel
                Assert.Equal(server.Url + "/lexueserver", WaitLoginOK(vm.Login));
                Assert.Equal("u7", GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId);
                Assert.Equal("tk1", GardaViaUserManager.GardaViaMnger.UserToken);
                Assert.Equal("张老师", GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.username);
                Assert.Equal("pw1", GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.password);
                // The login path must carry EncryptedString, which must not be empty, followed by
                // a mac query.
                Assert.False(string.IsNullOrEmpty(GardaViaUserManager.GardaViaMnger.EncryptedString));
                Assert.Contains(server.Requests, r => r.StartsWith("/services/lexin/login/" + GardaViaUserManager.GardaViaMnger.EncryptedString + "?mac="));
                // ErrorCode is empty after a successful login.
                Assert.Equal("", vm.ErrorCode);
            }
            string user, pwd;
            bool remember, auto;
            // Read through LoginManager after the platform is gone, so the values come from what
            // the login saved rather than from the server.
            Assert.True(new LoginManager().GetLoginConfig(out user, out pwd, out remember, out auto));
            Assert.Equal("zhang", user);
            Assert.Equal("pw1", pwd);
        }

        [Fact]
        public void Login_Refused_ShowsTheReason()
        {
            LoginUsrCtrlViewModel vm = LoginUsrCtrlViewModel.LoginVM;
            // Every request gets success false with a message, so the login fails at its first
            // call.
            using (new Platform(url => "{\"success\":false,\"message\":\"用户名或密码不正确\"}"))
            {
                vm.UserName = "zhang";
                vm.Password = "wrong";
                // No HttpLoginOK arrives, so WaitLoginOK returns null, and the server's message
                // becomes ErrorCode.
                Assert.Null(WaitLoginOK(vm.Login));
                Assert.Equal("用户名或密码不正确", vm.ErrorCode);
            }

            vm.Password = "";
            // Called directly without waiting; with an empty password, ErrorCode is checked right
            // after the call returns.
            vm.Login();
            Assert.Equal("请输入用户名或密码", vm.ErrorCode);

            //登录后加载数据时拒绝学生账号（MainViewModel.InitData → SendMsg_GetOrgChartFailed），登录界面显示原因
            vm.IsBusy = true;
            // IsBusy was set true beforehand so that the assertion below shows the failure message
            // clears it.
            XMessageManager.MessageMnger.SendMsg_GetOrgChartFailed("当前用户身份是学生，无法登录客户端!");
            Assert.Equal("当前用户身份是学生，无法登录客户端!", vm.ErrorCode);
            Assert.False(vm.IsBusy);
        }

        [Fact]
        public void QrCodeLogin_PollsStateUntilConfirmed_ThenLogsInWithEncryptedString()
        {
            // Counts status polls: the first two answer data.status "1" (waiting) and the third
            // answers "2" with the encrypted string.
            int polls = 0;
            using (Platform server = new Platform(url =>
                url.StartsWith("/services/lexin/qrcodeInfo/getQrcodeKey") ? "{\"codeKey\":\" k9 \"}"
                : url.StartsWith("/services/lexin/qrcodeInfo/getQrcodeStatus") ? (++polls < 3 ? "{\"status\":\"1\",\"data\":{\"status\":\"1\"}}" : "{\"status\":\"1\",\"data\":{\"status\":\"2\",\"encryptedstring\":\"ENC42\"}}")
                : url.StartsWith("/services/lexin/login/ENC42") ? "{\"success\":true,\"userId\":\"u8\",\"configs\":{}}"
                : null))
            {
                //与 QrCodeView 相同：取 key，按 500ms 轮询状态，手机端确认（data.status=2）后用加密串登录
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                string key;
                Assert.True(proxy.GetLoginKey(out key));
                // The reply's codeKey is " k9 " with spaces, and GetLoginKey returns "k9", so the
                // key is trimmed.
                Assert.Equal("k9", key);
                GardaViaQrCodeToken token;
                do
                {
                    Thread.Sleep(500);
                    Assert.True(proxy.GetQrCodeState(key, out token));
                }
                while (token.data.status == "1");
                // Three polls with statuses 1, 1 and 2; the loop leaves on the first status that
                // is not "1".
                Assert.Equal(3, polls);

                // With empty configs, HttpLoginOK carries an empty string instead of a cloud
                // address. Only the /services/lexin/login/ENC42 path answers success, so the
                // encrypted string must be used in the login path.
                Assert.Equal("", WaitLoginOK(() => LoginUsrCtrlViewModel.LoginVM.AsyncLogin(token.data.encryptedstring, true)));
                Assert.Equal("u8", GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId);
                Assert.True(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.isQrcode);
                // The encrypted string from the final poll becomes the stored EncryptedString.
                Assert.Equal("ENC42", GardaViaUserManager.GardaViaMnger.EncryptedString);
            }
        }

        /// <summary>
        /// LocalAppManager.Save 的参数（AppTypeModel）带 WPF 类型的字段，Mono 下不能调用：这里按它写出的格式存一份，再由 InitData 读回
        /// </summary>
        [Fact]
        public void LocalAppManager_ReadsBackTheUsersSavedAppList()
        {
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userId = "u9", accountId = "acc9", configs = new ConfigData { fleafXmppServer = "im.test" } };
            ApplicationDataCacheDir.InitDir();
            LocalAppManager manager = LocalAppManager.Mnger;
            manager.InitData();
            Assert.EndsWith("acc9@im.test_AppList.xml", manager.LocalAppConfigPath);
            // Removes any file left by earlier runs so that the next InitData finds no saved list.
            File.Delete(manager.LocalAppConfigPath);

            //没有保存过：只有“默认”分类，下载到缓存目录
            manager.InitData();
            // With no file, the first category in the config is the default one.
            Assert.Equal("默认", manager.AppConfig.AppTypeItems[0].AppTypeName);
            Assert.True(Directory.Exists(manager.LocalAppExePath));

            XMLAppType type = new XMLAppType("我的应用") { IsExpand = true, AppItems = new List<XMLAppItem>() };
            type.AppItems.Add(new XMLAppItem("阅卷", "yj.exe", "", "1024", "", 3, "a1", "1.2", "http://127.0.0.1/yj"));
            // Written straight to LocalAppConfigPath, so the next InitData reads it instead of
            // building defaults.
            DrariBex.Common.Helpers.XmlSerializerHelper<XMLAppConfig>.Serialize(manager.LocalAppConfigPath,
                new XMLAppConfig { AppDownloadDir = "apps", AppTypeItems = new List<XMLAppType> { type } });
            manager.InitData();
            // The saved AppDownloadDir "apps" replaces the default path exactly as written,
            // relative.
            Assert.Equal("apps", manager.LocalAppExePath);
            Assert.Equal("yj.exe", manager.AppConfig.AppTypeItems[0].AppItems[0].AppExeName);
            Assert.True(manager.AppConfig.AppTypeItems[0].IsExpand);
        }

        /// <summary>
        /// 登录后（MainViewModel.InitData → AllHistoryManager.InitData）打开会话时，旧版 xml 聊天记录转入数据库
        /// </summary>
        [Fact]
        public void OldXmlHistory_IsMovedIntoTheDatabase()
        {
            // Opens the test database first, since converted records are written there.
            CoreDatabase.Open();
            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = new GardaViaLoginData { userId = "u10" };
            ApplicationDataCacheDir.InitDir();
            string bare = "u11@im.test";
            // The history object for this bare JID supplies the folder where old XML files are
            // kept.
            ChartMessageHistory history = new ChartMessageHistory(bare, false);
            XMLHistory xml = new XMLHistory();
            xml.record.Add(new RecordRow { UUID = "x1", UserBare = bare, Msg = "你好", MsgType = "0", receivedTimestamp = "1500000000000" });
            // A single legacy record, saved as 1.xml in that folder.
            DrariBex.Common.Helpers.XmlSerializerHelper<XMLHistory>.Serialize(Path.Combine(history.MessageDir, "1.xml"), xml);

            AllHistoryManager.InitData();
            // The conversion finishes in the background, so the loop below polls the database up
            // to 50 times at 100 ms intervals.
            AllHistoryManager.ConvertMessageHistory(bare);
            List<DT_MessageHistoryRecord> records = null;
            for (int i = 0; i < 50 && (records == null || records.Count == 0); i++)
            {
                Thread.Sleep(100);
                records = DataBaseManager.GetMessageHistory(bare, "", "", -1, 0);
            }
            Assert.Equal("你好", records[0].Msg);
            // receivedTimestamp holds milliseconds since the Unix epoch; the expected text is that
            // instant in UTC in yyyy-MM-dd HH:mm:ss.fff form.
            Assert.Equal("2017-07-14 02:40:00.000", records[0].ReceivedTimestamp);
            // The old message folder is removed once its contents are converted.
            Assert.False(Directory.Exists(history.MessageDir));
        }
    }
}
