/*
 * Converts chat message text for display. Two public converters replace bracketed face codes found
 * in GardaViaNewFaceDictionary.DicFace1 with HTML img markup or XAML Image markup.
 * GetGardaViaStringFromGardaViaMsg builds a one-line preview: withdraw notices are composed from
 * names and GardaViaMsgTypeHelper. Other messages go through the private overload, which maps the
 * type code to text or a fixed bracketed label, and group messages from others are then prefixed
 * with the sender name.
 */
using System;
using DrariBex.Core.GardaVia;
using DrariBex.CustomizationReourses;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using DrariBex.Common;

namespace DrariBex.Core
{
    public static class HtmlToStringHelper
    {
        /// <summary>
        /// 转表情
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static string ConvertGardaViaFaceToHtml(string msg)
        {
            // The lookbehind skips a code that directly follows alt=' (both alternatives are the
            // same text); bracketed words not in the list never match.
            string pattern = @"(?<!(alt='|alt='))(\[微笑\]|\[撇嘴\]|\[色\]|\[发呆\]|\[得意\]|\[流泪\]|\[害羞\]|\[闭嘴\]|\[睡\]|\[大哭\]|\[尴尬\]|\[发怒\]|\[调皮\]|\[呲牙\]|\[惊讶\]|\[难过\]|\[酷\]|\[冷汗\]|\[抓狂\]|\[吐\]|\[偷笑\]|\[愉快\]|\[白眼\]|\[傲慢\]|\[饿\]|\[困\]|\[惊恐\]|\[流汗\]|\[憨笑\]|\[大兵\]|\[奋斗\]|\[咒骂\]|\[疑问\]|\[安静\]|\[晕\]|\[疯了\]|\[衰\]|\[骷髅\]|\[敲头\]|\[再见\]|\[擦汗\]|\[抠鼻\]|\[鼓掌\]|\[糗大了\]|\[坏笑\]|\[左哼哼\]|\[右哼哼\]|\[哈欠\]|\[鄙视\]|\[委屈\]|\[快哭了\]|\[奸笑\]|\[亲亲\]|\[吓\]|\[可怜\]|\[菜刀\]|\[西瓜\]|\[啤酒\]|\[篮球\]|\[乒乓球\]|\[咖啡\]|\[饭\]|\[猪\]|\[鲜花\]|\[枯萎\]|\[爱心\]|\[心碎\]|\[蛋糕\]|\[闪电\]|\[地雷\]|\[刀\]|\[足球\]|\[瓢虫\]|\[便便\]|\[月亮\]|\[太阳\]|\[礼物\]|\[抱抱\]|\[强\]|\[弱\]|\[握手\]|\[胜利\]|\[抱拳\]|\[勾引\]|\[握拳\]|\[差劲\]|\[爱你\]|\[NO\]|\[YES\])";

            if (!Regex.IsMatch(msg, pattern))
            {
                return msg;
            }
            foreach (Match item in Regex.Matches(msg, pattern))
            {
                string uri = null;
                if (GardaViaNewFaceDictionary.DicFace1.TryGetValue(item.Value, out uri))
                {
                    // The image is wrapped in a closing and an opening font tag so it sits between
                    // font runs; Replace swaps every occurrence, so a repeated code is handled by
                    // its first match and later matches find nothing left to replace.
                    string face = string.Format("</font><img src=\"{0}\"></img><font>", new Uri(uri, UriKind.RelativeOrAbsolute).ToString());
                    msg = msg.Replace(item.Value, face);
                }
            }
            return msg;
        }

        public static string ConvertGardaViaFaceToXaml(string msg)
        {

            // Same code list as the HTML version except the last entry is [OK] instead of [YES].
            string pattern = @"(?<!(alt='|alt='))(\[微笑\]|\[撇嘴\]|\[色\]|\[发呆\]|\[得意\]|\[流泪\]|\[害羞\]|\[闭嘴\]|\[睡\]|\[大哭\]|\[尴尬\]|\[发怒\]|\[调皮\]|\[呲牙\]|\[惊讶\]|\[难过\]|\[酷\]|\[冷汗\]|\[抓狂\]|\[吐\]|\[偷笑\]|\[愉快\]|\[白眼\]|\[傲慢\]|\[饿\]|\[困\]|\[惊恐\]|\[流汗\]|\[憨笑\]|\[大兵\]|\[奋斗\]|\[咒骂\]|\[疑问\]|\[安静\]|\[晕\]|\[疯了\]|\[衰\]|\[骷髅\]|\[敲头\]|\[再见\]|\[擦汗\]|\[抠鼻\]|\[鼓掌\]|\[糗大了\]|\[坏笑\]|\[左哼哼\]|\[右哼哼\]|\[哈欠\]|\[鄙视\]|\[委屈\]|\[快哭了\]|\[奸笑\]|\[亲亲\]|\[吓\]|\[可怜\]|\[菜刀\]|\[西瓜\]|\[啤酒\]|\[篮球\]|\[乒乓球\]|\[咖啡\]|\[饭\]|\[猪\]|\[鲜花\]|\[枯萎\]|\[爱心\]|\[心碎\]|\[蛋糕\]|\[闪电\]|\[地雷\]|\[刀\]|\[足球\]|\[瓢虫\]|\[便便\]|\[月亮\]|\[太阳\]|\[礼物\]|\[抱抱\]|\[强\]|\[弱\]|\[握手\]|\[胜利\]|\[抱拳\]|\[勾引\]|\[握拳\]|\[差劲\]|\[爱你\]|\[NO\]|\[OK\])";

            if (!Regex.IsMatch(msg, pattern))
            {
                return msg;
            }
            foreach (Match item in Regex.Matches(msg, pattern))
            {
                string uri = null;
                if (GardaViaNewFaceDictionary.DicFace1.TryGetValue(item.Value, out uri))
                {
                    // Uses the dictionary value unchanged and fixes the image at 28 by 28, closing
                    // and reopening the surrounding Run.
                    string face = string.Format("</Run><Image Source=\"{0}\" Width=\"28\" Height=\"28\" ></Image><Run>", uri);
                    msg = msg.Replace(item.Value, face);
                }
            }
            return msg;
        }

