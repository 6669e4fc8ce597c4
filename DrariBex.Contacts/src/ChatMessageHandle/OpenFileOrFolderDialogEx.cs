/*
 * Shows the program's own file and folder picker as a modal dialog and keeps the outcome for the
 * caller. After each ShowFileDialog call, IsDialogResult holds the dialog's return value and
 * FolderNames holds the full paths of the chosen entries, both replaced on every call.
 */
using System.Linq;
using System.Windows;
using OpenFileFolderDialog;

namespace DrariBex.Contacts.ChatMessageHandle
{
    /// <summary>
    /// 打开程序自己的文件/文件夹选择窗口（OpenFileFolderDialog.FileFolderDialog），取出选中的路径
    /// </summary>
    public class OpenFileOrFolderDialogEx
    {
        private readonly Window owner;

        /// <param name="owner">所属窗口，为空时用主窗口</param>
        public OpenFileOrFolderDialogEx(Window owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// 是否点了确定
        /// </summary>
        public bool? IsDialogResult { get; private set; }

        /// <summary>
        /// 选中的文件夹
        /// </summary>
        public string[] FolderNames { get; private set; }

        /// <summary>
        /// 显示选择窗口
        /// </summary>
        /// <param name="isOnlyFile">是否只选文件</param>
        public void ShowFileDialog(bool isOnlyFile)
        {
            FileFolderDialog dialog = new FileFolderDialog();
            dialog.IsOnlyFile = isOnlyFile;
            dialog.Owner = owner ?? Application.Current.MainWindow;
            IsDialogResult = dialog.ShowDialog();
            // Stays null when the dialog reports no selection; otherwise each selected entry is
            // reduced to its FullName.
            FolderNames = dialog.FolderNames == null ? null : dialog.FolderNames.Select(p => p.FullName).ToArray();
        }
    }
}
