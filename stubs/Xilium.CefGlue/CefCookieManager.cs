// Stand-in for Xilium.CefGlue, the .NET binding of the Chromium Embedded Framework, which no registry serves.
// A plain stand-in: a cookie store that keeps nothing and reports each request complete at once.
namespace Xilium.CefGlue
{
    /// <summary>
    /// 异步操作完成时的回调
    /// </summary>
    public abstract class CefCompletionCallback
    {
        protected abstract void OnComplete();

        internal void Complete()
        {
            OnComplete();
        }
    }

    /// <summary>
    /// 删除 Cookie 完成时的回调
    /// </summary>
    public abstract class CefDeleteCookiesCallback
    {
    }

    /// <summary>
    /// Cookie 管理器
    /// </summary>
    public sealed class CefCookieManager
    {
        private static readonly CefCookieManager global = new CefCookieManager();

        private CefCookieManager()
        {
        }

        public static CefCookieManager GetGlobal(CefCompletionCallback callback = null)
        {
            if (callback != null)
            {
                callback.Complete();
            }
            return global;
        }

        public static CefCookieManager Create(string path, bool persistSessionCookies, CefCompletionCallback callback)
        {
            if (callback != null)
            {
                callback.Complete();
            }
            return new CefCookieManager();
        }

        public bool DeleteCookies(string url = null, string cookieName = null, CefDeleteCookiesCallback callback = null)
        {
            return true;
        }
    }
}
