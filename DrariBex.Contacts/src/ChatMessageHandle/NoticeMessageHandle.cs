/*
 * Handlers that render a message as a notice line through GetContentForNotice instead of the sent
 * or received layouts. Each subclass changes only how the notice text is built in PrepareForAdd.
 * The two withdraw handlers also change which element is targeted and how it is inserted. Plain
 * notices use the item's Msg, group mute notices prefer the extras text, shake notices prefix the
 * actor, and withdraw notices can revise an existing message element by its uuid.
 */
using System;
using DrariBex.Core.GardaVia;
using WebChartLibrary.Template;
using DrariBex.Core;
using DrariBex.Common.Helper;
using WebChartLibrary;

namespace DrariBex.Contacts.ChatMessageHandle
{
    /// <summary>
    /// 进入群|（通知）
    /// </summary>
    public class NoticeMessageHandle : MessageHandleBase
    {
        public NoticeMessageHandle(GardaViaMessageItemViewModel item, WebChartHelper chartHelper) : base(item, chartHelper)
        {

        }

        public override void SetHandle(bool isGroup, bool isAddMore, bool isHistory, bool isCheckBeforeAfter)
        {
            base.SetHandle(isGroup, isAddMore, isHistory, isCheckBeforeAfter);
            // Notices loaded as history are marked hidden through the public isHidden field.
            isHidden = isHistory;
        }

        public override void PrepareForAdd()
        {
            htmlContent = msgItem.Msg;
        }

        internal override void PrepareForExport()
        {
            // Export uses the same text as display.
            PrepareForAdd();
        }
        /// <summary>
        /// 整个html添加
        /// </summary>
        public override void CreateMessage()
        {
            // Ignores direction and the before/after flag and has no empty-content check, so
            // htmlMessage is set even when htmlContent is empty.
            htmlMessage = HtmlTextHelper.GetContentForNotice(uuid, htmlContent);
        }
    }
    /// <summary>
    /// 群禁言
    /// </summary>
    public class GroupForbiddenNotice : NoticeMessageHandle
    {
        public GroupForbiddenNotice(GardaViaMessageItemViewModel item, WebChartHelper chartHelper) : base(item, chartHelper)
        {

        }

        public override void PrepareForAdd()
        {
            base.PrepareForAdd();
            // Starts from Msg and switches to extras.msg whenever extras is present.
            if (msgItem.extras != null)
            {
                htmlContent = msgItem.extras.msg;
            }
        }
    }
    /// <summary>
    /// 消息撤回
    /// </summary>
    public class WithdrawNotice : NoticeMessageHandle
    {
        private bool isShowReedit = false;
        /// <summary>
        /// 是否是指令消息
        /// </summary>
        private bool isCommand = true;
        /// <summary>
        /// 是否是指令消息
        /// </summary>
        public WithdrawNotice(GardaViaMessageItemViewModel item, WebChartHelper chartHelper, bool needModify) : base(item, chartHelper)
        {
            // needModify marks a withdraw command for a message already shown. uuid becomes the
            // withdrawn message's id from extras, and msgItem is replaced by that message's stored
            // history record, so later text and type checks read the original message. isSend
            // still comes from the item passed in.
            isCommand = needModify;
            if (needModify)
            {
                uuid = msgItem.extras.uuid;
                msgItem = GetWithdrawMessage();
            }
            // Decided once here, after msgItem may have been replaced.
            isShowReedit = CheckIsShowReedit();
        }
        /// <summary>
        /// 判断是否显示请重新编辑
        /// </summary>
        /// <returns></returns>
        private bool CheckIsShowReedit()
        {
            // Re-edit is offered only for own messages of Type "0" or "102".
            return isSend && (msgItem.Type == "0" || msgItem.Type=="102");
        }
        /// <summary>
        /// 获取记录
        /// </summary>
        /// <returns></returns>
        private GardaViaMessageItemViewModel GetWithdrawMessage()
        {
            // This runs during construction, before SetHandle, so isGroup still holds its default
            // false at this point.
            return DrariBex.Core.Helpers.RecordConvertHelper.DTRecordToSycmi(DataBaseManager.GetHistoryMessageByID(uuid), isGroup);
        }
        /// <summary>
        /// 封装可显示的内容
        /// </summary>
        public override void PrepareForAdd()
        {
            // An own withdraw reads "您" plus the helper's text. Others get the item's UserName
            // plus text chosen by groupFiledID, which is 0 unless SetgroupBody ran.
            if (isSend)
            {
                htmlContent = "您" + GardaViaMsgTypeHelper.GetWithdrwaMsg("");
            }
            else
            {
                htmlContent = msgItem.UserName + GardaViaMsgTypeHelper.GetWithdrwaMsgByFileId(groupFiledID);
            }
        }
        /// <summary>
        /// 整个html添加
        /// </summary>
        public override void CreateMessage()
        {
            if (isShowReedit)
            {
                htmlMessage = HtmlTextHelper.GetContentForWithdrawAndEditNotice(uuid, htmlContent);
            }
            else
            {
                base.CreateMessage();
            }
        }

