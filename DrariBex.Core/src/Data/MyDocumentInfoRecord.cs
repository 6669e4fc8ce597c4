/*
 * Groups file and folder records; pageCount starts at 1.
 */
namespace DrariBex.Core.Data
{
    public class MyDocumentInfoRecord
    {
        public FileInfoRecord[] fileList;
        public FloderInfoRecord[] folderList;
        public int pageCount = 1;  
    }
}
