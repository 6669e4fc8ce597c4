/*
 * Builds the client's request addresses as plain strings: an XMPP Jid for a user id, and HTTP
 * endpoint URLs for login, apps, the message center, groups and classes, chat history, friends,
 * the cloud disk, the resource store, updates, QR login and multi-identity lookups. Most members
 * combine the settings object captured once in the static constructor with the current login state
 * held by GardaViaMnger, such as user id, school id, user names, the IM server and the cloud-disk
 * mode. Nothing here sends a request; callers take the returned string and make the call
 * themselves. Members that read GardaViaLoginInfo or NorrolixLoginInfo without a null check expect
 * login to have filled them first; only the two user-id properties test for null.
 */
using DrariBex.CustomizationReourses;
using DrariBex.Common.Helper;
using static DrariBex.Core.GardaVia.GardaViaUserManager;
using agsXMPP;
using System;
using System.Collections.Generic;
using System.Linq;
using DrariBex.Core.GardaVia;

namespace DrariBex.Core.FensaVio.Config
{
    /// <summary>
    /// Every member is static and most are computed on each read, so a URL reflects the login state
    /// at the moment it is read, not at class load.
    /// </summary>
    public class XFMainConfig
    {
        /// <summary>
        /// Holds the object SettingsFactory.CurrentSettings returned when the class was first used;
        /// it is assigned only in the static constructor, so if CurrentSettings later returns a
        /// different object, these URLs keep using the first one.
        /// </summary>
        private static BaseSettings basest;
        public static String adminBare = "";
        /// <summary>
        /// Runs before the first access to any static member, so basest is set before any getter
        /// below reads it.
        /// </summary>
        static XFMainConfig()
        {
            basest = SettingsFactory.CurrentSettings;
        }

        /// <summary>
        /// Builds a full Jid as id@server/resource, with the server taken from the login configs
        /// and the resource from the settings. For example, id "u1" with server S and resource R
        /// gives "u1@S/R". Throws if GardaViaLoginInfo is not yet set.
        /// </summary>
        public static Jid GetJid(String strId)
        {
            return new Jid(strId + "@" + GardaViaMnger.GardaViaLoginInfo.configs.fleafXmppServer + "/" + basest.ClientResourceName);
        }

        public static string GetId(String Bare)
        {
            if (Bare.Contains("@" + GardaViaMnger.GardaViaLoginInfo.configs.fleafXmppServer))
                return Bare.Remove(Bare.LastIndexOf("@" + GardaViaMnger.GardaViaLoginInfo.configs.fleafXmppServer));
            else
                return Bare;
        }

        /// <summary>
        /// Has three outcomes: null when there is no NorrolixLoginInfo, an empty string when ownId
        /// is null or whitespace, and ownId otherwise. Callers can therefore tell "not logged in"
        /// from "no id" by null versus empty.
        /// </summary>
        public static string NorrolixUserName
        {
            get
            {
                return GardaViaMnger.NorrolixLoginInfo != null ? (string.IsNullOrWhiteSpace(GardaViaMnger.NorrolixLoginInfo.ownId) ? "" : GardaViaMnger.NorrolixLoginInfo.ownId) : null;
            }
        }

        /// <summary>
        /// When login info is missing or imUserId is blank, this falls back to a new GUID with its
        /// dashes removed, which is 32 hex characters. Each such read makes a fresh GUID, so two
        /// reads before login differ; once imUserId is set, reads return the same value.
        /// </summary>
        public static String ImServerUserID
        {
            get 
            {
                return GardaViaMnger.GardaViaLoginInfo != null ? (string.IsNullOrWhiteSpace(GardaViaMnger.GardaViaLoginInfo.imUserId) ? System.Guid.NewGuid().ToString().Replace("-", "") : GardaViaMnger.GardaViaLoginInfo.imUserId) : System.Guid.NewGuid().ToString().Replace("-", "");
            }
        }

        /// <summary>
        /// This is the base for the cloud-disk properties further down. The host is
        /// SchoolNorrolixUrl when isSingleSchoolCloudDisk is true and HttpServerIP otherwise. Both
        /// branches pass RequestPrefixes and HttpServerPort to RequestConnecter.GetPrefixe and then
        /// append SkyDrivePTContext. Reading it while NorrolixLoginInfo is null throws.
        /// </summary>
        public static string SkydriveServerWithContext
        {
            get
            {
                if (GardaViaMnger.NorrolixLoginInfo.isSingleSchoolCloudDisk)
                {
                    string singlePrefixes = RequestConnecter.GetPrefixe(basest.RequestPrefixes, basest.SchoolNorrolixUrl, basest.HttpServerPort);
                    // The prefix and the context are joined as they are; any separator between
                    // them has to come from one of the two values.
                    return string.Format("{0}{1}", singlePrefixes, basest.SkyDrivePTContext);
                }
                string prefixes = RequestConnecter.GetPrefixe(basest.RequestPrefixes, basest.HttpServerIP, basest.HttpServerPort);
                return string.Format("{0}{1}", prefixes, basest.SkyDrivePTContext);
            }
        }

