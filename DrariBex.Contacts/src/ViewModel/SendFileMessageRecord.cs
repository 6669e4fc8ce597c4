namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 历史记录中收发文件消息的内容（消息体去掉收发标记后的json）
    /// </summary>
    public class SendFileMessageRecord
    {
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public string FileSize { get; set; }
    }
}
