using GalaSoft.MvvmLight;
using DrariBex.Header.ViewModel;
using System.Windows.Controls;
using System.Windows;
using DrariBex.Core.Node;
using DrariBex.History;

namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 常用联系人类型
    /// </summary>
    public enum ContactType
    {
        /// <summary>
        /// FreshCurrentContacts creates only the first two kinds. InitData adds the fixed
        /// MsgCenter, WorkNotice and OtherIdentity entries.
        /// </summary>
        GardaViaPerson,//私也草个人
        GardaViaGroup,//私也草群组
        CheckedMsg ,//消息审核信息
        MsgCenter, // 消息中心
        MsgNotice, // 消息公告
        WorkNotice, // 工作通知
        OtherIdentity, // 其他身份
    }
}
