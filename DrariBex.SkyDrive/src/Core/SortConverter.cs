/*
 * Maps the sort field and direction enums kept by FolderModel to the strings the server takes as
 * sort parameters.
 */
using System;

namespace DrariBex.SkyDrive.Core
{
    ///服务器端参数复杂，因此用一个SortConveter进行封装，便于调试
    public static class SortConverter
    {
        public static string GetSortBy(SortBy sortby)
        {
            // Any SortBy value without a case falls back to scrq, the same string as SortBy.Time.
            string sortStr = "scrq";
            switch (sortby)
            {
                case SortBy.Name:
                    {
                        sortStr = "name";
                        break;
                    }
                case SortBy.ShareUser:
                    {
                        sortStr = "username";
                        break;
                    }
                case SortBy.Size:
                    {
                        sortStr = "size";
                        break;
                    }
                case SortBy.Time:
                    {
                        sortStr = "scrq";
                        break;
                    }
                case SortBy.Type:
                    {
                        sortStr = "type";
                        break;
                    }
            }
            return sortStr;
        }
        public static string GetSortFor(SortForward sortforward)
        {
            // Values other than Asc and Down fall back to desc, so descending is the default,
            // matching the SortFor that FolderModel starts with.
            string sortfor = "desc";
            switch (sortforward)
            {
                case SortForward.Asc:
                    {
                        sortfor = "asc";
                        break;
                    }
                case SortForward.Down:
                    {
                        sortfor = "desc";//服务器端倒序
                        break;
                    }
            }
            return sortfor;
        }
    }
}
