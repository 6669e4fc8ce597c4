/*
 * Client-side gateway to the backend's HTTP API. It covers three ways to log in (password, a
 * previously encrypted string, or a token), a lookup that unmasks user names, token refresh,
 * app-list queries and changes, message-center queries, organization-chart and OSS credential
 * fetches, and event upload. Each instance sends every request through one request item that it
 * owns, and the login methods change that item's Authorization header, content type and accept
 * type for all later calls. A successful login also stores that item in the static
 * ZenreRenHttpItem and writes results into GardaViaUserManager.GardaViaMnger. The org-chart, OSS
 * and real-info calls later read the logged-in userId, schoolId and schoolUsername from there, so
 * a login has to succeed first. Results come back in out parameters, and the request methods
 * report failure as false rather than throwing.
 */
using DrariBex.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Collections;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.FensaVio.Helper;
using DrariBex.Core.GardaVia;
using DrariBex.Common.Helper;
using DrariBex.Core.XMessage;
namespace DrariBex.Core.FensaVio.Proxy
{
    public partial class FensaVioProxy
    {

        /// <summary>
        /// API账号
        /// </summary>
        public const string API_USERNAME = "<API_USERNAME>";

        /// <summary>
        /// API密码
        /// </summary>
        public const string API_PASSWORD = "<API_PASSWORD>";

        #region 好友列表

        /// <summary>
        /// 所有好友列表
        /// </summary>
        public static Dictionary<string, int> AllFriendSet = null;

        /// <summary>
        /// 免打扰列表
        /// </summary>
        public static Dictionary<string, bool> AllForbiddenSet = null;
        #endregion

        /// <summary>
        /// Request settings for this instance only; the constructors assign it once, and the login
        /// methods then change its headers and types in place.
        /// </summary>
        private HttpItem _httpitem;

        #region 各种http头信息
        /// <summary>
        /// 存储 四叶草协议的http oss通讯头信息
        /// 请求头
        /// </summary>
        public static HttpItem ZenreRenHttpItem=null;
       
        #endregion 各种http头信息

        /// <summary>
        /// 请求头
        /// </summary>
        public HttpItem HttpItem
        {
            // Returns the field itself rather than a fresh copy, so changes made through this
            // property (as Login does) carry over to every later request on this instance.
            get { return _httpitem; }
        }

        /// <summary>
        /// 构造函数（使用默认请求头）
        /// </summary>
        public FensaVioProxy() : this(null)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="httpitem"></param>
        public FensaVioProxy(HttpItem httpitem)
        {
            // A null argument, which is what the parameterless constructor passes, falls back to
            // the shared default item in HttpHelper.
            if (httpitem != null)
            {
                // Keeps the object returned by Clone rather than the caller's reference; if Clone
                // returned something other than an HttpItem, the `as` cast would leave the field
                // null.
                _httpitem = httpitem.Clone() as HttpItem;
            }
            else
            {
                // Default template shared by the whole program; only its clone is kept here, not
                // the shared reference.
                _httpitem = DrariBex.Core.Helpers.HttpHelper.httpItem.Clone() as HttpItem;
            }
        }

        #region 登录

