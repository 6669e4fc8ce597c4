using GalaSoft.MvvmLight;

namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 会话列表中的“验证消息”一项（好友申请、入群申请），会话页据此类型选模板
    /// </summary>
    public class CheckMsgWindowViewModel : ViewModelBase
    {
    }
}
