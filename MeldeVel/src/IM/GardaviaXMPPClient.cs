/*
 * Keeps the connection status text, tray icon and main view in step with the shared XMPP
 * connection held by GardaViaXMPPClient.Client. The single Instance wires the login, error,
 * socket-error and auth-error handlers once, in its private constructor. Login resets the display
 * and starts a connection. The connection's callbacks then drive the status text, the LoginOk flag
 * on ConnectStateTimerModel and the messages sent through XMessageManager. The close and
 * stream-error handlers are attached only after a successful login and are detached when the
 * connection closes or the user is switched, so a deliberate shutdown does not report a lost
 * connection.
 */
using System;
using System.Windows;
using agsXMPP;
using agsXMPP.protocol.client;
using MeldeVel.ViewModel;
using DrariBex.CustomizationReourses;
using DrariBex.Core;
using DrariBex.Core.GardaVia;
using DrariBex.Contacts.ConnectState;
using DrariBex.Core.XMessage;
using MeldeVel.Model;
using DrariBex.GardaVia;
using DrariBex.SysMenu.ViewModel;

namespace MeldeVel.IM {
    public class GardaviaXMPPClient {
        #region 域

        /// <summary>
        /// Built when the type is first used, so the constructor's handler wiring runs once for the
        /// process. Reaching Instance is what registers the callbacks.
        /// </summary>
        public static GardaviaXMPPClient Instance = new GardaviaXMPPClient();

        #endregion

        #region 构造函数

        private GardaviaXMPPClient() {
            //4ye
            GardaViaXMPPClient.Client.AgsXmpp.OnMessage += GardaviaOrgChartViewModel.OrgChart.AgsXmpp_OnMessage;
            
            // These handlers stay attached for the life of the shared connection object. Incoming
            // messages go to the org chart view model, not to this class.
            GardaViaXMPPClient.Client.AgsXmpp.OnLogin += AgsXmpp_OnLogin;
            GardaViaXMPPClient.Client.AgsXmpp.OnError += AgsXmpp_OnError;
            GardaViaXMPPClient.Client.AgsXmpp.OnSocketError += AgsXmpp_OnSocketError;
            GardaViaXMPPClient.Client.AgsXmpp.OnAuthError += AgsXmpp_OnAuthError;
        }

        #endregion

        #region 公共方法
        // 登录聊天服务器
        public void Login() {
            
            // The status is set to connecting and not connected before the call. The display stays
            // that way until AgsXmpp_OnLogin or one of the error handlers reports the outcome.
            ConnectStateTimerModel.timer.StartTimer();
            ConnectStateViewModel.ConnectState.State = "正在连接通信服务...";
            ConnectStateViewModel.ConnectState.IsConnected = false;
            ConnectStateTimerModel.timer.Init();
            MainViewModel.MainVM.MainViewType = MainViewType.MainView;
            //通知导航栏：组织架构界面获取失败---先获取失败状态
            XMessageManager.MessageMnger.SendMsg_GetOrgChartFailed(null);

            
            // Signs in with the current user id from GardaViaUserManager. The result is reported
            // through the handlers wired in the constructor.
            GardaViaXMPPClient.Client.Login(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId, "XMPP_PASSWORD_PLACEHOLDER");
            
            
        }

        // 注销聊天服务器：相当于结束所有与聊天服务器的连接，包括socket
        public void ChangeUser() {
            
            ConnectStateTimerModel.timer.StopTimer();
            IMPasswayTimerModel.timer.StopTimer();
            // Timers are stopped and OnClose is detached before Close and SocketDisconnect. This
            // way AgsXmpp_OnClose does not overwrite the status with the lost-connection text
            // during a deliberate switch back to the login view.
            GardaViaXMPPClient.Client.AgsXmpp.OnClose -= AgsXmpp_OnClose;
            MainViewModel.MainVM.MainViewType = MainViewType.LoginView;
            GardaViaXMPPClient.Client.AgsXmpp.Close();
            GardaViaXMPPClient.Client.AgsXmpp.SocketDisconnect();
            
        }

        #endregion

        #region 私有方法

        private void AgsXmpp_OnMessage(object sender, Message msg) {
            
        }

        //登录成功时回调－－这时防止登陆Socket关闭
        private void AgsXmpp_OnLogin(object sender) {
            
            // LoginOk tells the connection-state timer that the session is up. Every failure path
            // below sets it back to false, except the auth-error handler and the conflict branch.
            ConnectStateTimerModel.timer.LoginOk = true;
            ConnectStateViewModel.ConnectState.State = "通信服务连接正常!";
            ConnectStateViewModel.ConnectState.IsConnected = true;
            // OnClose and OnStreamError are attached on each successful login and removed again in
            // AgsXmpp_OnClose, so they fire only for a session that actually logged in.
            GardaViaXMPPClient.Client.AgsXmpp.OnClose += AgsXmpp_OnClose;
            GardaViaXMPPClient.Client.AgsXmpp.OnStreamError += AgsXmpp_OnStreamError;
            NotifyIconViewModel.NotifyVM.Visible = Visibility.Visible;
            XMessageManager.MessageMnger.SendMsg_XMPPOnLogin("");
            
        }

