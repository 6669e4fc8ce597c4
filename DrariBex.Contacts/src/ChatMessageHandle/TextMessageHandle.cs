/*
 * Renders text messages by turning the item's Msg into HTML through FaceTextToUrlHelper, with type
 * "text" for the base layouts.
 */
using System.Collections.Generic;
using DrariBex.Core;
using DrariBex.Core.GardaVia;
using DrariBex.Core.Node;
using WebChartLibrary;

namespace DrariBex.Contacts.ChatMessageHandle
{
    /// <summary>
    /// 处理普通的文字,图片,表情,涂鸦
    /// </summary>
    public class TextMessageHandle : MessageHandleBase
    {
        private List<NodeBase> users;
        private string keyText;


        public TextMessageHandle(GardaViaMessageItemViewModel item, List<NodeBase> users, WebChartHelper chartHelper, string keyText)
            : base(item, chartHelper)
        {
            this.type = "text";
            this.users = users;
            this.keyText = keyText;
        }
        /// <summary>
        /// 封装可显示的内容
        /// </summary>
        public override void PrepareForAdd()
        {
            // History uses the overload that takes keyText and no user list. Live messages pass
            // the user list when one was given.
            if (isHistory)
            {
                FaceTextToUrlHelper.GetFaceUrl(msgItem.Msg, uuid, null, keyText, out htmlContent);
            }
            else
            {
                if (users == null)
                {
                    FaceTextToUrlHelper.GetFaceUrl(msgItem.Msg, uuid, out htmlContent);
                }
                else
                {
                    FaceTextToUrlHelper.GetFaceUrl(msgItem.Msg, uuid, users, out htmlContent);
                }
            }
        }

        internal override void PrepareForExport()
        {
            // Export builds the same content as display.
            PrepareForAdd();
        }
    }

}
