/*
 * Keeps the chat connection alive and switches between the two messaging passways.
 * ConnectStateTimerModel has a one-second tick that runs a backoff reconnect loop while LoginOk is
 * false. Once LoginOk is true, the same tick checks the XMPP session and counts ticks to send
 * periodic chat-record and organisation-list sync messages. A separate five-second timer requests
 * the conversation list whenever the shared connect state reports disconnected.
 * IMPasswayTimerModel asks the server for the current passway every thirty minutes or on a
 * JudgeImPassway message; on a change it stops the connect timer, logs out of the current client,
 * broadcasts the change and logs in again.
 */
using MeldeVel.IM;
using GalaSoft.MvvmLight;
using System;
using System.Timers;
using TencentIMSDK;
using DrariBex.Contacts.ConnectState;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.XMessage;

namespace MeldeVel.Model
{
    public class ConnectStateTimerModel
    {
        /// <summary>
        /// Process-wide instance behind a private constructor; StartTimer wires the tick to this
        /// instance's ping_Tick.
        /// </summary>
        public static ConnectStateTimerModel timer = new ConnectStateTimerModel();
        public Timer dttime = new Timer();

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so reconnect_Tick and
        /// ping_Tick run off the UI thread.
        /// </summary>
        public Timer dtIMReconnectTime = new Timer();

        /// <summary>
        /// Kept in a field so the delegate handed to the SDK stays referenced after the call
        /// returns, instead of being a short-lived temporary.
        /// </summary>
        private static TIMManager.CommCallback _GetConvertionListCallback;  

        /// <summary>
        /// Ticks since the last reconnect attempt; compared with connectWaitTime[tryConnectCount]
        /// to decide when the next attempt fires.
        /// </summary>
        private int tryCount = 0;

        /// <summary>
        /// Backoff schedule in ticks, indexed by tryConnectCount. An attempt fires when tryCount
        /// exceeds the entry, so an entry n fires on the (n+2)th tick after the previous attempt: 2
        /// fires on tick 4 (tryCount 0→1→2→3, then 3 &gt; 2), 4 on the sixth tick, and 16 on the
        /// eighteenth.
        /// </summary>
        private int[] connectWaitTime = 
        {
            2, 4, 8, 12, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16,
            16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16,
            16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 
            16
        };
        /// <summary>
        /// Index into connectWaitTime, advanced after each attempt and reset by Init.
        /// </summary>
        public int tryConnectCount = 0;

        private ConnectStateTimerModel()
        {
            _GetConvertionListCallback = new TIMManager.CommCallback(GetConvertionListCallback);  
            dtIMReconnectTime = new Timer();
            // Five-second interval; the timer does nothing until StartIMReconnectTimer enables it.
            dtIMReconnectTime.Interval = 5000;
            dtIMReconnectTime.Elapsed += new ElapsedEventHandler(reconnect_Tick);
        }

        /// <summary>
        /// While the shared ConnectState reports not connected, asks the TIM manager for the
        /// conversation list. The result goes to GetConvertionListCallback, which ignores it.
        /// </summary>
        public void reconnect_Tick(object sender, EventArgs e)
        {
            if (!ConnectStateViewModel.ConnectState.IsConnected)
                TIMManager.Instance.GetConvGetConvList(_GetConvertionListCallback);
            
        }


        public void StartIMReconnectTimer()
        {
            dtIMReconnectTime.Enabled = true;
            dtIMReconnectTime.Start();
        }

        public void StopIMReconnectTimer()
        {
            dtIMReconnectTime.Enabled = false;
            dtIMReconnectTime.Stop();
        }

        /// <summary>
        /// Empty: the code, description and JSON are discarded, so the poll changes no state here
        /// beyond the SDK call itself.
        /// </summary>
        private void GetConvertionListCallback(int code, String desc, String json_params, IntPtr user_data)
        {
        }

        /// <summary>
        /// Resets the backoff so the next reconnect sequence starts again from the first, shortest
        /// entry.
        /// </summary>
        public void Init()
        {
            tryCount = 0;
            tryConnectCount = 0;
        }

