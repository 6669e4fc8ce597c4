using System;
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
using DrariBex.Core.Data;
using DrariBex.Core.GardaVia;
using DrariBex.CustomizationReourses;
using DrariBex.SkyDrive.Core;
using DrariBex.SkyDrive.ViewModel;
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
                ReadUtf(s);
                ReadUtf(s);
                ReadUtf(s);
                WriteUtf(s, content.Length.ToString());
                Thread.Sleep(200);
                WriteUtf(s, "md5-of-whole-file");
                string offset = ReadUtf(s);
                int from = int.Parse(offset);
                s.Write(content, from, content.Length - from);
                Thread.Sleep(200);
                return offset;
            }
        }

        static void WriteUtf(NetworkStream s, string text)
        {
            //长度与内容一次写出：客户端每次只读一块
            byte[] data = Encoding.UTF8.GetBytes(text);
            byte[] block = new byte[] { (byte)(data.Length >> 8), (byte)data.Length }.Concat(data).ToArray();
            s.Write(block, 0, block.Length);
        }

        static string ReadUtf(NetworkStream s)
        {
            byte[] head = ReadExactly(s, 2);
            return Encoding.UTF8.GetString(ReadExactly(s, (head[0] << 8) | head[1]));
        }

        static byte[] ReadExactly(NetworkStream s, int count)
        {
            byte[] data = new byte[count];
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
            File.WriteAllBytes(temp, content.Take(8).ToArray());

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            SettingsFactory.CurrentSettings.HttpServerIP = "127.0.0.1";
            MainConstantConfig.DownloadFilePort = ((IPEndPoint)listener.LocalEndpoint).Port;
            GardaViaUserManager.GardaViaMnger.LoginInfo = new HttpUserInfo() { userId = "u1" };
            Task<string> server = Task.Run(() => ServeDownload(listener, content));
            try
            {
                FileInfoViewModel file = new FileInfoViewModel("a.bin", DrariBex.Core.Data.FileOrFolderType.File);
                file.FileInfo.id = "f1";
                file.FilePath = target;
                new CSharpResumeTransmissionDown(file).offLineFileTransferRecovery();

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
        public void XmlLocalCache_KeepsRecordsAndDeletesFolderWithItsFiles()
        {
            string user = "t" + Guid.NewGuid().ToString("N");
            XmlLocalCache cache = new XmlLocalCache(user, "127.0.0.1");
            try
            {
                Assert.True(cache.AddItem(new ItemRecord(null, "document", "全部文件", 0, 0, true)));
                Assert.True(cache.AddItem(new ItemRecord("document", "d1", "资料", 0, 1000, true)));
                Assert.True(cache.AddItem(new ItemRecord("d1", "f1", "a.txt", 12, 1000, false)));
                //同一项不重复记录，非根项须有父项
                Assert.False(cache.AddItem(new ItemRecord("d1", "f1", "a.txt", 12, 1000, false)));
                Assert.False(cache.AddItem(new ItemRecord(null, "f2", "b.txt", 1, 1000, false)));
                cache.Save();
                Assert.Contains("Name=\"a.txt\"", File.ReadAllText(cache.LocalFileXmlConfigPath));

                ItemRecord[] inside;
                cache.GetItems("d1", out inside);
                Assert.Equal(12, inside.Single().size);

                //删除文件夹时其下的文件一并删除
                Assert.True(cache.DeleteItem("d1"));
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
            Assert.Equal("scrq", SortConverter.GetSortBy(SortBy.Time));
            Assert.Equal("asc", SortConverter.GetSortFor(SortForward.Up));
            Assert.Equal("desc", SortConverter.GetSortFor(SortForward.Down));
        }

        [Fact]
        public void Paste_RefusesFolderIntoItselfOrItsSubfolder()
        {
            ItemModel folder = ItemModelFactory.GetFolderModel("d1", "资料", null);
            ItemModel sub = ItemModelFactory.GetFolderModel("d2", "子文件夹", null);
            folder.Children.Add(sub);
            //粘贴前对每个源项的检查（PasteTo 在后台线程中调用，不通过时提示并不粘贴）
            MethodInfo check = typeof(CopyCutPasteManager).GetMethod("IsNotExistItem", BindingFlags.NonPublic | BindingFlags.Instance);
            CopyCutPasteManager manager = new CopyCutPasteManager();

            Assert.False((bool)check.Invoke(manager, new object[] { folder, folder }));
            Assert.False((bool)check.Invoke(manager, new object[] { folder, sub }));
            Assert.True((bool)check.Invoke(manager, new object[] { sub, folder }));
        }
    }
}
