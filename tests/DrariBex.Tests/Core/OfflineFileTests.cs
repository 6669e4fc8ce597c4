/*
 * Exercises offline file transfer on a chat message item; each test answers through a local
 * CoreServer that returns one fixed status and body and records the request path. Upload pushes a
 * local file through UploadOfflineFileOrDirect and parses the outgoing message JSON, the download
 * test saves the received body to LocalFilePath, and the cloud-drive test posts folder and file
 * ids. Each test first resets NorrolixLoginInfo on the shared user manager singleton, which is why
 * the class sits in the Core collection with the other tests that touch it.
 */
using System;
using System.IO;
using System.Threading;
using DrariBex.Common.Helper;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.GardaVia;
using DrariBex.Core.ViewModel;
using WebChartLibrary.Template;
using Xunit;

namespace DrariBex.Tests.Core
{
    /// <summary>
    /// 聊天中的离线文件、图片：上传后发出的消息带文件id（图片带下载地址），收到的按id下载；转存到云盘不再发消息
    /// </summary>
    [Collection("Core")]
    public class OfflineFileTests
    {
        /// <summary>
        /// SendEditBox.SendLocalFile 的做法：消息记录的 msg 为本地路径，经消息处理上传；返回上传完成后要发出的消息json
        /// </summary>
        static GardaViaMsgRecord Upload(int t, string path)
        {
            // The record's msg holds the local path and name holds its file name, the send-box
            // convention described above; UUID and LocalFilePath are set on the item as well.
            GardaViaMessageItemViewModel item = new GardaViaMessageItemViewModel(new GardaViaMsgRecord { t = t, msg = path, name = Path.GetFileName(path), r = -1 }, true)
            {
                UUID = Guid.NewGuid().ToString("N"), LocalFilePath = path
            };
            OfflineFileViewModel ofvm = new OfflineFileViewModel();
            ofvm.Init(path, null, "", true);
            ManualResetEvent done = new ManualResetEvent(false);
            bool ok = false;
            // Completion is assigned with = and failure with +=; either one releases the wait, but
            // only completion sets ok, so a failed upload gets past the wait and then fails
            // Assert.True(ok).
            item.UploadFileComplate = m => { ok = true; done.Set(); };
            item.UploadFileFailed += m => done.Set();
            // The server answers with fileId f9, which must end up in the message JSON; disposing
            // it after the wait stops the listener before the result is parsed.
            using (CoreServer server = new CoreServer(200, "{\"fileId\":\"f9\"}"))
            {
                item.UploadOfflineFileOrDirect(ofvm);
                // The upload reports back through the callbacks, so the call returns before it
                // finishes and the wait allows up to ten seconds.
                Assert.True(done.WaitOne(10000));
                Assert.Equal("/cloudlexueserver/offline/resource/file/upload.do", server.RawUrl);
            }
            Assert.True(ok);
            // MessageJson is read only after completion; it is the message that goes out once the
            // upload is done.
            return JsonHelper.FromJson<GardaViaMsgRecord>(item.MessageJson);
        }

        [Fact]
        public void SentFileAndImage_CarryTheUploadedId()
        {
            GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo = new NorrolixLoginData();
            string path = Path.Combine(Path.GetTempPath(), "offline_" + Guid.NewGuid().ToString("N") + ".png");
            // The same small text file with a .png name is uploaded twice, as a plain file (t = 3)
            // and as an image (t = 1).
            File.WriteAllText(path, "内容");

            GardaViaMsgRecord file = Upload(3, path);
            Assert.Equal("f9", file.offlineFileId);
            // A plain file carries only the id; source stays null.
            Assert.Null(file.source);

            GardaViaMsgRecord image = Upload(1, path);
            Assert.Equal("f9", image.offlineFileId);
            // An image also carries a source, built by appending id=f9 to
            // XFMainConfig.OfflineGetHttpUrl.
            Assert.Equal(XFMainConfig.OfflineGetHttpUrl + "id=f9", image.source);
        }

        [Fact]
        public void ReceivedFile_IsSavedAndReportedDownloaded()
        {
            GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo = new NorrolixLoginData();
            // The record's offlineFileId f9 is the id the download requests; LocalFilePath is a
            // fresh temp file path that receives the body.
            GardaViaMessageItemViewModel item = new GardaViaMessageItemViewModel(new GardaViaMsgRecord { t = 3, name = "a.txt", offlineFileId = "f9" }, false)
            {
                LocalFilePath = Path.Combine(Path.GetTempPath(), "offline_" + Guid.NewGuid().ToString("N") + ".txt")
            };
            ManualResetEvent done = new ManualResetEvent(false);
            bool ok = false;
            item.DownloadFileComplate += m => { ok = true; done.Set(); };
            item.DownloadFailed += m => done.Set();
            using (CoreServer server = new CoreServer(200, "文件内容"))
            {
                item.DownloadOfflineFileOrDirect();
                Assert.True(done.WaitOne(10000));
                Assert.Equal("/cloudlexueserver/offline/resource/file/download.do?id=f9", server.RawUrl);
            }
            Assert.True(ok);
            // On success the item's state is DownLoadComplate and the file holds exactly the
            // response body.
            Assert.Equal(FileState.DownLoadComplate, item.FileUpDownState);
            Assert.Equal("文件内容", File.ReadAllText(item.LocalFilePath));
        }

        [Fact]
        public void SaveToSkyDrive_PostsFolderAndFileIds_AndSendsNoMessage()
        {
            GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo = new NorrolixLoginData();
            // Only OfflineFileId is set, so no record or local file is needed to move the file
            // into the cloud drive.
            GardaViaMessageItemViewModel item = new GardaViaMessageItemViewModel { OfflineFileId = "f9" };
            //ContactWindowBase 先经 SetSendToSkyDrive 挂上消息处理的 OnUploadFileCompalte（它发出消息）
            bool sent = false;
            item.UploadFileComplate = m => sent = true;
            OfflineFileRetData ret = null;
            using (CoreServer server = new CoreServer(200, "{\"status\":\"1\"}"))
            {
                // d3 is the target folder id; with a status 1 reply the call returns true, and the
                // form body carries both fileIds and folderId.
                Assert.True(item.SaveToSkyDrive("d3", ref ret));
                Assert.Equal("/cloudlexueserver/offline/resource/shift/pan.do", server.RawUrl);
                Assert.Contains("fileIds=f9", server.Body);
                Assert.Contains("folderId=d3", server.Body);
            }
            // Saving to the cloud drive must not trigger UploadFileComplate, the handler that
            // would send a chat message.
            Assert.False(sent);
        }
    }
}
