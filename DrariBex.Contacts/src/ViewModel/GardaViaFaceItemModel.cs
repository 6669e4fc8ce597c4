using System.IO;

namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 表情面板中的一个表情
    /// </summary>
    public class GardaViaFaceItemModel
    {
        /// <summary>
        /// 表情名称（系统表情为"[微笑]"这样的代码，自定义表情为文件名）
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 表情图片路径
        /// </summary>
        public string Src { get; set; }

        /// <summary>
        /// 图片占用的内存流（删除表情前关闭）
        /// </summary>
        public MemoryStream XMemoryStream { get; set; }

        /// <summary>
        /// 图片占用的文件流（删除表情前关闭）
        /// </summary>
        public FileStream XFileStream { get; set; }
    }
}
