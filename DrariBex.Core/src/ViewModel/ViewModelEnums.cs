using System.IO;
using System.Windows.Threading;
using DrariBex.Core.Helpers;
using DrariBex.Core.Data;
using System.Windows;

namespace DrariBex.Core.ViewModel
{
    /// <summary>
    /// 文件或文件夹的状态
    /// </summary>
    public enum FileOrFolderTypeF
    {
        File,
        Folder,
        None//供比较 只有三个元素
    }
  
    /// <summary>
    /// 查看文件的显示方式
    /// </summary>
    public enum ViewTypeF
    {
        Details,//详细列表
        Medium,//中图标
    }
    /// <summary>
    /// Values are set explicitly, so reordering members leaves them unchanged; Error and None sit
    /// below zero.
    /// </summary>
    public enum CheckDataType
    {
        Error = -2,//出错啦！
        None = -1,
        NewApply = 0,//已发起
        ApplySuccess = 1,//通过
        ApplyFail = 2,//已拒绝
        AgreeApply = 3,//同意对方的申请
        DisAgreeApply = 4//拒绝对方的申请
    }
    
  

    /// <summary>
    /// 文件接收信息状态
    /// </summary>
    public enum RecvFileType
    {
        Downloading,//正在接收文件
        DownloadComplate,//文件下载完成
        DownloadFailed,//文件下载失败
        CanRecv_ForTargetUploadComplate,//文件对方已传输完成，可接收
        CancelDownload//取消下载
    }

    /// <summary>
    /// 文件发送信息状态
    /// </summary>
    public enum SendFileType
    {
        SendComplate,//文件发送完成
        UploadComplate//文件上传至服务器完毕
    }

    /// <summary>
    /// P2P文件发送、接收状态
    /// </summary>
    public enum P2PFileTransState
    {
        /// <summary>
        /// None is 0, the default value for an unset field.
        /// </summary>
        None,
        WaitBeReceive,//等待少方接收
        Cancel,//取消
        Connecting,//正在连接
        Error,//发生错误
        Transforming,//正在传输
        NoData,//没有数据
        Complete,//完成传输
    }

    /// <summary>
    /// 消息传输过程中的指令
    /// </summary>
    public enum UDPTransmitType
    {
        /// <summary>
        /// Each member is a fixed command code, not a sequence, so a new member needs its own
        /// unused value because enums allow duplicates.
        /// </summary>
        getRemoteEP = 126,
        getFilePackage = 235,
        Audio = 237,//音频包传输开始
        Video = 239,//视频包传输开始
        Penetrate = 114,//目标发送
        over = 118,//完成，关闭连接
        cancel = 119,//取消
        test = 111
    }
}
