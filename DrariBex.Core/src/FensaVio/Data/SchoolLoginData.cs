/*
 * Result shapes for login and identity lookups. GetIdentitiesList and GetOtherIdentities
 * deserialize into IdentityReturnData and GetGroupIdentity into GroupIdentifyReturnData, and each
 * of these rejects the reply when success is false.
 */
namespace DrariBex.Core.FensaVio.Data
{
    public class LoginReturnData
    {
        public bool success { get; set; }

        public string msg { get; set; }
    }


    public class IdentityReturnData
    {
        public bool success;
        public string message;

        public IdentifyData[] list;
    }

    public class IdentifyData
    {
        public string name;
        public string role;
        public string userId;
        public string schoolName;
        public string schoolId;
    }

    public class GroupIdentifyReturnData
    {
        public bool success;
        public string message;

        public IdentifyData Identity;
    }
}
