/*
 * Field-only records for a named class with an id and an array of id-and-name members.
 */
namespace DrariBex.Core.GardaVia
{
    public class FcbClassRecord
    {
        public string name;
        public string id;
        public FcbMember[] list;
    }

    public class FcbMember
    {
        public string id;
        public string name;
    }
}
