/*
 * Handles a forbid-login message by asking XMessageManager to send the user back to the login
 * window, passing along the record's msg text.
 */
using DrariBex.Core.GardaVia;
using DrariBex.Core.IM;
using DrariBex.Core.XMessage;

namespace DrariBex.GardaVia.MessageHandle
{
    /// <summary>
    /// 禁止登录：下线，回到登录界面并提示
    /// </summary>
    public class ForbidLoginMessageHandle : MessageHandleBase
    {
        public ForbidLoginMessageHandle(RawMessage msg, GardaViaMsgRecord record)
            : base(msg, record)
        {
        }

        public override void Handle()
        {
            XMessageManager.MessageMnger.SendMsg_GoToLoginWnd(Record.msg);
        }
    }
}
