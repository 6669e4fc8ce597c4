/*
 * Target that JavaScriptSerializer fills from the common update check's JSON reply.
 */
namespace DrariBex.CusUpdate
{
    public class CommonUpdateRecord
    {
        public bool force;

        public string info;

        public bool upgrade;

        public string url;

        public string version;
    }
}
