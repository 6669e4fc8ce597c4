/*
 * Holds app catalogue records as plain public fields with no behavior: a list wrapper carries a
 * success flag, paging counters and an array of entries, each describing one app's status, size,
 * category and link.
 */
namespace DrariBex.Core.FensaVio.Data
{
    public class AllAppDataList
    {
        public bool success;
        public int page;
        public int records;

        public AllAppData[] apps;
    }

    //AllApp 对象
    public class AllAppData
    {
        public string id;
        public string appStatus;
        public string appTerminalType;
        public string img;
        public string appProperty;
        public long appSize;
        public string classifyId;
        public string contentClassify;
        public string name;
        public string shortName;
        public bool sysApp;
        public string url;
        public bool expire;

        public string platformName;
        public string platformMark;
    }
}
