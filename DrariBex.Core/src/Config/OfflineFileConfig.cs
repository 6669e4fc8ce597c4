/*
 * Holds the offline-file server paths and transfer limits as statics. Each path property joins
 * OFFLINEfILE_CONTEXTPATH with a fixed route on every read, so assigning a new prefix changes all
 * later results.
 */
using DrariBex.Core.Data;

namespace DrariBex.Core.Config
{
    public class OfflineFileConfig
    {
        public static string OFFLINEfILE_CONTEXTPATH = "/lexueserver";
        /// <summary>
        /// 文件文件夹创建URL
        /// </summary>
        public static string CreatFolder
        {
            get
            {

                 
                return OFFLINEfILE_CONTEXTPATH+"/offline/resource/folder/upload.do";
            }
        }
        /// <summary>
        /// These products are computed as int and then widened to long: 200 MiB is 209,715,200
        /// bytes and 1 GiB is 1,073,741,824 bytes, both below the int limit of 2,147,483,647.
        /// </summary>
        public static long MaxAutoZipSize = 200 * 1024 * 1024; //default 200M
        public static long MaxTransSize =1024 * 1024 * 1024; //default 1G
        public static int MaxFileCount = 50;//批量操作最多50个文件

         
        public static string ShareFileOrDirect
        {
            get { return OFFLINEfILE_CONTEXTPATH + "/offline/resource/share.do"; }
        }

        /// <summary>
        /// 获取文件信息地址
        /// </summary>
        public static string GetFileOrDirectInfo
        {
            get { return OFFLINEfILE_CONTEXTPATH + "/offline/resource/download/info.do"; }
        }

        public static  string GetHttpUrl
        {
            // The trailing ? lets callers append query parameters directly.
            get { return OFFLINEfILE_CONTEXTPATH + "/offline/resource/file/download.do?";
            }
        }

        public static string SaveToSkyDrive
        {
            get
            {
                return OFFLINEfILE_CONTEXTPATH + "/offline/resource/shift/pan.do";
            }
        }
    }
}
