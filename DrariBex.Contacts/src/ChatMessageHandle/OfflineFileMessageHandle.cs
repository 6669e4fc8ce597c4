/*
 * Extends FileMessageHandle for offline and cloud-drive file messages. The constructor sets
 * isOffline when Type is "offlineFile" and isSkydrive when Type is "100", and these flags steer
 * both the HTML and the upload outcome. PrepareForAdd works out the upload need and file state
 * before building the element. The zip, progress, upload-complete and upload-failed callbacks then
 * update that element through ReviseOfflineFileElement or chartHelper.
 */
using System;
using System.Windows;
using HtmlAgilityPack;
using DrariBex.Core.Helpers;
using DrariBex.Core.GardaVia;
using DrariBex.Core.XMessage;
using WebChartLibrary;
using WebChartLibrary.Template;
using DrariBex.Core;

namespace DrariBex.Contacts.ChatMessageHandle
{
    /// <summary>
    /// 离线文件消息
    /// </summary>
    public class OfflineFileMessageHandle : FileMessageHandle
    {
        public OfflineFileMessageHandle(GardaViaMessageItemViewModel item, WebChartHelper chartHelper)
            : base(item, chartHelper)
        {
            this.isOffline = item.Type == "offlineFile";
            this.isSkydrive = msgItem.Type == "100";
        }

        public override void PrepareForAdd()
        {
            // Recomputed on every render: an outgoing file with no Source still has to be
            // uploaded.
            this.isNeedUpload = (msgItem.Source == null && isSend);
            GetFileState();
            // The type icon is picked from the file name; directories pass false as the second
            // argument.
            this.fileUrl = new Uri(HtmlTextHelper.GetFileTypeURL(fileName, !isDirectory, "")).ToString();
            htmlContent = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, fileUrl, fileLength, fileName, isDirectory, msgItem.FileUpDownState, isSend, isOffline, isSkydrive);
        }

        public override void OnProcessChanged(GardaViaMessageItemViewModel sycmi, string process)
        {
            chartHelper.UpDownloadFileProcessChanged(this.uuid, process);
        }

        public override void OnUploadFileCompalte(GardaViaMessageItemViewModel obj)
        {
            msgItem.FileUpDownState = FileState.UploadComplate;
            // A cloud-drive share sends no chat message: R is reset to 0, and a ShareResult of
            // "fail" turns completion into failure before the state reaches the chart. Other files
            // are sent through SendMsg.
            if (isSkydrive)
            {
                msgItem.R = 0;
                if (msgItem.ShareResult == "fail")
                {
                    msgItem.FileUpDownState = FileState.UploadFailed;
                }
                chartHelper.UpdateSendMsgState(uuid, msgItem.R, true);
            }
            else
                SendMsg();
            ReviseOfflineFileElement(msgItem.FileUpDownState);
        }

        public override void OnUploadFileFailed(GardaViaMessageItemViewModel obj)
        {
            // A user cancel is recorded as UploadCancel rather than UploadFailed.
            if (msgItem.Cancel)
            {
                msgItem.FileUpDownState = FileState.UploadCancel;
            }
            else
                msgItem.FileUpDownState = FileState.UploadFailed;
            if (msgItem.isFileException)
            {
                ShowFileIoException();
            }
            // Cleared after use so the warning appears only for the failure that raised it.
            msgItem.isFileException = false;
            msgItem.R = 3;
            // The code sent to the chart is 1 for a cancel, 2 for a failed offline file and 0
            // otherwise; a cancel takes precedence over isOffline.
            int UploadFailedState = 0;
            if (msgItem.Cancel)
                UploadFailedState = 1;
            else if (isOffline)
                UploadFailedState = 2;
            chartHelper.UploadFileFailed(this.uuid, UploadFailedState, msgItem.ErrorMsg);
        }

        private void ShowFileIoException()
        {
            // Exceptions while showing the warning are swallowed so failure handling continues.
            try
            {
                // WarnShowed stops repeated warnings. A one-shot 2000 ms timer (AutoReset false)
                // then calls TimeToClose, and its Elapsed handler runs on a thread-pool thread.
                if (!DrariBex.Contacts.CanNotShakeWarn.CanNotShakeWarnViewModel.CanNotShake.WarnShowed)
                {
                    DrariBex.Contacts.CanNotShakeWarn.CanNotShakeWarnViewModel.CanNotShake.State = "文件正在被其他程序占用，无法发送，请检查并关闭相应的程序。";
                    DrariBex.Contacts.CanNotShakeWarn.CanNotShakeWarnViewModel.CanNotShake.WarnShowed = true;
                    System.Timers.Timer t = new System.Timers.Timer(2000);
                    t.Elapsed += new System.Timers.ElapsedEventHandler(DrariBex.Contacts.CanNotShakeWarn.CanNotShakeWarnViewModel.CanNotShake.TimeToClose);
                    t.AutoReset = false;
                    t.Enabled = true;
                }
            }
            catch
            {
            }
        }

        public override void OnZipStarted(GardaViaMessageItemViewModel obj)
        {
            // While zipping, the element shows Zipping; once zipping finishes it shows Uploading.
            ReviseOfflineFileElement(FileState.Zipping);
        }

        public override void OnZipFinished(GardaViaMessageItemViewModel obj)
        {
            ReviseOfflineFileElement(FileState.Uploading);
        }
    }
}
