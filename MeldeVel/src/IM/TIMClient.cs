/*
 * Connects the client to Tencent IM and turns what the SDK reports into the app's connection state
 * and message flow. Login resets the connection indicators and marks the user config as stale. It
 * then calls LoginAsync, which initialises the SDK with the logged-in IM user and signature,
 * registers the listeners once, and logs in; reconnects call LoginAsync directly and skip
 * re-initialising. The SDK calls back into OnLoginResult, OnNetworkStatus, OnKickedOffline and
 * OnRecvNewMsg. These update the shared ConnectStateTimerModel timer and ConnectStateViewModel, or
 * turn each received custom element into a RawMessage. ChangeUser stops the timers, shows the
 * login view and logs out.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using MeldeVel.Model;
using MeldeVel.ViewModel;
using Newtonsoft.Json;
using TencentIMSDK;
using DrariBex.Contacts.ConnectState;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;
using DrariBex.Core.IM;
using DrariBex.Core.XMessage;
using DrariBex.GardaVia;
using DrariBex.SysMenu.ViewModel;

namespace MeldeVel.IM
{
    /// <summary>
    /// 腾讯IM通道（服务器主通道为 "tm" 时使用，与 GardaviaXMPPClient 对应）
    /// </summary>
    public class TIMClient
    {
        /// <summary>
        /// Single shared instance; the constructor is private, so every caller goes through this
        /// one object and its init flags.
        /// </summary>
        public static TIMClient Instance = new TIMClient();

        /// <summary>
        /// 收到消息（报文内容同XMPP消息体）
        /// </summary>
        public Action<RawMessage> OnMessage;

        /// <summary>
        /// The callbacks are held in readonly fields so that registration and every login pass the
        /// same delegate instances, which stay referenced for as long as the singleton lives.
        /// </summary>
        private readonly TIMManager.RecvNewMsgCallback recvCallback;
        private readonly TIMClientApi.TIMNetworkStatusListenerCallback networkCallback;
        private readonly TIMClientApi.TIMKickedOfflineCallback kickedCallback;
        private readonly TIMClientApi.TIMUserSigExpiredCallback sigExpiredCallback;
        private readonly TIMClientApi.TIMCommCallback loginCallback;
        /// <summary>
        /// The logout result is ignored; problems surface only as exceptions caught in ChangeUser.
        /// </summary>
        private readonly TIMClientApi.TIMCommCallback logoutCallback = (code, desc, json, data) => { };
        /// <summary>
        /// Set after the first Init and guards AddMessageListener, so repeated logins do not add
        /// the listeners again.
        /// </summary>
        private bool isInited;
        /// <summary>
        /// Cleared by Login so the next LoginAsync calls Init again with the current user id and
        /// signature; calling LoginAsync alone leaves it set and goes straight to TIMManager.Login.
        /// </summary>
        private bool isUserConfigured;

        private TIMClient()
        {
            recvCallback = OnRecvNewMsg;
            networkCallback = OnNetworkStatus;
            kickedCallback = OnKickedOffline;
            // Signature expiry goes to the same handler as being kicked offline, so both end in
            // the same return to the login window with the same text.
            sigExpiredCallback = OnKickedOffline;
            loginCallback = OnLoginResult;
        }

        /// <summary>
        /// 登录聊天服务器
        /// </summary>
        public void Login()
        {
            ConnectStateTimerModel.timer.StartTimer();
            ConnectStateViewModel.ConnectState.State = "正在连接通信服务...";
            ConnectStateViewModel.ConnectState.IsConnected = false;
            ConnectStateTimerModel.timer.Init();
            MainViewModel.MainVM.MainViewType = MainViewType.MainView;
            XMessageManager.MessageMnger.SendMsg_GetOrgChartFailed(null);
            // Forces re-initialisation for the user logging in now, even if a previous user was
            // already configured.
            isUserConfigured = false;
            LoginAsync();
        }

        /// <summary>
        /// 连接腾讯IM（重连也用它）
        /// </summary>
        public void LoginAsync()
        {
            try
            {
                // Init runs on the first login and after every Login call; a plain reconnect with
                // both flags set skips it.
                if (!isInited || !isUserConfigured)
                {
                    //SDK 应用号与用户签名由IM服务器配置给出，树中没有，这里用登录得到的IM用户与签名
                    TIMManager.Instance.Init(new TIMUserConfig()
                    {
                        User_ID = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId,
                        User_sign = GardaViaUserManager.GardaViaMnger.CurrentUserSign
                    });
                    if (!isInited)
                    {
                        TIMManager.Instance.AddMessageListener(recvCallback, networkCallback, kickedCallback, sigExpiredCallback);
                    }
                    isInited = true;
                    isUserConfigured = true;
                }
                // This only starts the attempt; the outcome arrives later in OnLoginResult.
                TIMManager.Instance.Login(loginCallback);
            }
            catch (Exception ex)
            {
                // Only the timer flag is cleared here; the status text set by Login stays as it
                // is.
                ConnectStateTimerModel.timer.LoginOk = false;
                DrariBex_Core_Log.WriteLog(ex, "腾讯IM登录失败：");
            }
        }

        /// <summary>
        /// 注销聊天服务器
        /// </summary>
        public void ChangeUser()
        {
            ConnectStateTimerModel.timer.StopTimer();
            IMPasswayTimerModel.timer.StopTimer();
            MainViewModel.MainVM.MainViewType = MainViewType.LoginView;
            try
            {
                TIMManager.Instance.Logout(logoutCallback);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "腾讯IM注销失败：");
            }
        }

        private void OnLoginResult(int code, string desc, IntPtr json_params, IntPtr user_data)
        {
            // Any code other than TIM_SUCC counts as a failed login and shows the disconnected
            // text.
            if (code == TIMClientApi.TIMResult.TIM_SUCC)
            {
                ConnectStateTimerModel.timer.LoginOk = true;
                ConnectStateViewModel.ConnectState.State = "通信服务连接正常!";
                ConnectStateViewModel.ConnectState.IsConnected = true;
                NotifyIconViewModel.NotifyVM.Visible = Visibility.Visible;
                XMessageManager.MessageMnger.SendMsg_XMPPOnLogin("");
            }
            else
            {
                ConnectStateTimerModel.timer.LoginOk = false;
                ConnectStateViewModel.ConnectState.State = "无法连接消息服务或本地网络已断开";
                ConnectStateViewModel.ConnectState.IsConnected = false;
            }
        }

        private void OnNetworkStatus(int status, int code, string desc, IntPtr user_data)
        {
            // Status 0 is treated as connected and every other status as disconnected; code and
            // desc are not used.
            bool connected = status == 0;
            ConnectStateTimerModel.timer.LoginOk = connected;
            ConnectStateViewModel.ConnectState.IsConnected = connected;
            ConnectStateViewModel.ConnectState.State = connected ? "通信服务连接正常!" : "无法连接消息服务或本地网络已断开";
        }

        //账号在其它地方登录或签名过期
        private void OnKickedOffline(IntPtr user_data)
        {
            // Both timers are stopped before going back to the login window, so neither keeps
            // running for the ended session.
            ConnectStateTimerModel.timer.StopTimer();
            IMPasswayTimerModel.timer.StopTimer();
            XMessageManager.MessageMnger.SendMsg_GoToLoginWnd("账号在其它地方登录, 本地连接断开!");
        }

        /// <summary>
        /// 新消息：自定义消息的内容即消息报文
        /// </summary>
        private void OnRecvNewMsg(string json_msg_array, IntPtr user_data)
        {
            try
            {
                // The payload is a JSON array of messages; a JSON null yields null and returns,
                // while malformed JSON throws and is logged below.
                List<TIMClientApi.TIMMessage> msgs = JsonConvert.DeserializeObject<List<TIMClientApi.TIMMessage>>(json_msg_array);
                if (msgs == null)
                {
                    return;
                }
                foreach (TIMClientApi.TIMMessage msg in msgs)
                {
                    // Every element is read as a custom element and becomes its own RawMessage, so
                    // a message with two elements produces two RawMessages with the same UUID.
                    foreach (TIMClientApi.TIMElemCustom elem in msg.message_elem_array)
                    {
                        RawMessage raw = new RawMessage();
                        raw.From = XFMainConfig.GetJid(msg.message_sender);
                        raw.To = XFMainConfig.GetJid(msg.message_conv_id);
                        raw.UUID = msg.message_unique_id.ToString();
                        raw.Body = elem.custom_elem_data;
                        // message_server_time is seconds since the Unix epoch in UTC; for example
                        // 60 gives 1970-01-01 00:01:00 UTC, which is then converted to local time.
                        raw.GetTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(msg.message_server_time).ToLocalTime();
                        // Messages the SDK marks as not online are flagged as delayed.
                        raw.HasDelay = !msg.message_is_online_msg;
                        //与XMPP通道相同：先交给消息工厂处理，再交给好友列表
                        GardaviaOrgChartViewModel.OrgChart.IM_OnMessage(raw);
                        // OnMessage subscribers see each message only after the org chart has
                        // handled it; an exception in either skips the rest of the batch and is
                        // only logged.
                        if (OnMessage != null)
                        {
                            OnMessage(raw);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "腾讯IM消息解析失败：");
            }
        }
    }
}
