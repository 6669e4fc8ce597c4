/*
 * Turns a stored chat message into the handler object that renders it, picking the handler class
 * from the message type string. A withdraw marker on the message overrides its own type before the
 * choice is made. The handler gets the message and the chart helper; the text handler also gets
 * the user list and search text. Callers get null for any type with no handler.
 */
using System;
using System.Collections.Generic;
using DrariBex.Core.GardaVia;
using WebChartLibrary;
using DrariBex.Core.Node;


namespace DrariBex.Contacts.ChatMessageHandle
{
    public class ChatMessageFactory
    {
        /// <summary>
        /// Returns null when msgType matches no case, including "unrecoMsg", so callers must check
        /// the result. Example: an item of Type "0" whose WithdrawMsg passes isNormalWithdrawInfo
        /// becomes "9" and yields a WithdrawNotice built with isNormalMsg false, not a
        /// TextMessageHandle.
        /// </summary>
        public static MessageHandleBase GetChatMessageHandle(GardaViaMessageItemViewModel item,WebChartHelper chartHelper,List<NodeBase> users,string keyText=null)
        {
            MessageHandleBase chatMsg=null;
            var isNormalMsg = true;
            var msgType = item.Type;

            // The normal-withdraw test runs first, so if both tests would pass the message is
            // treated as "9".
            if (GardaViaMsgTypeHelper.isNormalWithdrawInfo(item.WithdrawMsg))
            {
                msgType = "9";
                isNormalMsg = false;
            }
            else if (GardaViaMsgTypeHelper.isAdminWithdrawInfo(item.WithdrawMsg))
            {
                msgType = "103";
                isNormalMsg = false;
            }

            switch (msgType)
            {
                case "9":
                    chatMsg = new WithdrawNotice(item, chartHelper, isNormalMsg);
                    break;
                case "103":
                    chatMsg = new ManagerWithdrawNotice(item, chartHelper, isNormalMsg);
                    break;
                case "notice":
                case "groupMsg":
                case "friendMsg":
                case "remote":
                    chatMsg = new NoticeMessageHandle(item, chartHelper);
                    break;
                case "10":
                    chatMsg = new ShakeNotice(item, chartHelper);
                    break;
                case "groupForbidden":
                case "cancelGroupForbidden":
                    chatMsg = new GroupForbiddenNotice(item, chartHelper);
                    break;
                case "0":
                    // users and keyText reach only this handler; every other case ignores them.
                    chatMsg = new TextMessageHandle(item,users, chartHelper,keyText);
                    break;
                case "102":
                    chatMsg = new LinkMessageHandle(item, chartHelper);
                    break;
                case "mergeForward":
                    chatMsg = new PacketForwardMessageHandle(item, chartHelper);
                    break;
                case "1":
                    chatMsg = new ImageMessageHandle(item, chartHelper);
                    break;
                case "2":
                    chatMsg = new SoundMessageHandle(item, chartHelper);
                    break;
                case "3":
                case "4":
                case "5":
                    chatMsg = new NormalFileMessageHandle(item, chartHelper);
                    break;
                case "100":
                case "offlineFile":
                    chatMsg = new OfflineFileMessageHandle(item, chartHelper);
                    break;
                case "unrecoMsg":
                    //未识别消息
                    break;
                default:
                    break;
            }
            return chatMsg;
        }

        /// <summary>
        /// Chooses between the merged-forward handler and the plain link handler by the
        /// "mergeForward" value in item.extras.type rather than by item.Type.
        /// </summary>
        private static MessageHandleBase CreateLinkMessage(GardaViaMessageItemViewModel item, WebChartHelper chartHelper)
        {
            if (item.extras.type == "mergeForward") 
            {
                return new PacketForwardMessageHandle(item, chartHelper);
            }

            return new LinkMessageHandle(item, chartHelper);
        }
    }
}
