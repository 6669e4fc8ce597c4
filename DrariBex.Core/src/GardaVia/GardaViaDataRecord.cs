/*
 * Turns raw chat message records into string type codes and then classifies those codes. It also
 * declares plain field-only classes for org-chart, user, group, school and sync-time payloads.
 * GetDetailMsgType is the entry point: it branches on the record's numeric sys value and hands off
 * to GetNormalMsgType or GetSysMsgType. The codes it returns, such as "0", "102", "offlineFile",
 * "groupMsg" or "unrecoMsg", are what IsNormalMsg, IsFile, IsNotice, GetSearchContent and
 * isAddCount expect as input. The helpers keep no mutable state; the only shared values are the
 * readonly role strings.
 */
using System;
using System.Linq;
using DrariBex.Core.Data;
namespace DrariBex.Core.GardaVia
{
    /// <summary>
    /// 角色Type
    /// parent 、 student 、 instructor( 老师 ) 、 edupersonnel 管理员
    /// </summary>
    public static class RoleHelper
    {
        /// <summary>
        /// These role values are compared with ==, which in C# is an ordinal, case-sensitive match,
        /// so "Teacher" would not equal this field.
        /// </summary>
        public static readonly string Teacher = "teacher";
        public static readonly string Parent = "parent";
        public static readonly string Student = "student";
        public static readonly string Instructor = "instructor";
        public static readonly string Edupersonnel = "edupersonnel";

        /// <summary>
        /// Works by exclusion: a non-empty role that is neither parent nor student counts as a
        /// teacher. So "instructor", "edupersonnel", "teacher" and any unknown string give true,
        /// while null or "" give false.
        /// </summary>
        public static Boolean BTeacherRole(string role)
        {
            Boolean bTeacherRole = false;
            if (!String.IsNullOrEmpty(role) &&
                role != Parent &&
                role != Student)
            {
                //其他角色只考虑老师
                bTeacherRole = true;
            }
            return bTeacherRole;
        }

        /// <summary>
        /// Unlike BTeacherRole, this needs an exact "teacher" match, so "instructor" and
        /// "edupersonnel" give false here.
        /// </summary>
        public static Boolean BRealTeacherRole(string role)
        {
            Boolean bTeacherRole = false;
            if (!String.IsNullOrEmpty(role) &&
                role == Teacher )
            {
                bTeacherRole = true;
            }
            return bTeacherRole;
        }
    }


    /// <summary>
    /// 消息类型的枚举
    /// </summary>
    public static class GardaViaMsgTypeHelper
    {
        /// <summary>
        /// True for either withdraw marker, the normal one or the manager one. Null or empty input
        /// gives false before any comparison is made.
        /// </summary>
        public static Boolean isWithdrawInfo(string withdrawType)
        {
            Boolean bRtn = false;
            if (!String.IsNullOrEmpty(withdrawType))
            {
                if (withdrawType == WithdrawInfo.withdrawInfo || withdrawType == WithdrawInfo.ManagerWithdrawInfo)
                {
                    bRtn = true;
                }
            }
            return bRtn;
        }

        /// <summary>
        /// Matches only the normal withdraw marker, so a manager withdraw gives false here but true
        /// in isWithdrawInfo.
        /// </summary>
        public static Boolean isNormalWithdrawInfo(string withdrawType)
        {
            Boolean bRtn = false;
            if (!String.IsNullOrEmpty(withdrawType))
            {
                if (withdrawType == WithdrawInfo.withdrawInfo)
                {
                    bRtn = true;
                }
            }
            return bRtn;
        }

        /// <summary>
        /// Matches only the manager withdraw marker, the counterpart of isNormalWithdrawInfo.
        /// </summary>
        public static Boolean isAdminWithdrawInfo(string withdrawType)
        {
            Boolean bRtn = false;
            if (!String.IsNullOrEmpty(withdrawType))
            {
                if (withdrawType == WithdrawInfo.ManagerWithdrawInfo)
                {
                    bRtn = true;
                }
            }
            return bRtn;
        }

