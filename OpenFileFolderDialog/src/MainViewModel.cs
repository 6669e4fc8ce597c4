/*
 * Keeps the top-level nodes of the file and folder tree; Tops stays null until InitData asks
 * FileOrFolderFactory.GetTops for them.
 */
using System.Collections.ObjectModel;

namespace OpenFileFolderDialog
{
    /// <summary>
    /// 文件（夹）选择窗口的数据
    /// </summary>
    public class MainViewModel
    {
        /// <summary>
        /// 树的顶层节点
        /// </summary>
        public ObservableCollection<FileOrFolderModel> Tops { get; private set; }

        public void InitData()
        {
            Tops = FileOrFolderFactory.GetTops();
        }
    }
}
