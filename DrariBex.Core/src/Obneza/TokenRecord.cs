 

/*
 * Plain field holders shaped like server responses: token data, then wrappers that pair a code
 * with a data payload for login, file lists, downloads, shares, receipts and uploads. Nesting runs
 * from result to data to records such as FileFolderRecord or ShareFileRecord, which share the
 * parts FileBaseModel and ShareFileRecver. No type holds behavior, and every member is a public
 * field.
 */
namespace DrariBex.Core.Obneza
{
    public class TokenRecord
    {
        public string access_token;
        public string  token_type;
        public string refresh_token;
        public int expires_in;
        public string scope;
    }
    /// <summary>
    /// code is a string here, as in FileFolderRecordResult, DownloadFileUrlResult and CommonResult,
    /// while StringResult and the later wrappers use int, so checks must compare against the
    /// matching type.
    /// </summary>
    public class loginResult
    {
        public string code;
        public loginResultData data;
    }
    public class loginResultData
    {
        public string id;
    }

    public class FileFolderRecordResult
    {
        public string code;
        public FileFolderRecordResultData data;
    }
    public class FileFolderRecordResultData
    {
        public int total;
        public FileFolderRecord[] fileList;
    }
    public class FileFolderRecord
    {
        public string fid;
        public string fileName;
        public string uid;
        public bool dir;
        /// <summary>
        /// length is a double here but a long in FileBaseModel and FileUploadComplateData, so
        /// copying between them needs a conversion.
        /// </summary>
        public double length;
        public int fileCounts;
        public int dirCounts;
        //时间秒
        public long modifyTime;
        //父级目录
        public string parentFolder;
        //扩展名
        public string extension;
        //是否隐藏
        public bool hidden;
        //只读文件
        public bool  @readonly;
        //创建时间
        public long createTime;
        //文件夹类型
        public string folderType;

     
        
        //网盘的时候 为文件基本信息
        //文件共享的时候
        public string shareId;
        //分享到的范围
        public ShareFileRecver[] circles;
        //方向类型： 0：uid分享到其他的uid，1：群分享到群  2：群分享到uid，3：uid分享到群
        public int shareType;
        //uid
        public string userId;
        /// <summary>
        /// fileInfo stays a plain string, whereas share and receive records also carry the parsed
        /// fields in fileBaseModel.
        /// </summary>
        public string fileInfo;

        //文件收到
        public string receiveId;
        //圈子id
        public string circleId;
  

    }
    public class DownloadFileUrlResult
    {
        public string code;
        public string data;
    }

    /// <summary>
    /// Same shape as DownloadFileUrlResult, with a string code and string data.
    /// </summary>
    public class CommonResult
    {
        public string code;
        public string data;
    }

    /// <summary>
    /// Same data type as CommonResult but with an int code, so the two are not interchangeable.
    /// </summary>
    public class StringResult
    {
       
        public int code;
        public string data;
    }

    public class BoolResult
    {
        public int code;
        public bool data;
    }

    public class FolderDetailsResult
    {
        public int code;
        public FileFolderRecord data;
    }

    public class RecvFileRecordResult
    {
        public int code;
        public RecvFileRecordResultData data;
    }
    public class RecvFileRecordResultData
    {
        public int total;
        public RecvFileRecord[] receiveList; 
    }
    /// <summary>
    /// Shares most fields with ShareFileRecord and adds receiveId and circleId.
    /// </summary>
    public class RecvFileRecord
    {
        public string receiveId;
        public string shareId;
        public string circleId;
        //方向类型： 0：uid分享到其他的uid，1：群分享到群  2：群分享到uid，3：uid分享到群
        public int shareType;
        public long updateTime;
        public long createTime;
        public string userId;
        public string fileId;
        public string fileInfo;
        public FileBaseModel fileBaseModel;
    }

    public class ShareFileRecordResult
    {

        public int code;
        public ShareFileRecordResultData data;
    }
    public class ShareFileRecordResultData
    {
        public int total;
        public ShareFileRecord[] shareList;
    }
    public class ShareFileRecord
    {
        //分享站文件Id
        public string shareId;
        //分享到的范围
        public ShareFileRecver[] circles;
        //方向类型： 0：uid分享到其他的uid，1：群分享到群  2：群分享到uid，3：uid分享到群
        public int shareType;
        public long updateTime;
        public long createTime;
        //分享者Id
        public string userId;
        //文件Id
        public string fileId;
        public string fileInfo;
        public FileBaseModel fileBaseModel;
    }
    /// <summary>
    /// Links one shareId to one receiveId in one circle; FileFolderRecord and ShareFileRecord hold
    /// arrays of these as circles.
    /// </summary>
    public class ShareFileRecver
    {
        public long createTime;
        public long updateTime;

         public int shareType;
        //接收文件Id
        public string receiveId;
        //分享文件Id
        public string shareId;
        //圈子Id
        public string circleId;

    }
    /// <summary>
    /// platForm keeps its 1/2/3 codes as a string, so they compare as text, not as numbers.
    /// </summary>
    public class FileBaseModel
    { 
        public string fid;
        public string uid;
        public string fileName;
        //父级目录
        public string parentFolder;
        public long createTime;
        public long modifyTime;
        public long length;
        //平台标志  1 PC 2 ANDROID  3 IOS
        public string platForm;
        //扩展名
        public string extension;
    }

    public class FileUploadInfoResult
    {
        public int code;
        public FileUploadInfodata data;
    }

    public class FileUploadInfodata
    {
        public FileUploadInfoPrepareInfo prepareInfo;
    }


    /// <summary>
    /// contextId recurs here, in each FileUploadInfoParams and in FileUploadComplateData; uploads
    /// may list several hosts, each with its own method and params.
    /// </summary>
    public class FileUploadInfoPrepareInfo
    {
        public string url;
        public string contextId;
        //1 CS3  2——OSS长安的
        public int storageType;
        //1 表示成功  2  表示文件已经存在
        public int status;
        public FileUploadInfo[] uploads;

    }

    public class FileUploadInfo
    {
        public string host;
        //POST
        public string method;
        /// <summary>
        /// The @ prefix lets the C# keyword params serve as the field name, so the field is named
        /// params.
        /// </summary>
        public FileUploadInfoParams @params;
    }

    /// <summary>
    /// expires is a string, so any time comparison needs parsing first.
    /// </summary>
    public class FileUploadInfoParams
    {
        public string appKey;
        public string contextId;
        //有效时间
        public string expires;
        public string token;
    }


    public class FileUploadComplateResult
    {
        public int code;
        public FileUploadComplateData data;
    }
    public class FileUploadComplateData
    {
        public string contextId;
        //1 表示成功  2  表示文件已经存在
        public int status;

        public string url;
        //md5
        public string md5;
        /// <summary>
        /// length is a long, like FileBaseModel.length.
        /// </summary>
        public long length;
        //加密后的token
        public string encryption;
        //文件授权的 token
        public string token;
    }

    /// <summary>
    /// Its payload carries only a fileId.
    /// </summary>
    public class FileIndexUploadResult
    {
        public int code;
        public FileIndexUploadData data;
    }
    public class FileIndexUploadData
    {
        public string fileId;
    }
}
