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

        DownloadFailed = 3
    }

    /// <summary>
    /// FileState
    /// 0:None; 1:Uploading; 2:UploadFailed; 3:UploadCancel; 4:Downloading; 5:DownloadFailed; 6:DealWith; 7:DownLoadComplate; 8:UploadComplate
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

        UploadComplate = 8
    }
}