        private bool loginOk = false;
        /// <summary>
        /// Switches ping_Tick between its reconnect branch (false) and its monitoring branch
        /// (true). Setting false also resets SyncChatRecordTimeSpan to 200, so after the session
        /// returns the chat-record sync fires after about 101 ticks (200 → 301 &gt; 300) instead of
        /// a full 301.
        /// </summary>
        public bool LoginOk
        {
            get { return loginOk; }
            set { 
                loginOk = value;
                if (!loginOk)
                {
                    SyncChatRecordTimeSpan = 200;
                }
            }
        }

        private int syncChatRecordTimeSpan = 200;
        /// <summary>
        /// Tick counter for the chat-record sync. ping_Tick increments it in both authenticated
        /// states, but only the SessionStarted branch sends the sync once it passes 300.
        /// </summary>
        public int SyncChatRecordTimeSpan
        {
            get { return syncChatRecordTimeSpan; }
            set { syncChatRecordTimeSpan = value; }
        }

        private int syncOrgListTimeSpan = 0;
        /// <summary>
        /// Tick counter for the organisation-list sync, incremented on every logged-in tick
        /// whatever the passway.
        /// </summary>
        public int SyncOrgListTimeSpan
        {
            get { return syncOrgListTimeSpan; }
            set { syncOrgListTimeSpan = value; }
        }

        /// <summary>
        /// 当前未授权，所以启动定时器，动态重连服务器
        /// </summary>
        public void StartTimer()
        {
            // Builds a fresh one-second timer bound to the singleton's ping_Tick, so each tick is
            // one unit for tryCount and for the sync counters.
            dttime = new Timer();
            dttime.Interval = 1000;
            dttime.Elapsed += new ElapsedEventHandler(timer.ping_Tick);
            dttime.Enabled = true;
            dttime.Start();
        }


        /// <summary>
        /// Besides halting the tick, sets LoginOk to true, so the reconnect branch stays off if
        /// ticking resumes before something clears it.
        /// </summary>
        public void StopTimer()
        {
            ConnectStateTimerModel.timer.LoginOk = true;
            if (dttime != null)
            {
                dttime.Enabled = false;
                dttime.Stop();
            }
        }

