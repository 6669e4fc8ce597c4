/*
 * Shared core types: kinds of message-data updates, the IM channel to send through, an
 * edit-message payload and cloud-drive view modes. The enums use default numbering from zero
 * unless a value is given.
 */
using System;

namespace DrariBex.Core
{
    /// <summary>
    /// 消息数据的类型
    /// </summary>
    public enum DataType
    {
		AddToGroupReceipt,

		AddToNormalMessage,

		AddToContact,

		AddToUnread,

		AddToWithdrawMessage,

		ChangeRecepitToNormalMessage,

		RemoveContact,

		UpdateRecepit,

		AddSyncUnreadMessage,

		UpdateSyncRecepitList,

		AddSyncWithdrawMessage,

		AddSyncNormalMessage,

		AddSyncNormalUnSyncMessage,

		RefreshChar,

		AddIdentifyMessage,

		FriendSystem,

		ModifyMessageRead
    }

    /// <summary>
    /// 发送到通迅框架的路线
    /// </summary>
    public enum IMPassway
    {
        /// <summary>
        /// Gardavia and GardaVia equal Tigase, and Tencent and BaiDu equal IM, so the enum has only
        /// two distinct values. A switch can list only one name per value.
        /// </summary>
        Tigase,
        IM,
        // 调用处的其他写法（XMPP 通道）
        Gardavia = Tigase,
        GardaVia = Tigase,
        // 调用处的其他写法（腾讯IM通道）
        Tencent = IM,
        BaiDu = IM
    }

    /// <summary>
    /// 编辑消息属性
    /// </summary>
    public struct EditMsgType
    {
        /// <summary>
        /// 原文消息
        /// </summary>
        public string Msg;

        /// <summary>
        /// 编辑消息类型
        /// </summary>
        public int Type;
    }

    /// <summary>
    /// 云盘模式
    /// </summary>
    public enum SkyDirveViewMode
    {
        Detail,
        Medium,
        Big,
        Biggst
    }

}
