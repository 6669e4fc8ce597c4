namespace DrariBex.Core.Data
{
    /// <summary>
    /// Details is member zero, so any default ViewType value means Details.
    /// </summary>
    public enum ViewType
    {
        /// <summary>
        /// 详细模式
        /// </summary>
        Details,

        /// <summary>
        /// 中图标
        /// </summary>
        Medium,
    }
}
