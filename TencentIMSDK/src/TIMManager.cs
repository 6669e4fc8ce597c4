/*
 * Wraps the native IM calls in a process-wide singleton that turns raw pointer callbacks into
 * string callbacks. For each async operation it stores the caller's managed delegate in a field
 * and passes native code a fixed adapter built once in the constructor; when native code calls the
 * adapter, it decodes the JSON pointer as UTF-8 and forwards to whatever delegate is stored at
 * that moment. Init must run before Login, SetUserSig or the group methods, since they read the
 * TIMUserConfig it stores. Each operation has a single stored delegate, so a later call replaces
 * the handler for any earlier call still pending.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;

namespace TencentIMSDK
{
    public class TIMManager
    {
        public delegate void CommCallback(int code, string desc, string json_params, System.IntPtr user_data);
        public delegate void CommCallStringback(int code, string desc, string json_params, string user_data);
        public delegate void RecvNewMsgCallback(string json_msg_array, System.IntPtr user_data);
        public delegate void ConvEventCallback(int conv_event, string json_conv_array, System.IntPtr user_data);
        public delegate void MsgReadedReceiptCallback(string json_conv_array, System.IntPtr user_data);

        /// <summary>
        /// Created once by the static constructor; the instance constructor is private, so this is
        /// the only instance.
        /// </summary>
        public static TIMManager Instance;

        /// <summary>
        /// These fields come in pairs: the plain field holds the caller's handler and the Tmp or
        /// Temp one holds the adapter given to native code. Holding the adapter in a field keeps it
        /// reachable, so the garbage collector does not reclaim a delegate that native code still
        /// calls.
        /// </summary>
        TIMManager.RecvNewMsgCallback recvNewMsgCallback;
        TIMClientApi.TIMRecvNewMsgCallback recvNewMsgCallbackTmp;

        TIMManager.CommCallback sendCallback;
        TIMClientApi.TIMCommCallback sendCallbackTmp;

        TIMManager.CommCallStringback getMsgListCallback;
        TIMClientApi.TIMCommCallback getMsgListCallbackTmp;

        TIMManager.CommCallback getConvCallback;
        TIMClientApi.TIMCommCallback getConvCallbackTemp;


        TIMManager.CommCallback getConvListCallback;
        TIMClientApi.TIMCommCallback getConvListCallbackTemp;

        TIMManager.ConvEventCallback convEventCallback;
        TIMClientApi.TIMConvEventCallback convEventCallbackTmp;

        TIMManager.MsgReadedReceiptCallback msgReadedReceiptCallback;
        TIMClientApi.TIMMsgReadedReceiptCallback msgReadedReceiptCallbackTmp;


        /// <summary>
        /// No-op completion for TIMSetConfig, held in a field for the same reachability reason.
        /// </summary>
        TIMClientApi.TIMCommCallback emptyCallback = (a, b, c, d) => { };

        private TIMUserConfig userConfig;



        static TIMManager()
        {
            Instance = new TIMManager();
        }

        /// <summary>
        /// Builds each adapter once, so the same delegate instances are reused across calls.
        /// </summary>
        private TIMManager()
        {
            sendCallbackTmp = new TIMClientApi.TIMCommCallback(AddSendCallback);
            recvNewMsgCallbackTmp = new TIMClientApi.TIMRecvNewMsgCallback(AddRecvNewMsgCallback);
            getMsgListCallbackTmp = new TIMClientApi.TIMCommCallback(AddGetMsgListCallback);
            getConvCallbackTemp = new TIMClientApi.TIMCommCallback(AddGetConvCallbackTemp);
            getConvListCallbackTemp = new TIMClientApi.TIMCommCallback(AddGetConvListCallbackTemp);
            convEventCallbackTmp = new TIMClientApi.TIMConvEventCallback(AddConvEventCallbackTmp);
            msgReadedReceiptCallbackTmp = new TIMClientApi.TIMMsgReadedReceiptCallback(AddTIMSetMsgReadedReceiptCallbackTmp);

        }

        /// <summary>
        /// Stores the config first because SetConfig reads it. TIMSetConfig therefore runs before
        /// TIMInit, its return value is dropped, and the result is TIMInit's.
        /// </summary>
        public int Init(TIMUserConfig config)
        {
            this.userConfig = config;
            SetConfig();
            return TIMClientApi.TIMInit(userConfig.AppID, userConfig.GetSDKConfig());

        }

        /// <summary>
        /// Sends the log level and user settings collected in userConfig; throws
        /// NullReferenceException if called before Init.
        /// </summary>
        public int SetConfig()
        {
            return TIMClientApi.TIMSetConfig(userConfig.GetUserConfig(), emptyCallback, System.IntPtr.Zero);
        }

        public int Uninit()
        {
            return TIMClientApi.TIMUninit();
        }

        public string Version()
        {
            return Marshal.PtrToStringAnsi(TIMClientApi.TIMGetSDKVersion());
        }

        /// <summary>
        /// Only the receive handler goes through an adapter; the other three delegates are handed
        /// to native code directly, so the caller must keep them referenced.
        /// </summary>
        public void AddMessageListener(RecvNewMsgCallback tIMRecv, TIMClientApi.TIMNetworkStatusListenerCallback tIMNetwork, TIMClientApi.TIMKickedOfflineCallback tIMKickedOffline, TIMClientApi.TIMUserSigExpiredCallback tIMUserSigExpired)
        {
            recvNewMsgCallback = tIMRecv;
            TIMClientApi.TIMAddRecvNewMsgCallback(recvNewMsgCallbackTmp, System.IntPtr.Zero);
            TIMClientApi.TIMSetNetworkStatusListenerCallback(tIMNetwork, System.IntPtr.Zero);
            TIMClientApi.TIMSetKickedOfflineCallback(tIMKickedOffline, System.IntPtr.Zero);
            TIMClientApi.TIMSetUserSigExpiredCallback(tIMUserSigExpired, System.IntPtr.Zero);
        }

        public void AddRecvNewMsgCallback(IntPtr json_msg_array, IntPtr user_data)
        {
            recvNewMsgCallback(GetStringFromPtr(json_msg_array), user_data);
        }
        [HandleProcessCorruptedStateExceptions]
        public static string GetStringFromPtr(IntPtr nativeUtf8)
        {
            // Counts bytes up to the NUL terminator, then copies and decodes them as UTF-8: for
            // bytes 0x68 0x69 0x00 the length is 2 and the result is "hi".
            int len = 0;
            while (Marshal.ReadByte(nativeUtf8, len) != 0) ++len;
            byte[] buffer = new byte[len];
            Marshal.Copy(nativeUtf8, buffer, 0, buffer.Length);
            return Encoding.UTF8.GetString(buffer);
        }

        /// <summary>
        /// Copies the string into unmanaged memory as NUL-terminated ANSI.
        /// </summary>
        private IntPtr GetPrtFromSting(string str)
        {
            return Marshal.StringToHGlobalAnsi(str);
        }

        public void SetUserSig(string usersig)
        {
            this.userConfig.User_sign = usersig;
        }

        /// <summary>
        /// Uses the id and sig from the stored config, so SetUserSig must be called before Login
        /// for a new sig to take effect.
        /// </summary>
        public int Login(TIMClientApi.TIMCommCallback loginCallback)
        {
            return TIMClientApi.TIMLogin(userConfig.User_ID, userConfig.User_sign, loginCallback, System.IntPtr.Zero);
        }

        public int Logout(TIMClientApi.TIMCommCallback LogoutCallback)
        {
            return TIMClientApi.TIMLogout(LogoutCallback, System.IntPtr.Zero);
        }

        public void AddSendCallback(int code, string desc, IntPtr json_params, IntPtr user_data)
        {
            string msgString = "";
            // On a nonzero code json_params is not read and the handler gets an empty string.
            if (code == 0)
            {//代码为0  则收到数据返回
                msgString = GetStringFromPtr(json_params);
            }

            sendCallback(code, desc, msgString, user_data);
        }

        public int SendNewMsg(string convId, int convType, TIMClientApi.TIMMessageSend iMMessage, CommCallback tIMSendCallback, string uuid)
        {
            this.sendCallback = tIMSendCallback;
            // The uuid is copied to unmanaged memory and passed as user_data, which
            // AddSendCallback forwards to the handler as an untouched IntPtr.
            var sendPtr = Marshal.StringToHGlobalAnsi(uuid);
            var msgString = JsonConvert.SerializeObject(iMMessage);
            var msgBytes = Encoding.UTF8.GetBytes(msgString);
            // Allocates one byte more than the UTF-8 length for the terminator: a 10-byte JSON
            // gets an 11-byte block with byte 10 set to 0.
            IntPtr msgstrPtr = Marshal.AllocHGlobal(msgBytes.Length + 1);
            Marshal.Copy(msgBytes, 0, msgstrPtr, msgBytes.Length);
            Marshal.WriteByte(msgstrPtr, msgBytes.Length, 0);

            return TIMClientApi.TIMMsgSendNewMsg(convId, convType, msgstrPtr, sendCallbackTmp, sendPtr);
        }

        public  int GetMsgList(string convId, int convType, TIMClientApi.TIMGetMsgParam getMsgParam, CommCallStringback tIMGetMsgListCallback )
        {
            this.getMsgListCallback = tIMGetMsgListCallback;
            string messagesJson = JsonConvert.SerializeObject(getMsgParam);
            // Encodes the conversation as "id,type" in user_data, e.g. "g1" and 2 give "g1,2",
            // which AddGetMsgListCallback decodes back into a string for the handler.
            IntPtr param = GetPrtFromSting(convId + "," + convType);
            return TIMClientApi.TIMMsgGetMsgList(convId, convType, messagesJson, getMsgListCallbackTmp, param);
        }
        public void AddGetMsgListCallback(int code, string desc, System.IntPtr json_params, System.IntPtr user_data)
        {
            string convString = "";
            string msgListJson = "";
            // On success both user_data and json_params are decoded; on a nonzero code the handler
            // gets two empty strings.
            if (code == 0)
            {//代码为0  则收到数据返回
                convString = GetStringFromPtr(user_data);
                msgListJson = GetStringFromPtr(json_params);
            }

            getMsgListCallback(code, desc, msgListJson, convString);
        }


        public int SetNoNotify(string groupid, TIMClientApi.TIMCommCallback callback)
        {
            return ModifyMemberInfo(groupid, TIMClientApi.TIMGroupReceiveMessageOpt.kTIMRecvGroupMsgOpt_ReceiveNotNotify, callback);
        }

        public int CancleNoNotify(string groupid, TIMClientApi.TIMCommCallback callback)
        {
            return ModifyMemberInfo(groupid, TIMClientApi.TIMGroupReceiveMessageOpt.kTIMRecvGroupMsgOpt_ReceiveAndNotify, callback);
        }
        /// <summary>
        /// Changes only the current user's message option: modify_flag 1 marks the message flag as
        /// the one field to apply, and the other optional members stay null and so are left out of
        /// the JSON.
        /// </summary>
        int ModifyMemberInfo(string groupid, TIMClientApi.TIMGroupReceiveMessageOpt msgFlag, TIMClientApi.TIMCommCallback callback)
        {
            var info = new TIMClientApi.GroupModifyMemberInfoParam
            {
                group_modify_member_info_group_id = groupid,
                group_modify_member_info_identifier = userConfig.User_ID,
                group_modify_member_info_modify_flag = (int)TIMClientApi.TIMGroupMemberModifyInfoFlag.kTIMGroupMemberModifyFlag_MsgFlag,
                group_modify_member_info_msg_flag = (int)msgFlag
            };

            string messagesJson = JsonConvert.SerializeObject(info);
            // The JSON reaches native code as an ANSI buffer from GetPrtFromSting, unlike the
            // UTF-8 buffer that SendNewMsg builds.
            return TIMClientApi.TIMGroupModifyMemberInfo(GetPrtFromSting(messagesJson), callback, System.IntPtr.Zero);
        }

        public int MsgReportReaded(string conv_id, int conv_type, string json_msg_param, TIMClientApi.TIMCommCallback cb)
        {
            return TIMClientApi.TIMMsgReportReaded(conv_id, conv_type, json_msg_param, cb, System.IntPtr.Zero);
        }


        void AddGetConvCallbackTemp(int code, string desc, IntPtr json_params, IntPtr user_data)
        {
            string convString = "";
            if (code == 0)
            {//代码为0  则收到数据返回
                convString = GetStringFromPtr(json_params);
            }
            getConvCallback(code, desc, convString, user_data);
        }
        void AddGetConvListCallbackTemp(int code, string desc, IntPtr json_params, IntPtr user_data)
        {
            string convString = "";
            if (code == 0)
            {//代码为0  则收到数据返回
                convString = GetStringFromPtr(json_params);
            }
            getConvListCallback(code, desc, convString, user_data);
        }

        /// <summary>
        /// Calls TIMConvCreate; the result reaches cb through AddGetConvCallbackTemp, with an empty
        /// string on a nonzero code.
        /// </summary>
        public int GetConversation(string conv_id, int conv_type, CommCallback cb)
        {
            getConvCallback = cb;
            return TIMClientApi.TIMConvCreate(conv_id, conv_type, getConvCallbackTemp, System.IntPtr.Zero);
        }
        public int GetConvGetConvList(CommCallback cb)
        {
            getConvListCallback = cb;
            return TIMClientApi.TIMConvGetConvList(getConvListCallbackTemp, System.IntPtr.Zero);

        }
        void AddConvEventCallbackTmp(int conv_event, System.IntPtr json_conv_array, System.IntPtr user_data)
        {
            convEventCallback(conv_event, GetStringFromPtr(json_conv_array), user_data);
        }
        /// <summary>
        /// Stores cb before registering the adapter, so the adapter already has a handler when
        /// native code first calls it.
        /// </summary>
        public void AddConvEventCallback(ConvEventCallback cb)
        {
            convEventCallback = cb;
            TIMClientApi.TIMSetConvEventCallback(convEventCallbackTmp, System.IntPtr.Zero);
        }

        public void AddTIMSetMsgReadedReceiptCallback(MsgReadedReceiptCallback cb)
        {
            msgReadedReceiptCallback = cb;
            TIMClientApi.TIMSetMsgReadedReceiptCallback(msgReadedReceiptCallbackTmp, System.IntPtr.Zero);
        }

        /// <summary>
        /// Decodes the receipt array JSON and forwards it to the handler stored by
        /// AddTIMSetMsgReadedReceiptCallback.
        /// </summary>
        void AddTIMSetMsgReadedReceiptCallbackTmp(System.IntPtr json_conv_array, System.IntPtr user_data)
        {
            msgReadedReceiptCallback(GetStringFromPtr(json_conv_array), user_data);
        }
    }

    

    
}
