/*
 * Plain data classes that hold results from the group service. GardaViaResult<T> is a generic
 * envelope with a success flag, two message strings, ids and an array of records. The record
 * classes describe group files, albums, and the photos inside an album.
 */
namespace DrariBex.Core.GardaViaGroup.Data
{
    /// <summary>
    /// T sets the record type stored in list; any of the three record classes below fits.
    /// </summary>
    public class GardaViaResult<T>
    {
        public bool success;
        public string msg;
        public T[] list;
        public string id;
       

        public string albumId;
        public string message;
        
    }
    //群文件
    public class GroupFileRecord
    {
        public string uid;
        public string resName;
        public long size;
        public long dateline;
        public string name;
        public string id;
        public string rid;
        public string suffix;
        public string ismanager;
    }


    //相册
    public class GroupAblumRecord
    {
        public string uid;
        public int count;
        public long dateline;
        public string name;
        public string id;
        public string rId;
        public string resourceModuleId;
        public string description;
        public string resourceId;
        public string classId;
        public string classFullName;
        public string power;
        /// <summary>
        /// ismanager and power are stored as strings, not bool or number, so callers compare their
        /// text.
        /// </summary>
        public string ismanager;
    }

    //相册里的照片
    public class GroupPhotoRecord
    {
        public string uid;
        public long dateline;
        public long size;
        public string name;
        public string id;
        public string rId;
        public string resourceModuleId;
        public string description;
        public string suffix;
        public string resourceName;
        public string resourceId;
    }
}
