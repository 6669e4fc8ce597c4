/*
 * Handler for resumable file messages: before the message is added, it works out the current
 * transfer state and builds the file HTML. It forwards progress values to the chart and builds the
 * HTML again once an upload completes.
 */
using System;
using DrariBex.Core.GardaVia;
using WebChartLibrary;
using WebChartLibrary.Template;

namespace DrariBex.Contacts.ChatMessageHandle
{
     /// <summary>
     /// 普通断点续传文件处理类
     /// </summary>
    public class NormalFileMessageHandle : FileMessageHandle
    {
        public NormalFileMessageHandle(GardaViaMessageItemViewModel item, WebChartHelper chartHelper)
            : base(item, chartHelper)
        {
        }

        public override void PrepareForAdd()
        {
            // Has to run before the HTML is built so the element shows the state worked out from
            // disk and not the stored one.
            GetFileState();

            fileUrl = new Uri(HtmlTextHelper.GetFileTypeURL(fileName, !isDirectory)).ToString();
            htmlContent = HtmlTextHelper.GetContentForOfflineFileLoad(uuid,fileUrl, fileLength,
                fileName, isDirectory, msgItem.FileUpDownState, isSend, false, false);
        }


        public override void OnProcessChanged(GardaViaMessageItemViewModel arg1, string value)
        {
            chartHelper.UpDownloadFileProcessChanged(uuid, value);
        }

        public override void OnUploadFileCompalte(GardaViaMessageItemViewModel obj)
        {
            fileUrl = new Uri(HtmlTextHelper.GetFileTypeURL(fileName, !isDirectory)).ToString();
            htmlContent = HtmlTextHelper.GetContentForOfflineFileLoad(uuid,
                  fileUrl, fileLength, fileName, isDirectory, msgItem.FileUpDownState, isSend, false, false);
                // Uses msgItem.FileUpDownState as it stands at completion; this method does not
                // set it.
                StartAddMessage();
        }
        
    }
}
