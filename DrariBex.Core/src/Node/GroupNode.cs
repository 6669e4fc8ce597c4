/*
 * Represents a group in the contact tree, where Children holds the group's members. Members are
 * fetched from the server through FensaVioProxy.GetGroupMembers and turned into UserNode objects.
 * The fetch runs either on the caller's thread or on a background thread, and membersLock lets
 * only one fetch run at a time. A successful fetch replaces Children in one step and resets Total
 * to the number of members received. The class also builds the group marker appended to message
 * bodies and resolves the user id to use in this group.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;

namespace DrariBex.Core.Node
{
    /// <summary>
    /// 群组节点，Children为群成员
    /// </summary>
    public class GroupNode : ContactNodeBase
    {
        private int memberType;
        /// <summary>
        /// Serializes InitGroupMembers, so a synchronous load and a background load never build and
        /// assign Children at the same time.
        /// </summary>
        private readonly object membersLock = new object();

        public GroupNode()
        {
            // The full constructor chains to this one through this(), so every GroupNode gets the
            // "group" type.
            NodeType = "group";
        }

        /// <param name="id">群ID</param>
        /// <param name="name">群名称</param>
        /// <param name="set">消息接收设置</param>
        /// <param name="fieldId">群类型</param>
        /// <param name="memberType">自己在群中的身份</param>
        /// <param name="total">群人数</param>
        public GroupNode(string id, string name, int set, int fieldId, int memberType, int total)
            : this()
        {
            Id = id;
            Name = name;
            Set = set;
            FieldId = fieldId;
            // Assigned through the property rather than the field, so PropertyChanged is raised
            // for MemberType too.
            MemberType = memberType;
            Total = total;
        }

        /// <summary>
        /// 消息接收设置
        /// </summary>
        public int Set { get; set; }

        /// <summary>
        /// 群类型：3自建群，4部门群，其余为班级群
        /// </summary>
        public int FieldId { get; set; }

        /// <summary>
        /// 群人数
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// 自己在群中的身份（2群主）
        /// </summary>
        public int MemberType
        {
            get { return memberType; }
            set { memberType = value; RaisePropertyChanged("MemberType"); }
        }

        /// <summary>
        /// 多身份时自己在该群中的真实身份
        /// </summary>
        public IdentifyData RealIdentifyData { get; set; }

        public override string GetNodeType()
        {
            return "group";
        }

        /// <summary>
        /// 群消息体后附加的群标识：[$#群ID[#$#]群名称#$]
        /// </summary>
        public override string GetGroupBody()
        {
            // Example: Id "g1" and Name "Math" give "[$#g1[#$#]Math#$]".
            return "[$#" + Id + "[#$#]" + Name + "#$]";
        }

        public override int GetGroupFieldId()
        {
            return FieldId;
        }

        /// <summary>
        /// 自己在该群中使用的用户ID（多身份时为真实身份的ID）
        /// </summary>
        public string GetRealUserId()
        {
            // A real identity with a blank userId is treated like no real identity, and the login
            // user's id is used.
            if (RealIdentifyData != null && !string.IsNullOrWhiteSpace(RealIdentifyData.userId))
            {
                return RealIdentifyData.userId;
            }
            return GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId;
        }

        /// <summary>
        /// 群成员IM用户ID列表（逗号分隔），并取出自己在群中的角色
        /// </summary>
        public string GetMemberString(ref string currentType)
        {
            // Each member's ImUserId is followed by a comma, so two members give "a,b," with a
            // trailing comma. The result is "" when Children is null.
            StringBuilder sb = new StringBuilder();
            if (Children != null)
            {
                string myImUserId = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId;
                foreach (NodeBase member in Children)
                {
                    sb.Append(member.ImUserId).Append(",");
                    // currentType is written only when the login user appears among the members;
                    // otherwise the caller's value is left as it was. If the id appears more than
                    // once, the last match wins.
                    if (member.ImUserId == myImUserId)
                    {
                        currentType = member.Role;
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 获取群成员
        /// </summary>
        /// <param name="isRefresh">已有成员时是否重新获取</param>
        /// <param name="isSync">是否在当前线程获取</param>
        public void AsyncInitGroupMembers(bool isRefresh, bool isSync)
        {
            // An existing but empty Children counts as not loaded, so a fetch still runs even
            // without isRefresh.
            if (!isRefresh && Children != null && Children.Count > 0)
            {
                return;
            }
            if (isSync)
            {
                InitGroupMembers();
            }
            else
            {
                // A background thread does not keep the process alive. In this branch the method
                // returns before the members are loaded.
                Thread thread = new Thread(InitGroupMembers);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void InitGroupMembers()
        {
            lock (membersLock)
            {
                try
                {
                    GardaViaOrgChartRecord[] members = null;
                    // Children is replaced only when the call succeeds and returns an array;
                    // otherwise the previous members stay.
                    if (new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetGroupMembers(Id, out members) && members != null)
                    {
                        ObservableCollection<NodeBase> children = new ObservableCollection<NodeBase>();
                        foreach (GardaViaOrgChartRecord member in members)
                        {
                            UserNode user = new UserNode(member.id, member.text, member.avatar, member.type, member.platuserid, member.role, member.imUserId, true);
                            // Makes each member's NodeType its group role when the role is not
                            // blank.
                            user.SetMemberType();
                            children.Add(user);
                        }
                        // Assigning the finished collection raises a single Children change
                        // instead of one change per added member.
                        Children = children;
                        // Total is overwritten with the count actually received. Example: the
                        // constructor gave 40 and 38 records came back, so Total becomes 38.
                        Total = children.Count;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and not rethrown, so a failure on the background thread
                    // does not end the process.
                    DrariBex_Core_Log.WriteLog(ex, "获取群成员失败：", Id, true);
                }
            }
        }
    }
}
