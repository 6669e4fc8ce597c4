/*
 * Holds four public string fields for one friend-check message.
 */
namespace DrariBex.Core.Data
{
    public   class FriendCheckMsgData
    {
        public string name;
        public string id;
        public string message;
        public string type;
    }
}
