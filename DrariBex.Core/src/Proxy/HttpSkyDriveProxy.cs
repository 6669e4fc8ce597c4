/*
 * Wraps the campus cloud-drive HTTP API in one shared instance, reached through the static Proxy
 * field. A typical request method resets its out values, refreshes the shared _httpitem through
 * InitData, fills a Hashtable of form fields, calls GetHtml or PostHtml on a URL constant, treats
 * a status other than 200 as failure and deserializes the JSON body with JavaScriptSerializer. No
 * exception leaves a method; each one is logged through DrariBex_Core_Log and turned into a false
 * return. GetFriendList and GetUserDiskInfoFromCampus also store their parsed results in
 * user-manager singletons that other code reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;
using DrariBex.Core.Config;
using System.Collections;
using System.Web;
using DrariBex.Core.GardaVia;
using DrariBex.CustomizationReourses;
using System.Net;

namespace DrariBex.Core.Proxy
{
    /// <summary>
    /// 校园云盘接口代理类
    /// </summary>
    public class HttpSkyDriveProxy
    {
        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData()
        {
            // Replaces _httpitem with a fresh object from Clone() on the template
            // HttpHelper.httpItem. Methods that call this first start from the template's
            // settings, not from ResultType, URL or other changes an earlier call made. The cast
            // uses as, so anything other than an HttpItem leaves _httpitem null.
            _httpitem = HttpHelper.httpItem.Clone() as HttpItem;
        }

        /// <summary>
        /// Request settings shared by every call on the singleton. InitData replaces it, and
        /// RemoveFiles, RemoveFilesToRecycle, GetFriendList and GetSkyDirveSize set URL or
        /// ResultType on it before sending. GetFriendList, GetRecycleList, ClearRecycle,
        /// RestoreRecycle, RemoveItemsFromRecycle and GetUploadDocumentTree never call InitData, so
        /// they send it as the previous call left it, or as the constructor built it.
        /// </summary>
        private HttpItem _httpitem;

        /// <summary>
        /// 获取组织架构信息
        /// </summary>
        /// <param name="Json">组织架构信息输出参数 </param>
        /// <param name="result">返回信息param>
        /// <returns>获取组织架构信息成功/true:获取组织架构信息成功，false:获取组织架构信息失败</returns>
        public bool GetFriendList(out OrgChartJson Json, out HttpResult result)
        {
            // Both out values start null, so a false return from the catch block before the
            // request ran leaves the caller with null Json and null result.
            Json = null;
            result = null;
            try
            {
                // ResultType.String asks for the body as text in Html, which the deserializer
                // below reads. Because this method skips InitData, the setting also stays on
                // _httpitem for the next method that skips it.
                _httpitem.ResultType = ResultType.String;
                string strURl = string.Empty;
                // The organisation-chart URL is Get_OrgChart_URL only when SkyDrivePTContext is
                // exactly "/lexueserver" and SchoolNo is anything but "dx". A null context, any
                // other context, or SchoolNo "dx" selects Get_Dictrictlevel_OrgChart_URL. The same
                // two settings tests gate the host rewrite in CreatePublicPrivateShare.
                if (SettingsFactory.CurrentSettings.SkyDrivePTContext != null && SettingsFactory.CurrentSettings.SkyDrivePTContext == "/lexueserver" && SettingsFactory.CurrentSettings.SchoolNo != "dx")
                {
                    strURl = MainConstantConfig.Get_OrgChart_URL;
                }
                else
                {
                    strURl = MainConstantConfig.Get_Dictrictlevel_OrgChart_URL;
                }

                HttpHelper httphelper = new HttpHelper();

                // There is no status-code test in this method. A non-200 reply is still handed to
                // the deserializer, and the method fails only if that parse or a later step
                // throws.
                HttpResult httpResult = httphelper.GetHtml(strURl, _httpitem);
                // result is assigned right after the request and before parsing, so the caller
                // still sees the HTTP reply when deserialization throws and false comes back.
                result = httpResult;

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                // Raises the serializer's length limit to int.MaxValue. With the default limit, a
                // long organisation-chart reply would make Deserialize throw, and the method would
                // log it and return false.
                Json2.MaxJsonLength = int.MaxValue;
                Json = Json2.Deserialize<OrgChartJson>(httpResult.Html);

                // The parsed chart replaces DrariBexUserManager.Instence.OrgChartInfo after every
                // parse that does not throw, including a parse that yields null.
                DrariBexUserManager.Instence.OrgChartInfo = Json;

                // TeacherFriends is overwritten only when the reply carries a Friend collection. A
                // reply without one keeps the previous friend list. ToList builds a new List from
                // the collection, so the user manager holds its own list object.
                if (Json != null && Json.Friend != null)
                {
                    DrariBexUserManager.Instence.TeacherFriends = Json.Friend.ToList();
                }

            }
            catch (Exception ex)
            {
                // Network errors, a null reply body and malformed JSON all end here. Each is
                // logged with the full exception text and reported as false.
                DrariBex_Core_Log.WriteLog("GetFriendList方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }
        /// <summary>
        /// 校内空间登录云盘，取得单点登录认证串
        /// </summary>
        /// <param name="userinfo">返回的用户认证信息数据，包括认证串</param>
        /// <param name="result">返回http结果</param>
        /// <returns>true：成功，false：失败</returns>
        public bool GetUserDiskInfoFromCampus(out UserDiskInfo userinfo, out HttpResult result)
        {
            // Starts from a fresh request item, then clears both out values so early returns hand
            // back nulls.
            InitData();
            userinfo = null;
            result = null;
            try
            {
                _httpitem.ResultType = ResultType.String;
                HttpHelper httphelper = new HttpHelper();
                // Plain GET to DiskConstantConfig.GETUSERDISKINFO with no form fields. The reply
                // body is read as the JSON form of UserDiskInfo.
                HttpResult httpResult = httphelper.GetHtml(DiskConstantConfig.GETUSERDISKINFO, _httpitem);
                result = httpResult;
                // On a non-200 status the method returns false with userinfo still null but result
                // already set, so the caller can inspect the status and body.
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();

                // Uses a serializer with the default length limit, unlike GetFriendList. An
                // oversized reply would throw and end as false.
                userinfo = Json2.Deserialize<UserDiskInfo>(httpResult.Html);

                // The parsed info, even a null one, is written to
                // GardaViaUserManager.GardaViaMnger.CurDickInfo. This happens only on the 200 path
                // and only if Deserialize did not throw.
                GardaViaUserManager.GardaViaMnger.CurDickInfo = userinfo;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetCommonAppLink方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }


        /// <summary>
        /// 获取我收到的文件列表
        /// </summary>
        /// <param name="FileList">文件列表输出参数</param>
        /// <param name="result">返回信息param>
        /// <returns>true:获取成功，false:失败</returns>
        public bool GetMyReceivedFiles(out FileListInfo FileList, out HttpResult result)
        {
            InitData();
            result = null;
            FileList = null;
            try
            {               
                // The request carries one field, id, set to DiskConstantConfig.SHARE_FROM_ID. The
                // unpaged GetMySharedFiles posts to the same GetMyReceivedFilesURL with
                // SHARE_TO_ID instead. That id value is the only thing that separates the two
                // requests.
                Hashtable hash = new Hashtable();
                hash.Add("id", DiskConstantConfig.SHARE_FROM_ID);

                HttpHelper httphelper = new HttpHelper();
                HttpResult httpResult = httphelper.PostHtml(DiskConstantConfig.GetMyReceivedFilesURL, _httpitem, hash);

                // A non-200 reply returns false with FileList still null.
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }  

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                // The reply is a bare JSON array of FileInfoRecord, not a wrapper object.
                FileInfoRecord[] records = Json2.Deserialize<FileInfoRecord[]>(httpResult.Html);
                // FileList is created before the length check. An empty array or a null parse
                // still yields a non-null FileListInfo whose list is not assigned here. This lets
                // a caller tell "no files" (true, FileList set) from failure (false, FileList
                // null).
                FileList = new FileListInfo();
                if (records != null && records.Length > 0)
                {
                    FileList.list = records;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetFileCabinetInfo方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取我分享的文件列表
        /// </summary>
        /// <param name="FileList">文件列表输出参数</param>
        /// <param name="result">返回信息param>
        /// <returns>true:获取成功，false:失败</returns>
        public bool GetMySharedFiles(out FileListInfo FileList, out HttpResult result)
        {
            // Mirrors GetMyReceivedFiles step for step with a fresh request item.
            InitData();
            result = null;
            FileList = null;
            try
            {            
                Hashtable hash = new Hashtable();
                // SHARE_TO_ID picks the other list from the same endpoint that GetMyReceivedFiles
                // uses.
                hash.Add("id", DiskConstantConfig.SHARE_TO_ID);

                HttpHelper httphelper = new HttpHelper();
                HttpResult httpResult = httphelper.PostHtml(DiskConstantConfig.GetMyReceivedFilesURL, _httpitem, hash);

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                FileInfoRecord[] records = Json2.Deserialize<FileInfoRecord[]>(httpResult.Html);
                // As in GetMyReceivedFiles, an empty or null array still gives a non-null
                // FileListInfo and a true return.
                FileList = new FileListInfo();
                if (records != null && records.Length > 0)
                {
                    FileList.list = records;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetFileCabinetInfo方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }


        /// <summary>
        /// 获取文档列表
        /// </summary>
        /// <param name="FileList">文件列表输出参数</param>
        /// <param name="result">返回信息param>
        /// <returns>true:获取成功，false:失败</returns>
        public bool GetMyDocumentFiles(string docid, out MyDocumentInfoRecord FileList, out HttpResult result)
        {
            InitData();
            FileList = null;
            result = null;
            try
            {
                // Fetches page 1 with up to 1000 entries of the folder named by docid, in one
                // request.
                Hashtable hash = new Hashtable();
                hash.Add("id", docid);  // 文档格式一般是"D" + userid的16进制数+"B"（该参数不是必须的，为空代表根目录 id"加密"）  
                hash.Add("page", "1");  // 当前页码数，一般为1（非必须，则默认第一页）    
                hash.Add("limit", "1000");  // 每页数据量，一般设置一个很大的数字（例如 1000 ，非必须，则默认）  

                HttpHelper httphelper = new HttpHelper();
                HttpResult httpResult = httphelper.PostHtml(DiskConstantConfig.GetMyDocumentFileAndFoldersURL, _httpitem, hash);

                // result is set before the status test, so the caller receives the reply even when
                // the status is not 200.
                result = httpResult;

                if (httpResult.StatusCode != HttpStatusCode.OK) 
                {
                    return false;
                }
                
                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                
                // The whole reply maps to a single MyDocumentInfoRecord object, not an array. A
                // literal JSON null gives a null FileList with a true return.
                FileList = Json2.Deserialize<MyDocumentInfoRecord>(httpResult.Html);  

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetMyDocumentFiles方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }


        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="FileIds">需要删除的文件ID集合(多个用逗号分割)</param>
        /// <param name="result">返回信息param>
        /// <returns>true:删除成功， false:删除失败 </returns>
        public bool RemoveFiles(List<string> FileIds, out HttpResult result)
        {
            InitData();
            result = null;
            try
            {
                string str = null;
                // Joins the ids with commas. ["a","b","c"] gives "a" on the first pass, then ",b"
                // and ",c", which makes "a,b,c". A single id is sent unchanged. A null element
                // adds nothing, so ["a", null] gives "a,".
                if (FileIds != null && FileIds.Count > 0)
                {
                    int iCount = 0;
                    foreach (string strfileid in FileIds)
                    {
                        if (iCount > 0)
                        {
                            str += ",";
                        }
                        str += strfileid;
                        iCount++;
                    }
                }
                else
                {
                    // A null or empty list counts as nothing to delete. The method returns true
                    // without sending any request.
                    return true;
                }

                Hashtable hash = new Hashtable();
                hash.Add("fileIds", str); 
                // The item's URL is set as well as passed to PostHtml. string.Format with "{0}"
                // yields the constant's own text, so both carry the same address.
                _httpitem.URL = (string.Format("{0}", DiskConstantConfig.FILE_REMOVE_URL));
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.FILE_REMOVE_URL, _httpitem, hash);
                result = httpResult;

                // Only the HTTP status decides the outcome. The body is never parsed, so a 200
                // reply returns true whatever the body says.
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("RemoveFiles方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }


        /// <summary>
        /// 删除文件转入回收站
        /// </summary>
        /// <param name="FileIds">需要删除的文件ID集合(多个用逗号分割)</param>
        /// <param name="result">返回信息param>
        /// <returns>true:删除成功， false:删除失败 </returns>
        public bool RemoveFilesToRecycle(List<string> FileIds, out HttpResult result)
        {
            InitData();
            result = null;
            try
            {
                string str = null;
                // Same join and same empty-list shortcut as RemoveFiles. An empty list returns
                // true with no request.
                if (FileIds != null && FileIds.Count > 0)
                {
                    int iCount = 0;
                    foreach (string strfileid in FileIds)
                    {
                        if (iCount > 0)
                        {
                            str += ",";
                        }
                        str += strfileid;
                        iCount++;
                    }
                }
                else
                {
                    return true;
                }

                Hashtable hash = new Hashtable();
                hash.Add("fileIds", str);
                // This is the one difference from RemoveFiles: the address is
                // RemoveFileToRecycleURL, set on the item and passed to PostHtml.
                _httpitem.URL = (string.Format("{0}", DiskConstantConfig.RemoveFileToRecycleURL));
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.RemoveFileToRecycleURL, _httpitem, hash);
                result = httpResult;

                // As in RemoveFiles, success is judged only by a 200 status.
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("RemoveFiles方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }
        /// <summary>
        /// 取消共享
        /// </summary>
        /// <param name="fileIds">文件id</param>
        /// <param name="folderIds">文件夹id</param>
        /// <param name="bDelete">是否删除</param>
        /// <returns></returns>
        public bool CancelSharedFiles(List<string> fileIds, List<string> folderIds, bool bDelete)
        {
            InitData();
            try
            {
                string strfileIds = null;
                // File and folder ids are joined separately with the same comma loop. ["f1","f2"]
                // becomes "f1,f2", and a null or empty list leaves the string null.
                if (fileIds != null && fileIds.Count > 0)
                {
                    int iCount = 0;
                    foreach (string strfileid in fileIds)
                    {
                        if (iCount > 0)
                        {
                            strfileIds += ",";
                        }
                        strfileIds += strfileid;
                        iCount++;
                    }
                }
                string strfolderIds = null;
                if (folderIds != null && folderIds.Count > 0)
                {
                    int iCount = 0;
                    foreach (string strfileid in folderIds)
                    {
                        if (iCount > 0)
                        {
                            strfolderIds += ",";
                        }
                        strfolderIds += strfileid;
                        iCount++;
                    }
                }

                Hashtable hash = new Hashtable();
                // A blank join is sent as an empty string, so the server always receives both
                // fileIds and folderIds keys.
                if (!string.IsNullOrWhiteSpace(strfileIds))
                {
                    hash.Add("fileIds", strfileIds);
                }
                else
                {
                    hash.Add("fileIds", "");
                }
                if (!string.IsNullOrWhiteSpace(strfolderIds))
                {
                    hash.Add("folderIds", strfolderIds);
                }
                else
                {
                    hash.Add("folderIds", "");
                }
                // At least one of the two id strings must be non-blank. When both are empty the
                // method returns false without a request. RemoveFiles, by contrast, returns true
                // on an empty list.
                if ((string.IsNullOrWhiteSpace(strfolderIds) && string.IsNullOrWhiteSpace(strfileIds)) ) 
                {
                    return false;
                }
                // The delete flag goes in as the integer 1 for true or 0 for false, not as a
                // string.
                hash.Add("delete", bDelete ? 1 : 0);

                // There is no out HttpResult here. The caller learns only whether the status was
                // 200.
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.CancelShareURL, _httpitem, hash);

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("CancelSharedFiles方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }



        /// <summary>
        /// 分享文件到/移动文件到云盘某个文件夹
        /// </summary>
        /// <param name="fileIds"></param>
        /// <param name="folderIds"></param>       
        /// <param name="UserIds">json字符串：[{"id" : "1111"} ,{"id" : "2222"}] </param>
        /// <param name="strMemo">备注（不超过8000）</param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool SharedFilesTo(List<string> fileIds, List<string> folderIds, SharedUserRecord[] UserIds, string strMemo, out HttpResult result)
        {
            InitData();
            result = null;
            try
            {
                // Both id lists are joined with the same comma loop used throughout the class
                // before the form is built.
                string strfileIds = null;
                if (fileIds != null && fileIds.Count > 0)
                {
                    int iCount = 0;
                    foreach (string strfileid in fileIds)
                    {
                        if (iCount > 0)
                        {
                            strfileIds += ",";
                        }
                        strfileIds += strfileid;
                        iCount++;
                    }
                }
                string strfolderIds = null;
                if (folderIds != null && folderIds.Count > 0)
                {
                    int iCount = 0;
                    foreach (string strfileid in folderIds)
                    {
                        if (iCount > 0)
                        {
                            strfolderIds += ",";
                        }
                        strfolderIds += strfileid;
                        iCount++;
                    }
                }
                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                // The whole SharedUserRecord array is serialized into one JSON string and sent as
                // the single uids field. The serialization runs before the empty-id test below.
                string strUids = Json2.Serialize(UserIds);

                Hashtable hash = new Hashtable();
                if (!string.IsNullOrWhiteSpace(strfileIds))
                {
                    hash.Add("fileIds", strfileIds);
                }
                else
                {
                    hash.Add("fileIds", "");
                }
                if (!string.IsNullOrWhiteSpace(strfolderIds))
                {
                    hash.Add("folderIds", strfolderIds);
                }
                else
                {
                    hash.Add("folderIds", "");
                }
                // With no file ids and no folder ids, the method returns false before any request,
                // and result stays null.
                if ((string.IsNullOrWhiteSpace(strfileIds) && string.IsNullOrWhiteSpace(strfolderIds)) )
                {
                    return  false;
                }
                hash.Add("uids", strUids);
                // A null memo is sent as an empty string, so the remark key is always present.
                hash.Add("remark", strMemo == null ? "" : strMemo);

                HttpHelperExForUpload httpexupload = new HttpHelperExForUpload();
                // The request goes through HttpHelperExForUpload with a separate object from
                // Clone() whose Method is set to "POST". _httpitem's own Method is not assigned
                // here.
                HttpItem itemsharefolder = _httpitem.Clone() as HttpItem;
                itemsharefolder.Method = "POST";
                HttpResult httpResult = httpexupload.PostHtml(DiskConstantConfig.ShareFileFolderURL, itemsharefolder, hash);
                result = httpResult;

                // Success depends only on a 200 status. The reply body is not examined.
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("SharedFilesTo方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 从分享者中移除用户
        /// </summary>
        /// <param name="fileids"></param>
        /// <param name="folderids"></param>
        /// <param name="strUserId"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool RemoveMyRecvFiles(List<string> fileids, List<string> folderids, string strUserId, out HttpResult result)
        {
            InitData();
            result = null;
            try
            {
                // Joins file and folder ids with the same comma loop. A null or empty list leaves
                // the string null.
                string strfileids = null;
                if (fileids != null && fileids.Count > 0)
                {
                    int iCount = 0;
                    foreach (string strfileid in fileids)
                    {
                        if (iCount > 0)
                        {
                            strfileids += ",";
                        }
                        strfileids += strfileid;
                        iCount++;
                    }
                }
                string strfolderids = null;
                if (folderids != null && folderids.Count > 0)
                {
                    int iCount = 0;
                    foreach (string strfileid in folderids)
                    {
                        if (iCount > 0)
                        {
                            strfolderids += ",";
                        }
                        strfolderids += strfileid;
                        iCount++;
                    }
                }
                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();

                Hashtable hash = new Hashtable();
                if (!string.IsNullOrWhiteSpace(strfileids))
                {
                    hash.Add("fileIds", strfileids);
                }
                else
                {
                    hash.Add("fileIds", "");
                }
                if (!string.IsNullOrWhiteSpace(strfolderids))
                {
                    hash.Add("folderIds", strfolderids);
                }
                else
                {
                    hash.Add("folderIds", "");
                }
                // A blank strUserId returns false before the request. This test runs before the
                // empty-ids test, so both failures look the same to the caller: false with a null
                // result.
                if (!string.IsNullOrWhiteSpace(strUserId))
                {
                    hash.Add("userId", strUserId);
                }
                else
                {
                    return false;
                }
                // Both id strings empty also means no request and a false return.
                if (string.IsNullOrWhiteSpace(strfileids) && string.IsNullOrWhiteSpace(strfolderids))
                {
                    return false;
                }

                // Posts fileIds, folderIds and userId to DeleteRecvFileURL. The outcome rests on
                // the status alone.
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.DeleteRecvFileURL,  _httpitem, hash);
                result = httpResult;

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("RemoveShareUserFromSharedFiles方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }


        /// <summary>
        /// 获取分享/接收用户列表
        /// </summary>
        /// <param name="strFileOrFolderId">文件/文件夹ID</param>
        /// <param name="isFile">true：文件，false：文件夹</param>
        /// <param name="receivePersionList">用户列表输出参数</param>
        /// <param name="result">返回信息param>
        /// <returns>true:成功，false：失败</returns>
        public bool SharedDetails(string strFileOrFolderId, bool isFile, out ReceivePersion receivePersionList, out HttpResult result )
        {
            InitData();
            result = null;
            receivePersionList = null;            
            try
            {
                Hashtable hash = new Hashtable();
                // isFile decides the key, fileId or folderId, so exactly one of the two is sent
                // with the given id.
                if (isFile)
                {
                    hash.Add("fileId", strFileOrFolderId);
                }
                else
                {
                    hash.Add("folderId", strFileOrFolderId);
                }

                HttpHelper httphelper = new HttpHelper();
                HttpResult httpResult = httphelper.PostHtml(DiskConstantConfig.SHARE_DETAIL, _httpitem, hash);
                result = httpResult;
                // A non-200 reply returns false with receivePersionList still null but result set.
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // A blank body still returns true, with receivePersionList left null. A caller
                // must handle null on success.
                if (!string.IsNullOrWhiteSpace(httpResult.Html))
                {
                    System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();                             
                    receivePersionList = Json2.Deserialize<ReceivePersion>(httpResult.Html);                    
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("SharedDetails方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }


        /// <summary>
        /// 转入到云盘个人空间
        /// </summary>
        /// <param name="FileIds">文件ids</param>
        /// <param name="folderids">文件夹ids</param>
        /// <param name="folderId">目标文件夹的ID</param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool TransferToSkyDirve(List<string> FileIds, List<string> folderids, string folderId, out HttpResult result)
        {
            InitData();
            result = null;
            try
            {
                // File and folder ids are comma-joined in the same way as in the sharing methods.
                string strfileids = null;
                if (FileIds != null && FileIds.Count > 0)
                {
                    int iCount = 0;
                    foreach (string strfileid in FileIds)
                    {
                        if (iCount > 0)
                        {
                            strfileids += ",";
                        }
                        strfileids += strfileid;
                        iCount++;
                    }
                }
                string strfolderids = null;
                if (folderids != null && folderids.Count > 0)
                {
                    int iCount = 0;
                    foreach (string strfileid in folderids)
                    {
                        if (iCount > 0)
                        {
                            strfolderids += ",";
                        }
                        strfolderids += strfileid;
                        iCount++;
                    }
                }
                Hashtable hash = new Hashtable();
                if (!string.IsNullOrWhiteSpace(strfileids))
                {
                    hash.Add("fileIds", strfileids);
                }
                else
                {
                    hash.Add("fileIds", "");
                }
                if (!string.IsNullOrWhiteSpace(strfolderids))
                {
                    hash.Add("folderIds", strfolderids);
                }
                else
                {
                    hash.Add("folderIds", "");
                }
                // Nothing to move means no request and false.
                if ((string.IsNullOrWhiteSpace(strfileids) && string.IsNullOrWhiteSpace(strfolderids)))
                {
                    return false;
                }
                // The target folder id is added only after that test. It is sent as given, and
                // since a Hashtable accepts null values, a null id is also added.
                hash.Add("folderId", folderId);
                // Posts to ShiftFileFolderURL. Only a 200 status is required for true.
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.ShiftFileFolderURL, _httpitem, hash);
                result = httpResult;

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("TransferToSkyDirve方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }


        #region  获取云盘数据

        /// <summary>
        /// 获取云盘空间大小
        /// </summary>
        /// <param name="totalSize">输出：总空间</param>
        /// <param name="currentSize">输出当前空间</param>
        /// <param name="result">返回信息</param>
        /// <returns></returns>
        public bool GetSkyDirveSize(out double totalSize, out double currentSize, out HttpResult result)
        {
            InitData();
            result = null;           
            // -1 marks an unknown size. Both values stay -1 on every false return, including a
            // null parse, where reading size.maxSpace throws and the catch block returns false.
            totalSize = -1.0f;
            currentSize = -1.0f;
            try
            {
                // ResultType.String makes the reply arrive as text for the deserializer, on the
                // item InitData just refreshed.
                _httpitem.ResultType = ResultType.String;

                HttpHelper httphelper = new HttpHelper().Clone() as HttpHelper;

                HttpResult httpResult = httphelper.GetHtml(DiskConstantConfig.GET_SPACE, _httpitem);
                result = httpResult;
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                // The reply is one SkyDriveSize object. Its two fields are copied straight into
                // the out doubles without conversion, so maxSpace 1024 and useSpace 256 come back
                // as 1024.0 and 256.0.
                SkyDriveSize size = Json2.Deserialize<SkyDriveSize>(httpResult.Html);

                // 与当前剩余空间结果集是以M为单位
                totalSize = size.maxSpace;
                currentSize = size.useSpace;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetSkyDirveSize方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 在文件夹下创建文件夹
        /// </summary>
        /// <param name="strFolderName">文件夹名称</param>
        public bool CreateFolder(string strFolderName, string strfatherFolderId, out string strFolderId, out HttpResult result)
        {
            InitData();
            strFolderId = null;
            result = null;
            try
            {
                System.Text.Encoding encoding = System.Text.Encoding.UTF8;
                
                Hashtable hash = new Hashtable();
                // The parent folder id is sent exactly as given.
                hash.Add("parentId", strfatherFolderId);

                // UrlEncode with UTF-8 escapes the name before it enters the form. For example "a
                // b" becomes "a+b", and non-ASCII characters become %XX byte sequences.
                hash.Add("folderName", HttpUtility.UrlEncode(strFolderName, encoding)); // 编码后 有斜杠 id所加密匹配不上 于是失败
                
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.UPLOADFLOADER, _httpitem, hash);
                result = httpResult;

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                HttpResultRecord record = Json2.Deserialize<HttpResultRecord>(httpResult.Html);
                // Success is taken two ways. Status "1" returns the reply's id, even a null one.
                // Any other status still counts when a non-blank id came back, so
                // {"status":"0","id":"F12"} yields true with strFolderId "F12". Only a non-"1"
                // status with a blank id returns false. A null record throws on record.status and
                // ends as false.
                if (record.status == "1")
                {
                    strFolderId = record.id;
                }
                else if (!string.IsNullOrWhiteSpace(record.id))
                {
                    strFolderId = record.id;
                }
                else
                {
                    return false;
                }
                
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("CreateFolder方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取文件信息
        /// </summary>
        /// <param name="strFileId">文件ID</param>
        /// <param name="fileinfo">文件信息</param>
        /// <param name="result">返回信息param>
        /// <returns>true：获取成功，false：失败</returns>
        public bool GetFileInfo(string strFileId, out FileInfoRecord fileinfo, out HttpResult result)
        {
            InitData();
            fileinfo = null;
            result = null;
            try
            {
                System.Text.Encoding encoding = System.Text.Encoding.UTF8;

                Hashtable hash = new Hashtable();
                // Asks for one file's details by its id.
                hash.Add("fileId", strFileId);

                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.GetFileInfoURL, _httpitem, hash);
                result = httpResult;

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();

                // The reply is an array even for a single id. Only the first element is used, and
                // an empty array returns true with fileinfo null.
                FileInfoRecord[] records = Json2.Deserialize<FileInfoRecord[]>(httpResult.Html);
                if (records != null && records.Length > 0)
                { 
                    fileinfo = records[0];
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetFileInfo方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取文件夹信息
        /// </summary>
        /// <param name="strFolderId">文件夹ID</param>
        public bool GetFolderInfo(string strFolderId, out FloderInfoRecord folderinfo, out HttpResult result)
        {
            InitData();
            result = null;
            folderinfo = null;
            try
            {
                System.Text.Encoding encoding = System.Text.Encoding.UTF8;

                Hashtable hash = new Hashtable();
                // Asks for one folder's details by its id, using the key folderId.
                hash.Add("folderId", strFolderId);


                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.GetFolderInfoURL, _httpitem, hash);
                result = httpResult;
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();

                // As in GetFileInfo, the array's first element is taken. An empty or null array
                // gives true with folderinfo null.
                FloderInfoRecord[] records = Json2.Deserialize<FloderInfoRecord[]>(httpResult.Html);
                if (records != null && records.Length > 0)
                {
                    folderinfo = records[0];
                }

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetFolderInfo方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="folderIds">需要删除的文件夹ID集合(多个用逗号分割)</param>
        public bool RemoveFolder(List<string> folderIds)
        {
            InitData();
            try
            {
                string str = null;
                // Joins the folder ids with commas. A null or empty list returns true without a
                // request, as in RemoveFiles.
                if (folderIds != null && folderIds.Count > 0)
                {
                    int iCount = 0;
                    foreach (string strCampusfileid in folderIds)
                    {
                        if (iCount > 0)
                        {
                            str += ",";
                        }
                        str += strCampusfileid;
                        iCount++;
                    }
                }
                else
                {
                    return true;
                }

                Hashtable hash = new Hashtable();
                hash.Add("folderIds", str);

                // Posts the joined list under folderIds to DeleteFolderURL. There is no out
                // HttpResult, and a 200 status is the whole test.
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.DeleteFolderURL, _httpitem, hash);

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("RemoveFolder方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// 文件夹重命名
        /// </summary>
        /// <param name="strFolderId">文件夹ID</param>
        /// <param name="strNewFolderName">文件夹名称</param>
        public bool ReNameFolder(string strFolderId, string strNewFolderName, out HttpResult result)
        {
            InitData();
            result = null;
            try
            {
                Hashtable hash = new Hashtable();
                hash.Add("folderId", strFolderId);
                // The new name is sent as given, without the UrlEncode step that CreateFolder
                // applies to its folder name.
                hash.Add("folderName", strNewFolderName);

                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.RENAMEFOILDER, _httpitem, hash);
                result = httpResult;

                // A non-200 reply fails first. After that, the body must also parse to a record
                // with status "1".
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();

                HttpResultRecord record = Json2.Deserialize<HttpResultRecord>(httpResult.Html);
                // A 200 reply whose status is anything other than "1" still returns false, and
                // result holds the reply for inspection.
                if (record.status == "1")
                {
                    return true ;
                }

                return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("ReNameFolder方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 重命名文件
        /// </summary>
        /// <param name="strFileId">文件ID</param>
        /// <param name="strNewFileName">文件名称</param>
        public bool ReNameFile(string strFileId, string strNewFileName, out HttpResult result)
        {
            InitData();
            result = null;
            try
            {
                Hashtable hash = new Hashtable();
                hash.Add("fileId", strFileId);
                hash.Add("fileName", strNewFileName);

                // No HTTP status test comes before parsing. The body's status field alone decides
                // the result. A reply body that is not this JSON throws in Deserialize and ends as
                // false.
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.RENAMEFILE, _httpitem, hash);
                result = httpResult;

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();

                HttpResultRecord record = Json2.Deserialize<HttpResultRecord>(httpResult.Html);
                // Only status "1" counts as renamed. A null record throws on record.status and is
                // logged as a failure.
                if (record.status == "1")
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("ReNameFile方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Posts one request to DiskConstantConfig.CUT_COPY_OPE. The first parameter, strFileId, is
        /// sent under the key operateType, followed by objectType, srcId and targetId, all as
        /// given. As in ReNameFile, the body decides: status "1" gives true, and any other status,
        /// a null record or an unparsable body gives false.
        /// </summary>
        public bool NetPostFileOrFolder(string strFileId, string objectType, string srcId, string targetId,  out HttpResult result)
        {
            InitData();
            result = null;
            try
            {
                Hashtable hash = new Hashtable();
                hash.Add("operateType", strFileId);
                hash.Add("objectType", objectType);
                hash.Add("srcId", srcId);
                hash.Add("targetId", targetId);

                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.CUT_COPY_OPE, _httpitem, hash);
                result = httpResult;

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();

                HttpResultRecord record = Json2.Deserialize<HttpResultRecord>(httpResult.Html);
                if (record.status == "1")
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("NetPostFileOrFolder方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 获取回收站列表信息
        /// </summary>
        /// <param name="result"></param>
        /// <param name="records"></param>
        /// <returns></returns>
        public bool GetRecycleList(out HttpResult result, out RecycleRecord[] records)
        {
            records = null;
            result = null;
            try
            {
                // Reuses _httpitem without InitData, so whatever an earlier call left on it
                // applies here.
                Hashtable hash = new Hashtable();

                // Fixed to page 1 with up to 1000 entries. Callers that need other paging use
                // GetRecycleFiles.
                hash.Add("page", "1");  // 当前页码数，一般为1（非必须，则默认第一页）                                                       
                hash.Add("limit", "1000");  // 每页数据量，一般设置一个很大的数字（例如 1000 ，非必须，则默认）                                                                                 

                // result is assigned directly from the call, so a non-200 reply is still returned
                // through the out value.
                result = new HttpHelper().PostHtml(DiskConstantConfig.GetRecycleFileListForPageURL, _httpitem, hash);

                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();

                // The reply is a wrapper object whose files array becomes records. A null wrapper
                // gives true with records null.
                RecycleRecordJsonTop top = Json2.Deserialize<RecycleRecordJsonTop>(result.Html);

                if (top != null)
                {
                    records = top.files;
                }

                return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetRecycleList方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 清空回收站
        /// </summary>
        /// <returns></returns>
        public bool ClearRecycle()
        {
            try
            {
                // Plain GET to ClearRecycle_URL with no parameters and without refreshing
                // _httpitem. A 200 status is the whole test.
                HttpResult httpResult = new HttpHelper().GetHtml(DiskConstantConfig.ClearRecycle_URL, _httpitem);

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("ClearRecycle方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// 从回收站恢复文件/文件夹
        /// </summary>
        /// <param name="FileIds"></param>
        /// <returns></returns>
        public bool RestoreRecycle(List<string> FileIds)
        {
            try
            {
                // Comma-joins the ids. ["a","b"] becomes "a,b". A null or empty list returns true
                // without contacting the server.
                string str = null;
                if (FileIds != null && FileIds.Count > 0)
                {
                    int iCount = 0;
                    foreach (string strfileid in FileIds)
                    {
                        if (iCount > 0)
                        {
                            str += ",";
                        }
                        str += strfileid;
                        iCount++;
                    }
                }
                else
                {
                    return true;
                }

                Hashtable hash = new Hashtable();
                hash.Add("fileIds", str);

                // Like the other recycle-bin methods, this one sends with _httpitem as the last
                // call left it.
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.RestoreRecycle_URL, _httpitem, hash);

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();

                // A 200 reply must also parse to a RecycleStateRecord with status "1". Any other
                // status, or a null record, returns false.
                RecycleStateRecord record = Json2.Deserialize<RecycleStateRecord>(httpResult.Html);

                if (record != null)
                {
                    if (record.status == "1")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }

                return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("RestoreRecycle方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

        }

        /// <summary>
        /// 从回收站删除指定的文件或文件夹
        /// </summary>
        /// <returns></returns>
        public bool RemoveItemsFromRecycle(List<string> FileIds)
        {               
            try
            {
                // Same join and the same empty-list-is-success shortcut as RestoreRecycle.
                string str = null;
                if (FileIds != null && FileIds.Count > 0)
                {
                    int iCount = 0;
                    foreach (string strfileid in FileIds)
                    {
                        if (iCount > 0)
                        {
                            str += ",";
                        }
                        str += strfileid;
                        iCount++;
                    }
                }
                else
                {
                    return true;
                }

                Hashtable hash = new Hashtable();
                hash.Add("fileIds", str);

                // Posts the joined ids under fileIds to RemoveItemsInRecycle_URL with the current
                // _httpitem.
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.RemoveItemsInRecycle_URL, _httpitem, hash);

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();

                // The outcome matches RestoreRecycle: status "1" is true, and any other status or
                // a null record is false.
                RecycleStateRecord record = Json2.Deserialize<RecycleStateRecord>(httpResult.Html);

                if (record != null)
                {
                    if (record.status == "1")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                   
                }

                return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("RemoveItemsFromRecycle方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 文档上传选择树（可以使用云盘的获取文件夹接口来作为备选）
        /// </summary>
        /// <param name="result"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        public bool GetUploadDocumentTree(out HttpResult result, out UploadFolderRecord[] folder)
        {
            folder = null;
            result = null;
            try
            {
                // GET without form fields or InitData. result is set directly, so a non-200 reply
                // is still visible to the caller.
                result = new HttpHelper().GetHtml(DiskConstantConfig.UPLOAD_FOLDER_URL, _httpitem);

                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();

                // The reply is a bare array of UploadFolderRecord. A JSON null gives folder null
                // with a true return.
                folder = Json2.Deserialize<UploadFolderRecord[]>(result.Html);              

                return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetUploadDocumentTree方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 获取我分享文件列表（分页）
        /// </summary>
        /// <param name="icurrentPage">页数</param>
        /// <param name="ilimit">每页记录数</param>
        /// <param name="strOrderby">name：按文件名排序 ，ctime：按创建时间排序 ，size：按文档大小排序 , sharecount ：按分享数量排序 ，summer：按答案数量排序</param>
        /// <param name="strSequence">asc：升序 ，desc：降序</param>
        /// <param name="strOppositeUserId">对方用户Id(即用户UID，也可传"-1")</param>
        /// <param name="FileList"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetMySharedFiles(int icurrentPage, int ilimit, string strOrderby, string strSequence, string strOppositeUserId, out RecvFileListInfo FileList, out HttpResult result)
        {
            InitData();           
            result = null;
            FileList = null;
            try
            {
                Hashtable hash = new Hashtable();
                // page and limit go into the form as int values, not the strings "1" and "1000"
                // used by the unpaged calls. orderby and sequence are added as given, even when
                // null.
                hash.Add("page", icurrentPage);
                hash.Add("limit", ilimit);
                hash.Add("orderby", strOrderby);
                hash.Add("sequence", strSequence);
                // oppositeUserId is sent only when non-blank. Leaving it out lets the server apply
                // its own default.
                if (!string.IsNullOrWhiteSpace(strOppositeUserId))
                {
                    hash.Add("oppositeUserId", strOppositeUserId);
                }
                
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.GetMySharedFilesForPageURL, _httpitem, hash);

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                // The whole reply maps to one RecvFileListInfo. The paged list methods below share
                // this same parse.
                FileList = Json2.Deserialize<RecvFileListInfo>(httpResult.Html);
                
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetFileCabinetInfo方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }



        /// <summary>
        ///  获取我收到的文件列表（分页）
        /// </summary>
        /// <param name="icurrentPage">页数</param>
        /// <param name="ilimit">每页记录数</param>
        /// <param name="strOrderby">name：按文件名排序 ，ctime：按创建时间排序 ，size：按文档大小排序 , sharecount ：按分享数量排序 ，summer：按答案数量排序</param>
        /// <param name="strSequence">asc：升序 ，desc：降序</param>
        /// <param name="strFilterType">1：文档 2：视频 3：图片 4：文档 5：音频 6：压缩 7：应用 0或为空时：为文件夹/全部</param>
        /// <param name="strOppositeUserId">对方用户Id(即用户UID，也可传"-1")</param>
        /// <param name="FileList"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetMyReceivedFiles(int icurrentPage, int ilimit, string strOrderby, string strSequence, string strFilterType, string strOppositeUserId, out RecvFileListInfo FileList, out HttpResult result)
        {
            InitData();
            result = null;
            FileList = null;
            try
            {
                Hashtable hash = new Hashtable();
               
                // Paging and ordering are sent exactly as in the paged GetMySharedFiles.
                hash.Add("page", icurrentPage);
                hash.Add("limit", ilimit);
                hash.Add("orderby", strOrderby);
                hash.Add("sequence", strSequence);

                // filterType is added only when non-blank, so null or "" sends no filter key at
                // all.
                if (!string.IsNullOrWhiteSpace(strFilterType))
	            {
                    hash.Add("filterType", strFilterType);	 
	            }

                if (!string.IsNullOrWhiteSpace(strOppositeUserId))
                {
                    hash.Add("oppositeUserId", strOppositeUserId);
                }

                // The address is GetMyRecvivedFilesForPageURL. A non-200 status leaves FileList
                // null.
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.GetMyRecvivedFilesForPageURL, _httpitem, hash);

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                FileList = Json2.Deserialize<RecvFileListInfo>(httpResult.Html);

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetFileCabinetInfo方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取回收站中的文件列表
        /// </summary>
        /// <param name="icurrentPage">页数</param>
        /// <param name="ilimit">每页记录数</param>
        /// <param name="strOrderby">name：按文件名排序 ，ctime：按创建时间排序 ，size：按文档大小排序 , sharecount ：按分享数量排序 ，summer：按答案数量排序</param>
        /// <param name="strSequence">asc：升序 ，desc：降序</param>
        /// <param name="FileList"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetRecycleFiles(int icurrentPage, int ilimit, string strOrderby, string strSequence, out RecvFileListInfo FileList, out HttpResult result)
        {
            InitData();
            result = null;
            FileList = null;
            try
            {
                Hashtable hash = new Hashtable();
                hash.Add("page", icurrentPage);
                hash.Add("limit", ilimit);
                hash.Add("orderby", strOrderby);
                hash.Add("sequence", strSequence);

                // Uses the same GetRecycleFileListForPageURL as GetRecycleList, but with
                // caller-chosen paging and ordering. It parses the reply as RecvFileListInfo
                // rather than RecycleRecordJsonTop.
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.GetRecycleFileListForPageURL, _httpitem, hash);

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                FileList = Json2.Deserialize<RecvFileListInfo>(httpResult.Html);

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetRecycleFiles方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取文档文件列表
        /// </summary>
        /// <param name="strfolderId">文件ID（不需要传文档Id）</param>
        /// <param name="icurrentPage"></param>
        /// <param name="ilimit"></param>
        /// <param name="strOrderby"></param>
        /// <param name="strSequence"></param>
        /// <param name="FileList"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetMyDocumentFiles(string strfolderId, int icurrentPage, int ilimit, string strOrderby, string strSequence, out RecvFileListInfo FileList, out HttpResult result)
        {
            InitData();
            result = null;
            FileList = null;
            try
            {
                Hashtable hash = new Hashtable();
                // The literal "document" means the folderId key is left out. Any other value,
                // including null, is sent as folderId.
                if (strfolderId != "document")
                {
                    hash.Add("folderId", strfolderId);
                }  
                hash.Add("page", icurrentPage);     // 默认为“1”
                hash.Add("limit", ilimit);         // 默认为“1000”
                hash.Add("orderby", strOrderby);    // 默认为“name”
                hash.Add("sequence", strSequence); // 默认为“asc”

                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.GetMyDocumentFileFoldersForPageURL, _httpitem, hash);

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                FileList = Json2.Deserialize<RecvFileListInfo>(httpResult.Html);

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetRecycleFiles方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }


        /// <summary>
        /// 取回文件列表（获取各种类型的文件）
        /// </summary>
        /// <param name="icurrentPage"></param>
        /// <param name="ilimit"></param>
        /// <param name="strOrderby"></param>
        /// <param name="strSequence"></param>
        /// <param name="FileList"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetFilesForType(int icurrentPage, int ilimit, string strOrderby, string strSequence, string strType, out RecvFileListInfo FileList, out HttpResult result)
        {
            InitData();
            result = null;
            FileList = null;
            try
            {
                Hashtable hash = new Hashtable();              
                hash.Add("page", icurrentPage);     // 默认为“1”
                hash.Add("limit", ilimit);         // 默认为“1000”
                hash.Add("orderby", strOrderby);    // 默认为“name”
                hash.Add("sequence", strSequence); // 默认为“asc”

                // strType is placed into the {0} slot of the URL template. If the template has no
                // slot, strType has no effect. If it has a higher-numbered slot such as {1},
                // string.Format throws and the method returns false.
                string strURl = string.Format(DiskConstantConfig.GetFilesForTypeURL, strType);  //  1 : 文档  ;  2 ： 视频  ； 3 ： 图片  ；  4 ： 文档 ； 5 ：音频 ； 6 ： 压缩 ； 7 ： 应用
                        
                HttpResult httpResult = new HttpHelper().PostHtml(strURl, _httpitem, hash);

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                FileList = Json2.Deserialize<RecvFileListInfo>(httpResult.Html);

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetFilesForPage方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取未完成文件列表（未下载的文件）
        /// </summary>
        /// <param name="icurrentPage"></param>
        /// <param name="ilimit"></param>
        /// <param name="strOrderby"></param>
        /// <param name="strSequence"></param>
        /// <param name="FileList"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetUnfinishedFiles(int icurrentPage, int ilimit, string strOrderby, string strSequence, out RecvFileListInfo FileList, out HttpResult result)
        {
            InitData();
            result = null;
            FileList = null;
            try
            {
                Hashtable hash = new Hashtable();
                hash.Add("page", icurrentPage);     // 默认为“1”
                hash.Add("limit", ilimit);         // 默认为“1000”
                hash.Add("orderby", strOrderby);    // 默认为“name”
                hash.Add("sequence", strSequence); // 默认为“asc”

                // Posts the paging fields to GetUnfinishedURL. The reply is parsed into
                // RecvFileListInfo like the other paged lists.
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.GetUnfinishedURL, _httpitem, hash);
                
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                FileList = Json2.Deserialize<RecvFileListInfo>(httpResult.Html);

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetFilesForPage方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// 清空未完成列表
        /// </summary>
        /// <returns></returns>
        public bool ClearUnfinishedFiles()
        {
            InitData();
            try
            {                
                // Plain GET to ClearUnfinishedURL on a freshly refreshed item. Only a 200 status
                // is needed.
                HttpResult httpResult = new HttpHelper().GetHtml(DiskConstantConfig.ClearUnfinishedURL, _httpitem);

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("ClearUnfinishedFiles方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// 查询文件列表（根据文件名搜索文件与文件夹）
        /// </summary>
        /// <param name="strSearchtxt"></param>
        /// <param name="icurrentPage"></param>
        /// <param name="ilimit"></param>
        /// <param name="strOrderby"></param>
        /// <param name="strSequence"></param>
        /// <param name="FileList"></param>
        /// <returns></returns>
        public bool SearchFiles(string strSearchtxt, int icurrentPage, int ilimit, string strOrderby, string strSequence, out RecvFileListInfo FileList)
        {
            InitData();
            FileList = null;
            try
            {
                Hashtable hash = new Hashtable();
                // searchParam is added only when the text is non-blank. A blank search sends just
                // the paging and ordering fields.
                if (!string.IsNullOrWhiteSpace(strSearchtxt))
                {
                    hash.Add("searchParam", strSearchtxt);
                }
                hash.Add("page", icurrentPage);     // 默认为“1”
                hash.Add("limit", ilimit);         // 默认为“1000”
                hash.Add("orderby", strOrderby);    // 默认为“name”
                hash.Add("sequence", strSequence); // 默认为“asc”

                // There is no out HttpResult here. A non-200 status or a parse failure shows only
                // as false with FileList null.
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.SearchFilesURL, _httpitem, hash);

                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                FileList = Json2.Deserialize<RecvFileListInfo>(httpResult.Html);

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetRecycleFiles方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }


        /// <summary>
        /// 获取筛选文件条件 
        /// </summary>
        /// <param name="filters"></param>
        /// <returns></returns>
        public bool FilterFiles(out FilterRecord[] filters)
        {
            filters = null;
            InitData();
            try
            {
                FilterRecordJson filetop = null;
                // GET to FiltersFilesURL. A non-200 status returns false with filters still null.
                HttpResult httpResult = new HttpHelper().GetHtml(DiskConstantConfig.FiltersFilesURL, _httpitem);
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                // The reply is a wrapper whose filters array is handed out. A null wrapper gives
                // true with filters null.
                filetop = Json2.Deserialize<FilterRecordJson>(httpResult.Html);

                if (filetop != null)
                {
                    filters = filetop.filters;

                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("FilterFiles方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// 文件下载链接获取
        /// </summary>
        /// <param name="folderIds">列表信息</param> 
        /// <param name="downfileinfo">下载结果</param> 
        /// <returns>true：获取成功，false：失败</returns>
        public bool GetFileInfoList(List<string> folderIds, out DownLoadFileInfoResult downfileinfo)
        {
            InitData();
            downfileinfo = null;
            // A null or empty list returns false before any request. This is the opposite of the
            // Remove methods, which return true on an empty list.
            if (folderIds == null || folderIds.Count == 0)
            {
                return false;
            }
            try               
            {
                System.Text.Encoding encoding = System.Text.Encoding.UTF8;

                Hashtable hash = new Hashtable();                

                string strfileids = null;
                // Builds the list with a trailing comma and then trims it. ["a","b"] becomes
                // "a,b," and then "a,b". TrimEnd removes every trailing comma, so commas at the
                // end of the last id are stripped too.
                foreach (string id in folderIds)
                {
                    strfileids = strfileids + id + ",";
                }
                strfileids = strfileids.TrimEnd(new char[] { ','});

                // Every id goes under folderIds, and fileIds is always sent empty.
                hash.Add("fileIds", "");
                hash.Add("folderIds", strfileids);
                hash.Add("ds", 0);  // 0 : 整体打包下载， 1：分文件下载                    
                // limit is fixed at 1000, sent as an integer.
                hash.Add("limit", 1000);

                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.GetDownloadFileInfoURL, _httpitem, hash);
                
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();

                downfileinfo = Json2.Deserialize<DownLoadFileInfoResult>(httpResult.Html);

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetFileInfoList方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 设置为公开/隐私文件,并得到对应的文件链接
        /// </summary>
        /// <param name="strFileId">文件Id</param>
        /// <param name="bPublic">是否设置为公开,false 则设置为私隐</param>
        /// <param name="result">输出文件链接(公开/私隐文件都可获取对应的下载文件链接)</param>        
        /// <returns>true：获取下载文件链接成功，false：失败</returns>
        public bool CreatePublicPrivateShare(string strFileId, bool bPublic,  out HttpShareResultRecord result)
        {
            result = null;
            InitData();
            // A blank file id returns false before any request, with result null.
            if (string.IsNullOrWhiteSpace(strFileId))
            {
                return false;
            }
            try
            {
                Hashtable hash = new Hashtable();
                hash.Add("fileId", strFileId);

                if (bPublic)
                {
                    // The encrypt flag is the string "0" when bPublic is true and "1" when it is
                    // false.
                    hash.Add("encrypt", "0");    // 0:公开
                }
                else
                {
                    hash.Add("encrypt", "1"); //1:隐私
                }
              
                HttpResult httpResult = new HttpHelper().PostHtml(DiskConstantConfig.CreatePublicShareURL, _httpitem, hash);
                
                if (httpResult.StatusCode != HttpStatusCode.OK) 
                {
                    return false;
                }

                System.Web.Script.Serialization.JavaScriptSerializer Json2 = new System.Web.Script.Serialization.JavaScriptSerializer();
                // result is assigned before the host rewrite. If a later step throws, the method
                // returns false while result still holds the parsed reply.
                result = Json2.Deserialize<HttpShareResultRecord>(httpResult.Html);

                // Rewrite only when the link contains MainConstantConfig.IP, the context is
                // "/lexueserver", SchoolNo is not "dx" and LoginInfo.schoolNorrolixUrl is
                // non-blank. The tests are evaluated left to right, so LoginInfo is read only
                // after the others pass. A null LoginInfo at that point throws and ends as false.
                if (result != null && result.url != null && result.url.Contains(MainConstantConfig.IP)
                    && SettingsFactory.CurrentSettings.SkyDrivePTContext == "/lexueserver"
                    && SettingsFactory.CurrentSettings.SchoolNo != "dx"
                    && !string.IsNullOrWhiteSpace(DrariBexUserManager.Instence.LoginInfo.schoolNorrolixUrl))
                {

                    result.url = result.url.Replace(MainConstantConfig.IP, DrariBexUserManager.Instence.LoginInfo.schoolNorrolixUrl);
                }
            
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("CreatePublicShare方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// The single shared instance. Every caller goes through it, so all calls share its
        /// _httpitem.
        /// </summary>
        public static readonly HttpSkyDriveProxy Proxy = new HttpSkyDriveProxy();

        /// <summary>
        /// The private constructor makes Proxy the only instance. Calling InitData here gives
        /// _httpitem a value before the first request, which matters for the six methods that never
        /// call InitData themselves.
        /// </summary>
        private HttpSkyDriveProxy()
        {
            InitData();
        }
    }
}