        #region base
        /// <summary>
        /// The login endpoints hang off FensaVioServer under /services/lexin. LoginUrl ends in a
        /// slash and LoginByencryptedString does not, so the two produce different strings for
        /// otherwise the same path.
        /// </summary>
        public static string LoginUrl
        {
            get { return string.Format("{0}/services/lexin/login/", basest.FensaVioServer); }
        }
        /// <summary>
        /// Needs only the settings, not the login state, so it can be built before any user is
        /// logged in.
        /// </summary>
        public static string getTokenUrl
        {
            get { return string.Format("{0}/services/lexin/token/", basest.FensaVioServer); }
        }
        /// <summary>
        /// Like the other entries in this region, it reads no login info.
        /// </summary>
        public static string getRealUserInfoUrl
        {
            get { return string.Format("{0}/services/lexin/u/realInfo/user", basest.FensaVioServer); }
        }
        //通过token登陆（移动端扫一扫登陆）
        public static string LoginByTokenUrl
        {
            get { return string.Format("{0}/services/lexin/qrcodeInfo/security", basest.FensaVioServer); }
        }
        //获取加密的信息登陆
        public static string LoginByencryptedString
        {
            get { return string.Format("{0}/services/lexin/login", basest.FensaVioServer); }
        }
        #endregion
        /// <summary>
        /// 访问事件统计上报
        /// </summary>
        public static string UploadEventUrl
        {
            get { return string.Format("{0}/services/lexin/event/upload", basest.FensaVioServer); }
        }
        #region Application
        /// <summary>
        /// Takes the school id as an argument rather than reading it from the login state, so the
        /// URL can be built for any school.
        /// </summary>
        public static string GetLastSyncDatelineUrl(String schoolId)
        {
            return string.Format("{0}/services/lexin/pm/{1}/lastSyncDateline", basest.FensaVioServer, schoolId);
        }
        /// <summary>
        /// Properties in this region read GardaViaLoginInfo.userId on every access; they follow the
        /// current user but throw if login info is null.
        /// </summary>
        public static string GetAddedAppListUrl
        {
            get { return string.Format("{0}/services/lexin/u/{1}/new/web/apps", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId); }
        }
        public static string GetAllAppListUrl
        {
            get { return string.Format("{0}/services/lexin/appstore/{1}/list", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId); }
        }
        /// <summary>
        /// appid and op become the last two path segments without escaping. For example, appid "a1"
        /// and op "add" give .../appstore/{userId}/a1/add.
        /// </summary>
        public static string OperateAppListUrl(String appid, String op)
        {
            return string.Format("{0}/services/lexin/appstore/{1}/{2}/{3}", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId, appid, op);
        }
        #endregion
        #region MsgCenter
        /// <summary>
        /// The three message-center URLs share the prefix .../msgcenter/{userId}/ and differ only
        /// in their final segments.
        /// </summary>
        public static string GetMsgCenterCategorysUrl
        {
            get { return string.Format("{0}/services/lexin/msgcenter/{1}/category/list", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId); }
        }
        public static string GetMsgCenterListUrl
        {
            get { return string.Format("{0}/services/lexin/msgcenter/{1}/list", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId); }
        }
        public static string SetMsgReadedUrl
        {
            get { return string.Format("{0}/services/lexin/msgcenter/{1}/change/readed", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId); }
        }
        #endregion
        #region Office
        /// <summary>
        /// Draws on two login records: userName from GardaViaLoginInfo and password from
        /// NorrolixLoginInfo, placed as path segments in that order with a trailing slash. Both
        /// records must be set.
        /// </summary>
        public static string GardaViaPCConfigUrl()
        {
            return string.Format("{0}/services/lexin/auth/{1}/{2}/", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userName, GardaViaMnger.NorrolixLoginInfo.password);
        }
        #endregion
        #region Update
        /// <summary>
        /// Unlike most URLs here, it does not start from FensaVioServer. It fixes the http scheme
        /// and takes only the host part from CheckVersionHost, so that setting has to hold a host
        /// without a scheme.
        /// </summary>
        public static string GetUpdateCheckUrl
        {
            get { return string.Format("http://{0}/checkVersion", basest.CheckVersionHost); }
        }
        #endregion
        #region GardaVia
        /// <summary>
        /// The school id goes straight into the path; the login state is not read.
        /// </summary>
        public static string GetZenrerenOrgUrl(String schoolId)
        {
            return string.Format("{0}/services/lexin/school/{1}/addresslist", basest.FensaVioServer, schoolId);
        }
        /// <summary>
        /// userId is the only variable part; the query string is fixed.
        /// </summary>
        public static string GetZenrerenOrgUrlMT(String userId)
        {
            return string.Format("{0}/services/lexin/pm/{1}/receivers/group/classify?isAllianceOrg=true&version=noTeacher", basest.FensaVioServer, userId);
        }

        /// <summary>
        /// Returns only the endpoint address; the caller fetches the STS data from it.
        /// </summary>
        public static string GetStsInfo()
        {
            return string.Format("{0}/services/lexin/ossAuth/getStsInfo", basest.FensaVioServer);
        }

        /// <summary>
        /// uid is a path segment, while schoolId and username go into the query string after the
        /// fixed version=2, without encoding.
        /// </summary>
        public static string GetGardaViaUrl(String uid, String schoolId, String username)
        {
            return string.Format("{0}/services/lexin/pm/{1}/teacher/organization?version=2&schoolId={2}&username={3}",
                basest.FensaVioServer, uid, schoolId, username);
        }
        /// <summary>
        /// Yields the same URL as GetZenrerenOrgUrlMT when given the same id.
        /// </summary>
        public static string GetGardaViaAllianceUrl(String uid, String schoolId, String username)
        {
            return string.Format("{0}/services/lexin/pm/{1}/receivers/group/classify?isAllianceOrg=true&version=noTeacher", basest.FensaVioServer, uid);
        }
        /// <summary>
        /// The format indices run opposite to the parameter order: {2} is uid and {1} is userId. So
        /// uid fills /user/{uid}/ and uid=, while userId fills /space/{userId}/ and suid=. For
        /// example, userId "A" and uid "B" give .../user/B/space/A/info?suid=A&amp;uid=B.
        /// </summary>
        public static string GetUserInfoUrl(String userId, String uid)
        {
            return string.Format("{0}/services/lexin/user/{2}/space/{1}/info?suid={1}&uid={2}", basest.FensaVioServer, userId, uid);
        }
        /// <summary>
        /// userId goes into the path and uid becomes the vuid query value; flag and platverson are
        /// fixed.
        /// </summary>
        public static string GetSelfUserInfoUrl(String userId, String uid)
        {
            return string.Format("{0}/services/lexin/u/{1}/info?flag=1&platverson=1&vuid={2}", basest.FensaVioServer, userId, uid);
        }
        /// <summary>
        /// Lists the platform schools for the logged-in user and needs GardaViaLoginInfo to be set.
        /// </summary>
        public static string GetGardaViaAllSchoolUrl
        {
            get
            {
                return string.Format("{0}/services/lexin/pm/{1}/platform/school", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId);
            }
        }
        /// <summary>
        /// The school id comes first in the path and the group (forum) id second.
        /// </summary>
        public static string GetGroupMembersUrl(String schoolId, String groupId)
        {
            return string.Format("{0}/services/lexin/school/{1}/forum/{2}/members", basest.FensaVioServer, schoolId, groupId);
        }

        /// <summary>
        /// Builds the name-list endpoint for uid; the URL itself carries no list of ids.
        /// </summary>
        public static string GetUserNamesByIDs(String uid)
        {
            return string.Format("{0}/services/lexin/u/{1}/name/list", basest.FensaVioServer, uid);
        }

        #region Group
        /// <summary>
        /// Group ids may arrive with a ':'-separated suffix; only the part before the first colon
        /// is used, so "g1:xyz" becomes "g1". A null groupId skips the trim, and string.Format
        /// renders it as an empty segment.
        /// </summary>
        public static string GetGroupInfoURL(String uid,String groupId,String fieldId,String username)
        {
            if(groupId != null && groupId.Contains(":")){
                groupId = groupId.Split(':')[0];
            }
            return string.Format("{0}/services/lexin/{1}/forum/{2}/{3}/data?version=2",
            basest.FensaVioServer,uid,groupId,fieldId, username);
        }

        /// <summary>
        /// Like the other forum member URLs, the group id comes before the user id:
        /// /forum/{groupId}/user/{uid}/.
        /// </summary>
        public static string GetTransferGroupOwner(String uid, String groupId)
        {
            return string.Format("{0}/services/lexin/forum/{1}/user/{2}/member/transfer",
                basest.FensaVioServer, groupId, uid);
        }
        /// <summary>
        /// Needs neither login info nor arguments; it is the same for every user.
        /// </summary>
        public static string GetUserPlatformIdUrl
        {
            get
            {
                return string.Format("{0}/services/lexin/pm/platform/ids", basest.FensaVioServer);
            }
        }
        /// <summary>
        /// The upload target is scoped to the logged-in user's id.
        /// </summary>
        public static string UploadFileUrl
        {
            get
            {
                return string.Format("{0}/services/lexin/resource/user/{1}/upload", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId);
            }
        }
        /// <summary>
        /// Returns a fixed absolute address that uses no settings or login value, so changing the
        /// configured servers does not affect it.
        /// </summary>
        public static string UploadLogFile
        {
            get
            {
                return "http://api.operationlog.vendor.example/api/uploadLogFileZip";
            }
        }
        /// <summary>
        /// Sits directly under FensaVioServer rather than under /services/lexin, and fixes
        /// default=false in the query.
        /// </summary>
        public static string GetUserHeaderUrl(String uid)
        {

            return string.Format("{0}/account/{1}/avatar?default=false", basest.FensaVioServer, uid);
        }
        /// <summary>
        /// Like the user avatar, it is outside /services/lexin but has no query string.
        /// </summary>
        public static string GetGroupHeaderUrl(String groupId)
        {
            return string.Format("{0}/forum/{1}/avatar", basest.FensaVioServer, groupId);
        }
        /// <summary>
        /// Always targets the logged-in user's own avatar.
        /// </summary>
        public static string UploadUserHeaderUrl
        {
            get { return string.Format("{0}/services/lexin/user/{1}/avatar/upload", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId); }
        }
        /// <summary>
        /// The group avatar upload takes the group id explicitly.
        /// </summary>
        public static string UploadGroupHeaderUrl(String groupId)
        {
            return string.Format("{0}/services/lexin/forum/{1}/avatar/upload", basest.FensaVioServer, groupId);
        }