        public override void InsertIntoBrowser()
        {
            if (!string.IsNullOrEmpty(htmlMessage))
            {
                if (isCommand)
                {
                    // A command revises the existing element with the withdrawn uuid instead of
                    // inserting a new one. Otherwise insertion follows the base batch/single
                    // split.
                    chartHelper.ReviseElement(uuid, htmlMessage, hrefType, true, " ", false);
                }
                else
                {
                    if (isAddMore)
                    {
                        chartHelper.InsertMoreElement(htmlMessage);
                    }
                    else
                    {
                        chartHelper.InsertOrReviseElement(uuid, htmlMessage, hrefType, true, " ");
                    }
                }
            }
        }
    }
    /// <summary>
    /// 管理员撤回
    /// </summary>
    public class ManagerWithdrawNotice : NoticeMessageHandle
    {
        private bool isCommand = true;
        public ManagerWithdrawNotice(GardaViaMessageItemViewModel item, WebChartHelper chartHelper, bool needModify) : base(item, chartHelper)
        {
            isCommand = needModify;
            // uuid always comes from extras, so every item passed in needs non-null extras.
            uuid = msgItem.extras.uuid;
        }
        /// <summary>
        /// 封装可显示的内容
        /// </summary>
        public override void PrepareForAdd()
        {
            // A command uses the item's UserName as the prefix; otherwise the item's Message text
            // is used.
            if (isCommand)
            {
                htmlContent = msgItem.UserName + GardaViaMsgTypeHelper.GetWithdrwaMsgByFileId(groupFiledID);
            }
            else
            {
                htmlContent = msgItem.Message + GardaViaMsgTypeHelper.GetWithdrwaMsgByFileId(groupFiledID);
            }
        }
        /// <summary>
        /// webbrowser里插入相应信息
        /// </summary>
        public override void InsertIntoBrowser()
        {
            if (!string.IsNullOrEmpty(htmlMessage))
            {
                if (isCommand)
                {
                    // Same split as WithdrawNotice: revise by uuid for commands, insert otherwise.
                    chartHelper.ReviseElement(uuid, htmlMessage, hrefType, true, " ", false);
                }
                else
                {
                    if (isAddMore)
                    {
                        chartHelper.InsertMoreElement(htmlMessage);
                    }
                    else
                    {
                        chartHelper.InsertOrReviseElement(uuid, htmlMessage, hrefType, true, " ");
                    }
                }
            }
        }
    }
    /// <summary>
    /// 震动(对方)
    /// </summary>
    public class ShakeNotice : NoticeMessageHandle
    {
        public ShakeNotice(GardaViaMessageItemViewModel item, WebChartHelper chartHelper)
            : base(item, chartHelper)
        {

        }

        /// <summary>
        /// 封装可显示的内容
        /// </summary>
        public override void PrepareForAdd()
        {
            // The actor is the sender's name for received shakes and "您" for own ones, followed by
            // Msg.
            if (!isSend)
            {
                htmlContent = msgItem.UserName + msgItem.Msg;
            }
            else
            {
                htmlContent = "您" + msgItem.Msg;
            }
        }
    }
}
