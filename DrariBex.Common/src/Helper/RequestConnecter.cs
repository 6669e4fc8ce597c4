using System.Security.Cryptography.X509Certificates;

namespace DrariBex.Common.Helper
{
    public class RequestConnecter
    {
         public static string GetPrefixe(string protocolPrefixe, string ip, string port)
        {
            if (port == "80" || string.IsNullOrWhiteSpace(port))
            {
                return string.Format("{0}://{1}", protocolPrefixe, ip);
            }
            else
            {
                return string.Format("{0}://{1}:{2}", protocolPrefixe, ip, port);
            }
        }
    }
}
