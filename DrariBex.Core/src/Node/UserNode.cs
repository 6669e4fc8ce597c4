/*
 * A person node in the contact tree. It holds profile data, the avatar path, the remote-assistance
 * view model and the visibility of the new-message hint. Group members take their role as NodeType
 * through SetMemberType. GetHeader fills HeaderURI through a header manager's callback, first with
 * InitUserHeader and, unless only local lookup is asked for, then with LoadHeader.
 */
using System;
using System.IO;
using System.Windows;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;
using DrariBex.DrariBexRemoteControl;

namespace DrariBex.Core.Node
{
    /// <summary>
    /// 用户节点
    /// </summary>
    public class UserNode : ContactNodeBase, IHeader
    {
        private string headerURI;
        private GardaViaUserInfoViewModel gardaViaUserInfoVM;
        //按 Visibility 的数值保存，使本类的字段不依赖 WPF 类型
        private int readNewMessageVisibility = (int)Visibility.Collapsed;

        public UserNode()
        {
        }

        /// <param name="id">用户ID</param>
        /// <param name="name">姓名</param>
        /// <param name="avatar">头像地址</param>
        /// <param name="type">节点类型</param>
        /// <param name="platuserid">平台用户ID</param>
        /// <param name="role">角色</param>
        /// <param name="imUserId">IM用户ID</param>
        /// <param name="isGroupMember">是否是群成员</param>
        public UserNode(string id, string name, string avatar, string type, string platuserid = null, string role = null, string imUserId = null, bool isGroupMember = false)
        {
            Id = id;
            Name = name;
            Avatar = avatar;
            NodeType = type;
            Platuserid = platuserid;
            Role = role;
            // A null imUserId makes ImUserId fall back to Id through the NodeBase getter.
            ImUserId = imUserId;
            IsGroupMember = isGroupMember;
        }

        /// <summary>
        /// 头像地址（服务器）
        /// </summary>
        public string Avatar { get; set; }

        /// <summary>
        /// 平台用户ID
        /// </summary>
        public string Platuserid { get; set; }

        /// <summary>
        /// 是否是群成员节点
        /// </summary>
        public bool IsGroupMember { get; set; }

        public string HeaderURI
        {
            get { return headerURI; }
            set { headerURI = value; RaisePropertyChanged("HeaderURI"); }
        }

        /// <summary>
        /// 用户详细信息
        /// </summary>
        public GardaViaUserInfoViewModel GardaViaUserInfoVM
        {
            get { return gardaViaUserInfoVM; }
            set { gardaViaUserInfoVM = value; RaisePropertyChanged("GardaViaUserInfoVM"); }
        }

        /// <summary>
        /// 与该用户的远程协助
        /// </summary>
        public DrariBexRemoteControlViewModel DrariBexRemoteControlVM { get; set; }

        /// <summary>
        /// “有新消息”提示是否显示
        /// </summary>
        public Visibility ReadNewMessageVisibility
        {
            get { return (Visibility)readNewMessageVisibility; }
            set { readNewMessageVisibility = (int)value; RaisePropertyChanged("ReadNewMessageVisibility"); }
        }

        public override string GetNodeType()
        {
            // Returns the stored NodeType, which SetMemberType may have replaced with the group
            // role.
            return NodeType;
        }

        /// <summary>
        /// 群成员按其角色设置节点类型
        /// </summary>
        public void SetMemberType()
        {
            // A blank role keeps the type given to the constructor.
            if (!string.IsNullOrWhiteSpace(Role))
            {
                NodeType = Role;
            }
        }

        /// <summary>
        /// 获取头像（先取本地缓存，需要时再下载）
        /// </summary>
        /// <param name="isLocal">是否只从本地缓存中获取头像</param>
        public void GetHeader(bool isLocal = false)
        {
            try
            {
                // The manager is keyed by the bare JID built from Id.
                GardaViaUserHeaderManager manager = new GardaViaUserHeaderManager(XFMainConfig.GetJid(Id).Bare, false);
                Action<string> setHeader = (strLocalImageUrl) =>
                {
                    // HeaderURI changes only for a non-blank path to an existing file, so a failed
                    // lookup keeps the current avatar.
                    if (!string.IsNullOrWhiteSpace(strLocalImageUrl) && File.Exists(strLocalImageUrl))
                    {
                        HeaderURI = strLocalImageUrl;
                    }
                };
                // InitUserHeader runs in both modes, and LoadHeader only when isLocal is false.
                // Both use the same callback, so HeaderURI may be set twice.
                manager.InitUserHeader(Id, setHeader);
                if (!isLocal)
                {
                    manager.LoadHeader(Id, setHeader);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, and HeaderURI is left unchanged.
                DrariBex_Core_Log.WriteLog(ex, "获取头像失败：", Id, true);
            }
        }
    }
}