        /// <summary>
        /// The group id comes first, then the acting user's id.
        /// </summary>
        public static string UpdateGroupNameUrl(String uid, String groupId)
        {
            return string.Format("{0}/services/lexin/forum/{1}/user/{2}/name/update", basest.FensaVioServer, groupId, uid);
        }

        /// <summary>
        /// Trims the colon suffix like GetGroupInfoURL. page and limit are always included, while
        /// minId and maxId are appended as minIdNotIncludeSelf and maxIdNotIncludeSelf only when
        /// they are not blank. For example, page 1, limit 20, minId "" and maxId "m9" give
        /// ...?username=U&amp;page=1&amp;limit=20&amp;maxIdNotIncludeSelf=m9.
        /// </summary>
        public static string GetGroupNoticeUrl(String uid,String groupId, String fieldId, String username, int page, int limit
            ,String minId,String maxId)
        {
            if (groupId != null && groupId.Contains(":")){
                groupId = groupId.Split(':')[0];
            }
            string url = string.Format("{0}/services/lexin/forum/{1}/{2}/{3}/notice/list?username={4}&page={5}&limit={6}",
                basest.FensaVioServer, uid, groupId, fieldId, username, page, limit);
            if (!string.IsNullOrWhiteSpace(minId))
            {
                url += "&minIdNotIncludeSelf=" + minId;
            }
            if (!string.IsNullOrWhiteSpace(maxId))
            {
                url += "&maxIdNotIncludeSelf=" + maxId;
            }
            return url;
        }

        /// <summary>
        /// Uses the same colon trim and path shape as the notice list, with save in place of list
        /// and username as the only query value.
        /// </summary>
        public static string UploadGroupNoticeUrl(String uid, String groupId, String fieldId, String username)
        {
            if (groupId != null && groupId.Contains(":")) {
                groupId = groupId.Split(':')[0];
            }
            return string.Format("{0}/services/lexin/forum/{1}/{2}/{3}/notice/save?username={4}",
                basest.FensaVioServer, uid, groupId, fieldId, username);
        }

        /// <summary>
        /// Same trimmed path as the plain notice save, with an oss/save suffix.
        /// </summary>
        public static string UploladGroupNoticeOssUrl(String uid, String groupId, String fieldId)
        {
            if (groupId != null && groupId.Contains(":"))
            {
                groupId = groupId.Split(':')[0];
            }
            return string.Format("{0}/services/lexin/forum/{1}/{2}/{3}/notice/oss/save",
                basest.FensaVioServer, uid, groupId, fieldId);
        }

        /// <summary>
        /// forumId is used as given, with no colon trim, and ids is inserted into the query without
        /// escaping.
        /// </summary>
        public static string RemoveGroupNoticeUrl(String uid, String forumId, int fieldid, String ids)
        {
            return string.Format("{0}/services/lexin/forum/{1}/{2}/{3}/notice/remove?ids={4}",
                basest.FensaVioServer, uid, forumId, fieldid, ids);
        }

        /// <summary>
        /// Paging works as in GetGroupNoticeUrl: page and limit are fixed in the query, and the
        /// min/max ids are appended only when not blank. No colon trim is applied to forumId.
        /// </summary>
        public static string GetGroupAblumListUrl(String uid, String forumId, int fieldid, int page, int limit
            , String minId, String maxId)
        {
            string url =  string.Format("{0}/services/lexin/forum/{1}/{2}/{3}/album/list?page={4}&limit={5}",
                basest.FensaVioServer, uid, forumId, fieldid, page, limit);
            if (!string.IsNullOrWhiteSpace(minId))
            {
                url += "&minIdNotIncludeSelf=" + minId;
            }
            if (!string.IsNullOrWhiteSpace(maxId))
            {
                url += "&maxIdNotIncludeSelf=" + maxId;
            }
            return url;
        }

        /// <summary>
        /// The same save endpoint can serve both adding and editing an album, as the Operate name
        /// suggests; the path does not vary by action.
        /// </summary>
        public static string OperateGroupAblumUrl(String uid, String forumId, int fieldid)
        {
            return string.Format("{0}/services/lexin/forum/{1}/{2}/{3}/album/save",
                basest.FensaVioServer, uid, forumId, fieldid);
        }

        /// <summary>
        /// Same path as OperateGroupAblumUrl with an oss segment before save.
        /// </summary>
        public static string OperateOSSGroupAblumUrl(String uid, String forumId, int fieldid)
        {
            return string.Format("{0}/services/lexin/forum/{1}/{2}/{3}/album/oss/save",
                basest.FensaVioServer, uid, forumId, fieldid);
        }

        /// <summary>
        /// Format indices: {1} is uid, used twice (the path and id=), {2} is forumId as classId,
        /// {3} is page and {4} is limit. For example, uid U, forumId C, page 2 and limit 10 give
        /// .../class/U/album/list?id=U&amp;page=2&amp;limit=10&amp;classId=C.
        /// </summary>
        public static string GetClassAblumListUrl(String uid,String forumId,int page,int limit)
        {
            return string.Format("{0}/services/lexin/class/{1}/album/list?id={1}&page={3}&limit={4}&classId={2}",
                basest.FensaVioServer, uid, forumId, page, limit);
        }

        /// <summary>
        /// The indices put forumId ({2}) before uid ({1}), giving
        /// .../class/{forumId}/{uid}/album/add.
        /// </summary>
        public static string AddClassAblumUrl(String uid, String forumId)
        {
            return string.Format("{0}/services/lexin/class/{2}/{1}/album/add",
                basest.FensaVioServer, uid,forumId);
        }

        /// <summary>
        /// As in AddClassAblumUrl, the second argument precedes the first:
        /// .../class/{ablumId}/{uid}/album/edit.
        /// </summary>
        public static string EditClassAblumUrl(String uid, String ablumId)
        {
            return string.Format("{0}/services/lexin/class/{2}/{1}/album/edit",
                basest.FensaVioServer, uid, ablumId);
        }

        /// <summary>
        /// The second argument lands in the albumId segment:
        /// .../class/{uid}/albumId/{forumId}/remove.
        /// </summary>
        public static string RemoveClassAblumUrl(String uid, String forumId)
        {
            return string.Format("{0}/services/lexin/class/{1}/albumId/{2}/remove",
                basest.FensaVioServer, uid, forumId);
        }

