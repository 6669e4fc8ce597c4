namespace DrariBex.Core.FensaVio.Proxy
{
    /// <summary>
    /// 好友消息设置只在四叶草(XMPP)通道下记录
    /// </summary>
    internal static class Switch
    {
        public const IMPassway On = IMPassway.Tigase;
    }
}
