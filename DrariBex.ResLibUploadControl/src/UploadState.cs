namespace DrariBex.ResLibUploadControl.ResLib
{
    /// <summary>
    /// 上传状态
    /// </summary>
    public enum UploadState
    {
        /// <summary>
        /// 等待
        /// </summary>
        Stop,
        /// <summary>
        /// 正在上传
        /// </summary>
        Uploading,
        /// <summary>
        /// 完成
        /// </summary>
        Complate,
        /// <summary>
        /// 上传失败
        /// </summary>
        UploadFailed,
        /// <summary>
        /// 磁盘空间不足
        /// </summary>
        FailedForNoSpace,
        /// <summary>
        /// 文件大小为0
        /// </summary>
        FailedFor0KB,
    }
}
