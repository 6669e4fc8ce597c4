namespace DrariBex.Core.Data
{
    /// <summary>
    /// 应用商店中的应用
    /// </summary>
    public class AppStoreItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// 应用地址
        /// </summary>
        public string Url { get; set; }
        public string Icon { get; set; }
    }

    /// <summary>
    /// 收藏应用列表返回
    /// </summary>
    public class QuickLinkAppStoreRet
    {
        public AppStoreItem[] Data;
    }

    /// <summary>
    /// 应用分类
    /// </summary>
    public class AppStoreCategory
    {
    }

    /// <summary>
    /// 我的应用列表返回
    /// </summary>
    public class AppMyStoreList
    {
        /// <summary>
        /// 返回结果,success or error
        /// </summary>
        public string Result { get; set; }
    }

    /// <summary>
    /// 所有应用（带平台分类）返回
    /// </summary>
    public class AppStorePlatformList
    {
        /// <summary>
        /// 返回结果,success or error
        /// </summary>
        public string Result { get; set; }
    }

    /// <summary>
    /// 学校通知
    /// </summary>
    public class SchoolNoticeInfo
    {
        /// <summary>
        /// 总条数（isNeedTotal=1）
        /// </summary>
        public int total;
        /// <summary>
        /// 本页通知
        /// </summary>
        public SchoolNoticeItem[] data;
    }

    /// <summary>
    /// 一条学校通知
    /// </summary>
    public class SchoolNoticeItem
    {
        public string id;
        public string title;
        /// <summary>
        /// 通知页面地址
        /// </summary>
        public string url;
        /// <summary>
        /// 发布时间（毫秒）
        /// </summary>
        public long dateline;
        /// <summary>
        /// dateline is in milliseconds since 1970, so 1,000 here equals 1 in the seconds-based scrq
        /// of SyncChartRecordItem.
        /// </summary>
        public bool isRead;
    }

    /// <summary>
    /// 应用商店操作返回（Data 为新的父节点id）
    /// </summary>
    public class AppStoreRet
    {
        /// <summary>
        /// Compare Result against "success" before relying on Data.
        /// </summary>
        public string Result { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// 添加/重命名应用组返回
    /// </summary>
    public class AppStoreAddRet
    {
        /// <summary>
        /// Unlike AppStoreRet, whose Data is a plain id string, the new group's id sits one level
        /// down, in Data.Id.
        /// </summary>
        public string Result { get; set; }
        public AppStoreAddData Data { get; set; }
    }

    public class AppStoreAddData
    {
        public string Id { get; set; }
    }
}
