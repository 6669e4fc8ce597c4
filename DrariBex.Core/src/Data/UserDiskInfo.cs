namespace DrariBex.Core.Data
{
    /// <summary>
    /// 获取用户网盘空间实体类
    /// </summary>
    public class UserDiskInfo
    {
        //用户网盘信息
        /// <summary>
        /// 用户id
        /// </summary>
        public string userid;

        /// <summary>
        /// 竖线分割的空间名称(realSpacename+"|"+displaySpacename)
        /// </summary>
        public string spacename;

        /// <summary>
        /// Read-only; returns spacename as stored, without splitting it at the bar.
        /// </summary>
        public string SpaceName
        {
            get { return spacename; }
        }
    }
}
