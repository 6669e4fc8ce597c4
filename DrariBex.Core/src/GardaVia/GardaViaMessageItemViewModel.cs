/*
 * Represents one chat message for the UI, built from a sent or received message record, and drives
 * the transfer of its attached file or folder. Upload and download run on a background thread,
 * move FileUpDownState through its states, and report progress and results through the events. A
 * folder is zipped before upload and unzipped after download. Cancel is a flag checked only after
 * the transfer call returns; when it is set, the worker returns without raising completion or
 * failure. WithdrawMessage decides whether a message can still be recalled, using its send time,
 * the user's limit and server time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Threading;
using GalaSoft.MvvmLight;
using DrariBex.Common.Helper;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.ViewModel;
using WebChartLibrary.Template;

namespace DrariBex.Core.GardaVia
{
    /// <summary>
    /// 聊天消息
    /// </summary>
    public class GardaViaMessageItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field, so that the setter can raise a change notification.
        /// </summary>
        private FileState fileUpDownState;

        public GardaViaMessageItemViewModel()
        {
            // Messages start at R = -1, the state ChartModel.SendsReadedMsg requires before
            // sending a receipt; the record constructor then replaces it with record.r.
            R = -1;
        }

        /// <summary>
        /// 由消息记录生成
        /// </summary>
        /// <param name="record">消息记录</param>
        /// <param name="isSend">是否是自己发送的</param>
        public GardaViaMessageItemViewModel(GardaViaMsgRecord record, bool isSend)
            : this()
        {
            // IsSend is set even when record is null, and all other fields then keep their
            // defaults.
            IsSend = isSend;
            if (record == null)
            {
                return;
            }
            UserName = record.userName;
            Msg = record.msg;
            Message = record.msg;
            Source = record.source;
            Name = record.name;
            Thumb = record.thumb;
            Size = record.size;
            Length = record.length;
            R = record.r;
            OfflineFileId = record.offlineFileId;
            IsDirectory = record.isDirectory;
            extras = record.extras;
            double w;
            double h;
            // Width and height arrive as strings: a missing or unparsable value becomes 0, and
            // invariant culture makes "1.5" parse the same on every locale.
            width = double.TryParse(record.w, NumberStyles.Float, CultureInfo.InvariantCulture, out w) ? w : 0;
            height = double.TryParse(record.h, NumberStyles.Float, CultureInfo.InvariantCulture, out h) ? h : 0;
            // Type is computed from the whole record rather than copied from a single field.
            Type = GardaViaMsgTypeHelper.GetDetailMsgType(record);
            // The record is kept as JSON; the upload path later parses it again to add the file
            // id.
            MessageJson = JsonHelper.ToJson(record);
        }

        #region 消息内容

        /// <summary>
        /// 消息唯一ID
        /// </summary>
        public string UUID { get; set; }

        /// <summary>
        /// 消息时间（yyyy/M/d H:m:s.fff）
        /// </summary>
        public string DateTime { get; set; }

        /// <summary>
        /// 消息类型（GardaViaMsgTypeHelper.GetDetailMsgType）
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 消息文字
        /// </summary>
        public string Msg { get; set; }

        /// <summary>
        /// 显示的消息内容
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 消息记录的json
        /// </summary>
        public string MessageJson { get; set; }

        public GardaViaSysMsgExtras extras { get; set; }

        /// <summary>
        /// 回执状态：-1未回执，0已读，1已发送，2超时
        /// </summary>
        public int R { get; set; }

        /// <summary>
        /// 是否是自己发送的
        /// </summary>
        public bool IsSend { get; set; }

        /// <summary>
        /// 实时收到的自己在其他端发的消息
        /// </summary>
        public bool isRealTimeFromMyself { get; set; }

        /// <summary>
        /// 对方（或群）的地址
        /// </summary>
        public string UserBare { get; set; }

        /// <summary>
        /// 发送人姓名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 接收人地址
        /// </summary>
        public string ToUserBare { get; set; }

        public bool IsGroupMsg { get; set; }

        public string GroupBare { get; set; }

        /// <summary>
        /// 群消息未读人数
        /// </summary>
        public string UnreadCount { get; set; }

        /// <summary>
        /// 撤回标记（WithdrawInfo）
        /// </summary>
        public string WithdrawMsg { get; set; }

        /// <summary>
        /// 分享结果
        /// </summary>
        public string ShareResult { get; set; }

        /// <summary>
        /// 同一时间的消息在记录中的顺序
        /// </summary>
        public int RefIndex { get; set; }

        /// <summary>
        /// 是否已删除
        /// </summary>
        public bool isDelete { get; set; }

        #endregion

        #region 文件、图片、语音

        /// <summary>
        /// 服务器上的地址
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string Name { get; set; }

        public string Thumb { get; set; }

        public string Size { get; set; }

        /// <summary>
        /// 语音长度
        /// </summary>
        public string Length { get; set; }

        public double width { get; set; }

        public double height { get; set; }

        /// <summary>
        /// 离线文件ID
        /// </summary>
        public string OfflineFileId { get; set; }

        public bool IsDirectory { get; set; }

        /// <summary>
        /// 本地文件路径
        /// </summary>
        public string LocalFilePath { get; set; }

        public FileState FileUpDownState
        {
            get { return fileUpDownState; }
            // Raises PropertyChanged on every set, even when the value is unchanged; the transfer
            // workers set it on their background thread, so handlers run there.
            set { fileUpDownState = value; RaisePropertyChanged("FileUpDownState"); }
        }

        /// <summary>
        /// 是否已取消传输
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// 文件访问出错
        /// </summary>
        public bool isFileException { get; set; }

        public string ErrorMsg { get; set; }

        /// <summary>
        /// Progress is passed as a percent string, and this class itself only sends "0" and "100".
        /// </summary>
        public event Action<GardaViaMessageItemViewModel, string> UpDownProcessChanged;

        /// <summary>
        /// A plain delegate field rather than an event, so any holder can replace it; it is invoked
        /// only after a successful upload.
        /// </summary>
        public Action<GardaViaMessageItemViewModel> UploadFileComplate;

        public event Action<GardaViaMessageItemViewModel> UploadFileFailed;

        public event Action<GardaViaMessageItemViewModel> ZipStarted;

        public event Action<GardaViaMessageItemViewModel> ZipFinished;

        public event Action<GardaViaMessageItemViewModel> UzipStarted;

        public event Action<GardaViaMessageItemViewModel> UzipFinished;

        public event Action<GardaViaMessageItemViewModel> DownloadFileComplate;

        public event Action<GardaViaMessageItemViewModel> DownloadFailed;

        /// <summary>
        /// 下载图片
        /// </summary>
        public static bool DownImage(string source, string savePath)
        {
            // A blank source or path returns false without making a request.
            if (string.IsNullOrWhiteSpace(source) || string.IsNullOrWhiteSpace(savePath))
            {
                return false;
            }
            // Uses the shared ZenreRenHttpItem session and returns the proxy's result.
            return new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).DownLoadFile(source, savePath);
        }

        /// <summary>
        /// 上传离线文件或文件夹（文件夹先压缩），在后台线程进行
        /// </summary>
        public void UploadOfflineFileOrDirect(OfflineFileViewModel ofvm)
        {
            // Cancel is reset before each start, so an earlier cancel does not stop a new upload.
            Cancel = false;
            // A background thread does not keep the process alive on exit, so an upload still
            // running ends with the process.
            Thread thread = new Thread(() => UploadOfflineFile(ofvm));
            thread.IsBackground = true;
            thread.Start();
        }

        private void UploadOfflineFile(OfflineFileViewModel ofvm)
        {
            // Declared outside the try so that finally can delete the temporary zip on every path,
            // including cancel and exceptions.
            string zipPath = null;
            try
            {
                string uploadPath = ofvm.FullPath;
                // A folder is zipped into the temp folder, and the zip is uploaded in its place.
                if (!ofvm.IsFile)
                {
                    Raise(ZipStarted);
                    // Folder name plus UUID keeps zips of same-named folders from different
                    // messages apart; for example, "docs" with UUID "ab12" gives docs_ab12.zip.
                    zipPath = Path.Combine(Path.GetTempPath(), ofvm.Name + "_" + UUID + ".zip");
                    // ZipFile.CreateFromDirectory throws if the target file exists, so a leftover
                    // zip is removed first.
                    if (File.Exists(zipPath))
                    {
                        File.Delete(zipPath);
                    }
                    ZipFile.CreateFromDirectory(ofvm.FullPath, zipPath);
                    uploadPath = zipPath;
                    Raise(ZipFinished);
                }
                FileUpDownState = FileState.Uploading;
                RaiseProcess("0");
                string fileId;
                bool ok = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).UploadFileByHttp(uploadPath, this, out fileId);
                // After a cancel the worker returns without changing state or raising events; the
                // state is already UploadCancel, and finally still deletes the zip.
                if (Cancel)
                {
                    return;
                }
                if (ok)
                {
                    OfflineFileId = fileId;
                    //对方按 offlineFileId 下载文件、按 source 下载图片
                    GardaViaMsgRecord record = JsonHelper.FromJson<GardaViaMsgRecord>(MessageJson) ?? new GardaViaMsgRecord();
                    record.offlineFileId = fileId;
                    // Only when record.t is 1 is source also replaced by the download URL; for
                    // example, id "f9" gives OfflineGetHttpUrl + "id=f9".
                    if (record.t == 1)
                    {
                        record.source = Source = XFMainConfig.OfflineGetHttpUrl + "id=" + fileId;
                    }
                    // The rewritten JSON is what carries the new id to the receiver.
                    MessageJson = JsonHelper.ToJson(record);
                    FileUpDownState = FileState.UploadComplate;
                    RaiseProcess("100");
                    // Completion is signalled after the state change and the "100" progress, so
                    // handlers see the final state.
                    if (UploadFileComplate != null)
                    {
                        UploadFileComplate(this);
                    }
                    return;
                }
                // A false result drops out of the try to the shared failure steps at the end.
                ErrorMsg = "文件上传失败";
            }
            catch (Exception ex)
            {
                // An exception also sets isFileException, which a plain false result does not.
                ErrorMsg = "文件上传失败";
                isFileException = true;
                DrariBex_Core_Log.WriteLog(ex, "上传离线文件失败：", ofvm.FullPath, true);
            }
            finally
            {
                // Runs on success, failure, cancel and exception alike.
                if (zipPath != null && File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }
            }
            // Reached only on failure paths, because success and cancel return earlier.
            FileUpDownState = FileState.UploadFailed;
            Raise(UploadFileFailed);
        }

        /// <summary>
        /// 取消上传
        /// </summary>
        public void CancleUploadOfflineFileOrDirect()
        {
            // Only sets flags and does not interrupt the transfer; the worker sees Cancel after
            // its transfer call returns.
            Cancel = true;
            FileUpDownState = FileState.UploadCancel;
        }

        /// <summary>
        /// 下载离线文件或文件夹到LocalFilePath（文件夹下载后解压），在后台线程进行
        /// </summary>
        public void DownloadOfflineFileOrDirect()
        {
            // Follows the same reset-then-start pattern as the upload.
            Cancel = false;
            Thread thread = new Thread(DownloadOfflineFile);
            thread.IsBackground = true;
            thread.Start();
        }

        private void DownloadOfflineFile()
        {
            try
            {
                FileUpDownState = FileState.Downloading;
                RaiseProcess("0");
                // A folder is downloaded to LocalFilePath + ".zip" and then extracted into
                // LocalFilePath; for example, "pics" is first saved as "pics.zip".
                string savePath = IsDirectory ? LocalFilePath + ".zip" : LocalFilePath;
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                // Without an OfflineFileId the normal download route is used; otherwise the file
                // is fetched by its id.
                bool ok = string.IsNullOrWhiteSpace(OfflineFileId)
                    ? proxy.DownloadNormalDirectHttp(savePath, this)
                    : proxy.DownloadOfflineDirectHttp(savePath, OfflineFileId, this);
                // After a cancel nothing is extracted and no event is raised.
                if (Cancel)
                {
                    return;
                }
                if (ok && IsDirectory)
                {
                    Raise(UzipStarted);
                    // ExtractToDirectory throws if a file it would write already exists in the
                    // target; that goes to catch and ends as DownloadFailed.
                    ZipFile.ExtractToDirectory(savePath, LocalFilePath);
                    // The zip is deleted only after a successful extraction.
                    File.Delete(savePath);
                    Raise(UzipFinished);
                }
                // Reached for files right after the download, and for folders after extraction.
                if (ok)
                {
                    FileUpDownState = FileState.DownLoadComplate;
                    RaiseProcess("100");
                    Raise(DownloadFileComplate);
                    return;
                }
            }
            catch (Exception ex)
            {
                isFileException = true;
                DrariBex_Core_Log.WriteLog(ex, "下载离线文件失败：", LocalFilePath, true);
            }
            // Both a false result and an exception end here.
            FileUpDownState = FileState.DownloadFailed;
            Raise(DownloadFailed);
        }

        /// <summary>
        /// 转存到云盘的文件夹（本地文件尚未上传时先上传）
        /// </summary>
        public bool SaveToSkyDrive(string folderId, ref OfflineFileRetData retdata)
        {
            FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
            // A local file that has no server id is uploaded first, and the new id is kept on the
            // item for later calls.
            if (string.IsNullOrWhiteSpace(OfflineFileId) && !string.IsNullOrWhiteSpace(LocalFilePath) && File.Exists(LocalFilePath))
            {
                string fileId;
                if (!proxy.UploadFileByHttp(LocalFilePath, this, out fileId))
                {
                    return false;
                }
                OfflineFileId = fileId;
            }
            // With no id after the upload step, there is nothing to save.
            if (string.IsNullOrWhiteSpace(OfflineFileId))
            {
                return false;
            }
            List<string> ids = new List<string> { OfflineFileId };
            // The id goes into the folder list for a folder and into the file list for a file; the
            // other list is passed empty.
            bool ok = IsDirectory
                ? proxy.OfflineSaveToSkyDrive(new List<string>(), ids, folderId, out retdata)
                : proxy.OfflineSaveToSkyDrive(ids, new List<string>(), folderId, out retdata);
            return ok;
        }

        /// <summary>
        /// The null check makes raising an event with no subscribers a no-op.
        /// </summary>
        private void Raise(Action<GardaViaMessageItemViewModel> handler)
        {
            if (handler != null)
            {
                handler(this);
            }
        }

        private void RaiseProcess(string value)
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot cause a null call.
            Action<GardaViaMessageItemViewModel, string> handler = UpDownProcessChanged;
            if (handler != null)
            {
                handler(this, value);
            }
        }

        #endregion

        /// <summary>
        /// 判断能否撤回该消息：管理员可撤回任意消息，其余只能撤回自己在时限内发送的
        /// </summary>
        public bool WithdrawMessage(ref string strFailReason, bool isSend, bool isManager)
        {
            // Managers may always recall a message, skipping the direction and time checks;
            // strFailReason is left untouched on every path that returns true.
            if (isManager)
            {
                return true;
            }
            if (!isSend)
            {
                strFailReason = "只能撤回自己发送的消息";
                return false;
            }
            System.DateTime sendTime;
            // DateTime is parsed with the current culture, and an unparsable value gives a generic
            // failure.
            if (!System.DateTime.TryParse(DateTime, out sendTime))
            {
                strFailReason = "消息撤回失败";
                return false;
            }
            int limit = GardaViaUserManager.GardaViaMnger.withDrawLimit;
            // Compares send time plus limit minutes with server time, not the local clock; for
            // example, with a limit of 2 and a send time of 10:00:00, server time 10:02:01 is
            // rejected and 10:01:59 is allowed.
            if (sendTime.AddMinutes(limit) < ServerTimer.Timer.CurrentTime)
            {
                strFailReason = "超过" + limit + "分钟，无法撤销";
                return false;
            }
            return true;
        }
    }
}
