using System.Collections.Generic;
using System.Linq;

namespace DrariBex.Core.Config
{
    public static class DiskConstantConfig
    {
        public static string DISK_CONTEXTPATH = "/lexueserver";
        /// <summary>
        /// 分享来源ID
        /// </summary>
        public static string SHARE_FROM_ID
        {
            get
            {
                return "shareFrom";
            }
        }
        /// <summary>
        /// 分享来源类型
        /// </summary>
        public static string SHARE_FROM_TYPE
        {
            get
            {
                return "shareFrom";
            }
        }
        /// <summary>
        /// 分享目标ID
        /// </summary>
        public static string SHARE_TO_ID
        {
            get
            {
                return "shareTo";
            }
        }
        /// <summary>
        /// 分享目标类型
        /// </summary>
        public static string SHARE_TO_TYPE
        {
            get
            {
                return "shareTo";
            }
        }
        public const string DownType = "downLoad";
        /// <summary>
        /// 全部的类型
        /// </summary>
        public static string SHARE_ALL_TYPE
        {
            get
            {
                return "alltoshare";
            }
        }
        /// <summary>
        /// 我的文档ID
        /// </summary>
        public static string MY_DISK_ID
        {
            get
            {
                return "mydisk";
            }
        }
        /// <summary>
        /// 我的文档类型
        /// </summary>
        public static string MY_DISK_TYPE
        {
            get
            {
                return "mydisk";
            }
        }
        /// <summary>
        /// 更具文件夹id获取该文件夹下的文件
        /// </summary>
        public static string R_UPLOADFLOADER
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/store/client/uploadFolder.do";
            }
        }
        /// <summary>
        /// 上传文件
        /// </summary>
        public static string R_UPLOAD_FILE_URL
        {
            get { return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/doUploadFile.do"; }
        }
        /// <summary>
        /// 下载文件
        /// </summary>
        public static string R_DOWNLOAD_FILE_URL
        {
            get { return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/file/batchDownloadForPersonal.do"; }
        }

        public static string R_DOWNLOAD_FILE_URL_1
        {
            get { return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/file/download.do"; }
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        public static string R_UPLOAD_FILE_URL_1
        {
            get { return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/file/newUploadFile.do"; }
        }
        /// <summary>
        /// 分享列表URL
        /// </summary>
        public static string SHARE_TABLE_URL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/share/getOwnAllListing.do";
            }
        }

        /// <summary>
        /// 得到共享文件中文件夹和文件的信息
        /// </summary>
        public static string SHARE_TABLE_DISK_FILE_AND_FOLDER
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/getFileAndFolderByFolderId.do";
            }
        }

        public static string SHARE_TABLE_DISK_FOLDER_BYID
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/getParentNode.do";
            }
        }

        /// <summary>
        /// 移除共享文件中自己的共享文件和文件夹URL
        /// </summary>
        public static string SHARE_REMOVE_URL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/desktop/disk/removeUserShareFiles.do";
            }
        }

        /// <summary>
        /// 移除别人分享给自己的文件和文件夹URL
        /// </summary>
        public static string SHARE_REMOVE_URL1
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/desktop/disk/deleteUserRcvdFiles.do";
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        public static string FILE_REMOVE_URL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/removeFiles.do";
            }
        }

        /// <summary>
        /// 移动文件到回收站
        /// </summary>
        public static string RemoveFileToRecycleURL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/file/delete.do";
            }
        }
        /// <summary>
        /// 分享给...
        /// </summary>
        public static string DISK_SHARE_URL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/getShareUserTreeById.do";
            }
        }
        /// <summary>
        /// 获取我的文档文件信息URL
        /// </summary>
        public static string UPLOAD_FOLDER_URL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/getDocumentTreeForClient.do";
            }
        }
        /// <summary>
        /// 取消分享URL
        /// </summary>
        public static string SHARE_CANCEL_URL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/cancelShareFiles.do";
            }
        }

        public static string SOMEBODY_SHARE_CANCEL_URL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/cancelSomebodyShareFile.do";
            }
        }

        /// <summary>
        /// 获取上传文件系统可用空间URL
        /// </summary>
        public static string GET_FREE_SPACE
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/getFreeSpace.do";
            }
        }
        /// <summary>
        /// 得到容量
        /// </summary>
        public static string GET_SPACE
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/getSpace.do";
            }
        }
        /// <summary>
        /// 上传文件URL
        /// </summary>
        public static string UPLOAD_FILE_URL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/doUploadFile.do";
            }
        }

        /// <summary>
        /// 分享文件
        /// </summary>
        public static string SHARE_FILE_URL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/shareFileByJson.do";
            }
        }

        /// <summary>
        /// 共享给所有 注意是单个的
        /// </summary>
        public static string SHARE_ALL_FILE_URL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/shareFileToAll.do";
            }
        }

        /// <summary>
        /// 上传文件夹
        /// </summary>
        public static string UPLOADFLOADER
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/uploadFolder.do";
            }
        }
        /// <summary>
        /// 删除文件夹
        /// </summary>
        public static string RemoveFolderURL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/removeFolder.do";
            }
        }
        /// <summary>
        /// 获取信息的URL
        /// </summary>
        public static string GETUSERDISKINFO
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/getUserDiskInfo.do";
            }
        }
        /// <summary>
        /// 获取分享详细信息
        /// </summary>
        public static string SHARE_DETAIL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/desktop/resource/getDesktopShareDetail.do";
            }
        }
        /// <summary>
        /// 转换到我的文档中
        /// </summary>
        public static string CONVERT_TO_DISK
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/shift.do";
            }
        }
        /// <summary>
        /// 转存共享文件 
        /// </summary>
        public static string CONVERT
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/shiftAndTransmit.do";
            }
        }
        /// <summary>
        /// 共享文件URL
        /// </summary>
        public static string DOC_SHARE_TO
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/docShareTo.do";
            }
        }
        /// <summary>
        /// 批量创建文件
        /// </summary>
        public static string CREATE_FILES_SAME_MD5
        {
            get { return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/createFilesSameMd5.do"; }
        }
        /// <summary>
        /// 文件相同时共享文件
        /// </summary>
        public static string SHARE_FILES_SAME_MD5
        {
            get { return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/shareFilesSameMd5.do"; }
        }
        /// <summary>
        /// 文件相同时共享给所有 注意是单个的
        /// </summary>
        public static string SHARE_ALL_FILES_SAME_MD5
        {
            get { return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/sameMd5FilesToAll.do"; }
        }
        /// <summary>
        /// 修改文件夹名称
        /// </summary>
        public static string RENAMEFOILDER
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/renameFolder.do";
            }
        }
        /// <summary>
        /// 修改文件名称
        /// </summary>
        public static string RENAMEFILE
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/renameFile.do";
            }
        }
        /// <summary>
        /// 批量 移动，复制文件和文件夹
        /// </summary>
        public static string CUT_COPY_OPE
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/fileOperate.do";
            }
        }
        /// <summary>
        /// 获取文件夹信息洗掉URL
        /// </summary>
        public static string GetFolderInfoURL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/getFolderInfo.do";
            }
        }
        /// <summary>
        /// 获取文件信息URL
        /// </summary>
        public static string GetFileInfoURL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/client/getFileInfo.do";
            }
        }
        /// <summary>
        /// 获取我的接收　文件信息
        /// 
        /// ​GET    /desktop/disk/queryFileListing.do
        /// 参数
        /// page=1&pageSize=10&dataType=recently
        /// dataType: recently 最近，day 一天，yesterday 昨天，week 一周，month 一月
        /// 
        /// 返回
        /// resultData List<RcvdFileItem>
        /// totalPage,nextPage,totalSize
        /// 
        /// status 1 完成
        /// status 0 未准备
        /// status 2 不可用
        /// </summary>
        public static string GetMyReceivedFilesURL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/desktop/disk/queryFileListing.do";
            }
        }

        public static string GetMyRecvivedFilesForPageURL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/mobile/disk/queryRcvdFileListing.do";
            }
        }
        /// <summary>
        /// 获取我的共享　文件信息
        /// 
        /// ​GET    /resource/share/list.do
        ///参数
        /// page=1&pageSize=10&dataType=recently
        ///dataType: recently 最近，day 一天，yesterday 昨天，week 一周，month 一月
        ///
        /// 返回
        /// resultData List<>
        /// totalPage,nextPage,totalSize
        /// </summary>
        public static string GetMySharedFilesForPageURL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/share/list.do";
            }
        }

        /// <summary>
        /// 获取文档文件文件夹　文件信息
        /// 
        /// GET    /resource/personal/folder/content.do
        /// 参数
        /// page=1&pageSize=10&fid=folderId
        /// fid,folderId 文件夹id，为空则默认为我的文档文件夹Id
        ///
        /// 返回
        /// resultData 
        ///     folders List<> 包含folderName folderId shareCount 
        ///     files List<>   包含fileName fileSize fileType shareCount[0/1] location(文件物理存放的位置) fileId downLoadCount 
        /// totalPage nextPage totalSize
        /// </summary>
        public static string GetMyDocumentFileFoldersForPageURL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/folder/content.do";
            }
        }

        /// <summary>
        /// 按类型获取文件 
        /// 
        /// GET /resource/type/doc/file/list.do
        /// 参数
        /// doc 文档
        /// pic 图片
        /// video 视频
        /// audio 音频
        /// bt 种子
        /// other 其他
        /// 
        /// 返回
        /// resultData 
        ///     files List<> 包含fileName fileSize fileType shareCount[0/1] location fileId downLoadCount
        /// totalPage nextPage totalSize
        ///
        /// deletedate[yyyy-MM-dd HH:mm]表示空间没有被清空，已经过了半年  
        /// scrqlong[
        /// </summary>
        public static string GetFilesForTypeURL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/type/{0}/file/list.do";
            }
        }

        public static string GetUnfinishedURL
        {
            get
            {
                return DISK_CONTEXTPATH + "/resource/unfinished/file/list.do";
            }
        }

        public static string ClearUnfinishedURL
        {
            get
            {
                return DISK_CONTEXTPATH + "/resource/unfinished/file/clear.do";
            }
        }

        /// <summary>
        /// 搜索文件/文件夹
        /// 
        /// GET  /resource/personal/search.do
        /// 参数
        /// ext=扩展名[doc|pic|video|audio|bt|other]
        /// fileName=模糊查询，文件名
        /// fileScope=[1最近30天|2最近一年][fileScope与fileModifyDate二选一]
        /// fileModifyDate=yyyy-MM-dd[两字段与fileScope二选一] 
        /// page=1
        /// pageSize=10
        /// 
        /// 返回
        /// resultData
        ///     files List<>    包含fileName fileSize fileType shareCount[0/1] location fileId downLoadCount folderName
        ///     folders List<>  包含folderName folderId shareCount folderName
        /// totalPage nextPage totalSize 
        /// 
        /// deletedate[yyyy-MM-dd HH:mm]表示空间没有被清空，已经过了半年
        /// scrqlong[
        /// </summary>
        public static string SearchFilesURL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/personal/search.do";
            }
        }

        /// <summary>
        /// 过滤文件
        /// 
        /// GET  /resource/rcvd/filters.do
        /// 参数
        /// ext=doc|pic|video|audio|other...
        /// page
        /// pageSize
        /// source=MY|OTHER[MY表示分享给我,OTHER表示我接收]
        /// 
        /// 返回
        /// resultData
        ///     files List<>    反向RcvdFileItem
        /// totalPage nextPage totalSize
        ///
        /// </summary>
        public static string FiltersFilesURL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/rcvd/filters.do";
            }
        }

        /// <summary>
        /// 获取文档文件文件夹　文件信息
        /// 
        /// GET    /desktop/disk/queryFileAndFolderByFolderId.do
        /// 参数
        ///     page int 
        ///     pageSize int
        ///     fid long optional    //文件夹id为空则默认为我的文档文件夹Id
        /// 
        /// 返回
        /// resultData 
        ///     folders List<> 包含folderName folderId shareCount
        ///     files List<>   包含fileName fileSize fileType shareCount location fileId downLoadCount
        /// scrqlong[毫秒数]
        /// totalPage nextPage totalSize
        /// 
        /// deletedate[yyyy-MM-dd HH:mm]表示空间没有被清空，已经过了半年
        /// </summary>
        public static string GetMyDocumentFileAndFoldersURL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/desktop/disk/queryFileAndFolderByFolderId.do";
            }
        }

        /// <summary>
        /// 获取回收站文件列表
        /// 
        /// GET    /resource/recycler/file/list.do
        /// 参数
        ///     page int
        ///     pageSize int
        ///     dataType  enum[recently 最近，day 一天，yesterday 昨天，week 一周，month 一月]
        /// 
        /// 返回
        /// resultData
        ///     recyclers List<>   包含fileName fileSize fileType deleteDate location
        /// totalPage nextPage totalSize
        /// </summary>
        public static string GetRecycleFileListForPageURL
        {
            get
            {
                return DISK_CONTEXTPATH + "/resource/recycler/file/list.do";
            }
        }

        /// <summary>
        /// 清空回收站
        /// 
        /// GET  /resource/recycler/file/clear.do
        /// 
        /// 无参
        /// </summary>
        public static string ClearRecycle_URL
        {
            get
            {
                return DISK_CONTEXTPATH + "/resource/recycler/file/clear.do";
            }
        }

        /// <summary>
        /// 恢复回收站文件
        /// 
        /// GET  /resource/recycler/file/recover.do
        /// 参数
        /// fid,fids 文件ID
        /// did,dids 文件夹ID
        /// </summary>
        public static string RestoreRecycle_URL
        {
            get
            {

                return DISK_CONTEXTPATH + "/resource/recycler/file/recover.do";
            }
        }

        /// <summary>
        /// 从回收站里面移除文件/文件夹
        /// 
        /// GET    /resource/recycler/file/remove.do
        /// 参数
        /// fid,fids 文件ID
        /// did,dids 文件夹ID
        /// </summary>
        public static string RemoveItemsInRecycle_URL
        {
            get
            {
                return DISK_CONTEXTPATH + "/resource/recycler/file/remove.do";
            }
        }

        /// <summary>
        /// 分享文件/文件夹
        /// 
        /// GET  /resource/share.do
        /// 参数
        /// fids string
        /// dids string
        /// type 1 发给指定[sids]  0 发给全部[fysids可指定，可排除]
        /// ids string[指定的接收人id,使用分号分隔]
        /// eids string[需要排除的接收人id,使用分号分隔]
        /// 
        /// 返回
        /// result true/false
        /// </summary>
        public static string ShareFileFolderURL
        {
            get
            {
                return DiskConstantConfig.DISK_CONTEXTPATH + "/resource/share.do";
            }
        }

        /// <summary>
        /// 转存共享文件/文件夹
        /// 
        /// GET  /resource/shift.do
        /// 参数
        /// fids string 文件
        /// dids string 文件夹
        /// sid
        /// </summary>
        public static string ShiftFileFolderURL
        {
            get { return DISK_CONTEXTPATH + "/resource/shift.do"; }
        }



        /// <summary>
        /// 删除文件夹
        /// 
        /// GET  resource/personal/folder/delete.do
        /// 参数
        /// did,dids 文件夹ID
        /// 返回
        /// result true/false
        /// </summary>
        public static string DeleteFolderURL
        {
            get
            {
                return DISK_CONTEXTPATH + "/resource/personal/folder/delete.do";
            }
        }


        /// <summary>
        /// 删除接收的文件
        /// 
        /// GET  /resource/rcvd/delete.do
        /// 参数
        /// fid,fids  文件ID
        /// dids 文件夹
        /// 返回
        /// result true/false
        /// </summary>
        public static string DeleteRecvFileURL
        {
            get
            {
                return DISK_CONTEXTPATH + "/resource/rcvd/delete.do";
            }
        }

        /// <summary>
        /// 删除分享出去的文件夹/文件
        /// 
        /// GET  /resource/share/cancel.do
        /// 参数
        /// fid,fids    文件ID/ds id[用于从interact-info.do获取]
        /// did,dids    文件夹ID/ds id[用于从interact-info.do获取]
        /// 返回
        /// result true/false
        /// </summary>
        public static string CancelShareURL
        {
            get
            {
                return DISK_CONTEXTPATH + "/resource/share/cancel.do";
            }
        }

        /// <summary>
        /// 获取下载的文件信息
        /// 
        /// GET  /resource/personal/download/info.do
        /// 参数
        /// fid
        /// 
        /// 返回
        /// resultData
        /// fileName
        /// fileSize
        /// downUrl 下载链接
        /// serverIp
        /// serverPort
        /// threads 建议下载线程数
        /// 
        /// 注：以270000字节划分为节，范围X,Y  起始为0
        /// </summary>
        public static string GetDownloadFileInfoURL
        {
            get
            {
                return DISK_CONTEXTPATH + "/resource/personal/download/info.do";
            }
        }

        /// <summary>
        /// 创建公开的共享
        /// 
        /// POST             /resource/outer/share.do
        /// 参数
        ///    classId 分享澳校区院系id（optional)default 从token里面取
        ///    ?type={file|folder}
        ///    from=[disk|pan]
        ///    id
        /// 返回
        ///     scuccess                    是否成功
        ///     open_url:  shareUrl+token   访问的url
        ///     share_url                   分享出去的url
        /// 备注
        /// tokenKey固定=XXXX
        /// </summary>
        public static string CreatePublicShareURL
        {
            get
            {
                return DISK_CONTEXTPATH + "/resource/outer/share.do";
            }
        }


        /// <summary>
        /// 创建私密的共享
        /// 
        /// POST             /resource/outer/share.do
        /// 参数
        ///    fileId
        ///    encrypt=1                   1:隐私
        /// </summary>
        public static string CreatePrivateShareURL
        {
            get
            {
                return DISK_CONTEXTPATH + "/resource/outer/share.do";
            }
        }
    }
}
