// Stands in for the IM server SDK (IMServer_SDK). Plain stand-in: the reply shapes its callers read.
namespace IMServer_SDK
{
    public class IMApiClass
    {
        public class GetConfigResponse
        {
            public GetConfigsBody data { get; set; }
        }

        public class GetConfigsBody
        {
            /// <summary>
            /// 主通道（"tm" 为腾讯IM）
            /// </summary>
            public string masterIM { get; set; }
            public AliOssConfig aliOssConfig { get; set; }
        }

        public class AliOssConfig
        {
            public string accessKeyId { get; set; }
            public string accessKeySecret { get; set; }
            public string securityToken { get; set; }
            public string endpoint { get; set; }
            public string bucket { get; set; }
            public string expirationDate { get; set; }
        }

        public class GetGroupUnreadCountResponse
        {
            public GroupUnreadCount[] data { get; set; }
        }

        public class GroupUnreadCount
        {
            public string messageId { get; set; }
            public int unReadCount { get; set; }
        }

        public class StatisticsListResponse
        {
            public StatisticsList data { get; set; }
        }

        public class StatisticsList
        {
            public StatisticsUser[] readList { get; set; }
            public StatisticsUser[] unReadList { get; set; }
        }

        public class StatisticsUser
        {
            public string userId { get; set; }
        }
    }
}
