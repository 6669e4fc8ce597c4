/*
 * Tests the resource-library upload: HTTP validation through the proxy, then the TCP upload that
 * TaskItemViewModel.StartUpload makes to port 2524 on the ResServerContextPath host. NewTask
 * builds a task without running its constructor. Upload runs StartUpload in the background while a
 * test-supplied serve action plays the server. Receive reads one upload's header strings in
 * writeUTF form and, for folders, answers with a length-prefixed folder id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using static DrariBex.Core.GardaVia.GardaViaUserManager;
using DrariBex.CustomizationReourses;
using DrariBex.ResLibUploadControl.ResLib;
using Xunit;

namespace DrariBex.Tests.ResLib
{
    /// <summary>
    /// 资源库上传：先经 HTTP 验证，再以 TCP 把文件发到资源服务器（ResServerContextPath 的主机）的 2524 端口
    /// </summary>
    [Collection("Core")]
    public class ResLibUploadTests
    {
        public ResLibUploadTests()
        {
            GardaViaMnger.NorrolixLoginInfo = new NorrolixLoginData { userId = "u1" };
            SettingsFactory.CurrentSettings.ResServerContextPath = "http://127.0.0.1/zy";
        }

        /// <summary>
        /// 按 InitData 验证通过后的样子建任务（构造函数的 InitData 用到 WPF 的 Application，Mono 下无法运行）
        /// </summary>
        static TaskItemViewModel NewTask(params UploadFileModel[] files)
        {
            // GetUninitializedObject creates the instance without running any constructor, so
            // every field stays at its default except those set below.
            TaskItemViewModel task = (TaskItemViewModel)FormatterServices.GetUninitializedObject(typeof(TaskItemViewModel));
            // strTopFolderId is private and is set by reflection; it appears as the fourth header
            // field ("top").
            typeof(TaskItemViewModel).GetField("strTopFolderId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(task, "top");
            task.UploadFiles = new ObservableCollection<UploadFileModel>(files);
            // IsFile follows only the first item.
            task.IsFile = files[0].IsFile;
            task.Size = files.Sum(item => item.Size);
            return task;
        }

        static string NewDir(params string[] subFolders)
        {
            // Creates a unique temp folder on each call; subFolders can be nested paths such as
            // "A/A1", and "" creates only the root.
            string dir = Path.Combine(Path.GetTempPath(), "reslib_" + Guid.NewGuid().ToString("N"));
            foreach (string sub in subFolders)
            {
                Directory.CreateDirectory(Path.Combine(dir, sub));
            }
            return dir;
        }

        /// <summary>
        /// 在127.0.0.1:2524起资源服务器，task 在后台上传时由 serve 应答
        /// </summary>
        static void Upload(TaskItemViewModel task, Action<TcpListener> serve)
        {
            // The uploader's port is fixed at 2524; ReuseAddress lets back-to-back tests bind it
            // again.
            TcpListener server = new TcpListener(IPAddress.Loopback, 2524);
            server.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            server.Start();
            try
            {
                // StartUpload runs on another thread while serve accepts connections on this one;
                // the test fails if the upload has not returned within 20 s.
                Task upload = Task.Run(() => task.StartUpload());
                serve(server);
                Assert.True(upload.Wait(20000));
            }
            finally
            {
                // Stopping in finally frees the port even when serve or the wait fails.
                server.Stop();
            }
        }

        static byte[] ReadBytes(Stream s, int n)
        {
            byte[] b = new byte[n];
            int offset = 0, read;
            // Loops because a single Read can return fewer bytes than asked for; at end of stream
            // it stops early and the rest stays zero.
            while (offset < n && (read = s.Read(b, offset, n - offset)) > 0)
            {
                offset += read;
            }
            return b;
        }

        /// <summary>
        /// 读 Java DataOutputStream.writeUTF 格式的字符串
        /// </summary>
        static string ReadUTF(Stream s)
        {
            byte[] len = ReadBytes(s, 2);
            // The length is a big-endian 16-bit count of the UTF-8 bytes that follow: 0x00 0x05
            // means five bytes.
            return Encoding.UTF8.GetString(ReadBytes(s, len[0] << 8 | len[1]));
        }

        /// <summary>
        /// 收下一次上传的开头：文件为 "false",名称,父文件夹,资源库,用户,长度；文件夹为 "true",名称,父文件夹,资源库,用户，并以 folderId 应答
        /// </summary>
        static List<string> Receive(TcpListener server, string folderId = null, Action beforeReply = null)
        {
            using (TcpClient client = server.AcceptTcpClient())
            {
                NetworkStream s = client.GetStream();
                List<string> header = new List<string> { ReadUTF(s) };
                // A first string of "true" marks a folder, followed by 4 more fields; otherwise it
                // is a file, followed by 5 more fields, the last being its length.
                for (int i = header[0] == "true" ? 4 : 5; i > 0; i--)
                {
                    header.Add(ReadUTF(s));
                }
                // With folderId null, nothing is written back.
                if (folderId != null)
                {
                    // beforeReply runs after the header is read but before the answer, so a test
                    // can act mid-upload, such as stopping the task.
                    if (beforeReply != null)
                    {
                        beforeReply();
                    }
                    byte[] r = Encoding.UTF8.GetBytes(folderId);
                    // The answer uses the same two-byte big-endian length prefix: "FA" goes out as
                    // 00 02 46 41.
                    s.Write(new byte[] { (byte)(r.Length >> 8), (byte)r.Length }.Concat(r).ToArray(), 0, r.Length + 2);
                }
                return header;
            }
        }

        /// <summary>
        /// 先验证类型和大小，再把文件发到资源服务器。
        /// 只比对到文件头：Mono 的 FileStream.Lock 对只读流报 "Lock violation"，客户端在发内容前即失败（Windows 下无此问题）
        /// </summary>
        [Fact]
        public void Upload_ValidatesTypeAndSizeThenSendsFileToResServer()
        {
            string dir = NewDir("");
            // 700 × 1024 = 716800 zero bytes, the size expected both in the validate body and in
            // the header.
            File.WriteAllBytes(Path.Combine(dir, "课件.dat"), new byte[700 * 1024]);
            string body = null;
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            HttpListener http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            Task.Run(() =>
            {
                // Serves exactly two requests, the filter-types call and the validate call; any
                // path other than validate.do gets the forbidden-types reply.
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext ctx = http.GetContext();
                    string reply = "{\"forbiddenTypes\":[\".exe\"]}";
                    if (ctx.Request.Url.AbsolutePath == "/zy/resource/store/upload/validate.do")
                    {
                        // The body is URL-unescaped so that the Chinese file name can be matched
                        // as text.
                        body = Uri.UnescapeDataString(new StreamReader(ctx.Request.InputStream).ReadToEnd());
                        reply = "{\"success\":true,\"message\":\"\"}";
                    }
                    ctx.Response.Close(Encoding.UTF8.GetBytes(reply), false);
                }
            });
            SettingsFactory.CurrentSettings.ResServerContextPath = "http://127.0.0.1:" + port + "/zy";
            FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
            ResLibFilterType types;
            ResLibValidateResult valid;
            proxy.GetUploadFilterTypes(out types);
            proxy.UploadValidate("p1", "top", "课件.dat", null, 700 * 1024, out valid);
            http.Close();
            Assert.Equal(new[] { ".exe" }, types.forbiddenTypes);
            Assert.True(valid.success);
            Assert.Contains("课件.dat", body);
            Assert.Contains("716800", body);

            SettingsFactory.CurrentSettings.ResServerContextPath = "http://127.0.0.1/zy";
            TaskItemViewModel task = NewTask(new UploadFileModel(Path.Combine(dir, "课件.dat"), "p1", "资源库"));
            List<string> header = null;
            Upload(task, server => header = Receive(server));
            // Header fields: not a folder, name, parent folder p1, top folder, user u1, byte
            // length.
            Assert.Equal(new[] { "false", "课件.dat", "p1", "top", "u1", "716800" }, header);
        }

        /// <summary>
        /// 停止后继续：已完成的不再上传，从第一个未完成的接着传；子文件夹建在服务器返回的文件夹下
        /// </summary>
        [Fact]
        public void StoppedTask_ContinueResumesFromFirstUnfinishedItem()
        {
            string dir = NewDir("A/A1", "B");
            UploadFileModel a = new UploadFileModel(Path.Combine(dir, "A"), "p1", "资源库");
            // Three items in order: folder A, its subfolder A1, and folder B.
            TaskItemViewModel task = NewTask(a, a.Children[0], new UploadFileModel(Path.Combine(dir, "B"), "p1", "资源库"));
            // The server calls StopUpload before answering A's header with FA, so A finishes and
            // the task stops before A1.
            Upload(task, server => Receive(server, "FA", task.StopUpload));
            Assert.Equal(UploadState.Stop, task.UploadState);
            // CurrentSize is 1 after A alone and 3 after all three items, so each finished folder
            // counts as one.
            Assert.Equal(1, task.CurrentSize);

            List<string> a1 = null, b = null;
            // The second run sends only A1 and then B; A is not sent again.
            Upload(task, server =>
            {
                a1 = Receive(server, "FA1");
                b = Receive(server, "FB");
            });
            // A1's parent is FA, the id the server returned for A in the first run.
            Assert.Equal(new[] { "true", "A1", "FA", "top", "u1" }, a1);
            Assert.Equal("B", b[1]);
            Assert.Equal(UploadState.Complate, task.UploadState);
            Assert.Equal(3, task.CurrentSize);
        }

        /// <summary>
        /// 服务器建文件夹失败（应答 "0\..."）：文件夹不算完成，任务为上传失败，其下的项不以应答文字为父文件夹
        /// </summary>
        [Fact]
        public void FolderRefusedByServer_FailsTaskAndChildrenKeepTheirParent()
        {
            string dir = NewDir("A/A1");
            UploadFileModel a = new UploadFileModel(Path.Combine(dir, "A"), "p1", "资源库");
            TaskItemViewModel task = NewTask(a);
            // A reply beginning with "0\" is taken as a refusal, not as an id.
            Upload(task, server => Receive(server, "0\\创建失败"));
            Assert.Equal(UploadState.UploadFailed, a.UploadState);
            Assert.Equal(UploadState.UploadFailed, task.UploadState);
            // A1 keeps p1 as its parent instead of taking the reply text.
            Assert.Equal("p1", a.Children[0].ParentFolderId);
        }

        /// <summary>
        /// 文件夹Id的应答分两段到达（先长度，后内容）时也读全，其下的项建在该文件夹下
        /// </summary>
        [Fact]
        public void FolderIdReplyArrivingInTwoParts_IsReadWhole()
        {
            string dir = NewDir("A/A1");
            UploadFileModel a = new UploadFileModel(Path.Combine(dir, "A"), "p1", "资源库");
            TaskItemViewModel task = NewTask(a);
            Upload(task, server =>
            {
                using (TcpClient client = server.AcceptTcpClient())
                {
                    NetworkStream s = client.GetStream();
                    // A folder header has five strings, and all of them are read before the answer
                    // is written.
                    for (int i = 0; i < 5; i++)
                    {
                        ReadUTF(s);
                    }
                    // The length prefix 00 02 is flushed alone, and the two bytes of "FA" follow
                    // 300 ms later, so the client must keep reading until the full id has arrived.
                    s.Write(new byte[] { 0, 2 }, 0, 2);
                    s.Flush();
                    System.Threading.Thread.Sleep(300);
                    s.Write(Encoding.UTF8.GetBytes("FA"), 0, 2);
                }
            });
            Assert.Equal(UploadState.Complate, task.UploadState);
            Assert.Equal("FA", a.Children[0].ParentFolderId);
        }
    }
}
