/*
 * Wraps form POST calls to an offline-file service for four tasks: creating a folder, sharing
 * files and folders with users, reading file and folder details, and saving items to the user's
 * drive. Each method resets the shared _httpitem through InitData, builds a Hashtable form body,
 * posts it with HttpHelper.PostHtml to a URL from OfflineFileConfig, and parses the JSON reply
 * with JavaScriptSerializer. A call succeeds only on HTTP 200 with a status of "1"; exceptions are
 * logged and turned into false. All callers use the single static Proxy, so every call writes to
 * the same _httpitem field.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows;
using DrariBex.Core.Config;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;
using System.Collections;

namespace DrariBex.Core.Proxy
{
    /// <summary>
    /// 优盘操作代理, 简化一些方法的前后调用过程.
    /// Http协议调用返回值是一个JSON, 只需要应用程序内部请求代理即可轻松拿到返回结果.
    /// </summary>
    public class HttpOfflineFileProxy
    {
        /// <summary>
        /// Request settings for the current call. Every public method calls InitData first, so a
        /// Timeout, Cookie or CookieCollection set by one call does not carry over into the next.
        /// </summary>
        private HttpItem _httpitem;
        /// <summary>
        /// The constructor is private, so this instance is the only one and callers reach the
        /// methods through it.
        /// </summary>
        public static readonly HttpOfflineFileProxy Proxy = new HttpOfflineFileProxy();

        private HttpOfflineFileProxy()
        {
            // Fills _httpitem at construction, so the field is set before the first request.
            InitData();
        }

        public void InitData()
        {
            // The "as" cast gives null if Clone returns another type; the later property writes
            // would then throw, which each method's catch logs and reports as false.
            _httpitem = HttpHelper.httpItem.Clone() as HttpItem;
        }

        /// <summary>
        /// 创建文件夹
        /// 
        /// 请求参数:开启Http协议
        /// 请求Url:?action=createPathDir
        /// 请求Method:POST
        /// 请求Body: parentId=1396022558923512789&folderName=测试文档1
        /// 
        /// 返回一JSON文档, 返回内容:
        /// 操作成功: 
        ///     status=1&errorMessage=成功&id=1397799464468320309
        /// 重名错误：
        ///     status=-3&errorMessage=重名
        /// id: 文件夹Id
        /// </summary>
        /// <param name="parentId">父文件夹</param>
        /// <param name="folderName">文件夹名</param>
        /// <param name="folderId">新创建的文件夹Id (函数传出字段)</param>
        /// <returns>操作是否成功</returns>
        public bool CreatFolder(string parentId, string folderName, out string folderId)
        {
            // The out value must be set on every path; it stays null unless the server reports
            // success.
            folderId = null;
            // The reset has to come before the Timeout change below, or that change would be lost.
            InitData();
            
            try
            {
                var hashtable = new Hashtable();
                hashtable.Add("parentId", parentId);
                hashtable.Add("folderName", folderName);
                var http=new HttpHelper();
                // The 2000 ms limit applies only to this call, because the next InitData discards
                // it.
                _httpitem.Timeout = 2000;
                var httpResult = http.PostHtml(OfflineFileConfig.CreatFolder, _httpitem, hashtable);
                // Any status other than 200 counts as failure, and the body is not read.
                if (httpResult.StatusCode != System.Net.HttpStatusCode.OK) return false;
                var s = new JavaScriptSerializer();
                var retData = s.Deserialize<OfflineFileRetData>(httpResult.Html);
                // If deserialization gives null, control falls through to the final return false.
                if(retData!=null)
                {
                    // Status is compared as the string "1". A duplicate-name reply (status -3)
                    // returns false and leaves folderId null.
                    if (retData.status != "1") return false;
                    folderId = retData.id;
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors from the request or the JSON parsing are logged with full details and are
                // not rethrown.
                DrariBex_Core_Log.WriteLog("CreatFolder方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return false;
        }

        /// <summary>
        /// 分享列表中的文件和文件夹 
        /// 
        /// 请求参数:Post请求,开启Http协议
        /// 请求Url:?action=batchShareFileOrDir
        /// 请求Method:Post
        /// 请求Body:fileIds=1397045156147519591&folderIds=&uids=[{uid:123456},{uid:231321}]&remark=
        /// 
        /// 返回JSON文档
        ///     {"status":1,"errorMessage":""}
        /// </summary>
        /// <param name="fileIds">文件id列表(可为null)</param>
        /// <param name="folderIds">文件夹id列表(可为null)</param>
        /// <param name="UserIds">用户列表</param>
        /// <param name="strMemo">备注信息</param>
        /// <param name="ret">返回结果</param>
        /// <returns></returns>
        public bool ShareFileOrDirect(List<string> fileIds, List<string> folderIds, SharedUserRecord[] UserIds, string strMemo, out OfflineFileRetData ret)
        {
            ret = null;
            InitData();
            try
            {
                // Joins the ids with commas, and k tells whether a separator is needed:
                // ["a","b","c"] gives "a,b,c". A null or empty list leaves the string null.
                string fileIdsString = null;
                if (fileIds != null && fileIds.Count != 0)
                {
                    int k = 0;
                    foreach (var item in fileIds)
                    {
                        if (k > 0) fileIdsString += ",";
                        fileIdsString += item;
                        k++;
                    }
                }

                string folderIdsString = null;
                if (folderIds != null && folderIds.Count != 0)
                {
                    int k = 0;
                    foreach (var item in folderIds)
                    {
                        if (k > 0) folderIdsString += ",";
                        folderIdsString += item;
                        k++;

                    }
                }

                var s = new JavaScriptSerializer();
                // The whole SharedUserRecord array is sent as one JSON string in the uids field.
                var UserIdstring = s.Serialize(UserIds);

                var hashtable = new Hashtable();
                // Both id keys are always sent, with an empty string when there are no ids.
                if (!string.IsNullOrWhiteSpace(fileIdsString))
                    hashtable.Add("fileIds", fileIdsString);
                else
                    hashtable.Add("fileIds", "");
                if (!string.IsNullOrWhiteSpace(folderIdsString))
                    hashtable.Add("folderIds", folderIdsString);
                else
                    hashtable.Add("folderIds", "");

                // This check runs before any request, so with no files and no folders nothing is
                // posted. Ids made only of whitespace, such as [" "] joined to " ", also count as
                // none.
                if (string.IsNullOrWhiteSpace(fileIdsString) && string.IsNullOrWhiteSpace(folderIdsString)) return false;

                hashtable.Add("uids", UserIdstring);
                // A null remark is sent as an empty string.
                hashtable.Add("remark", strMemo == null ? "" : strMemo);


                var http = new HttpHelper();

                // No Timeout is set here, so the request uses the value cloned from
                // HttpHelper.httpItem.
                HttpResult result = http.PostHtml(OfflineFileConfig.ShareFileOrDirect, _httpitem, hashtable);
                if (result.StatusCode != System.Net.HttpStatusCode.OK) return false;
                // ret is passed out even when status is not "1", so a caller can read errorMessage
                // after a failure.
                ret = s.Deserialize<OfflineFileRetData>(result.Html);
                if (ret != null && ret.status == "1") return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("ShareFileOrDirect方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return false;
        }

        /// <summary>
        /// 获取文件/文件夹信息 
        /// 
        /// 请求参数:Post请求,开启Http协议
        /// 请求Url:?action=getFileOrDirInfo
        /// 请求Method:Post
        /// 请求Body:fileIds=1397045156147519591&folderIds=
        /// 
        /// 返回JSON文档
        ///     {"status":1,"json":[{"name":"QQ图片20131220135857.jpg","isDir":false,"size":24530,"id":"1397045156147519591"}],"errorMessage":""}
        /// </summary>
        /// <param name="fileIds">文件id列表(可为null)</param>
        /// <param name="folderIds">文件夹id列表(可为null)</param>
        /// <param name="ret">DrariBex.Core.Data.OfflineFileInfoList对象</param>
        /// <returns>操作是否成功</returns>
        public bool GetFileOrDirectInfo(List<string> fileIds, List<string> folderIds, out OfflineFileInfoList ret)
        {
            ret = null;
            InitData();
            try
            {
                // Same comma joining as in ShareFileOrDirect; a null or empty list leaves the
                // string null.
                string fileIdsString = null;
                if (fileIds != null && fileIds.Count != 0)
                {
                    int k = 0;
                    foreach (var item in fileIds)
                    {
                        if (k > 0) fileIdsString += ",";
                        fileIdsString += item;
                        k++;
                    }
                }

                string folderIdsString = null;
                if (folderIds != null && folderIds.Count != 0)
                {
                    int k = 0;
                    foreach (var item in folderIds)
                    {
                        if (k > 0) folderIdsString += ",";
                        folderIdsString += item;
                        k++;

                    }
                }

                var hashtable = new Hashtable();
                if (!string.IsNullOrWhiteSpace(fileIdsString))
                    hashtable.Add("fileIds", fileIdsString);
                else
                    hashtable.Add("fileIds", "");
                if (!string.IsNullOrWhiteSpace(folderIdsString))
                    hashtable.Add("folderIds", folderIdsString);
                else
                    hashtable.Add("folderIds", "");


                // Returns false before any request if neither list has a usable id.
                if (string.IsNullOrWhiteSpace(fileIdsString) && string.IsNullOrWhiteSpace(folderIdsString)) return false;

                var http = new HttpHelper();
                // Uses the same 2000 ms limit as CreatFolder for this read.
                _httpitem.Timeout = 2000;
                HttpResult result = http.PostHtml(OfflineFileConfig.GetFileOrDirectInfo, _httpitem, hashtable);

                if (result.StatusCode != System.Net.HttpStatusCode.OK) return false;
                var s = new JavaScriptSerializer();
                // The parsed list is passed out even on a non-"1" status; on HTTP failure or an
                // exception ret stays null.
                ret = s.Deserialize<OfflineFileInfoList>(result.Html);
                if (ret != null && ret.status == "1") return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetFileOrDirectInfo方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return false;

        }

        /// <summary>
        /// 保存文件/文件夹到我的网盘
        /// 
        /// 请求参数:Post请求,开启Http协议
        /// 请求Url:?action=saveToSkyDrive
        /// 请求Method:Post
        /// 请求Body:fileIds=1397045156147519591&folderIds=&folderId=document
        /// 
        /// 返回JSON文档
        ///     {"status":1,"errorMessage":""}
        /// </summary>
        /// <param name="fileIds"></param>
        /// <param name="folderIds"></param>
        /// <returns></returns>
        public bool SaveToSkyDrive(List<string> fileIds, List<string> folderIds, string cookie, System.Net.CookieCollection collection)
        {
            try
            {
                // Unlike the other methods, the reset happens inside try, so an error here is
                // logged instead of thrown.
                InitData();

                // Comma joining as above; empty or null lists give a null string.
                string fileIdsString = null;
                if (fileIds != null && fileIds.Count != 0)
                {
                    int k = 0;
                    foreach (var item in fileIds)
                    {
                        if (k > 0) fileIdsString += ",";
                        fileIdsString += item;
                        k++;
                    }
                }

                string folderIdsString = null;
                if (folderIds != null && folderIds.Count != 0)
                {
                    int k = 0;
                    foreach (var item in folderIds)
                    {
                        if (k > 0) folderIdsString += ",";
                        folderIdsString += item;
                        k++;

                    }
                }

                var hashtable = new Hashtable();
                if (!string.IsNullOrWhiteSpace(fileIdsString))
                    hashtable.Add("fileIds", fileIdsString);
                else
                    hashtable.Add("fileIds", "");
                if (!string.IsNullOrWhiteSpace(folderIdsString))
                    hashtable.Add("folderIds", folderIdsString);
                else
                    hashtable.Add("folderIds", "");


                // Nothing is posted when both id strings are empty or whitespace.
                if (string.IsNullOrWhiteSpace(fileIdsString) && string.IsNullOrWhiteSpace(folderIdsString)) return false;

                //文档目录id写死!!!
                hashtable.Add("folderId", "document");

                var http = new HttpHelper();
                // The caller's cookie string and collection authenticate only this request; the
                // next InitData replaces them.
                _httpitem.Cookie = cookie;
                _httpitem.CookieCollection = collection;

                HttpResult result = http.PostHtml(OfflineFileConfig.SaveToSkyDrive, _httpitem, hashtable);

                if (result.StatusCode != System.Net.HttpStatusCode.OK) return false;
                var s = new JavaScriptSerializer();
                // The parsed reply is used only for its status; the caller gets just the bool
                // result.
                var ret = s.Deserialize<OfflineFileRetData>(result.Html);
                if (ret != null && ret.status == "1") return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("SaveToSkyDrive方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return false;
        }
    }
}
