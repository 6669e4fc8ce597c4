/*
 * Zips a folder into the temp directory, naming the archive after the folder plus ".zip", and
 * returns that path through zipPath.
 */
using System.IO;
using System.IO.Compression;

namespace DrariBex.Core.Helpers
{
    /// <summary>
    /// 压缩文件夹（上传文件夹前）
    /// </summary>
    public class CusZip
    {
        /// <summary>
        /// 把文件夹压缩为临时目录下的 文件夹名.zip
        /// </summary>
        public void ZipFolder(string folderPath, out string zipPath)
        {
            zipPath = Path.Combine(Path.GetTempPath(), new DirectoryInfo(folderPath).Name + ".zip");
            // A zip left from an earlier call for a folder with the same name is removed first,
            // because CreateFromDirectory fails when the target file exists.
            if (File.Exists(zipPath))
            {
                File.Delete(zipPath);
            }
            ZipFile.CreateFromDirectory(folderPath, zipPath);
        }
    }
}
