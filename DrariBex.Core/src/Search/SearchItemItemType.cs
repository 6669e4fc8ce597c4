/*
 * Search result categories. The other names are aliases with the same values, so only five
 * distinct values exist.
 */
namespace DrariBex.Core.Search
{
    /// <summary>
    /// 搜索好友、组群类型
    /// Org：机构、Friend：好友、Group：组群、App：应用
    /// </summary>
    public enum SearchItemItemType
    {
        Org, Friend, Group, App,
        NoSearch,
        // 主界面与搜索模板选择器中的写法（与上面同值）
        JyUser = Org, ContactUser = Friend, Norecord = NoSearch,
        user = Org, user_exact = Friend, forum = Group, app = App, nosearch = NoSearch
    }
}
