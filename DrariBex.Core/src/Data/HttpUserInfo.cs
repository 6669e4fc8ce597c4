/*
 * Holds the user data returned by the campus login as public fields with no behavior. login
 * carries the login flag, and the fleaf* fields carry further values from the same reply.
 */
namespace DrariBex.Core.Data
{
    /// <summary>
    /// 云校园登录返回的用户信息（xml）
    /// </summary>
    public class HttpUserInfo
    {
        public bool login;
        public string userId;
        public string userName;
        public string password;
        public string accountId;
        public string userSign;
        public string accessToken;
        public string openId;
        public string appId;
        public string schoolNorrolixUrl;
        public string fleafUid;
        public string fleafServer;
        public string fleafXmppServer;
        public string fleafSchoolId;
    }
}