        /// <summary>
        /// 获取详细消息类型
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public static string GetDetailMsgType(GardaViaMsgRecord record)
        {
            if (record != null)
            {//记录不为空，看sys来做类型
                // sys is numeric and is compared through ToString, so sys 1 becomes "1" and goes
                // to GetSysMsgType. Any other value, such as 3, falls through to "unrecoMsg".
                if (record.sys.ToString() == "0")
                {//普通消息
                    return GetNormalMsgType(record);
                }
                else if (record.sys.ToString() == "1")
                {//系统消息
                    return GetSysMsgType(record);
                }
                else if (record.sys.ToString() == "2")
                {
                    // Records with sys 2 get the fixed code "101", and their t and extras are
                    // never read.
                    return "101";//保留的
                }
                else
                {//不能识别的消息
                    return "unrecoMsg";
                }
            }
            else
            {//记录为空，不能识别的消息
                return "unrecoMsg";
            }
        }

        /// <summary>
        /// Accepts codes produced by GetDetailMsgType. "notice" can come from either branch, while
        /// the friend, group, remote and forbidden codes come only from GetSysMsgType.
        /// </summary>
        public static Boolean IsNotice(string msgType)
        {
            Boolean bRtn = false;
            if (msgType == "notice" ||
                msgType == "groupMsg" ||
                msgType == "friendMsg" ||
                msgType == "remote" ||
                msgType == "groupForbidden" ||
                msgType == "cancelGroupForbidden"
                )
            {
                bRtn = true;
            }
            return bRtn;
        }

        /// <summary>
        /// 获取普通消息类型
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        private static string GetNormalMsgType(GardaViaMsgRecord record)
        {
            // The checks on extras run in a fixed order. A link type returns "102" and a
            // merge-forward type returns "mergeForward". Any other non-blank extras.type is
            // unrecognised, and the record's sysType is tested only when extras.type is blank. So
            // a link record is "102" even if its sysType is Notice.
            if (record.t.ToString() == "0")
            {//文本
                if (record.extras != null)
                {
                    if (record.extras.type == GardaViaSysType.Link)
                    {
                        return "102";//第三方链接
                    }
                    else if (record.extras.type == GardaViaSysType.MergeForward)
                    {
                        return "mergeForward";
                    }
                    else if (!String.IsNullOrWhiteSpace(record.extras.type))
                    {
                        return "unrecoMsg";//不识别的类型
                    }
                    else if (record.sysType == GardaViaSysType.Notice)
                    {
                        return "notice";
                    }
                    else
                    {
                        return "0";
                    }
                }
                // Text with no extras object is plain text "0", and sysType is not checked on this
                // path.
                return "0";
            }
            else if (record.t.ToString() == "1")
            { //图片类型
                return "1";
            }
            else if (record.t.ToString() == "2")
            {//语音类型
                return "2";
            }
            else if (record.t.ToString() == "100")
            {//离线文件
                return "100";
            }
            else if (IsGardaviaFile(record.t.ToString()))
            {//云文件
                if (!String.IsNullOrWhiteSpace(record.offlineFileId) )
                {
                    //离线文件，返回自定义的离线文件消息类型
                    return "offlineFile";
                }

                return record.t.ToString();
            }
            else if (record.sysType == GardaViaSysType.Notice)
            {
                return "notice";//通知
            }
            else
            {
                return "unrecoMsg";//不能识别的消息
            }
        }

        /// <summary>
        /// 是否是普通消息
        /// </summary>
        /// <param name="messageType"></param>
        /// <returns></returns>
        public static Boolean IsNormalMsg(string messageType)
        {
            // The set covers text, voice, image, the cloud-file codes 3 to 5, "offlineFile", link
            // "102" and "mergeForward". Codes such as "100", "9", "103" and the notice codes give
            // false.
            Boolean bRtn = false;
            if (messageType == "0" ||
                messageType == "2" ||
                messageType == "1" ||
                messageType == "3" ||
                messageType == "4" ||
                messageType == "5" ||
                messageType == "offlineFile" ||
                messageType == "102"||
                messageType == "mergeForward"
                )
            {
                bRtn = true;
            }
            return bRtn;
        }

