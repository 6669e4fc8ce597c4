/*
 * Deserialization target for a paged school search, holding the page count, the record count and
 * the matching school entries.
 */
namespace DrariBex.Core.Data
{
    public class SchoolSearchResult
    {
        #region 属性
        public int pageCount;
        public int recordsCount;
        public SchoolIPRecord[] schoolList;
        #endregion
    }
}
