using System;
using DrariBex.Core.Data;

namespace DrariBex.Core
{
    /// <summary>
    /// 分类排序方式
    /// </summary>
    public enum SortBy
    {
        /// <summary>
        /// 以名称排序
        /// </summary>
        Name,   // 以名称排序     
        /// <summary>
        /// 以日期排序
        /// </summary>
        Time,   //上传日期
        /// <summary>
        /// 以大小排序
        /// </summary>
        Size, // 大小
        /// <summary>
        /// 以文件的类型排序
        /// </summary>
        Type,// 类型
        /// <summary>
        /// 以分享的用户排序
        /// </summary>
        ShareUser // 分享者
    }

    /// <summary>
    /// 排序方向
    /// </summary>
    public enum SortForward
    {
        /// <summary>
        /// 升序
        /// </summary>
        Up, 
        /// <summary>
        /// 降序
        /// </summary>
        Down
    }

   
    
}
