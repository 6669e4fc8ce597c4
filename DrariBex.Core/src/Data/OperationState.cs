/*
 * States an upload, download, share or compress operation can be in, including specific error
 * states such as running out of space or a zero-byte upload.
 */
namespace DrariBex.Core.Data
{
    public enum OperationState
    {
        Waiting,
        Uploading,
        Downloading,
        StopUpload,
        StopDownload,
        Complated,
        UploadError,
        DownloadError,
        OutofSpace,
        CanNotUpload0KB,
        Shareing,
        ShareComplate,
        ShareError,

        ///<summary>
        ///操作项本身已经不存在
        ///</summary>
        UploadErrorForExistUploading,
        ///<summary>
        ///别人占用该资源或操作异常
        ///</summary>
        UploadErrorForOccup,
        DownloadComplated,

        /// <summary>
        /// 正在压缩文件夹
        /// </summary>
        Compressing,
    }
}
