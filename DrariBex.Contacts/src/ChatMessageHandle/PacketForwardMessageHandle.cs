/*
 * Shows a bundle of forwarded messages as a card with the title from the message extras, and
 * exports the same HTML. A click opens a popup holding a ForwardListCtrl built from this message
 * item.
 */
using HtmlAgilityPack;
using DrariBex.Core.Helpers;
using WebChartLibrary;
using WebChartLibrary.Template;
using DrariBex.Common;
using DrariBex.Core.GardaVia;
using System.Windows;
namespace DrariBex.Contacts.ChatMessageHandle
{
    public class PacketForwardMessageHandle : MessageHandleBase
    {
        private string title;
        private string description;

        public PacketForwardMessageHandle(GardaViaMessageItemViewModel item, WebChartHelper chartHelper)
            : base(item, chartHelper)
        {
            type = "PacketForward";
            title = item.extras.title;
        }

        public override void PrepareForAdd()
        {
            // Title and description go into the card as they are.
            htmlContent = HtmlTextHelper.CreatePacketForwardHtml(title, description);
        }

        internal override void PrepareForExport()
        {
            PrepareForAdd();
        }

        public override void Message_Click(string contactbare)
        {
            ForwardListCtrl forwardCtrl = new ForwardListCtrl(this.msgItem);
            NormalPopup np = new NormalPopup();
            np.AddContent(forwardCtrl);
            np.Show();
        }
    }
}
