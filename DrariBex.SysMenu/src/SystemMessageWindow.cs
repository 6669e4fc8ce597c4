/*
 * Static helpers over the SystemNewsTipWindow.SystemTip popup: ClosePopMsg hides it, and
 * ClearAllMessage drops the current message and resets the unread count to 0 before hiding it.
 */
namespace DrariBex.SysMenu
{
    /// <summary>
    /// 系统消息的弹出提示（SystemNewsTipWindow）的关闭与清空
    /// </summary>
    public class SystemMessageWindow
    {
        public static readonly SystemMessageWindow SystemMsgWin = new SystemMessageWindow();

        /// <summary>
        /// 关闭弹出的系统消息
        /// </summary>
        public void ClosePopMsg()
        {
            SystemNewsTipWindow.SystemTip.IsOpen = false;
        }

        /// <summary>
        /// 清空系统消息（切换用户时）
        /// </summary>
        public static void ClearAllMessage()
        {
            SystemNewsTipWindow.SystemTip.CurrentMessage = null;
            SystemNewsTipWindow.SystemTip.UnReadCount = 0;
            SystemMsgWin.ClosePopMsg();
        }
    }
}
