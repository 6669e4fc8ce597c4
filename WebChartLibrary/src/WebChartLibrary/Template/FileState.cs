namespace WebChartLibrary.Template
{
    /// <summary>
    /// MsgTimeOutType
    /// 0:SendFailed; 1:UploadFailed; 2:DownloadImageFailed; 3:DownloadFailed
    /// </summary>
    public enum MsgTimeOutType
    {
        SendFailed = 0,

        UploadFailed = 1,

        DownloadImageFailed = 2,

        DownloadFailed = 3,

        /// <summary>
        /// 消息发送失败，点击重发
        /// </summary>
        Message = SendFailed,

        /// <summary>
        /// 文件上传失败，点击重新上传
        /// </summary>
        LogOut = UploadFailed
    }

    /// <summary>
    /// FileState
    /// 0:None; 1:Uploading; 2:UploadFailed; 3:UploadCancel; 4:Downloading; 5:DownloadFailed; 6:DealWith; 7:DownLoadComplate; 8:UploadComplate; 9:文件已被移除
    /// </summary>
    public enum FileState
    {
        None = 0,

        Uploading = 1,

        UploadFailed = 2,

        UploadCancel = 3,

        Downloading = 4,

        DownloadFailed = 5,

        DealWith = 6,

        DownLoadComplate = 7,

        UploadComplate = 8,

        文件已被移除 = 9,

        /// <summary>
        /// The names below alias base values, so switch on base names only. Enum.ToString may
        /// return any alias of a value, so store the number, not the name.
        /// </summary>
        未下载 = None,

        Unstart = None,

        Normal = None,

        正在上传 = Uploading,

        Started = Uploading,

        上传失败 = UploadFailed,

        取消 = UploadCancel,

        Ready = Downloading,

        /// <summary>
        /// 解压完成后仍在完成下载
        /// </summary>
        解压成功 = Downloading,

        下载失败 = DownloadFailed,

        Failed = DownloadFailed,

        正在解压 = DealWith,

        Zipping = DealWith,

        已经本地化 = DownLoadComplate,

        Succeeded = DownLoadComplate,

        上传成功 = UploadComplate
    }
}
