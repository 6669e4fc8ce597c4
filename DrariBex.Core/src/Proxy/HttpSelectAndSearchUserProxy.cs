/*
 * Looks up users, schools and a school's department tree over HTTP through HttpHelper, parsing the
 * JSON replies into UserRecord arrays or School_Org_UserRecord objects. Each instance clones an
 * HttpItem once in its constructor and reuses that copy for every call. Each method sets its out
 * value from the parsed body before checking the status, and returns true only for 200 OK. So a
 * caller can receive parsed data together with false, and any exception is logged and returns
 * false.
 */
using DrariBex.Core.SelectAndSearchUser;
using DrariBex.Core.Helpers;
using DrariBex.Core.Config;
using System.Collections;
using System.Windows;
using System.Net;
using System.Web.Script.Serialization;
using System;


namespace DrariBex.Core.Proxy
{
    public class HttpSelectAndSearchUserProxy
    {
        HttpItem _httpitem;

        /// <summary>
        /// Clones the passed item, or the shared HttpHelper.httpItem when null, so this instance's
        /// ResultType setting stays private to it.
        /// </summary>
        public HttpSelectAndSearchUserProxy(HttpItem httpitem)
        {
            if (httpitem != null)
            {
                _httpitem = httpitem.Clone() as HttpItem;
            }
            else
            {
                _httpitem = HttpHelper.httpItem.Clone() as HttpItem;
            }
        }

        /// <summary>
        /// 搜索用户
        /// </summary>
        /// <param name="strSerachtxt"></param>
        /// <returns></returns>
        public bool SearchUser(string strSearchtxt, string strSchoolId, out UserRecord[] records)
        {
            records = null;
            HttpResult hr = null;
            try
            {
                Hashtable postValue = new Hashtable();
                postValue.Add("name", strSearchtxt);
                // Added only when not blank, so a search without a school sends just name.
                if (!string.IsNullOrWhiteSpace(strSchoolId))
                {
                    postValue.Add("schoolId", strSchoolId);
                }
                // Sets string results on this instance's copy; the setting stays in place for
                // later calls on the same instance.
                _httpitem.ResultType = ResultType.String;

                HttpHelper HttpHelper = new HttpHelper();

                HttpResult Rlt = HttpHelper.PostHtml(SelectedAndSearchUserURLConfig.SearchUserURL, _httpitem, postValue);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // Deserialization runs before the status check. A body that is not valid JSON
                // throws, and the catch returns false with records still null.
                records = serializer.Deserialize<UserRecord[]>(Rlt.Html);
                hr = Rlt;
                // The return value reflects only the HTTP status, not whether records is null or
                // empty.
                if (hr.StatusCode == HttpStatusCode.OK)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("SearchUser方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 获取单位或院系下的所有用户
        /// </summary>
        /// <param name="strOrgId"></param>
        /// <returns></returns>
        public bool GetUsersFromOrg(string strSchoolId, string strOrgId, out UserRecord[] records)
        {
            records = null;
            HttpResult hr = null;
            try
            {
                Hashtable postValue = new Hashtable();
                // Sends schoolId and deptId, without name, to the same SearchUserURL that
                // SearchUser uses; both keys are added even when null.
                postValue.Add("schoolId", strSchoolId);
                postValue.Add("deptId", strOrgId);
                _httpitem.ResultType = ResultType.String;

                HttpHelper HttpHelper = new HttpHelper();
                HttpResult Rlt = HttpHelper.PostHtml(SelectedAndSearchUserURLConfig.SearchUserURL, _httpitem, postValue);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                records = serializer.Deserialize<UserRecord[]>(Rlt.Html);
                hr = Rlt;
                if (hr.StatusCode == HttpStatusCode.OK)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("SearchUser方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 获取学校列表
        /// </summary>
        /// <param name="strOrgId"></param>
        /// <returns></returns>
        public bool GetAllSchoolList(out School_Org_UserRecord schoollist)
        {
            schoollist = null;
            HttpResult hr = null;
            try
            {
                // Uses GET with no form fields and sets no ResultType, so it relies on whatever
                // this instance's HttpItem already holds.
                HttpResult Rlt = new HttpHelper().GetHtml(SelectedAndSearchUserURLConfig.GetAllSchoolListURL, _httpitem);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                schoollist = serializer.Deserialize<School_Org_UserRecord>(Rlt.Html);
                hr = Rlt;
                if (hr.StatusCode == HttpStatusCode.OK)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetAllSchoolList方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 获取单位院系树
        /// </summary>
        /// <param name="strSchoolId"></param>
        /// <param name="curSchool"></param>
        /// <returns></returns>
        public bool GetSchoolOrgTree(string strSchoolId, out School_Org_UserRecord curSchool)
        {
            curSchool = null;
            HttpResult hr = null;
            try
            {
                Hashtable postValue = new Hashtable();
                // schoolId is the only field; the reply for that school is parsed into one
                // School_Org_UserRecord.
                postValue.Add("schoolId", strSchoolId);
                _httpitem.ResultType = ResultType.String;

                HttpHelper HttpHelper = new HttpHelper();
                HttpResult Rlt = HttpHelper.PostHtml(SelectedAndSearchUserURLConfig.GetSchoolOrgTreeURL, _httpitem, postValue);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                curSchool = serializer.Deserialize<School_Org_UserRecord>(Rlt.Html);
                hr = Rlt;
                if (hr.StatusCode == HttpStatusCode.OK)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetSchoolOrgTree方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
        }
    }
}
