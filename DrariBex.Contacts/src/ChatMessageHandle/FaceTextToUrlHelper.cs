/*
 * Converts an already escaped chat text into display HTML. Convert scans the text with one regular
 * expression for face codes, web addresses and @ mentions. It replaces each match it can resolve
 * with HTML from HtmlTextHelper, and passes the plain text between matches through TextToHtml for
 * keyword highlighting and line breaks. The GetFaceUrl overloads only prepare the member names,
 * the signed-in user's name and the keyword for Convert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using DrariBex.Common;
using DrariBex.Core.GardaVia;
using DrariBex.Core.Node;
using WebChartLibrary.Template;

[assembly: InternalsVisibleTo("DrariBex.Tests")]

namespace DrariBex.Contacts.ChatMessageHandle
{
    /// <summary>
    /// 把文字消息（思页草格式：已转义的文字、"[微笑]"这样的表情代码、@某人）转成聊天窗口显示的html
    /// </summary>
    public static class FaceTextToUrlHelper
    {
        private static readonly Regex tokenRegex = new Regex(@"(\[[^\[\]\r\n]{1,8}\])|((?:https?://|www\.)[^\s<>""]+?)(?=&nbsp;|&lt;|&gt;|\s|$)|(@[^\s@<>&]+)");

        /// <summary>
        /// 表情图片的显示大小
        /// </summary>
        private const string FaceSize = "24";

        public static void GetFaceUrl(string msg, string uuid, out string htmlContent)
        {
            htmlContent = Convert(msg, uuid, null, null, null);
        }

        public static void GetFaceUrl(string msg, string uuid, List<NodeBase> users, out string htmlContent)
        {
            GetFaceUrl(msg, uuid, users, null, out htmlContent);
        }

        /// <param name="msg">消息文字</param>
        /// <param name="uuid">消息uuid（链接点击时回传）</param>
        /// <param name="users">群成员，用于标出@某人；为空时不标</param>
        /// <param name="keyText">搜索的关键字，标出高亮；为空时不标</param>
        /// <param name="htmlContent">显示的html</param>
        public static void GetFaceUrl(string msg, string uuid, List<NodeBase> users, string keyText, out string htmlContent)
        {
            List<string> names = users?.Where(p => p != null && !string.IsNullOrEmpty(p.Name)).Select(p => p.Name).ToList();
            // The signed-in user's name is looked up only when members are given, since without
            // them no mention is marked.
            string selfName = users == null ? null : GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo?.userName;
            htmlContent = Convert(msg, uuid, names, selfName, keyText);
        }

        /// <summary>
        /// 逐段转换：表情代码→表情图片，网址→可点击的链接，@群成员→@标记，换行→br，其余文字照原样（已转义）
        /// </summary>
        internal static string Convert(string msg, string uuid, ICollection<string> userNames, string selfName, string keyText)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            int index = 0;
            foreach (Match m in tokenRegex.Matches(msg))
            {
                string html = null;
                if (m.Groups[1].Success)
                {
                    string path;
                    if (GardaViaNewFaceDictionary.DicFace1.TryGetValue(m.Value, out path))
                    {
                        html = HtmlTextHelper.GetContentForFace(new Uri(path, UriKind.RelativeOrAbsolute).ToString(), FaceSize, FaceSize);
                    }
                }
                else if (m.Groups[2].Success)
                {
                    html = HtmlTextHelper.GetContentForUrl(WebUtility.HtmlDecode(m.Value), uuid);
                }
                else if (userNames != null)
                {
                    string name = WebUtility.HtmlDecode(m.Value.Substring(1));
                    if (!string.IsNullOrEmpty(selfName) && name == selfName)
                    {
                        html = HtmlTextHelper.GetContentForAltSelf("@" + name);
                    }
                    else if (userNames.Contains(name))
                    {
                        html = HtmlTextHelper.GetContentForAltName("@" + name);
                    }
                }
                // A match that resolves to nothing, such as a bracket code missing from DicFace1
                // or an @ name not among the members, stays as text: index does not move, so the
                // match is carried in the next plain segment. For "a[x]b" with [x] unknown, the
                // whole string goes through TextToHtml at the end.
                if (html != null)
                {
                    sb.Append(TextToHtml(msg.Substring(index, m.Index - index), keyText));
                    sb.Append(html);
                    index = m.Index + m.Length;
                }
            }
            sb.Append(TextToHtml(msg.Substring(index), keyText));
            return sb.ToString();
        }

        private static string TextToHtml(string text, string keyText)
        {
            if (!string.IsNullOrEmpty(keyText))
            {
                // The keyword is escaped the same way as the message text, and each space in it
                // may match a space or &nbsp;. Whole entities are matched as a second alternative
                // and kept as they are, so searching for nbsp does not highlight inside &nbsp;.
                string keyPattern = Regex.Escape(keyText.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;")).Replace("\\ ", "(?: |&nbsp;)");
                text = Regex.Replace(text, "(" + keyPattern + ")|&#?\\w+;", m => m.Groups[1].Success ? "<span style=\"background-color:#FFFF00\">" + m.Value + "</span>" : m.Value);
            }
            return text.Replace("\r\n", "<br/>").Replace("\n", "<br/>");
        }
    }
}
