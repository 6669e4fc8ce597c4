/*
 * Wraps the server's chat-record sync, withdraw, presence, friend, group and preload-settings
 * endpoints as members of the partial FensaVioProxy class. Every method takes its URL from
 * XFMainConfig, and most add a Hashtable of form fields, send the request through a new HttpHelper
 * using the class's HttpItem, and deserialize the JSON body only when the status is 200. Results
 * come back through out or ref parameters alongside a bool flag, and caught exceptions are logged
 * through DrariBex_Core_Log and turned into a false, null or silent return. A few methods also
 * write shared state: the GardaViaMnger department list and withdraw limit, the AllFriendSet map,
 * and a stored database setting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using DrariBex.Common.Helper;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;
using DrariBex.Core.FensaVio.Config;

namespace DrariBex.Core.FensaVio.Proxy
{
    public partial class FensaVioProxy
    {
        public bool SyncGroupReadedRecordByUUID(string lastSyncUUID, int limit, out SyncGroupReadedRecordMsg data)
        {
            // The out value stays null on every failure path, so callers must check the returned
            // bool before reading data.
            data = null;
            try
            {
                string syncUrl = XFMainConfig.SyncGroupReadedRecord;

                // An empty or null id is sent as "-1", and any other id has leading and trailing
                // hyphens stripped; for example "-abc-" becomes "abc". An id made only of hyphens
                // ends up as an empty string, not "-1".
                lastSyncUUID = string.IsNullOrEmpty(lastSyncUUID) ? "-1" : lastSyncUUID.Trim(new char[] { '-' });
                syncUrl += "?forumReadHistoryId=" + lastSyncUUID;
                HttpHelper hh = new HttpHelper();

                // The cursor travels only in the query string; this method sends no form body.
                HttpResult hr = hh.GetHtml(syncUrl, HttpItem, false);
                // Any status other than 200 returns false without logging, while exceptions from
                // the request or from deserializing are logged and also return false.
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                      data = JsonHelper.FromJson<SyncGroupReadedRecordMsg>(hr.Html);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "SyncChartRecordByUUID失败, 原因如下：", "", false);
                return false;

            }
            return true;
        }
        public bool SyncChartRecordByUUID(string uid, string lastSyncUUID, int limit, string sysType, out SyncChartRecordMsg data)
        {
            // Callers get null data whenever the result is false.
            data = null;

            try
            {
                string syncUrl = XFMainConfig.SyncChartRecordByUUIDUrl;
                // The query string is built in a fixed order. For example, limit 50 with no uuid
                // or sysType gives "?version=2&limit=50&isNeedGroupReadedMsg=true".
                syncUrl += "?version=2";
                syncUrl = syncUrl + "&limit=" + limit;
                syncUrl += "&isNeedGroupReadedMsg=true";
                // Without a uuid the request carries no cursor, so whatever the server returns for
                // a cursorless request is what comes back.
                if (!string.IsNullOrWhiteSpace(lastSyncUUID))
                {
                    syncUrl = syncUrl + "&uuid=" + lastSyncUUID;
                }

                // sysType is only appended when it has content; its value is inserted into the URL
                // without encoding.
                if (!string.IsNullOrWhiteSpace(sysType))
                {
                    syncUrl = syncUrl + "&sysTypeInclude=" + sysType;
                }
                HttpHelper hh = new HttpHelper();

                // This call passes true as the third GetHtml argument, unlike
                // SyncGroupReadedRecordByUUID, which passes false.
                HttpResult hr = hh.GetHtml(syncUrl, HttpItem, true);
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<SyncChartRecordMsg>(hr.Html);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "SyncChartRecordByUUID失败, 原因如下：", "", false);
                return false;

            }
            return true;
        }

        /// <summary>
        /// Posts a form with the peer, the search text and a sync timestamp, and returns the
        /// matching records as a SyncChartRecordMsg.
        /// </summary>
        public bool SyncRecentRecord(string uid, string toId, string type, string search, long syncTime, out SyncChartRecordMsg data)
        {
            data = null;
            try
            {
                // The URL is built from the conversation type and target id, and the same two
                // values are repeated in the form body.
                string syncUrl = XFMainConfig.SyncLastSevenDaysRecordUrl(type, toId);
                Hashtable formData = new Hashtable();
                formData.Add("uid", uid);
                formData.Add("type", type);
                formData.Add("toId", toId);
                // A null search is turned into an empty string so the form always carries a search
                // field with a value.
                if (search == null)
                {
                    search = "";
                }
                formData.Add("search", search);
                formData.Add("syncTime", syncTime);

                HttpHelper hh = new HttpHelper();
                // PostHtml is called here with false as its last argument, while the date-range
                // and withdraw calls below pass true.
                HttpResult hr = hh.PostHtml(syncUrl, HttpItem, formData, false);
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<SyncChartRecordMsg>(hr.Html);
                }
                else
                {
                    return false;
                }
             
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "SyncRecentRecord失败, 原因如下：", "", true);
                return false;

            }
            return true;
        }

        /// <summary>
        /// Fetches one page of records between startTime and endTime for a conversation, using the
        /// same result type as the sync methods.
        /// </summary>
        public bool GetCharRecordsByDate(string uid, string toId, string type, long startTime, long endTime, int page, int limit, out SyncChartRecordMsg data)
        {
            data = null;
            try
            {
                string syncUrl = XFMainConfig.GetChatRecordsByDate(type, toId);
                Hashtable formData = new Hashtable();
                formData.Add("uid", uid);
                formData.Add("type", type);
                formData.Add("toId", toId);
                // The time bounds and paging values are added as their numeric types, so the form
                // serializer decides how they are written.
                formData.Add("startTime", startTime);
                formData.Add("endTime", endTime);
                formData.Add("page", page);
                formData.Add("limit", limit);

                HttpHelper hh = new HttpHelper();
                HttpResult hr = hh.PostHtml(syncUrl, HttpItem, formData, true);
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<SyncChartRecordMsg>(hr.Html);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetCharRecordsByDate, 原因如下：", "", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fetches withdraw history between the two message ids and reports success through a local
        /// flag rather than early returns.
        /// </summary>
        public bool SyncWithdrawRecord(string uid, string toId, string type, string maxMesId, string minMesId, out SyncChartRecordMsg data)
        {
            data = null;
            // res starts false, so a non-200 response returns false without logging and leaves
            // data null.
            bool res = false;
            try
            {
                string syncUrl = XFMainConfig.ImWithdrawHistoryUrl(type, toId);
                Hashtable formData = new Hashtable();
                formData.Add("uid", uid);
                formData.Add("type", type);
                formData.Add("toId", toId);
                formData.Add("maxMesId", maxMesId);
                formData.Add("minMesId", minMesId);

                HttpHelper hh = new HttpHelper();
                HttpResult hr = hh.PostHtml(syncUrl, HttpItem, formData, true);
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    // res is set before deserializing, so if FromJson throws, the exception is
                    // logged but the method still returns true with data left null.
                    res = true;
                    data = JsonHelper.FromJson<SyncChartRecordMsg>(hr.Html);
                }
             
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "SyncWithdrawRecord失败, 原因如下：", "", true);
            }
            return res;
        }

        /// <summary>
        /// Asks which days in the given time range contain messages for a conversation, returning
        /// the server's HasRecordDay payload.
        /// </summary>
        public bool HasRecordDay(string uid, string type, string toId, long startTime, long endTime, out HasRecordDay data)
        {
            data = null;
            try
            {
                string syncUrl = XFMainConfig.HasMsgDayUrl(type, toId);
                Hashtable formData = new Hashtable();
                formData.Add("uid", uid);
                formData.Add("type", type);
                formData.Add("toId", toId);
                formData.Add("startTime", startTime);
                formData.Add("endTime", endTime);

                HttpHelper hh = new HttpHelper();
                HttpResult hr = hh.PostHtml(syncUrl, HttpItem, formData, true);
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<HasRecordDay>(hr.Html);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "HasRecordDay, 原因如下：", "", true);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Queries online status for a batch of users in one request and succeeds only when a
        /// usable payload comes back.
        /// </summary>
        public bool GetOnlineStatus(List<string> userIds, out OnOfflineStatusData data)
        {
            data = null;
            try
            {
                Hashtable formData = new Hashtable();
                string ids = "";
                // An empty or null list returns false before any request is made, with data left
                // null.
                if (userIds == null || userIds.Count == 0)
                {
                    return false;
                }
                // The ids are joined with commas; for example ["a","b","c"] produces "a,b,c", and
                // a single id is sent on its own without a separator.
                foreach (var id in userIds)
                {
                    if (ids != "")
                    {
                        ids += ",";
                    }
                    ids += id;
                }
                var reqUrl = XFMainConfig.GetUserStatusUrl;
                formData.Add("userId", ids);

                HttpHelper hh = new HttpHelper();
                // This endpoint uses PostHtmlForUrlencoded rather than PostHtml.
                HttpResult hr = hh.PostHtmlForUrlencoded(reqUrl, HttpItem, formData);
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<OnOfflineStatusData>(hr.Html);
                    // A 200 response whose body deserializes to null, or whose inner data is null,
                    // falls through to the final false, although data may already hold the partial
                    // object.
                    if (data != null && data.data != null)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetOnlineStatus失败, 原因如下：", "", true);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Withdraws one message by uuid, choosing the group or private endpoint through isGroup;
        /// data is a ref parameter, so the caller's value survives when no 200 response arrives.
        /// </summary>
        public bool WithdrawRecord(bool isGroup, string uuid, ref NormalData data, bool isManager = false)
        {
            bool res = false;
            try
            {
                Hashtable formData = new Hashtable(); 
                HttpHelper hh = new HttpHelper();

                string withdrawUrl = XFMainConfig.WithdrawUrl(isGroup, uuid);

                // For a manager withdrawal the logged-in user's id is sent as managerUid;
                // otherwise the form is posted empty.
                if (isManager)
                {
                    formData.Add("managerUid", GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId);
                }
                HttpResult hr = hh.PostHtml(withdrawUrl, HttpItem, formData, true);
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<NormalData>(hr.Html);
                    // HTTP 200 alone is not enough: the server's success flag must be true for the
                    // method to report success.
                    if (data != null && data.success)
                    {
                        res = true;
                    }
                    else
                    {
                        res = false;
                    }
                }
                else
                {
                    res = false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "WithdrawRecord失败, 原因如下：", "", true);
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Same flow as WithdrawRecord but with the time-limited endpoint, and isManager must be
        /// passed explicitly. The isSend argument is not read here.
        /// </summary>
        public bool WithdrawRecordTimeLimit(bool isGroup, string uuid, ref NormalData data, bool isSend, bool isManager)
        {
            bool res = false;
            try
            {
                HttpHelper hh = new HttpHelper();
                string withdrawUrl = XFMainConfig.WithDrawHavingTimeLimit(isGroup, uuid);
                Hashtable formData = new Hashtable();
                if (isManager)
                {
                    formData.Add("managerUid", GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId);
                }
                HttpResult hr = hh.PostHtml(withdrawUrl, HttpItem, formData, true);
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<NormalData>(hr.Html);
                    if (data != null && data.success)
                    {
                        res = true;
                    }
                    else
                    {
                        res = false;
                    }
                }
                else
                {
                    res = false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "WithdrawRecordTimeLimit失败, 原因如下：", "", true);
                res = false;
            }
            return res;
        }

        public bool GetConversation(out SyncChartRecordMsg syncChartRecordMsg)
        {
            syncChartRecordMsg = null;
            try
            {
                // The content type and accept headers are set on the object returned by Clone, not
                // on _httpitem itself.
                HttpItem item = this._httpitem.Clone() as HttpItem;
                item.ContentType = "application/x-www-form-urlencoded";
                item.Accept = "application/json";
                String url = XFMainConfig.GetConversationURL;
                HttpHelper hh = new HttpHelper();
                HttpResult hr = hh.GetHtml(url, item, true);

                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    // JavaScriptSerializer is used here instead of JsonHelper so MaxJsonLength can
                    // be raised to Int32.MaxValue, lifting the serializer's default length cap
                    // that would otherwise reject a large conversation payload.
                    JavaScriptSerializer jstr = new JavaScriptSerializer();
                    jstr.MaxJsonLength = Int32.MaxValue;
                    syncChartRecordMsg = jstr.Deserialize<SyncChartRecordMsg>(hr.Html);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "SyncChartRecord失败, 原因如下：", "", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Searches users by keyword, optionally within one school, with the page number carried in
        /// the URL and the page size in the form.
        /// </summary>
        public bool GetSearchFriendList(string searchKey, string schoolId, int iPage, int iLimit, out FriendSearchResult data)
        {
            data = null;
            try
            {
                Hashtable parameters = new Hashtable();
                // A literal percent sign is doubled into its escaped form before sending; for
                // example "50%" becomes "50%25", so it survives one round of URL decoding as "%".
                // A null or blank key is added as is.
                if (!string.IsNullOrWhiteSpace(searchKey))
                {
                    searchKey = searchKey.Replace("%", "%25");
                }
                parameters.Add("search", searchKey);
                if (!string.IsNullOrWhiteSpace(schoolId))
                {
                    parameters.Add("schoolId", schoolId);
                }
                parameters.Add("limit", iLimit.ToString());

                string requstrUrl = XFMainConfig.GetSearchFriendsForPageUrl(iPage);
                
                // Sets a 60-second timeout on HttpItem, while the group calls further down use 10
                // seconds.
                HttpItem.Timeout = 60000;
                HttpHelper hh = new HttpHelper();
                HttpResult hr = hh.PostHtml(requstrUrl, HttpItem, parameters, true);
                // A body of exactly "[]" is treated as failure, so an empty result returns false
                // rather than an empty object.
                if (hr.StatusCode != HttpStatusCode.OK || hr == null || hr.Html == "[]")
                {
                    return false;
                }
                data = JsonHelper.FromJson<FriendSearchResult>(hr.Html);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetSearchFriendList方法执行失败, 原因如下：", "", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fetches pending friend and group applications with a GET request; unlike the search
        /// methods, a "[]" body is not rejected here and goes to the deserializer.
        /// </summary>
        public bool GetApplyFriAndGroupList(out CheckMsgResult data)
        {
            data = null;
            try
            {
                string requstrUrl = XFMainConfig.FriAndGrpApplyListUrl;

                HttpHelper hh = new HttpHelper();
                HttpResult hr = hh.GetHtml(requstrUrl, HttpItem, true);
                if (hr.StatusCode != HttpStatusCode.OK || hr == null)
                {
                    return false;
                }

                data = JsonHelper.FromJson<CheckMsgResult>(hr.Html);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetApplyFriAndGroupList方法执行失败, 原因如下：", "", true);
                return false;
            }
            return true;
        }

        /// <summary>
        ///  申请加好友
        /// </summary>
        /// <param name="userid">申请加的好友的id</param>
        /// <param name="script">申请说明信息</param>
        public bool ApplyFriend(string userid, string script, out FriendApplyReturn data)
        {
            data = null;
            try
            {
                Hashtable parameters = new Hashtable();
                // The target user id goes into the URL, and only the application text is posted.
                string requstrUrl = XFMainConfig.ApplyFriendsUrl(userid);
                parameters.Add("script", script);

                HttpHelper hh = new HttpHelper();
                HttpResult hr = hh.PostHtml(requstrUrl, HttpItem,parameters, true);
                if (hr.StatusCode != HttpStatusCode.OK || hr == null || hr.Html == "[]")
                {
                    return false;
                }
                data = JsonHelper.FromJson<FriendApplyReturn>(hr.Html);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "ApplyFriend方法执行失败, 原因如下：", "", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 处理或者审批加好友
        /// </summary>
        public bool DealWithFriendApplys(string userid, bool agree, out string resultstr)
        {
            resultstr = null;
            try
            {
                // The decision is passed to the URL builder as the lowercase literal "true" or
                // "false".
                string requstrUrl = XFMainConfig.DealWithFriendApplyUrl(userid, (agree)?"true":"false");

                HttpHelper hh = new HttpHelper();
                HttpResult hr = hh.GetHtml(requstrUrl, HttpItem, true);
                if (hr.StatusCode != HttpStatusCode.OK || hr == null || hr.Html == "[]")
                {
                    return false;
                }
                // The raw response body is returned unparsed, so interpreting it is left to the
                // caller.
                resultstr = hr.Html;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "DealWithFriendApplys方法执行失败, 原因如下：", "", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 好友删除处理
        /// </summary>
        public bool DeleteFriend(string userid, out FriendApplyReturn data)
        {
            data = null;
            try
            {
                Hashtable parameters = new Hashtable();
                string requstrUrl = XFMainConfig.DeleteFriendUrl(userid);
                HttpHelper hh = new HttpHelper();
                // Deletion goes through FriendPostHtml with an empty parameter table; the user id
                // is carried only in the URL.
                HttpResult hr = hh.FriendPostHtml(requstrUrl, HttpItem, parameters);
                if (hr.StatusCode != HttpStatusCode.OK || hr == null || hr.Html == "[]")
                {
                    return false;
                }
                data = JsonHelper.FromJson<FriendApplyReturn>(hr.Html);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "DeleteFriend方法执行失败, 原因如下：", "", true);
                return false;
            }
            return true;
        }

        //获取机构List
        public bool GetGardaViaDepartmentList()
        {
            List<Department> departments = new List<Department>();
            try
            {
                Hashtable req = new Hashtable();
                string requstrUrl = XFMainConfig.GetSchoolListUrl;
                HttpHelper hh = new HttpHelper();
                HttpResult hr = hh.PostHtml(requstrUrl, HttpItem, req, true);
                // On a request failure the fallback list with the single login school is still
                // published before returning false, so the shared list is never left unset by this
                // path.
                if (hr.StatusCode != HttpStatusCode.OK || hr == null || hr.Html == "[]")
                {
                    //如果从服务器获取失败，则去登陆信息里拿自己登陆的学校
                    Department de = new Department();
                    de.Id = GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolId;
                    de.Name = GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolName;
                    departments.Add(de);

                    GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaDepartment = departments;

                    return false;
                }
                SchoolList sc = JsonHelper.FromJson<SchoolList>(hr.Html);
                // A body that deserializes to null also uses the login school as the fallback, but
                // this path goes on to return true.
                if (sc == null)
                {
                    //如果从服务器获取失败，则去登陆信息里拿自己登陆的学校
                    Department de = new Department();
                    de.Id = GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolId;
                    de.Name = GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolName;
                    departments.Add(de);
                }
                else//反序列化成功
                {
                    // Each key of Schools becomes a Department id and each value becomes its name,
                    // in the dictionary's enumeration order.
                    foreach (var dic in sc.Schools)
                    {
                        Department de = new Department();
                        de.Id = dic.Key;
                        de.Name = dic.Value;
                        departments.Add(de);
                    }
                }

                // The shared list is replaced only after building completes; if an exception is
                // thrown first, the previous list stays in place.
                GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaDepartment = departments;

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "DeleteFriend方法执行失败, 原因如下：", "", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 通过关键词搜群
        /// </summary>
        public bool GetSearchGroupList(string searchKey, int iPage, int iLimit, out GardaVia.GroupSearchResult data)
        {
            data = null;
            try
            {
                Hashtable parameters = new Hashtable();
                if (!string.IsNullOrWhiteSpace(searchKey))
                {
                    // The percent escaping matches GetSearchFriendList, so "a%b" is sent as
                    // "a%25b".
                    searchKey = searchKey.Replace("%", "%25");
                }
                parameters.Add("search", searchKey);
                parameters.Add("page", iPage.ToString());
                parameters.Add("limit", iLimit.ToString());

                string requstrUrl = XFMainConfig.GetSearchGroupForPageUrl;

                HttpItem.Timeout = 10000;
                HttpHelper hh = new HttpHelper();
                HttpResult hr = hh.PostHtml(requstrUrl, HttpItem, parameters, true);
                if (hr.StatusCode != HttpStatusCode.OK || hr == null || hr.Html == "[]")
                {
                    return false;
                }
                data = JsonHelper.FromJson<GardaVia.GroupSearchResult>(hr.Html);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetSearchGroupList方法执行失败, 原因如下：", "", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 申请加群
        /// </summary>
        public bool ApplyAddGroup(string formId, string script, out GardaVia.CommonResult resultMsg)
        {
            // resultMsg starts as a new CommonResult rather than null, so callers still receive an
            // object on the early-failure paths.
            resultMsg = new GardaVia.CommonResult();
            try
            {
                Hashtable parameters = new Hashtable();
                parameters.Add("script", script);
                string requstrUrl = XFMainConfig.ApplyAddGroupUrl(formId);
                HttpItem.Timeout = 10000;
                HttpHelper hh = new HttpHelper();
                HttpResult hr = hh.PostHtml(requstrUrl, HttpItem, parameters, true);
                if (hr.StatusCode != HttpStatusCode.OK || hr == null || hr.Html == "[]")
                {
                    return false;
                }
                resultMsg = JsonHelper.FromJson<GardaVia.CommonResult>(hr.Html);
                // HTTP 200 with a false success flag returns false, and resultMsg then holds the
                // server's reply.
                if (!resultMsg.success)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "ApplyAddGroup方法执行失败, 原因如下：", "", true);
                return false;

            }
            return true;
        }
        /// <summary>
        /// 同意或者审批加群
        /// </summary>
        public bool AgreeAddGroup(string formId, string ids, string uids, bool bArgee)
        {
            try
            {
                string requstrUrl = XFMainConfig.AgreeAddGroupUrl(formId) + "?";
                // ids takes priority, and uids is used only when ids is blank. If both are blank
                // the URL becomes "...?&agree=True" with no identifiers.
                if (!string.IsNullOrWhiteSpace(ids))
                {
                    requstrUrl = requstrUrl + "ids=" + ids;
                }
                else if (!string.IsNullOrWhiteSpace(uids))
                {
                    requstrUrl = requstrUrl + "uids=" + uids;
                }
                // bool.ToString() yields capitalised text; for example ids "1,2" with bArgee true
                // gives "?ids=1,2&agree=True", unlike the lowercase value used by
                // DealWithFriendApplys.
                requstrUrl = requstrUrl + "&agree=" + bArgee.ToString();
                HttpItem.Timeout = 10000;
                HttpHelper hh = new HttpHelper();
                
                HttpResult hr = hh.GetHtml(requstrUrl, HttpItem, true);
                if (hr.StatusCode != HttpStatusCode.OK || hr == null || hr.Html == "[]")
                {
                    return false;
                }
                GardaVia.CommonResult resultMsg = JsonHelper.FromJson<GardaVia.CommonResult>(hr.Html);
                if (!resultMsg.success)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "ApplyAddGroup方法执行失败, 原因如下：", "", true);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 获取广告数据与群数据。
        /// </summary>
        public bool GetAdvertAndGroupData(string uid, out bool isShowDeptHeadCount)
        {
            isShowDeptHeadCount = false;
            try
            {
                Hashtable parameters = new Hashtable();
                // "chat_top" selects which part of the settings the server returns.
                parameters.Add("paramArr", "chat_top");
                string requstrUrl = XFMainConfig.GetAdvertAndGroupDataUrl(uid);
                HttpHelper hh = new HttpHelper();
                HttpResult hr = hh.PostHtml(requstrUrl, HttpItem, parameters, true);
                if (hr.StatusCode != HttpStatusCode.OK || hr == null || hr.Html == "[]")
                {
                    return false;
                }
                
                GardaVia.AdvertAndGroupData reqData = JsonHelper.FromJson<GardaVia.AdvertAndGroupData>(hr.Html);
                // A 200 response with success false returns false, leaving isShowDeptHeadCount at
                // its default.
                if (!reqData.success)
                {
                    return false;
                }
                isShowDeptHeadCount = reqData.isShowDeptHeadCount;

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetAdvertAndGroupData方法执行失败, 原因如下：", "", true);
                return false;

            }
            return true;
        }

        /// <summary>
        /// Loads the space settings and replaces AllFriendSet; it returns nothing, and on any
        /// failure AllFriendSet keeps its previous value.
        /// </summary>
        public void GetAllSet(string uid)
        {
            try
            {
                Hashtable parameters = new Hashtable();
                // The request asks only for the "space" part and sends a fixed version string.
                parameters.Add("paramArr", "space");
                parameters.Add("version", "1.1.1.1");
                string requstrUrl = XFMainConfig.GetAllSet(uid);
                HttpHelper hh = new HttpHelper();
                HttpResult hr = hh.PostHtml(requstrUrl, HttpItem, parameters, true);
                if (hr.StatusCode != HttpStatusCode.OK || hr == null || hr.Html == "[]")
                {
                    return;
                }
                GardaVia.SpaceAndFriendSet reqData = JsonHelper.FromJson<GardaVia.SpaceAndFriendSet>(hr.Html);
                
                // In IM mode the map is reset to an empty dictionary and the server's
                // spaceUidAndSetMap is ignored; in every other mode the server map is used as is.
                if (IMSelector.Instance.isIM == IMPassway.IM)
                {
                    AllFriendSet = new Dictionary<string, int>();
                }
                else
                {
                    AllFriendSet = reqData.spaceUidAndSetMap;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetAllSet, 原因如下：", "", true);
            }
            return;
        }
        /// <summary>
        /// Combines the chat_top and space requests in one call, stores the withdraw limit and
        /// AllFriendSet, and reports the department head-count flag. That flag defaults to true
        /// here, unlike GetAdvertAndGroupData, so a failed request leaves it true.
        /// </summary>
        public bool GetPreLoadData(string uid, out bool isShowDeptHeadCount)
        {
            isShowDeptHeadCount = true;
            try
            {
                Hashtable parameters = new Hashtable();
                parameters.Add("paramArr", "chat_top,space");
                // Uses the same URL as GetAllSet, but with a combined paramArr that asks for both
                // parts.
                string requstrUrl = XFMainConfig.GetAllSet(uid);
                HttpHelper hh = new HttpHelper();
                HttpResult hr = hh.PostHtml(requstrUrl, HttpItem, parameters, true);
                if (hr.StatusCode != HttpStatusCode.OK || hr == null || hr.Html == "[]")
                {
                    return false;
                }
                GardaVia.SpaceAndFriendSet reqData = JsonHelper.FromJson<GardaVia.SpaceAndFriendSet>(hr.Html);

                if (reqData.withDrawLimit != null)
                {
                    try
                    {
                        // The limit goes through Convert.ToInt16, so a value such as "120" becomes
                        // 120, while values that cannot be parsed or exceed 32767 throw and are
                        // swallowed by the empty catch, leaving the previous withDrawLimit in
                        // place.
                        int withLimit = Convert.ToInt16(reqData.withDrawLimit);
                        GardaVia.GardaViaUserManager.GardaViaMnger.withDrawLimit = withLimit;
                    }
                    catch (Exception)
                    { }
                }

                // Applies the same IM rule as GetAllSet: an empty map in IM mode, otherwise the
                // server's map.
                if (IMSelector.Instance.isIM == IMPassway.IM)
                {
                    AllFriendSet = new Dictionary<string, int>();
                }
                else
                {
                    AllFriendSet = reqData.spaceUidAndSetMap;
                }

                isShowDeptHeadCount = reqData.isShowDeptHeadCount;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetAllSet, 原因如下：", "", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fetches the passageway type, persists it under the "GARDAVIA_PASSWAY" setting and
        /// returns it, or returns null on any failure.
        /// </summary>
        public string GetPassageWay()
        {
            try
            {
                Hashtable parameters = new Hashtable();
                string requstrUrl = XFMainConfig.GetPassageWay();
                HttpHelper hh = new HttpHelper();
                HttpResult hr = hh.PostHtml(requstrUrl, HttpItem, parameters, true);
                if (hr.StatusCode != HttpStatusCode.OK || hr == null || hr.Html == "[]")
                {
                    return null;
                }
                var reqData = JsonHelper.FromJson<GardaVia.PassageWayType>(hr.Html);

                if (reqData != null)
                {
                    // The value is written to the database before it is returned, so the stored
                    // setting and the return value always match on success.
                    DataBaseManager.SetSettingByKey("GARDAVIA_PASSWAY", reqData.passagewayType);
                    return reqData.passagewayType;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and then fall through to the final null return.
                DrariBex_Core_Log.WriteLog(ex, "GetAllSet, 原因如下：", "", true);
            }
            return null;
        }
    }
}