        private static string GetGardaViaStringFromGardaViaMsg(string strType, string strMsg, string extraMsg, string fileName)
        {
            string strRet = null;
            // For these two types the preview text comes from extraMsg instead of strMsg.
            if (strType == "groupForbidden" || strType == "cancelGroupForbidden")
            {
                strMsg = extraMsg;
            }
            if (strType == "0" || GardaViaMsgTypeHelper.IsNotice(strType))
            {

                // Blank text yields null, not an empty string; the public overload then returns
                // null, or just "name : " when the group prefix is added.
                if (string.IsNullOrWhiteSpace(strMsg))
                {
                    return null;
                }

                //去掉emoji
                Regex rxEmoji = new Regex("\uD83C[\uDF00-\uDFFF]|\uD83D[\uDC00-\uDE4F]");

                MatchCollection matches1 = rxEmoji.Matches(strMsg);
                if (matches1 != null && matches1.Count > 0)
                {
                    foreach (Match m in matches1)
                    {
                        strMsg = strMsg.Replace(m.Value, "[表情]");
                    }
                }

                // When any [em: code is present, every DicFace1Tip key found is replaced by its
                // value in brackets and HTML entities are left as they are; otherwise the five
                // entities are decoded instead.
                if (strMsg.Contains("[em:"))
                {
                    foreach (KeyValuePair<string, string> item in GardaViaNewFaceDictionary.DicFace1Tip)
                    {
                        if (strMsg.Contains(item.Key))
                        {
                            strMsg = strMsg.Replace(item.Key, "[" + item.Value + "]");
                        }
                    }
                    strRet = strMsg;
                }
                else
                {
                    strRet = strMsg.Replace("&quot;", "\"").Replace("&amp;", "&")
                        .Replace("&lt;", "<").Replace("&gt;", ">").Replace("&nbsp;", " ");
                }
            }
            else if (strType == "9" || strType == "103")
            {
                strRet = "[消息撤回]";
            }
            else if (strType == "10")
            {
                strRet = "[窗口抖动]";
            }
            else if (strType == "1")
            {
                strRet = "[图片]";
            }
            else if (strType == "2")
            {
                strRet = "[语音]";
            }
            else if (GardaViaMsgTypeHelper.IsFile(strType))
            {
                strRet = "[文件]";
                if (!string.IsNullOrEmpty(fileName) && fileName.ToLower().EndsWith(".mp4"))
                {
                    strRet = "[视频]";
                }
            }
            else if (strType == "5")
            {
                strRet = "[视频]";
            }
            else if (strType == "102")
            {
                strRet = "[分享链接]";
            }
            else if (strType == "mergeForward")
            {
                strRet = "[聊天记录]";
            }
            else
            {
                // Unrecognised types give an empty preview.
                strRet = "";
            }
            return strRet;
        }

        public static string GetGardaViaStringFromGardaViaMsg(string strType, string strMsg, string extraMsg, string fileName, bool isGroup, string senderName, bool isSend, string msgType = "", string groupId = "", string managerName = "")
        {
            string strRet = "";
            // Manager withdraw is checked first, so type "103" always lands here and the next
            // branch is reached only by type "9" or the withdrawInfo msgType.
            if (strType == WithdrawInfo.ManagerWithdrawInfo || strType == "103" || msgType == GardaViaSysType.ManagerWithdraw)
            {
                //管理员撤回
                strRet = managerName + GardaViaMsgTypeHelper.GetWithdrwaMsg(groupId);
            }
            else if (msgType == WithdrawInfo.withdrawInfo || strType == "9" || strType == "103")
            {
                //撤回消息
                if (isSend)
                {
                    // Own withdrawals use a fixed second-person prefix instead of senderName; both
                    // calls pass an empty groupId.
                    strRet = "您" + GardaViaMsgTypeHelper.GetWithdrwaMsg("");
                }
                else
                { 
                    strRet = senderName + GardaViaMsgTypeHelper.GetWithdrwaMsg("");
                }
            }
            else
            {
                strRet = GetGardaViaStringFromGardaViaMsg(strType, strMsg, extraMsg, fileName);
                try
                {
                    if (strRet != null)
                    {
                        // Only CRLF pairs become spaces; a lone "\n" or "\r" is kept.
                        strRet = strRet.Replace("\r\n", " ");
                    }
                }
                catch
                {
                }
                // Example: type "1" received in a group from sender "S" gives "S : [图片]". Sent
                // items, private chats, blank sender names and the two forbidden types get no
                // prefix. The single & evaluates both sides but gives the same result as && here.
                if (!isSend & isGroup && !string.IsNullOrWhiteSpace(senderName) && strType != "groupForbidden" && strType != "cancelGroupForbidden")
                {
                    strRet = senderName + " : " + strRet;
                }
            }
            return strRet;
        }
    }
}
