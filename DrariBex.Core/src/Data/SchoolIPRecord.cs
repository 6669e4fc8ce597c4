/*
 * Holds one school's server entry (address, port, name, id, platform name, version) as public
 * fields filled by JSON deserialization.
 */
namespace DrariBex.Core.Data
{
    public class SchoolIPRecord
    {
        #region 属性
        public string port;
        public string ip;
        public string schoolname;
        public string id;
        public string platformName;
        public string version;
        #endregion
    }
}
