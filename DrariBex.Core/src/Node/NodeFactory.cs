/*
 * Static shortcuts for creating nodes. A user node created here has no role and is not marked as a
 * group member, unlike the members GroupNode builds from server records.
 */
namespace DrariBex.Core.Node
{
    /// <summary>
    /// 联系人节点的创建
    /// </summary>
    public static class NodeFactory
    {
        /// <summary>
        /// 创建用户节点
        /// </summary>
        public static UserNode GetUserNode(string id, string name, string avatar, string type, string platuserid, string imUserId)
        {
            return new UserNode(id, name, avatar, type, platuserid, null, imUserId);
        }

        /// <summary>
        /// 创建群组节点
        /// </summary>
        public static GroupNode GetGroupNode(string id, string name, int set, int fieldId, int memberType, int total)
        {
            return new GroupNode(id, name, set, fieldId, memberType, total);
        }
    }
}