        /// <summary>
        /// 获取系统消息类型
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public static string GetSysMsgType(GardaViaMsgRecord record)
        {
            // The tests run on record.sysType in order, and the first match wins. Friend events
            // come first, then group events, then ignored class items, then remote and
            // forbidLogin. Only after those does extras.sysType get looked at.
            if (record.sysType == "applySuccess" || record.sysType == "applySuccess" || record.sysType == "newApply" || record.sysType == "friendRemove")
            {
                return "friendMsg";
            }
            else if (record.sysType == "newGroupNotice" || record.sysType == "newGroupAlbum"
                || record.sysType == "newGroupFile" || record.sysType == "groupMemRemove"
                || record.sysType == "groupMemExit" || record.sysType == "groupMemAdd"
                || record.sysType == "groupRemove" || record.sysType == "groupNameChange"
                || record.sysType == "groupMngerRemove" || record.sysType == "groupMngerAdd" || record.sysType == "groupApplyAgree"
                || record.sysType == "groupApplyRefuse" || record.sysType == "newGroupApply"
                || record.sysType == "groupTransfer")
            {
                return "groupMsg";
            }
            else if (record.sysType == "new_letter"
                || record.sysType == "newClassAlbum" || record.sysType == "newClassFile"
                || record.sysType == "newClassPhoto" || record.sysType == "none")
            {
                // Class album, file, photo and letter events, plus the literal "none", share the
                // "notDealMsg" code.
                return "notDealMsg";
            }
            else if (record.sysType == "remote")
            {
                return "remote";//远程服务
            }
            else if (record.sysType == "forbidLogin")
            {
                return "forbidLogin";//被禁止登录
            }
            else if (    record.extras != null
                      && !String.IsNullOrWhiteSpace(record.extras.sysType)
                    )
            {
                //现在撤回消息进这里，普通撤回返回业务型ID("9")，管理撤回返回103
                if (record.extras.sysType == GardaViaSysType.Withdraw)//撤回
                {
                    // A normal withdraw maps to "9" and a manager withdraw to "103". isAddCount
                    // and GetSearchContent test for these same codes.
                    return "9";
                }
                else if (record.extras.sysType == GardaViaSysType.ManagerWithdraw)//管理撤回
                {
                    return "103";
                }
                else
                {
                    return "unrecoMsg";
                }
            }
            else if (record.sysType == GardaViaSysType.Shake)
            {//抖一抖
                return "10";
            }
            else if (record.sysType == "syncMsgSet")
            {//多端同步设置
                return "syncMsgSet";
            }
            else if (record.sysType == "groupForbidden")
            {//全员禁言
                return "groupForbidden";
            }
            else if (record.sysType == "cancelGroupForbidden")
            {//取消全员禁言
                return "cancelGroupForbidden";
            }
            else if (!String.IsNullOrWhiteSpace(record.msg)
                && record.extras != null
                && !String.IsNullOrWhiteSpace(record.extras.url)
                && "newNotice" != record.sysType
                )
            {
                return "popMsg";
            }
            return "unrecoMsg";
        }

        /// <summary>
        /// 是否是提醒用户
        /// </summary>
        /// <param name="strType"></param>
        /// <returns></returns>
        public static Boolean IsRemindUser(string strType)
        {
            // Unlike IsNotice, this takes raw sysType names, not codes from GetDetailMsgType. The
            // class album, file and photo events are remindable here even though GetSysMsgType
            // maps them to "notDealMsg".
            Boolean bRtn = false;
            //需要提醒的有新群公告，新群相册，新群文件，以及移动端，web端发布的新公告，新相册，新视频等
            if (strType == "newGroupNotice" ||
                strType == "newGroupAlbum" ||
                strType == "newGroupFile" ||
                strType == "newClassAlbum" ||
                strType == "newClassPhoto" ||
                strType == "newClassFile")
            {
                bRtn = true;
            }
            return bRtn;
        }

        /// <summary>
        /// 当否是合法的类型，合法的话避免web端发的消息显示为不能识别的消息
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public static Boolean IsLegalMsgType(GardaViaMsgRecord record)
        {
            // Checks only that sys is 0, 1 or 2. A sys 0 record with an unknown t therefore counts
            // as legal even though GetDetailMsgType returns "unrecoMsg" for it.
            if (record != null)
            {//记录不为空，看sys来做类型
                if (record.sys.ToString() == "0" || record.sys.ToString() == "1" || record.sys.ToString() == "2")
                {
                    return true;
                }
            }
            return false;
        }

        public static string GetMsgType(GardaViaMsgRecord record)
        {
            // Gives only the coarse sys digit, for example "1" for every system message, or
            // "unrecoMsg" when the record is null or its sys is out of range.
            string strRtn = "unrecoMsg";
            if (IsLegalMsgType(record))
            {
                strRtn = record.sys.ToString();
            }
            return strRtn;
        }

