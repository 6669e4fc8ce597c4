/*
 * Tests group file upload through HttpUploadModel against a local RouteServer. Upload writes a
 * temporary text file and builds the model with the URL from XFMainConfig.uploadOssGroupFile. It
 * records the complete and error events and runs UploadFileMethod, reading the flags right after
 * it returns. It then disposes the server, keeps the body of the last request that was not the STS
 * query, and deletes the file. One test has the platform accept the upload and the other has it
 * refuse.
 */
using System;
using System.IO;
using System.Linq;
using DrariBex.Contacts.GroupEx;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Tests.Core;
using Xunit;

namespace DrariBex.Tests.Contacts
{
    /// <summary>
    /// 群文件上传：文件先进 OSS（本地文件夹中的替身），再把 OSS 返回的信息交给平台的 UploadGroupFile
    /// </summary>
    [Collection("Core")]
    public class GroupFileUploadTests
    {
        /// <summary>
        /// Upload sets these and the test reads them afterwards. xUnit makes a new class instance
        /// for each test, so no values carry over between tests.
        /// </summary>
        string ossRoot, uploadBody;

        /// <summary>
        /// 平台指向127.0.0.1上的 RouteServer：STS 请求答 OSS 配置，其余（群文件保存）答 uploadReply
        /// </summary>
        HttpUploadModel Upload(string uploadReply, out bool complate, out bool error)
        {
            RouteServer server = new RouteServer(url => uploadReply);
            ossRoot = server.OssRoot;
            string file = Path.Combine(Path.GetTempPath(), "群文件_" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, "群文件内容");
            try
            {
                HttpUploadModel model = new HttpUploadModel(XFMainConfig.uploadOssGroupFile("u42", "g9", "3"), file);
                bool ok = false, failed = false;
                // Lambdas cannot capture out parameters, so the handlers set locals that are
                // copied to the out parameters afterwards.
                model.UploadComplate += m => ok = true;
                model.UploadError += m => failed = true;
                model.UploadFileMethod();
                complate = ok;
                error = failed;
                return model;
            }
            finally
            {
                server.Dispose();
                // The body is whatever follows the first space of the request text. If there is no
                // space, IndexOf gives -1 and Substring(0) keeps the whole text.
                string request = server.Requests.LastOrDefault(r => !r.Contains("/ossAuth/getStsInfo"));
                uploadBody = request == null ? null : request.Substring(request.IndexOf(' ') + 1);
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
            // The save request carries a jsonData array whose filename is the local name without
            // its extension.
            Assert.StartsWith("jsonData=[{", uploadBody);
            Assert.Contains("\"filename\":\"" + Path.GetFileNameWithoutExtension(model.LocalFilePath) + "\"", uploadBody);
            // Exactly one .txt under the OSS folder shows the file was stored before the platform
            // call.
            Assert.Single(Directory.GetFiles(ossRoot, "*.txt", SearchOption.AllDirectories));
        }

        [Fact]
        public void UploadFile_PlatformRefuses_ReportsError()
        {
            bool complate, error;
            HttpUploadModel model = Upload("{\"success\":false}", out complate, out error);
            Assert.True(error && !complate && !model.IsComplate);
            // Even when the platform refuses, the save request was sent, so the error comes from
            // the reply and not from a skipped call.
            Assert.NotNull(uploadBody);
        }
    }
}
