/*
 * Wraps remote calls for group and class albums, photos and files, plus group creation,
 * membership, muting, message-mode, status and chat-history sync. Each method builds a URL from
 * XFMainConfig, fills a form Hashtable where needed, sends it through a new HttpHelper carrying
 * the proxy's shared HttpItem, and parses the JSON body of an HTTP 200 reply. Any other status, or
 * any exception (logged through DrariBex_Core_Log), ends as false or null, so callers see no
 * exceptions. Several calls read the logged-in user's schoolUsername from
 * GardaViaMnger.GardaViaLoginInfo. EditStatus writes back into that login info, and
 * UploadFriendMsgMode records its setting in AllFriendSet through AddOrUpdateAllFriendSet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using DrariBex.Common.Helper;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;
using DrariBex.Core.GardaVia;
using static DrariBex.Core.GardaVia.GardaViaUserManager;
using DrariBex.Core.GardaViaGroup.Data;
using DrariBex.Core.FensaVio.Config;

namespace DrariBex.Core.FensaVio.Proxy
{
    public partial class FensaVioProxy
    {
        #region 群相册

        /// <summary>
        /// Posts id, name and description to the group album URL. Returns true only when the reply
        /// is 200 and the JSON envelope's success is true. A server rejection copies model.msg into
        /// msg; a non-200 reply or an exception leaves msg null.
        /// </summary>
        public bool EditGroupAblum(string uId, string forumId, int iFieldId, string ablumId, string ablumName, string ablumDsp, out string msg)
        {
            msg = null;
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.OperateGroupAblumUrl(uId, forumId, iFieldId);
                Hashtable hash = new Hashtable();
                hash.Add("id", ablumId);
                hash.Add("name", ablumName);
                hash.Add("description", ablumDsp);
                var result = ins.PostHtml(strUrl, this.HttpItem, hash, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    // If this parse throws, or yields null so that reading success throws, the
                    // catch below turns it into a false return.
                    var model = JsonHelper.FromJson<GardaViaResult<object>>(result.Html);
                    if (model.success == true)
                        return true;
                    msg = model.msg;
                    return false;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Both prefix strings are empty, so the log holds only the exception; the caller
                // learns nothing beyond false.
                DrariBex_Core_Log.WriteLog(ex, string.Empty, string.Empty);
                return false;
            }
        }

        /// <summary>
        /// Sends a GET with the album id in the URL. Unlike EditGroupAblum, this returns true by
        /// default and turns false only on a non-200 reply, an explicit success of false, or an
        /// exception.
        /// </summary>
        public bool RemoveGroupAblum(string uId, string forumId, int iFieldId, string ablumId)
        {

            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.RemoveGroupAblumUrl(uId, forumId, iFieldId, ablumId);

                var result = ins.GetHtml(strUrl, this.HttpItem, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var model = JsonHelper.FromJson<GardaViaResult<object>>(result.Html);
                    if (model.success == false)
                        return false;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, string.Empty, string.Empty);
                return false;
            }

            // Reached only after a 200 reply whose success was not false.
            return true;
        }

        /// <summary>
        /// photoIds travels as one string inside the URL built by RemoveAblumPhotoUrl, so the id
        /// separator format is whatever that builder and the server expect. The flow is the same as
        /// RemoveGroupAblum.
        /// </summary>
        public bool RemoveGroupAblumPhoto(string uId, string forumId, int iFieldId, string ablumId, string photoIds)
        {
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.RemoveAblumPhotoUrl(uId, forumId, iFieldId, ablumId, photoIds);


                var result = ins.GetHtml(strUrl, this.HttpItem, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var model = JsonHelper.FromJson<GardaViaResult<object>>(result.Html);
                    if (model.success == false)
                        return false;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, string.Empty, string.Empty);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Paging values iPage, iLimit, iMinId and iMaxId go unchanged to the URL builder. The
        /// reply is an envelope, and records is taken from its list only when success is true. On
        /// rejection strMsg gets model.msg. On a non-200 reply or an exception both out values stay
        /// null.
        /// </summary>
        public bool GetGroupAblumPhotos(string uId, string forumId, int iFieldId, string ablumId, int iPage, int iLimit, string iMinId, string iMaxId, out GroupPhotoRecord[] records, out string strMsg)
        {
            records = null;
            strMsg = null;
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.GetGroupAblumPhotosUrl(uId, forumId, iFieldId, ablumId, iPage, iLimit, iMinId, iMaxId);

                var result = ins.GetHtml(strUrl, this.HttpItem, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var model = JsonHelper.FromJson<GardaViaResult<GroupPhotoRecord>>(result.Html);
                    if (model.success == true)
                    {
                        // records is whatever the envelope's list holds, so a successful call can
                        // still hand back null or an empty array; callers should check both.
                        records = model.list;
                    }
                    else
                    {
                        strMsg = model.msg;
                        return false;
                    }
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "Failed to GetGroupNotices:", string.Empty);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The URL is built from uId, forumId, iPage and iLimit only. The body is parsed as a bare
        /// array rather than an envelope, so there is no success flag: any 200 reply returns true,
        /// even if the parse gives null.
        /// </summary>
        public bool GetClassAblums(string uId, string forumId, int iFieldId, int iPage, int iLimit, string iMinId, string iMaxId, out GroupAblumRecord[] data)
        {
            data = null;
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.GetClassAblumListUrl(uId, forumId, iPage, iLimit);

                var result = ins.GetHtml(strUrl, this.HttpItem, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<GroupAblumRecord[]>(result.Html);
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "Failed to GetGroupNotices:", string.Empty);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Posts name, description, uid, the fixed power value "3" and classId (taken from
        /// forumId). On success newAblumId comes from the envelope's albumId. On rejection msg is
        /// read from the envelope's message field, whereas the other methods here read msg.
        /// </summary>
        public bool CreateClassAblum(string uId, string forumId, int iFieldId, string ablumName, string ablumDsp, out string newAblumId, out string msg)
        {
            newAblumId = null;
            msg = null;

            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.AddClassAblumUrl(uId, forumId);

                Hashtable hash = new Hashtable();
                hash.Add("name", ablumName);
                hash.Add("description", ablumDsp);
                hash.Add("uid", uId);
                // The same fixed string "3" is sent by EditClassAblum, so albums created and
                // edited here carry one power value.
                hash.Add("power", "3");
                hash.Add("classId", forumId);
                var result = ins.PostHtml(strUrl, this.HttpItem, hash, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var model = JsonHelper.FromJson<GardaViaResult<object>>(result.Html);
                    if (model.success == true)
                    {
                        newAblumId = model.albumId;
                    }
                    else
                    {
                        msg = model.message;
                        return false;
                    }
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, string.Empty, string.Empty);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The URL carries uId and the album id, and the form repeats the album id under the key
        /// "ablumId" together with uid and power "3". The result handling matches EditGroupAblum:
        /// true only on an explicit success, and model.msg on rejection.
        /// </summary>
        public bool EditClassAblum(string uId, string forumId, int iFieldId, string ablumId, string ablumName, string ablumDsp, out string msg)
        {
            msg = null;
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.EditClassAblumUrl(uId, ablumId);
                Hashtable hash = new Hashtable();
                hash.Add("ablumId", ablumId);
                hash.Add("name", ablumName);
                hash.Add("description", ablumDsp);
                hash.Add("uid", uId);
                hash.Add("power", "3");

                var result = ins.PostHtml(strUrl, this.HttpItem, hash, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var model = JsonHelper.FromJson<GardaViaResult<object>>(result.Html);
                    if (model.success == true)
                        return true;
                    msg = model.msg;
                    return false;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, string.Empty, string.Empty);
                return false;
            }
        }

        /// <summary>
        /// The group variant sends a GET, but this one POSTs uid and albumId as form fields. It
        /// returns true unless the reply is non-200, success is false, or an exception occurs.
        /// </summary>
        public bool RemoveClassAblum(string uId, string forumId, int iFieldId, string ablumId)
        {
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.RemoveClassAblumUrl(uId, ablumId);

                Hashtable hash = new Hashtable();
                hash.Add("uid", uId);
                hash.Add("albumId", ablumId);

                var result = ins.PostHtml(strUrl, this.HttpItem, hash, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var model = JsonHelper.FromJson<GardaViaResult<object>>(result.Html);
                    if (model.success == false)
                        return false;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, string.Empty, string.Empty);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Like GetClassAblums, the body is a bare GroupPhotoRecord array with no envelope, so
        /// strMsg is never set and stays null in every outcome. Any 200 reply counts as success.
        /// </summary>
        public bool GetClassAblumPhotos(string uId, string forumId, int iFieldId, string ablumId, int iPage, int iLimit, string iMinId, string iMaxId, out GroupPhotoRecord[] records, out string strMsg)
        {
            records = null;
            strMsg = null;
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.GetClassAblumPhotosUrl(uId, forumId, iFieldId, ablumId, iPage, iLimit, iMinId, iMaxId);

                var result = ins.GetHtml(strUrl, this.HttpItem, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    records = JsonHelper.FromJson<GroupPhotoRecord[]>(result.Html);
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "Failed to GetGroupNotices:", string.Empty);
                return false;
            }

            return true;
        }

        /// <summary>
        /// photoIds is passed both to the URL builder and as the moduleTypeIds form field,
        /// alongside uid and albumId. Returns true unless the reply is non-200 or success is false.
        /// </summary>
        public bool RemoveClassAblumPhoto(string uId, string forumId, int iFieldId, string ablumId, string photoIds)
        {
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.RemoveClassPhotoUrl(uId, forumId, iFieldId, ablumId, photoIds);

                Hashtable hash = new Hashtable();
                hash.Add("uid", uId);
                hash.Add("albumId", ablumId);
                hash.Add("moduleTypeIds", photoIds);

                var result = ins.PostHtml(strUrl, this.HttpItem, hash, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var model = JsonHelper.FromJson<GardaViaResult<object>>(result.Html);
                    if (model.success == false)
                        return false;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, string.Empty, string.Empty);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取群文件列表
        /// </summary>
        public bool GetGroupFileList(string uId, string forumId, int iFieldId, int iPage, int iLimit, string iMinId, string iMaxId, out GroupFileRecord[] records)
        {
            // records is filled from the envelope list only when success is true. A rejection
            // returns false without passing the server message on, because this method has no
            // message out parameter.
            records = null;
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.GetGroupFileListUrl(uId, forumId, iFieldId, iPage, iLimit, iMinId, iMaxId);

                var result = ins.GetHtml(strUrl, this.HttpItem, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var model = JsonHelper.FromJson<GardaViaResult<GroupFileRecord>>(result.Html);
                    if (model.success == true)
                        records = model.list;
                    else
                        return false;

                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "Failed to GetGroupNotices:", string.Empty);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 删除群文件
        /// </summary>
        public bool RemoveGroupFile(string uId, string forumId, int iFieldId, string fId)
        {
            // Deletes one group file by id through a GET. The default-true pattern matches
            // RemoveGroupAblum.
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.RemoveGroupFileUrl(uId, forumId, iFieldId, fId);

                var result = ins.GetHtml(strUrl, this.HttpItem, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var model = JsonHelper.FromJson<GardaViaResult<object>>(result.Html);
                    if (model.success == false)
                        return false;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "Failed to DelGroupFile:", string.Empty);
                return false;
            }

            return true;
        }

        /// <summary>
        /// This is the class counterpart of GetGroupFileList, but the body is a bare
        /// GroupFileRecord array, so any 200 reply returns true without a success check.
        /// </summary>
        public bool GetClassFileList(string uId, string forumId, int iFieldId, int iPage, int iLimit, string iMinId, string iMaxId, out GroupFileRecord[] records)
        {
            records = null;
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.GetClassFileListUrl(uId, forumId, iFieldId, iPage, iLimit, iMinId, iMaxId);

                var result = ins.GetHtml(strUrl, this.HttpItem, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    records = JsonHelper.FromJson<GroupFileRecord[]>(result.Html);
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "Failed to GetGroupNotices:", string.Empty);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The file id goes to the URL builder and is also posted as resourceModuleIds. Returns
        /// true unless the reply is non-200 or success is false.
        /// </summary>
        public bool RemoveClassFile(string uId, string forumId, int iFieldId, string fId)
        {
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.RemoveClassFileUrl(uId, forumId, iFieldId, fId);

                Hashtable hash = new Hashtable();
                hash.Add("resourceModuleIds", fId);

                var result = ins.PostHtml(strUrl, this.HttpItem, hash, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var model = JsonHelper.FromJson<GardaViaResult<object>>(result.Html);
                    if (model.success == false)
                        return false;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "Failed to DelGroupFile:", string.Empty);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A blank fuids returns false before any request is made. name is posted only when it is
        /// not blank. Any 200 reply returns true with data set to whatever the body parses to, so
        /// data may still describe a server-side failure or be null.
        /// </summary>
        public bool CreateGroup(string uid, string fuids, string name, out CreateGroupComplateRecord data)
        {
            data = null;
            try
            {
                if (string.IsNullOrWhiteSpace(fuids))
                    return false;

                Hashtable hash = new Hashtable();
                // Reads schoolUsername from the current login info. If no one is logged in, the
                // resulting exception is caught and the method returns false.
                hash.Add("username", GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                hash.Add("uid", uid);
                if (!string.IsNullOrWhiteSpace(name))
                    hash.Add("name", name);
                if (!string.IsNullOrWhiteSpace(fuids))
                    hash.Add("fuids", fuids);
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.CreateGroupUrl;


                // A non-200 reply does not return inside the try; control falls to the final
                // return false.
                var result = ins.PostHtml(strUrl, this.HttpItem, hash, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<CreateGroupComplateRecord>(result.Html);
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "CreateGroup失败, 原因如下：", string.Empty);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Only the HTTP status is checked; the body is not inspected. The cached login status is
        /// overwritten only after a 200 reply, so the local copy changes only when the server took
        /// the request.
        /// </summary>
        public bool EditStatus(string status)
        {
            try
            {
                Hashtable hash = new Hashtable();
                hash.Add("text", status);

                var ins = new HttpHelper();

                var strUrl = XFMainConfig.EditStatusUrl;

                var result = ins.PostHtml(strUrl, this.HttpItem, hash, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    GardaViaMnger.GardaViaLoginInfo.status = status;
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "EditStatus失败, 原因如下：", string.Empty);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Posts the username and the set value unchanged, with uid, groupId and fieldid in the
        /// URL. Success means HTTP 200 only, and no local cache is updated, unlike
        /// UploadFriendMsgMode.
        /// </summary>
        public bool UploadGroupMsgMode(string uid, string groupId, string fieldid, string set)
        {
            try
            {

                var msgMode = set;

                Hashtable hash = new Hashtable();
                hash.Add("username", GardaViaMnger.GardaViaLoginInfo.schoolUsername);

                hash.Add("set", msgMode);
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.SetGroupMsgModeUrl(uid, groupId, fieldid);

                var result = ins.PostHtml(strUrl, this.HttpItem, hash, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "UploadGroupMsgMode失败, 原因如下：", string.Empty);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Posts uid, suid (the target user) and set. After a 200 reply the value is cached through
        /// AddOrUpdateAllFriendSet.
        /// </summary>
        public bool UploadFriendMsgMode(string uid, string toUserId, string set)
        {
            try
            {

                var msgMode = set;

                Hashtable hash = new Hashtable();
                hash.Add("uid", uid);
                hash.Add("suid", toUserId);
                hash.Add("set", msgMode);
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.SetFriendMsgModeUrl(uid, toUserId);

                var result = ins.PostHtml(strUrl, this.HttpItem, hash, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    // set must be an integer string. int.Parse runs only after the server replied
                    // 200, and a FormatException here is caught and reported as false.
                    AddOrUpdateAllFriendSet(toUserId, int.Parse(set));
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "UploadFriendMsgMode, 原因如下：", string.Empty);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Upserts the message-mode value for one user, creating AllFriendSet on first use. It
        /// records the value only when IMSelector.Instance.isIM is IMPassway.Tigase; in any other
        /// mode the dictionary is left unchanged apart from that creation.
        /// </summary>
        public void AddOrUpdateAllFriendSet(string toUserId, int set)
        {
            if (AllFriendSet == null)
            {
                AllFriendSet = new Dictionary<string, int>();
            }
            switch (IMSelector.Instance.isIM)
            {
                case IMPassway.Tigase:

                    // The ContainsKey check lets a repeated user overwrite its entry instead of
                    // making Add throw. For example, ("u1", 2) followed by ("u1", 0) leaves one
                    // entry, u1 → 0.
                    if (AllFriendSet.ContainsKey(toUserId))
                    {
                        AllFriendSet[toUserId] = set;
                    }
                    else
                    {
                        AllFriendSet.Add(toUserId, set);
                    }
                    break;
            }
        }
        /// <summary>
        /// Same upsert as AddOrUpdateAllFriendSet, keyed by group id with a bool value, but with no
        /// IM-mode condition: every call is recorded.
        /// </summary>
        public void AddOrUpdateAllForbiddenSet(string groupId, bool set)
        {
            if (AllForbiddenSet == null)
            {
                AllForbiddenSet = new Dictionary<string, bool>();
            }
            if (AllForbiddenSet.ContainsKey(groupId))
            {
                AllForbiddenSet[groupId] = set;
            }
            else
            {
                AllForbiddenSet.Add(groupId, set);
            }
        }
        /// <summary>
        /// The group id and schoolUsername are placed in the URL of a GET. Success is judged by the
        /// raw body containing the substring "true" anywhere rather than by parsing JSON. A null
        /// body, a non-200 reply or an exception gives false.
        /// </summary>
        public bool LeaveGroup(string uid, string groupId)
        {
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.LeaveGroupUrl(uid, groupId, GardaViaMnger.GardaViaLoginInfo.schoolUsername);

                var result = ins.GetHtml(strUrl, this.HttpItem, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    if (result.Html != null && result.Html.Contains("true"))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "LeaveGroup失败, 原因如下：", string.Empty);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Uses the same substring test as LeaveGroup: true only when a 200 body contains "true".
        /// </summary>
        public bool DeleteGroup(string uid, string groupId, string fieldId)
        {
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.DeleteGroupUrl(uid, groupId, fieldId);

                var result = ins.GetHtml(strUrl, this.HttpItem, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    if (result.Html != null && result.Html.Contains("true"))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "DeleteGroup失败, 原因如下：", string.Empty);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns the parsed result directly instead of a bool. It is null after a non-200 reply
        /// or an exception, and may also be null from the parse, so callers must null-check. The
        /// admin and cancel flags are posted as bool values next to the username, fieldId and uids.
        /// </summary>
        public OperateGroupResult OperateGroup(string uid, string groupId, string users, string fieldid, bool badmin, bool bcancel)
        {
            OperateGroupResult data = null;
            try
            {
                Hashtable hash = new Hashtable();
                hash.Add("username", GardaViaMnger.GardaViaLoginInfo.schoolUsername);
                hash.Add("fieldId", fieldid);
                hash.Add("uids", users);
                hash.Add("admin", badmin);
                hash.Add("cancel", bcancel);
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.OperateGroupMemberUrl(uid, groupId);

                var result = ins.PostHtml(strUrl, this.HttpItem, hash, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<OperateGroupResult>(result.Html);
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "OperateGroup失败, 原因如下：", string.Empty);
                return data;
            }
            return data;
        }

        /// <summary>
        /// Maps bcancel to the posted set value: true sends 0 and false sends 1. data is passed by
        /// ref and is overwritten only after a 200 reply; otherwise it keeps the caller's value.
        /// The return is data.success, or false when the parse gives null.
        /// </summary>
        public bool SetGroupForbidden(string uid, string groupId, string users, string fieldid, bool bcancel, ref OperateGroupResult data)
        {
            try
            {
                Hashtable hash = new Hashtable();
                hash.Add("fieldId", fieldid);
                hash.Add("uids", users);
                if (bcancel)
                {
                    hash.Add("set", 0);
                }
                else
                {
                    hash.Add("set", 1);
                }

                var ins = new HttpHelper();
                // Cuts a group id containing ':' to the text before the first colon; for example
                // "123:abc" becomes "123". Split always returns at least one element, so strs[0]
                // exists, and ":abc" would give an empty id.
                if (groupId.Contains(":"))
                {
                    var strs = groupId.Split(':');
                    if (strs != null && strs.Count() > 0)
                        groupId = strs[0];
                }
                var strUrl = XFMainConfig.SetGroupForbiddenUrl(uid, groupId);

                var result = ins.PostHtml(strUrl, this.HttpItem, hash, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<OperateGroupResult>(result.Html);
                    if (data != null)
                    {
                        return data.success;
                    }
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "OperateGroup失败, 原因如下：", string.Empty);
                return false;
            }
            return false;
        }

        /// <summary>
        /// The URL is a fixed property with no parameters. The body is a bare GardaViaGroupRecord
        /// array, and any 200 reply returns true.
        /// </summary>
        public bool GetGroupList(out GardaViaGroupRecord[] data)
        {
            data = null;
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.GetGroupListUrl;

                var result = ins.GetHtml(strUrl, this.HttpItem, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<GardaViaGroupRecord[]>(result.Html);
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetGroupList失败, 原因如下：", string.Empty);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same pattern as GetGroupList, parsing a bare FcbClassRecord array from a fixed URL.
        /// </summary>
        public bool GetTeachClass(out FcbClassRecord[] data)
        {
            data = null;
            try
            {
                var ins = new HttpHelper();

                var strUrl = XFMainConfig.GetTeachClassUrl;

                var result = ins.GetHtml(strUrl, this.HttpItem, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<FcbClassRecord[]>(result.Html);
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetTeachClass失败, 原因如下：", string.Empty);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the query string by hand. uid always follows "?". maxMesId and minMesId are added
        /// only when not null, and an empty string still adds its key. toUserId wins over groupId,
        /// and when both are null neither is added. For example, uid "7", minMesId "40", mesCount
        /// 20 and groupId "g" with the others null give
        /// "?uid=7&amp;minMesId=40&amp;mesCount=20&amp;groupId=g".
        /// </summary>
        public bool SyncChartRecord(string uid, string maxMesId, string minMesId, int mesCount, string toUserId, string groupId, out SyncChartRecordMsg data)
        {
            data = null;
            try
            {
                var url = XFMainConfig.SyncChartRecordUrl;

                // Values are concatenated as given, with no URL encoding, so callers must pass
                // values that are already safe to place in a query.
                url += "?uid=" + uid;
                if (maxMesId != null)
                {
                    url += "&maxMesId=" + maxMesId;
                }
                if (minMesId != null)
                {
                    url += "&minMesId=" + minMesId;
                }
                url += "&mesCount=" + mesCount;
                if (toUserId != null)
                {
                    url += "&toUserId=" + toUserId;
                }
                else if (groupId != null)
                {
                    url += "&groupId=" + groupId;
                }

                var ins = new HttpHelper();
                var result = ins.GetHtml(url, this.HttpItem, true);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<SyncChartRecordMsg>(result.Html);
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "SyncChartRecord失败, 原因如下：", string.Empty);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends the fixed "version=2" and the caller's sysType as sysTypeInclude. Any 200 reply
        /// returns true with data parsed from the body.
        /// </summary>
        public bool SYncChartRecordWithoutUUID(string sysType, out SyncChartRecordMsg data)
        {
            data = null;
            try
            {
                var url = XFMainConfig.SyncChartRecordWithoutyUUIDUrl;

                url += "?version=2";
                url += "&sysTypeInclude=" + sysType;

                var ins = new HttpHelper();
                // This is the only GetHtml call here that passes false as the third argument;
                // every other request passes true.
                var result = ins.GetHtml(url, this.HttpItem, false);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonHelper.FromJson<SyncChartRecordMsg>(result.Html);
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // The extra false argument to WriteLog is specific to this method; the other
                // handlers use the three-argument form.
                DrariBex_Core_Log.WriteLog(ex, "SYncChartRecordWithoutUUID, 原因如下：", string.Empty, false);
                return false;
            }
            return true;
        }

        #endregion
    }
}
