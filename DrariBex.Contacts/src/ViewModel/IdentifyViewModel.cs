using GalaSoft.MvvmLight;

namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 多身份用户的一个身份（学校、角色），带该身份下的未读消息数
    /// </summary>
    public class IdentifyViewModel : ViewModelBase
    {
        /// <summary>
        /// 该身份的用户Id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 角色
        /// </summary>
        public string Role { get; set; }

        /// <summary>
        /// 学校名称
        /// </summary>
        public string SchoolName { get; set; }

        /// <summary>
        /// 学校Id
        /// </summary>
        public string SchoolId { get; set; }

        /// <summary>
        /// For identities other than the current one, InitData restores this from the saved
        /// Identity_Count JSON, matched by UserId.
        /// </summary>
        private int msgCount;
        /// <summary>
        /// 未读消息数
        /// </summary>
        public int MsgCount
        {
            get { return msgCount; }
            set { msgCount = value; RaisePropertyChanged("MsgCount"); }
        }

        /// <summary>
        /// InitData sets this true only for the identity whose userId equals the logged-in userId.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// 是否是当前身份
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged("IsSelected"); }
        }
    }
}
