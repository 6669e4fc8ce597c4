/*
 * Plain containers for a user's app list and its ordering. UserAppDataList pairs host and token
 * strings with an array of UserAppData; unlike AllAppData, the sysApp and expire flags here are
 * strings rather than booleans.
 */
namespace DrariBex.Core.FensaVio.Data
{
    public class UserAppDataList
    {
        public string token;
        public string schoolhost;
        public string districthost;
        public string apps;

        public UserAppData[] list;
    }

    public class UserAppOrderData
    {
        public string uid;
        public string schoolId;
        /// <summary>
        /// order and dateline are held as raw strings; nothing in these classes parses them.
        /// </summary>
        public string order;
        public string dateline;
    }

    //UserApp 对象
    public class UserAppData
    {
        public string id;
        public string url;
        public string name;
        public string contentClassify;
        public string classifyId;
        public string appTerminalType;
        public string icon;
        public string sysApp;
        public string expire;

        public string callbackAddr;
        public string downloadAddr;
        public string type;
        public string platformName;
        public string platformMark;
    }
}
