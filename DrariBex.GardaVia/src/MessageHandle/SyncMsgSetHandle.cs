/*
 * When another client changes message settings, reloads all settings for the logged-in user id
 * through FensaVioProxy using the ZenreRenHttpItem request parameters.
 */
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using DrariBex.Core.IM;

namespace DrariBex.GardaVia.MessageHandle
{
    /// <summary>
    /// 其他端改了消息设置：重新取消息设置
    /// </summary>
    public class SyncMsgSetHandle : MessageHandleBase
    {
        public SyncMsgSetHandle(RawMessage msg, GardaViaMsgRecord record)
            : base(msg, record)
        {
        }

        public override void Handle()
        {
            new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetAllSet(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId);
        }
    }
}
