/*
 * Data-only types with no behavior, shaped as records for the organization chart, friend lists,
 * friend search, friend requests, user info and unread mail. Most values are strings, even counts,
 * flags and ordering values, so callers must parse them themselves. OrgChartTree and the Children
 * arrays nest recursively. Some classes use public fields and some use properties. Unassigned
 * string and array members stay null.
 */
using System.Collections.Generic;
using System;
using DrariBex.Core;
using agsXMPP;

namespace DrariBex.Core.Data
{
	/// <summary>
	/// Has no members, so each ChartList element carries no data of its own; only the array's
	/// length means anything.
	/// </summary>
	public class OrgChartItem
	{
	}
	/// <summary>
	/// Friend reuses the OrgChartTree shape, so friend entries nest the same way as TreeList.
	/// </summary>
	public class OrgChartJson
	{
		public OrgChartItem[] ChartList { get; set; }
		public OrgChartTeacher[] TeacherList { get; set; }
		public OrgChartTree[] TreeList { get; set; }
        public OrgChartTree[] Friend { get; set; }
	}

    /// <summary>
    /// Holds only a department array, each with an Id and a Name.
    /// </summary>
    public  class FriendJson
    {
        public Department[] GroupDepartment { get; set; }
    }

	/// <summary>
	/// Every member is a string. Email and UEmail are separate addresses. The school members use
	/// lower-case names here, unlike SchoolId and SchoolName in ResultItem.
	/// </summary>
	public class OrgChartTeacher
	{
		public string Jzgno { get; set; }
		public string Name { get; set; }
		public string Sj { get; set; }
        public string TeacherId { get; set; }
        public string UserId { get; set; }
        public string UserSign { get; set; }
        public string UserName { get; set; }
        
        public string Csny { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// 个人邮箱
        /// </summary>
        public string UEmail { get; set; }
        public string Sex { get; set; }

        public string Ssbmmc { get; set; }
        /// <summary>
        /// 学校ID
        /// </summary>
        public string schoolId { get; set; }

        /// <summary>
        /// 学校名称
        /// </summary>
        public string schoolName { get; set; }

        /// <summary>
        /// 办公电话
        /// </summary>
        public string bgdh { get; set; }
	}

	/// <summary>
	/// A recursive node: Children holds nodes of the same type, and a leaf may have a null or empty
	/// array. OrderNum is a string, so sorting on it compares text, putting "10" before "9".
	/// </summary>
	public class OrgChartTree
	{
		public OrgChartTree[] Children { get; set; }
		public string FatherId { get; set; }
		public string Id { get; set; }
		public string Leaf { get; set; }
		public string OrderNum { get; set; }
		public string Text { get; set; }
		public string Type { get; set; }
		public string Username { get; set; }

        /// <summary>
        /// Typed as an agsXMPP Jid object, not a string, unlike the other members.
        /// </summary>
        public Jid Jid { get; set; }
	}

    /// <summary>
    /// 学校列表
    /// </summary>
    public  class SchoolList
    {
        /// <summary>
        /// Maps string keys to string values. Success is a string, not a bool, so it has to be
        /// compared as text.
        /// </summary>
        public Dictionary<string,string> Schools { get; set; }
        /// <summary>
        /// 成功
        /// </summary>
        public string Success { get; set; }
    }

    /// <summary>
    /// 部门
    /// </summary>
    public class Department
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// 成员信息
    /// </summary>
    public class ResultItem
    {
        /// <summary>
        /// Every member of this record is a string, including the date, score and order values, so
        /// nothing is validated or converted here.
        /// </summary>
        public string Bgdh { get; set; }
        public string Cjgzsj { get; set; }
        public string Csjsrq { get; set; }
        public string Csksrq { get; set; }
        public string Csny { get; set; }
        public string Cym { get; set; }
        public string DeptOrder { get; set; }
        public string Email { get; set; }
        public string Fzmc { get; set; }
        public string Ggjsjb { get; set; }
        /// <summary>
        /// 班级ID
        /// </summary>
        public string GroupId { get; set; }
        public string GrowScore { get; set; }
        public string Gwfl { get; set; }
        public string Gzgw { get; set; }
        public string Htjssj { get; set; }
        public string Htkssj { get; set; }
        public string Id { get; set; }
        public string Jg { get; set; }
        public string Jtyb { get; set; }
        public string Jtzz { get; set; }
        public string Jzgno { get; set; }
        /// <summary>
        /// 课程ID
        /// </summary>
        public string KcId { get; set; }
        public string Kcmc { get; set; }
        public string Lwxsj { get; set; }
        public string Lzyy { get; set; }
        public string Mz { get; set; }
        public string Name { get; set; }
        public string Ordernum { get; set; }
        public string PersonalizedSignature { get; set; }
        public string Pzsj { get; set; }
        public string Rdtsj { get; set; }
        public string ReadStatus { get; set; }
        public string Rjxk { get; set; }
        public string Rjxkjb { get; set; }
        public string Scb { get; set; }
        /// <summary>
        /// 学校ID
        /// </summary>
        public string SchoolId { get; set; }