        /// <summary>
        /// 登录
        /// </summary>
        public bool Login(string UserName, string Password, out GardaViaLoginData data, out string errorTip,out string encryptedString, bool isLog = true)
        {
            // Out parameters are set up front so every early return leaves data null and errorTip
            // empty until a later step assigns them.
            data = null;
            errorTip = "";
            encryptedString = "";
            try
            {
                // Serializes the credentials to JSON as {password, username}, then encrypts that
                // text; the encrypted text becomes part of the URL path.
                string result = JsonHelper.ToJson(new { password = Password, username = UserName });
                XFCryptUtil util = new XFCryptUtil("<CRYPT_KEY>");
                result = util.Encrypt(result);
                string mac = ServiceUtils.GetMAC();
                string device = "pc";
                // Handed back so the caller can later log in again through EncryptedStringLogin
                // without the plain password.
                encryptedString = result;
                // The resulting URL is LoginUrl, then the encrypted text, then "?mac=<local
                // MAC>&device=pc".
                string url = XFMainConfig.LoginUrl + result;
                url += string.Format("?mac={0}&device={1}", mac, device);
                HttpHelper http = new HttpHelper();
                // The Basic auth value is built only once and cached in static config as "Basic "
                // + Base64(UTF-8 of "name:password"); all three login methods reuse it.
                if (string.IsNullOrWhiteSpace(XFMainConfig.adminBare))
                {
                    XFMainConfig.adminBare = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(API_USERNAME + ":" + API_PASSWORD));
                }
                // Assigning through the indexer when the header already exists keeps a single
                // Authorization value when Login runs more than once on the same instance.
                if (HttpItem.Header.AllKeys.Contains("Authorization"))
                {
                    HttpItem.Header["Authorization"] = XFMainConfig.adminBare;
                }
                else
                {
                    HttpItem.Header.Add("Authorization", XFMainConfig.adminBare);
                }
                // These values stay on the instance's item, so every later call on this instance
                // sends them too.
                HttpItem.ContentType = "application/x-www-form-urlencoded";
                HttpItem.Accept = "application/json";
                HttpResult http_result = http.GetHtml(url, HttpItem, true);
                // Any status other than 200 ends the call here with data still null; the log entry
                // is written only when isLog is true.
                if (http_result.StatusCode != HttpStatusCode.OK)
                {
                    if (isLog)
                    {
                        DrariBex_Core_Log.WriteLog(null, "httpLogin失败, 原因如下：" + http_result.StatusCode);
                    }
                    errorTip = "连接服务器失败！";
                    return false;
                }
                // Two failure cases: nothing deserialized gives a generic tip, while a reply with
                // success false passes the server's own message to the caller, who still receives
                // the non-null data.
                data = JsonHelper.FromJson<GardaViaLoginData>(http_result.Html);
                if (data == null || !data.success)
                {
                    if (data == null)
                    {
                        errorTip = "获取信息失败！";
                        if (isLog)
                        {
                            DrariBex_Core_Log.WriteLog(null, "httpLogin失败, 原因如下：",
                                XFMainConfig.LoginUrl + "/" + UserName);
                        }
                    }
                    else
                    {
                        errorTip = data.message;
                    }

                    return false;
                }
                //我这里增加了一个属性，存储客户端本地的mac地址
                data.mac = mac;
                // Publishes this instance's item, with the Authorization header now set, in the
                // static field so code outside this instance can reuse it.
                ZenreRenHttpItem = HttpItem;

                // Stores the user sign as the returned userId encrypted with the same util
                // instance that encrypted the credentials.
                GardaViaUserManager.GardaViaMnger.CurrentUserSign = util.Encrypt(data.userId);
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged even when isLog is false; the caller only gets a generic
                // tip.
                errorTip = "服务器返回异常";
                DrariBex_Core_Log.WriteLog(ex, "httpLogin失败, 原因如下：",
                        XFMainConfig.LoginUrl + "/" + UserName);
                return false;
            }
        }

