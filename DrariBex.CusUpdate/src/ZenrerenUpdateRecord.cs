/*
 * Shape of the JSON reply from the version-comparison check; the shown code reads only version,
 * info, force and url.
 */
namespace DrariBex.CusUpdate
{
    public class ZenrerenUpdateRecord
    {
        public string version;

        public string versionName;

        public string showName;

        public string versionCode;

        public string info;

        public string fileJson;

        public bool force;

        public string url;

        public string time;
    }
}
