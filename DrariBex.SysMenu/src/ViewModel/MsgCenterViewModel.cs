/*
 * Singleton view model for the message center, backed by FensaVioProxy calls for the logged-in
 * user. InitMsgcategory fills the static MsgCategoryList. LoadMsgList fetches one page of a
 * category and updates CurrentCategory, Page, PageCount and MsgList only on success. OpenMsg marks
 * a message read, fetches the categories again so their counts change, and opens its link.
 */
using System;
using GalaSoft.MvvmLight;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using static DrariBex.Core.GardaVia.GardaViaUserManager;

namespace DrariBex.SysMenu.ViewModel
{
    /// <summary>
    /// 消息中心：平台的消息分类（含各类未读数），所选分类的消息（分页），打开消息
    /// </summary>
    public class MsgCenterViewModel : ViewModelBase
    {
        public static readonly MsgCenterViewModel MsgCenterVM = new MsgCenterViewModel();

        /// <summary>
        /// 每页消息数
        /// </summary>
        public const int PageSize = 20;

        /// <summary>
        /// 消息分类（登录时清空，InitMsgcategory 取回）
        /// </summary>
        public static CategoryData[] MsgCategoryList;

        /// <summary>
        /// 当前分类
        /// </summary>
        public CategoryData CurrentCategory { get; private set; }

        /// <summary>
        /// 当前页（从1开始）
        /// </summary>
        public int Page { get; private set; }

        /// <summary>
        /// 总页数
        /// </summary>
        public int PageCount { get; private set; }

        /// <summary>
        /// 当前页的消息
        /// </summary>
        public MessageCenterData[] MsgList { get; private set; }

        /// <summary>
        /// 取消息分类；未读总数由 GetMsgCenterCategorys 发出（AddMessageCenterCount）
        /// </summary>
        public void InitMsgcategory()
        {
            CategoryListData data;
            // If the request fails, the previous list is kept.
            if (new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetMsgCenterCategorys(GardaViaMnger.GardaViaLoginInfo.userId, out data) && data != null)
            {
                MsgCategoryList = data.list;
            }
        }

        /// <summary>
        /// 取一个分类某一页的消息
        /// </summary>
        public bool LoadMsgList(CategoryData category, int page)
        {
            MessageCenterListData data;
            if (!new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetMsgCenterList(GardaViaMnger.GardaViaLoginInfo.userId, page, PageSize, "pc", null, null, category.id, null, out data) || data == null)
            {
                return false;
            }
            CurrentCategory = category;
            Page = page;
            // Ceiling division: 41 messages at 20 per page give (41 + 19) / 20 = 3 pages, and 0
            // messages still give 1 page.
            PageCount = Math.Max(1, (data.count + PageSize - 1) / PageSize);
            // A null list becomes empty so the view can iterate it.
            MsgList = data.list ?? new MessageCenterData[0];
            return true;
        }

        /// <summary>
        /// 打开消息：设为已读（并重取各类未读数），用浏览器打开其链接
        /// </summary>
        public void OpenMsg(MessageCenterData msg)
        {
            OperateData data;
            if (new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).SetMsgReaded(GardaViaMnger.GardaViaLoginInfo.userId, msg.id, out data))
            {
                InitMsgcategory();
            }
            // The link opens even if marking the message as read failed.
            if (!string.IsNullOrWhiteSpace(msg.url))
            {
                ServiceUtils.openBrowseByUrl(msg.url.Trim(), "消息中心", false);
            }
        }
    }
}
