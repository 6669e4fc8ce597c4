/*
 * Static factory that returns the concrete entry types for files, folders and shared items as
 * ItemModel; LocalFileRecordManager uses the folder and timestamp-based file methods when
 * rebuilding entries from the cache.
 */
using DrariBex.Common.Helper;
using DrariBex.Core;
using System.Windows;

namespace DrariBex.SkyDrive.Core
{
    public static class ItemModelFactory
    {
        //获取文件model
        public static ItemModel GetFileModel(string id, string name, double size, string filetype, string scrq)
        {
            return new FileModel(id,name,size,filetype,scrq);
        }

        //获取文件model
        public static ItemModel GetFileModel(string id, string name, double size, string filetype, double time)
        {
            return new FileModel(id, name, size, filetype, time);
        }

        //获取文件夹model
        public static ItemModel GetFolderModel(string id, string name, string scrq)
        {
            return new FolderModel(id,name,scrq);
        }
        /// <summary>
        /// Shared entries may be files or folders, chosen by isFile, and also take the sharer's
        /// name and a download state string.
        /// </summary>
        public static ItemModel GetShareModel(string id, string name, double size, string filetype, string scrq, bool isFile, string shareusername,string downloadedState)
        {
            return new ShareModel(id, name, size, filetype, scrq, isFile, shareusername,downloadedState);
        }
    }
}
