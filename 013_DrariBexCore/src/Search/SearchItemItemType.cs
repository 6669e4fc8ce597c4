namespace DrariBex.Core.Search
{
    /// <summary>
    /// 搜索好友、组群类型
    /// Org：机构、Friend：好友、Group：组群、App：应用
    /// </summary>
    public enum SearchItemItemType
    {
        Org, Friend, Group, App,
        NoSearch
    }
}
