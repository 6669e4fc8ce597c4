using System.Windows;
using DrariBex.Core.ViewModel;

namespace DrariBex.Core.Node
{
    /// <summary>
    /// 处理头像接口
    /// </summary>
    public interface IHeader
    {
        /// <summary>
        /// 头像资源路径，存储在本地时，由fileName字段串联（记住赋值headerURI时要用FilePathHelper.ConvertFilePath(headerName.Clone().ToString())转化成\路径格式）
        /// </summary>
        string HeaderURI { get; set; }

        /// <summary>
        /// 获取头像（在HeaderURI赋值之前调用）
        /// </summary>
        /// <param name="isLocal">是否从本地缓存中获取头像</param>
        void GetHeader(bool isLocal);
    }
}
