/*
 * Plain data holders for a group join request and a group member list reply. They carry public
 * fields and no logic.
 */
namespace DrariBex.Core.Data
{
    /// <summary>
    /// 入群验证消息
    /// </summary>
    public class GroupAuthenticationInfo
    {
        public string address;
        public string addressName;
        public string groupId;
        public string groupName;
        public string message;
        public string time;
    }

    /// <summary>
    /// 群成员
    /// </summary>
    public class GroupMemberRecord
    {
    }

    /// <summary>
    /// 群成员返回
    /// </summary>
    public class GroupMemberJson
    {
        public GroupMemberRecord[] members;
    }
}