        /// <summary>
        /// 实名认证
        /// </summary>
        /// <param name="targetUserId"></param>
        /// <returns></returns>
        public bool GetRealInfo(string targetUserId)
        {
            // Returns true when no name needs unmasking. Otherwise it returns true only after it
            // has actually replaced a masked name.
            RealUserData data = null;
            bool result = false;
            // A request goes out only if the logged-in schoolUsername or username contains "*".
            // Example: a username of "ab*d" triggers the lookup, while unmasked names skip it and
            // return true at the end.
            if ((GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername != null
                && GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername.Contains("*")) ||
                (GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.username != null
                && GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.username.Contains("*")))
            {
                // The catch below swallows every exception, so a failure inside this block returns
                // the current result, which is false.
                try
                {
                    // Asks for just the schoolUsername field of targetUserId, on behalf of the
                    // logged-in userId.
                    string param = string.Format("?uid={0}&target={1}&fields={2}",
                        GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId,
                        targetUserId, "schoolUsername");
                    string url = XFMainConfig.getRealUserInfoUrl + param;
                    DrariBex.Core.Helpers.HttpHelper http = new DrariBex.Core.Helpers.HttpHelper();
                    DrariBex.Core.Helpers.HttpResult http_result = http.GetHtml(url, HttpItem, true);
                    if (http_result.StatusCode != HttpStatusCode.OK)
                    {
                        return false;
                    }
                    data = JsonHelper.FromJson<RealUserData>(http_result.Html);
                    if (!data.success)
                    {
                        result = false;
                    }
                    else
                    {
                        // Succeeds only if the map has an entry for targetUserId with a non-blank
                        // schoolUsername; a missing entry leaves the result false.
                        if (data.userInfoMap != null && data.userInfoMap.ContainsKey(targetUserId))
                        {
                            RealUserInfo realUserInfo = data.userInfoMap[targetUserId];
                            if (realUserInfo != null && !string.IsNullOrWhiteSpace(realUserInfo.schoolUsername))
                            {
                                if (GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername != null
                                && GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername.Contains("*"))
                                {
                                    // Each masked field is overwritten separately, and both get
                                    // the returned schoolUsername, so a masked username also takes
                                    // that value.
                                    GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername = realUserInfo.schoolUsername;
                                }
                                if (GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.username != null
                                    && GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.username.Contains("*"))
                                {
                                    GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.username = realUserInfo.schoolUsername;
                                }
                                result = true;
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Appends desStr directly to the token URL. On success it stores the returned token as the
        /// manager's UserToken; any failure or exception returns false and leaves UserToken as it
        /// was.
        /// </summary>
        public bool GetNewToken(string desStr)
        {
            NewTokenData data = null;
            bool result = false;
            try
            {
                string url = XFMainConfig.getTokenUrl + desStr;
                DrariBex.Core.Helpers.HttpHelper http = new DrariBex.Core.Helpers.HttpHelper();
                DrariBex.Core.Helpers.HttpResult http_result = http.GetHtml(url, HttpItem, true);
                if (http_result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                // The catch below swallows exceptions from this block, so they surface only as a
                // false return.
                data = JsonHelper.FromJson<NewTokenData>(http_result.Html);
                if (!data.success)
                {
                    result = false;
                }
                else
                {
                    // Only reached when the server reports success.
                    GardaViaUserManager.GardaViaMnger.UserToken = data.token;
                    result = true;
                }
            }
            catch (Exception)
            {

            }
            return result;
        }


        /// <summary>
        /// 加密字符串登录
        /// </summary>
        public bool EncryptedStringLogin(string encryptedString, out GardaViaLoginData data, out string errorTip, bool isLog = true)
        {
            // Same request and header setup as the password Login, but the encrypted credential
            // text is supplied by the caller instead of being built here.
            data = null;
            errorTip = "";
            try
            {
                string mac = ServiceUtils.GetMAC();
                string device = "pc";
                // The caller's string is used exactly as given; it has to be the text that Login
                // returned in encryptedString.
                string url = XFMainConfig.LoginUrl + encryptedString;
                url += string.Format("?mac={0}&device={1}", mac, device);
                HttpHelper http = new HttpHelper();
                if (string.IsNullOrWhiteSpace(XFMainConfig.adminBare))
                {
                    XFMainConfig.adminBare = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(API_USERNAME + ":" + API_PASSWORD));
                }
                if (HttpItem.Header.AllKeys.Contains("Authorization"))
                {
                    HttpItem.Header["Authorization"] = XFMainConfig.adminBare;
                }
                else
                {
                    HttpItem.Header.Add("Authorization", XFMainConfig.adminBare);
                }
                HttpItem.ContentType = "application/x-www-form-urlencoded";
                HttpItem.Accept = "application/json";
                // Failure handling matches Login: a non-200 status, an empty reply or success
                // false each return false with their own errorTip.
                HttpResult http_result = http.GetHtml(url, HttpItem, true);
                if (http_result.StatusCode != HttpStatusCode.OK)
                {
                    if (isLog)
                    {
                        DrariBex_Core_Log.WriteLog(null, "httpLogin失败, 原因如下：" + http_result.StatusCode);
                    }
                    errorTip = "连接服务器失败！";
                    return false;
                }
                data = JsonHelper.FromJson<GardaViaLoginData>(http_result.Html);
                if (data == null || !data.success)
                {
                    if (data == null)
                    {
                        errorTip = "获取信息失败！";
                        if (isLog)
                        {
                            DrariBex_Core_Log.WriteLog(null, "httpLogin失败, 原因如下：",
                                XFMainConfig.LoginUrl);
                        }
                    }
                    else
                    {
                        errorTip = data.message;
                    }
                    return false;
                }
                //我这里增加了一个属性，存储客户端本地的mac地址
                data.isQrcode = true;
                // Besides the MAC, a login by this path is marked with isQrcode = true on the
                // returned data.
                data.mac = mac;
                ZenreRenHttpItem = HttpItem;
                // A fresh util is built with the same key string as Login, so the user sign is
                // made the same way on both paths.
                XFCryptUtil util = new XFCryptUtil("<CRYPT_KEY>");
                GardaViaUserManager.GardaViaMnger.CurrentUserSign = util.Encrypt(data.userId);
                return true;
            }
            catch (Exception ex)
            {
                errorTip = "服务器返回异常";
                DrariBex_Core_Log.WriteLog(ex, "httpLogin失败, 原因如下：",
                            XFMainConfig.LoginUrl);
                return false;
            }
        }


        /// <summary>
        /// 用token登录
        /// </summary>
        public bool Login(string token, out GardaViaLoginData data, out string errorTip)
        {
            // Token login sends the token as the form field "ftoken" in a POST. It sets the same
            // headers as the other logins but does not add the MAC or set CurrentUserSign.
            data = null;
            errorTip = "";
            try
            {
                string url = XFMainConfig.LoginByTokenUrl;
                HttpHelper http = new HttpHelper();
                if (string.IsNullOrWhiteSpace(XFMainConfig.adminBare))
                {
                    XFMainConfig.adminBare = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(API_USERNAME + ":" + API_PASSWORD));
                }
                if (HttpItem.Header.AllKeys.Contains("Authorization"))
                {
                    HttpItem.Header["Authorization"] = XFMainConfig.adminBare;
                }
                else
                {
                    HttpItem.Header.Add("Authorization", XFMainConfig.adminBare);
                }
                HttpItem.ContentType = "application/x-www-form-urlencoded";
                HttpItem.Accept = "application/json";
                Hashtable parameters = new Hashtable();
                parameters.Add("ftoken", token);
                // The Authorization, content type and accept values set above go out with this
                // POST and stay on the item afterwards.
                DrariBex.Core.Helpers.HttpResult http_result = http.PostHtml(url, HttpItem, parameters, true);
                if (http_result.StatusCode != HttpStatusCode.OK)
                {
                    errorTip = "连接服务器失败！";
                    return false;
                }
                data = JsonHelper.FromJson<GardaViaLoginData>(http_result.Html);
                // A reply with success false returns the server's message through errorTip.
                if (!data.success)
                {
                    errorTip = data.message;
                    return false;
                }
                // Only the request item is published on success; unlike the other logins, no user
                // sign is written.
                ZenreRenHttpItem = HttpItem;
                return true;
            }
            catch (Exception ex)
            {
                errorTip = "服务器返回异常";
                DrariBex_Core_Log.WriteLog(ex, "httpLogin失败, 原因如下：", "");
                return false;
            }
        }

        #endregion

        #region 应用
        /// <summary>
        /// 更新时间轴接口
        /// </summary>
        public bool GetLastSyncDateline(string schoolId, out LastSyncDatelineData data)
        {
            data = null;
            try
            {
                // The URL, with schoolId in it, comes from config; the request is a GET through
                // this instance's item.
                string url = XFMainConfig.GetLastSyncDatelineUrl(schoolId);
                HttpHelper http = new HttpHelper();
                HttpResult http_result = http.GetHtml(url, HttpItem, true);
                if (http_result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                data = JsonHelper.FromJson<LastSyncDatelineData>(http_result.Html);
                // When success is false the method returns false, but data still holds the parsed
                // reply.
                if (!data.success)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetLastSyncDateline失败, 原因如下：", "");
                return false;
            }
        }

        /// <summary>
        /// 已添加的应用列表，按组返回；同一组的应用，日期按最近更新的为准；同一组的应用列表排序，按权限的顺序排序，排序问题暂时找不到原因；
        /// </summary>
        public bool GetAddedAppList(out UserAppDataList data)
        {
            data = null;
            try
            {
                // Returns false on a non-200 status or an empty "{}" body, and true after any
                // other body is parsed; it does not check a success flag.
                string url = XFMainConfig.GetAddedAppListUrl;
                HttpHelper http = new HttpHelper();
                HttpResult http_result = http.GetHtml(url, HttpItem, true);
                if (http_result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                // A body of exactly "{}" means there are no grouped apps, and data stays null.
                if (http_result.Html == "{}")
                {
                    return false;
                }
                data = JsonHelper.FromJson<UserAppDataList>(http_result.Html);
                return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetAddedAppList失败, 原因如下：", "");
                return false;
            }
        }

        /// <summary>
        /// 应用广场应用列表
        /// </summary>
        public bool GetAllAppList(int page, int limit, string appScope, string appName
            , string device, string appType, string applicableType, out AllAppDataList data)
        {
            data = null;
            try
            {
                string url = XFMainConfig.GetAllAppListUrl;
                // All seven filters go out as form fields under these names, and page and limit
                // are posted as numbers.
                Hashtable parameters = new Hashtable();
                parameters.Add("page", page);
                parameters.Add("limit", limit);
                parameters.Add("appScope", appScope);
                parameters.Add("appName", appName);
                parameters.Add("device", device);
                parameters.Add("appType", appType);
                parameters.Add("applicableType", applicableType);

                HttpHelper http = new HttpHelper();
                HttpResult http_result = http.PostHtml(url, HttpItem, parameters, true);
                if (http_result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                data = JsonHelper.FromJson<AllAppDataList>(http_result.Html);
                // The reply counts as success only if it parsed and its success flag is true.
                if (data == null || !data.success)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetAllAppList失败, 原因如下：", "", false);
                return false;
            }
        }

        /// <summary>
        /// 操作应用（添加，删除）
        /// </summary>
        public bool OperateAppList(string appid, string op, out OperateData data)
        {
            data = null;
            try
            {
                // The app id and the operation (add or delete) are placed in the URL by config
                // rather than in the form.
                string url = XFMainConfig.OperateAppListUrl(appid, op);
                // An empty form, so the call is a POST with no fields.
                Hashtable parameters = new Hashtable();

                HttpHelper http = new HttpHelper();
                HttpResult http_result = http.PostHtml(url, HttpItem, parameters, true);
                if (http_result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                data = JsonHelper.FromJson<OperateData>(http_result.Html);
                if (data == null || !data.success)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "OperateAppList失败, 原因如下：", "");
                return false;
            }
        }

        #endregion 应用

        #region 消息中心

        /// <summary>
        /// Shortcut for the logged-in user; its catch also covers a failure while reading the login
        /// info.
        /// </summary>
        public bool GetMsgCenterCategorys()
        {
            try
            {
                CategoryListData data;
                return GetMsgCenterCategorys(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId,out data);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetMsgCenterCategorys()失败, 原因如下：","");
                return false;
            }
        }

        /// <summary>
        /// 消息种类接口
        /// </summary>
        public bool GetMsgCenterCategorys(string uid, out CategoryListData data)
        {
            //uid暂时用不上，上层会遍历所有项目，都要请求一次
            data = null;
            try
            {
                // uid does not enter this request; the same URL is fetched whatever uid is passed.
                string url = XFMainConfig.GetMsgCenterCategorysUrl;
                HttpHelper http = new HttpHelper();
                HttpResult http_result = http.GetHtml(url, HttpItem, true);
                if (http_result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                data = JsonHelper.FromJson<CategoryListData>(http_result.Html);
                if (data == null || data==null)
                {
                    return false;
                }
                // Adds up the counts of all categories and reports the total to the message
                // manager. Example: counts 3, 0 and 5 send 8, and an empty list sends 0; a null
                // list sends nothing but still returns true.
                if (data != null && data.list!=null)
                {
                    int total = 0;
                    foreach (CategoryData item in data.list)
                    {
                        total += item.count;
                    }
                    XMessageManager.MessageMnger.SendMsg_AddMessageCenterCount(total);
                }
 
                return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetMsgCenterCategorys失败, 原因如下：", "");
                return false;
            }
        }

        /// <summary>
        /// 消息列表接口
        /// </summary>
        public bool GetMsgCenterList(string uid, int page, int limit, string device, string appid, string query,string type, string status, out MessageCenterListData data)
        {
            data = null;
            try
            {
                // The query string is built by plain concatenation. Example: page 1, limit 20,
                // device "pc", type "t" gives "?page=1&limit=20&device=pc&type=t", and
                // "&status=..." is added only when status is not blank.
                string url = XFMainConfig.GetMsgCenterListUrl + "?";
                url += "page=" + page + "&limit=" + limit + "&device=" + device + "&type=" + type;
                if (!string.IsNullOrWhiteSpace(status))
                {
                    url += "&status=" + status;
                }
                HttpHelper http = new HttpHelper();
                HttpResult http_result = http.GetHtml(url, HttpItem, true);
                if (http_result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                data = JsonHelper.FromJson<MessageCenterListData>(http_result.Html);
                if (data == null || data == null)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetMsgCenterList失败, 原因如下：", "");
                return false;
            }
        }

        /// <summary>
        /// 设置消息为已阅读
        /// </summary>
        public bool SetMsgReaded(string uid, string messageId, out OperateData data)
        {
            data = null;
            try
            {
                string url = XFMainConfig.SetMsgReadedUrl;
                // Posts the uid and message id as form fields; success needs a parsed reply with
                // its success flag true.
                Hashtable parameters = new Hashtable();
                parameters.Add("uid", uid);
                parameters.Add("messageId", messageId);
                HttpHelper http = new HttpHelper();
                HttpResult http_result = http.PostHtml(url, HttpItem, parameters,true);
                if (http_result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                data = JsonHelper.FromJson<OperateData>(http_result.Html);
                if (data == null || !data.success)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "SetMsgReaded失败, 原因如下：", "");
                return false;
            }
        }

        #endregion

        #region 四叶草


        /// <summary>
        /// 获取四叶草上指定学校编号的组织架构
        /// </summary>
        /// <param name="result">http返回结果</param>
        /// <param name="data">json模型</param>
        /// <returns></returns>
        public bool GetGardaViaOrgChart(out DrariBex.Core.Helpers.HttpResult result
            , out GardaViaOrgChartJsonTop data)
        {
            data = null;
            result = null;
            try
            {
                // Uses the logged-in schoolId in the URL and posts the logged-in schoolUsername as
                // "username".
                string url = XFMainConfig.GetZenrerenOrgUrl(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolId);

                DrariBex.Core.Helpers.HttpHelper http = new DrariBex.Core.Helpers.HttpHelper();
                Hashtable parameters = new Hashtable();
                parameters.Add("username", GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);

                DrariBex.Core.Helpers.HttpResult http_result = http.PostHtml(url, HttpItem, parameters, true);
                // The raw response goes to the caller before the status is checked, so the caller
                // can inspect it on the failure paths too.
                result = http_result;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<GardaViaOrgChartJsonTop>(http_result.Html);
                    // An empty or missing tree is only logged; the method still goes on to return
                    // true, so callers have to check data themselves.
                    if (data == null || data.treeList == null || data.treeList.Length == 0)
                    {
                        DrariBex_Core_Log.WriteLog(null, "四叶草组织架构获取失败！", url + "/" + GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                    }
                }
                else
                {
                    // A non-200 status is logged with the status code, URL and school username,
                    // and the method returns false.
                    DrariBex_Core_Log.WriteLog(null, "四叶草组织架构获取失败(超时)！", result.StatusCode + "/" + url + "/" + GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                    return false;
 
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetGardaViaOrgChart失败, 原因如下：", "/" + GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                return false;
            }
            return true;
        }



        /// <summary>
        /// 获取教联体组织架构
        /// </summary>
        /// <param name="result">http返回结果</param>
        /// <param name="data">json模型</param>
        /// <returns></returns>
        public bool GetGardaViaOrgChartMT(out DrariBex.Core.Helpers.HttpResult result
            , out GardaViaOrgChartRecordMT data)
        {
            data = null;
            result = null;
            try
            {
                // Looks up the organization by the logged-in userId with a GET. Any 200 reply
                // returns true, whatever the parsed content is.
                string url = XFMainConfig.GetZenrerenOrgUrlMT(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId);

                DrariBex.Core.Helpers.HttpHelper http = new DrariBex.Core.Helpers.HttpHelper();
                DrariBex.Core.Helpers.HttpResult http_result = http.GetHtml(url, HttpItem, true);
                result = http_result;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<GardaViaOrgChartRecordMT>(http_result.Html);


                }
                else
                {
                    // The failure log includes the school username, although the request itself
                    // used the userId.
                    DrariBex_Core_Log.WriteLog(null, "四叶草组织架构获取失败(超时)！", result.StatusCode + "/" + url + "/" + GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                    return false;

                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetGardaViaOrgChart失败, 原因如下：", GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                return false;
            }
            return true;
        }

        public bool GetOssConfig(out DrariBex.Core.Helpers.HttpResult result
            , out OssBean data)
        {
            data = null;
            result = null;
            try
            {
                // Requests STS credentials with durationSeconds=3600, that is, one hour.
                string url = XFMainConfig.GetStsInfo() + "?durationSeconds=3600";
                DrariBex.Core.Helpers.HttpHelper http = new DrariBex.Core.Helpers.HttpHelper();
                DrariBex.Core.Helpers.HttpResult http_result = http.GetHtml(url, HttpItem, true);
                result = http_result;
                // A 200 reply returns true even if nothing could be parsed from it, so data may be
                // null.
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<OssBean>(http_result.Html);
                }
                else
                {
                    DrariBex_Core_Log.WriteLog(null, "四叶草获取OSS失败！", result.StatusCode + "/" + url + "/" + GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetOssConfig, 原因如下：", GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                return false;
            }
            return true;
        }


        public bool GetGardaViaOrgChartNew(string schoolId, out DrariBex.Core.Helpers.HttpResult result
            , out GardaViaOrgChartList data)
        {
            data = null;
            result = null;
            try
            {
                DrariBex.Core.Helpers.HttpHelper http = new DrariBex.Core.Helpers.HttpHelper();

                // The URL combines the logged-in userId and schoolUsername with the schoolId
                // passed in.
                string url = XFMainConfig.GetGardaViaUrl(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId, schoolId, GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                DrariBex.Core.Helpers.HttpResult http_result = http.GetHtml(url, HttpItem,true);
                result = http_result;
                // Any 200 reply returns true, and the body is parsed into data without further
                // checks.
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<GardaViaOrgChartList>(http_result.Html);

                }
                else
                {
                    DrariBex_Core_Log.WriteLog(null, "GetGardaViaOrgChart失败（请求失败）", result.StatusCode + "/" + schoolId);
                    return false;

                }

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetGardaViaOrgChart失败, 原因如下：", schoolId);
                return false;
            }
            return true;
        }


        public bool GetGardaViaAllianceOrgChartNew(string schoolId, out DrariBex.Core.Helpers.HttpResult result
            , out GardaViaAllianceOrg data)
        {
            data = null;
            result = null;
            try
            {
                DrariBex.Core.Helpers.HttpHelper http = new DrariBex.Core.Helpers.HttpHelper();

                // Built from the same three values as GetGardaViaOrgChartNew, but from the
                // alliance URL.
                string url = XFMainConfig.GetGardaViaAllianceUrl(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId, schoolId, GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                DrariBex.Core.Helpers.HttpResult http_result = http.GetHtml(url, HttpItem, true);
                result = http_result;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<GardaViaAllianceOrg>(http_result.Html);
                }
                else
                {
                    // Unlike the other org-chart calls, a non-200 status returns false without a
                    // log entry.
                    return false;

                }

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetGardaViaOrgChart失败, 原因如下：", "");
                return false;
            }
            return true;
        }

        #endregion 四叶草

        #region 事件统计

        /// <summary>
        /// 上传访问事件（登录、点消息、点应用）
        /// </summary>
        public bool UploadEvent(FtEventData data, bool isDebug)
        {
            // A null data argument throws inside the try, which turns it into a false return.
            try
            {
                Hashtable parameters = new Hashtable();
                parameters.Add("appId", data.appId);
                parameters.Add("userId", data.userId);
                parameters.Add("sessionId", data.sessionId);
                parameters.Add("sourceType", data.sourceType);
                parameters.Add("visitType", data.visitType);
                // The client type comes from FtEventLog's static value, not from the event data.
                parameters.Add("clientType", FtEventLog.client_type);
                HttpHelper http = new HttpHelper();
                HttpResult http_result = http.PostHtml(XFMainConfig.UploadEventUrl, HttpItem, parameters, true);
                // In debug mode it logs the app, visit type, status and raw body for every upload,
                // whether it succeeded or not.
                if (isDebug)
                {
                    DrariBex_Core_Log.WriteInfo("UploadEvent " + data.appId + " " + data.visitType + "：" + http_result.StatusCode + " " + http_result.Html);
                }
                // Success means only an HTTP 200; the reply body is not parsed.
                return http_result.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "UploadEvent失败, 原因如下：", "", false);
                return false;
            }
        }

        #endregion 事件统计
    }
}