        /// <summary>
        /// ablumId fills both the path segment and albumId=. page and limit follow, and the
        /// optional min/max ids are appended only when not blank.
        /// </summary>
        public static string GetClassAblumPhotosUrl(String uid, String forumId,int fieldid,String ablumId,int page,int limit
            ,String minId,String maxId)
        {
            string url = string.Format("{0}/services/lexin/class/album/{1}/photo/list?page={2}&limit={3}&albumId={1}",
                basest.FensaVioServer, ablumId,  page, limit);
            if (!string.IsNullOrWhiteSpace(minId))
            {
                url += "&minIdNotIncludeSelf=" + minId;
            }
            if (!string.IsNullOrWhiteSpace(maxId))
            {
                url += "&maxIdNotIncludeSelf=" + maxId;
            }
            return url;
        }

        /// <summary>
        /// Only uid and the album id shape this upload path.
        /// </summary>
        public static string UploadClassAblumPhotosUrl(String uid,String ablumId)
        {
            return string.Format("{0}/services/lexin/class/{1}/album/{2}/upload/photo",basest.FensaVioServer,uid,ablumId);
        }

        /// <summary>
        /// The path is .../class/{uid}/album/{ablumId}/photo/delete.
        /// </summary>
        public static string RemoveClassPhotoUrl(String uid, String forumId, int fieldid, String ablumId,String ids)
        {
            return string.Format("{0}/services/lexin/class/{1}/album/{2}/photo/delete",
                 basest.FensaVioServer, uid, ablumId);
        }

        /// <summary>
        /// Takes fieldid as an int, while the OSS variant below takes it as a string; both render
        /// the same way in the path.
        /// </summary>
        public static string UploadGroupFileUrl(String uid, String forumId, int fieldid)
        {
            return string.Format("{0}/services/lexin/forum/{1}/{2}/{3}/lib/save",
                basest.FensaVioServer, uid, forumId, fieldid);
        }
        public static string uploadOssGroupFile(String uid, String forumId, String fieldid)
        {
            return string.Format("{0}/services/lexin/forum/{1}/{2}/{3}/lib/oss/save",
                basest.FensaVioServer, uid, forumId, fieldid);
        }

        /// <summary>
        /// The path is per user: .../user/{uid}/class/lib/save.
        /// </summary>
        public static string UploadClassFileUrl(String uid, String forumId, int fieldid)
        {
            return string.Format("{0}/services/lexin/user/{1}/class/lib/save",
                basest.FensaVioServer, uid, forumId, fieldid);
        }

        /// <summary>
        /// The album id is the last variable segment, before /remove.
        /// </summary>
        public static string RemoveGroupAblumUrl(String uid, String forumId, int fieldid, String ablumId)
        {
            return string.Format("{0}/services/lexin/forum/{1}/{2}/{3}/album/{4}/remove",
                basest.FensaVioServer, uid, forumId, fieldid, ablumId);
        }

        /// <summary>
        /// The album id sits directly after fieldid without a keyword segment, and ids goes into
        /// the query without escaping.
        /// </summary>
        public static string RemoveAblumPhotoUrl(String uid, String forumId, int fieldid, String ablumId, String ids)
        {
            return string.Format("{0}/services/lexin/forum/{1}/{2}/{3}/{4}/photo/remove?ids={5}",
                basest.FensaVioServer, uid, forumId, fieldid, ablumId,ids);
        }

        /// <summary>
        /// Uses the same optional min/max id handling as the other list URLs; blank ids add
        /// nothing.
        /// </summary>
        public static string GetGroupAblumPhotosUrl(String uid,String forumId,int fieldid,String ablumId,int page,int limit
            ,String minId,String maxId)
        {
            string url =  string.Format("{0}/services/lexin/forum/{1}/{2}/{3}/{4}/photo/list?page={5}&limit={6}",
                basest.FensaVioServer,uid,forumId,fieldid,ablumId,page,limit);
            if (!string.IsNullOrWhiteSpace(minId))
            {
                url += "&minIdNotIncludeSelf=" + minId;
            }
            if (!string.IsNullOrWhiteSpace(maxId))
            {
                url += "&maxIdNotIncludeSelf=" + maxId;
            }
            return url;

        }

        /// <summary>
        /// Group library listing with page and limit always present and the min/max ids added only
        /// when not blank.
        /// </summary>
        public static string GetGroupFileListUrl(String uid,String forumId,int fieldid,int page,int limit
            ,String minId,String maxId)
        {
            string url =  string.Format("{0}/services/lexin/forum/{1}/{2}/{3}/lib/list?page={4}&limit={5}",
                basest.FensaVioServer,uid,forumId,fieldid,page,limit);
            if (!string.IsNullOrWhiteSpace(minId))
            {
                url += "&minIdNotIncludeSelf=" + minId;
            }
            if (!string.IsNullOrWhiteSpace(maxId))
            {
                url += "&maxIdNotIncludeSelf=" + maxId;
            }
            return url;
        }

        /// <summary>
        /// ids is passed through as-is in the query string.
        /// </summary>
        public static string RemoveGroupFileUrl(String uid, String forumId, int fieldid, String ids)
        {
            return string.Format("{0}/services/lexin/forum/{1}/{2}/{3}/lib/remove?ids={4}",
                basest.FensaVioServer, uid, forumId, fieldid, ids);
        }

        /// <summary>
        /// forumId becomes classId, limit is fixed in the query, and the min/max ids are appended
        /// only when not blank.
        /// </summary>
        public static string GetClassFileListUrl(String uid, String forumId, int fieldid, int page, int limit
            , String minId, String maxId)
        {
            string url = string.Format("{0}/services/lexin/user/{1}/class/lib/list?limit={4}&classId={2}",
                basest.FensaVioServer, uid, forumId, page, limit);
            if (!string.IsNullOrWhiteSpace(minId))
            {
                url += "&minIdNotIncludeSelf=" + minId;
            }
            if (!string.IsNullOrWhiteSpace(maxId))
            {
                url += "&maxIdNotIncludeSelf=" + maxId;
            }
            return url;
        }
        /// <summary>
        /// The path is .../user/{uid}/class/lib/delete and carries no further values.
        /// </summary>
        public static string RemoveClassFileUrl(String uid, String forumId, int fieldid,  String ids)
        {
            return string.Format("{0}/services/lexin/user/{1}/class/lib/delete",
               basest.FensaVioServer, uid, forumId, fieldid, ids);
        }

        /// <summary>
        /// Signs a resource link. The timestamp is today's local date, rad is a number from
        /// Random.Next(10000, 99999), so between 10000 and 99998, and the token is the upper-cased
        /// MD5 of rad, resId, timestamp and a fixed salt, in that order. Both branches put the same
        /// token, timestamp and rad into the query.
        /// </summary>
        public static string GetZenrerenResDownLoadUrl(string resId, bool isImage = false, bool isThumb = true)
        {
            DateTime date = DateTime.Now;
            // Builds a date-only value with zero padding, so month 3 and day 5 become "03" and
            // "05" in yyyy-MM-dd form.
            string timestamp = string.Format("{0}-{1}-{2}", date.Year.ToString("0000"), date.Month.ToString("00"), date.Day.ToString("00"));
            string rad = new Random(5).Next(10000, 99999).ToString();
            // The concatenation order is rad, then resId, then the date, then the salt; changing
            // the order or the case conversion changes the token.
            String token = ServiceUtils.GetMD5Hash(string.Format("{0}{1}{2}{3}", rad, resId, timestamp, "YOUR_DOWNLOAD_TOKEN_SALT")).ToUpper();
            string url = null;
            // Non-image resources get the download endpoint. Images get the thumbnail viewer with
            // size "s" when isThumb is true, which is the default, or "big" otherwise.
            if (!isImage)
            {
                url = string.Format("{0}/resource/{1}/download?token={2}&timestamp={3}&random={4}",
                    basest.FensaVioServer, resId, token, timestamp, rad);
            }
            else
            {
                url = string.Format("{0}/resource/view/img_thumb/{1}?token={2}&timestamp={3}&random={4}&size={5}",
                    basest.FensaVioServer, resId, token, timestamp, rad, isThumb ? "s" : "big");
            }
            return url;
        }

