/*
 * Base for file messages: it works out a file's transfer state from the message and the local
 * disk, builds the HTML for the file element, and redraws that element as transfer, unzip and menu
 * events arrive. State lives on msgItem.FileUpDownState, and most handlers both update it and call
 * ReviseOfflineFileElement so the chart shows the new state. Subclasses override PrepareForAdd to
 * run GetFileState before building the HTML. The context-menu actions open the file or folder in
 * Explorer, and if the path has gone they mark the file as removed.
 */
using System;
using DrariBex.Core.GardaVia;
using WebChartLibrary.Template;
using WebChartLibrary;
using System.IO;
using System.Diagnostics;
using DrariBex.Common.TipWindow;
using System.Windows;
using DrariBex.Core.XMessage;


namespace DrariBex.Contacts.ChatMessageHandle
{
    /// <summary>
    /// 文件消息基类
    /// </summary>
    public class FileMessageHandle : MessageHandleBase
    {
        /// <summary>
        /// Set by PrepareForExport and by subclasses; Uri.ToString turns it into the form used
        /// inside the HTML.
        /// </summary>
        protected string fileUrl;
        protected string fileLength;
        protected string fileName;
        protected bool isDirectory;
        /// <summary>
        /// This class never assigns isOffline or isSkydrive; they are only forwarded to the chart
        /// helper on each redraw.
        /// </summary>
        protected bool isOffline;
        protected bool isSkydrive;      //是否是网盘文件

        public FileMessageHandle(GardaViaMessageItemViewModel item, WebChartHelper chartHelper)
            : base(item, chartHelper)
        {
            // Size, Name and IsDirectory are read once here for HTML building;
            // ReviseOfflineFileElement reads them from msgItem again each time instead.
            fileLength = msgItem.Size;
            fileName = msgItem.Name;
            isDirectory = msgItem.IsDirectory;
        }

        /// <summary>
        /// 发送文件获取文件状态
        /// </summary>
        public void GetFileState()
        {
            // Only changes FileUpDownState, and any path that sets no state leaves it as it was.
            // For a sent file with OfflineFileId or Source set, a local path that still exists
            // keeps an upload-succeeded (上传成功) or localized (已经本地化) state. A share message (Type
            // "100") whose ShareResult is "fail" becomes upload-failed (上传失败). Any other type
            // becomes uploading (正在上传). A sent file without those ids moves from not-downloaded
            // (未下载) to upload-succeeded. A received file whose path exists becomes localized.
            if (isSend)
            {
                //1、先判断是否是离线文件
                if (msgItem.OfflineFileId != null || msgItem.Source != null)
                {
                    //发送的文件为离线文件
                    if (!string.IsNullOrWhiteSpace(msgItem.LocalFilePath))
                    {
                        // The existence check has to match the kind: a directory path passes only
                        // through Directory.Exists and a file path only through File.Exists.
                        if ((msgItem.IsDirectory && Directory.Exists(msgItem.LocalFilePath)) ||
                            (!msgItem.IsDirectory && File.Exists(msgItem.LocalFilePath)))
                        {
                            //如果文件存在，且已上传成功或已本地化，保持原状态
                            if (msgItem.FileUpDownState == FileState.上传成功 || msgItem.FileUpDownState == FileState.已经本地化)
                                return;

                            //如果是文件共享
                            if (msgItem.Type == "100")
                            {
                                //如果文件共享消息为失效，设置为上传失败
                                if (msgItem.ShareResult == "fail")
                                {
                                    msgItem.FileUpDownState = FileState.上传失败;
                                    return;
                                }
                                else//其它情况保持原状态
                                {
                                    return;
                                }
                            }
                            else
                            {
                                //其它类型的文件，如果本地文件存在置为正在上传
                                msgItem.FileUpDownState = FileState.正在上传;
                                return;
                            }
                        }
                    }

                    //文件不存在则设置为文件已被删除
                    if (msgItem.FileUpDownState == FileState.已经本地化 ||
                        msgItem.FileUpDownState == FileState.正在上传 ||
                         (msgItem.FileUpDownState == FileState.未下载 && !string.IsNullOrWhiteSpace(msgItem.LocalFilePath)))
                    {
                        msgItem.FileUpDownState = FileState.文件已被移除;
                        return;
                    }
                }
                else
                {
                    //非离线文件
                    if (msgItem.FileUpDownState == FileState.未下载)
                    {
                        msgItem.FileUpDownState = FileState.上传成功;
                        return;
                    }
                }

            }
            else
            {
                //2、接收文件状态判断
                if (msgItem.LocalFilePath != null)
                {
                    // Uses a null check, not a blank check; an empty path still fails File.Exists
                    // and Directory.Exists and falls through.
                    if ((!msgItem.IsDirectory && File.Exists(msgItem.LocalFilePath)) ||
                        (msgItem.IsDirectory && Directory.Exists(msgItem.LocalFilePath)))
                    {
                        msgItem.FileUpDownState = FileState.已经本地化;
                        return;
                    }
                }

                //文件不存在则设置为文件已被删除
                if (msgItem.FileUpDownState == FileState.已经本地化 ||
                     (msgItem.FileUpDownState == FileState.未下载 && !string.IsNullOrWhiteSpace(msgItem.LocalFilePath)))
                {
                    msgItem.FileUpDownState = FileState.文件已被移除;
                }
            }
        }

