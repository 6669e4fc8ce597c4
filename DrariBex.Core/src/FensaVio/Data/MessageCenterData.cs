/*
 * Plain containers for message-center data: a paged list wrapper with success, message, page and
 * count, and per-message entries whose flags such as isRead and isSelf are kept as strings, not
 * booleans.
 */
namespace DrariBex.Core.FensaVio.Data
{
    public class MessageCenterListData
    {
        public bool success;
        public string msg;
        public int page;
        public int count;
        public MessageCenterData[] list;
    }

    public class MessageCenterData
    {
        public string appId;
        public string appName;
        public string appProperty;
        public string appType;
        public string icon;
        public string id;
        public string isRead;
        public string isSelf;
        public string message;
        public string sendTime;
        public string type;
        public string url;
    }
}