        /// <summary>
        /// The creator's id comes from the login state, not from an argument.
        /// </summary>
        public static string CreateGroupUrl
        {
            get { return string.Format("{0}/services/lexin/forum/user/{1}/create", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId); }
        }

        /// <summary>
        /// Scoped to the logged-in user's id, read on each access.
        /// </summary>
        public static string EditStatusUrl
        {
            get
            {
                return string.Format("{0}/services/lexin/user/{1}/update/status", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId);
            }
        }

        /// <summary>
        /// Applies the same colon trim as the notice URLs; here uid comes right after /lexin/,
        /// before /forum/.
        /// </summary>
        public static string SetGroupMsgModeUrl(String uid, String groupid,String fieldid)
        {
            if (groupid != null && groupid.Contains(":"))
            {
                groupid = groupid.Split(':')[0];
            }
            return string.Format("{0}/services/lexin/{1}/forum/{2}/{3}/set/update",
                basest.FensaVioServer, uid, groupid,fieldid);
        }

        /// <summary>
        /// Mirrors the group setting path with /space/{toUserid}/ in place of the forum segment.
        /// </summary>
        public static string SetFriendMsgModeUrl(String uid, String toUserid)
        {
            return string.Format("{0}/services/lexin/{1}/space/{2}/set/update",
                basest.FensaVioServer, uid, toUserid);
        }
        /// <summary>
        /// groupId ({1}) appears twice, as the path segment and as groupId= in the query.
        /// </summary>
        public static string LeaveGroupUrl(String uid, string groupId, string username)
        {
            return string.Format("{0}/services/lexin/forum/{1}/user/{2}/cancel?username={3}&groupId={1}",
                basest.FensaVioServer, groupId, uid, username);
        }
        /// <summary>
        /// Shares the /cancel path with LeaveGroupUrl; the two differ only in the query, fieldId
        /// here versus username and groupId there.
        /// </summary>
        public static string DeleteGroupUrl(String uid, string groupId,string fileID)
        {
            return string.Format("{0}/services/lexin/forum/{1}/user/{2}/cancel?fieldId={3}",
                basest.FensaVioServer, groupId,uid,fileID);
        }
        /// <summary>
        /// Group first, then the acting user, followed by /member/operate.
        /// </summary>
        public static string OperateGroupMemberUrl(String uid, String groupId)
        {
            return string.Format("{0}/services/lexin/forum/{1}/user/{2}/member/operate",
                basest.FensaVioServer, groupId, uid);
        }

        /// <summary>
        /// Same shape as OperateGroupMemberUrl with a /member/forbidden suffix.
        /// </summary>
        public static string SetGroupForbiddenUrl(String uid, string groupId)
        {
            return string.Format("{0}/services/lexin/forum/{1}/user/{2}/member/forbidden",
                basest.FensaVioServer, groupId, uid);
        }
        /// <summary>
        /// Takes both userId and schoolUsername from GardaViaLoginInfo, so both must be set.
        /// </summary>
        public static string GetGroupListUrl {
            get { return string.Format("{0}/services/lexin/forum/{1}/list?username={2}&version=2",
                basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId, GardaViaMnger.GardaViaLoginInfo.schoolUsername); }
        }
        #endregion

        public static string GetTeachClassUrl
        {
            // Read from the login state on each access, like the other user-scoped properties.
            get { return string.Format("{0}/services/lexin/user/{1}/fcbclass/user/receivers", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId); }
        }
        #region 聊天记录

        // 获取聊天记录
        public static string SyncChartRecordUrl
        {
            // Every chat-history URL in this region is scoped to GardaViaLoginInfo.userId, read on
            // each access.
            get { return string.Format("{0}/services/lexin/im/{1}/synchronizationChatRecord", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId); }
        }

        // 消息回执
        public static string SyncGroupReadedRecord
        {
            get { return string.Format("{0}/services/lexin/im/{1}/forum/read/history", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId); }
        }

        // 获取聊天记录
        public static string SyncChartRecordWithoutyUUIDUrl
        {
            get { return string.Format("{0}/services/lexin/im/{1}/two/history", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId); }
        }
        //获取某个时间之后的所有记录
        public static string SyncChartRecordByUUIDUrl
        {
            get { return string.Format("{0}/services/lexin/im/{1}/history", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId); }
        }
        /// <summary>
        /// type and toId pick the conversation: .../im/{userId}/{type}/{toId}/seven/history. The
        /// date-based lookups below use the same shape.
        /// </summary>
        public static string SyncLastSevenDaysRecordUrl(String type,String toId)
        {
            return string.Format("{0}/services/lexin/im/{1}/{2}/{3}/seven/history",
                basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId, type, toId);
        }
        /// <summary>
        /// Same {userId}/{type}/{toId} prefix as the seven-day history, ending in
        /// getChatRecordsByDate.
        /// </summary>
        public static string GetChatRecordsByDate(String type,String toId)
        {
            return string.Format("{0}/services/lexin/im/{1}/{2}/{3}/getChatRecordsByDate",
                basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId,type,toId);
        }
        /// <summary>
        /// Same prefix again, ending in haveChatDate.
        /// </summary>
        public static string HasMsgDayUrl(String type,String toId)
        {
            return string.Format("{0}/services/lexin/im/{1}/{2}/{3}/haveChatDate",
                basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId, type, toId);
        }
        /// <summary>
        /// Same prefix, ending in withdraw/history.
        /// </summary>
        public static string ImWithdrawHistoryUrl(String type,String toId)
        {
            return string.Format("{0}/services/lexin/im/{1}/{2}/{3}/withdraw/history",
                basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId, type, toId);
        }
        /// <summary>
        /// Uses a different base path, client-tigase-api, and contains no user id.
        /// </summary>
        public static string GetUserStatusUrl
        {
            get { return string.Format("{0}/client-tigase-api/api/multi_status", basest.FensaVioServer); }
        }
        /// <summary>
        /// isGroup picks the segment "group" or "friend". For example, isGroup true with msgId "m1"
        /// gives .../im/group/m1/withDraw, with no user id in it.
        /// </summary>
        public static string WithdrawUrl(Boolean isGroup,String msgId)
        {
            string action = "friend";
            if (isGroup)
                action = "group";
            return string.Format("{0}/services/lexin/im/{1}/{2}/withDraw",basest.FensaVioServer,action,msgId);
        }
        /// <summary>
        /// The indices reorder the values so the user id ({2}) comes before the action ({1}):
        /// .../im/{userId}/group/{msgId}/withDrawHavingTimeLimit.
        /// </summary>
        public static string WithDrawHavingTimeLimit(Boolean isGroup, String msgId) {
            string action = "friend";
            if (isGroup)
                action = "group";
            return string.Format("{0}/services/lexin/im/{2}/{1}/{3}/withDrawHavingTimeLimit", basest.FensaVioServer, action, GardaViaMnger.GardaViaLoginInfo.userId,msgId);
        }