        /// <summary>
        /// No state reconciliation or HTML here; subclasses supply that.
        /// </summary>
        public override void PrepareForAdd()
        { return; }

        internal override void PrepareForExport()
        {
            //Uri可以处理特殊HTML字符
            fileUrl = new Uri(HtmlTextHelper.GetFileTypeURL(fileName,!isDirectory)).ToString();//fileName包含后缀
            // Uses the stored state as it stands, without calling GetFileState first.
            htmlContent = HtmlTextHelper.GetContentForOfflineFileLoad(uuid,fileUrl, fileLength,
                  fileName, isDirectory, msgItem.FileUpDownState, isSend, false, false);
        }

        public override void OnDownloading()
        {
            ReviseOfflineFileElement(msgItem.FileUpDownState);
        }

        public override void OnDownloadFileComplate(GardaViaMessageItemViewModel obj)
        {
            msgItem.FileUpDownState = FileState.已经本地化;
            // GroupBare is filled from UserBare before saving, so a group message missing its
            // group id is stored with the sender id in that field.
            ReviseOfflineFileElement(msgItem.FileUpDownState);

            if (msgItem.IsGroupMsg && string.IsNullOrWhiteSpace(msgItem.GroupBare))
            {
                msgItem.GroupBare = msgItem.UserBare;
            }
            XMessageManager.MessageMnger.SendMsg_SaveGardaViaHistory(msgItem);
        }

        public override void OnDownloadFailed(GardaViaMessageItemViewModel obj)
        {
            // These event handlers redraw with a fixed state but leave msgItem.FileUpDownState
            // unchanged, so only the display reflects failure or unzip progress.
            ReviseOfflineFileElement(FileState.下载失败);
        }

        public override void OnUzipStarted(GardaViaMessageItemViewModel obj)
        {
            ReviseOfflineFileElement(FileState.正在解压);
        }

        public override void OnUzipFinished(GardaViaMessageItemViewModel obj)
        {

            ReviseOfflineFileElement(FileState.解压成功);
        }

        #region 右键菜单处理
        /// <summary>
        /// 打开文件夹
        /// </summary>
        public override void OpenFolder()
        {
            // For a file this is the containing folder; for a directory message the directory
            // itself is opened.
            var path = Path.GetDirectoryName(msgItem.LocalFilePath);
            if (msgItem.IsDirectory) path = msgItem.LocalFilePath;

            if (!Directory.Exists(path))
            {
                TipAlert.WarnningTipAlert("目录已被移除!", Application.Current.MainWindow);
                msgItem.FileUpDownState = FileState.文件已被移除;
                ReviseOfflineFileElement(msgItem.FileUpDownState);
                return;
            }

            // The path is wrapped in quotes so Explorer gets one argument even when it contains
            // spaces.
            Process.Start("explorer.exe", "\"" + path + "\"");
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        public override void OpenFile()
        {
            // Checks File.Exists only, so a directory path counts as missing here;
            // MenuItemOpenByLocal_CLick accepts both kinds.
            if (!File.Exists(msgItem.LocalFilePath))
            {
                TipAlert.WarnningTipAlert("目录已被移除!", Application.Current.MainWindow);
                msgItem.FileUpDownState = FileState.文件已被移除;
                ReviseOfflineFileElement(msgItem.FileUpDownState);
                return;
            }

            // Passing the file path to Explorer lets the shell open it with its associated
            // program.
            Process.Start("explorer.exe", "\"" + msgItem.LocalFilePath + "\"");
        }

        public override void MenuItemOpenByLocal_CLick()
        {
            if (File.Exists(msgItem.LocalFilePath) || Directory.Exists(msgItem.LocalFilePath))
            {
                var si = new ProcessStartInfo();
                si.FileName = "explorer.exe ";
                si.Arguments = "\"" + msgItem.LocalFilePath + "\"";
                Process.Start(si);
                return;
            }
            else
            {
                TipAlert.ShowTipAlert(MessageBoxState.Alert, "文件已被移除!", Application.Current.MainWindow);
                msgItem.FileUpDownState = FileState.文件已被移除;
                ReviseOfflineFileElement(msgItem.FileUpDownState);
            }
        }
        #endregion
        /// <summary>
        /// 取消下载
        /// </summary>
        public void CancleDownload()
        {
            // Asks the message item to cancel its transfer first, then shows the cancelled (取消)
            // state.
            msgItem.CancleUploadOfflineFileOrDirect();
            ReviseOfflineFileElement(FileState.取消);
        }

        protected void ReviseOfflineFileElement(FileState state)
        {
            // The element is found by uuid and redrawn from live msgItem values plus the state
            // passed in, which may differ from msgItem.FileUpDownState.
            chartHelper.ReviseOfflineFileElement(uuid, msgItem.Name, msgItem.Size, msgItem.IsDirectory, state, isSend, isOffline, isSkydrive);
        }
    }
}
