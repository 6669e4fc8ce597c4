/*
 * Field-only data shapes for chat, withdraw, group-notice and system messages, plus string and
 * integer constants that tell message kinds apart. GardaViaMsgRecord and GardaViaMsgRecordWithdraw
 * both extend GardaViaMsgRecordBase and add attachment and extras fields. The withdraw variant has
 * no isMassMessage, sysType or groupId. The types nest: a message record carries a
 * GardaViaSysMsgExtras, and ExtrasMsgList wraps a GardaViaMsgRecord with sender and time strings.
 * There are no methods, so all behaviour lies with the code that fills or reads these objects.
 */
using System.Collections.Generic;
using System.Windows;
using DrariBex.Core.Config;
using DrariBex.Core.GardaVia;

namespace DrariBex.Core.GardaVia
{
    public class GardaViaMsgRecord : GardaViaMsgRecordBase
    {
        public string url;
        public string offlineFileId;
        public bool isDirectory;
        public bool isMassMessage;
        /// <summary>
        /// sysType and groupId start as empty strings and type starts as "1", so a new record holds
        /// these values rather than null until they are overwritten.
        /// </summary>
        public string sysType = "";
        public string type = "1";
        public string groupId = "";
        /// <summary>
        /// extras is created up front, so its fields can be set on a new record without first
        /// checking for null.
        /// </summary>
        public GardaViaSysMsgExtras extras = new GardaViaSysMsgExtras();
    }

    public class GardaViaMsgRecordWithdraw : GardaViaMsgRecordBase
    {
        public string url;
        public string offlineFileId;
        public bool isDirectory;
        /// <summary>
        /// Same "1" default for type as in GardaViaMsgRecord.
        /// </summary>
        public string type = "1";
        public GardaViaSysMsgExtras extras = new GardaViaSysMsgExtras();
    }

    /// <summary>
    /// Numeric message-kind codes by name (text 0, withdraw 9, shake 10), alongside the int field t
    /// on the message records.
    /// </summary>
    public class GardaViaMsgRecordT
    {
        public static int text = 0;
        public static int withdraw = 9;
        public static int shake = 10;
    }

    /// <summary>
    /// Fields shared by both message record types; size, length, count, w and h are held as
    /// strings, not numbers.
    /// </summary>
    public class GardaViaMsgRecordBase
    {
        public string userName;
        public int t;
        public string msg;
        public string source;
        public string name;
        public string thumb;
        public string size;
        public string length;
        public int sys;
        public string count;
        public int r;
        public string w;
        public string h;
    }
    /// <summary>
    /// Carries the sender uid, group id and group name directly; extras has no initializer, so it
    /// stays null until assigned.
    /// </summary>
    public class GardaViaGroupNoticeRecord
    {
        public int t;
        public string msg;
        public int sys;
        public string length;
        public string fromUid;
        public string groupId;
        public string groupName;
        public string sysType;
        public GardaViaGroupNoticeExtras extras;
    }

    public class GardaViaGroupNoticeExtras
    {
        public string id;
        public string name;
        public string title;
        public string uid;
        public string classId;
        public Dictionary<string, string> slaveMap;//班级副班号列表
    }

    /// <summary>
    /// Repeats the base record's fields instead of inheriting them; unlike GardaViaMsgRecord,
    /// extras here starts null.
    /// </summary>
    public class GardaViaSysMsgRecord
    {
        public string userName;
        public int t;
        public string msg;
        public string source;
        public string name;
        public string thumb;
        public string size;
        public string length;
        public int sys;
        public string count;
        public int r;
        public string sysType;
        public GardaViaSysMsgExtras extras;
    }
    /// <summary>
    /// One message plus its sender's name, uid, uuid and send time, all held as strings.
    /// </summary>
    public class ExtrasMsgList
    {
        public GardaViaMsgRecord msg;
        public string name;
        public string uid;
        public string uuid;
        public string sendTime;
    }

    /// <summary>
    /// isGroup is nullable, so an absent value (null) is distinct from false; msgList is a plain
    /// string, not a typed list.
    /// </summary>
    public class GardaViaSysMsgExtras
    {
        public string url;
        public string type;
        public string uuid;
        public string sysType;
        public string icon;

        public string title;

        public string description;

        public bool? isGroup;
        public string parameter;
        public string id;
        public string userids;
        public string imUserIds;
        public string msg;
        public string msgList;
        public Dictionary<string, string> slaveMap;//群消息副班号列表
    }

    /// <summary>
    /// Identifiers for system message kinds; compare against these constants rather than spelling
    /// the values by hand, because some values differ from their field names.
    /// </summary>
    public static class GardaViaSysType
    {
        public const string none = "none";

        public const string newApply = "newApply";

        public const string applySuccess = "applySuccess";

        public const string applyFail = "applyFail";

        /// <summary>
        /// The name and the value differ: the stored text is "friendRemove".
        /// </summary>
        public const string deleteFriend = "friendRemove";

        public const string newLetter = "new_letter";

        public const string remote = "remote";

        public const string forbidLogin = "forbidLogin";

        public const string newClassAlbum = "newClassAlbum";

        public const string newClassPhoto = "newClassPhoto";

        public const string newClassFile = "newClassFile";

        public const string newGroupNotice = "newGroupNotice";

        public const string newGroupAlbum = "newGroupAlbum";

        public const string newGroupFile = "newGroupFile";

        public const string groupMemRemove = "groupMemRemove";

        public const string groupMemExit = "groupMemExit";

        public const string groupMemAdd = "groupMemAdd";

        public const string groupRemove = "groupRemove";

        public const string groupNameChange = "groupNameChange";

        public const string groupMngerRemove = "groupMngerRemove";

        public const string groupMngerAdd = "groupMngerAdd";

        public const string groupApplyAgree = "groupApplyAgree";

        public const string groupApplyRefuse = "groupApplyRefuse";

        public const string newGroupApply = "newGroupApply";

        public const string groupTransfer = "groupTransfer"; //群主转让

        public const string MsgCenter = "msgcenter";

        public const string syncMsgSet = "syncMsgSet";

        public const string groupForbidden = "groupForbidden";

        public const string cancelGroupForbidden = "cancelGroupForbidden";

        /// <summary>
        /// These static readonly fields, unlike the const fields above, cannot be used as switch
        /// case labels or attribute arguments.
        /// </summary>
        public static readonly string Shake = "shake";
        //系统消息，撤回
        public static readonly string Withdraw = "withdraw";

        public static readonly string Notice = "notice";

        public static readonly string Link = "link";

        public static readonly string MergeForward = "mergeForward";

        /// <summary>
        /// The value is all lowercase, and ordinal string comparison is case-sensitive.
        /// </summary>
        public static readonly string ManagerWithdraw = "managerwithdraw";
    }
    /// <summary>
    /// withdrawInfo holds the same text as GardaViaSysType.Withdraw; ManagerWithdrawInfo is a
    /// number kept as the string "200", so it must be compared as a string.
    /// </summary>
    public static class WithdrawInfo
    {
        public static readonly string Excute = "excute";
        //撤回命令
        public static readonly string withdrawInfo = "withdraw";
        //撤回管理员消息类型
        public static readonly string ManagerWithdrawInfo = "200";
    }

}