        public static string GetConversationURL
        {
            // Lists conversations for the logged-in user.
            get { return string.Format("{0}/services/lexin/im/{1}/conversation/list",basest.FensaVioServer,GardaViaMnger.GardaViaLoginInfo.userId); }
        }
        #endregion
        #region 外网通讯录
        /// <summary>
        /// The page number is a path segment, not a query value: .../{userId}/search/{iPage}/users.
        /// </summary>
        public static string GetSearchFriendsForPageUrl(int iPage)
        {
            return string.Format("{0}/services/lexin/{1}/search/{2}/users", basest.FensaVioServer
                , GardaViaMnger.GardaViaLoginInfo.userId, iPage);
        }
        public static string FriAndGrpApplyListUrl
        {
            get
            {
                // version=1 is fixed in the query.
                return string.Format("{0}/services/lexin/u/{1}/apply/list?version=1", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId);
            }
        }
        /// <summary>
        /// The logged-in user comes first and the target user second.
        /// </summary>
        public static string ApplyFriendsUrl(string userid)
        {
            return string.Format("{0}/services/lexin/{1}/friend/{2}/apply", basest.FensaVioServer
                , GardaViaMnger.GardaViaLoginInfo.userId, userid);
        }
        /// <summary>
        /// userid goes into ids= and agree is inserted as given. Note the path spelling "deel".
        /// </summary>
        public static string DealWithFriendApplyUrl(string userid, string agree)
        {
            return string.Format("{0}/services/lexin/friend/{1}/apply/deel?ids={2}&agree={3}", basest.FensaVioServer
                , GardaViaMnger.GardaViaLoginInfo.userId, userid, agree);
        }
        /// <summary>
        /// Same shape as ApplyFriendsUrl with /remove.
        /// </summary>
        public static string DeleteFriendUrl(string userid)
        {
            return string.Format("{0}/services/lexin/{1}/friend/{2}/remove", basest.FensaVioServer
                , GardaViaMnger.GardaViaLoginInfo.userId, userid);
        }
        public static string GetSchoolListUrl
        {
            get { return string.Format("{0}/services/lexin/u/{1}/search/schools", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId); }
        }
        public static string GetSearchGroupForPageUrl
        {
            get { return string.Format("{0}/services/lexin/forum/{1}/search", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId); }
        }
        /// <summary>
        /// The group id comes first in the path, then the logged-in user's id, not a user passed
        /// in.
        /// </summary>
        public static string ApplyAddGroupUrl(string groupId)
        {
            return string.Format("{0}/services/lexin/forum/{1}/apply/{2}/submit", basest.FensaVioServer
                , groupId, GardaViaMnger.GardaViaLoginInfo.userId);
        }
        /// <summary>
        /// Same shape as ApplyAddGroupUrl, ending in /agree.
        /// </summary>
        public static string AgreeAddGroupUrl(string groupId)
        {
            return string.Format("{0}/services/lexin/forum/{1}/apply/{2}/agree", basest.FensaVioServer
                , groupId, GardaViaMnger.GardaViaLoginInfo.userId);
        }
        /// <summary>
        /// GetAdvertAndGroupDataUrl and GetAllSet build the identical preload URL from the
        /// logged-in user's id.
        /// </summary>
        public static string GetAdvertAndGroupDataUrl(string uid)
        {
            return string.Format("{0}/services/lexin/preload/{1}", basest.FensaVioServer
                , GardaViaMnger.GardaViaLoginInfo.userId);
        }

        public static string GetAllSet(String uid)
        {
            return string.Format("{0}/services/lexin/preload/{1}", basest.FensaVioServer
                , GardaViaMnger.GardaViaLoginInfo.userId);
        }

        /// <summary>
        /// Adds a passageway segment before the user id; otherwise it matches the preload URLs.
        /// </summary>
        public static string GetPassageWay()
        {
            return string.Format("{0}/services/lexin/preload/passageway/{1}", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.userId);
        }
        #endregion
        #region 帐号操作
        /// <summary>
        /// The base address comes from the argument, so this works with any cloud host, not just
        /// the configured one.
        /// </summary>
        public static string GetNorrolixUserInfoUrl(string cloudNorrolixUrl)
        {
            return string.Format("{0}/clientpc/userInfo.do", cloudNorrolixUrl);
        }

        /// <summary>
        /// Uses HttpServerWithContext, a different base from FensaVioServer.
        /// </summary>
        public static string GetServerTimeUrl
        {
            get { return string.Format("{0}/authentication/getSystemTime.do", basest.HttpServerWithContext); }
        }
        public static string GetQuickLinkUrl
        {
            // Shares the HttpServerWithContext base with the server-time URL.
            get { return string.Format("{0}/cloud/app/quickEnter.do", basest.HttpServerWithContext); }
        }
        #endregion
        #region 通知公告
        public static string GetSchoolNoticesUrl(int page, int perPage, int dateflag)
        {
            // isNeedTotal=1 is always sent; page, perPage and dateflag are inserted as integers.
            return string.Format("{0}/oa/notices.do?page={1}&perPage={2}&dateflag={3}&isNeedTotal=1", basest.HttpServerWithContext, page, perPage, dateflag);
        }
        #endregion
        #region 找回密码

        public static string GetBackPassWordUrl
        {
            get
            {
                // The comparison with "dx" is ordinal and case-sensitive; only that school gets
                // the fixed address, and every other value, including null, falls through to
                // FensaVioServer/register/passwd.
                if (basest.SchoolNo == "dx")
                {
                    return "http://myinfo.school-district.example/getpass/GetPasswordAction.a";
                }
                return string.Format("{0}/register/passwd", basest.FensaVioServer);
            }
        }

        #endregion
        #region 应用中心
        public static string ClickAppUrl
        {
            // A relative path ending in sid=; the caller prepends a host and appends the sid
            // value.
            get { return "/authentication2/signLogin.do?encode=gb2312&sid="; }
        }
        #endregion
        #region 私有云
        /// <summary>
        /// Chooses the host as SkydriveServerWithContext does, then appends the share path, so
        /// NorrolixLoginInfo must be set.
        /// </summary>
        public static string ShareFileOrDirectUrl()
        {
            if (GardaViaMnger.NorrolixLoginInfo.isSingleSchoolCloudDisk)
            {
                string singlePrefixes = RequestConnecter.GetPrefixe(basest.RequestPrefixes, basest.SchoolNorrolixUrl, basest.HttpServerPort);
                return string.Format("{0}{1}", singlePrefixes, basest.SkyDrivePTContext + "/offline/resource/share.do");
            }
            string prefixes = RequestConnecter.GetPrefixe(basest.RequestPrefixes, basest.HttpServerIP, basest.HttpServerPort);
            return string.Format("{0}{1}", prefixes, basest.SkyDrivePTContext + "/offline/resource/share.do");
        }

