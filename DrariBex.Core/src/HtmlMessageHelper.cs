/*
 * Prepares chat HTML for display. Bracketed face codes become image tags, and anchor-wrapped image
 * URLs become img tags pointing at the configured HTTP server. The text is then cut down to its
 * body content and made to end with a line break.
 */
using System;
using DrariBex.CustomizationReourses;

namespace DrariBex.Core
{
    public class HtmlMessageHelper
    {
        public static string ConvertHtmlMessage(string htmlmsg)
        {
            htmlmsg = (HtmlToStringHelper.ConvertGardaViaFaceToHtml(htmlmsg));
            htmlmsg = ConvertHtmlPicMsg(htmlmsg);

            //截取 <body></body>
            if (htmlmsg.Contains("<body>"))
            {
                htmlmsg = htmlmsg.Substring(htmlmsg.IndexOf("<body>") + 6);
            }
            htmlmsg = htmlmsg.Replace("</body></html>", "");
            // Only the text from the last '<' is checked: "a<b>x</b>" ends with "</b>", so "<br
            // />" is appended, while text already ending in a br tag is left as is; text with no
            // "<br" anywhere always gets one.
            if (htmlmsg.Length > 6 && htmlmsg.Contains("<") && htmlmsg.Contains(">") && htmlmsg.ToLower().Contains("<br"))//判断 末尾是否有<br
            {
                int index1 = htmlmsg.LastIndexOf('<');
                int index2 = htmlmsg.Length - index1;
                string lastTag = htmlmsg.Substring(index1, index2);
                if (!lastTag.ToLower().Contains("<br"))
                {
                    htmlmsg += "<br />";
                }
            }
            else if (!htmlmsg.ToLower().Contains("<br"))//要结尾至少有一个换行
            {
                htmlmsg += "<br />";
            }
            return htmlmsg;
        }
        /// <summary>
        /// 更改图片的域名
        /// </summary>
        /// <param name="htmlmsg"></param>
        /// <returns></returns>
        private static string ConvertHtmlPicMsg(string htmlmsg)
        {
            if (string.IsNullOrEmpty(htmlmsg))
            {
                return htmlmsg;
            }
            // Handles the first uppercase <A ... </A> pair, takes the text between that pair's
            // first '>' and last '<' as the image URL, swaps in the configured server host when it
            // differs, then recurses; recursion ends once no <A precedes a </A>.
            int startIndex = htmlmsg.IndexOf("<A");
            int endIndex = htmlmsg.IndexOf("</A>");
            if (startIndex >= 0 && endIndex >= 0 && startIndex < endIndex)
            {
                string src = htmlmsg.Substring(startIndex, endIndex - startIndex + 4);
                string imgUrl = src.Substring(src.IndexOf(">") + 1, src.LastIndexOf("<") - src.IndexOf(">") - 1);
                Uri uri;
                if (Uri.TryCreate(imgUrl, UriKind.Absolute, out uri) && uri.Host != SettingsFactory.CurrentSettings.HttpServerIP)
                {
                    imgUrl = uri.AbsoluteUri.Replace(uri.Host, SettingsFactory.CurrentSettings.HttpServerIP);
                }
                string newStr = string.Format("<img src=\"{0}\"></img>", imgUrl);
                htmlmsg = htmlmsg.Replace(src, newStr);
                return ConvertHtmlPicMsg(htmlmsg);
            }
            else
            {
                return htmlmsg;
            }
        }
    }
}
