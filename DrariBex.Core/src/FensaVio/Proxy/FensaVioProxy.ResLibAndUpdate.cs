/*
 * Wraps HTTP calls for resource-library folder operations, update checks, login key retrieval,
 * QR-code polling, identity and school-setting lookups, and file downloads. Most public methods
 * build a Hashtable of form fields or a URL from XFMainConfig and send it through a new HttpHelper
 * using HttpItem. They deserialize the JSON reply, report the outcome as a bool and hand data back
 * through out parameters, and each one logs exceptions and returns false instead of rethrowing.
 * Because several methods mutate HttpItem, such as GetLoginKey's headers or the downloads' byte
 * result type, those settings stay in effect for later calls through it.
 */
using System;
using System.Text;
using System.Net;
using System.Web.Script.Serialization;
using System.Collections;
using DrariBex.Core.Helpers;
using DrariBex.Common.Helper;
using DrariBex.Core.Data;
using System.Linq;
using DrariBex.Core.GardaVia;
using System.Windows.Forms;
using DrariBex.Core.FensaVio.Helper;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Config;

namespace DrariBex.Core.FensaVio.Proxy
{
    public partial class FensaVioProxy
    {
        /// <summary>
        /// Static, so one HttpItem instance is shared by every FensaVioProxy and lives as long as
        /// the process.
        /// </summary>
        public static HttpItem NorrolixHttpItem = new HttpItem();

        #region 上传验证

        /// <summary>
        /// Returns true whenever the server answers 200 and the reply parses, even if data.success
        /// is false, so callers must inspect data themselves; the folder methods below check
        /// success instead.
        /// </summary>
        public bool UploadValidate(string strParentId, string strTopFolderId, string fileNames, string folderNames, double totalFileSize, out ResLibValidateResult data)
        {
            data = null;
            try
            {
                Hashtable reqParam = new Hashtable();
                reqParam.Add("parentId", strParentId);
                reqParam.Add("folderId", strTopFolderId);
                // Blank or null names are sent as empty strings, so the fileNames and folderNames
                // keys are always present in the form.
                if (!string.IsNullOrWhiteSpace(fileNames))
                {
                    reqParam.Add("fileNames", fileNames);
                }
                else
                {
                    reqParam.Add("fileNames", "");
                }

                if (!string.IsNullOrWhiteSpace(folderNames))
                {
                    reqParam.Add("folderNames", folderNames);
                }
                else
                {
                    reqParam.Add("folderNames", "");
                }
                reqParam.Add("totalFileSize", totalFileSize);
                DrariBex.Core.Helpers.HttpHelper httpHelper = new Core.Helpers.HttpHelper();
                HttpResult result = httpHelper.PostHtml(XFMainConfig.UploadValidateUrl, HttpItem, reqParam, true);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                // If the body deserializes to null, data stays null while the method still returns
                // true.
                data = result.Html.FromJson<ResLibValidateResult>();
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "UploadValidate方法执行失败, 原因如下：");
                return false;
            }

            return true;
        }
        #endregion

        #region 创建云盘文件夹

        /// <summary>
        /// 创建云盘文件夹
        /// </summary>
        /// <param name="strParentFolderId">父文件夹ID</param>
        public bool CreateReslibFolder(string strParentFolderId, string strTopFolderId, string folderName, out ResLibCreateFolderResult data)
        {
            data = null;
            try
            {
                Hashtable reqParam = new Hashtable();
                // fileFolderId names the parent folder and folderId the top folder; rename and
                // delete send the same two keys.
                reqParam.Add("fileFolderId", strParentFolderId);
                reqParam.Add("folderId", strTopFolderId);
                reqParam.Add("folderName", folderName);

                DrariBex.Core.Helpers.HttpHelper httpHelper = new Core.Helpers.HttpHelper();
                HttpResult result = httpHelper.PostHtml(XFMainConfig.CreateReslibFolderUrl, HttpItem, reqParam, true);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                data = result.Html.FromJson<ResLibCreateFolderResult>();
                // A null data makes this line throw NullReferenceException, which the catch logs
                // and turns into false; when success is false, data still holds the server reply
                // for the caller.
                if (!data.success)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "CreateReslibFolder方法执行失败, 原因如下：");
                return false;
            }

