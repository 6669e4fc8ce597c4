/*
 * Picks the message channel, either XMPP via GardaViaXMPPClient or the TIM SDK, and routes login,
 * logout and sending through it. Init stores the IM user ID and the server-set passageway, and
 * GetPassway turns these into isIM. Only a passageway other than "tigase", combined with an IM
 * config naming "tm", selects TIM. SendMessage uses isIM as last evaluated. A successful TIM send
 * is fed back as a send receipt through OnTIMSendResult, keyed by the uuid passed along with the
 * message.
 */
using System;
using System.Runtime.InteropServices;
using agsXMPP.protocol.client;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using TencentIMSDK;

namespace DrariBex.Core
{
    /// <summary>
    /// IM通道选择：服务器指定"tigase"时走XMPP，否则按IM服务器配置走腾讯IM（"tm"）或XMPP
    /// </summary>
    public class IMSelector
    {
        public static readonly IMSelector Instance = new IMSelector();

        /// <summary>
        /// 当前使用的通道
        /// </summary>
        public IMPassway isIM = IMPassway.Tigase;

        /// <summary>
        /// 腾讯IM已读上报的回调（保持引用，防止被回收）
        /// </summary>
        public TIMClientApi.TIMCommCallback _readnCallback = (code, desc, json_params, user_data) => { };

        private readonly TIMManager.CommCallback sendCallback;
        private string imUserId;

        private IMSelector()
        {
            // Kept in a field so the delegate handed to the native SDK stays reachable and is not
            // garbage-collected while a send is pending.
            sendCallback = OnTIMSendResult;
        }

        /// <summary>
        /// 登录后初始化：取服务器设置的通道
        /// </summary>
        public void Init(string imUserId)
        {
            this.imUserId = imUserId;
            // A blank answer keeps the previously stored passageway.
            string passWay = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetPassageWay();
            if (!string.IsNullOrWhiteSpace(passWay))
            {
                GardaViaUserManager.GardaViaMnger.gardaviaPassway = passWay;
            }
            isIM = GetPassway();
        }

        /// <summary>
        /// 按当前通道登录会话
        /// </summary>
        public void Login(Action timLogin, Action xmppLogin)
        {
            // The channel is re-evaluated on every login.
            isIM = GetPassway();
            if (isIM == IMPassway.IM)
            {
                timLogin();
            }
            else
            {
                xmppLogin();
            }
        }

        /// <summary>
        /// 切换用户：注销当前通道
        /// </summary>
        public void ChangeUser(Action timChangeUser, Action xmppChangeUser)
        {
            // Uses the channel from the last Init or Login without re-checking, so logout goes
            // through the channel that was logged in.
            if (isIM == IMPassway.IM)
            {
                timChangeUser();
            }
            else
            {
                xmppChangeUser();
            }
        }

        /// <summary>
        /// 发送消息：XMPP直接发出报文，腾讯IM以自定义消息发出报文内容
        /// </summary>
        /// <param name="msg">消息报文</param>
        /// <param name="uuid">消息唯一ID</param>
        /// <param name="isGroup">是否群消息</param>
        /// <param name="pushDesc">离线推送的描述</param>
        public void SendMessage(Message msg, string uuid, bool isGroup = false, string pushDesc = null)
        {
            if (isIM != IMPassway.IM)
            {
                GardaViaXMPPClient.Client.AgsXmpp.Send(msg);
                return;
            }
            TIMClientApi.TIMMessageSend timMsg = new TIMClientApi.TIMMessageSend();
            // Only the stanza's body is carried over; the recipient is taken from msg.To.User.
            timMsg.message_elem_array.Add(new TIMClientApi.TIMElemCustom
            {
                elem_type = 3,
                custom_elem_data = msg.Body,
                custom_elem_desc = pushDesc
            });
            TIMClientApi.TIMConvType convType = isGroup ? TIMClientApi.TIMConvType.kTIMConv_Group : TIMClientApi.TIMConvType.kTIMConv_C2C;
            // uuid is passed as user data and comes back to OnTIMSendResult as a native pointer.
            TIMManager.Instance.SendNewMsg(msg.To.User, (int)convType, timMsg, sendCallback, uuid);
        }

        /// <summary>
        /// 腾讯IM发送结果：成功即视为已送达，按回执处理
        /// </summary>
        private void OnTIMSendResult(int code, string desc, string json_params, IntPtr user_data)
        {
            // Failed sends, and sends without user data, produce no receipt.
            if (code != 0 || user_data == IntPtr.Zero)
            {
                return;
            }
            IM.RawMessage raw = new IM.RawMessage();
            // Reads the uuid back from the native pointer as an ANSI string, then stamps the
            // current server time on the receipt.
            raw.UUID = Marshal.PtrToStringAnsi(user_data);
            raw.GetTime = ServerTimer.Timer.CurrentTime;
            GardaViaReturnReceiptManager.Mnger.DealWithSendReturnReceipt(raw);
        }

        private IMPassway GetPassway()
        {
            string passWay = GardaViaUserManager.GardaViaMnger.gardaviaPassway;
            // A blank value or "tigase" gives Tigase. Any other value queries the IM service
            // config, and only masterIM "tm" selects IM; a failed call or missing data falls back
            // to Tigase.
            if (string.IsNullOrWhiteSpace(passWay) || passWay == "tigase")
            {
                return IMPassway.Tigase;
            }
            IMServer_SDK.IMApiClass.GetConfigResponse config;
            // Relies on imUserId from Init, which is null before Init runs.
            if (IMServer_SDK.IMService.GetConfigs(imUserId, out config) && config != null && config.data != null && config.data.masterIM == "tm")
            {
                return IMPassway.IM;
            }
            return IMPassway.Tigase;
        }
    }
}