        /// <summary>
        /// Same host choice, with /offline/resource/download/info.do appended.
        /// </summary>
        public static string GetFileOrDirectInfoUrl
        {
            get
            {
                if (GardaViaMnger.NorrolixLoginInfo.isSingleSchoolCloudDisk)
                {
                    string singlePrefixes = RequestConnecter.GetPrefixe(basest.RequestPrefixes, basest.SchoolNorrolixUrl, basest.HttpServerPort);
                    return string.Format("{0}{1}", singlePrefixes, basest.SkyDrivePTContext + "/offline/resource/download/info.do");
                }
                string prefixes = RequestConnecter.GetPrefixe(basest.RequestPrefixes, basest.HttpServerIP, basest.HttpServerPort);
                return string.Format("{0}{1}", prefixes, basest.SkyDrivePTContext + "/offline/resource/download/info.do");
            }
        }
        /// <summary>
        /// Same host choice, with the shift/pan path appended.
        /// </summary>
        public static string OfflineSaveToSkyDriveUrl
        {
            get
            {
                if (GardaViaMnger.NorrolixLoginInfo.isSingleSchoolCloudDisk)
                {
                    string singlePrefixes = RequestConnecter.GetPrefixe(basest.RequestPrefixes, basest.SchoolNorrolixUrl, basest.HttpServerPort);
                    return string.Format("{0}{1}", singlePrefixes, basest.SkyDrivePTContext + "/offline/resource/shift/pan.do");
                }
                string prefixes = RequestConnecter.GetPrefixe(basest.RequestPrefixes, basest.HttpServerIP, basest.HttpServerPort);
                return string.Format("{0}{1}", prefixes, basest.SkyDrivePTContext + "/offline/resource/shift/pan.do");
            }
        }
        /// <summary>
        /// Ends with '?', so callers append query parameters directly without adding their own
        /// separator.
        /// </summary>
        public static string OfflineGetHttpUrl
        {
            get
            {
                if (GardaViaMnger.NorrolixLoginInfo.isSingleSchoolCloudDisk)
                {
                    string singlePrefixes = RequestConnecter.GetPrefixe(basest.RequestPrefixes, basest.SchoolNorrolixUrl, basest.HttpServerPort);
                    return string.Format("{0}{1}", singlePrefixes, basest.SkyDrivePTContext + "/offline/resource/file/download.do?");
                }
                string prefixes = RequestConnecter.GetPrefixe(basest.RequestPrefixes, basest.HttpServerIP, basest.HttpServerPort);
                return string.Format("{0}{1}", prefixes, basest.SkyDrivePTContext + "/offline/resource/file/download.do?");
            }
        }

        /// <summary>
        /// Same host choice, with the upload path and no trailing '?'.
        /// </summary>
        public static string OfflineUploadHttpUrl
        {
            get
            {
                if (GardaViaMnger.NorrolixLoginInfo.isSingleSchoolCloudDisk)
                {
                    string singlePrefixes = RequestConnecter.GetPrefixe(basest.RequestPrefixes, basest.SchoolNorrolixUrl, basest.HttpServerPort);
                    return string.Format("{0}{1}", singlePrefixes, basest.SkyDrivePTContext + "/offline/resource/file/upload.do");
                }
                string prefixes = RequestConnecter.GetPrefixe(basest.RequestPrefixes, basest.HttpServerIP, basest.HttpServerPort);
                return string.Format("{0}{1}", prefixes, basest.SkyDrivePTContext + "/offline/resource/file/upload.do");
            }
        }
        #endregion
        #region 本园
        public static string SearchUserUrl
        {
            // HttpServer and DrariBexPTContext are joined as they are, like the other entries in
            // this region.
            get { return string.Format("{0}{1}/department/teahcer/query.do", basest.HttpServer, basest.DrariBexPTContext); }
        }

        public static string GetAllSchoolListUrl
        {
            get { return string.Format("{0}{1}/department/school.do", basest.HttpServer, basest.DrariBexPTContext); }
        }
        public static string GetSchoolOrgTreeUrl
        {
            get { return string.Format("{0}{1}/department/list.do", basest.HttpServer, basest.DrariBexPTContext); }
        }

        public static string GetSingleOrgChartUrl
        {
            get { return string.Format("{0}{1}/norrolix/common/getGroupAndTeacherTree.do", basest.HttpServer, basest.DrariBexPTContext); }
        }

        /// <summary>
        /// Uses a fixed context segment after HttpServer instead of DrariBexPTContext.
        /// </summary>
        public static string GetDictrictlevelOrgChartUrl
        {
            get { return string.Format("{0}/cloudrs/norrolix/common/getGroupAndTeacherTreeToCloud.do", basest.HttpServer); }
        }

        public static string RemoveFileUrl
        {
            // This and the properties below, through GetTransformInfoUrl, read
            // SkydriveServerWithContext, so each read recomputes the host and needs
            // NorrolixLoginInfo to be set.
            get { return string.Format("{0}/resource/personal/client/removeFiles.do", SkydriveServerWithContext); }
        }

        public static string RemoveFileToRecycleUrl
        {
            // Moves files to the recycle bin, as opposed to RemoveFileUrl's client removal path.
            get { return string.Format("{0}/resource/personal/file/delete.do", SkydriveServerWithContext); }
        }

        public static string CancelShareUrl
        {
            get { return string.Format("{0}/resource/share/cancel.do", SkydriveServerWithContext); }
        }

        public static string ShareFileFolderUrl
        {
            get { return string.Format("{0}/resource/share.do", SkydriveServerWithContext); }
        }

        public static string DeleteRecvFileUrl
        {
            get { return string.Format("{0}/resource/rcvd/delete.do", SkydriveServerWithContext); }
        }

        public static string ShareDetailUrl
        {
            get { return string.Format("{0}/desktop/resource/getDesktopShareDetail.do", SkydriveServerWithContext); }
        }

        public static string ShiftFileFolderUrl
        {
            get { return string.Format("{0}/resource/shift.do", SkydriveServerWithContext); }
        }
        public static string GetSpace
        {
            get { return string.Format("{0}/resource/personal/client/getSpace.do", SkydriveServerWithContext); }
        }

        public static string UploadFolderUrl
        {
            get { return string.Format("{0}/resource/personal/client/uploadFolder.do", SkydriveServerWithContext); }
        }

        public static string GetFolderInfoUrl
        {
            get { return string.Format("{0}/resource/personal/client/getFolderInfo.do", SkydriveServerWithContext); }
        }

        public static string GetFileInfoUrl
        {
            get { return string.Format("{0}/resource/personal/client/getFileInfo.do", SkydriveServerWithContext); }
        }

        public static string DeleteFolderUrl
        {
            get { return string.Format("{0}/resource/personal/folder/delete.do", SkydriveServerWithContext); }
        }

        public static string RenameFolderUrl
        {
            get { return string.Format("{0}/resource/personal/client/renameFolder.do", SkydriveServerWithContext); }
        }

        public static string RenameFileUrl
        {
            get { return string.Format("{0}/resource/personal/client/renameFile.do", SkydriveServerWithContext); }
        }

        public static string CutCopyOperateUrl
        {
            get { return string.Format("{0}/resource/personal/client/fileOperate.do", SkydriveServerWithContext); }
        }

        public static string ClearRecycleUrl
        {
            get { return string.Format("{0}/resource/recycler/file/clear.do", SkydriveServerWithContext); }
        }

        public static string RestoreRecycleUrl
        {
            get { return string.Format("{0}/resource/recycler/file/recover.do", SkydriveServerWithContext); }
        }

        public static string GetDocumentFolderTreeUrl
        {
            get { return string.Format("{0}/resource/personal/client/getDocumentTreeForClient.do", SkydriveServerWithContext); }
        }

        public static string GetMySharedFilesForPageUrl
        {
            get { return string.Format("{0}/resource/share/list.do", SkydriveServerWithContext); }
        }

