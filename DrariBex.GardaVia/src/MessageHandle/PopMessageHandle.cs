/*
 * Shows a platform system message in the shared system notice window, but only when pop-up tips
 * are enabled in settings.
 */
using DrariBex.Core.GardaVia;
using DrariBex.Core.IM;
using DrariBex.Core.SystemSetting;
using DrariBex.SysMenu;
using DrariBex.SysMenu.ViewModel;

namespace DrariBex.GardaVia.MessageHandle
{
    /// <summary>
    /// 平台的系统消息（带链接）：设置了弹出系统提示时在系统消息通知框中显示
    /// </summary>
    public class PopMessageHandle : MessageHandleBase
    {
        public PopMessageHandle(RawMessage msg, GardaViaMsgRecord record)
            : base(msg, record)
        {
        }

        public override void Handle()
        {
            // With pop-ups turned off, the message is dropped here and not counted.
            if (!XntSystemSetting.SysSetting.Useful.PopUpSystemTip)
            {
                return;
            }
            SystemNewsTipWindow tip = SystemNewsTipWindow.SystemTip;
            tip.UnReadCount++;
            // The notice carries the url and menu id from the record's extras, so extras must not
            // be null.
            tip.CurrentMessage = new MessageItemViewModel(null, Record.msg, Msg.From.Bare, 1, CusMessageType.SystemMsg, Record.msg)
            {
                SysMsgURL = Record.extras.url,
                SysMsgMenuId = Record.extras.id
            };
            // The content is refreshed only after the count and the message have been set.
            tip.FreshContent();
        }
    }
}