            return true;
        }
        #endregion

        #region 重命名云盘文件夹
        /// <summary>
        /// Here fileFolderId is the folder being renamed, not a parent, and the reply is parsed as
        /// ResLibValidateResult only for its success flag.
        /// </summary>
        public bool ReNameReslibFolder(string strFolderId, string strTopFolderId, string folderName)
        {
            try
            {
                Hashtable reqParam = new Hashtable();
                reqParam.Add("fileFolderId", strFolderId);
                reqParam.Add("folderId", strTopFolderId);
                reqParam.Add("folderName", folderName);

                DrariBex.Core.Helpers.HttpHelper httpHelper = new Core.Helpers.HttpHelper();
                HttpResult result = httpHelper.PostHtml(XFMainConfig.ReNameReslibFolderUrl, HttpItem, reqParam, true);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                ResLibValidateResult r = result.Html.FromJson<ResLibValidateResult>();
                if (!r.success)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "ReNameReslibFolder方法执行失败, 原因如下：");
                return false;
            }

            return true;
        }
        #endregion

        #region 删除云盘文件夹
        public bool DeleteReslibFolder(string strFolderId, string strTopFolderId)
        {
            try
            {
                Hashtable reqParam = new Hashtable();
                reqParam.Add("fileFolderId", strFolderId);
                reqParam.Add("folderId", strTopFolderId);

                DrariBex.Core.Helpers.HttpHelper httpHelper = new Core.Helpers.HttpHelper();
                HttpResult result = httpHelper.PostHtml(XFMainConfig.DeleteReslibFolderUrl, HttpItem, reqParam, true);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // Only HTTP 200 with success true counts as deleted; any other status, a false
                // flag or an exception returns false.
                ResLibValidateResult r = result.Html.FromJson<ResLibValidateResult>();
                if (!r.success)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "CreateReslibFolder方法执行失败, 原因如下：");
                return false;
            }

            return true;
        }
        #endregion

        #region 检查更新

        /// <summary>
        /// The out values start as no update and nulls, so callers see these defaults on failure or
        /// on an empty record.
        /// </summary>
        public bool GetCommonUpdateFlag(string strClientVersion, string strServerIP, string strSchoolId, string client, out bool bUpdate, out bool bforce, out string strUpdateUrl, out string strVersion, out string strInfo)
        {
            bUpdate = false;
            bforce = false;
            strUpdateUrl = null;
            strVersion = null;
            strInfo = null;
            try
            {
                // The platform argument is fixed to "windows", and the builder takes the client
                // before the server IP, unlike this method's parameter order.
                string url = XFMainConfig.GetCommonUpdateFlagUrl(strClientVersion, client, strServerIP, "windows", strSchoolId);

                DrariBex.Core.Helpers.HttpHelper httpHelper = new Core.Helpers.HttpHelper();
                // The HTTP status is not checked: whatever body comes back is parsed, and a null
                // record keeps the defaults while still returning true.
                HttpResult result = httpHelper.GetHtml(url, HttpItem, true);
                CommonUpdateRecord record = result.Html.FromJson<CommonUpdateRecord>();
                if (record != null)
                {
                    // The server decides here whether to upgrade; GetZenrerenUpdateFlag instead
                    // compares versions locally through CompareVersion.
                    bUpdate = record.upgrade;
                    bforce = record.force;
                    strUpdateUrl = record.url;
                    strVersion = record.version;
                    strInfo = record.info;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetCommonUpdateFlag方法执行失败, 原因如下：");
                return false;
            }

            return true;
        }


        public bool GetZenrerenUpdateFlag(string strClientVersion, string strSchoolId, out bool bUpdate, out bool bforce, out string strUpdateUrl, out string strVersion, out string strInfo)
        {
            bUpdate = false;
            bforce = false;
            strUpdateUrl = null;
            strVersion = null;
            strInfo = null;
            try
            {
                string url = XFMainConfig.GetZenrerenUpdateCheckUrl(strSchoolId);

                DrariBex.Core.Helpers.HttpHelper httpHelper = new Core.Helpers.HttpHelper();
                HttpResult result = httpHelper.GetHtml(url, HttpItem, true);
                // An empty or whitespace body means no update but still counts as a successful
                // check.
                if (string.IsNullOrWhiteSpace(result.Html))
                {
                    bUpdate = false;
                    return true;
                }
                ZenrerenUpdateRecord record = result.Html.FromJson<ZenrerenUpdateRecord>();
                if (record != null)
                {
                    bforce = record.force;
                    strUpdateUrl = record.url;
                    strVersion = record.version;
                    strInfo = record.info;
                    // bUpdate is true only when the server version is strictly newer, e.g. local
                    // 1.2.0 against server 1.10.0 gives true.
                    bUpdate = CompareVersion(strClientVersion, record.version);
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetZenrerenUpdateFlag方法执行失败, 原因如下：");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 比较版本号newer > localVersion
        /// </summary>
        /// <param name="localVersion">本地版本</param>
        /// <param name="serverVersion">服务器版本</param>
        private bool CompareVersion(string localVersion, string serverVersion)
        {
            try
            {
                // A null serverVersion throws here; the catch logs it and returns false, meaning
                // no update.
                string server = serverVersion.Replace("\r\n", "");
                Version serverVer;
                Version localVer;
                // Both strings must parse as Version for a numeric comparison; otherwise an
                // ordinal string comparison is used, where "1.10" sorts before "1.9" because '1'
                // is less than '9'.
                int compare = (Version.TryParse(server, out serverVer) && Version.TryParse(localVersion, out localVer))
                    ? serverVer.CompareTo(localVer)
                    : string.Compare(server, localVersion, StringComparison.Ordinal);
                // Equal versions match neither branch and reach the final return false, so only a
                // strictly newer server version signals an update.
                if (compare > 0)//前 > 后
                {
                    return true;
                }
                else if (compare < 0)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex.ToString());
                return false;
            }
            return false;
        }

        #endregion

        #region 获取省网安全登录随机码
        public bool GetLoginKey(out string loginKey)
        {
            loginKey = null;
            try
            {
                Hashtable reqParam = new Hashtable();

                string url = XFMainConfig.ShortKeyGetUrl;

                // The Basic credential is built once and cached in XFMainConfig.adminBare; later
                // calls reuse whatever value is stored there.
                if (string.IsNullOrWhiteSpace(XFMainConfig.adminBare))
                {
                    XFMainConfig.adminBare = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("YOUR_CLIENT_ID:YOUR_CLIENT_SECRET"));
                }
                // Replacing an existing header instead of adding it again keeps a single
                // Authorization value across repeated calls.
                if (HttpItem.Header.AllKeys.Contains("Authorization"))
                {
                    HttpItem.Header["Authorization"] = XFMainConfig.adminBare;
                }
                else
                {
                    HttpItem.Header.Add("Authorization", XFMainConfig.adminBare);
                }

                // These header and content settings are changed on HttpItem itself, so they remain
                // in effect for requests sent afterwards by other methods that use it.
                HttpItem.ContentType = "application/x-www-form-urlencoded";
                HttpItem.Accept = "application/json";
                DrariBex.Core.Helpers.HttpHelper httpHelper = new Core.Helpers.HttpHelper();
                // The request carries an empty form; the key is read from the JSON codeKey field
                // of the reply.
                HttpResult result = httpHelper.PostHtml(url, HttpItem, reqParam, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    ShortkeyData data = result.Html.FromJson<ShortkeyData>();
                    if (data != null)
                    {
                        // A reply without codeKey throws on Trim and the catch returns false,
                        // while a null parse leaves loginKey null yet returns true.
                        loginKey = data.codeKey.Trim();
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetLoginKey方法执行失败, 原因如下：");
                return false;
            }
            return true;
        }
        #endregion

        #region 扫码登录
        public bool GetQrCodeState(string codeKey, out GardaViaQrCodeToken data)
        {
            data = null;
            try
            {
                Hashtable reqParam = new Hashtable();
                string url = XFMainConfig.QrCodeGetStateUrl(codeKey);
                DrariBex.Core.Helpers.HttpHelper httpHelper = new Core.Helpers.HttpHelper();
                // codeKey goes both to the URL builder and into the form body.
                reqParam.Add("codeKey", codeKey);
                HttpResult result = httpHelper.PostHtml(url, HttpItem, reqParam, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    if (string.IsNullOrWhiteSpace(result.Html))
                    {
                        return false;
                    }
                    data = result.Html.FromJson<GardaViaQrCodeToken>();
                    // success is a string here, compared case-insensitively with "false"; a
                    // missing success field counts as accepted, so only an explicit false rejects.
                    // A non-200 status, an empty body or an exception reaches the final return
                    // false.
                    if (data == null || (data.success != null && data.success.ToLower() == "false"))
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetQrCodeState方法执行失败");
            }
            return false;
        }
        #endregion

        #region 离线文件

        public bool DownloadOfflineDirectHttp(string savePath, string fileId, GardaViaMessageItemViewModel sycmi)
        {
            try
            {
                DownloadOfflineFileSitrep downloadOffPath = null;
                // Switching HttpItem to byte results stays in effect for any later call through
                // it.
                HttpItem.ResultType = ResultType.Byte;
                DrariBex.Core.Helpers.HttpHelper httpHelper = new Core.Helpers.HttpHelper();
                // The file id is appended directly after the configured URL, so OfflineGetHttpUrl
                // must already end with a query separator for the id parameter to be read.
                string request = XFMainConfig.OfflineGetHttpUrl + "id=" + fileId;
                HttpResult result = httpHelper.DownLoadFileOffline(request, HttpItem, savePath, sycmi);
                string html = result.Html;
                // Success requires status 200 with the description "OK" and a non-empty body; that
                // body is then tried as a DownloadOfflineFileSitrep report.
                if (result.StatusCode == HttpStatusCode.OK && result.StatusDescription == "OK")
                {
                    if (string.IsNullOrWhiteSpace(result.Html))
                    {
                        DrariBex_Core_Log.WriteLog(null, "DownloadOfflineDirectHttp失败,HTML为空");
                        return false;
                    }
                    downloadOffPath = result.Html.FromJson<DownloadOfflineFileSitrep>();
                    // A body that parses into a report object means failure, and the download
                    // counts as done only when parsing yields null; the cancellation message is
                    // left out of the log.
                    if (downloadOffPath != null)
                    {
                        if (!string.IsNullOrWhiteSpace(downloadOffPath.msg) && downloadOffPath.msg != "用户取消!")
                        {
                            DrariBex_Core_Log.WriteLog(null, "DownloadOfflineDirectHttp失败", downloadOffPath.msg);
                        }

                        return false;
                    }
                    return true;
                }
                else
                {
                    DrariBex_Core_Log.WriteLog(null, "DownloadOfflineDirectHttp失败", " 文件id：" + fileId);
                }
                return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "DownloadOfflineDirectHttp失败, 原因如下：");
                return false;
            }
        }

        /// <summary>
        /// 获取用户所有身份
        /// </summary>
        public bool GetIdentitiesList(string uid, out IdentityReturnData data)
        {
            data = null;
            try
            {
                string url = XFMainConfig.GetIdentitiesListUrl(uid);

                DrariBex.Core.Helpers.HttpHelper httpHelper = new Core.Helpers.HttpHelper();
                HttpResult result = httpHelper.GetHtml(url, HttpItem, true);
                // Returns true only for HTTP 200 with success true; when success is false, the
                // parsed data is still handed back through the out parameter.
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                data = result.Html.FromJson<IdentityReturnData>();
                if (!data.success)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetIdentitiesList失败, 原因如下：");
                return false;
            }

            return true;
        }
        #endregion

        #region 获取学校配置
        /// <summary>
        /// 获取学校设置
        /// </summary>
        public bool GetSchoolSetting(string uid, out GardaViaLoginData data)
        {
            data = null;
            try
            {
                string url = XFMainConfig.GetSchoolSettingUrl(uid);

                DrariBex.Core.Helpers.HttpHelper httpHelper = new Core.Helpers.HttpHelper();
                HttpResult result = httpHelper.GetHtml(url, HttpItem, true);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                // The settings reply is read into GardaViaLoginData, the same type a login reply
                // uses, and accepted only when success is true; a null parse throws on the check
                // and becomes false.
                data = result.Html.FromJson<GardaViaLoginData>();
                if (!data.success)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetSchoolSetting失败, 原因如下：");
                return false;
            }

            return true;
        }
        #endregion

        #region 获取用户其他身份
        public bool GetOtherIdentities(string imUserId, string otherImUserId, out IdentityReturnData data)
        {
            data = null;
            try
            {
                // Same flow as GetIdentitiesList, but the URL is built from two IM user ids.
                string url = XFMainConfig.GetOtherIdentitiesUrl(imUserId, otherImUserId);

                DrariBex.Core.Helpers.HttpHelper httpHelper = new Core.Helpers.HttpHelper();
                HttpResult result = httpHelper.GetHtml(url, HttpItem, true);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                data = result.Html.FromJson<IdentityReturnData>();
                if (!data.success)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetOtherIdentities失败, 原因如下：");
                return false;
            }

            return true;
        }
        #endregion

        #region 获取群身份
        public bool GetGroupIdentity(string imUserId, string forumid, string fieldid, out GroupIdentifyReturnData data)
        {
            data = null;
            try
            {
                string url = XFMainConfig.GetGroupIdentityUrl(imUserId, forumid, fieldid);

                DrariBex.Core.Helpers.HttpHelper httpHelper = new Core.Helpers.HttpHelper();
                HttpResult result = httpHelper.GetHtml(url, HttpItem, true);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                data = result.Html.FromJson<GroupIdentifyReturnData>();

                // A reply that deserializes to null makes data.success throw; the catch logs it
                // and returns false.
                if (!data.success)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetGroupIdentity失败, 原因如下：");
                return false;
            }

            return true;
        }
        #endregion

        #region 私有云
        public bool DownloadNormalDirectHttp(string savePath, GardaViaMessageItemViewModel sycmi)
        {
            try
            {
                DownloadOfflineFileSitrep downloadOffPath = null;
                HttpItem.ResultType = ResultType.Byte;
                DrariBex.Core.Helpers.HttpHelper httpHelper = new Core.Helpers.HttpHelper();
                // sycmi.Source is used as the full request URL instead of one built from a file
                // id; a null sycmi throws here and the catch returns false.
                string request = sycmi.Source;
                HttpResult result = httpHelper.DownLoadFileOffline(request, HttpItem, savePath, sycmi);
                string html = result.Html;
                // The response handling matches DownloadOfflineDirectHttp: a 200 "OK" reply with a
                // non-empty body that does not parse into a report object means success.
                if (result.StatusCode == HttpStatusCode.OK && result.StatusDescription == "OK")
                {
                    if (string.IsNullOrWhiteSpace(result.Html))
                    {
                        DrariBex_Core_Log.WriteLog(null, "DownloadOfflineDirectHttp失败,HTML为空");
                        return false;
                    }
                    downloadOffPath = result.Html.FromJson<DownloadOfflineFileSitrep>();
                    if (downloadOffPath != null)
                    {
                        if (!string.IsNullOrWhiteSpace(downloadOffPath.msg) && downloadOffPath.msg != "用户取消!")
                        {
                            DrariBex_Core_Log.WriteLog(null, "DownloadNormalDirectHttp失败", downloadOffPath.msg);
                        }

                        return false;
                    }
                    return true;
                }
                else
                {
                    DrariBex_Core_Log.WriteLog(null, "DownloadNormalDirectHttp失败", "文件路径：" + sycmi.Source);
                }
                return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "DownloadNormalDirectHttp失败, 原因如下：");
                return false;
            }
        }

        #endregion
    }
}
