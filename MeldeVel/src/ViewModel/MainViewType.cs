namespace MeldeVel.ViewModel
{
    /// <summary>
    /// 主界面布局区域枚举
    /// </summary>
    public enum MainViewType
    {
        /// <summary>
        /// Being first, this is 0 and so the default MainViewType.
        /// </summary>
        LoginView,
        MainView
    }

    /// <summary>
    /// 主界面功能区域枚举
    /// </summary>
    public enum MainFunctionalAreaViewType
    {
        /// <summary>
        /// 组织机构
        /// </summary>
        OrgChart,

        /// <summary>
        /// 讨论组
        /// </summary>
        GroupChart,

        /// <summary>
        /// 应用区类别
        /// </summary>
        AppList,

        /// <summary>
        /// 当前联系人
        /// </summary>
        CurrentContact,

        /// <summary>
        /// 好友
        /// </summary>
        Friend,

        /// <summary>
        /// Values follow declaration order, so inserting members earlier renumbers this one.
        /// </summary>
        GardaVia
    }
}
