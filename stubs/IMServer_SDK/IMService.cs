// Stands in for the IM server SDK (IMServer_SDK). Plain stand-in: no IM server is reached; every call
// reports failure, so callers take their fallback paths (local settings, XMPP channel).
namespace IMServer_SDK
{
    /// <summary>
    /// IM 服务器接口
    /// </summary>
    public static class IMService
    {
        /// <summary>
        /// 取 IM 配置（主通道、阿里云 OSS 临时密钥）
        /// </summary>
        public static bool GetConfigs(string imUserId, out IMApiClass.GetConfigResponse response)
        {
            response = null;
            return false;
        }

        /// <summary>
        /// 取群消息未读数
        /// </summary>
        public static bool GetUnreadCount(string groupId, string messageIds, ref IMApiClass.GetGroupUnreadCountResponse response)
        {
            return false;
        }

        /// <summary>
        /// 统计群消息已读、未读成员
        /// </summary>
        public static bool StatisticsMessageRead(string groupId, string messageId, out IMApiClass.StatisticsListResponse response)
        {
            response = null;
            return false;
        }

        /// <summary>
        /// 上报群消息已读
        /// </summary>
        public static bool ReportMessageRead(string groupId, string messageId, string imUserId)
        {
            return false;
        }
    }
}