        /// <summary>
        /// Does the same work as AgsXmpp_OnSocketError. It switches the tray icon to the configured
        /// systray image, drops the socket unless it is already Disconnected, and marks the session
        /// as not logged in.
        /// </summary>
        private void AgsXmpp_OnError(object sender, Exception ex) {

            XMessageManager.MessageMnger.SendMsg_ChangeNotifyIcon(SettingsFactory.CurrentSettings.SystrayURI);
            // The state check skips disconnecting a socket that is already down.
            if (GardaViaXMPPClient.Client.AgsXmpp.XmppConnectionState != XmppConnectionState.Disconnected) {
                GardaViaXMPPClient.Client.AgsXmpp.SocketDisconnect();
            }
            ConnectStateTimerModel.timer.LoginOk = false;
            ConnectStateViewModel.ConnectState.State = "无法连接消息服务或本地网络已断开";
            ConnectStateViewModel.ConnectState.IsConnected = false;

        }

        private void AgsXmpp_OnSocketError(object sender, Exception ex) {

            XMessageManager.MessageMnger.SendMsg_ChangeNotifyIcon(SettingsFactory.CurrentSettings.SystrayURI);
            if (GardaViaXMPPClient.Client.AgsXmpp.XmppConnectionState != XmppConnectionState.Disconnected) {
                GardaViaXMPPClient.Client.AgsXmpp.SocketDisconnect();
            }
            ConnectStateTimerModel.timer.LoginOk = false;
            ConnectStateViewModel.ConnectState.State = "无法连接消息服务或本地网络已断开";
            ConnectStateViewModel.ConnectState.IsConnected = false;

        }

        /// <summary>
        /// A rejected password sends the org-chart-failed message with an error text, hides the
        /// tray icon and returns to the login view. LoginOk and the timers are left unchanged.
        /// </summary>
        private void AgsXmpp_OnAuthError(object sender, agsXMPP.Xml.Dom.Element target) {

            XMessageManager.MessageMnger.SendMsg_GetOrgChartFailed("XMPP密码错误，请联系管理员!");
            NotifyIconViewModel.NotifyVM.Visible = Visibility.Collapsed;
            MainViewModel.MainVM.MainViewType = MainViewType.LoginView;

            ConnectStateViewModel.ConnectState.State = "无法连接消息服务或本地网络已断开";
            ConnectStateViewModel.ConnectState.IsConnected = false;

        }

        private void AgsXmpp_OnClose(object sender) {

            // Detaches itself and the stream-error handler, so the next login's += in
            // AgsXmpp_OnLogin does not add a second copy of each.
            GardaViaXMPPClient.Client.AgsXmpp.OnClose -= AgsXmpp_OnClose;
            GardaViaXMPPClient.Client.AgsXmpp.OnStreamError -= AgsXmpp_OnStreamError;
            ConnectStateTimerModel.timer.LoginOk = false;
            ConnectStateViewModel.ConnectState.State = "无法连接消息服务或本地网络已断开";
            ConnectStateViewModel.ConnectState.IsConnected = false;
        }

        //账号在其它地方登陆时服务器关闭之前的Socket
        private void AgsXmpp_OnStreamError(object sender, agsXMPP.Xml.Dom.Element e) {
            if (e != null) {
                // A conflict child means the same account signed in elsewhere. The timers stop and
                // OnClose is detached so the close does not show the lost-connection text, then
                // the login window is opened with an explanation.
                if (e.FirstChild.TagName == "conflict") {
                    
                    ConnectStateTimerModel.timer.StopTimer();
                    IMPasswayTimerModel.timer.StopTimer();
                    GardaViaXMPPClient.Client.AgsXmpp.OnClose -= AgsXmpp_OnClose;
                    GardaViaXMPPClient.Client.AgsXmpp.SocketDisconnect();

                    XMessageManager.MessageMnger.SendMsg_GoToLoginWnd("账号在其它地方登录, 本地连接断开!");
                }
                else {

                    // Any other stream error is handled like a socket error, except that the
                    // status text is left as it was.
                    XMessageManager.MessageMnger.SendMsg_ChangeNotifyIcon(SettingsFactory.CurrentSettings.SystrayURI);
                    if (GardaViaXMPPClient.Client.AgsXmpp.XmppConnectionState != XmppConnectionState.Disconnected) {
                        GardaViaXMPPClient.Client.AgsXmpp.SocketDisconnect();
                    }
                    ConnectStateTimerModel.timer.LoginOk = false;
                }
            }
        }

        #endregion
    }
}