        /// <summary>
        /// 是否是文件类型的消息
        /// </summary>
        /// <param name="sycmi"></param>
        /// <returns></returns>
        public static Boolean IsFile(GardaViaMessageItemViewModel sycmi)
        {
            // Delegates to the string overload on the view model's Type; a null view model gives
            // false.
            Boolean bRtn = false;
            if (sycmi != null)
            {
                bRtn = IsFile(sycmi.Type);
            }
            return bRtn;
        }

        /// <summary>
        /// 是否是文件类型的消息
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public static Boolean IsFile(DT_MessageHistoryRecord record)
        {
            Boolean bRtn = false;
            if (record != null)
            {
                // Same rule as the view-model overload, applied to the stored MessageType of a
                // history record.
                bRtn = IsFile(record.MessageType);
            }

            return bRtn;
        }

        /// <summary>
        /// 是否是文件
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Boolean IsFile(string type)
        {
            Boolean bRtn = false;

            // The file set is the cloud codes 3 to 5 plus the offline forms "offlineFile" and
            // "100". Voice "2" and image "1" are not files.
            if (type == "3" || type == "offlineFile" || type == "4" || type == "5" || type == "100")
            {
                bRtn = true;
            }
            else
            {
                bRtn = false;
            }

            return bRtn;
        }

        /// <summary>
        /// 是否是云文件
        /// </summary>
        /// <param name="sycmi"></param>
        /// <returns></returns>
        public static Boolean IsGardaviaFile(GardaViaMessageItemViewModel sycmi)
        {
            Boolean bRtn = false;

            if (sycmi != null)
            {
                bRtn = IsGardaviaFile(sycmi.Type);
            }
            return bRtn;
        }

        /// <summary>
        /// 是否是云文件
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Boolean IsGardaviaFile(string type)
        {
            Boolean bRtn = false;

            // Narrower than IsFile: only the cloud codes 3 to 5. GetNormalMsgType relies on this
            // to recognise cloud files by t.
            if (type == "3" || type == "4" || type == "5" )
            {
                bRtn = true;
            }
            else
            {
                bRtn = false;
            }

            return bRtn;
        }

        /// <summary>
        /// 是否是离线文件
        /// </summary>
        /// <param name="sycmi"></param>
        /// <returns></returns>
        public static Boolean IsOfflineFile(GardaViaMessageItemViewModel sycmi)
        {
            Boolean bRtn = false;

            if (sycmi != null)
            {
                // Offline files appear under two codes: "100" straight from t, and "offlineFile"
                // when a cloud file carries an offlineFileId.
                if (sycmi.Type == "offlineFile" || sycmi.Type == "100")
                {
                    bRtn = true;
                }
                else
                {
                    bRtn = false;
                }
            }
            return bRtn;
        }

        public static Boolean IsLink(GardaViaMsgRecord record)
        {
            // Tests the same condition under which GetNormalMsgType returns "102", but compares
            // sys and t as numbers instead of through ToString.
            Boolean bRtn = false;
            if (record != null &&
                record.sys == 0 &&
                record.t == 0 &&
                record.extras != null)
            {
                if (record.extras.type == GardaViaSysType.Link)
                {
                    bRtn = true;
                }
            }
            return bRtn;
        }

        public static Boolean IsGroupMsg(string msg, ref string strJson, ref string strGroupId, ref string strGroupName)
        {
            //截取JSON[$#群ID[#$#]群名称#$]
            bool bIsTextGroupMsg = false;
            // The text must end with a suffix of the form [$#id[#$#]name#$]. The ref outputs are
            // written only when all three markers are present; otherwise the caller's values stay
            // as they were.
            Boolean bRtnIs = IsGroupMsg(msg);
            if (bRtnIs == true)
            {

                // Last occurrences are used, so marker-like text earlier in the JSON part does not
                // move the cut. For example, "{a}[$#g1[#$#]Team#$]" gives strJson "{a}",
                // strGroupId "g1" and strGroupName "Team". The markers are expected in this order
                // at the end of the text.
                strJson = msg.Substring(0, msg.LastIndexOf("[$#"));
                strGroupId = msg.Substring(msg.LastIndexOf("[$#") + 3, msg.LastIndexOf("[#$#]") - msg.LastIndexOf("[$#") - 3);
                strGroupName = msg.Substring(msg.LastIndexOf("[#$#]") + 5, msg.LastIndexOf("#$]") - msg.LastIndexOf("[#$#]") - 5);
                bIsTextGroupMsg = true;
            }

            return bIsTextGroupMsg;
        }

