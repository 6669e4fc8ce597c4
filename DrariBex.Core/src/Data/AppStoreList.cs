using System.Collections.Generic;

namespace DrariBex.Core.Data
{
    /// <summary>
    /// 所有可用应用列表（返回对象）
    /// </summary>
    public class AppStoreList
    {
        /// <summary>
        /// JavaScriptSerializer fills this through the public setter. It stays null when the
        /// response has no matching member.
        /// </summary>
        public AppStoreData Data { get; set; }
        /// <summary>
        /// 返回结果,success or error
        /// </summary>
        public string Result { get; set; }
        /// <summary>
        /// 返回结果对象
        /// </summary>
        public class AppStoreData
        {
            /// <summary>
            /// Can be null as well as empty, because members missing from the response are left
            /// unset.
            /// </summary>
            public List<AppStoreCategory> Categorys { get; set; }
        }
    }
}
