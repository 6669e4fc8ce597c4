namespace DrariBex.SkyDrive.ViewModel
{
    /// <summary>
    /// 当前页面的类型
    /// </summary>
    public enum PageType
    {
        /// <summary>
        /// First member, so a default PageType is OrgTree.
        /// </summary>
        OrgTree,//选择组织结构
        Friend,//选择好友
        Group,//选择群
    }
}
