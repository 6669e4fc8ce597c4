/*
 * Represents one entry in a download list: a file, or a folder with its own children. It carries
 * the target path on disk, an icon URL, sizes and a state whose text follows it. The constructors
 * build the save path by joining a base folder with a name or relative path. The join is refused
 * if the result would resolve outside the base folder. Setting DownloadState also sets
 * DownloadStateText, so a view bound to either one updates together.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using DrariBex.Core;
using System.IO;
using DrariBex.Common.Helper;

namespace DrariBex.SkyDrive.ViewModel
{
    public class DownloadFileModel : ViewModelBase
    {       

        private bool isfile = true;

        public bool IsFile
        {
            get { return isfile; }
            set
            {
                isfile = value;
                this.RaisePropertyChanged("IsFile");
            }
        }

        private List<DownloadFileModel> children = null;

        public List<DownloadFileModel> Children
        {
            get { return children; }
            set
            {
                children = value;
                this.RaisePropertyChanged("Children");
            }
        }

        private string strName = null;

        public string Name
        {
            get { return strName; }
            set
            {
                strName = value;
                this.RaisePropertyChanged("Name");
            }
        }

        private string strUrl = null;

        public string URL
        {
            get { return strUrl; }
            set
            {
                strUrl = value;
                this.RaisePropertyChanged("URL");
            }
        }

        /// <summary>
        /// For folders the first constructor sets this to 1 instead of a real byte count.
        /// </summary>
        private double iSize = 0;

        public double Size
        {
            get { return iSize; }
            set
            {
                iSize = value;
                this.RaisePropertyChanged("Size");
            }
        }

        private double iCurrentSize = 0;

        public double CurrentSize
        {
            get { return iCurrentSize; }
            set
            {
                iCurrentSize = value;
                this.RaisePropertyChanged("CurrentSize");
            }
        }

        private DownloadState downloadstate;

        public DownloadState DownloadState
        {
            get { return downloadstate; }
            set
            {
                downloadstate = value;
                this.RaisePropertyChanged("DownloadState");

                // Each known state writes its own status text through the DownloadStateText
                // setter, which raises its own change notice. The default branch leaves the
                // previous text in place.
                switch (downloadstate)
                {
                    case DownloadState.Begin:
                        this.DownloadStateText = "准备...";
                        break;
                    case DownloadState.Downloading:
                        this.DownloadStateText = "正在下载";
                        break;
                    case DownloadState.StopDownload:
                        this.DownloadStateText = "暂停";
                        break;
                    case DownloadState.DownloadFailed:
                        this.DownloadStateText = "下载失败";
                        break;
                    case DownloadState.DownloadComplated:
                        this.DownloadStateText = "下载完成";
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// This starts with the same text the Begin state sets, so a new item shows that text
        /// before any state is assigned.
        /// </summary>
        private string strDownloadStateText = "准备...";

        public string DownloadStateText
        {
            get { return strDownloadStateText; }
            set
            {
                strDownloadStateText = value;
                this.RaisePropertyChanged("DownloadStateText");
            }
        }

        public string FileOrFolderId { get; set; }

        public string SaveFilePath { get; set; }

        public DownloadFileModel(string strFileOrFolderId,string strFileOrFolderName,string strSaveFilePath,bool isFile,double filesize)
        {
            this.FileOrFolderId = strFileOrFolderId;
            // This throws ArgumentException if the name would place the path outside
            // strSaveFilePath, for example a name of "..\x".
            this.SaveFilePath = CombineUnderFolder(strSaveFilePath, strFileOrFolderName);
            this.Name = strFileOrFolderName;
            this.IsFile = isFile;

            if (!isFile)//文件夹
            {             
                // The filesize argument is ignored for folders; Size is fixed at 1.
                this.Size = 1;
                InitData();
            }
            else
            {
                RenameFileHelper helper = new RenameFileHelper();
                // The save path is replaced with whatever GetNewFileName returns. Name is then
                // taken from that path's last segment, so the displayed name follows any change
                // the helper makes.
                this.SaveFilePath = helper.GetNewFileName(this.SaveFilePath);

                this.Name = new FileInfo(SaveFilePath).Name;
                this.Size = filesize;
            }

            // The isfile field read here already holds the value just set through IsFile.
            this.URL = FileTypeUrlHelper.GetFileTypeURL(this.Name, isfile);
        }

        public DownloadFileModel(string strFileId, string strRelPath, string strSavePath, double filesize)
        {
            this.FileOrFolderId = strFileId;

            // Forward slashes are turned into backslashes so the relative path joins the
            // backslash-separated base. For example, "docs/a.txt" becomes "docs\a.txt", giving
            // base\docs\a.txt with Name "a.txt".
            if (strRelPath.Contains("/"))
            {
                strRelPath = strRelPath.Replace("/", "\\");
            }

            // Unlike the first constructor, no renaming helper is applied, so an existing file at
            // this path is not given a new name here.
            this.SaveFilePath = CombineUnderFolder(strSavePath, strRelPath);
            this.IsFile = true;
            this.Name = new FileInfo(SaveFilePath).Name;
            this.Size = filesize;
            this.URL = FileTypeUrlHelper.GetFileTypeURL(this.Name, isfile);
        }

        private void InitData()
        {
        }

        /// <summary>
        /// This joins the two parts with a backslash, then compares their normalized full paths.
        /// The base always ends in a separator, so a sibling folder whose name only begins with the
        /// base name does not match. The comparison ignores case.
        /// </summary>
        private static string CombineUnderFolder(string strBasePath, string strRelPath)
        {
            string strPath = strBasePath + "\\" + strRelPath;
            string strBaseFull = Path.GetFullPath(strBasePath + "\\");
            if (!strBaseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                strBaseFull += Path.DirectorySeparatorChar;
            }

            string strFull = Path.GetFullPath(strPath);
            // Example: base "C:\Save" with "a.txt" resolves to "C:\Save\a.txt". That is longer
            // than "C:\Save\" and starts with it, so it passes. With "..\x" it resolves to "C:\x",
            // and with "." to "C:\Save"; both throw.
            if (strFull.Length <= strBaseFull.Length || !strFull.StartsWith(strBaseFull, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The path is outside the save folder.", "strRelPath");
            }

            // This returns the raw joined string, not the normalized full path, so segments such
            // as "." stay in the returned value.
            return strPath;
        }
    }
}
