/*
 * Turns a raw incoming message into the handler object that will process it. The body is first
 * checked for a group wrapper, which can swap in the JSON to parse and supply the group id and
 * name. The parsed record is then routed by message type, and system messages are routed again by
 * subtype in CreateSysHandle. A null body yields null. A null record, an unknown type or any
 * exception yields an ExceptionMessageHandle.
 */
using DrariBex.Common.Helper;
using DrariBex.Core.IM;
using DrariBex.Core.GardaVia;

namespace DrariBex.GardaVia.MessageHandle
{
    public class MessageFactory
    {
        public static MessageHandleBase CreateMessageHandle(RawMessage msg)
        {
            try
            {
                if (msg.Body != null)
                {
                    string groupId = null;
                    string groupName = null;
                    string msgJson = msg.Body;
                    // IsGroupMsg can replace msgJson with an inner payload and fill groupId and
                    // groupName through the ref arguments. msgJson starts as the full body, so the
                    // body itself is parsed when nothing is replaced.
                    var isGroup = GardaViaMsgTypeHelper.IsGroupMsg(msg.Body, ref msgJson, ref groupId, ref groupName);
                    var record = JsonHelper.FromJson<GardaViaMsgRecord>(msgJson);
                    if (record != null)
                    {
                        switch (GardaViaMsgTypeHelper.GetMsgType(record))
                        {
                            case "0":
                                return new NormalMessageHandle(msg, record, msgJson, isGroup, groupId, groupName);

                            case "1":
                                return CreateSysHandle(msg, record, msgJson, isGroup, groupId, groupName);

                            case "2":
                                // Receipts carry their own group id in the record, which marks
                                // them as group messages even when the wrapper check did not.
                                if (!string.IsNullOrEmpty(record.groupId))
                                {
                                    isGroup = true;
                                }
                                return new RecepitMessageHandle(msg, record, msgJson, isGroup, groupId, groupName);

                            case "unrecoMsg":
                                return new UnrecoMessageHandle(msg, record, msgJson, isGroup, groupId, groupName);
                            default:
                                return new ExceptionMessageHandle(msg);
                        }
                    }
                    // A record that parsed to null lands here rather than in the switch.
                    return new ExceptionMessageHandle(msg);
                }
                // Only a message with no body gets null instead of a handler.
                return null;
            }
            catch
            {
                // Any failure while checking, parsing or choosing, including inside
                // CreateSysHandle, becomes an ExceptionMessageHandle instead of being thrown.
                return new ExceptionMessageHandle(msg);
            }
        }

        /// <summary>
        /// Chooses the handler for a system message by its subtype. An unrecognised subtype returns
        /// null, which CreateMessageHandle passes back unchanged. Assigning the parameters only
        /// changes the values handed to the handler built here.
        /// </summary>
        private static MessageHandleBase CreateSysHandle(RawMessage msg, GardaViaMsgRecord record, string msgJson, bool isGroup, string groupId, string groupNmae)
        {
            switch (GardaViaMsgTypeHelper.GetSysMsgType(record))
            {
                case "friendMsg":
                case "notDealMsg":   //不处理的消息
                    return new NotDealMessageHandle(msg, record);

                case "remote":
                    return new RemoteMessageHandle(msg, record);

                case "forbidLogin":     //禁止登陆
                    return new ForbidLoginMessageHandle(msg, record);

                case "groupMsg":      //群公告
                    isGroup = true;
                    // Group notices carry their group id and name in the payload, so these replace
                    // whatever the wrapper check gave. A null parse result throws on the next line
                    // and is caught in CreateMessageHandle.
                    var groupRecord = JsonHelper.FromJson<GardaViaGroupNoticeRecord>(msgJson);
                    groupId = groupRecord.groupId;
                    groupNmae = groupRecord.groupName;
                    return new GroupNoticeMsgMessageHandle(msg, record, msgJson, isGroup, groupId, groupNmae);

                case "10":      //抖动消息
                    return new ShakeMsgMessageHandle(msg, record, msgJson, isGroup, groupId, groupNmae);

                case "9":     //撤回
                case "103":   //撤回消息
                    return new WithdrawMsgMessageHandle(msg, record, msgJson, isGroup, groupId, groupNmae);
                case "popMsg":  //弹窗
                    return new PopMessageHandle(msg, record);

                case "syncMsgSet":  //同步消息设置
                    return new SyncMsgSetHandle(msg, record);

                case "groupForbidden":  //群禁言
                    return new GroupForbiddenHandle(msg, record, msgJson, isGroup, groupId, groupNmae, true);

                case "cancelGroupForbidden":  //取消群禁言
                    return new GroupForbiddenHandle(msg, record, msgJson, isGroup, groupId, groupNmae, false);

                case "unrecoMsg":
                    return new UnrecoMessageHandle(msg, record, msgJson, isGroup, groupId, groupNmae);
                default:
                    return null;
            }
        }
    }
}
