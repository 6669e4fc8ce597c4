namespace DrariBex.SkyDrive.ViewModel
{
    /// <summary>
    /// Implicit values must match the numbered list below; inserting a member shifts every later
    /// number.
    /// </summary>
    public enum UploadState
    {
        //此上传的状态，0、停止上传 1、正在上传 2、已完成 3、上传失败 4、分配的空间不足 5占用空间错误 6、房间中的文件，只能一个个上传 7 分享中 8 分享完成 9 分享失败 10 不能上传0KB的文件  11 文件正在压缩中。。。 12、文件夹压缩失败 
        Stop,//已经停止上传
        Uploading,//正在上传
        Complate,//上传完成
        UploadFailed,//上传失败
        FailedForNoSpace,//分配的空间不足
        UploadErrorForOccup,//上传占用空间错误
        UploadErrorForExistUploading,//房间中的文件，只能一个个上传
        Sharing,//分享中
        ShareComplate,//分享完成
        ShareFailed,//分享失败
        CanNotUpload0KB,//不能上传0KB的文件
        Compressing,//正在压缩整理
        CompressFolderFailed,//压缩文件夹失败
    }
}
