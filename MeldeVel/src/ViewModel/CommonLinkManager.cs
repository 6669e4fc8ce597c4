/*
 * Holds the signed-in user's quick links in one shared instance, filled by Init from the platform
 * proxy.
 */
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;

namespace DrariBex.QuickLink.ViewModel
{
    /// <summary>
    /// 快速链接（用户收藏的应用）
    /// </summary>
    public class CommonLinkManager
    {
        public static readonly CommonLinkManager Mnger = new CommonLinkManager();

        private CommonLinkManager()
        {
        }

        /// <summary>
        /// 收藏的应用
        /// </summary>
        public AppStoreItem[] QuickLinkList { get; private set; }

        /// <summary>
        /// 登录后从平台取收藏的应用
        /// </summary>
        public void Init()
        {
            AppStoreItem[] list;
            // On failure QuickLinkList keeps its previous value, which is null until the first
            // successful call.
            if (new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetQuicklinkList(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId, out list))
            {
                QuickLinkList = list;
            }
        }
    }
}
