/*
 * Recycle-bin entry fields, with fileSize as a double; RecycleRecordJsonTop wraps an array of
 * entries together with totalPages.
 */
namespace DrariBex.Core.Data
{
    public class RecycleRecord
    {
         
        public string deleteDate;
        public string fileName;
        public double fileSize;
        public string fileType;
        public string id;
        public string location;
        public string recycleId;
        public string scrq;
    }
    public class RecycleRecordJsonTop
    {
        public RecycleRecord[] files;
        public int totalPages;
    }
}
