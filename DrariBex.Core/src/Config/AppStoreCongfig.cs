/*
 * Builds the relative request paths for the app-store endpoints that AppStoreProxy posts to; each
 * getter joins APPSTORE_CONTEXTPATH and a fixed suffix at the moment it is read.
 */
namespace DrariBex.Core.Config
{
    /// <summary>
    /// APPSTORE_CONTEXTPATH is a public static field, not a constant, so assigning it at runtime
    /// changes every path read afterwards. For example, setting it to "/x" makes GetAllAppList
    /// return "/x/cloud/app/list.do", and the other getters change the same way.
    /// </summary>
    public class AppStoreCongfig
    {
        /// <summary>
        /// apppStore 上下文路径
        /// </summary>
        public static string APPSTORE_CONTEXTPATH = "/lexueserver";

        /// <summary>
        /// 获取所有应用
        /// </summary>
        public static string GetAllAppList { get { return APPSTORE_CONTEXTPATH + "/cloud/app/list.do"; } }
        /// <summary>
        /// 获取我的应用
        /// </summary>
        public static string GetMyAppList { get { return APPSTORE_CONTEXTPATH + "/cloud/app/user/list.do"; } }
        /// <summary>
        /// 向我的应用列表添加数据
        /// </summary>
        public static string AddToMyApp { get { return APPSTORE_CONTEXTPATH + "/cloud/app/add.do"; } }
        /// <summary>
        /// 资我的应用移除
        /// </summary>
        public static string RemoveMyApp { get { return APPSTORE_CONTEXTPATH + "/cloud/app/cancelToAdd.do"; } }

        /// <summary>
        /// 添加/重命名组
        /// </summary>
        public static string AddOrRenameGroup { get { return APPSTORE_CONTEXTPATH + "/cloud/app/folder/save.do"; } }

        /// <summary>
        /// 删除组
        /// </summary>
        public static string RemoveGroup { get { return APPSTORE_CONTEXTPATH + "/cloud/app/folder/remove.do"; } }

        /// <summary>
        /// 修改应用组
        /// </summary>
        public static string ChangeGroup { get { return APPSTORE_CONTEXTPATH + "/cloud/app/user/move.do"; } }
        /// <summary>
        /// 组内调整
        /// </summary>
        public static string InGroupChange { get { return APPSTORE_CONTEXTPATH + "/cloud/app/user/insideMove.do"; } }
    }
}
