namespace DrariBex.Contacts.ImageWindow
{
    /// <summary>
    /// 聊天中图片缩略图的最大尺寸（与WebChartHelper插入图片时的160×130一致）
    /// </summary>
    public class ScanMenuWindow
    {
        /// <summary>
        /// 缩略图最大宽度
        /// </summary>
        public static double maxWidth = 160;

        /// <summary>
        /// 缩略图最大高度
        /// </summary>
        public static double maxHeight = 130;
    }
}
