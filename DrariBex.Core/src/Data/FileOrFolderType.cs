/*
 * Kinds of list entry, including a folder path shown within search results.
 */
namespace DrariBex.Core.Data
{
    public enum FileOrFolderType
    {
        File,
        Folder,
        None,
        /// <summary>
        /// 搜索结果中的文件夹路径（按文件夹显示）
        /// </summary>
        SearchFolderPath
    }
}
