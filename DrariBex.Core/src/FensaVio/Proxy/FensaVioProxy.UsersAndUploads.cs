/*
 * Wraps HTTP calls to a remote service for user profiles, school lists, groups (members, info,
 * ownership, name, notices, albums), avatars and file transfers, and reports each outcome as a
 * bool. Results parsed from JSON come back through out parameters. Exceptions are caught and
 * turned into false, and most of them are logged. Nearly every method creates a fresh HttpHelper
 * but sends the shared this.HttpItem. Many requests read the signed-in identity from
 * GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo, so login must finish first. The avatar
 * downloads switch that shared item's ResultType to Byte, and the setting stays for whatever
 * request uses the item next.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Windows;
using DrariBex.Core.Helpers;
using System.Net;
using System.IO;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;
using DrariBex.Common.Helper;
using DrariBex.Common;
using DrariBex.Common.TipWindow;
using DrariBex.Core.GardaViaGroup.Data;

namespace DrariBex.Core.FensaVio.Proxy
{
    public partial class FensaVioProxy
    {
        /// <summary>
        /// 获取用户信息
        /// </summary>
        public bool GetUserInfo(string uid, out GardaViaUserInfo data)
        {
            // The out value is cleared first, so it is null on every false path except one. That
            // path is a failure thrown after FromJson has already assigned it.
            data = null;
            try
            {
                HttpHelper http = new HttpHelper();

                string url = XFMainConfig.GetUserInfoUrl(uid, GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId);
                // Only an HTTP 200 counts as a response. Any other status returns false without
                // logging, and the out value stays null.
                HttpResult rs = http.GetHtml(url, this.HttpItem, true);
                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<GardaViaUserInfo>(rs.Html);
                    // If the body parses to null, reading status throws a NullReferenceException.
                    // The catch below logs it and returns false, so a true result always comes
                    // with a non-null object whose SpaceStatus mirrors status.
                    data.SpaceStatus = data.status;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, @"GetUserInfo失败, 原因如下：");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        public bool GetSelfUserInfo(string uid, out GardaViaUserInfo data)
        {
            data = null;
            try
            {
                HttpHelper http = new HttpHelper();

                // This differs from GetUserInfo only in its URL builder and in the email fallback
                // below. Both builders also take the signed-in user's id as a second argument.
                string url = XFMainConfig.GetSelfUserInfoUrl(uid, GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId);
                HttpResult rs = http.GetHtml(url, this.HttpItem, true);
                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<GardaViaUserInfo>(rs.Html);
                    // The fallback applies only when email is null or empty and needConfirmEmail
                    // has visible text. For example, an empty email and needConfirmEmail "x" give
                    // email "x(待验证)". A confirmed email is never overwritten.
                    if (String.IsNullOrEmpty(data.email) && !String.IsNullOrWhiteSpace(data.needConfirmEmail))
                    {
                        data.email = data.needConfirmEmail + "(待验证)";
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, @"GetUserInfo失败, 原因如下：");
                return false;
            }
            return true;
        }

        public bool GetGardaViaAllSchoolList(out GardaViaSchoolOrgReturn data)
        {
            data = null;
            try
            {
                HttpHelper http = new HttpHelper();

                // The URL is a fixed property rather than a builder, so this call reads no login
                // state. It depends only on the shared HttpItem.
                string url = XFMainConfig.GetGardaViaAllSchoolUrl;
                HttpResult rs = http.GetHtml(url, this.HttpItem, true);
                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<GardaViaSchoolOrgReturn>(rs.Html);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, @"GetGardaViaAllSchoolList失败, 原因如下：");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取相应用户id的用户姓名
        /// </summary>
        public bool GetUserNamesByIDs(string uids, out GardaViaUserNameIDPairList data,string realUserId)
        {
            data = null;
            try
            {

                Hashtable ht = new Hashtable();
                // All ids travel in a single "uids" field as one string, and the caller formats
                // the list. The realUserId argument goes only into the URL.
                ht.Add("uids", uids);
                HttpHelper http = new HttpHelper();
                string strUrl = XFMainConfig.GetUserNamesByIDs(realUserId);
                HttpResult rs = http.PostHtml(strUrl, this.HttpItem, ht, true);
                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<GardaViaUserNameIDPairList>(rs.Html);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, @"GetUserNamesByIDs失败, 原因如下：");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取群组成员
        /// </summary>
        public bool GetGroupMembers(string groupId, out GardaViaOrgChartRecord[] data)
        {
            data = null;
            try
            {

                Hashtable ht = new Hashtable();
                // The signed-in school username is sent as a form field. The school id from the
                // same login record goes into the URL, so both must be set.
                ht.Add("username", GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                HttpHelper http = new HttpHelper();
                string strUrl = XFMainConfig.GetGroupMembersUrl(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolId, groupId);
                HttpResult rs = http.PostHtml(strUrl, this.HttpItem, ht, true);
                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<GardaViaOrgChartRecord[]>(rs.Html);
                    // Only a non-empty member array is written to the local database. The raw
                    // response text is stored rather than the parsed array. An empty or null
                    // result still returns true but leaves the stored members for this group
                    // unchanged.
                    if (data != null && data.Count() != 0)
                    {
                        DataBaseManager.SetGroupMemberByGroupId(groupId, rs.Html);
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetGroupMembers失败, 原因如下：");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取群组信息
        /// </summary>
        public bool GetGroupInfo(string uid, string groupId, string fieldId, out GroupAdnMemberInfoRecord data)
        {
            data = null;
            try
            {

                Hashtable ht = new Hashtable();
                ht.Add("username", GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                HttpHelper http = new HttpHelper();

                // Everything this request sends goes through the URL, including the signed-in
                // school username.
                string url = XFMainConfig.GetGroupInfoURL(uid, groupId, fieldId, GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                HttpResult rs = http.GetHtml(url, this.HttpItem, true);

                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<GroupAdnMemberInfoRecord>(rs.Html);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetGroupInfo失败, 原因如下：");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 转让群主
        /// </summary>
        /// <param name="targetUserId"></param>
        /// <param name="groupId"></param>
        /// <param name="fieldId"></param>
        /// <param name="realUserId"></param>
        public bool TransferGroupOwner(string targetUserId, string groupId, string fieldId, string realUserId)
        {
            try
            {

                Hashtable ht = new Hashtable();
                // The new owner is sent as memberUid together with fieldId. The group id and
                // acting user id go into the URL.
                ht.Add("fieldId", fieldId);
                ht.Add("memberUid", targetUserId);
                HttpHelper http = new HttpHelper();

                string url = XFMainConfig.GetTransferGroupOwner(realUserId, groupId);
                HttpResult rs = http.PostHtml(url, this.HttpItem, ht, true);

                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    // A 200 status alone is not enough here, because the result is the body's
                    // success flag. A body that parses to null throws on data.success and ends up
                    // as a logged false.
                    UpLoadGroupNameReturn data = JsonHelper.FromJson<UpLoadGroupNameReturn>(rs.Html);
                    return data.success;
                }
                return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetGroupInfo失败, 原因如下：");
                return false;
            }


        }

        /// <summary>
        /// 获取用户的平台id
        /// </summary>
        public bool GetUserPlatformId(string userIdList, out GardaViaUserIdToPlatformIdList data)
        {
            data = null;
            try
            {
                Hashtable ht = new Hashtable();
                // As in GetUserNamesByIDs, the caller supplies the whole id list as one "uids"
                // string.
                ht.Add("uids", userIdList);
                HttpHelper http = new HttpHelper();
                HttpResult rs = http.PostHtml(XFMainConfig.GetUserPlatformIdUrl, this.HttpItem, ht, true);
                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<GardaViaUserIdToPlatformIdList>(rs.Html);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 上传本地文件
        /// </summary>
        public bool UpLoadFile(string strFilePath, out GardaViaFileRecordJsonTop data)
        {
            data = null;
            try
            {
                Hashtable ht = new Hashtable();
                ht.Add("username", GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                // The file's full path is the key and its entire contents are the value. A missing
                // or unreadable file throws, which is logged and returns false. The whole file is
                // held in memory.
                ht.Add(strFilePath, File.ReadAllBytes(strFilePath));
                HttpHelper http = new HttpHelper();
                string url = XFMainConfig.UploadFileUrl;
                HttpResult rs = http.PostHtml(url, this.HttpItem, ht, true);
                // No status check is made here. Success is judged only by a non-empty
                // resourceList, so a parsed record with an empty list returns false while still
                // being handed back through data.
                data = JsonHelper.FromJson<GardaViaFileRecordJsonTop>(rs.Html);
                if (data == null || data.resourceList == null || data.resourceList.Length == 0)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "UpLoadFile失败, 原因如下：");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 上传日志文件
        /// </summary>
        public bool UploadLogFile(string strFilePath)
        {
            try
            {
                Hashtable ht = new Hashtable();

                // Unlike UpLoadFile, this sends the path string under "-file" rather than the
                // file's bytes.
                ht.Add("-file", strFilePath);
                HttpHelper http = new HttpHelper();
                string url = XFMainConfig.UploadLogFile;
                // The response text is read but never inspected, so any request that completes
                // without throwing returns true. A null Html throws on ToString and yields false.
                // The catch does not log.
                string responseStr = http.PostHtml(url, this.HttpItem, ht, new GardaViaMessageItemViewModel(), false).Html.ToString();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取相应路径的文件
        /// </summary>
        public bool DownLoadFile(string strSource, string strSaveFilePath)
        {
            try
            {
                WebClient wc = new WebClient();
                // WebClient fetches the source in one blocking call and holds the whole body in
                // memory.
                byte[] data = wc.DownloadData(strSource);
                // An empty or null download writes no temp file, yet the conversion below still
                // runs, and its result alone decides the return value.
                if (data != null && data.Length != 0)
                {
                    File.WriteAllBytes(strSaveFilePath + "_Temp", data);
                }

                // The download is saved beside the target under a "_Temp" suffix, then converted
                // to mp3 at the target path. For example, strSaveFilePath "v.mp3" is downloaded as
                // "v.mp3_Temp" and converted into "v.mp3".
                Softpae.Media.Job2Convert job2Convert = new Softpae.Media.Job2Convert();
                Softpae.Media.MediaServer ms = new Softpae.Media.MediaServer();
                job2Convert.pszSrcFile = strSaveFilePath + "_Temp";
                job2Convert.pszDstFile = strSaveFilePath;
                job2Convert.pszDstFormat = "mp3";
                job2Convert.pszAudioCodec = "mp3";
                bool rm = ms.ConvertFile(job2Convert);
                // The temp file is removed whatever the conversion returned. Errors during removal
                // are ignored so they cannot change the result.
                try
                { File.Delete(strSaveFilePath + "_Temp"); }
                catch { }
                return rm;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "DownLoadFile, 原因如下：");
                return false;
            }
        }

        /// <summary>
        /// 下载用户头像
        /// </summary>
        public bool DownLoadUserHeader(string uid, out byte[] headerDatas)
        {
            headerDatas = null;
            try
            {
                // This changes the shared HttpItem, not a copy. Every later request through this
                // instance also gets its result as bytes until something sets ResultType back.
                HttpItem.ResultType = ResultType.Byte;
                Hashtable ht = new Hashtable();
                ht.Add("username", GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                HttpHelper http = new HttpHelper();

                string url = XFMainConfig.GetUserHeaderUrl(uid);

                // Only the uid goes into the URL.
                HttpResult rs = http.GetHtml(url, this.HttpItem, true);

                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    // The raw response bytes are returned as they are, with no check on length or
                    // format.
                    headerDatas = rs.ResultByte;
                    return true;
                }

            }
            catch (Exception)
            {
                return false;
            }
            // A non-200 status reaches this line and returns false without logging. Exceptions
            // above are also swallowed without a log entry.
            return false;
        }

        /// <summary>
        /// 下载群头像
        /// </summary>
        public bool DownGroupHeader(string groupId, out byte[] headerDatas)
        {
            headerDatas = null;
            try
            {
                // Like DownLoadUserHeader, this leaves the shared HttpItem in byte mode for later
                // calls.
                HttpItem.ResultType = ResultType.Byte;
                Hashtable ht = new Hashtable();
                ht.Add("username", GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                HttpHelper http = new HttpHelper();

                // Only the text before the first colon is used as the group id. For example,
                // "g1:abc" becomes "g1", and ":abc" becomes an empty string. A null id is passed
                // on unchanged.
                if (groupId != null && groupId.Contains(":"))
                {
                    groupId = groupId.Split(':').ElementAt(0);
                }

                string url = XFMainConfig.GetGroupHeaderUrl(groupId);
                HttpResult rs = http.GetHtml(url, this.HttpItem, true);

                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    headerDatas = rs.ResultByte;
                    return true;
                }
                else
                {
                    // A non-200 status is logged with a null exception and the trimmed group id,
                    // so these failures can be told apart from thrown ones.
                    DrariBex_Core_Log.WriteLog(null, "DownGroupHeader失败, 群组id：" + groupId);
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "DownGroupHeader失败, 原因如下：");
                return false;
            }
        }

        /// <summary>
        /// 上传用户头像
        /// </summary>
        public bool UploadUserHeader(string uid, byte[] headerDatas, string strFilePath)
        {
            try
            {
                Hashtable ht = new Hashtable();
                ht.Add("username", GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                ht.Add("uid", uid);
                // The path is the key and the caller's bytes are the value. A null path makes
                // Hashtable.Add throw, which is logged and returns false. A path equal to
                // "username" or "uid" collides with a key already added and throws the same way.
                ht.Add(strFilePath, headerDatas);

                HttpHelper http = new HttpHelper();
                string url = XFMainConfig.UploadUserHeaderUrl;
                HttpResult rs = http.PostHtml(url, this.HttpItem, ht, true);
                // Success depends on the status code alone, and the response body is not parsed. A
                // non-200 status falls through to the final false without logging.
                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "UploadUserHeader失败, 原因如下：");
                return false;
            }
            return false;
        }

        /// <summary>
        /// 上传群头像
        /// </summary>
        public bool UploadGroupHeader(string groupId, byte[] headerDatas, string strFilePath)
        {
            try
            {
                Hashtable ht = new Hashtable();
                ht.Add("username", GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                // This follows the same key scheme as UploadUserHeader. The group id travels only
                // in the URL, and no uid field is sent.
                ht.Add(strFilePath, headerDatas);
                HttpHelper http = new HttpHelper();
                string url = XFMainConfig.UploadGroupHeaderUrl(groupId);
                HttpResult rs = http.PostHtml(url, this.HttpItem, ht, true);

                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "UploadGroupHeader失败, 原因如下：");
                return false;
            }
            return false;
        }

        public bool UploadGroupName(string uid, string groupId, string name)
        {
            try
            {
                Hashtable ht = new Hashtable();
                ht.Add("username", GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                ht.Add("name", name);
                HttpHelper http = new HttpHelper();
                string url = XFMainConfig.UpdateGroupNameUrl(uid, groupId);
                HttpResult rs = http.PostHtml(url, this.HttpItem, ht, true);
                
                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    // A 200 response alone is not enough. The body's success flag decides, and a
                    // body that parses to null throws and is logged as a failure.
                    UpLoadGroupNameReturn data = JsonHelper.FromJson<UpLoadGroupNameReturn>(rs.Html);
                    if (data.success)
                    {
                        return true;
                    }
                    else
                    {
                        // Every rejected rename is reported to the user as a duplicate group name,
                        // whatever the server's reason was. BeginInvoke queues the dialog on the
                        // UI thread without waiting, so this method returns false before the
                        // dialog appears, and it can be called off the UI thread. It needs
                        // Application.Current to be non-null.
                        Application.Current.Dispatcher.BeginInvoke(
                         new Action(() =>
                         {
                             TipAlert alert = new TipAlert(MessageBoxState.OKPattern, "该群名已存在，请重新命名", Application.Current.MainWindow);
                             alert.ShowDialog();

                         }));
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "UploadGroupName失败, 原因如下：");
                return false;
            }
            // A non-200 status ends here with false, with no dialog and no log entry.
            return false;
        }

        /// <summary>
        /// 获取群公告
        /// </summary>
        public bool GetGroupNotice(string uid, string groupId, string fieldId, int page, int limit, string minId, string maxId, out GroupDspRecord[] data)
        {
            data = null;
            try
            {
                HttpHelper http = new HttpHelper();

                // Paging is left to the server. The page, limit and id bounds pass straight into
                // the URL together with the signed-in school username.
                string url = XFMainConfig.GetGroupNoticeUrl(uid, groupId, fieldId, GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername, page, limit, minId, maxId);
                HttpResult rs = http.GetHtml(url, this.HttpItem, true);
                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    GroupDspJson info = JsonHelper.FromJson<GroupDspJson>(rs.Html);
                    // The list is returned as parsed and may be null or empty while the method
                    // still returns true. A body that parses to null throws here and is logged.
                    data = info.list;
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetGroupNotice失败, 原因如下：");
                return false;
            }
            return false;
        }

        /// <summary>
        /// 上传群通知公告公告
        /// </summary>
        public bool UploadGroupNotice(string uid, string groupId, string fieldId, string title, string content, string[] filePaths)
        {
            try
            {
                Hashtable ht = new Hashtable();

                ht.Add("title", title);
                ht.Add("content", content);

                // This builds a JSON array by joining each attachment's upload result with commas.
                // For example, two files returning {"a":1} and {"b":2} give [{"a":1},{"b":2}], and
                // null or empty filePaths give [].
                StringBuilder sb = new StringBuilder("[");

                if (filePaths != null && filePaths.Length != 0)
                {
                    for (int i = 0; i < filePaths.Length; i++)
                    {
                        if (i != 0)
                        {
                            sb.Append(",");
                        }
                        string pa = filePaths[i];
                        {
                            // Each file is first uploaded through OssServiceUtil, and the JSON it
                            // returns is appended verbatim as one array element. A blank result
                            // for any file aborts the whole notice with false. Files uploaded
                            // before it are not removed here.
                            string jsonstr = OssServiceUtil.ossServiceUtil.PostFileReturnJson(pa, null);
                            if (String.IsNullOrWhiteSpace(jsonstr))
                            {
                                return false;
                            }
                            sb.Append(jsonstr);
                        }
                    }
                }

                sb.Append("]");
                // The assembled array is sent as jsonData alongside title and content. The uid,
                // group and field go into the URL.
                ht.Add("jsonData", sb.ToString());

                HttpHelper http = new HttpHelper();
                string url = XFMainConfig.UploladGroupNoticeOssUrl(uid, groupId, fieldId);
                HttpResult rs = http.PostHtml(url, this.HttpItem, ht, true);
                // All three must hold for true: a 200 status, a non-null body, and a parsed object
                // whose success flag is set.
                if (rs.StatusCode == HttpStatusCode.OK && rs.Html != null)
                {
                    GroupNotice info = JsonHelper.FromJson<GroupNotice>(rs.Html);

                    if (info != null && info.success)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetGroupNotice失败, 原因如下：");
                return false;
            }
            return false;
        }

        /// <summary>
        /// 上传群文件
        /// </summary>
        public bool UploadGroupFile(string url, string groupJsonData)
        {
            try
            {
                Hashtable ht = new Hashtable();
                // The caller supplies both the target URL and the jsonData string, and this method
                // sends them unchanged.
                ht.Add("jsonData", groupJsonData);

                HttpHelper http = new HttpHelper();
               
                HttpResult rs = http.PostHtml(url, this.HttpItem, ht, true);
               
                if (rs.StatusCode == HttpStatusCode.OK && rs.Html != null)
                {
                    GroupNotice info = JsonHelper.FromJson<GroupNotice>(rs.Html);

                    if (info != null && info.success)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetGroupNotice失败, 原因如下：");
                return false;
            }
            return false;
        }

        /// <summary>
        /// 上传群相册图片
        /// </summary>
        public bool UploadGroupPicture(string url, string groupJsonData, string groupId, string fieldId, string albumId,string realUserId)
        {
            try
            {
                Hashtable ht = new Hashtable();
                ht.Add("jsonData", groupJsonData);
                // The album id goes under "id" and the group id under "forumId". The acting user
                // is sent as "uid" in the form rather than in the URL.
                ht.Add("id", albumId);
                ht.Add("forumId", groupId);
                ht.Add("fieldId", fieldId);
                ht.Add("uid", realUserId);
               

                HttpHelper http = new HttpHelper();
                
                HttpResult rs = http.PostHtml(url, this.HttpItem, ht, true);
          
                if (rs.StatusCode == HttpStatusCode.OK && rs.Html != null)
                {
                    GroupNotice info = JsonHelper.FromJson<GroupNotice>(rs.Html);

                    if (info != null && info.success)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetGroupNotice失败, 原因如下：");
                return false;
            }
            return false;
        }

        /// <summary>
        /// http上传文件
        /// </summary>
        public bool UploadFileByHttp(string filePath, GardaViaMessageItemViewModel sycmi, out string fileId)
        {
            fileId = "";
            try
            {
                Hashtable hs = new Hashtable();
                // A null, empty or whitespace path returns false before any request is made.
                if (!String.IsNullOrWhiteSpace(filePath))
                {
                    hs.Add("-attach", filePath);
                }
                else
                {
                    return false;
                }
                HttpHelper http = new HttpHelper();
                string requestAddress = XFMainConfig.OfflineUploadHttpUrl;
                // This overload also takes the message view model, unlike the group calls. The
                // upload targets the offline upload address.
                HttpResult hsesu = http.PostHtml(requestAddress, this.HttpItem, hs, sycmi, true);


                if (hsesu.StatusCode == HttpStatusCode.OK)
                {
                    HttpFileReturn hsu = JsonHelper.FromJson<HttpFileReturn>(hsesu.Html);
                    // Success means the parsed body carries a non-blank fileId. On any false
                    // result, fileId keeps its initial empty string. A body that parses to null
                    // throws and is logged.
                    if (String.IsNullOrWhiteSpace(hsu.fileId))
                    {
                        return false;
                    }
                    fileId = hsu.fileId;
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetGroupNotice失败, 原因如下：");
                return false;
            }
            return false;
        }
        /// <summary>
        /// 上传文件
        /// </summary>
        public bool UpLoadNormalFile(string strFilePath, GardaViaMessageItemViewModel sycmi, out GardaViaFileRecordJsonTop data)
        {
            data = null;
            try
            {
                Hashtable ht = new Hashtable();
                ht.Add("username", GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolUsername);

                // Only the path string is placed in the table, under "-image". The upload goes
                // through PostHtmlByAdmin with the view model.
                ht.Add("-image", strFilePath);
                HttpHelper http = new HttpHelper();
                string url = XFMainConfig.UploadFileUrl;
                HttpResult rs = http.PostHtmlByAdmin(url, this.HttpItem, ht, sycmi);

                // As in UpLoadFile, no status code is checked. A non-empty resourceList is the
                // only test of success, and data may hold a parsed record even when the result is
                // false.
                data = JsonHelper.FromJson<GardaViaFileRecordJsonTop>(rs.Html);
                if (data == null || data.resourceList == null || data.resourceList.Length == 0)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "UpLoadNormalFile, 原因如下：");
                return false;
            }
            return true;
        }
        /// <summary>
        /// http上传普通文件
        /// </summary>
        public bool UploadNormalFileByHttp(string filePath, GardaViaMessageItemViewModel sycmi, out string fileId)
        {
            fileId = "";
            try
            {
                Hashtable hs = new Hashtable();
                if (!String.IsNullOrWhiteSpace(filePath))
                {
                    // This uses the key "image" without the dash that UpLoadNormalFile uses, and
                    // it posts to the same UploadFileUrl. The result here is a fileId rather than
                    // a resource list.
                    hs.Add("image", filePath);
                }
                else
                {
                    return false;
                }
                HttpHelper http = new HttpHelper();
                string requestAddress = XFMainConfig.UploadFileUrl;
                HttpResult hsesu = http.PostHtml(requestAddress, this.HttpItem, hs, sycmi, true);


                if (hsesu.StatusCode == HttpStatusCode.OK)
                {
                    HttpFileReturn hsu = JsonHelper.FromJson<HttpFileReturn>(hsesu.Html);
                    if (String.IsNullOrWhiteSpace(hsu.fileId))
                    {
                        return false;
                    }
                    fileId = hsu.fileId;
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetGroupNotice失败, 原因如下：");
                return false;
            }
            return false;
        }

        /// <summary>
        /// 删除通知公告
        /// </summary>
        public bool RemoveGroupNotice(string uId, string forumId, int iFieldId, string noticeId)
        {

            try
            {
                string url = XFMainConfig.RemoveGroupNoticeUrl(uId, forumId, iFieldId, noticeId);
                HttpHelper http = new HttpHelper();
                // Deletion is sent as a GET request, with every identifier placed in the URL.
                HttpResult rs = http.GetHtml(url, this.HttpItem, true);
                
                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    GardaViaResult<object> data = JsonHelper.FromJson<GardaViaResult<object>>(rs.Html);
                    // A 200 status with success false returns false. A body that parses to null
                    // throws and is logged. Only a 200 with success true reaches the final true.
                    if (!data.success)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "RemoveGroupNotice失败：");
                return false;
            }
            return true;

        }

        /// <summary>
        /// 获取群相册
        /// </summary>
        public bool GetGroupAblums(string uId, string forumId, int iFieldId, int iPage, int iLimit, string iMinId, string iMaxId, out GroupAblumRecord[] data)
        {
            data = null;
            try
            {
                HttpHelper http = new HttpHelper();

                // The paging arguments pass straight into the URL, with the bounds as strings and
                // the field id as an int.
                string url = XFMainConfig.GetGroupAblumListUrl(uId, forumId, iFieldId, iPage, iLimit, iMinId, iMaxId);
                HttpResult rs = http.GetHtml(url, this.HttpItem, true);

                if (rs.StatusCode == HttpStatusCode.OK)
                {
                    GardaViaResult<GroupAblumRecord> data2 = JsonHelper.FromJson<GardaViaResult<GroupAblumRecord>>(rs.Html);
                    // On success the out array is whatever list the server sent, possibly null. On
                    // failure data stays null and the server's message is discarded.
                    if (data2.success)
                    {
                        data = data2.list;
                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, @"Failed to GetGroupNotices:");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 创建群相册
        /// </summary>
        public bool CreateGroupAblum(string uId, string forumId, int iFieldId, string ablumName, string ablumDsp, out string newAblumId, out string msg)
        {
            newAblumId = null;
            msg = null;
            try
            {
                HttpHelper http = new HttpHelper();

                string url = XFMainConfig.OperateGroupAblumUrl(uId, forumId, iFieldId);
                Hashtable ht = new Hashtable();
                // The new album's name and description are posted as form fields. The user, group
                // and field go into the album URL.
                ht.Add("name", ablumName);
                ht.Add("description", ablumDsp);
                HttpResult rs = http.PostHtml(url, this.HttpItem, ht, true);
                if (rs.StatusCode == HttpStatusCode.OK)
                {

                    GardaViaResult<object> data2 = JsonHelper.FromJson<GardaViaResult<object>>(rs.Html);
                    // On success the server-assigned id is returned and msg stays null. On
                    // rejection the server's msg is handed back for display. A non-200 status
                    // returns false with both out values null.
                    if (data2.success)
                    {
                        newAblumId = data2.id;
                    }
                    else
                    {
                        msg = data2.msg;
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with an empty message, so the log entry shows only the
                // exception itself.
                DrariBex_Core_Log.WriteLog(ex, "");
                return false;
            }
            return true;
        }



    }
}
