/*
 * Data-only records for update checks, cloud-drive files and folders, sharing, the recycle bin,
 * offline file transfer and folder-upload trees. Nearly all members are public fields. The
 * explicit null and false initializers only repeat the defaults, and the one behavior is that
 * ReceivePersionItem starts with deleted set to "0".
 */
using DrariBex.Core;

namespace DrariBex.Core.Data
{
	/// <summary>
	/// Both update records keep their version values as strings, so comparing versions needs
	/// parsing first.
	/// </summary>
	public class CommonUpdateRecord
	{
		public bool force = false;
		public string info = null;
		public bool upgrade;
		public string url;
		public string version;
	}
	
	public class ZenrerenUpdateRecord
	{
		public string version = null;
        public string versionName = null;
		public string showName = null;
		public string versionCode = null;
		public string info = null;
		public string fileJson = null;
		public bool force = false;
		public string url;
		public string time;
	}
	
	public class DownLoadFileInfoResult
	{
		public string status { get; set; }
		public string msg { get; set; }
		public DownloadFileInfo[] files { get; set; }
	}

	/// <summary>
	/// size is a double here, while OfflineFileInfo uses a long.
	/// </summary>
	public class DownloadFileInfo
	{
		public string id { get; set; }
		public string relPath { get; set; }
		public double size { get; set; }
	}
	public class FloderInfoRecord
	{
		public string downloadedState = null;
		public string folderName;
		public string id;
		public string parentId;
		public string scrq;
		public string remark;
		public string shift;
		public string username = null;
	}
	public class FileInfoRecord
	{
		public string deletedate = null;
		public string downloadedState = null;
		public string fileName;
		public double fileSize;
		public string fileType;
		public string folderId;
		public string id;
		public string location = null;
		public string recycleId = null;
		public string remark;
		public string shift;
		public string scrq;
		public string username = null;
	}
	
	public class HttpFileReturn
	{
		public string name;
		public string status;
		public string fileId;
	}

	public class FilterRecordJson
	{
		public FilterRecord[] filters;
	}
	
	/// <summary>
	/// Recursive: items holds nested FilterRecord entries and stays null for a leaf.
	/// </summary>
	public class FilterRecord
	{
		public string title = null;
		public string filterType = null;
		public FilterRecord[] items;
	}
	
	public class HttpResultRecord
	{
		public string id;
		public string status;
	}
	
	public class HttpShareResultRecord 
	{
		public string password;
		public string status;
		public string url;
		public string msg;
	}

	public class RecycleStateRecord
	{
		public string status;
		public string msg;
	}
	
	
	
	public class OfflineFileRetData
	{
		public string status = null;
		public string msg;
		public string id = null;
		public string[] fileIds = null;
		public string[] folderIds = null;
	}

	public class OfflineFileInfoList
	{
		public string status = null;
		public OfflineFileInfo[] files;
		public string msg = null;
	}

	public class OfflineFileInfo
	{
		public string id;
		public string relPath;
		public long size;
	}

	public class UploadOfflineFileSitrep
	{
		public string status = null;
		public string msg = null;
		public string fileId = null;
	}
	public class DownloadOfflineFileSitrep
	{
		public string status = null;
		public string msg = null;
	}
	public class ReceivePersionItem
	{
		
		public string shift { get; set; }
		public string downLoadState { get; set; }
		public string name { get; set; }
		public string deleted { get; set; }
		/// <summary>
		/// Sets deleted to "0" instead of leaving it null, so a new item always has a value there.
		/// </summary>
		public ReceivePersionItem()
		{
			this.deleted = "0";
		}
	}
	public class ReceivePersion
	{
		public ReceivePersionItem[] receivePersonList { get; set; }
		public string remark { get; set; }
	}

	public class SharedUserRecord
	{
		public string id;
		public string type;
	}
	public class SkyDriveSize
	{
		/// <summary>
		/// Both sizes are doubles, so the remaining space is maxSpace minus useSpace with no
		/// rounding.
		/// </summary>
		public double maxSpace;
		public double useSpace;
	}

	public class TransformStatusData
	{
		public string status;
		public string message;
		public string url;
	}

	public class UploadFolderRecord
	{
		/// <summary>
		/// Recursive: children holds nested folders and stays null unless assigned.
		/// </summary>
		public UploadFolderRecord[] children;
		public string folderName;
		public string id;
		public string type;
	}
	
}
