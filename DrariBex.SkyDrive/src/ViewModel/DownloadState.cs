namespace DrariBex.SkyDrive.ViewModel
{
    /// <summary>
    /// Per-item transfer state. StopDownload is a pause, and Waiting means the item is queued but
    /// has not started.
    /// </summary>
    public enum DownloadState
    {
        /// <summary>
        /// 开始
        /// </summary>
        Begin,
        /// <summary>
        /// 下载中
        /// </summary>
        Downloading,
        /// <summary>
        /// 暂停下载
        /// </summary>
        StopDownload,
        /// <summary>
        /// 下载完成
        /// </summary>
        DownloadComplated,
        /// <summary>
        /// 下载失败
        /// </summary>
        DownloadFailed,
        /// <summary>
        /// 等待下载（已排队）
        /// </summary>
        Waiting
    }
}
