namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 选择内容类型
    /// </summary>
    public enum SelectedType
    {
        Org,//组织机构
        Friend,//常用联系人
        Group,//常用联系群组
        AreaSearch,
    }

    /// <summary>
    /// 加入创建群组类型
    /// </summary>
    public enum CreateGroupType
    {
        /// <summary>
        /// Values 0 to 3 follow declaration order, so reordering changes any stored value.
        /// </summary>
        CreateGroup,
        UpDateGroup,
        AddMembers,
        QuickCreateGroup,//快速发起群聊
    }
}
