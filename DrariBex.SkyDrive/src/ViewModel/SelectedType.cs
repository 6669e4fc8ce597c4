namespace DrariBex.SkyDrive.ViewModel
{
    /// <summary>
    ///被选中的数据的类型
    /// </summary>
    public enum SelectedType
    {
        /// <summary>
        /// 通过用户树得到
        /// </summary>
        Org,
        /// <summary>
        /// 通过高级搜索得到
        /// </summary>
        AreaSearch
    }
}
