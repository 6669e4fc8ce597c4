/*
 * Keeps a shared static list of sent XMPP messages, each stored with its send time and id. It also
 * has a tick handler that walks that list under a lock and picks out entries waiting longer than
 * eight seconds. The handler is reached through the static instance timer.
 */
using agsXMPP.Xml.Dom;
using agsXMPP.protocol.client;
using System;
using System.Collections.Generic;
using System.Windows;

// 消息回执实现
namespace DrariBex.Core.ViewModel
{
    public class FriendMessageReceiptViewModel
    {

        public object messageLock = new object();

        //获取发送消息的队列
        public static FriendMessageReceiptViewModel timer = new FriendMessageReceiptViewModel();
        /// <summary>
        /// Code that changes this list should hold timer.messageLock, because a foreach over a List
        /// throws if the list changes mid-walk.
        /// </summary>
        public static List<FriendMessageReceipt> FriendMessageSendList = new List<FriendMessageReceipt>();

        private TimeSpan ts = TimeSpan.FromSeconds(8);//最大重新发送等待时间（8秒）

        public void send_Tick(object sender, EventArgs e)
        {
            lock (messageLock)
            {
                foreach (FriendMessageReceipt p in FriendMessageSendList)
                {
                    // Elapsed time is CurrentTime minus SendTime. For example, sent at 0 s and now
                    // at 9 s gives 9 s, which is over 8 s and matches; exactly 8 s does not.
                    if ((ServerTimer.Timer.CurrentTime - p.SendTime) > ts)
                    {
                    }
                }
            }
        }
    }


    public class FriendMessageReceipt
    {

        private Message sendMessage;// 发送对象

        public Message SendMessage
        {
            get { return sendMessage; }
            set { sendMessage = value; }
        }

        private DateTime sendTime;//发送消息的时间

        public DateTime SendTime
        {
            get { return sendTime; }
            set { sendTime = value; }
        }

        private string id;

        public string ID
        {
            get { return id; }
            set { id = value; }
        }

    }
}