        public static Boolean IsGroupMsg(string msg)
        {
            bool bIsMsg = false;

            // Only tests that the three markers occur somewhere in the text; their order and
            // position are not checked here.
            if (msg.Contains("[$#") && msg.Contains("[#$#]") && msg.Contains("#$]"))
            {
                bIsMsg = true;
            }

            return bIsMsg;
        }

        /// <summary>
        /// 获取搜索的内容
        /// </summary>
        /// <param name="record"></param>
        /// <param name="msgType"></param>
        /// <returns></returns>
        public static string GetSearchContent(GardaViaMsgRecord record, string msgType)
        {
            // msgType is expected to be a code from GetDetailMsgType. Codes with no branch, such
            // as "1", "2" or "9", and a null record all give an empty string.
            var strSearchContent = "";
            if (record != null)
            {
                if (msgType == "102")//富文本消息
                {
                    // A link's searchable text is its extras title followed directly by its
                    // description, with no separator.
                    strSearchContent = record.extras.title + record.extras.description;
                }
                else if (msgType == "mergeForward")
                {
                    //合并转发不具备搜索内容。
                }
                else if (msgType == "0")//文本消息
                {
                    strSearchContent = record.msg;
                }
                else if (msgType == "103")//管理撤回的
                {
                    // A manager withdraw is searchable by the user name on the record, not by any
                    // message text.
                    strSearchContent = record.userName;
                }
                else if (IsFile(msgType))
                {
                    // File codes, as IsFile defines them, are searched by the file name.
                    strSearchContent = record.name;
                }
            }

            return strSearchContent;
        }
        public static Boolean IsShowReEdit(GardaViaMessageItemViewModel sycmi)
        {
            Boolean bRtn = false;
            if (sycmi != null)
            {
                // Re-edit is offered only for the user's own sent messages that were withdrawn
                // through the normal path. Of those, only text "0" and link "102" qualify, so a
                // manager withdraw never shows it.
                if (sycmi.IsSend && sycmi.WithdrawMsg == WithdrawInfo.withdrawInfo)
                {
                    if (sycmi.Type == "0" || sycmi.Type == "102")
                    {
                        bRtn = true;
                    }
                }
            }
            return bRtn;
        }

        /// <summary>
        /// 获取收到消息的推送的描述
        /// </summary>
        /// <param name="sycmi"></param>
        /// <returns></returns>
        public static string GetPushDesc(GardaViaMessageItemViewModel sycmi)
        {
            string strRtn = "";
            if (sycmi != null)
            {
                // Switches on the type code held by the view model. Text shows its own body,
                // files, images and merged chats show fixed bracketed labels, and anything else
                // gets the generic new-message sentence.
                switch (sycmi.Type)
                {
                    case ("0"):
                        {
                            strRtn = sycmi.Msg;
                            break;
                        }
                    case ("3"):
                    case ("offlineFile"):
                    case ("100"):
                        {
                            strRtn = "[文件]";
                            break;
                        }
                    case ("1"):
                        {
                            strRtn = "[图片]";
                            break;
                        }
                    case ("mergeForward"):
                        {
                            strRtn = "[聊天记录]";
                            break;
                        }
                    default:
                        {
                            strRtn = "您收到了一条新消息";
                            break;
                        }
                }
                // Limits the description to 100 UTF-16 characters. A 150-character text becomes
                // its first 100 characters, while the fixed labels are far shorter and pass
                // unchanged.
                if (strRtn.Length > 100)
                {
                    strRtn = strRtn.Substring(0, 100);
                }
            }
            return strRtn;
        }

        public static string GetPushDesc(GardaViaMsgRecord sycmi)
        {
            string strRtn = "";
            if (sycmi != null)
            {
                // Works from the raw record instead of a code. Only sys 0 records get a
                // description, so system messages return the empty string.
                if (sycmi.sys == 0)
                {
                    // Here t is switched on directly. 3, 4 and 5 are files, and 2 (voice) and 100
                    // fall to the generic sentence.
                    switch (sycmi.t)
                    {
                        case (0):
                            {
                                strRtn = sycmi.msg;
                                break;
                            }
                        case (1):
                            {
                                strRtn = "[图片]";
                                break;
                            }
                        case (3):
                        case (4):
                        case (5):
                            {
                                strRtn = "[文件]";
                                break;
                            }
                        default:
                            {
                                strRtn = "您收到了一条新消息";
                                break;
                            }
                    }
                    if (strRtn.Length > 100)
                    {
                        strRtn = strRtn.Substring(0, 100);
                    }
                }
            }
            return strRtn;
        }

