/*
 * Calls the campus server over HTTP for login, contact lists, school search, update checks and
 * signature changes. Each instance works on a Clone() of the given HttpItem, or of the shared
 * HttpHelper.httpItem when none is given. A successful login stores the parsed HttpUserInfo in two
 * user managers and copies its token, openId and appId into ObnezaURLConfig. It also puts the
 * response cookie on the item and publishes that item as HttpHelper.httpItem, so later requests
 * carry that cookie. The query methods reuse the instance's item and parse JSON bodies; they log
 * any exception and return false instead of throwing.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using DrariBex.Core.Helpers;
using DrariBex.Core.Data;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using DrariBex.Core.Config;
using System.Web.Script.Serialization;
using DrariBex.Core.Obneza;

namespace DrariBex.Core.Proxy
{
    public class HttpDrariBexLoginProxy
    {
        /// <summary>
        /// The query methods set ResultType on this item, and the setting stays in place for later
        /// calls on the same instance.
        /// </summary>
        private HttpItem _httpitem;
        public HttpItem HttpItem
        {
            get
            {
                return this._httpitem;
            }
        }

        /// <summary>
        /// A null argument falls back to the shared HttpHelper.httpItem, which a successful login
        /// replaces.
        /// </summary>
        public HttpDrariBexLoginProxy(HttpItem httpitem)
        {
            if (httpitem != null)
            {
                this._httpitem = httpitem.Clone() as HttpItem;
            }
            else
            {
                this._httpitem = HttpHelper.httpItem.Clone() as HttpItem;
            }
        }

        /// <summary>
        /// Returns false on a non-OK status, a false login flag or any exception. result holds the
        /// server response whenever the POST itself returned.
        /// </summary>
        public bool Login(string UserName, string Password, out HttpResult result)
        {
            result = null;
            try
            {
                Hashtable postdatahash = new Hashtable();
                postdatahash.Add("username", UserName);
                postdatahash.Add("password", Password);
                // The extra versionIdentifier field is posted only for these two SchoolNo values.
                if(CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "cyjxt" || CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "szjxt")
                {
                    postdatahash.Add("versionIdentifier", CustomizationReourses.SettingsFactory.CurrentSettings.AppSign);
                }
                HttpHelper loginHttp = new HttpHelper();
                result = loginHttp.PostHtml(MainConstantConfig.ECAMPUS_LOGINPATH, _httpitem, postdatahash);
                if (result.StatusCode != System.Net.HttpStatusCode.OK)
                    return false;

                XmlSerializer serializer = new XmlSerializer(typeof(HttpUserInfo));
                MemoryStream stream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(result.Html));
                // DTDs are ignored and no resolver is set, so the reader does not load any
                // external resource while parsing the response.
                XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null });
                // The parsed info replaces the shared LoginInfo before the login flag is checked,
                // so a rejected login still overwrites it, unlike in LoginForGetAccessToken.
                GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo = (HttpUserInfo)serializer.Deserialize(reader);
                DrariBexUserManager.Instence.LoginInfo = GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo;
                if (!GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.login)
                    return false;
                ObnezaURLConfig.Access_Token = GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.accessToken;
                ObnezaURLConfig.OpenId = GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.openId;
                ObnezaURLConfig.Appkey = GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.appId;

                // The cookie is placed on the instance item before that item becomes the shared
                // default, so later default-built proxies send it.
                _httpitem.Cookie = result.Cookie;

                HttpHelper.httpItem = _httpitem;
                // The password is attached only after success, on the object both user managers
                // now reference.
                GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.password = Password;
                return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("httpLogin登陆失败, 原因如下：" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Same request as Login, but the managers and ObnezaURLConfig are updated only when the
        /// login flag is true, so a rejected attempt leaves the current session info in place.
        /// </summary>
        public bool LoginForGetAccessToken(string UserName, string Password, out HttpResult result)
        {
            result = null;
            try
            {
                Hashtable postdatahash = new Hashtable();
                postdatahash.Add("username", UserName);
                postdatahash.Add("password", Password);
                if (CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "cyjxt" || CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "szjxt")
                {
                    postdatahash.Add("versionIdentifier", CustomizationReourses.SettingsFactory.CurrentSettings.AppSign);
                }
                HttpHelper loginHttp = new HttpHelper();
                result = loginHttp.PostHtml(MainConstantConfig.ECAMPUS_LOGINPATH, _httpitem, postdatahash);
                if (result.StatusCode != System.Net.HttpStatusCode.OK)
                    return false;

                XmlSerializer serializer = new XmlSerializer(typeof(HttpUserInfo));
                MemoryStream stream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(result.Html));
                XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null });
                HttpUserInfo info = (HttpUserInfo)serializer.Deserialize(reader);
                if (!info.login)
                    return false;

                GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo = info;
                DrariBexUserManager.Instence.LoginInfo = info;
                ObnezaURLConfig.Access_Token = GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.accessToken;
                ObnezaURLConfig.OpenId = GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.openId;
                ObnezaURLConfig.Appkey = GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.appId;

                _httpitem.Cookie = result.Cookie;

                HttpHelper.httpItem = _httpitem;
                GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.password = Password;
                return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("httpLogin登陆失败, 原因如下：" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// No status check is made here, so any body is deserialized, and a body that does not
        /// parse ends in the catch block.
        /// </summary>
        public bool GetFriendList(out OrgChartJson Json, out HttpResult result)
        {
            Json = null;
            result = null;
            try
            {
                _httpitem.ResultType = ResultType.String;
                string path = null;
                path = MainConstantConfig.Get_Dictrictlevel_OrgChart_URL;
                HttpHelper http = new HttpHelper();
                HttpResult httpresult = http.GetHtml(path, _httpitem);
                result = httpresult;
                JavaScriptSerializer serilizer = new JavaScriptSerializer();
                // Raised to the maximum so that large organisation charts are not rejected for
                // length.
                serilizer.MaxJsonLength = Int32.MaxValue;
                Json = serilizer.Deserialize<OrgChartJson>(httpresult.Html);
                // OrgChartInfo is replaced even with null, while TeacherFriends changes only when
                // a Friend list is present.
                DrariBexUserManager.Instence.OrgChartInfo = Json;
                if (Json != null && Json.Friend != null)
                {
                    DrariBexUserManager.Instence.TeacherFriends = Json.Friend.ToList();
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetFriendList方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// 修改个性签名
        /// </summary>
        /// <param name="userSign"></param>
        public void ChangeUserSign(string userSign)
        {
            // The local signature changes before the userId check, so it is updated even when no
            // request is sent; the server's reply is not inspected.
            string path = MainConstantConfig.SERVER_CONTEXTPATH + @"/pad/updateUserSign.do";
            DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.userSign = userSign;
            Hashtable hash = new Hashtable();
            hash.Add("userId", DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.userId);
            hash.Add("userSign", userSign);
            if (DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.userId == null)
            {
                return;
            }
            HttpHelper http = new HttpHelper();
            HttpResult result = http.PostHtml(path, _httpitem, hash);
        }
        /// <summary>
        /// A blank or whitespace query returns false without any request, e.g. a query of "  "
        /// posts nothing.
        /// </summary>
        public bool GetCommonSchoolList(string strSearchtxt, int ipage, int iLimit, out SchoolSearchResult schoolresult)
        {
            HttpResult result = null;
            schoolresult = null;
            try
            {
                _httpitem.ResultType = ResultType.String;
                string path = MainConstantConfig.GET_COMMON_SCHOOLLIST_URL;
                Hashtable hash = new Hashtable();
                if (string.IsNullOrWhiteSpace(strSearchtxt))
                {
                    return false;
                }
                hash.Add("query", strSearchtxt);
                // Page and limit travel as decimal strings, e.g. page 2 and limit 20 post "2" and
                // "20".
                hash.Add("page", ipage.ToString());
                hash.Add("limit", iLimit.ToString());
                HttpHelper http = new HttpHelper();
                HttpResult httpresult = http.PostHtml(path, _httpitem, hash);
                JavaScriptSerializer serilizer = new JavaScriptSerializer();
                // The body is parsed before the status check, so schoolresult may hold data even
                // when the method returns false.
                schoolresult = serilizer.Deserialize<SchoolSearchResult>(httpresult.Html);
                result = httpresult;
                if (result.StatusCode != System.Net.HttpStatusCode.OK)
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetSchoolList方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }

        public bool GetCommonUpdateFlag(string strClientVersion, string strServerIP, string strSchoolId, out bool bUpdate,out bool bforce,out string strUpdateUrl,out string strVersion,out string strInfo)
        {
            bUpdate = false;
            bforce = false;
            strUpdateUrl = null;
            strVersion = null;
            strInfo = null;
            try
            {
                string path = MainConstantConfig.GET_COMMON_UPDATEFLAG_URL;
                // Values are inserted as given, e.g. "V", "H" and "S" produce
                // "version=V&client=draribex&domain=H&type=windows&schoolid=S".
                string data = string.Format("version={0}&client={1}&domain={2}&type={3}&schoolid={4}", strClientVersion, "draribex", strServerIP, "windows",strSchoolId);
                _httpitem.ResultType = ResultType.String;
                HttpHelper http = new HttpHelper();
                HttpResult httpresult = http.GetHtml(path + "?" + data, _httpitem);
                JavaScriptSerializer serilizer = new JavaScriptSerializer();
                var list = serilizer.Deserialize<CommonUpdateRecord>(httpresult.Html);
                // A body that parses to null leaves every out value at its default and still
                // returns true.
                if (list != null)
                {
                    bUpdate = list.upgrade;
                    bforce = list.force;
                    strUpdateUrl = list.url;
                    strVersion = list.version;
                    strInfo = list.info;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetUpdateFlag方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true with parsed records only on an OK status; any other status returns false
        /// with records null.
        /// </summary>
        public bool GetDepartmentAndTeacherList(out TeacherAndFriendRecord[] records)
        {
            records = null;
            try
            {
                _httpitem.ResultType = ResultType.String;
                string path = MainConstantConfig.GetDepartmentAndTeacher;
                HttpHelper http = new HttpHelper();
                HttpResult result = http.GetHtml(path, _httpitem);
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    JavaScriptSerializer serilizer = new JavaScriptSerializer();
                    serilizer.MaxJsonLength = Int32.MaxValue;
                    records = serilizer.Deserialize<TeacherAndFriendRecord[]>(result.Html);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetDepartmentAndTeacherList方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same flow as GetDepartmentAndTeacherList against the address-list URL. Unlike the other
        /// GetFriendList overload, it does not update DrariBexUserManager.
        /// </summary>
        public bool GetFriendList(out TeacherAndFriendRecord[] records)
        {
            records = null;
            try
            {
                _httpitem.ResultType = ResultType.String;
                string path = MainConstantConfig.getAddresslist;
                HttpHelper http = new HttpHelper();
                HttpResult result = http.GetHtml(path, _httpitem);
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    JavaScriptSerializer serilizer = new JavaScriptSerializer();
                    serilizer.MaxJsonLength = Int32.MaxValue;
                    records = serilizer.Deserialize<TeacherAndFriendRecord[]>(result.Html);
                }
                else
                    return false;

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetFriendList方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
    }
}
