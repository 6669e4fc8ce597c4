namespace DrariBex.Core.Helpers
{
    /// <summary>
    /// Several names share values: NormalHref and Scroll are 0; NewHref, PREVIEW, Find and ToWhat
    /// are 1; NoHref, None, NOTicket, Directed and LocalPath are 2; end is 3. A switch or
    /// comparison cannot tell aliases apart, and ToString may return any name of a shared value.
    /// </summary>
    public enum HrefType
    {
        NormalHref,
        NewHref,
        NoHref,

        /// <summary>
        /// 滚动到视图底部（查看最新消息）
        /// </summary>
        end,

        /// <summary>
        /// 不滚动
        /// </summary>
        None = NoHref,

        /// <summary>
        /// 滚动到插入或更新的元素
        /// </summary>
        Scroll = NormalHref,

        /// <summary>
        /// 未滚动到底部时到达的消息（尚未看到）
        /// </summary>
        PREVIEW = NewHref,

        /// <summary>
        /// 初始值：不是未看到的消息
        /// </summary>
        NOTicket = NoHref,

        /// <summary>
        /// 搜索到的消息：在它之前做标记，ToWhat 滚动到此
        /// </summary>
        Find = NewHref,

        /// <summary>
        /// 搜索结果前后的其他消息：不滚动
        /// </summary>
        Directed = NoHref,

        /// <summary>
        /// 滚动到标记的消息
        /// </summary>
        ToWhat = NewHref,

        /// <summary>
        /// 图片下载到本地后更新：不滚动
        /// </summary>
        LocalPath = NoHref
    }
}