        /// <summary>
        /// 获取撤回消息提示语
        /// </summary>
        /// <returns></returns>
        public static string GetWithdrwaMsg(string groupId = "")
        {
            // Starts at 3, which gets no qualifier. A group id containing ":1" is tested first, so
            // "x:1:2" gives 1. Because Contains matches substrings, ":12" also gives 1.
            int filedId = 3;
            if (!String.IsNullOrWhiteSpace(groupId)) {
                if (groupId.Contains(":1")) //幼教业务群
                {
                    filedId = 1;
                }
                else if (groupId.Contains(":2")) //中小学业务群
                {
                    filedId = 2;
                }
            }
            return GetWithdrwaMsgByFileId(filedId);
        }

        public static string GetWithdrwaMsgByFileId(int filedId)
        {
            string type = "";
            // Only field ids 1 and 2 insert the group-member word into the format; any other id
            // leaves the placeholder empty.
            if (filedId == 1 || filedId == 2){
                type = "群成员";
            }
            return string.Format("撤回了一条{0}消息", type);
        }

        public static bool isAddCount(string msgType) {
            bool isAddCount = true;
            // Withdraw codes 9 and 103 and the two group-forbidden codes do not add to the count.
            // Every other code, including "unrecoMsg", does.
            if (msgType == "9" || msgType == "103" || msgType == "cancelGroupForbidden" || msgType == "groupForbidden") {
                isAddCount = false;
            }
            return isAddCount;
        }
    }






    /// <summary>
    /// 组织机构结构图
    /// </summary>
    public class GardaViaOrgChartRecord
    {
        /// <summary>
        /// The field names match the keys in the sample JSON documented on GardaViaOrgChartJsonTop,
        /// where type is either "group" or "user".
        /// </summary>
        public string avatar;
        public string id;
        public string text;
        public string type;
        public string platuserid;
        public string role;
        public bool isForbidden;
        public string imUserId;
        /// <summary>
        /// Nested nodes of the same type make the tree recursive. In the sample, a user node omits
        /// children while a group node may carry an empty array.
        /// </summary>
        public GardaViaOrgChartRecord[] children;

    }

    public class ZenreRenGroupMemberRecord
    {
        /// <summary>
        /// Holds the same flat per-member fields as GardaViaOrgChartRecord, but without platuserid,
        /// isForbidden, imUserId or children, so it cannot nest.
        /// </summary>
        public string avatar;
        public string id;
        public string text;
        public string type;
        public string role;
    }

    /// <summary>
    /// 返回的用户名称对列表
    /// </summary>
    public class GardaViaUserIdToPlatformIdList
    {
        /// <summary>
        /// Each entry pairs a uid with a pid; the wrapper has no success or message field.
        /// </summary>
        public GardaViaUserIdToPlatformId[] list;
    }

    public class GardaViaUserIdToPlatformId
    {
        public string uid;
        public string pid;
    }

    /// <summary>
    /// 返回的用户名称对列表
    /// </summary>
    public class GardaViaUserNameIDPairList
    {
        /// <summary>
        /// The success flag and msg come with the response alongside the uid-to-name pairs in list.
        /// </summary>
        public bool success;
        public string msg;
        public GardaViaUserNameIDPair[] list;
    }

    public class GardaViaUserNameIDPair
    {
        public string uid;
        public string name;
    }


















    /// <summary>
    /// 组织机构的指标
    ///{
    ///"result": "ok",
    ///"treeList": [{
    ///"avatar": "",
    ///"id": "3",
    ///"text": "系统管理员",
    ///"type": "group",
    ///"platuserid": "",
    ///"role": "edupersonnel",
    ///"children": []
    ///}, {
    ///"avatar": "",
    ///"id": "2",
    ///"text": "默认分组",
    ///"type": "group",
    ///"platuserid": "",
    ///"children": [{
    ///"avatar": "",
    ///"id": "210",
    ///"text": "老师",
    ///"type": "user",
    ///"platuserid": "",
    ///"role": "teacher"
    ///}]
    ///}],
    ///"group_name": "我的老师"
    ///}
    /// </summary>
    public class GardaViaOrgChartJsonTop
    {
        /// <summary>
        /// Only treeList is modelled; the sample's "result" and "group_name" keys have no field
        /// here.
        /// </summary>
        public GardaViaOrgChartRecord[] treeList;
    }


