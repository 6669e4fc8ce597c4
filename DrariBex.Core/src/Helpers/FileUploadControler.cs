using GalaSoft.MvvmLight.Command;

namespace DrariBex.Core.Helpers
{
    /// <summary>
    /// 文件发送控制
    /// </summary>
    public class FileUploadControler
    {
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 总大小
        /// </summary>
        public long TotalLenght { get; set; }

        /// <summary>
        /// 当前的索引
        /// </summary>
        public long StartIndex { get; set; }

        /// <summary>
        /// 上一次取消的大小
        /// </summary>
        public long ChangedLength { get; set; }

        /// <summary>
        /// 是否停止
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 发送的文件模型信息
        /// </summary>
        public object FileModel { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Error { get; set; }


        /// <summary>
        /// A new controller starts at index zero and is not stopped. These assignments match the C#
        /// defaults for long and bool, and FilePath, FileModel and Error stay null until set.
        /// </summary>
        public FileUploadControler()
        {
            this.TotalLenght = 0;
            this.StartIndex = 0;
            this.ChangedLength = 0;
            this.IsStop = false;
        }
    }
}