        /// <summary>
        /// Counts ticks spent Connected but not Authenticated. At 10 it drops the socket and clears
        /// LoginOk; it is reset then, or when the state is neither Connected nor SessionStarted.
        /// </summary>
        private int iXmppTimeOut = 0;
        public void ping_Tick(object sender, System.EventArgs e)
        {
            // When not logged in, the code retries only if the Gardavia socket is Disconnected or
            // the passway is BaiDu. A Gardavia connection still in progress leaves both counters
            // untouched.
            if (!LoginOk)
            {
                if ((IMSelector.Instance.isIM == IMPassway.Gardavia && GardaViaXMPPClient.Client.AgsXmpp.XmppConnectionState == agsXMPP.XmppConnectionState.Disconnected)
                    || IMSelector.Instance.isIM == IMPassway.BaiDu)
                {
                    //tryCount最大值不要超过IMPasswayTimerModel的最小间隔，这样太乱，尽量不要超过50秒
                    if (tryConnectCount >= connectWaitTime.Length)
                    {
                            // Once the schedule is used up, the index is pinned to its last entry
                            // and this tick is skipped, so later ticks keep retrying at that last
                            // wait.
                            tryConnectCount = connectWaitTime.Length - 1;
                        return;
                    }
                    if (tryCount > connectWaitTime[tryConnectCount])
                    {
                        tryCount = 0;
                        tryConnectCount++;
                        // BaiDu reconnects through the TIM client's async login and returns before
                        // the status text is touched. Gardavia reopens the XMPP socket and marks
                        // the shared state as disconnected while it tries.
                        if (IMSelector.Instance.isIM == IMPassway.BaiDu)
                        {
                            TIMClient.Instance.LoginAsync();
                            return;
                        }
                        GardaViaXMPPClient.Client.AgsXmpp.Open();
                        DrariBex.Contacts.ConnectState.ConnectStateViewModel.ConnectState.State = "正在尝试新的连接服务...";
                        DrariBex.Contacts.ConnectState.ConnectStateViewModel.ConnectState.IsConnected = false;
                    }
                    else
                    {
                        tryCount++;
                    }

                }
            }
            else
            {
                // In the monitoring branch only the Gardavia passway inspects connection state;
                // the org-list counter below runs for either passway.
                if (IMSelector.Instance.isIM == IMPassway.Gardavia)
                {
                    if (GardaViaXMPPClient.Client.AgsXmpp.XmppConnectionState == agsXMPP.XmppConnectionState.Connected)
                    {
                        if (!GardaViaXMPPClient.Client.AgsXmpp.Authenticated)
                        {
                            ++iXmppTimeOut;
                            if (iXmppTimeOut >= 10)
                            {
                                iXmppTimeOut = 0;
                                DrariBex.Contacts.ConnectState.ConnectStateViewModel.ConnectState.State = "无法连接消息服务或本地网络已断开";
                                DrariBex.Contacts.ConnectState.ConnectStateViewModel.ConnectState.IsConnected = false;
                                // Dropping the socket and clearing LoginOk hands the next tick
                                // back to the reconnect branch.
                                GardaViaXMPPClient.Client.AgsXmpp.SocketDisconnect();
                                LoginOk = false;
                            }
                        }
                        else
                        {
                            SyncChatRecordTimeSpan++;
                            DrariBex.Contacts.ConnectState.ConnectStateViewModel.ConnectState.State = "通信服务连接正常!";
                            DrariBex.Contacts.ConnectState.ConnectStateViewModel.ConnectState.IsConnected = true;
                            LoginOk = true;
                        }
                    }
                    else
                        if (GardaViaXMPPClient.Client.AgsXmpp.XmppConnectionState == agsXMPP.XmppConnectionState.SessionStarted)
                        {
                            SyncChatRecordTimeSpan++;
                            DrariBex.Contacts.ConnectState.ConnectStateViewModel.ConnectState.State = "通信服务连接正常!";
                            DrariBex.Contacts.ConnectState.ConnectStateViewModel.ConnectState.IsConnected = true;
                            LoginOk = true;
                            // Only SessionStarted sends the chat-record sync; after each send the
                            // counter restarts at 0, giving one send per 301 such ticks.
                            if (SyncChatRecordTimeSpan > 300)
                            {
                                SyncChatRecordTimeSpan = 0;
                                DrariBex.Core.XMessage.XMessageManager.MessageMnger.SendMsg_SyncChartRecord();
                            }
                        }
                        else
                        {
                            // Any other state, such as Disconnected, returns to the reconnect
                            // branch on the next tick.
                            iXmppTimeOut = 0;
                            LoginOk = false;
                        }
                }

                // Pre-increment: starting from 0, the sync goes out on the 301st logged-in tick
                // and the counter restarts at 0.
                if (++SyncOrgListTimeSpan > 300)
                {
                    SyncOrgListTimeSpan = 0;
                    DrariBex.Core.XMessage.XMessageManager.MessageMnger.SendMsg_SyncGetOrg();
                }
            }
        }
    }



    /// <summary>
    /// Decides which passway the account should use and switches to it. The private constructor
    /// subscribes to JudgeImPassway so other code can trigger the same check on demand.
    /// </summary>
    public class IMPasswayTimerModel
    {
        private int syncOrgListTimeSpan = 0;
        public int SyncOrgListTimeSpan
        {
            get { return syncOrgListTimeSpan; }
            set { syncOrgListTimeSpan = value; }
        }

        public static IMPasswayTimerModel timer = new IMPasswayTimerModel();
        public Timer dttime = new Timer();

        private XFMessageManager MessageManageger = new XFMessageManager();

        private IMPasswayTimerModel()
        {
            // The message path calls judgeIm directly on the sender's thread, while the timer path
            // runs it on a new thread.
            MessageManageger.AddMessage<object>(this, XMessageType.JudgeImPassway, judgeImPassway);
        }

