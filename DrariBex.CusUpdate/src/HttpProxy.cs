/*
 * Wraps two update-check requests and turns their JSON replies into plain out values. Each
 * HttpProxy holds its own clone of the request settings, taken either from the shared HttpHelper
 * defaults or from a caller's HttpItem, so setting ResultType does not change the original. Each
 * query returns false only when an exception is caught and logged. A true return with bUpdate
 * false means no update was offered or the reply was empty.
 */
using System;
using DrariBex.CusUpdate.Helpers;
using System.Web.Script.Serialization;
using System.Collections;


namespace DrariBex.CusUpdate
{
    public class HttpProxy
    {

        private HttpItem _httpitem;

        public HttpItem HttpItem
        {
            get { return _httpitem; }
        }

        public HttpProxy(HttpItem httpitem)
        {
            if (httpitem == null)
            {
                _httpitem = HttpHelper.httpItem.Clone() as HttpItem;
            }
            else
            {
                _httpitem = httpitem.Clone() as HttpItem;
            }
        }

        /// <summary>
        /// 通用方式获取更新标识
        /// </summary>
        public bool GetCommonUpdateFlag(string strCheckVersionUrl, string strClientVersion, string strServerIP, 
            string strSchoolId, out bool bUpdate, out bool bforce, out string strUpdateUrl,out string strVersion, out string strInfo)
        {
            
            bUpdate = false;
            bforce = false;
            strUpdateUrl = null;
            strVersion = null;
            strInfo = null;
            try
            {
                Hashtable dict = new Hashtable();
                dict.Add("version", strClientVersion);
                dict.Add("client", "draribex");
                dict.Add("domain", strServerIP);
                dict.Add("type", "windows");
                dict.Add("schoolId", strSchoolId);
                // Values are inserted without escaping; e.g. version 1.2, host srv1 and school 7
                // give version=1.2&client=draribex&domain=srv1&type=windows&schoolid=7.
                string url = string.Format("version={0}&client={1}&domain={2}&type={3}&schoolid={4}",
                    strClientVersion, "draribex", strServerIP, "windows", strSchoolId);

                _httpitem.ResultType = ResultType.String;
                HttpHelper http = new HttpHelper();
                string strURl = strCheckVersionUrl + "?" + url;
                HttpResult Result = http.GetHtml(strURl, _httpitem);
                JavaScriptSerializer jss = new JavaScriptSerializer();
                // A reply that deserializes to null leaves every out value at its default, and the
                // method still returns true.
                CommonUpdateRecord record = jss.Deserialize<CommonUpdateRecord>(Result.Html);
                if (record != null)
                {
                    bUpdate = record.upgrade;
                    bforce = record.force;
                    strUpdateUrl = record.url;
                    strVersion = record.version;
                    strInfo = record.info;
                }
            }
            catch (Exception ex)
            {
                CusUpdate_Log.WriteLog("GetUpdateFlag方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// 按版本比较方式获取更新标识
        /// </summary>
        public bool GetZenrerenUpdateFlag(string strCheckVersionUrl, string strClientVersion,
           out bool bUpdate, out bool bforce, out string strUpdateUrl, out string strVersion, out string strInfo)
        {

            bUpdate = false;
            bforce = false;
            strUpdateUrl = null;
            strVersion = null;
            strInfo = null;
            try
            {
                _httpitem.ResultType = ResultType.String;
                HttpHelper http = new HttpHelper();
                string strURl = strCheckVersionUrl;
                HttpResult Result = http.GetHtml(strURl, _httpitem);
                JavaScriptSerializer jss = new JavaScriptSerializer();
                // An empty or whitespace reply counts as a successful check with no update.
                if (string.IsNullOrWhiteSpace(Result.Html))
                {
                    bUpdate = false;
                    return true;
                }
                ZenrerenUpdateRecord record = jss.Deserialize<ZenrerenUpdateRecord>(Result.Html);
                if (record != null)
                {
                    
                    bforce = record.force;
                    strUpdateUrl = record.url;
                    strVersion = record.version;
                    strInfo = record.info;

                    // Only the version comparison decides the update; the reply's other fields are
                    // copied as they are.
                    bUpdate = CompareVersion(strClientVersion, record.version);
                }
            }
            catch (Exception ex)
            {
                CusUpdate_Log.WriteLog("GetZenrerenUpdateFlag方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }


        /// <summary>
        /// True only when the server version is greater than the local one; equal versions and any
        /// exception give false.
        /// </summary>
        private bool CompareVersion(string localVersion, string serverVersion)
        {
            try
            {
                // Line breaks are removed before parsing. A null server version throws here, and
                // the catch turns that into false.
                string server = serverVersion.Replace(Environment.NewLine, "");
                Version sv, lv;
                // When both strings parse as Version they compare numerically, so 1.10.0 is newer
                // than 1.9.0. Otherwise a culture-sensitive string comparison is used, in which
                // "1.10" sorts before "1.9".
                int num = (Version.TryParse(server, out sv) && Version.TryParse(localVersion, out lv))
                    ? sv.CompareTo(lv) : string.Compare(server, localVersion);
                if (num > 0)
                {
                    return true;
                }
                if (num < 0)
                {
                    return false;
                }
            
            }
            catch (Exception ex)
            {
                CusUpdate_Log.WriteLog(ex.ToString());
                return false;
            }
            return false;
        }

    }
}
