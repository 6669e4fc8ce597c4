/*
 * Renders link messages as a card built from the title, description and icon in the message
 * extras. The chat view and the export differ only in how the fallback link icon is addressed. A
 * click opens msgItem.Msg in the default browser.
 */
using System;
using System.Windows.Forms;
using HtmlAgilityPack;
using DrariBex.Core;
using DrariBex.Core.Helpers;
using DrariBex.Core.GardaVia;
using DrariBex.Core.XMessage;
using WebChartLibrary;
using WebChartLibrary.Template;

namespace DrariBex.Contacts.ChatMessageHandle
{
    public class LinkMessageHandle : MessageHandleBase
    {
        private string title;
        private string description;
        private string icon;

        public LinkMessageHandle(GardaViaMessageItemViewModel item, WebChartHelper chartHelper)
            : base(item, chartHelper)
        {
            type = "link";
            title = item.extras.title;
            description = item.extras.description;
            icon = item.extras.icon;
        }

        public override void PrepareForAdd()
        {
            // Line breaks are stripped from each field before the HTML is built; null fields pass
            // through as null.
            if (title != null)
                title = title.Replace("\n", "").Replace("\r", "");
            if (description != null)
                description = description.Replace("\n", "").Replace("\r", "");
            if (icon != null)
                icon = icon.Replace("\n", "").Replace("\r", "");
            // The chat view uses the absolute URI of link.png under the application startup
            // folder, which Uri turns into a file: URI.
            string iconUrl = System.Windows.Forms.Application.StartupPath + "\\FileType\\link.png";
            iconUrl = new Uri(iconUrl).ToString();
            htmlContent = HtmlTextHelper.CreateLinkHtml(uuid, title, icon, description, iconUrl, false, "");
        }

        internal override void PrepareForExport()
        {
            // PrepareForAdd runs first only for its newline stripping; the card is then rebuilt
            // with the relative "./FileType/link.png" icon path for the exported page.
            PrepareForAdd();
            htmlContent = HtmlTextHelper.CreateLinkHtml(uuid, title, icon, description, "./FileType/link.png", false, "");
        }

        public override void Message_Click(string contactbare)
        {
            DrariBex.Core.ServiceUtils.defaultOpenBrowse(msgItem.Msg);
        }
    }
}
