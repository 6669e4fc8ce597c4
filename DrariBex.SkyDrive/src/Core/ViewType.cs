namespace DrariBex.SkyDrive.Core
{
    /// <summary>
    /// 使用字段来确定viewType,在打开的时候使用改字段来确定是否与原来的viewType一致
    ///如果老的type与确定好的符合则从字典中取
    /// </summary>
    public enum ViewType
    {
        /// <summary>
        /// Details is 0, the enum default. TileView is an alias of Medium.
        /// </summary>
        Details,//详细信息列表(true),默认的时候使用详细信息
        Medium,//中等图标
        /// <summary>
        /// 平铺视图，即中等图标视图（AllFilesViewModel 用此名）
        /// </summary>
        TileView = Medium,
    }
}
