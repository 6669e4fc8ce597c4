using GalaSoft.MvvmLight.Command;
using DrariBex.SysMenu.View;

namespace DrariBex.SysMenu.ViewModel
{
    /// <summary>
    /// 发送消息类型枚举
    /// </summary>
    public enum CusMessageType
    {
        /// <summary>
        /// 小新消息
        /// </summary>
        ChartMsg,
        /// <summary>
        /// 小新组消息
        /// </summary>
        GroupChartMsg,
        /// <summary>
        /// 小新系统消息
        /// </summary>
        SystemMsg,
        /// <summary>
        /// 思耶草消息
        /// </summary>
        GardaVia_ChartMsg,
        /// <summary>
        /// 思耶草群消息（新闻类）
        /// </summary>
        GardaVia_GroupMsg,
        /// <summary>
        /// 思耶草系统消息
        /// </summary>
        GardaVia_SystemMsg,
        /// <summary>
        /// 小新系统消息-好友验证请求
        /// </summary>
        FriendCheckMsg,
        /// <summary>
        /// 小新系统消息-小新群验证请求
        /// </summary>
        GroupCheckMsg
    }
}