    /// <summary>
    /// getDepartmentUsers_v2 返回
    /// </summary>
    public class GardaViaOrgChartList
    {
        /// <summary>
        /// The tree flag sits beside two collections: a nested list of org nodes and a separate
        /// flat teacher array.
        /// </summary>
        public bool success;
        public bool tree;
        public GardaViaOrgNodel[] list;
        public GardaViaUser[] teacher;

        //该协议返回的最后修改的时间
        public string lastSyncDateline;
    }

    //递归性的节点.复合对象
    public class GardaViaOrgNodel
    {
        /// <summary>
        /// id is a long while parentId is a string, so comparing a child's parentId to a parent's
        /// id needs a conversion.
        /// </summary>
        public string name;
        public long id;
        public string mobile;
        public string parentId;
        /// <summary>
        /// isUser is an int, not a bool, so callers compare it against numbers.
        /// </summary>
        public int isUser;
        public string imUserId;

        /// <summary>
        /// childs holds nested sub-nodes, which makes the structure recursive. list holds the users
        /// attached directly to this node.
        /// </summary>
        public GardaViaOrgNodel[] childs;
        public GardaViaUser[] list;
    }

    //最简单的值对象
    public class GardaViaUser
    {
        /// <summary>
        /// userId is numeric here, while imUserId and platuserid are strings.
        /// </summary>
        public long userId;
        public string name;
        /// <summary>
        /// roles is a single string, not an array.
        /// </summary>
        public string roles;
        public string mobile;
        public string platuserid;
        public string imUserId;
    }

    /// <summary>
    /// 用户与群的交叉信息返回结构体
    /// </summary>
    public class GroupAdnMemberInfoRecord
    {
        /// <summary>
        /// The group counts and membership flags share one record with the success and message
        /// result fields.
        /// </summary>
        public int total;
        public int set;
        public string name;
        public int memberType;
        public bool isForbidden; //是否是禁言
        public bool isCanJoin;
        public Boolean success;
        public string message;
    }




    /// <summary>
    /// 将ID列表转换为 ID组成的Data
    /// </summary>
    public class ZenreRenUidData
    {
        //{ "uid" : "18901,18902,1821,1822"}
        public string uid;
    }















    /// <summary>
    /// 获取SchoolOrg的返回值
    /// </summary>
    public class GardaViaSchoolOrgReturn
    {
        /// <summary>
        /// The success flag and msg accompany the array of school entries in data.
        /// </summary>
        public bool success;
        public string msg;
        public GardaViaSchool[] data;
    }

    public class GardaViaSchool
    {
        /// <summary>
        /// Both the school id and name are strings in this payload, unlike the long schoolId in
        /// GardaViaAllianceTeacherOrg.
        /// </summary>
        public string school_id;
        public string school_name;
    }

    /// <summary>
    /// get_last_sync_set 返回值
    /// </summary>
    public class GardaViaLastSyncDatelineReturn
    {
        /// <summary>
        /// Carries only a success flag and the sync time string.
        /// </summary>
        public bool success;
        public string lastSyncDateline;
    }

    /// <summary>
    /// 更新群名称的返回需要用的协议
    /// </summary>
    public class UpLoadGroupNameReturn
    {
        //{"success":true,"msg":"修改群名称成功"}
        public bool success;
        /// <summary>
        /// Pairs with success to carry the text message returned after a group rename.
        /// </summary>
        public string msg;
    }

    ///<summary>
    ///联盟协议
    /// </summary>
    public class GardaViaAllianceOrg
    {
        /// <summary>
        /// Each entry wraps a full GardaViaOrgChartList for one school.
        /// </summary>
        public GardaViaAllianceTeacherOrg[] schools;
    }
    public class GardaViaAllianceTeacherOrg
    {
        /// <summary>
        /// Reuses the org-chart list type, so each school brings its own node tree, teacher array
        /// and lastSyncDateline.
        /// </summary>
        public GardaViaOrgChartList allianceTeacherOrg;
        /// <summary>
        /// schoolId is a long here, while GardaViaSchool keeps school_id as a string.
        /// </summary>
        public long schoolId;
        public string schoolName;
    }
}