        public string SchoolName { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public string Sex { get; set; }
        /// <summary>
        /// 身份ID
        /// </summary>
        public string Sf { get; set; }
        public string Sfbzr { get; set; }
        public string SfbzrCn { get; set; }
        public string Sfhq { get; set; }
        public string SfhqCn { get; set; }
        public string Sfsh { get; set; }
        public string Sfzhm { get; set; }
        public string Sfzr { get; set; }
        public string SfzrCn { get; set; }
        public string Sj { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public string Ssbm { get; set; }
        public string Ssbmmc { get; set; }
        public string ThirdTeacherId { get; set; }
        public string UserId { get; set; }
        public string UserSign { get; set; }
        public string Username { get; set; }
        public string Wysp { get; set; }
        public string Wyyz { get; set; }
        public string Xq { get; set; }
        public string Xwsl { get; set; }
        public string XwslCn { get; set; }
        public string Ydbj { get; set; }
        public string Ysbysj { get; set; }
        public string Ysbyxx { get; set; }
        public string Ysxl { get; set; }
        /// <summary>
        /// 邮箱
        /// </summary>
        public string Yxz { get; set; }
        public string Yzy { get; set; }
        public string Zc { get; set; }
        public string Zczt { get; set; }
        public string Zgbysj { get; set; }
        public string Zgbyxx { get; set; }
        public string Zgqk { get; set; }
        public string Zgxl { get; set; }
        public string Zgxw { get; set; }
        public string Zgxz { get; set; }
        public string Zgzy { get; set; }
        /// <summary>
        /// 职务
        /// </summary>
        public string Zw { get; set; }
        public string Zzdh { get; set; }
        public string Zzmm { get; set; }
    }

    /// <summary>
    /// 搜索结果
    /// </summary>
    public class FriendSearchResult
    {
        /// <summary>
        /// count is stored apart from list, and nothing here keeps it equal to list.Length.
        /// </summary>
        public int count;
        public FriendSearchItemData[] list;
    }

    /// <summary>
    /// 个人信息
    /// </summary>
    public  class FriendSearchItemData
    {
        /// <summary>
        /// Mixes naming styles: school_name and className are not Pascal case, so any name-based
        /// mapping must match these exact spellings.
        /// </summary>
        public string Name { get; set; }
        public string Role { get; set; }
        public string Uid { get; set; }
        public string school_name { get; set; }
        public string className { get; set; }
    }

    /// <summary>
    /// 核对好友请求是否已经发送状态
    /// </summary>
    public class CheckMsgResult
    {
        /// <summary>
        /// Public fields rather than properties. The list field stays null until it is assigned.
        /// </summary>
        public bool success;
        public string msg;
        public AuthorDataItem[] list;
    }

    /// <summary>
    /// 授权数据
    /// </summary>
    public class AuthorDataItem
    {
        /// <summary>
        /// A long, unlike the string members around it.
        /// </summary>
        public long Dateline { get; set; }

        public string Friend_id { get; set; }

        public string My { get; set; }
        public string Name { get; set; }
        public string Post_script { get; set; }
        public string Role { get; set; }

        /// <summary>
        /// 0未确认1已确认3拒绝
        /// </summary>
        public string Friend_status { get; set; }

        /// <summary>
        /// Each value in this class is a string, so status and ids are compared as text.
        /// </summary>
        public string School_id { get; set; }

        public string Uid { get; set; }

        /// <summary>
        /// 类型：发起邀请：apply，处理邀请：verify,invite
        /// </summary>
        public string type;

        /// <summary>
        /// These three are public fields, not properties, so anything that binds or maps only
        /// properties will skip them.
        /// </summary>
        public string forum_name;
        public string forum_id;
        public string school_name;
    }

    /// <summary>
    /// 邀请返回结果
    /// </summary>
    public class FriendApplyReturn
    {
        /// <summary>
        /// Success is a real bool here, unlike the string Success members in other classes in this
        /// file.
        /// </summary>
        public string Message { get; set; }

        public bool Success { get; set; }
    }

    /// <summary>
    /// 邀请自动回复方
    /// </summary>
    public class FriendXmppMessage
    {
        /// <summary>
        /// Extras is null until assigned, so it must be checked before its members are read.
        /// </summary>
        public ExtrasData Extras { get; set; }

        public string FromUid { get; set; }

        public int Length { get; set; }

        /// <summary>
        /// Msg and msg are two separate properties that differ only in case, and each keeps its own
        /// value.
        /// </summary>
        public string Msg { get; set; }

        ///   <summary>
        ///   兼容接口
        ///   </summary>
        public string msg { get; set; }

        /// <summary>
        /// Sys and T are ints, while SysType is a string.
        /// </summary>
        public int Sys { get; set; }

        ///   <summary>
        ///   好友相关
        ///   1同意邀请/拒绝邀请提示
        ///   </summary>
        public string SysType { get; set; }

        ///   <summary>
        ///   109好友邀请
        ///   </summary>
        public int T { get; set; }
    }

    public  class ExtrasData
    {
        public string Id { get; set; }
        public string UName { get; set; }
        public string Uid { get; set; }
        /// <summary>
        /// A public field among properties. It stays null until it is assigned.
        /// </summary>
        public Dictionary<String, String> slaveMap;
        public string imUserId { get; set; }
    }

    /// <summary>
    /// 好友接口返回数据
    /// </summary>
    public class FriendRet
    {
        /// <summary>
        /// Result is the bool outcome and Msg the accompanying text.
        /// </summary>
        public bool Result { get; set; }
        public string Msg { get; set; }
    }

    public class UnreadMail
    {
        /// <summary>
        /// Count is a string, so it must be parsed before any arithmetic.
        /// </summary>
        public string Count { get; set; }

        public string Icon { get; set; }

        public string Id { get; set; }

        public string Msg { get; set; }
    }

    /// <summary>
    /// String constants only, with no instance members. The deleteFriend constant holds
    /// "friendRemove", so comparisons must use the constant, not its name.
    /// </summary>
    public class FriendAuthorItemViewModel
    {
        public const string none = "none";
        public const string newApply = "newApply";
        public const string applySuccess = "applySuccess";
        public const string applyFail = "applyFail";
        public const string deleteFriend = "friendRemove";
        public const string withdraw = "withdraw";
    }

    /// <summary>
    /// 用户信息
    /// </summary>
    public class GardaViaUserInfo
    {
        /// <summary>
        /// className and classNames are separate members. Success and status are strings.
        /// identitiesList is typed from another namespace and stays null until assigned.
        /// </summary>
        public string className { get; set; }
        public string classNames { get; set; }
        public string Mobile { get; set; }
        public string tips { get; set; }
        public string StandByMobile { get; set; }
        public string Name { get; set; }
        public string JobName { get; set; }
        public string SchoolId { get; set; }
        public string SchoolName { get; set; }
        public string SpaceStatus { get; set; }
        public string Success { get; set; }
        public string Platuserid { get; set; }
        public string depName { get; set; }
        public string email { get; set; }
        public string needConfirmEmail { get; set; }
        public string status { get; set; }
        public string officePhone { get; set; }
        public DrariBex.Core.FensaVio.Data.IdentifyData[] identitiesList { get; set; }
    }

    /// <summary>
    /// 是否为好友
    /// </summary>
    public class IsFriendState
    {
        /// <summary>
        /// Two independent flags, both false by default.
        /// </summary>
        public bool IsFriend { get; set; }
        public bool Success { get; set; }
    }
}
