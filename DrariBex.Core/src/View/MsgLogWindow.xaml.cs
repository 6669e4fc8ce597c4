/*
 * Shows raw XMPP traffic in a window. The constructor subscribes to the client's socket write and
 * read events and detaches them when the window closes. Each handler decodes the bytes as UTF-8
 * and, through the dispatcher, appends the text and increments a counter in the MessageInf bound
 * as DataContext. ShowWindow keeps one static instance, reusing it while IsOpen is set and
 * creating a new one after view_Closed clears the flag.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using agsXMPP.net;

namespace DrariBex.Core.View
{
    /// <summary>
    /// XMPP消息日志窗口
    /// </summary>
    public partial class MsgLogWindow : Window
    {
        public MessageInf msgInf;

        public MsgLogWindow()
        {
            InitializeComponent();

            GardaViaXMPPClient.Client.AgsXmpp.OnWriteSocketData += AgsXmpp_OnWriteXml;
            GardaViaXMPPClient.Client.AgsXmpp.OnReadSocketData += AgsXmpp_OnReadXml;
            // Detaching on close means a closed window no longer receives socket data from the
            // shared client.
            this.Closed += (s, e) =>
            {
                GardaViaXMPPClient.Client.AgsXmpp.OnWriteSocketData -= AgsXmpp_OnWriteXml;
                GardaViaXMPPClient.Client.AgsXmpp.OnReadSocketData -= AgsXmpp_OnReadXml;
            };

            msgInf = new MessageInf();
            this.DataContext = msgInf;
        }

        public static bool IsOpen = false;
        public static MsgLogWindow view;

        public static void view_Closed(object sender, EventArgs e)
        {
            IsOpen = false;
        }

        /// <summary>
        /// 写入日志
        /// </summary>
        public void AgsXmpp_OnWriteXml(object sender, byte[] data, int count)
        {
            string msg = Encoding.UTF8.GetString(data, 0, count);
            // Socket events can arrive off the UI thread, so BeginInvoke queues the counter and
            // text-box update on the window's dispatcher.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                msgInf.SendMsgCount += 1;
                this.txtSendMsg.AppendText("发送:" + msg + "\r\n");
            }));
        }
        /// <summary>
        /// 读到的日志
        /// </summary>
        public void AgsXmpp_OnReadXml(object sender, byte[] data, int count)
        {
            string msg = Encoding.UTF8.GetString(data, 0, count);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                msgInf.ReadMsgCount += 1;
                this.txtReadMsg.AppendText("接收:" + msg + "\r\n");
            }));
        }

        public static void ShowWindow()
        {
            // A closed WPF window cannot be shown again, which is why Closed clears IsOpen and a
            // fresh instance is built in the else branch.
            if (IsOpen && view != null)
            {
                view.WindowState = WindowState.Normal;
                view.Show();
            }
            else
            {
                view = new MsgLogWindow();
                view.Closed += view_Closed;
                IsOpen = true;
                view.WindowState = WindowState.Normal;
                view.Show();
            }
        }

        /// <summary>
        /// 清除发送日志
        /// </summary>
        private void btnSendClear_Click(object sender, RoutedEventArgs e)
        {
            // The counter is reset together with the text so that the count matches what is shown.
            msgInf.SendMsgCount = 0;
            this.txtSendMsg.Clear();
        }

        /// <summary>
        /// 清除接收日志
        /// </summary>
        private void btnReadClear_Click(object sender, RoutedEventArgs e)
        {
            msgInf.ReadMsgCount = 0;
            this.txtReadMsg.Clear();
        }
    }
}
