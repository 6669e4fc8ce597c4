/*
 * Wraps HTTP calls to the cloud service for user login info, images, server time, favourite apps,
 * school notices, school and contact lists, and for sharing, saving, recycling and deleting files
 * and folders. Most methods build a Hashtable of form fields or a URL from XFMainConfig and send
 * it through a new HttpHelper with the shared HttpItem request settings. JsonHelper then turns the
 * JSON reply into a data object. GetNorrolixUserInfo writes a Bearer token into HttpItem's
 * Authorization header, so later calls that reuse HttpItem carry that token only once it has
 * succeeded. File and folder ids are joined into comma-separated strings. Exceptions are caught,
 * logged through DrariBex_Core_Log and reported as a false return, an empty string or a null out
 * value instead of being thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DrariBex.Common.Helper;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;
using DrariBex.Core.SelectAndSearchUser;
using static DrariBex.Core.GardaVia.GardaViaUserManager;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Helper;
using DrariBex.CustomizationReourses;
using System.Net;
using System.Net.NetworkInformation;

namespace DrariBex.Core.FensaVio.Proxy
{
    /// <summary>
    /// 乐学云DrariBex服务
    /// </summary>
    public partial class FensaVioProxy
    {
        /// <summary>
        /// 该方法应该先于其他调用
        /// </summary>
        /// <param name="cloudNorrolixUrl">cloudNorrolixUrl</param>
        /// <param name="username">username</param>
        /// <param name="fleafSchoolId">fleafSchoolId</param>
        /// <param name="password">password</param>
        /// <param name="data">NorrolixLoginData</param>
        /// <param name="isObneZa">isObneZa</param>
        /// <param name="tgt">tgt</param>
        /// <returns>正确与否</returns>
        public bool GetNorrolixUserInfo(string cloudNorrolixUrl, string username, string fleafSchoolId, string password, out NorrolixLoginData data, bool isObneZa = false, string tgt = null)
        {
            // data stays null if an exception is thrown. A non-OK status replaces it with a new
            // NorrolixLoginData that holds only an errorMsg. A failed success flag leaves whatever
            // JsonHelper returned, so callers can read errorMsg whenever data is not null.
            data = null;
            try
            {
                ///乐学云平台API Http 请求用户信息（真实姓名, id, 学校时间）
                string url = XFMainConfig.GetNorrolixUserInfoUrl(cloudNorrolixUrl);
                Hashtable ht = new Hashtable();
                // The JSON is built by plain string formatting. For example, username "t01" and
                // fleafSchoolId "5" give {"username":"t01","fleafSchoolId":"5"}.
                string json = "{" + string.Format("\"username\":\"{0}\",\"fleafSchoolId\":\"{1}\"", username, fleafSchoolId) + "}";
                if (isObneZa)
                {
                    // With isObneZa the payload also carries casTGT from tgt. A null tgt is
                    // formatted as nothing, giving "casTGT":"".
                    json = "{" + string.Format("\"username\":\"{0}\",\"fleafSchoolId\":\"{1}\",\"casTGT\":\"{2}\"", username, fleafSchoolId, tgt) + "}";
                }
                // The whole JSON text is encrypted into the sign field. The form then holds only
                // sign, dataType and an optional userType, never the plain username or school id.
                XFCryptUtil xfCryptUtil = new XFCryptUtil("YOUR_CRYPT_SECRET");
                string sign = xfCryptUtil.Encrypt(json);
                ht.Add("sign", sign);
                ht.Add("dataType", "json");
                // The userType field comes from the currently selected identity when the login has
                // several identities, and from the login's own role otherwise. In both cases a
                // blank or missing role leaves the field out entirely.
                if (GardaViaMnger.GardaViaLoginInfo.isMultipleIdentities)
                {
                    if(GardaViaMnger.CurrentIdentity!=null
                        &&!string.IsNullOrWhiteSpace(GardaViaMnger.CurrentIdentity.role))
                    {
                        ht.Add("userType", GardaViaMnger.CurrentIdentity.role);
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(GardaViaMnger.GardaViaLoginInfo.role))
                    {
                        ht.Add("userType", GardaViaMnger.GardaViaLoginInfo.role);
                    }
                }

                HttpHelper http = new HttpHelper();
                // The request goes out with the shared HttpItem, so any headers or timeout already
                // set on it by earlier calls apply here too.
                HttpResult result = http.PostHtml(url, HttpItem, ht, true);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    data = new NorrolixLoginData();
                    // A 404 is treated as a server that lacks this endpoint and gets the upgrade
                    // message. Any other non-OK status gets the network message with the enum name
                    // appended, e.g. InternalServerError gives "(errorInternalServerError)".
                    if(result.StatusCode==HttpStatusCode.NotFound)
                    {
                        data.errorMsg = "服务版本过低，请联系管理员升级";
                    }
                    else
                    {
                        data.errorMsg ="连接异常，请检查网络(error" + result.StatusCode + ")";
                    }
                    DrariBex_Core_Log.WriteLog(null, "GetNorrolixUserInfo失败, 原因如下："+result.StatusCode, "", true);

                    return false;
                }
                // The reply is parsed only after an OK status. A reply that parses but has success
                // false is still handed back through data so the caller sees its errorMsg.
                data = JsonHelper.FromJson<NorrolixLoginData>(result.Html);
                if (data == null || !data.success)
                {
                    // The log line joins url, username and fleafSchoolId with slashes, and adds
                    // the server's errorMsg only when something was parsed.
                    string log = "GetNorrolixUserInfo失败, 原因如下：" + url + "/" + username + "/" + fleafSchoolId;
                    if(data!=null)
                    {
                        log += "/" + data.errorMsg;
                    }
                    DrariBex_Core_Log.WriteLog(null, log, null, true);
                    return false;
                }
                // The header is overwritten when already present and added otherwise, so repeated
                // logins replace the old token instead of adding a second Authorization entry.
                if(HttpItem.Header.AllKeys.Contains("Authorization"))
                {
                    HttpItem.Header["Authorization"] = "Bearer " + data.token;
                }
                else
                    HttpItem.Header.Add("Authorization", "Bearer " + data.token);
                // HttpItem is a reference type (it is cast with as), so NorrolixHttpItem and
                // HttpItem now point to the same object. Later changes through either one, such as
                // the timeouts set below, are seen by both.
                NorrolixHttpItem = HttpItem;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetNorrolixUserInfo失败, 原因如下：", username + "/" + fleafSchoolId, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// GetImageForUrl img url
        /// </summary>
        /// <param name="strImageURL">Image url</param>
        /// <param name="bts">out:图片byte[]</param>
        /// <param name="result">result</param>
        /// <returns>是否成功</returns>
        public bool GetImageForUrl(string strImageURL, out byte[] bts, out HttpResult result)
        {
            // Both out values start null, so an exception leaves the caller with no bytes and no
            // HttpResult.
            bts = null;
            result = null;
            try
            {
                HttpHelper httpHelper = new HttpHelper();
                // ResultType is set on the shared HttpItem before cloning, so the clone asks for
                // bytes. The shared item also keeps ResultType.Byte for every later call that uses
                // it.
                HttpItem.ResultType = ResultType.Byte;

                // The clone lets this image request run with its own copy of the settings,
                // including the Authorization header set at login.
                result = httpHelper.GetHtml(strImageURL, (HttpItem.Clone() as HttpItem), true);
                bts = result.ResultByte;
                // A body whose text begins with "{" is taken as a JSON error reply, not image
                // data. The method returns false even though bts already holds whatever bytes came
                // back.
                if (result.Html != null && result.Html.StartsWith("{"))
                    return false;
                return true;
            }
            catch (Exception e)
            {
                DrariBex_Core_Log.WriteLog(e, "GetImageForUrl方法执行失败, 原因如下：", "", true);
                return false;
            }
        }

        /// <summary>
        /// GetServerTime()
        /// </summary>
        /// <param name="offlineFile">是否离线</param>
        /// <param name="isUploadLog">是否上传日志</param>
        /// <returns>时间天数 XXXXX</returns>
        public string GetServerTime(bool offlineFile = false, bool isUploadLog = true)
        {
            // result is declared outside the try only so it exists for the whole method; nothing
            // reads it after the catch.
            HttpResult result = null;
            try
            {
                // Offline mode lowers the timeout to 2000 on the shared HttpItem. The value stays
                // for every later request that uses HttpItem, not just this one.
                if (offlineFile == true)
                {
                    HttpItem.Timeout = 2000;
                }
                HttpHelper httpHelper = new HttpHelper();

                // isUploadLog is passed through to the HTTP call and to the log call, so one flag
                // controls both.
                result = httpHelper.GetHtml(XFMainConfig.GetServerTimeUrl, HttpItem, isUploadLog);
                // Trailing line feeds are stripped from the reply, e.g. "12345\n" becomes "12345".
                // A null Html throws here, and the catch turns that into the empty string.
                result.Html = result.Html.TrimEnd('\n');//自动换行
                return result.Html;
            }
            catch (Exception e)
            {
                DrariBex_Core_Log.WriteLog(e, "GetServerTime方法执行失败, 原因如下：", "", isUploadLog);
            }
            // An empty string is the only failure signal, so callers must check for it before
            // parsing the returned day count.
            return "";
        }

        /// <summary>
        /// GetQuicklinkList 获取用户收藏的应用
        /// </summary>
        /// <param name="userId">用户id</param>
        /// <param name="data">outappstoreitem</param>
        /// <returns>是否成功</returns>
        public bool GetQuicklinkList(string userId, out AppStoreItem[] data)
        {
            data = null;
            try
            {
                Hashtable ht = new Hashtable();
                // Only the userId is sent; the server's list of favourite apps for that user comes
                // back wrapped in a QuickLinkAppStoreRet.
                ht.Add("userId", userId);
                string url = XFMainConfig.GetQuickLinkUrl;
                HttpHelper http = new HttpHelper();
                HttpResult result = http.PostHtml(url, HttpItem, ht, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    // A blank OK body counts as failure and leaves data null.
                    if (string.IsNullOrWhiteSpace(result.Html)) return false;
                    QuickLinkAppStoreRet schoolNotice = null;
                    schoolNotice = JsonHelper.FromJson<QuickLinkAppStoreRet>(result.Html);
                    // If the parse returns null, reading Data throws and the catch makes the
                    // method return false. A non-OK status skips this block and also ends in
                    // false.
                    data = schoolNotice.Data;
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetSchoolNotifyList方法执行失败, 原因如下：", "", true);
            }
            return false;
        }

        /// <summary>
        /// 学校通知
        /// </summary>
        /// <param name="data">输出参数，学校通知信息集合，</param>
        /// <param name="page">第几页</param>
        /// <param name="perPage">单页记录数</param>
        /// <param name="dateflag">0表示全部，1表示最新,2表示已读,3表示未读</param>
        public void GetSchoolNotifyList(out SchoolNoticeInfo data, int page, int perPage, int dateflag = 0)
        {
            // The method returns nothing, so a null data after the call is the only sign that the
            // request or parse failed.
            data = null;
            try
            {
                // page, perPage and dateflag are placed into the URL by XFMainConfig, not sent as
                // form fields; dateflag uses the codes listed in the summary.
                string url = XFMainConfig.GetSchoolNoticesUrl(page, perPage, dateflag);
                HttpHelper http = new HttpHelper();
                HttpResult result = http.GetHtml(url, HttpItem, true);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    // A non-OK status returns early with data still null and writes no log entry;
                    // only exceptions are logged.
                    return;
                }
                data = JsonHelper.FromJson<SchoolNoticeInfo>(result.Html);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetSchoolNotifyList方法执行失败, 原因如下：", "", true);
            }
        }

        /// <summary>
        /// 分享文件或文件夹
        /// </summary>
        /// <param name="fileIds">文件id集合</param>
        /// <param name="folderIds">目录id集合</param>
        /// <param name="UserIds">共享用户ID集合</param>
        /// <param name="strMemo">内容</param>
        /// <param name="isOfflineFile">是否离线文件</param>
        /// <param name="ret">返回值</param>
        /// <returns>分享成不成功</returns>
        public bool OfflineShareFileOrDirect(List<string> fileIds, List<string> folderIds, SharedUserRecord[] UserIds, string strMemo, bool isOfflineFile, out OfflineFileRetData ret)
        {
            // ret stays null on every path that returns before the server replies, including when
            // both id lists are empty.
            ret = null;
            try
            {
                // The ids are joined with commas, e.g. ["a","b","c"] gives "a,b,c". A null or
                // empty list leaves the string null, not empty.
                string strFileIds = null;
                if (fileIds != null && fileIds.Count > 0)
                {
                    int i = 0;
                    foreach (var fildid in fileIds)
                    {
                        if (i > 0)
                        {
                            strFileIds += ",";
                        }
                        strFileIds += fildid;
                        i++;
                    }
                }

                string strFolderIds = null;
                if (folderIds != null && folderIds.Count > 0)
                {
                    int i = 0;
                    foreach (var folderid in folderIds)
                    {
                        if (i > 0)
                        {
                            strFolderIds += ",";
                        }
                        strFolderIds += folderid;
                        i++;
                    }
                }

                // The user records are serialized to a JSON array and sent as a single uids field.
                string strUserIds = JsonHelper.ToJson(UserIds);

                // Both fileIds and folderIds are always sent, with an empty string standing in for
                // a missing list, so the server sees both keys in every request.
                Hashtable ht = new Hashtable();
                if (!string.IsNullOrWhiteSpace(strFileIds))
                {
                    ht.Add("fileIds", strFileIds);
                }
                else
                {
                    ht.Add("fileIds", "");
                }
                if (!string.IsNullOrWhiteSpace(strFolderIds))
                {
                    ht.Add("folderIds", strFolderIds);
                }
                else
                {
                    ht.Add("folderIds", "");
                }
                // When neither list has an id the method returns false without calling the server.
                // The form built so far is simply dropped.
                if (string.IsNullOrWhiteSpace(strFileIds) && string.IsNullOrWhiteSpace(strFolderIds))
                {
                    return false;
                }
                ht.Add("uids", strUserIds);
                // A null memo is sent as an empty remark.
                ht.Add("remark", strMemo == null ? "" : strMemo);

                HttpHelper http = new HttpHelper();
                // The offline-file sharing URL is the default. When isOfflineFile is false it is
                // replaced with the normal share URL that SharedFilesTo also uses.
                string url = XFMainConfig.ShareFileOrDirectUrl();
                if(!isOfflineFile)
                {
                    url = XFMainConfig.ShareFileFolderUrl;
                }
                HttpResult result = http.PostHtml(url, HttpItem, ht, true);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                ret = JsonHelper.FromJson<OfflineFileRetData>(result.Html);
                // Success needs both an OK status and a status of "1" in the parsed reply. Any
                // other status returns false while ret still holds the reply for inspection.
                if (ret != null && ret.status == "1")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "OfflineShareFileOrDirect方法执行失败, 原因如下：", "", true);
                return false;
            }
            return false;
        }

        /// <summary>
        /// 获得文件及目录详情
        /// </summary>
        /// <param name="fileIds">文件id集合</param>
        /// <param name="folderIds">目录id集合</param>
        /// <param name="data">离线文件信息列表</param>
        /// <returns>获取成功与否</returns>
        public bool OfflineGetFileOrDirectInfo(List<string> fileIds, List<string> folderIds, out OfflineFileInfoList data)
        {
            data = null;
            try
            {
                // Same comma-joining as the sharing methods: null or empty lists give null, and a
                // single id gives that id with no comma.
                string fids = null;
                if (fileIds != null && fileIds.Count > 0)
                {
                    int i = 0;
                    foreach (var fildid in fileIds)
                    {
                        if (i > 0)
                        {
                            fids += ",";
                        }
                        fids += fildid;
                        i++;
                    }
                }

                string foids = null;
                if (folderIds != null && folderIds.Count > 0)
                {
                    int i = 0;
                    foreach (var folderid in folderIds)
                    {
                        if (i > 0)
                        {
                            foids += ",";
                        }
                        foids += folderid;
                        i++;
                    }
                }

                Hashtable ht = new Hashtable();
                if (!string.IsNullOrWhiteSpace(fids))
                {
                    ht.Add("fileIds", fids);
                }
                else
                {
                    ht.Add("fileIds", "");
                }
                if (!string.IsNullOrWhiteSpace(foids))
                {
                    ht.Add("folderIds", foids);
                }
                else
                {
                    ht.Add("folderIds", "");
                }
                // With no ids at all the method returns false before the timeout change and before
                // any request.
                if (string.IsNullOrWhiteSpace(fids) && string.IsNullOrWhiteSpace(foids))
                {
                    return false;
                }
                HttpHelper http = new HttpHelper();
                // The 2000 timeout is written to the shared HttpItem and is not restored, so it
                // also applies to later calls made through HttpItem or NorrolixHttpItem.
                HttpItem.Timeout = 2000;
                HttpResult result = http.PostHtml(XFMainConfig.GetFileOrDirectInfoUrl, HttpItem, ht, true);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                data = JsonHelper.FromJson<OfflineFileInfoList>(result.Html);
                // Only a status of "1" counts as success. A parsed reply with another status is
                // still returned through data, but the method returns false.
                if (data!=null && data.status == "1")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "OfflineGetFileOrDirectInfo方法执行失败, 原因如下：", "", true);
                return false;
            }
            return false;
        }

        /// <summary>
        /// 离线保存到乐盘
        /// </summary>
        /// <param name="fileIds">文件ID.</param>
        /// <param name="folderIds">folder文件ID</param>
        /// <param name="targetFolderId">目标文件夹.</param>
        /// <param name="data">结果</param>
        /// <returns>是否成功</returns>
        public bool OfflineSaveToSkyDrive(List<string> fileIds, List<string> folderIds, string targetFolderId, out OfflineFileRetData data)
        {
            data = null;
            try
            {
                // Builds the same comma-separated id strings as the other file methods. An empty
                // list leaves its string null, which is sent as "" below.
                string fids = null;
                if (fileIds != null && fileIds.Count > 0)
                {
                    int i = 0;
                    foreach (var fildid in fileIds)
                    {
                        if (i > 0)
                        {
                            fids += ",";
                        }
                        fids += fildid;
                        i++;
                    }
                }
                string foids = null;
                if (folderIds != null && folderIds.Count > 0)
                {
                    int i = 0;
                    foreach (var folderid in folderIds)
                    {
                        if (i > 0)
                        {
                            foids += ",";
                        }
                        foids += folderid;
                        i++;
                    }
                }

                Hashtable ht = new Hashtable();
                if (!string.IsNullOrWhiteSpace(fids))
                {
                    ht.Add("fileIds", fids);
                }
                else
                {
                    ht.Add("fileIds", "");
                }
                if (!string.IsNullOrWhiteSpace(foids))
                {
                    ht.Add("folderIds", foids);
                }
                else
                {
                    ht.Add("folderIds", "");
                }
                // At least one file or folder id is required; otherwise false is returned with no
                // request.
                if (string.IsNullOrWhiteSpace(fids) && string.IsNullOrWhiteSpace(foids))
                {
                    return false;
                }
                // targetFolderId is sent as folderId, the destination folder. It is separate from
                // folderIds, which lists the folders being saved.
                ht.Add("folderId", targetFolderId);
                HttpHelper http = new HttpHelper();
                HttpResult result = http.PostHtml(XFMainConfig.OfflineSaveToSkyDriveUrl, HttpItem, ht, true);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                data = JsonHelper.FromJson<OfflineFileRetData>(result.Html);
                // A status of "1" gives true and "0" gives false. Any other status, or a null
                // parse, falls through to the final false, with data kept as parsed.
                if (data != null)
                {
                    if(data.status=="1")return true;
                    if(data.status=="0")return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "SaveToSkyDrive方法执行失败, 原因如下：", "", true);
                return false;
            }
            return false;
        }

        /// <summary>
        /// 根据名字或手机号或email搜索用户
        /// </summary>
        /// <param name="strSearchtxt">待搜索用户名字</param>
        /// <param name="data">返回值</param>
        /// <param name="strSchoolId">在指定学校搜索，没有时候传空</param>
        /// <returns>调用结果</returns>
        public bool SearchUser(string strSearchtxt, string strSchoolId, out UserRecord[] data)
        {
            data = null;
            try
            {
                Hashtable ht = new Hashtable();
                // The search text goes in the name field; the summary says it may be a name, phone
                // number or email.
                ht.Add("name", strSearchtxt);
                // A blank school id leaves schoolId out, so the search is not limited to one
                // school.
                if (!string.IsNullOrWhiteSpace(strSchoolId))
                {
                    ht.Add("schoolId", strSchoolId);
                }
                HttpHelper http = new HttpHelper();
                HttpResult result = http.PostHtml(XFMainConfig.SearchUserUrl, HttpItem, ht, true);

                // The body is parsed before the status is checked, so data may hold whatever a
                // non-OK body parsed into. The return value reflects only the HTTP status.
                data = JsonHelper.FromJson<UserRecord[]>(result.Html);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "SearchUser方法执行失败, 原因如下：", "", true);
                return false;
            }
        }

        /// <summary>
        /// 获取学校列表
        /// </summary>
        /// <param name="data">学校列表结果</param>
        /// <returns>执行结果</returns>
        public bool GetAllSchoolList(out School_Org_UserRecord data)
        {
            data = null;
            try
            {
                var http = new HttpHelper();
                // A plain GET with the shared HttpItem; no parameters are sent.
                var result = http.GetHtml(XFMainConfig.GetAllSchoolListUrl, HttpItem, true);

                // As in SearchUser, parsing happens before the status check, so true means an OK
                // status, not that data is non-null.
                data = JsonHelper.FromJson<School_Org_UserRecord>(result.Html);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetAllSchoolList方法执行失败, 原因如下：", "", true);
                return false;
            }
        }

        /// <summary>
        /// 获取学校的组织结构列表
        /// </summary>
        /// <param name="strSchoolId">学校ID</param>
        /// <param name="data">返回执行结果</param>
        /// <returns>获取结果</returns>
        public bool GetSchoolOrgTree(string strSchoolId, out School_Org_UserRecord data)
        {
            data = null;
            try
            {
                Hashtable ht = new Hashtable();
                // The school id is sent as the only form field; the org tree comes back in the
                // same School_Org_UserRecord shape as the school list.
                ht.Add("schoolId", strSchoolId);
                HttpHelper http = new HttpHelper();
                HttpResult result = http.PostHtml(XFMainConfig.GetSchoolOrgTreeUrl, HttpItem, ht, true);

                // The parse runs whatever the status is; only an OK status gives true.
                data = JsonHelper.FromJson<School_Org_UserRecord>(result.Html);
                if(result.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }
                return false;
            }
            catch(Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetSchoolOrgTree方法执行失败, 原因如下：", "", true);
                return false;
            }
        }

        /// <summary>
        /// 加载联系人列表
        /// </summary>
        /// <param name="data">联系人列表</param>
        /// <param name="result">执行结果</param>
        public bool GetFriendList(out OrgChartJson data, out HttpResult result)
        {
            data = null;
            result = null;
            try
            {
                // Picks the chart endpoint from the current settings before the request.
                string urlType = null;
                // The single-org chart is used only when SkyDrivePTContext is exactly
                // "/lexueserver" and SchoolNo is not "dx". For example, "/lexueserver" with
                // SchoolNo "dx" uses the district-level chart instead.
                if (SettingsFactory.CurrentSettings.SkyDrivePTContext != null && SettingsFactory.CurrentSettings.SkyDrivePTContext == "/lexueserver" && SettingsFactory.CurrentSettings.SchoolNo != "dx")
                {
                    urlType = XFMainConfig.GetSingleOrgChartUrl;
                }
                else
                {
                    urlType = XFMainConfig.GetDictrictlevelOrgChartUrl;
                }

                HttpHelper http = new HttpHelper();
                result = http.GetHtml(urlType, HttpItem, true);
                // The reply is parsed without checking the status code; callers get the raw
                // HttpResult through result to check it themselves.
                data = JsonHelper.FromJson<OrgChartJson>(result.Html);
                // The parsed chart is stored on the user manager singleton even when it is null,
                // replacing any chart loaded earlier.
                DrariBexUserManager.Instence.OrgChartInfo = data;
                //好友
                if (data != null && data.Friend != null)
                {
                    // The teacher friend list is replaced only when the reply has a Friend array.
                    // Otherwise the list from an earlier load stays.
                    DrariBexUserManager.Instence.TeacherFriends = data.Friend.ToList();
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetFriendList方法执行失败, 原因如下：", "", true);
                return false;
            }
            // True is returned whenever no exception was thrown, including non-OK statuses and
            // replies that did not parse.
            return true;
        }

        /// <summary>
        /// 批量删除文件 可删除文件，可删除文件夹
        /// </summary>
        /// <param name="FileIds">要删除的文件ID集合, 可删除文件，可删除文件夹</param>
        /// <param name="result">执行结果</param>
        /// <returns>是否成功</returns>
        public bool RemoveFiles(List<string> FileIds, out HttpResult result)
        {
            result = null;
            try
            {
                string strFileIds = null;
                // Only file ids are sent; the summary says folder ids may be passed in the same
                // list.
                if (FileIds != null && FileIds.Count > 0)
                {
                    int i = 0;
                    foreach (string fildid in FileIds)
                    {
                        if (i > 0)
                        {
                            strFileIds += ",";
                        }
                        strFileIds += fildid;
                        i++;
                    }
                }
                else
                {
                    // A null or empty list returns true at once with result null and no request,
                    // so callers must not assume result is set on success.
                    return true;
                }
                Hashtable ht = new Hashtable();
                ht.Add("fileIds", strFileIds);
                string url = XFMainConfig.RemoveFileUrl;
                HttpHelper http = new HttpHelper();
                HttpResult result1 = http.PostHtml(url, HttpItem, ht, true);
                // result is handed back before the status check, so callers can read the reply
                // even when false is returned.
                result = result1;
                // Success here means only an OK status; the body is not parsed.
                if (result1.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "RemoveFiles方法执行失败, 原因如下：", "", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 批量将文件移入回收站
        /// </summary>
        /// <param name="FileIds">要删除的文件ID集合,可删除文件，也可删除文件夹(文件夹被删除后，文件夹下面的文件一起被删除)</param>
        /// <param name="result">执行结果</param>
        /// <returns>是否成功</returns>
        public bool RemoveFilesToRecycle(List<string> FileIds, out HttpResult result)
        {
            result = null;
            try
            {
                string strFileIds = null;
                if (FileIds != null && FileIds.Count > 0)
                {
                    int i = 0;
                    foreach (string fildid in FileIds)
                    {
                        if (i > 0)
                        {
                            strFileIds += ",";
                        }
                        strFileIds += fildid;
                        i++;
                    }
                }
                else
                {
                    // As in RemoveFiles, nothing to remove counts as success, with result left
                    // null.
                    return true;
                }
                Hashtable ht = new Hashtable();
                ht.Add("fileIds", strFileIds);
                string url = XFMainConfig.RemoveFileToRecycleUrl;
                HttpHelper http = new HttpHelper();
                // The same comma-joined fileIds field as RemoveFiles is posted, but to the
                // recycle-bin URL, so items can presumably still be restored there.
                result = http.PostHtml(url, HttpItem, ht, true);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "RemoveFiles方法执行失败, 原因如下：", "", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 取消文件夹和文件分享
        /// </summary>
        /// <param name="fileIds">文件id集合</param>
        /// <param name="folderIds">文件夹id集合</param>
        /// <param name="bDelete">取消后已经分享的部分是否需要删除</param>
        /// <returns>取消成功与否</returns>
        public bool CancelSharedFiles(List<string> fileIds, List<string> folderIds, bool bDelete)
        {
            try
            {
                // Ids are joined with commas as in the other sharing methods; null or empty lists
                // stay null.
                string strFileIds = null;
                if (fileIds != null && fileIds.Count > 0)
                {
                    int i = 0;
                    foreach (var fildid in fileIds)
                    {
                        if (i > 0)
                        {
                            strFileIds += ",";
                        }
                        strFileIds += fildid;
                        i++;
                    }
                }

                string strFolderIds = null;
                if (folderIds != null && folderIds.Count > 0)
                {
                    int i = 0;
                    foreach (var folderid in folderIds)
                    {
                        if (i > 0)
                        {
                            strFolderIds += ",";
                        }
                        strFolderIds += folderid;
                        i++;
                    }
                }

                Hashtable ht = new Hashtable();
                if (!string.IsNullOrWhiteSpace(strFileIds))
                {
                    ht.Add("fileIds", strFileIds);
                }
                else
                {
                    ht.Add("fileIds", "");
                }
                if (!string.IsNullOrWhiteSpace(strFolderIds))
                {
                    ht.Add("folderIds", strFolderIds);
                }
                else
                {
                    ht.Add("folderIds", "");
                }
                // With no file and no folder ids the method returns false before any request.
                if (string.IsNullOrWhiteSpace(strFolderIds) && string.IsNullOrWhiteSpace(strFileIds))
                {
                    return false;
                }
                // The flag is sent as the integer 1 or 0, not as a boolean string.
                ht.Add("delete", bDelete ? 1 : 0);

                string url = XFMainConfig.CancelShareUrl;
                HttpHelper http = new HttpHelper();
                HttpResult result = http.PostHtml(url, HttpItem, ht, true);
                // Only the status code decides the result; the reply body is neither parsed nor
                // returned.
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "CancelSharedFiles方法执行失败, 原因如下：", "", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 分享文件和文件夹
        /// </summary>
        /// <param name="fileIds">文件id集合</param>
        /// <param name="folderIds">目录id集合</param>
        /// <param name="strMemo">内容</param>
        /// <param name="result">回调http result</param>
        /// <param name="UserIds">共享的用户</param>
        /// <returns>分享成不成功</returns>
        public bool SharedFilesTo(List<string> fileIds, List<string> folderIds, SharedUserRecord[] UserIds, string strMemo, out HttpResult result)
        {
            result = null;
            try
            {
                string strFileIds = null;
                if (fileIds != null && fileIds.Count > 0)
                {
                    int i = 0;
                    foreach (var fildid in fileIds)
                    {
                        if (i > 0)
                        {
                            strFileIds += ",";
                        }
                        strFileIds += fildid;
                        i++;
                    }
                }

                string strFolderIds = null;
                if (folderIds != null && folderIds.Count > 0)
                {
                    int i = 0;
                    foreach (var folderid in folderIds)
                    {
                        if (i > 0)
                        {
                            strFolderIds += ",";
                        }
                        strFolderIds += folderid;
                        i++;
                    }
                }

                // The user records become one JSON array in the uids field, the same format
                // OfflineShareFileOrDirect sends.
                string strUserIds = JsonHelper.ToJson(UserIds);

                Hashtable ht = new Hashtable();
                if (!string.IsNullOrWhiteSpace(strFileIds))
                {
                    ht.Add("fileIds", strFileIds);
                }
                else
                {
                    ht.Add("fileIds", "");
                }
                if (!string.IsNullOrWhiteSpace(strFolderIds))
                {
                    ht.Add("folderIds", strFolderIds);
                }
                else
                {
                    ht.Add("folderIds", "");
                }
                // Empty input returns false with result still null, before anything is posted.
                if (string.IsNullOrWhiteSpace(strFileIds) && string.IsNullOrWhiteSpace(strFolderIds))
                {
                    return false;
                }
                ht.Add("uids", strUserIds);
                ht.Add("remark", strMemo == null ? "" : strMemo);

                HttpHelper http = new HttpHelper();              
                // Always uses the normal share URL; OfflineShareFileOrDirect picks this same URL
                // when isOfflineFile is false.
                string url = XFMainConfig.ShareFileFolderUrl; 
                // result is set before the status check, so the caller gets the reply for both
                // outcomes; the body itself is not parsed here.
                result = http.PostHtml(url, HttpItem, ht, true);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "SharedFilesTo方法执行失败, 原因如下：", "", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除自己接收的文件和文件夹
        /// </summary>
        /// <param name="fileids">文件id集合</param>
        /// <param name="folderids">文件夹id集合</param>
        /// <param name="result">回调结果</param>
        /// <param name="strUserId">接收者id</param>
        /// <returns>删除成功与否</returns>
        public bool RemoveMyRecvFiles(List<string> fileids, List<string> folderids, string strUserId,  out HttpResult result)
        {
            result = null;
            try
            {
                string strFileIds = null;
                if (fileids != null && fileids.Count > 0)
                {
                    int i = 0;
                    foreach (var fildid in fileids)
                    {
                        if (i > 0)
                        {
                            strFileIds += ",";
                        }
                        strFileIds += fildid;
                        i++;
                    }
                }

                string strFolderIds = null;
                if (folderids != null && folderids.Count > 0)
                {
                    int i = 0;
                    foreach (var folderid in folderids)
                    {
                        if (i > 0)
                        {
                            strFolderIds += ",";
                        }
                        strFolderIds += folderid;
                        i++;
                    }
                }

                Hashtable ht = new Hashtable();
                if (!string.IsNullOrWhiteSpace(strFileIds))
                {
                    ht.Add("fileIds", strFileIds);
                }
                else
                {
                    ht.Add("fileIds", "");
                }
                if (!string.IsNullOrWhiteSpace(strFolderIds))
                {
                    ht.Add("folderIds", strFolderIds);
                }
                else
                {
                    ht.Add("folderIds", "");
                }
                // A blank receiver id returns false before the empty-id check, so with blank input
                // on both sides this branch decides the outcome.
                if (!string.IsNullOrWhiteSpace(strUserId))
                {
                    ht.Add("userId", strUserId);
                }
                else
                {
                    return false;
                }
                if (string.IsNullOrWhiteSpace(strFileIds) && string.IsNullOrWhiteSpace(strFolderIds))
                {
                    return false;
                }

                string url = XFMainConfig.DeleteRecvFileUrl;
                // This call posts with the _httpitem field instead of the HttpItem member used by
                // most other methods here.
                result = new HttpHelper().PostHtml(url, _httpitem, ht, true);
                // Only an OK status is checked; result gives the caller the full reply.
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "RemoveMyRecvFiles方法执行失败, 原因如下：", "", true);
                return false;
            }
            
            return true;           
        }

        /// <summary>
        /// 获取文件或者文件夹的分享详情
        /// </summary>
        /// <param name="strFileOrFolderId">文件或者文件Id</param>
        /// <param name="isFile">是文件还是文件夹</param>
        /// <param name="data">返回数据</param>
        /// <returns>获取成功与否</returns>
        public bool SharedDetails(string strFileOrFolderId, bool isFile, out ReceivePersion data)
        {
            // result is declared before the try but is only read inside it.
            HttpResult result = null;

            data = null;
            try
            {
                Hashtable ht = new Hashtable();
                // Exactly one key is sent, fileId or folderId, chosen by isFile, so the server
                // knows which kind of id it is getting.
                if (isFile)
                {
                    ht.Add("fileId", strFileOrFolderId);
                }
                else
                {
                    ht.Add("folderId", strFileOrFolderId);
                }
                string strUrl = XFMainConfig.ShareDetailUrl;
                HttpHelper http = new HttpHelper();
                // Like RemoveMyRecvFiles, this request goes out with the _httpitem field.
                result = http.PostHtml(strUrl, _httpitem, ht, true);

                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                // A blank OK body leaves data null while the method still returns true, so callers
                // must check data as well as the return value.
                if (!string.IsNullOrWhiteSpace(result.Html))
                    data = JsonHelper.FromJson<ReceivePersion>(result.Html);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "SharedDetails方法执行失败, 原因如下：", "", true);
                return false;
            }
            // True means an OK status and no exception; whether data was filled depends on the
            // body.
            return true;
        }
    }
}