        public void StartTimer()
        {
            if (dttime != null)
            {
                dttime.Stop();
            }
            dttime = new Timer();
            // 1000 × 60 × 30 = 1,800,000 ms, one check every thirty minutes. Any earlier timer is
            // stopped first so restarts do not stack ticks.
            dttime.Interval = 1000*60*30;
            dttime.Elapsed += new ElapsedEventHandler(timer.ping_Tick);
            dttime.Enabled = true;
            dttime.Start();
        }

        public void StopTimer()
        {
           if (dttime != null)
            {
                dttime.Stop();
            }
        }
        
        public void ping_Tick(object sender, System.EventArgs e)
        {
            // judgeIm calls the server synchronously, so it runs on its own thread instead of
            // holding the timer's thread.
            System.Threading.Thread th = new System.Threading.Thread(judgeIm);
            th.Start();
        }

        private void judgeImPassway(object obj)
        {
            judgeIm();
        }

        /// <summary>
        /// A blank passway changes nothing. "tigase" selects Gardavia directly; any other value
        /// fetches the user's config, where masterIM "tm" selects BaiDu and any other non-null
        /// value selects Gardavia. A failed config call or null masterIM keeps the current passway,
        /// and exceptions are swallowed, so a failed check simply waits for the next trigger.
        /// </summary>
        private void judgeIm()
        {
            try
            {
                DrariBex.Core.FensaVio.Proxy.FensaVioProxy proxy = new DrariBex.Core.FensaVio.Proxy.FensaVioProxy(DrariBex.Core.FensaVio.Proxy.FensaVioProxy.ZenreRenHttpItem);
                string passWay = proxy.GetPassageWay();//判断当前IM通道
                IMPassway realPassway = IMPassway.Gardavia;
                if (!String.IsNullOrWhiteSpace(passWay))
                {
                    // The raw passway string is stored before it is interpreted, even when no
                    // switch follows.
                    DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.gardaviaPassway = passWay;
                    if (passWay == "tigase")
                    {
                        realPassway = IMPassway.Gardavia;
                        if (IMSelector.Instance.isIM != realPassway)
                        {
                            gotoLoginViewModel(realPassway);
                        }
                    }
                    else
                    {
                        IMServer_SDK.IMApiClass.GetConfigResponse config;
                        if (!IMServer_SDK.IMService.GetConfigs(DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId, out config)) return;
                        string targetIM = config.data.masterIM;
                        if (targetIM == null) return;
                        switch (targetIM)
                        {
                            case "tm":
                                realPassway = IMPassway.BaiDu;
                                if (IMSelector.Instance.isIM != realPassway)
                                {
                                    gotoLoginViewModel(realPassway);
                                }
                                break;
                            default:
                                realPassway = IMPassway.Gardavia;
                                if (IMSelector.Instance.isIM != realPassway)
                                {
                                    gotoLoginViewModel(realPassway);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stopping the connect timer first, which also sets LoginOk, keeps ping_Tick from
        /// reconnecting the old client while it shuts down. The logout branch is chosen by isIM
        /// before the switch. The change is then broadcast as the enum's int value, and
        /// IMSelector.Login receives both clients' login methods.
        /// </summary>
        private void gotoLoginViewModel(IMPassway realPassway)
        {
            ConnectStateTimerModel.timer.StopTimer();
            if (IMSelector.Instance.isIM == IMPassway.BaiDu)
            {
                // A null callback means the logout result is not observed.
                TIMClientApi.TIMCommCallback callback = null;
                TIMManager.Instance.Logout(callback);    //退出
            }
            else
            {
                GardaViaXMPPClient.Client.AgsXmpp.SocketDisconnect();//退出
            }
            DrariBex.Core.XMessage.XMessageManager.MessageMnger.SendMsg_ChangedIMPasswaySuc((int)realPassway);
            IMSelector.Instance.Login(MeldeVel.IM.TIMClient.Instance.Login, MeldeVel.IM.GardaviaXMPPClient.Instance.Login);
        }
    }
}
