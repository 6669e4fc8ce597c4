/*
 * Holds enums for this assembly: chat view kinds, rich text element kinds, contact page states,
 * notice days, message filters and web menu items.
 */
namespace DrariBex.Contacts
{
    /// <summary>
    /// 会话界面显示类型
    /// </summary>
    public enum ContactViewType
    {
        PersonHuiHua,//单人会话
        PersonHisHuiHua,//单人历史会话
        GroupHuiHua,//群会话
        GroupHisHuiHua,//群历史会话
    }
    public enum RichType
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no named member.
        /// </summary>
        txt = 1,
        image = 2,
        paragraph = 3,
        lineBreak = 4
    }

    /// <summary>
    /// 通讯录页面状态
    /// </summary>
    public enum PageStateType
    {
        Bottom,//普通状态
        Search,//搜索状态
        BeforeAfter,//中间跳转 16px平滑滚动
        Top//回到顶部
    }
    public enum NoticeDateType
    {
        Today,
        Yesterday,
        TheDayBeforeYesterday
    }
    public enum MessageFilterType
    {
        All,
        Image,
        File,
        Link
    }

    public enum WebMenuItem
    {
        CopyMI,
        ForwardMI,
        DeleteMI,
        WithdrawMI,
        PacketForwardMI,
        QuoteMI,
        SaveMI,
        FaceSaveMI, //我的表情--"保存到我的表情"按钮,和个人版处理逻辑一样，保存图片到我的表情
        SaveToSkyDriveMI,//保存到企业网盘
    }

}
