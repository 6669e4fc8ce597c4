/*
 * Turns incoming XMPP messages into RawMessage objects and hands each one, on the WPF UI thread,
 * to the handler that MessageFactory picks for it. AgsXmpp_OnMessage fills in the raw message and
 * forwards it to IM_OnMessage, which other IM sources can also call directly. One shared instance
 * is exposed through OrgChart.
 */
using System;
using System.Windows;
using agsXMPP.protocol.client;
using DrariBex.Core;
using DrariBex.Core.IM;
using DrariBex.GardaVia.MessageHandle;

namespace DrariBex.GardaVia
{
    /// <summary>
    /// 通信服务收到的消息：转为 RawMessage，在界面线程交给 MessageFactory 创建的处理
    /// </summary>
    public class GardaviaOrgChartViewModel
    {
        public static readonly GardaviaOrgChartViewModel OrgChart = new GardaviaOrgChartViewModel();

        /// <summary>
        /// XMPP 收到消息
        /// </summary>
        public void AgsXmpp_OnMessage(object sender, Message msg)
        {
            // Messages without a body, such as bare notifications, are dropped before any handler
            // is created.
            if (msg == null || msg.Body == null)
            {
                return;
            }
            RawMessage raw = new RawMessage();
            raw.From = msg.From;
            raw.To = msg.To;
            // When a cb child element is present, its namespace becomes the message id instead of
            // the stanza id.
            raw.UUID = msg.HasTag("cb") ? msg.SelectSingleElement("cb").Namespace : msg.Id;
            raw.Body = msg.Body;
            // The receive time defaults to the ServerTimer clock and is replaced by the st stamp
            // when one is present.
            raw.GetTime = ServerTimer.Timer.CurrentTime;
            if (msg.HasTag("st")) //服务器时间（北京时间）
            {
                string st = msg.SelectSingleElement("st").Namespace;
                // The st value is read at fixed character positions (year 0–3, month 5–6, day 8–9,
                // hour 11–12, minute 14–15, second 17–18, milliseconds 20–22) and then moved 8
                // hours ahead. A shorter or non-numeric stamp throws.
                raw.GetTime = new DateTime(int.Parse(st.Substring(0, 4)), int.Parse(st.Substring(5, 2)), int.Parse(st.Substring(8, 2)),
                    int.Parse(st.Substring(11, 2)), int.Parse(st.Substring(14, 2)), int.Parse(st.Substring(17, 2)), int.Parse(st.Substring(20, 3))).AddHours(8);
            }
            raw.HasDelay = msg.HasTag("delay");
            IM_OnMessage(raw);
        }

        /// <summary>
        /// 收到消息（XMPP 或腾讯IM）：在界面线程按消息类型处理
        /// </summary>
        public void IM_OnMessage(RawMessage raw)
        {
            // BeginInvoke queues the work and returns at once, so handlers run one after another
            // on the UI thread and may touch UI objects. A null handler means the message is
            // ignored.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageHandleBase handle = MessageFactory.CreateMessageHandle(raw);
                if (handle != null)
                {
                    handle.Handle();
                }
            }));
        }
    }
}
