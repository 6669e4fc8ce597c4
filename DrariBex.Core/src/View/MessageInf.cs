/*
 * Counts the XMPP data chunks sent and received for the log window. Both counts are exposed as
 * bindable integers that raise change notifications, so the window's counters update as the values
 * change.
 */
using GalaSoft.MvvmLight;

namespace DrariBex.Core.View
{
    /// <summary>
    /// XMPP消息日志
    /// </summary>
    public class MessageInf : ViewModelBase
    {
        private int sendMsgCount;

        public int SendMsgCount
        {
            get { return sendMsgCount; }
            set
            {
                sendMsgCount = value;
                RaisePropertyChanged("SendMsgCount");
            }
        }


        private int readMsgCount;

        public int ReadMsgCount
        {
            get { return readMsgCount; }
            set
            {
                readMsgCount = value;
                RaisePropertyChanged("ReadMsgCount");
            }
        }
    }
}
