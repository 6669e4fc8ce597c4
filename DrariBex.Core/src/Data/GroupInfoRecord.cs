namespace DrariBex.Core.Data
{
    /// <summary>
    /// JSON deserialization fills the public fields by name. fieldid, canQuitGroup and
    /// isHiddenGroup start at -1 and keep that value whenever the response omits them. -1 means the
    /// program picks the default, so any other value overrides that behaviour. receiveWay is 0 for
    /// free joining and 1 when verification is required.
    /// </summary>
    public class GroupInfoRecord
    {
        /// <summary>
        /// 公告
        /// </summary>
        public string announcement;

        /// <summary>
        /// 群聊创建时间
        /// </summary>
        public double dateline;

        /// <summary>
        /// 群简介
        /// </summary>
        public string groupInfo;

        /// <summary>
        /// 群昵称
        /// </summary>
        public string groupName;

        /// <summary>
        /// 群组Id
        /// </summary>
        public int id;

        /// <summary>
        /// 群主用户Id
        /// </summary>
        public string memberId;

        /// <summary>
        /// 群成员数
        /// </summary>
        public int membernum;

        /// <summary>
        /// 是否允许自由进群；0、表示允许自由进群，不需要验证；1、表示需要验证才能进群
        /// </summary>
        public int receiveWay;

        /// <summary>
        /// 群Jid
        /// </summary>
        public string scrq;

        /// <summary>
        /// 标签
        /// </summary>
        public string tagname;

        /// <summary>
        /// 群类型：1、班群 2、讨论组 3、组群
        /// </summary>
        public string type;

        /// <summary>
        /// 用户类型，群主填owner，群成员填member
        /// </summary>
        public string userType;

        /// <summary>
        /// 存储在数据库记录的自定义分类关联信息
        /// </summary>
        public int fieldid = -1;

        /// <summary>
        /// 是否允许退出 -1 表示用默认值，表示班群组不让退, 其它的讨论组（DISCUSS）和群（基础群数据）能退出。fieldid 表示退出后的自定义组
        /// </summary>
        public int canQuitGroup = -1; // -1 取默认值，程序控制， 0 不能退出， 1 可以退出, 2 可以退出，退出时弹出聊天窗口，3 可以退出并有自定义分类, 4 可以退出并有自定义分类并有窗口提示

        /// <summary>
        /// 是否在“群与讨论组”列表中显示： 1 不显示 0 显示
        /// </summary>
        public int isHiddenGroup = -1; // -1 取默认值，程序控制 0
    }
}
