// Stands in for the agsXMPP library (ag-software), which no registry serves.
// Does the real work: splits a Jabber id "user@server/resource" into its parts.
namespace agsXMPP
{
    /// <summary>
    /// Jabber ID
    /// </summary>
    public class Jid
    {
        public Jid(string jid)
        {
            string rest = jid ?? "";
            int slash = rest.IndexOf('/');
            if (slash >= 0)
            {
                Resource = rest.Substring(slash + 1);
                rest = rest.Substring(0, slash);
            }
            int at = rest.IndexOf('@');
            if (at >= 0)
            {
                User = rest.Substring(0, at);
                rest = rest.Substring(at + 1);
            }
            Server = rest;
        }

        public Jid(string user, string server, string resource)
        {
            User = user;
            Server = server;
            Resource = resource;
        }

        public string User { get; private set; }

        public string Server { get; private set; }

        public string Resource { get; private set; }

        /// <summary>
        /// 不带资源的地址 user@server
        /// </summary>
        public string Bare
        {
            get { return string.IsNullOrEmpty(User) ? Server : User + "@" + Server; }
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Resource) ? Bare : Bare + "/" + Resource;
        }
    }
}
