/*
 * Declares the managed side of the native imsdk.dll interface: P/Invoke entry points, the enums
 * and JSON-shaped data classes passed through them, and the unmanaged callback delegate types.
 * Calls take identifiers and JSON text and return an int at once, while later results arrive
 * through a callback delegate together with a caller-supplied user_data pointer. Data classes are
 * serialized by Newtonsoft.Json with their member names as JSON keys, so a renamed member changes
 * the JSON sent. TIMManager builds its wrappers on these declarations.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TencentIMSDK
{
    public class TIMClientApi
    {
        /// <summary>
        /// Takes the numeric app id and a JSON string of SDK settings; TIMManager.Init builds that
        /// JSON with TIMUserConfig.GetSDKConfig and calls TIMSetConfig before this.
        /// </summary>
        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMInit")]
        public static extern int TIMInit(ulong sdk_app_id, string json_sdk_config);

        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMUninit")]
        public static extern int TIMUninit();

        /// <summary>
        /// Declared as IntPtr rather than string because a string return makes the marshaller free
        /// the returned buffer; TIMManager.Version copies the text with PtrToStringAnsi instead.
        /// </summary>
        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMGetSDKVersion")]
        public static extern System.IntPtr TIMGetSDKVersion();

        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMSetConfig")]
        public static extern int TIMSetConfig(string json_config, TIMCommCallback cb, System.IntPtr user_data);

        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMLogin")]
        public static extern int TIMLogin(string user_id, string user_sig, TIMCommCallback cb, System.IntPtr user_data);

        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMLogout")]
        public static extern int TIMLogout(TIMCommCallback cb, System.IntPtr user_data);

        /// <summary>
        /// json_msg_param is an IntPtr, unlike the string parameters elsewhere, which these
        /// declarations marshal as ANSI by default; this lets TIMManager.SendNewMsg pass its own
        /// NUL-terminated UTF-8 buffer holding the message JSON.
        /// </summary>
        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMMsgSendNewMsg")]
        public static extern int TIMMsgSendNewMsg(string conv_id, int conv_type, System.IntPtr json_msg_param, TIMCommCallback cb, System.IntPtr user_data);

        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMMsgReportReaded")]
        public static extern int TIMMsgReportReaded(string conv_id, int conv_type, string json_msg_param, TIMCommCallback cb, System.IntPtr user_data);

        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMMsgGetMsgList")]
        public static extern int TIMMsgGetMsgList(string conv_id, int conv_type, string json_get_msg_param, TIMCommCallback cb, System.IntPtr user_data);

        /// <summary>
        /// The delegate passed here must stay referenced from managed code while native code can
        /// call it, which is why TIMManager keeps its adapters in fields.
        /// </summary>
        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMAddRecvNewMsgCallback")]
        public static extern void TIMAddRecvNewMsgCallback(TIMRecvNewMsgCallback cb, System.IntPtr user_data);

        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMRemoveRecvNewMsgCallback")]
        public static extern void TIMRemoveRecvNewMsgCallback(TIMRecvNewMsgCallback cb);

        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMSetNetworkStatusListenerCallback")]
        public static extern void TIMSetNetworkStatusListenerCallback(TIMNetworkStatusListenerCallback cb, System.IntPtr user_data);

        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMSetKickedOfflineCallback")]
        public static extern void TIMSetKickedOfflineCallback(TIMKickedOfflineCallback cb, System.IntPtr user_data);

        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMSetUserSigExpiredCallback")]
        public static extern void TIMSetUserSigExpiredCallback(TIMUserSigExpiredCallback cb, System.IntPtr user_data);

        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMSetConvEventCallback")]
        public static extern void TIMSetConvEventCallback(TIMConvEventCallback cb, System.IntPtr user_data);

        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMSetMsgReadedReceiptCallback")]
        public static extern void TIMSetMsgReadedReceiptCallback(TIMMsgReadedReceiptCallback cb, System.IntPtr user_data);

        /// <summary>
        /// Takes a pointer to NUL-terminated JSON of a GroupModifyMemberInfoParam, which
        /// TIMManager.ModifyMemberInfo builds.
        /// </summary>
        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMGroupModifyMemberInfo")]
        public static extern int TIMGroupModifyMemberInfo(System.IntPtr json_group_modifymeminfo_param, TIMCommCallback cb, System.IntPtr user_data);

        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMConvCreate")]
        public static extern int TIMConvCreate(string conv_id, int conv_type, TIMCommCallback cb, System.IntPtr user_data);

        [DllImport("imsdk.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TIMConvGetConvList")]
        public static extern int TIMConvGetConvList(TIMCommCallback cb, System.IntPtr user_data);

        /// <summary>
        /// The API methods take conv_type as an int, so callers cast, e.g. (int)kTIMConv_Group
        /// gives 2.
        /// </summary>
        public enum TIMConvType
        {
            kTIMConv_Invalid = 0,
            kTIMConv_C2C = 1,
            kTIMConv_Group = 2,
            kTIMConv_System = 3
        }

        /// <summary>
        /// Sent as group_modify_member_info_msg_flag: SetNoNotify sends 2 and CancleNoNotify sends
        /// 0.
        /// </summary>
        public enum TIMGroupReceiveMessageOpt
        {
            kTIMRecvGroupMsgOpt_ReceiveAndNotify = 0,
            kTIMRecvGroupMsgOpt_NotReceive = 1,
            kTIMRecvGroupMsgOpt_ReceiveNotNotify = 2
        }

        public enum TIMGroupMemberRole
        {
            kTIMMemberRole_Normal = 0,
            kTIMMemberRole_Admin = 1,
            kTIMMemberRole_SuperAdmin = 2
        }

        /// <summary>
        /// Bit flags for group_modify_member_info_modify_flag. Each power of two selects one field
        /// to change, so they can be ORed: MsgFlag | NameCard = 1 | 8 = 9 selects both the message
        /// option and the name card.
        /// </summary>
        public enum TIMGroupMemberModifyInfoFlag
        {
            kTIMGroupMemberModifyFlag_None = 0,
            kTIMGroupMemberModifyFlag_MsgFlag = 1,
            kTIMGroupMemberModifyFlag_MemberRole = 2,
            kTIMGroupMemberModifyFlag_ShutupTime = 4,
            kTIMGroupMemberModifyFlag_NameCard = 8
        }


        public enum TIMNetworkStatus
        {
            kTIMConnected = 0,
            kTIMDisconnected = 1,
            kTIMConnecting = 2,
            kTIMConnectFailed = 3
        }

        /// <summary>
        /// The nullable members marked NullValueHandling.Ignore are left out of the JSON while
        /// null, so only the fields selected by the modify flag need values; ModifyMemberInfo fills
        /// only the message flag.
        /// </summary>
        public class GroupModifyMemberInfoParam
        {
            public string group_modify_member_info_group_id;

            public string group_modify_member_info_identifier;
            public int group_modify_member_info_modify_flag;
            [Newtonsoft.Json.JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public int? group_modify_member_info_msg_flag;


            [Newtonsoft.Json.JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public int? group_modify_member_info_member_role;
            
            [Newtonsoft.Json.JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string group_modify_member_info_name_card;
            
            [Newtonsoft.Json.JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public int? group_modify_member_info_shutup_time;
        }

        /// <summary>
        /// Payload of an outgoing message. The element list starts empty rather than null, so a
        /// message with no elements serializes as an empty array.
        /// </summary>
        public class TIMMessageSend
        {
            public List<TIMElemCustom> message_elem_array = new List<TIMElemCustom>();
        }

        public class TIMRecepit
        {
            public string msg_receipt_conv_id;
            public int msg_receipt_conv_type;
            public int msg_receipt_time_stamp;
        }

        public class TIMElemCustom
        {
            public int elem_type;
            public string custom_elem_data;
            public string custom_elem_desc;
            public string custom_elem_ext;
            public string custom_elem_sound;

        }

        /// <summary>
        /// Inherits message_elem_array, so sent and received messages use the same key for their
        /// elements.
        /// </summary>
        public class TIMMessage : TIMMessageSend
        {
            public long message_client_time;
            public string message_conv_id;
            public int message_conv_type;
            public int message_custom_int;
            public string message_custom_str;
            public bool message_is_from_self;
            public bool message_is_online_msg;
            public bool message_is_peer_read;
            public bool message_is_read;
            public int message_priority;
            public long message_rand;
            public string message_sender;
            public SenderProfile message_sender_profile;
            public ulong message_seq;
            public int message_server_time;
            public int message_status;
            public ulong message_unique_id;
        }



        /// <summary>
        /// Request for a page of history; the last-message member is omitted from the JSON entirely
        /// while null instead of being written as null.
        /// </summary>
        public class TIMGetMsgParam
        {
            public int msg_getmsglist_param_count;
            public bool msg_getmsglist_param_is_forward;
            public bool msg_getmsglist_param_is_remble;
            [Newtonsoft.Json.JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public TIMMessage msg_getmsglist_param_last_msg;
        }





        public class SenderProfile
        {
            public int user_profile_add_permission;
            public int user_profile_birthday;
            public string user_profile_face_url;
            public int user_profile_gender;
            public string user_profile_identifier;
            public int user_profile_language;
            public int user_profile_level;
            public string user_profile_location;
            public string user_profile_nick_name;
            public int user_profile_role;
            public string user_profile_self_signature;
        }

        /// <summary>
        /// Uses properties where the other classes use fields; Newtonsoft.Json maps both to JSON
        /// keys by name.
        /// </summary>
        public class ConvInfo
        {
            public int conv_active_time { get; set; }
            public string conv_id { get; set; }
            public bool conv_is_has_draft { get; set; }
            public bool conv_is_has_lastmsg { get; set; }
            public TIMMessage conv_last_msg { get; set; }
            public string conv_owner { get; set; }
            public int conv_type { get; set; }
            public int conv_unread_num { get; set; }
        }

        /// <summary>
        /// Integer result codes: 0 is success and each failure code is negative.
        /// </summary>
        public class TIMResult
        {
            public const int TIM_SUCC = 0;
            public const int TIM_ERR_SDKUNINIT = -1;
            public const int TIM_ERR_NOTLOGIN = -2;
            public const int TIM_ERR_JSON = -3;
            public const int TIM_ERR_PARAM = -4;
            public const int TIM_ERR_CONV = -5;
            public const int TIM_ERR_GROUP = -6;
        }

        /// <summary>
        /// Shape of the completion callbacks: code and desc arrive as an int and an ANSI string,
        /// but json_params stays an IntPtr, so receivers decode it themselves; TIMManager reads it
        /// as NUL-terminated UTF-8.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void TIMCommCallback(int code, string desc, System.IntPtr json_params, System.IntPtr user_data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void TIMConvEventCallback(int conv_event, System.IntPtr json_conv_array, System.IntPtr user_data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void TIMKickedOfflineCallback(System.IntPtr user_data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void TIMMsgReadedReceiptCallback(System.IntPtr json_conv_array, System.IntPtr user_data);

        /// <summary>
        /// Unlike the receive, conversation and receipt callbacks, this one is passed straight from
        /// AddMessageListener to native code with no adapter, so the caller's delegate is what
        /// native code holds.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void TIMNetworkStatusListenerCallback(int status, int code, string desc, System.IntPtr user_data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void TIMRecvNewMsgCallback(System.IntPtr json_msg_array, System.IntPtr user_data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void TIMUserSigExpiredCallback(System.IntPtr user_data);
    }
}
