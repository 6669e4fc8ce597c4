/*
 * Finds free file and folder names by appending (1), (2) and so on, and renames or copies a file
 * to the first free name. Each method calls itself with the next candidate until a name does not
 * exist. The suffix number lives in the instance field iCount, which all four methods share; only
 * RenameFile's final branch sets it back to zero, so one instance carries its count from one call
 * into the next.
 */
using System.IO;

namespace DrariBex.Common.Helper
{
    public class RenameFileHelper
    {
        /// <summary>
        /// Counts attempts during a chain of recursive calls; its value decides which suffix is
        /// stripped before the next one is added.
        /// </summary>
        private int iCount=0;

        /// <summary>
        /// 重命名文件名，如果该名称已经存在，则在名称后面添加(1)、(2) 这样的后缀
        /// </summary>
        /// <param name="strOldFileName">原始的文件名</param>
        /// <param name="strNewFileName">要重命名的文件名</param>
        /// <param name="strNewFileReName">重命名后的文件名</param>
        /// <returns>重命名是否成功</returns>
        public bool RenameFile(string strOldFileName, string strNewFileName, out string strNewFileReName)
        {
            #region 如果文件存在，则在文件后添加

            //初始化新文件名
            strNewFileReName = null;
            //如果存在该文件，则
            if (File.Exists(strNewFileName))
            {
                //重命名次数加1
                iCount++;

                //获取文件信息
                FileInfo fi = new FileInfo(strNewFileName);

                string strExt = fi.Extension;
                // Strips the extension but keeps the folder and base name, so the suffix goes in
                // before the extension.
                string strFileName = fi.FullName.Substring(0, fi.FullName.Length - fi.Extension.Length);

                if (iCount > 1)
                {
                    // The previous suffix is removed by its length: if "a.txt" is taken the first
                    // pass tries "a(1).txt", and if that is taken too, iCount 2 strips the three
                    // characters of "(1)" and tries "a(2).txt".
                    strFileName = strFileName.Substring(0, strFileName.Length - ("(" + (iCount - 1).ToString() + ")").Length);

                }
                //拆分文件后，添加 重命名次数后，重新拼接成一个文件名。
                strFileName = string.Format("{0}({1}){2}", strFileName, iCount, strExt);
                return RenameFile(strOldFileName, strFileName, out strNewFileReName);
            }
            #endregion
            #region 如果文件不存在，则标记为新文件名，并重命名

            else
            {
                strNewFileReName = strNewFileName;
                iCount = 0;
                // File.Move throws if strOldFileName does not exist; iCount has already been reset
                // at that point.
                File.Move(strOldFileName, strNewFileName);
                return true;
            }
            #endregion

        }
        /// <summary>
        /// Only finds a free folder name and moves nothing on disk; when no folder exists at the
        /// given path, that path is returned as is.
        /// </summary>
        public bool GetReNameFolder(string strOldFileName, out string strNewFileReName)
        {
            #region 如果文件存在，则在文件后添加

            //初始化新文件名
            strNewFileReName = null;
            //如果存在该文件，则
            if (Directory.Exists(strOldFileName))
            {
                //重命名次数加1
                iCount++;
                DirectoryInfo fi = new DirectoryInfo(strOldFileName);
                // FullName makes the path absolute before any suffix is added; folders have no
                // extension, so the suffix goes at the end of the whole path.
                strOldFileName = fi.FullName;
                string strFileName = strOldFileName;
                if (iCount > 1)
                {
                    strFileName = strOldFileName.Substring(0, strOldFileName.Length - ("(" + (iCount - 1).ToString() + ")").Length);

                }
                //拆分文件后，添加 重命名次数后，重新拼接成一个文件名。
                strFileName = string.Format("{0}({1})", strFileName, iCount);
                return GetReNameFolder(strFileName, out strNewFileReName);
            }
            #endregion
            #region 如果文件不存在，则标记为新文件名，并重命名

            else
            {
                strNewFileReName = strOldFileName;
                return true;
            }
            #endregion

        }

        /// <summary>
        /// 获取不重复的文件名，如果该名称已经存在，则在名称后面添加(1)、(2) 这样的后缀
        /// </summary>
        /// <param name="strOldFileName">原始的文件名</param>
        /// <returns>不重复的文件名</returns>
        public string GetNewFileName(string strOldFileName)
        {
            #region 如果文件存在，则在文件后添加
            //如果存在该文件，则
            if (File.Exists(strOldFileName))
            {
                //重命名次数加1
                iCount++;

                //获取文件信息
                FileInfo fi = new FileInfo(strOldFileName);

                string strExt = fi.Extension;
                string strFileName = fi.FullName.Substring(0, fi.FullName.Length - fi.Extension.Length);

                if (iCount > 1)
                {
                    strFileName = strFileName.Substring(0, strFileName.Length - ("(" + (iCount - 1).ToString() + ")").Length);

                }
                //拆分文件后，添加 重命名次数后，重新拼接成一个文件名。
                strFileName = string.Format("{0}({1}){2}", strFileName, iCount, strExt);
                // Only a name is returned and no file is created; iCount is not reset on this
                // path.
                return GetNewFileName(strFileName);
            }
            #endregion
            #region 如果文件不存在，则返回该文件名
            else
            {
               
                return strOldFileName;
            }
            #endregion

        }

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="strOldFileName">旧的文件名</param>
        /// <param name="strNewFileName">新的文件名</param>
        /// <param name="strNewFileReName">新的文件名</param>
        /// <returns></returns>
        public bool CopyFile(string strOldFileName, string strNewFileName, out string strNewFileReName)
        {
            #region 如果文件存在，则添加后缀
            //初始化新文件名
            strNewFileReName = null;
            //如果存在该文件，则
            if (File.Exists(strNewFileName))
            {
                //重命名次数加1
                iCount++;

                //获取文件信息
                FileInfo fi = new FileInfo(strNewFileName);

                string strExt = fi.Extension;
                string strFileName = fi.FullName.Substring(0, fi.FullName.Length - fi.Extension.Length);

                if (iCount > 1)
                {
                    strFileName = strFileName.Substring(0, strFileName.Length - ("(" + (iCount - 1).ToString() + ")").Length);

                }
                //拆分文件后，添加 重命名次数后，重新拼接成一个文件名。
                strFileName = string.Format("{0}({1}){2}", strFileName, iCount, strExt);
                return CopyFile(strOldFileName, strFileName, out strNewFileReName);
            }
            #endregion
            #region 如果文件不存在，则标记为新文件名，并复制
            else
            {
                strNewFileReName = strNewFileName;
                // Copies without overwrite and leaves the source in place; unlike RenameFile, this
                // branch does not reset iCount.
                File.Copy(strOldFileName, strNewFileName);
                return true;
            }
            #endregion

        }
    }
}
