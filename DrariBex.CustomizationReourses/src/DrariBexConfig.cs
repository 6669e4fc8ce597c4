namespace DrariBex.CustomizationReourses
{
    /// <summary>
    /// 学校平台类型（配置文件中也可写服务器下发的 custom / area）
    /// </summary>
    public enum DrariBexConfig
    {
        /// <summary>
        /// 云校园（区域平台，服务器下发 area）
        /// </summary>
        None,

        /// <summary>
        /// 单校平台（服务器下发 custom）
        /// </summary>
        Zenreren,

        /// <summary>
        /// 无平台
        /// </summary>
        WithoutPlatfrom,
    }
}