        public static string GetMyRecvivedFilesForPageUrl
        {
            // Lives under /mobile/disk, unlike its neighbours under /resource.
            get { return string.Format("{0}/mobile/disk/queryRcvdFileListing.do", SkydriveServerWithContext); }
        }

        public static string GetRecycleFileListForPageUrl
        {
            get { return string.Format("{0}/resource/recycler/file/list.do", SkydriveServerWithContext); }
        }

        public static string GetMyDocumentFileFoldersForPageUrl
        {
            get { return string.Format("{0}/resource/personal/folder/content.do", SkydriveServerWithContext); }
        }

        public static string GetFilesForTypeUrl(string type)
        {
            // type becomes a path segment without escaping.
            return string.Format("{0}/resource/type/{1}/file/list.do", SkydriveServerWithContext, type);
        }

        public static string ClearUnfinishedUrl
        {
            get { return string.Format("{0}/resource/unfinished/file/clear.do", SkydriveServerWithContext); }
        }

        public static string SearchFilesUrl
        {
            get { return string.Format("{0}/resource/personal/search.do", SkydriveServerWithContext); }
        }

        public static string GetFiltersFilesUrl
        {
            get { return string.Format("{0}/resource/rcvd/filters.do", SkydriveServerWithContext); }
        }

        public static string GetDownloadFileInfoUrl
        {
            get { return string.Format("{0}/resource/personal/download/info.do", SkydriveServerWithContext); }
        }

        public static string CreatePublicShareUrl
        {
            get { return string.Format("{0}/resource/outer/share.do", SkydriveServerWithContext); }
        }

        public static string GetTransformInfoUrl
        {
            get { return string.Format("{0}/resource/personal/trans/info.do", SkydriveServerWithContext); }
        }

        public static string DownloadOfflineDirectHttpUrl
        {
            get
            {
                // Always uses SchoolNorrolixUrl and never reads isSingleSchoolCloudDisk, so it
                // works without NorrolixLoginInfo; unlike OfflineGetHttpUrl it has no trailing
                // '?'.
                string singlePrefixes = RequestConnecter.GetPrefixe(basest.RequestPrefixes, basest.SchoolNorrolixUrl, basest.HttpServerPort);
                return string.Format("{0}{1}{2}", singlePrefixes, basest.SkyDrivePTContext, "/offline/resource/file/download.do");
            }
        }

        #endregion
        #region 资源仓库
        public static string GetResLibFolderTreeUrl
        {
            // Plain concatenation onto ResServerContextPath; if that value is null, the result is
            // just the relative path.
            get { return basest.ResServerContextPath + "/resource/store/folders.do"; }
        }

        public static string GetUploadFilterTypesUrl
        {
            get { return basest.ResServerContextPath + "/resource/store/upload/forbidden/types.do"; }
        }

        public static string UploadValidateUrl
        {
            get { return basest.ResServerContextPath + "/resource/store/upload/validate.do"; }
        }

        public static string CreateReslibFolderUrl
        {
            get { return basest.ResServerContextPath + "/resource/store/folder/new.do"; }
        }

        public static string ReNameReslibFolderUrl
        {
            get { return basest.ResServerContextPath + "/resource/store/folder/rename.do"; }
        }

        public static string DeleteReslibFolderUrl
        {
            get { return basest.ResServerContextPath + "/resource/store/folder/delete.do"; }
        }

        public static string OpenReslibFolderUrl
        {
            // A relative page path ending in id=; the caller adds the host and the folder id.
            get { return "/zy/application/dc/resourceV3/store/resource_center.jsp?id="; }
        }

        #endregion
        #region HttpUpdate
        public static string GetCommonUpdateFlagUrl(String version, String client, String domain
            , String type, String schoolid)
        {
            // Like GetUpdateCheckUrl, it fixes the http scheme and uses CheckVersionHost as the
            // host; all five values go into the query without escaping.
            return string.Format("http://{0}/checkVersion?version={1}&client={2}&domain={3}&type={4}&schoolid={5}",
                basest.CheckVersionHost, version, client, domain, type, schoolid);
        }

        #endregion
        #region 帖子更新
        public static string GetZenrerenUpdateCheckUrl(String schoolId)
        {
            // schoolId goes into the query, and the version key in the path is fixed.
            return string.Format("{0}/services/lexin/config/pc-xfnormal-version?schoolId={1}", basest.FensaVioServer
                ,schoolId);
        }
        public static string AppDownLoadPageUrl
        {
            // Needs GardaViaLoginInfo.schoolId, read on each access.
            get { return string.Format("{0}/m/{1}/xx", basest.FensaVioServer, GardaViaMnger.GardaViaLoginInfo.schoolId); }
        }
        #endregion
        #region 扫一扫登陆
        // 密钥获取
        public static string ShortKeyGetUrl
        {
            // The key endpoint needs only the settings, so it can be used before login.
            get { return string.Format("{0}/services/lexin/qrcodeInfo/getQrcodeKey", basest.FensaVioServer); }
        }

        /* 页面跳转二维码获取密钥数据*/
        public static string QrCodePageUrl(String loginKey)
        {
            // Sits under /api rather than /services/lexin; loginKey is inserted without escaping.
            return string.Format("{0}/api/qrcodeInfo/qrcodeLogin?loginKey={1}", basest.FensaVioServer, loginKey);
        }

        /* 登陆状态获取*/
        public static string QrCodeGetStateUrl(String codeKey)
        {
            return string.Format("{0}/services/lexin/qrcodeInfo/getQrcodeStatus", basest.FensaVioServer, codeKey);
        }

        #endregion
        #region 多身份
        public static string GetIdentitiesListUrl(String uid)
        {
            // uid is a path segment after multiIdentities.
            return string.Format("{0}/services/lexin/multiIdentities/{1}/all/identities/list", basest.FensaVioServer,uid);
        }
        public static string GetSchoolSettingUrl(String uid)
        {
            // Same prefix as the identities list, ending in school/setting/data.
            return string.Format("{0}/services/lexin/multiIdentities/{1}/school/setting/data", basest.FensaVioServer, uid);
        }


        #endregion
        #endregion

        #region 发送截屏内容
        public static string GetOtherIdentitiesUrl(String imUserId,String otherImUserId) {
            // Both IM user ids are path segments:
            // .../multiIdentities/{imUserId}/chat/{otherImUserId}/identities.
            return string.Format("{0}/services/lexin/multiIdentities/{1}/chat/{2}/identities", basest.FensaVioServer,imUserId,otherImUserId);
        }


        public static string GetGroupIdentityUrl(String imUserId, String forumid,String fieldid) {
            // forumid and fieldid follow the IM user id; no colon trim is applied to forumid here.
            return string.Format("{0}/services/lexin/multiIdentities/{1}/{2}/{3}/identity", basest.FensaVioServer, imUserId,forumid,fieldid);
        }

        #endregion
        //离线文件上传路径
        public static string UploadOfflineFileUrl()
        {
            // Always targets the school host and does not read NorrolixLoginInfo, unlike
            // OfflineUploadHttpUrl, which checks isSingleSchoolCloudDisk first.
            string singlePrefixes = RequestConnecter.GetPrefixe(basest.RequestPrefixes, basest.SchoolNorrolixUrl, basest.HttpServerPort);
            return string.Format("{0}{1}", singlePrefixes, basest.SkyDrivePTContext + "/offline/resource/file/upload.do");
        }
    }
}
