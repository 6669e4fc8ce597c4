/*
 * One page of a cloud drive listing: file and folder records plus total item and page counts.
 */
namespace DrariBex.Core.Data
{
    /// <summary>
    /// 云盘文件列表（分页返回：文件、文件夹、总数、总页数）
    /// </summary>
    public class RecvFileListInfo
    {
        public FileInfoRecord[] files;
        public FloderInfoRecord[] folders;
        public int totalCount;
        public int totalpages;
    }
}
