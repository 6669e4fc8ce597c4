using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using DrariBex.Contacts.GroupEx;
using DrariBex.Core.FensaVio.Config;
using DrariBex.CustomizationReourses;
using Xunit;

namespace DrariBex.Tests.Contacts2
{
    /// <summary>
    /// 群文件上传（job 32）：文件先进 OSS（本地文件夹中的替身），再把 OSS 返回的信息交给平台的 UploadGroupFile
    /// </summary>
    [Collection("Core")]
    public class GroupFileUploadTests
    {
        string ossRoot, uploadBody;

        /// <summary>
        /// 平台指向127.0.0.1上的HttpListener：STS 请求答 OSS 配置，其余（群文件保存）答 uploadReply
        /// </summary>
        HttpUploadModel Upload(string uploadReply, out bool complate, out bool error)
        {
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            SettingsFactory.CurrentSettings.FensaVioServer = "http://127.0.0.1:" + port;
            ossRoot = Path.Combine(Path.GetTempPath(), "contacts2_oss_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("ALIYUN_OSS_LOCAL_ROOT", ossRoot);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    string reply = uploadReply;
                    if (ctx.Request.RawUrl.Contains("/ossAuth/getStsInfo"))
                    {
                        reply = "{\"success\":true,\"data\":{\"bucket\":\"b1\",\"endpoint\":\"oss.local\",\"durationMillisecond\":3600000}}";
                    }
                    else
                    {
                        uploadBody = HttpUtility.UrlDecode(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd());
                    }
                    ctx.Response.Close(Encoding.UTF8.GetBytes(reply), true);
                }
            });
            string file = Path.Combine(Path.GetTempPath(), "群文件_" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, "群文件内容");
            try
            {
                HttpUploadModel model = new HttpUploadModel(XFMainConfig.uploadOssGroupFile("u42", "g9", "3"), file);
                bool ok = false, failed = false;
                model.UploadComplate += m => ok = true;
                model.UploadError += m => failed = true;
                model.UploadFileMethod();
                complate = ok;
                error = failed;
                return model;
            }
            finally
            {
                listener.Close();
                File.Delete(file);
            }
        }

        [Fact]
        public void UploadFile_GoesThroughOssThenUploadGroupFile()
        {
            bool complate, error;
            HttpUploadModel model = Upload("{\"success\":true,\"id\":\"f1\"}", out complate, out error);
            Assert.True(complate && model.IsComplate && !error);
            Assert.Equal("100%", model.Percent);
            Assert.StartsWith("jsonData=[{", uploadBody);
            Assert.Contains("\"filename\":\"" + Path.GetFileNameWithoutExtension(model.LocalFilePath) + "\"", uploadBody);
            Assert.Single(Directory.GetFiles(ossRoot, "*.txt", SearchOption.AllDirectories));
        }

        [Fact]
        public void UploadFile_PlatformRefuses_ReportsError()
        {
            bool complate, error;
            HttpUploadModel model = Upload("{\"success\":false}", out complate, out error);
            Assert.True(error && !complate && !model.IsComplate);
            Assert.NotNull(uploadBody);
        }
    }
}
