namespace DrariBex.SkyDrive.ViewModel
{
    /// <summary>
    /// Members are numbered 0 to 4 implicitly, in declared order.
    /// </summary>
    public enum OrgTreeNodeType
    {
        User,//节点是用户
        Org,//组织节点
        School,//学校节点
        Level,//级部的节点
        Group//班级的节点
    }
}
