/*
 * Plain field containers for categories: a list wrapper with a success flag, a message and an
 * array, and per-category entries carrying a count, icon, order number and link.
 */
namespace DrariBex.Core.FensaVio.Data
{
    public class CategoryListData
    {
        public bool success;
        public string msg;
        public CategoryData[] list;
    }

    //Category 对象
    public class CategoryData
    {
        public int count;
        public bool deletable;
        public string icon;
        public string id;
        public int orderno;
        public bool sys;
        public string text;
        public string url;
    }
}
