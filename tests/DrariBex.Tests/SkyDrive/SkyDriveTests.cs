/*
 * Tests the cloud drive client: a resumed download over a raw TCP exchange, the MD5 helper, the
 * local XML record cache, sort keys, the paste check, parsing of the launch argument, folder
 * upload and sharing, paging, and restoring from the recycle bin. The download server speaks in
 * strings, each sent as a two-byte big-endian length followed by UTF-8 bytes. The HTTP tests use
 * RouteServer, which records each request as its path, a space and its decoded body. Tests that
 * change shared singletons (login info, settings, MyDocumentManager.Mnger) put them back in
 * finally, and the "Core" collection keeps them from running in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DrariBex.Core;
using DrariBex.Core.Config;
using DrariBex.Common.Helper;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Helper;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using DrariBex.CustomizationReourses;
using DrariBex.SkyDrive.Core;
using DrariBex.SkyDrive.ViewModel;
using DrariBex.Tests.Core;
using SortBy = DrariBex.SkyDrive.Core.SortBy;
using SortForward = DrariBex.SkyDrive.Core.SortForward;
using Xunit;

namespace DrariBex.Tests.SkyDrive
{
    [Collection("Core")]
    public class SkyDriveTests
    {
        /// <summary>
        /// 下载服务器的一次应答：读文件Id、类型、用户Id，回总长度和校验，读续传位置后发出其后的字节
        /// </summary>
        static string ServeDownload(TcpListener listener, byte[] content)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                NetworkStream s = client.GetStream();
                // The client sends file id, type and user id in that order; the server reads them
                // only to stay in step.
                ReadUtf(s);
                ReadUtf(s);
                ReadUtf(s);
                // The total length goes out as decimal text, for example "20" for the 20-byte
                // content below.
                WriteUtf(s, content.Length.ToString());
                // The pause keeps the length and the checksum from arriving together, since the
                // client reads one block per string.
                Thread.Sleep(200);
                WriteUtf(s, "md5-of-whole-file");
                string offset = ReadUtf(s);
                // The offset is the number of bytes the client already holds. With 8 bytes in the
                // temp file, from = 8, and bytes 8 to 19 ("89ABCDEFGHIJ") are written.
                int from = int.Parse(offset);
                s.Write(content, from, content.Length - from);
                // This gives the client time to read the tail before the using block closes the
                // connection.
                Thread.Sleep(200);
                return offset;
            }
        }

        static void WriteUtf(NetworkStream s, string text)
        {
            //长度与内容一次写出：客户端每次只读一块
            byte[] data = Encoding.UTF8.GetBytes(text);
            // Only the low 16 bits of the length are written, so a string must stay under 65536
            // bytes. "20", for example, becomes 00 02 '2' '0'.
            byte[] block = new byte[] { (byte)(data.Length >> 8), (byte)data.Length }.Concat(data).ToArray();
            s.Write(block, 0, block.Length);
        }

        static string ReadUtf(NetworkStream s)
        {
            byte[] head = ReadExactly(s, 2);
            // This mirrors WriteUtf. A head of 00 05 means five UTF-8 bytes follow.
            return Encoding.UTF8.GetString(ReadExactly(s, (head[0] << 8) | head[1]));
        }

        static byte[] ReadExactly(NetworkStream s, int count)
        {
            byte[] data = new byte[count];
            // NetworkStream.Read may return fewer bytes than asked for, so the loop keeps reading
            // until count bytes have arrived.
            for (int read = 0; read < count;)
            {
                read += s.Read(data, read, count - read);
            }
            return data;
        }

        [Fact]
        public void Download_ResumesPartialFileAndWritesServedBytes()
        {
            byte[] content = Encoding.ASCII.GetBytes("0123456789ABCDEFGHIJ");
            string root = Path.Combine(Path.GetTempPath(), "sd" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            //未完成的部分在 目标所在目录\文件Id.temp（DownLoadTaskItemViewModel 逐个文件经此类下载）
            string target = Path.Combine(root, "a.bin");
            string temp = root + "\\f1.temp";
            // The first 8 bytes ("01234567") stand for an interrupted download, so the client
            // should ask to resume at 8.
            File.WriteAllBytes(temp, content.Take(8).ToArray());

            // Port 0 lets the system pick a free port, which is then passed to the client through
            // DownloadFilePort.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The client takes the server address, port and user id from these shared settings.
            SettingsFactory.CurrentSettings.HttpServerIP = "127.0.0.1";
            MainConstantConfig.DownloadFilePort = ((IPEndPoint)listener.LocalEndpoint).Port;
            GardaViaUserManager.GardaViaMnger.LoginInfo = new HttpUserInfo() { userId = "u1" };
            // The server runs on a worker thread, so the client call on this thread can talk to
            // it.
            Task<string> server = Task.Run(() => ServeDownload(listener, content));
            try
            {
                FileInfoViewModel file = new FileInfoViewModel("a.bin", DrariBex.Core.Data.FileOrFolderType.File);
                // The id f1 names the temp file that was written above.
                file.FileInfo.id = "f1";
                file.FilePath = target;
                new CSharpResumeTransmissionDown(file).offLineFileTransferRecovery();

                // An offset of "8" proves a resume rather than a restart. The final file must hold
                // all 20 bytes (8 local + 12 served), and the temp file must be gone.
                Assert.True(server.Wait(10000));
                Assert.Equal("8", server.Result);
                Assert.Equal(OperationState.DownloadComplated, file.OperationState);
                Assert.Equal(content, File.ReadAllBytes(target));
                Assert.False(File.Exists(temp));
            }
            finally
            {
                listener.Stop();
                File.Delete(temp);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void MD5File_OfAnEmptyFile_GivesTheEmptyDigest()
        {
            string path = Path.GetTempFileName();
            try
            {
                // GetTempFileName creates a zero-byte file. The expected text is the standard MD5
                // of empty input in uppercase hex, so the helper's output format is checked as
                // well.
                Assert.Equal("D41D8CD98F00B204E9800998ECF8427E", FileMD5Checksum.MD5File(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void XmlLocalCache_KeepsRecordsAndDeletesFolderWithItsFiles()
        {
            // A fresh user name each run gives the cache its own user.
            string user = "t" + Guid.NewGuid().ToString("N");
            XmlLocalCache cache = new XmlLocalCache(user, "127.0.0.1");
            try
            {
                // The tree is a root, a folder d1 under it and a 12-byte file f1 in d1. The first
                // argument is the parent id, null only for the root, and the last flag is true for
                // the two containers and false for the file.
                Assert.True(cache.AddItem(new ItemRecord(null, "document", "全部文件", 0, 0, true)));
                Assert.True(cache.AddItem(new ItemRecord("document", "d1", "资料", 0, 1000, true)));
                Assert.True(cache.AddItem(new ItemRecord("d1", "f1", "a.txt", 12, 1000, false)));
                //同一项不重复记录，非根项须有父项
                Assert.False(cache.AddItem(new ItemRecord("d1", "f1", "a.txt", 12, 1000, false)));
                Assert.False(cache.AddItem(new ItemRecord(null, "f2", "b.txt", 1, 1000, false)));
                cache.Save();
                // Save writes the records to LocalFileXmlConfigPath, where each item appears with
                // a Name attribute.
                Assert.Contains("Name=\"a.txt\"", File.ReadAllText(cache.LocalFileXmlConfigPath));

                ItemRecord[] inside;
                cache.GetItems("d1", out inside);
                Assert.Equal(12, inside.Single().size);

                //删除文件夹时其下的文件一并删除
                Assert.True(cache.DeleteItem("d1"));
                // After the delete, GetItems gives null rather than an empty array, while the root
                // is kept.
                cache.GetItems("d1", out inside);
                Assert.Null(inside);
                Assert.True(cache.IsExistItem("document"));
            }
            finally
            {
                File.Delete(cache.LocalFileXmlConfigPath);
            }
        }

        [Fact]
        public void SortConverter_GivesServerOrderForNameSizeDateBothWays()
        {
            Assert.Equal("name", SortConverter.GetSortBy(SortBy.Name));
            Assert.Equal("size", SortConverter.GetSortBy(SortBy.Size));
            // Time maps to the server key "scrq", not to "time".
            Assert.Equal("scrq", SortConverter.GetSortBy(SortBy.Time));
            Assert.Equal("asc", SortConverter.GetSortFor(SortForward.Up));
            Assert.Equal("desc", SortConverter.GetSortFor(SortForward.Down));
        }

        [Fact]
        public void Paste_RefusesFolderIntoItselfOrItsSubfolder()
        {
            ItemModel folder = ItemModelFactory.GetFolderModel("d1", "资料", null);
            ItemModel sub = ItemModelFactory.GetFolderModel("d2", "子文件夹", null);
            // sub is linked as a child so that the check can find it by walking Children.
            folder.Children.Add(sub);
            //粘贴前对每个源项的检查（PasteTo 在后台线程中调用，不通过时提示并不粘贴）
            MethodInfo check = typeof(CopyCutPasteManager).GetMethod("IsNotExistItem", BindingFlags.NonPublic | BindingFlags.Instance);
            CopyCutPasteManager manager = new CopyCutPasteManager();

            // The check is false when the second item is the first folder itself or one of its
            // descendants, and true for a child pasted into its parent.
            Assert.False((bool)check.Invoke(manager, new object[] { folder, folder }));
            Assert.False((bool)check.Invoke(manager, new object[] { folder, sub }));
            Assert.True((bool)check.Invoke(manager, new object[] { sub, folder }));
        }

        /// <summary>
        /// 云盘服务器（RouteServer）收到的、路径以 name 结尾的最后一次请求的正文（已解码）
        /// </summary>
        static string Body(RouteServer server, string name)
        {
            // Last throws if no recorded path ends with name. For "/x/pan.do
            // fileIds=t1&folderId=d9" the result is "fileIds=t1&folderId=d9".
            string request = server.Requests.Last(r => r.Split(' ')[0].EndsWith(name));
            return request.Substring(request.IndexOf(' ') + 1);
        }

        /// <summary>
        /// 打开云盘：客户端 SkyDriveMnger.SendMsgToSkyDrive 以逗号分隔的11段参数启动 SkyDrive1.exe（登录信息加密），云盘 RecvMsg 读回账号、密码、分享标记和登录信息，
        /// 此后云盘的请求带登录令牌；段数不对时不读。
        /// 参数按 SendMsgToSkyDrive 的格式写出：它在测试宿主目录（SDK 的 TestHostNetFramework）中找 SkyDrive1.exe，测试无法在那里截下进程参数
        /// </summary>
        [Fact]
        public void RecvMsg_ReadsBackUserPasswordShareAndLoginFromSendMsgToSkyDriveArgument()
        {
            // Segments 7 to 9 (cookie, platform login, cloud login) are triple-DES encrypted and
            // hex-encoded with this helper.
            XFCryptUtil des = new XFCryptUtil("PLACEHOLDER_TRIPLE_DES_KEY");
            // Segments 4 to 6 (false, false, true) come back as background, close and changed, as
            // the asserts below show.
            string arg = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}", "zhangsan", "pwd", "lisi", "李四", false, false, true,
                des.ThreeDesEncryptHEX("JSESSIONID=1"),
                des.ThreeDesEncryptHEX(JsonHelper.ToJson(new GardaViaLoginData() { username = "zhangsan" })),
                des.ThreeDesEncryptHEX(JsonHelper.ToJson(new NorrolixLoginData() { userId = "u1", token = "tok" })),
                "ToMe");
            string user, password, other, otherText, share;
            bool background, close, changed;

            // Besides the out values, RecvMsg sets the shared login data and the Authorization
            // header of NorrolixHttpItem.
            SkyDriveMnger.RecvMsg(arg, out user, out password, out other, out otherText, out background, out close, out changed, out share);
            Assert.Equal(new[] { "zhangsan", "pwd", "lisi", "李四", "ToMe" }, new[] { user, password, other, otherText, share });
            Assert.False(background || close);
            Assert.True(changed);
            Assert.Equal("zhangsan", GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.username);
            Assert.Equal("u1", GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.userId);
            // The decrypted token "tok" becomes "Bearer tok".
            Assert.Equal("Bearer tok", FensaVioProxy.NorrolixHttpItem.Header["Authorization"]);

            // With three segments instead of eleven nothing is read, so user stays null.
            SkyDriveMnger.RecvMsg("zhangsan,pwd,ToMe", out user, out password, out other, out otherText, out background, out close, out changed, out share);
            Assert.Null(user);
        }

        /// <summary>
        /// 上传文件夹到云盘的文件夹并分享：先在目标文件夹下建同名文件夹，其下文件经 http 上传后存入新文件夹，完成后把文件夹连同留言分享给选中的人员
        /// </summary>
        [Fact]
        public void UploadTask_UploadsFolderIntoTargetFolderThenSharesItWithRecipients()
        {
            // The folder is named 资料 inside a unique temp directory, so cleanup can delete the
            // parent directory.
            string dir = Path.Combine(Path.GetTempPath(), "sd" + Guid.NewGuid().ToString("N"), "资料");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.txt"), "hello");
            GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo = new NorrolixLoginData() { userId = "u1" };
            // Each endpoint gets a fixed reply. uploadFolder creates d9, upload returns temp id
            // t1, pan.do files t1 into d9, and share.do succeeds.
            RouteServer http = new RouteServer(new Dictionary<string, string>()
            {
                { "/uploadFolder.do", "{\"status\":\"1\",\"id\":\"d9\"}" },
                { "/upload.do", "{\"fileId\":\"t1\"}" },
                { "/pan.do", "{\"status\":\"1\",\"fileIds\":[\"f9\"]}" },
                { "/share.do", "{\"status\":\"1\"}" },
            });
            try
            {
                // The arguments are the local folder, the target's display name, the target folder
                // id d1 and the recipient list.
                UploadTaskItemViewModel task = new UploadTaskItemViewModel(dir, "全部文件", "d1", new List<string>() { "u2" }) { ShareMemo = "看看" };
                // StartUpload runs on this thread, and the asserts rely on it having finished when
                // it returns.
                task.StartUpload();

                Assert.Equal(UploadState.ShareComplate, task.UploadState);
                // The ids pass along the chain: d1 becomes the parent, t1 and d9 are sent together
                // to pan.do, and d9 with recipient u2 and the memo is sent to share.do.
                Assert.Contains("parentId=d1", Body(http, "/uploadFolder.do"));
                Assert.Contains("hello", Body(http, "/upload.do"));
                Assert.Contains("fileIds=t1", Body(http, "/pan.do"));
                Assert.Contains("folderId=d9", Body(http, "/pan.do"));
                Assert.Contains("folderIds=d9", Body(http, "/share.do"));
                Assert.Contains("\"u2\"", Body(http, "/share.do"));
                Assert.Contains("remark=看看", Body(http, "/share.do"));
            }
            finally
            {
                http.Dispose();
                Directory.Delete(Path.GetDirectoryName(dir), true);
            }
        }

        /// <summary>
        /// 滚动到底加载下一页：上一页还在等服务器应答时再次滚到底，不再起第二个线程，下一页只取一次
        /// </summary>
        [Fact]
        public void LoadMore_WhilePageStillLoading_FetchesNextPageOnce()
        {
            GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo = new NorrolixLoginData() { userId = "u1" };
            ManualResetEventSlim entered = new ManualResetEventSlim();
            ManualResetEventSlim release = new ManualResetEventSlim();
            // Every request blocks until release is set, which keeps the first page in flight;
            // entered shows the request has arrived.
            RouteServer http = new RouteServer(url =>
            {
                entered.Set();
                release.Wait(10000);
                return "{\"files\":[{\"id\":\"f9\",\"fileName\":\"b.doc\"}],\"totalCount\":120,\"totalpages\":3}";
            });
            MyDocumentManager manager = MyDocumentManager.Mnger;
            try
            {
                // With 3 pages in total and 1 received, a next page exists.
                manager.iTotalPage = 3;
                manager.iRecvTotalPage = 1;
                manager.GetMyDocumentFiles("document", SortBy.Time, SortForward.Down);
                Assert.True(entered.Wait(10000));
                //滚到底时滚动事件接连触发
                for (int i = 0; i < 10; i++)
                {
                    Thread.Sleep(30);
                    manager.GetMyDocumentFiles("document", SortBy.Time, SortForward.Down);
                }
                release.Set();
                // The second gives the single fetch time to finish and count its page.
                Thread.Sleep(1000);

                // The page counter moves from 1 to 2 exactly once.
                Assert.Equal(2, manager.iRecvTotalPage);
                Assert.Single(http.Requests);
            }
            finally
            {
                release.Set();
                http.Dispose();
                manager.iTotalPage = 0;
                manager.iRecvTotalPage = 0;
            }
        }

        /// <summary>
        /// 打开文件夹时服务器不可用：列表仍刷新为空，不保留上一个文件夹的文件与页数
        /// </summary>
        [Fact]
        public void OpenFolder_ServerUnavailable_ShowsAnEmptyList()
        {
            GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo = new NorrolixLoginData() { userId = "u1" };
            MyDocumentManager manager = MyDocumentManager.Mnger;
            List<ItemModel> shown = null;
            // The handler keeps whatever list RefreshList passes, so the test can check that the
            // event ran at all.
            Action<int, IEnumerable<ItemModel>> refresh = (count, items) => shown = items.ToList();
            manager.RefreshList += refresh;
            try
            {
                // A stale page count stands for the previously opened folder.
                manager.iTotalPage = 3;
                // A 500 reply with an empty body makes the server unavailable.
                using (new CoreServer(500, ""))
                {
                    manager.RefreshMyDocumentFiles("document", SortBy.Time, SortForward.Down);
                }
                Assert.NotNull(shown);
                Assert.Empty(shown);
                // The page count is reset along with the list.
                Assert.Equal(0, manager.iTotalPage);
            }
            finally
            {
                // Unsubscribing stops the singleton from calling this test's lambda later.
                manager.RefreshList -= refresh;
                manager.iTotalPage = 0;
                manager.iRecvTotalPage = 0;
            }
        }

        /// <summary>
        /// 暂停后再开始：暂停前的线程传完当前文件即退出，再开始的线程只传余下的文件，每个文件只上传一次
        /// </summary>
        [Fact]
        public void UploadTask_StopThenStartWhileFileUploading_UploadsEachFileOnce()
        {
            string dir = Path.Combine(Path.GetTempPath(), "sd" + Guid.NewGuid().ToString("N"), "资料");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.txt"), "hello");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "world");
            GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo = new NorrolixLoginData() { userId = "u1" };
            ManualResetEventSlim entered = new ManualResetEventSlim();
            ManualResetEventSlim release = new ManualResetEventSlim();
            // Creating the folder returns d9, each file upload blocks until release, pan.do files
            // the upload, and any other path gets an empty reply.
            RouteServer http = new RouteServer(url =>
            {
                string path = url.Split('?')[0];
                if (path.EndsWith("/uploadFolder.do"))
                {
                    return "{\"status\":\"1\",\"id\":\"d9\"}";
                }
                if (path.EndsWith("/upload.do"))
                {
                    entered.Set();
                    release.Wait(10000);
                    return "{\"fileId\":\"t1\"}";
                }
                return path.EndsWith("/pan.do") ? "{\"status\":\"1\",\"fileIds\":[\"f9\"]}" : "";
            });
            try
            {
                // Recipients are null, so no share follows and the end state is Complate rather
                // than ShareComplate.
                UploadTaskItemViewModel task = new UploadTaskItemViewModel(dir, "全部文件", "d1", null);
                Task first = Task.Run(() => task.StartUpload());
                Assert.True(entered.Wait(10000));
                // The stop comes while the first run is blocked inside a.txt's upload.
                task.StopUpload();
                Task second = Task.Run(() => task.StartUpload());
                // The delay lets the second run start before the blocked upload is released.
                Thread.Sleep(300);
                release.Set();

                Assert.True(Task.WaitAll(new[] { first, second }, 10000));
                Assert.Equal(UploadState.Complate, task.UploadState);
                // Two uploads for two files means no file was sent by both runs.
                Assert.Equal(2, http.Requests.Count(r => r.Split(' ')[0].EndsWith("/upload.do")));
            }
            finally
            {
                // Setting release again keeps a handler blocked by a failed assert from waiting
                // its full 10 seconds.
                release.Set();
                http.Dispose();
                Directory.Delete(Path.GetDirectoryName(dir), true);
            }
        }

        /// <summary>
        /// 从回收站还原：选中项的Id以逗号相连发给服务器，按应答的 status 报告成败
        /// </summary>
        [Fact]
        public void RestoreRecycle_SendsSelectedIdsAndReportsServerStatus()
        {
            GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo = new NorrolixLoginData() { userId = "u1" };
            // The reply table is kept in a variable so that the second case can change the answer.
            Dictionary<string, string> replies = new Dictionary<string, string>() { { "/recover.do", "{\"status\":\"1\"}" } };
            RouteServer http = new RouteServer(replies);
            try
            {
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                Assert.True(proxy.RestoreRecycle(new List<string>() { "f1", "d2" }));
                // Selected ids are sent comma-joined, for example f1 and d2 as "f1,d2".
                Assert.Contains("fileIds=f1,d2", Body(http, "/recover.do"));

                // A status of "0" makes RestoreRecycle return false.
                replies["/recover.do"] = "{\"status\":\"0\"}";
                Assert.False(proxy.RestoreRecycle(new List<string>() { "f1" }));
            }
            finally
            {
                http.Dispose();
            }
        }
    }
}
