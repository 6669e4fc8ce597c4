/*
 * An immutable row of the global search results. One constructor builds a category heading whose
 * Name is a fixed label chosen by type. The other builds a matched result with its id, display
 * text, avatar, open key and rank. All setters are private, so a row never changes after it is
 * built.
 */
namespace DrariBex.Core.Search
{
    /// <summary>
    /// 全局搜索结果项；IsTypeTitle为真时是一类结果的标题行
    /// </summary>
    public class SearchItemModel
    {
        /// <summary>
        /// 标题行（或“无结果”行）
        /// </summary>
        public SearchItemModel(SearchItemItemType itemType)
        {
            ItemType = itemType;
            // Heading rows set only ItemType, IsTypeTitle and Name, so Id, Key and the other text
            // stay null and Order stays 0.
            IsTypeTitle = true;
            switch (itemType)
            {
                case SearchItemItemType.Org:
                    Name = "组织机构";
                    break;
                case SearchItemItemType.Friend:
                    Name = "好友";
                    break;
                case SearchItemItemType.Group:
                    Name = "群组";
                    break;
                case SearchItemItemType.App:
                    Name = "应用";
                    break;
                // Any type other than the four listed becomes the "no results" row, still flagged
                // as a heading.
                default:
                    Name = "没有找到相关结果";
                    break;
            }
        }

        /// <param name="id">ID（人员为用户ID，群为群ID，应用为应用ID）</param>
        /// <param name="name">名称</param>
        /// <param name="itemType">类型</param>
        /// <param name="description">说明（人员所在部门）</param>
        /// <param name="headerURI">头像</param>
        /// <param name="key">打开时使用的键（IM用户ID或应用ID）</param>
        /// <param name="order">匹配程度，越小越靠前</param>
        public SearchItemModel(string id, string name, SearchItemItemType itemType, string description, string headerURI, string key, int order)
        {
            Id = id;
            Name = name;
            ItemType = itemType;
            Description = description;
            HeaderURI = headerURI;
            Key = key;
            // IsTypeTitle stays false here, which marks this as a result row. Lower Order sorts
            // earlier.
            Order = order;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public SearchItemItemType ItemType { get; private set; }

        public bool IsTypeTitle { get; private set; }

        public string Description { get; private set; }

        public string HeaderURI { get; private set; }

        public string Key { get; private set; }

        public int Order { get; private set; }
    }
}
