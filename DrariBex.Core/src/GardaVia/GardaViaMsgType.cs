using DrariBex.Core;

namespace DrariBex.Core.GardaVia
{
	/// <summary>
	/// Every value is a compile-time constant copied into the code that uses it, so rebuild those
	/// callers after changing one.
	/// </summary>
	public static class GardaViaMsgType
	{
        /// <summary>
        /// 文本消息类型
        /// </summary>
		public const string Text="0";
        /// <summary>
        /// 语音消息类型
        /// </summary>
		public const string Sound="2";
        /// <summary>
        /// 图片消息类型
        /// </summary>
		public const string Image="1";
        /// <summary>
        /// 文件消息类型
        /// </summary>
		public const string NormalFile="3";

		public const string Video="4";

		public const string SVideo="5";
        /// <summary>
        /// 离线文件类型
        /// </summary>
		public const string OfflineFile="offlineFile";
        /// <summary>
        /// 云盘文件类型
        /// </summary>
		public const string SkyDriveFile="100";

        public const string Shake = "10";

        public const string Notice = "notice";

        /// <summary>
        /// String comparison is case-sensitive, so this key keeps its capital R, unlike the word
        /// keys that start lowercase.
        /// </summary>
        public const string Receipt = "Receipt";

        /// <summary>
        /// 还是回执消息的一种，但是表示更多消息
        /// </summary>
        public const string MoreMessage = "moreMessage";

        /// <summary>
        /// 撤回消息
        /// </summary>
		public const string Withdraw = "9";

        /// <summary>
        /// 管理员撤回
        /// </summary>
        public const string ManagerWithdraw = "103";

		public const string SysRecepit = "101";

		public const string Link = "102";

        public const string MergeForward = "mergeForward";

        public const string GroupNoticeMsg = "groupMsg";

        public const string FriendMsg = "friendMsg";

		//不支持消息的key值
		public const string UnrecoMsg = "unrecoMsg";

		//不支持消息的key值
		public const string NotDealMsg = "notDealMsg";

        ///   <summary>
        ///   PC主动推送
        ///   </summary>
        public const string PopMsg = "popMsg";

        ///   <summary>
        ///   遥控开启
        ///   </summary>
        public const string remote = "remote";

		///   <summary>
		///   禁止登陆
		///   </summary>
		public const string ForbidLogin = "forbidLogin";

		///   <summary>
		///   设置消息免打扰
		///   </summary>
		public const string SyncMsgSet = "syncMsgSet";

		///   <summary>
		///   禁言
		///   </summary>
		public const string GroupForbidden = "groupForbidden";

		///   <summary>
		///   取消禁言
		///   </summary>
		public const string CancelGroupForbidden = "cancelGroupForbidden";

		#region 二级分类

		/// <summary>
		/// These second-level codes reuse "0", "1" and "2", the same strings as Text, Image and
		/// Sound, so a value only makes sense alongside the field it came from.
		/// </summary>
		public const string CommonMsg = "0";

		public const string SysMsg = "1";

		public const string RecepitMsg = "2";
		#endregion

	}
}
