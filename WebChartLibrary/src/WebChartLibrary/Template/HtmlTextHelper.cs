/*
 * Builds the HTML fragments a chat page shows for each message: bubbles for received and own
 * messages, and content for images, voice clips, links, file panels, notices and time labels. It
 * also holds the text and image helpers those fragments share. Callers put a content fragment from
 * the Action-block methods into a bubble from the content-block methods; content goes in as HTML,
 * while names, titles and types are HTML-encoded here. Clickable parts call jsobject.notify or
 * imageRightClick with an id made of the message uuid plus a suffix such as _Image, _Menu or
 * _downloadfile, and the receiving side must split ids the same way. The only state changed after
 * start-up is the save-to-skydrive flag, set through Init and read whenever a "more" menu is
 * built.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace WebChartLibrary.Template
{
    /// <summary>
    /// All members are static and each builder returns a new string. Apart from the paths set once
    /// by the static constructor, the only shared value is the flag written by Init.
    /// </summary>
    public static class HtmlTextHelper
    {
        public static string msgLoadingIcon = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
        /// <summary>
        /// The failure icon: Msg_State_TimeOut shows it with a click handler, and
        /// GetContentForFailedNotice shows it without one.
        /// </summary>
        public static string msgLoadTimeOutIcon = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";

        /// <summary>
        /// The plain 语音 pair is for received clips and the 语音发送 pair for the user's own. The .png
        /// files serve the still builders and the .gif files serve GetContentForSoundPlay.
        /// </summary>
        public static string soundIcon = System.Windows.Forms.Application.StartupPath + "\\Images\\语音.png";//对方的图标
        public static string soundPlayIcon = System.Windows.Forms.Application.StartupPath + "\\Images\\语音.gif";
        public static string soundSendIcon = System.Windows.Forms.Application.StartupPath + "\\Images\\语音发送.png";//自己的图标
        public static string soundSendPlayIcon = System.Windows.Forms.Application.StartupPath + "\\Images\\语音发送.gif";

        //加载头像的时候灰色头像
        public static string loadingImage = System.Windows.Forms.Application.StartupPath + "\\Images\\loading.png";

        /// <summary>
        /// These three start empty and are filled by the static constructor, which runs after the
        /// field initializers and before any member of the type is used.
        /// </summary>
        public static string HtmlTemplatePath = "";
        public static string ExportHtmlTemplatePath = "";
        public static string CssStylePath = "";
        /// <summary>
        /// 导出聊天记录时内嵌的样式表：与聊天窗口同一份
        /// </summary>
        public static string ExporrtCssStylePath = "";

        /// <summary>
        /// 导出的聊天记录页面里的脚本：导出页没有宿主对象，页面上的回调都不做事
        /// </summary>
        public static string JavaScriptString = "<script type=\"text/javascript\">var jsobject={notify:function(){}};function imageRightClick(){return false;}function imageRightClickNoShowMenu(){return false;}function clearSelect(){}function toggle(){}function toggle1(){}</script>";

        /// <summary>
        /// Starts false. GetMoreActionDiv reads it each time it builds a menu, so the value at
        /// build time decides the markup.
        /// </summary>
        static bool IsShowSaveToSkyAction = false;

        /// <summary>
        /// Runs once before the class is first used and points both templates and the style sheet
        /// at the Template folder under the startup path. The export style sheet is given the same
        /// path.
        /// </summary>
        static HtmlTextHelper()
        {
            IsShowSaveToSkyAction = false;
            HtmlTemplatePath = System.Windows.Forms.Application.StartupPath + "\\Template\\webcharttemplate.html";
            ExportHtmlTemplatePath = System.Windows.Forms.Application.StartupPath + "\\Template\\exportwebcharttemplate.html";
            CssStylePath = System.Windows.Forms.Application.StartupPath + "\\Template\\WebChartStyles.css";
            ExporrtCssStylePath = CssStylePath;
        }

        /// <summary>
        /// Sets the flag that GetMoreActionDiv reads. Menus already built keep their markup, so
        /// call this before file messages are rendered.
        /// </summary>
        public static void Init(bool isShowSaveToSkyAction)
        {
            IsShowSaveToSkyAction = isShowSaveToSkyAction;
        }

        #region 内容块

        /// <summary>
        /// Builds the bubble for someone else's message: avatar, name title, content and a
        /// load-state slot. The name and avatar path are HTML-encoded, but content and loadState go
        /// in as given. The uuid becomes the ids of the block ({uuid}), the content
        /// ({uuid}_Content) and the state slot ({uuid}_LoadState), so later updates can find them.
        /// </summary>
        public static string GetReceivedDiv(string userText, string userHeader, string content, string uuid, string loadState, bool isgroup)
        {
            StringBuilder sbReceivedDiv = new StringBuilder();
            // The two branches differ only in the pointer cursor on the avatar and in how the
            // contentType attribute is spelled. HTML reads attribute names case-insensitively, so
            // the spelling has no effect.
            if (isgroup)
            {
                // The avatar right-click passes {uuid}_Header_ followed by the name. The name is
                // JS-escaped and then HTML-encoded, so quotes in it cannot end the script string.
                sbReceivedDiv.AppendFormat("<div class=\"chat_content_group\" id=\"{2}\"><img class=\"chat_content_avatar\" src=\"{0}\" width=\"40px\" height=\"40px\" oncontextmenu=\"imageRightClick('{2}_Header_{7}')\" style=\"cursor:pointer\"/><div><div class=\"chat_user_title\">{6}</div><div class=\"chat_content_border\" ><div id=\"{3}\" contentType=\"msg\">{1}</div><div class=\"arrow_buddy\"></div><div class=\"arrowChild_buddy\"></div><div class=\"arrowChild_buddy1\"></div></div><div  class=\"chart_load_state\" id=\"{4}\">{5}</div></div></div><div class=\"clear\"></div><a id=\"ok\"></a>",
                   HtmlText(userHeader), content, uuid, uuid + "_Content", uuid + "_LoadState", loadState, HtmlText(userText), JsAttributeText(userText));
            }
            else
            {
                sbReceivedDiv.AppendFormat("<div class=\"chat_content_group\" id=\"{2}\"><img class=\"chat_content_avatar\" src=\"{0}\" width=\"40px\" height=\"40px\" oncontextmenu=\"imageRightClick('{2}_Header_{7}')\"/><div><div class=\"chat_user_title\">{6}</div><div class=\"chat_content_border\" ><div id=\"{3}\" contenttype=\"msg\">{1}</div><div class=\"arrow_buddy\"></div><div class=\"arrowChild_buddy\"></div><div class=\"arrowChild_buddy1\"></div></div><div  class=\"chart_load_state\" id=\"{4}\">{5}</div></div></div><div class=\"clear\"></div><a id=\"ok\"></a>",
                    HtmlText(userHeader), content, uuid, uuid + "_Content", uuid + "_LoadState", loadState, HtmlText(userText), JsAttributeText(userText));
            }
            // Doubles every backslash in the finished block, including those in content and in the
            // escaped name. A content string holding C:\a comes out as C:\\a, so whatever consumes
            // the result sees each backslash twice.
            sbReceivedDiv.Replace("\\", "\\\\");
            return sbReceivedDiv.ToString();
        }

        /// <summary>
        /// Bubble for the user's own message, using the mirrored _self classes, with the state slot
        /// placed before the bubble. Unlike the received bubbles, the avatar path is not
        /// HTML-encoded, and right-clicking it only suppresses the menu.
        /// </summary>
        public static string GetSendedDiv(string userHeader, string content, string uuid, string loadState)
        {
            StringBuilder sbSendDiv = new StringBuilder();
            sbSendDiv.AppendFormat("<div class=\"chat_content_group_self\" id=\"{2}\"><img class=\"chat_content_avatar_self\" src=\"{0}\" width=\"40px\" height=\"40px\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div class=\"chart_load_state\" id=\"{4}\">{5}</div><div class=\"chat_content_border_self\"><div id=\"{3}\" contentType=\"msg\">{1}</div><div class=\"arrow_self\"></div><div class=\"arrowChild_self\"></div><div class=\"arrowChild_self1\"></div></div></div><div class=\"clear\"></div><a id=\"ok\"></a>",
                userHeader, content, uuid, uuid + "_Content", uuid + "_LoadState", loadState);
            // The same backslash doubling as GetReceivedDiv, applied to the whole block.
            sbSendDiv.Replace("\\", "\\\\");
            return sbSendDiv.ToString();
        }

        /// <summary>
        /// 聊天窗口中发送的消息块：多选框、右键菜单（{uuid}_Menu）、群消息未读人数（点击查看未读成员，{uuid}_WhoMissed）
        /// </summary>
        public static string MyGetSendedDiv(string userHeader, string content, string uuid, string loadState, string type, string unreadCount)
        {
            StringBuilder sbSendDiv = new StringBuilder();
            // {6} is the HTML-encoded type. {7} comes from GetUnreadCountText, so "2" shows 2人未读.
            // {8} is an extra click attribute from GetContentClick, added only for PacketForward.
            // The count div has id {uuid}_UnreadCount, so its text can be replaced without
            // rebuilding the bubble.
            sbSendDiv.AppendFormat("<div class=\"chat_content_group_self\" id=\"{2}\" msgtype=\"{6}\"><input type=\"checkbox\" class=\"chat_check\" value=\"{2}\" style=\"display:none\"/><img class=\"chat_content_avatar_self\" src=\"{0}\" width=\"40px\" height=\"40px\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div class=\"chart_load_state\" id=\"{4}\">{5}</div><div class=\"chat_content_border_self\" oncontextmenu=\"imageRightClick('{2}_Menu')\"{8}><div id=\"{3}\" contentType=\"msg\">{1}</div><div class=\"arrow_self\"></div><div class=\"arrowChild_self\"></div><div class=\"arrowChild_self1\"></div></div><div class=\"chart_unread_count\" id=\"{2}_UnreadCount\" onclick=\"jsobject.notify('{2}_WhoMissed')\" style=\"cursor:pointer\">{7}</div></div><div class=\"clear\"></div><a id=\"ok\"></a>",
                userHeader, content, uuid, uuid + "_Content", uuid + "_LoadState", loadState, HtmlText(type), GetUnreadCountText(unreadCount), GetContentClick(uuid, type));
            // Backslashes are doubled after formatting, so the unread text and click attribute are
            // doubled too, though they normally hold none.
            sbSendDiv.Replace("\\", "\\\\");
            return sbSendDiv.ToString();
        }

        /// <summary>
        /// 聊天窗口中收到的消息块：多选框、右键菜单（{uuid}_Menu）、点击头像与他聊天（{uuid}_CharWith）、右键头像（{uuid}_Header_名字）
        /// </summary>
        public static string MyGetReceivedDiv(string userText, string userHeader, string content, string uuid, string loadState, string type)
        {
            StringBuilder sbReceivedDiv = new StringBuilder();
            // The avatar path, name and type are HTML-encoded. The name is also JS-escaped for the
            // imageRightClick argument. {9} adds a bubble click only for PacketForward messages,
            // and the bubble keeps the same {uuid}_Menu right-click as the sent version.
            sbReceivedDiv.AppendFormat("<div class=\"chat_content_group\" id=\"{2}\" msgtype=\"{8}\"><input type=\"checkbox\" class=\"chat_check\" value=\"{2}\" style=\"display:none\"/><img class=\"chat_content_avatar\" src=\"{0}\" width=\"40px\" height=\"40px\" onclick=\"jsobject.notify('{2}_CharWith')\" oncontextmenu=\"imageRightClick('{2}_Header_{7}')\" style=\"cursor:pointer\"/><div><div class=\"chat_user_title\">{6}</div><div class=\"chat_content_border\" oncontextmenu=\"imageRightClick('{2}_Menu')\"{9}><div id=\"{3}\" contentType=\"msg\">{1}</div><div class=\"arrow_buddy\"></div><div class=\"arrowChild_buddy\"></div><div class=\"arrowChild_buddy1\"></div></div><div  class=\"chart_load_state\" id=\"{4}\">{5}</div></div></div><div class=\"clear\"></div><a id=\"ok\"></a>",
                HtmlText(userHeader), content, uuid, uuid + "_Content", uuid + "_LoadState", loadState, HtmlText(userText), JsAttributeText(userText), HtmlText(type), GetContentClick(uuid, type));
            sbReceivedDiv.Replace("\\", "\\\\");
            return sbReceivedDiv.ToString();
        }

        /// <summary>
        /// 合并转发记录里的一条消息：发送者、发送时间与内容
        /// </summary>
        public static string GetPacketForwardDiv(string userText, string userHeader, string content, string uuid, string loadState, string type, string dateTime)
        {
            StringBuilder sbForwardDiv = new StringBuilder();
            // The title line shows the encoded sender name, two non-breaking spaces and the
            // encoded dateTime. There is no checkbox or bubble menu here, and the avatar
            // right-click only suppresses the menu. A nested packet forward still gets its
            // {uuid}_Click handler through GetContentClick.
            sbForwardDiv.AppendFormat("<div class=\"chat_content_group\" id=\"{2}\" msgtype=\"{7}\"><img class=\"chat_content_avatar\" src=\"{0}\" width=\"40px\" height=\"40px\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div><div class=\"chat_user_title\">{6}&nbsp;&nbsp;{8}</div><div class=\"chat_content_border\"{9}><div id=\"{3}\" contentType=\"msg\">{1}</div><div class=\"arrow_buddy\"></div><div class=\"arrowChild_buddy\"></div><div class=\"arrowChild_buddy1\"></div></div><div  class=\"chart_load_state\" id=\"{4}\">{5}</div></div></div><div class=\"clear\"></div><a id=\"ok\"></a>",
                HtmlText(userHeader), content, uuid, uuid + "_Content", uuid + "_LoadState", loadState, HtmlText(userText), HtmlText(type), HtmlText(dateTime), GetContentClick(uuid, type));
            sbForwardDiv.Replace("\\", "\\\\");
            return sbForwardDiv.ToString();
        }

        /// <summary>
        /// 搜索结果中发送的消息块，带“查看前后消息”（{uuid}_BeforeAfter）
        /// </summary>
        public static string GetBeforeAfterSendedDiv(string userHeader, string content, string uuid, string loadState, bool isSend)
        {
            // Appends the link after GetSendedDiv has doubled its backslashes, so the link itself
            // is not doubled.
            return GetSendedDiv(userHeader, content, uuid, loadState) + GetBeforeAfterLink(uuid, isSend);
        }

        /// <summary>
        /// 搜索结果中收到的消息块，带“查看前后消息”（{uuid}_BeforeAfter）
        /// </summary>
        public static string GetBeforeAfterReceivedDiv(string userText, string userHeader, string content, string uuid, string loadState, bool isgroup, bool isSend)
        {
            // isgroup only affects the bubble, and isSend only affects the link's class.
            return GetReceivedDiv(userText, userHeader, content, uuid, loadState, isgroup) + GetBeforeAfterLink(uuid, isSend);
        }

        private static string GetBeforeAfterLink(string uuid, bool isSend)
        {
            // The class is before_after_self for sent messages and before_after otherwise.
            // Clicking sends {uuid}_BeforeAfter.
            return string.Format("<div class=\"{1}\" onclick=\"jsobject.notify('{0}_BeforeAfter')\" style=\"cursor:pointer\">查看前后消息</div><div class=\"clear\"></div>", uuid, isSend ? "before_after_self" : "before_after");
        }

        /// <summary>
        /// 自身不带点击的内容（合并转发）点气泡打开：{uuid}_Click
        /// </summary>
        private static string GetContentClick(string uuid, string type)
        {
            // The returned attribute string begins with a space so it can follow another attribute
            // directly. Any type other than exactly PacketForward, including null and other
            // casing, gives an empty string and leaves the tag unchanged.
            return type == "PacketForward" ? string.Format(" onclick=\"jsobject.notify('{0}_Click')\" style=\"cursor:pointer\"", uuid) : "";
        }

        /// <summary>
        /// 群消息未读人数的显示文字：大于0为“N人未读”，0为“全部已读”，不是数字不显示
        /// </summary>
        internal static string GetUnreadCountText(string unreadCount)
        {
            int count;
            // TryParse fails on null, empty or non-numeric text, so "" is returned and the count
            // div shows nothing. "3" gives 3人未读, while "0" or any negative number gives 全部已读.
            if (!int.TryParse(unreadCount, out count))
            {
                return "";
            }
            return count > 0 ? count + "人未读" : "全部已读";
        }

        #endregion

        #region Action块

        /// <summary>
        /// Image content at the given size; width and height are written as pixel numbers. The
        /// element keeps the same id {uuid}_Image, click handler and {uuid}_RightImage right-click
        /// whether the real picture or the placeholder is shown.
        /// </summary>
        public static string GetContentForImage(string imagePath, string width, string height, string uuid)
        {
            StringBuilder sbContentHtml = new StringBuilder();
            // IsNullOrWhiteSpace is tested first, so File.Exists is only asked about non-blank
            // paths. A blank or missing file shows the grey loading image instead.
            if (System.String.IsNullOrWhiteSpace(imagePath) || !File.Exists(imagePath))
            {
                imagePath = new Uri(loadingImage).ToString();
                sbContentHtml.AppendFormat("<img class=\"chat_content_image\" style=\"cursor:pointer\" src=\"{0}\"  oncontextmenu=\"imageRightClick('{3}_RightImage')\"width=\"{1}px\" height=\"{2}px\" onclick=\"jsobject.notify('{3}_Image')\" id=\"{3}_Image\"/>", imagePath.ToString(), width, height, uuid);
            }
            else
            {
                imagePath = new Uri(imagePath).ToString();
                sbContentHtml.AppendFormat("<img class=\"chat_content_image\" style=\"cursor:pointer\" src=\"{0}\"  oncontextmenu=\"imageRightClick('{3}_RightImage')\"width=\"{1}px\" height=\"{2}px\" onclick=\"jsobject.notify('{3}_Image')\" id=\"{3}_Image\"/>", imagePath.ToString(), width, height, uuid);
            }
            return sbContentHtml.ToString();
        }

        public static string GetContentForImageNoResize(string imagePath, string uuid)
        {
            // There is no existence check here. new Uri throws for a null, empty or relative path,
            // so callers must pass an absolute path. The chat_content_imagehis class applies no
            // width or height attributes.
            imagePath = new Uri(imagePath).ToString();
            StringBuilder sbContentHtml = new StringBuilder();
            sbContentHtml.AppendFormat("<img class=\"chat_content_imagehis\" style=\"cursor:pointer\" src=\"{0}\"  onclick=\"jsobject.notify('{1}')\" id=\"{1}\"/>", imagePath.ToString() , uuid + "_Image");
            return sbContentHtml.ToString();
        }

        public static string GetContentForFace(string imagePath, string width, string height)
        {
            StringBuilder sbContentHtmm = new StringBuilder();
            // The face path goes into src as given, with no Uri conversion. Right-click calls
            // clearSelect instead of opening a menu, and imagePath.ToString() throws on null.
            sbContentHtmm.AppendFormat("<img class=\"chat_content_image\" oncontextmenu=\"clearSelect()\" src=\"{0}\" width=\"{1}px\" height=\"{2}px\"/>", imagePath.ToString(), width, height);
            return sbContentHtmm.ToString();
        }

        public static string GetContentForUrl(string url, string uuid)
        {
            StringBuilder sbUrlHtml = new StringBuilder();
            // The URL is shown HTML-encoded and is also appended, JS-escaped, to the notify id as
            // {uuid}_Url_{url}. The id therefore carries the whole address after _Url_.
            sbUrlHtml.AppendFormat("<div class=\"chat_content_url\" onclick=\"jsobject.notify('{1}_Url_{2}')\" style=\"cursor:pointer\">{0}</div>", HtmlText(url), uuid, JsAttributeText(url));
            return sbUrlHtml.ToString();
        }

        /// <summary>
        /// Used in exported pages, which have no working notify, so it builds a real anchor instead
        /// of a click handler.
        /// </summary>
        public static string GetContentForUrlExport(string url)
        {
            StringBuilder sb=new StringBuilder();
            string hrefString = "";
            if(url.IndexOf("http://")==0 ||url.IndexOf("https://")==0)
            {
                hrefString = url;
            }
            else
            {
                hrefString = "http://" + url;
            }
            // Both the text and the href are HTML-encoded. The href sits in a single-quoted
            // attribute, and encoding turns ' into &#39;, so a quote cannot end the attribute.
            sb.AppendFormat("<a href='{1}'>{0}</a>", HtmlText(url), HtmlText(hrefString));
            return sb.ToString();
        }

        public static string GetContentForAltName(string name)
        {
            // The encoded name in its own div. This differs from GetContentForAltSelf only in the
            // CSS class.
            return string.Format("<div class=\"chat_content_altName\">{0}</div>", HtmlText(name));
        }

        public static string GetContentForAltSelf(string name)
        {
            return string.Format("<div class=\"chat_content_altSelf\">{0}</div>", HtmlText(name));
        }

        public static string Msg_State_Loading
        {
            get 
            {
                // The file URI is rebuilt on every read, from the startup-folder path.
                Uri uri = new Uri(msgLoadingIcon);
                return string.Format("<img  src=\"{0}\" width=\"20px\" height=\"20px\"/>", uri.ToString());
            }
        }

        public static string Msg_State_Loaded
        {
            // Loaded is empty so that writing it into a {uuid}_LoadState slot clears the spinner;
            // Sended and Readed are fixed snippets.
            get { return ""; }
        }

        public static string Msg_State_Sended
        {
            get { return "<span style=\"color:Blue\">送达</span>"; }   
        }

        public static string Msg_State_Readed
        {
            get { return "<span>已读</span>"; }
        }

        /// <summary>
        /// Builds the failure icon; its click sends the uuid plus a suffix chosen by the failure
        /// kind. For uuid m1: SendFailed and any unlisted kind give m1_Timeout, UploadFailed gives
        /// m1_UploadFileFail, DownloadFailed gives m1_downloadfile (the same id as the file panel's
        /// 下载 button), and DownloadImageFailed gives m1_Image_Timeout.
        /// </summary>
        public static string Msg_State_TimeOut(string uuid,MsgTimeOutType timeoutType)
        {
            switch(timeoutType)
            {
                case MsgTimeOutType.SendFailed:
                    uuid += "_Timeout";
                    break;
                case MsgTimeOutType.UploadFailed:
                    uuid += "_UploadFileFail";
                    break;
                case MsgTimeOutType.DownloadFailed:
                    uuid += "_downloadfile";
                    break;
                case MsgTimeOutType.DownloadImageFailed:
                    uuid += "_Image_Timeout";
                    break;
                default:
                    uuid += "_Timeout";
                    break;
            }
            Uri uri = new Uri(msgLoadTimeOutIcon);
            return string.Format("<img  src=\"{0}\" onclick=\"jsobject.notify('{1}')\" width=\"20px\" height=\"20px\"/>", uri.ToString(), uuid);
        }

        /// <summary>
        /// Voice placeholder with no id, length or click handler. Own clips put the icon after the
        /// empty length div and block its context menu; received clips put the icon first.
        /// </summary>
        public static string GetContentForSound(bool issend)
        {
            StringBuilder sbSound = new StringBuilder();
            if (issend)
            {
                Uri uri = new Uri(soundSendIcon);
                sbSound.AppendFormat("<div style=\"cursor:pointer\" class=\"sound\"><div class=\"soundContent\"></div><img  src=\"{0}\"  width=\"16px\" height=\"16px\" oncontextmenu=\"imageRightClickNoShowMenu()\"/></div>", uri.ToString());
            }
            else
            {
                Uri uri = new Uri(soundIcon);
                sbSound.AppendFormat("<div style=\"cursor:pointer\" class=\"sound\"><img  src=\"{0}\"  width=\"16px\" height=\"16px\"/><div class=\"soundContent\"></div></div>", uri.ToString());
            }

            return sbSound.ToString();
        }

        /// <summary>
        /// Clickable voice clip. The div's id and its notify id are both {uuid}_sound. The length
        /// is followed by a double-quote character, so "12" shows as 12". Own and received clips
        /// use the same layout rule as GetContentForSound.
        /// </summary>
        public static string GetContentForSoundRecved(string uuid, string lenght, bool issend)
        {
            StringBuilder sbSound = new StringBuilder();
            if (issend)
            {
                Uri uri = new Uri(soundSendIcon);
                sbSound.AppendFormat("<div style=\"cursor:pointer\" onclick=\"jsobject.notify('{1}')\" id=\"{1}\" class=\"sound\"><div class=\"soundContent\">{2}</div><img  src=\"{0}\"  width=\"16px\" height=\"16px\" oncontextmenu=\"imageRightClickNoShowMenu()\"/></div>",
                    uri.ToString(), uuid + "_sound", lenght + "\"");
            }
            else
            {
                Uri uri = new Uri(soundIcon);
                sbSound.AppendFormat("<div style=\"cursor:pointer\" onclick=\"jsobject.notify('{1}')\" id=\"{1}\" class=\"sound\"><img  src=\"{0}\"  width=\"16px\" height=\"16px\"/><div class=\"soundContent\">{2}</div></div>",
                    uri.ToString(), uuid + "_sound", lenght + "\"");
            }
            return sbSound.ToString();
        }

        /// <summary>
        /// Same markup and id as GetContentForSoundRecved but with the .gif icons. Swapping one
        /// block for the other under {uuid}_sound changes only the icon.
        /// </summary>
        public static string GetContentForSoundPlay(string uuid, string lenght, bool issend)
        {
            StringBuilder sbSound = new StringBuilder();
            if (issend)
            {
                Uri uri = new Uri(soundSendPlayIcon);
                sbSound.AppendFormat("<div style=\"cursor:pointer\" onclick=\"jsobject.notify('{1}')\" id=\"{1}\" class=\"sound\"><div class=\"soundContent\">{2}</div><img  src=\"{0}\"  width=\"16px\" height=\"16px\" oncontextmenu=\"imageRightClickNoShowMenu()\"/></div>",
                    uri.ToString(), uuid + "_sound", lenght + "\"");
            }
            else
            {
                Uri uri = new Uri(soundPlayIcon);
                sbSound.AppendFormat("<div style=\"cursor:pointer\" onclick=\"jsobject.notify('{1}')\" id=\"{1}\" class=\"sound\"><img  src=\"{0}\"  width=\"16px\" height=\"16px\"/><div class=\"soundContent\">{2}</div></div>",
                    uri.ToString(), uuid + "_sound", lenght + "\"");
            }
            return sbSound.ToString();
        }

        /// <summary>
        /// File panel for a sent or received file. fileUrl goes into the icon's src as given. The
        /// state decides the buttons: Uploading and DownloadFailed show 下载 ({uuid}_downloadfile);
        /// the two complete states show 打开, plus 打开文件夹 unless isDir, then the more menu; all other
        /// states show no buttons.
        /// </summary>
        public static string GetContentForFileLoad(string uuid, string fileUrl, string fileLenght, string fileName,bool isDir, FileState fileState)
        {
            string stateString = GetFileState(fileState);
            // The size text must parse as a long, or long.Parse throws before any markup is built.
            string fileSizeString = GetFileSize(long.Parse(fileLenght));
            // The shown name is shortened by GetString before it is encoded, so no entity is cut
            // in half. The full encoded name becomes the tooltip title.
            string fileNameString = HtmlText(GetString(fileName, 18, 8));
            fileName = HtmlText(fileName);
            string moreActionHtml = GetMoreActionDiv(uuid);
            StringBuilder returnString = new StringBuilder();
            if (fileState == FileState.Uploading)
            {
                returnString.AppendFormat("<div class=\"file_panel_sender1\" id=\"{0}_panel\"><img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div class=\"file_info_text\"><font class=\"filename\" title=\"{6}\">{2}</font><font class=\"filetip\">({3})</font><br id=\"fileBr\"/><font class=\"filetip\" >{4}</font></div><div class=\"file_option_text\"><font class=\"optionname\" onclick=\"jsobject.notify('{5}')\" style=\"cursor:pointer\">下载</font></div><div class=\"clear\"></div></div>",
                    uuid, fileUrl, fileNameString, fileSizeString, stateString, uuid + "_downloadfile", fileName);
            }
            else if (fileState == FileState.DownloadFailed)
            {
                returnString.AppendFormat("<div class=\"file_panel_sender1\" id=\"{0}_panel\"><img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div class=\"file_info_text\"><font class=\"filename\" title=\"{6}\">{2}</font><font class=\"filetip\">({3})</font><br id=\"fileBr\"/><font class=\"filetip\" >{4}</font></div><div class=\"file_option_text\"><font class=\"optionname\" onclick=\"jsobject.notify('{5}')\" style=\"cursor:pointer\">下载</font></div><div class=\"clear\"></div></div>",
                    uuid, fileUrl, fileNameString, fileSizeString, stateString, uuid + "_downloadfile", fileName);
            }
            else if (fileState == FileState.DownLoadComplate || fileState == FileState.UploadComplate)
            {
                // A directory gets only 打开, because there is no separate folder to open.
                if (isDir)
                {
                    returnString.AppendFormat("<div class=\"file_panel_sender1\" id=\"{0}_panel\"><img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div class=\"file_info_text\"><font class=\"filename\" title=\"{5}\">{2}</font><font class=\"filetip\">({3})</font><br id=\"fileBr\"/><font class=\"filetip\" >{4}</font></div><div class=\"file_option_text\"><font class=\"optionname\" onclick=\"jsobject.notify('{0}_opfile')\" style=\"cursor:pointer\">打开</font>" + moreActionHtml + "</div><div class=\"clear\"></div></div>",
                        uuid, fileUrl, fileNameString, fileSizeString, stateString, fileName);
                }
                else
                {
                    returnString.AppendFormat("<div class=\"file_panel_sender1\" id=\"{0}_panel\"><img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div class=\"file_info_text\"><font class=\"filename\" title=\"{5}\">{2}</font><font class=\"filetip\">({3})</font><br id=\"fileBr\"/><font class=\"filetip\" >{4}</font></div><div class=\"file_option_text\"><font class=\"optionname\" onclick=\"jsobject.notify('{0}_opfile')\" style=\"cursor:pointer\">打开</font>&nbsp;&nbsp;<font class=\"optionname\" onclick=\"jsobject.notify('{0}_opfolder')\" style=\"cursor:pointer\">打开文件夹</font>" + moreActionHtml + "</div><div class=\"clear\"></div></div>",
                        uuid, fileUrl, fileNameString, fileSizeString, stateString, fileName);
                }
            }
            else
            {
                // Covers Downloading, DealWith, None, 文件已被移除 and any other state: name, size and
                // state text with no buttons or ids beyond the panel's.
                returnString.AppendFormat("<div class=\"file_panel_sender1\" id=\"{0}_panel\"><img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div class=\"file_info_text\"><font class=\"filename\" title=\"{5}\">{2}</font><font class=\"filetip\">({3})</font><br id=\"fileBr\"/><font class=\"filetip\" >{4}</font></div><div class=\"clear\"></div></div>",
                    uuid, fileUrl, fileNameString, fileSizeString, stateString, fileName);
            }

            return returnString.ToString();
        }

        /// <summary>
        /// Older offline-file panel with the same parsing and shortening rules as
        /// GetContentForFileLoad. Several states add a progress bar whose inner div has id
        /// {uuid}_bar, so its width can be changed in place.
        /// </summary>
        public static string GetContentForOfflineFileLoad(string uuid, string fileUrl, string fileLenght, string fileName, bool isDirect, FileState fileState)
        { 
            string stateString = GetFileState(fileState);
            string fileSizeString = GetFileSize(long.Parse(fileLenght));
            string fileNameString = HtmlText(GetString(fileName, 18, 8));
            fileName = HtmlText(fileName);
            string moreActionHtml = GetMoreActionDiv(uuid);
            StringBuilder returnString = new StringBuilder();
            if (fileState == FileState.Uploading)
            {
                // While uploading, both a progress bar and a 下载 button with id {uuid}_downloadfile
                // are shown.
                returnString.AppendFormat("<div class=\"file_panel_sender1\" id=\"{0}_panel\"><img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div class=\"file_info_text\"><font class=\"filename\" title=\"{5}\">{2}</font><font class=\"filetip\">({3})</font><br id=\"fileBr\"/><font class=\"filetip\" >{4}</font></div><div class=\"clear\"></div><div class=\"progressbar\"><div class=\"bar\" id=\"{0}_bar\"></div></div><div class=\"file_option_text\"><font class=\"optionname\" id='{0}_downloadfile' onclick=\"jsobject.notify('{0}_downloadfile')\" style=\"cursor:pointer\">下载</font></div><div class=\"clear\"></div></div>",
                    uuid, fileUrl, fileNameString, fileSizeString, stateString, fileName);
            }
            else if (fileState == FileState.UploadComplate || fileState == FileState.DownLoadComplate)
            {
                // isDirect here plays the part that isDir plays in GetContentForFileLoad: true
                // drops the 打开文件夹 button.
                if (isDirect)
                {
                    returnString.AppendFormat("<div class=\"file_panel_sender1\" id=\"{0}_panel\"><img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div class=\"file_info_text\"><font class=\"filename\" title=\"{5}\">{2}</font><font class=\"filetip\">({3})</font><br id=\"fileBr\"/><font class=\"filetip\" >{4}</font></div><div class=\"file_option_text\"><font class=\"optionname\" onclick=\"jsobject.notify('{0}_opfile')\" style=\"cursor:pointer\">打开</font>" + moreActionHtml + "</div><div class=\"clear\"></div></div>",
                        uuid, fileUrl, fileNameString, fileSizeString, stateString, fileName);
                }
                else
                {
                    returnString.AppendFormat("<div class=\"file_panel_sender1\" id=\"{0}_panel\"><img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div class=\"file_info_text\"><font class=\"filename\" title=\"{5}\">{2}</font><font class=\"filetip\">({3})</font><br id=\"fileBr\"/><font class=\"filetip\" >{4}</font></div><div class=\"file_option_text\"><font class=\"optionname\" onclick=\"jsobject.notify('{0}_opfile')\" style=\"cursor:pointer\">打开</font>&nbsp;&nbsp;<font class=\"optionname\" onclick=\"jsobject.notify('{0}_opfolder')\" style=\"cursor:pointer\">打开文件夹</font>" + moreActionHtml + "</div><div class=\"clear\"></div></div>",
                        uuid, fileUrl, fileNameString, fileSizeString, stateString, fileName);
                }
            }
            else if (fileState == FileState.DownloadFailed)
            {
                returnString.AppendFormat("<div class=\"file_panel_sender1\" id=\"{0}_panel\"><img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div class=\"file_info_text\"><font class=\"filename\" title=\"{5}\">{2}</font><font class=\"filetip\">({3})</font><br id=\"fileBr\"/><font class=\"filetip\" >{4}</font></div><div class=\"clear\"></div><div class=\"progressbar\"><div class=\"bar\" id=\"{0}_bar\"></div></div><div class=\"file_option_text\"><font class=\"optionname\" id='{0}_downloadfile' onclick=\"jsobject.notify('{0}_downloadfile')\" style=\"cursor:pointer\">下载</font></div><div class=\"clear\"></div></div>",
                    uuid, fileUrl, fileNameString, fileSizeString, stateString, fileName);
            }
            else if (fileState == FileState.UploadCancel || fileState == FileState.UploadFailed)
            {
                // A cancelled or failed upload keeps the bar and the state text but offers no
                // button.
                returnString.AppendFormat("<div class=\"file_panel_sender1\" id=\"{0}_panel\"><img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div class=\"file_info_text\"><font class=\"filename\" title=\"{5}\">{2}</font><font class=\"filetip\">({3})</font><br id=\"fileBr\"/><font class=\"filetip\" >{4}</font></div><div class=\"clear\"></div><div class=\"progressbar\"><div class=\"bar\" id=\"{0}_bar\"></div></div><div class=\"clear\"></div></div>",
                     uuid, fileUrl, fileNameString, fileSizeString, stateString, fileName);
            }
            else
            {
                // Covers Downloading, DealWith, None, 文件已被移除 and any other state. Only this branch
                // gives the state text and button area the ids {uuid}_stateTip and {uuid}_option
                // and offers 取消, which sends {uuid}_cancel.
                returnString.AppendFormat("<div class=\"file_panel_sender1\" id=\"{0}_panel\"><img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div class=\"file_info_text\"><font class=\"filename\" title=\"{5}\">{2}</font><font class=\"filetip\">({3})</font><br id=\"fileBr\"/><font class=\"filetip\" id=\"{0}_stateTip\">{4}</font></div><div class=\"clear\"></div><div class=\"progressbar\"><div class=\"bar\" id=\"{0}_bar\"></div></div><div class=\"file_option_text\" id=\"{0}_option\"><font class=\"optionname\" onclick=\"jsobject.notify('{0}_cancel')\" style=\"cursor:pointer\">取消</font></div></div>",
                    uuid, fileUrl, fileNameString, fileSizeString, stateString, fileName);
            }
            return returnString.ToString();
        }

        /// <summary>
        /// 文件消息（离线、直传、网盘分享）：进行中显示进度与取消（网盘分享无取消），完成后打开，收到而未在本地的可下载，
        /// 离线与网盘文件在服务器上，才有“更多”（转存、转发）
        /// </summary>
        public static string GetContentForOfflineFileLoad(string uuid, string fileUrl, string fileLenght, string fileName, bool isDirect, FileState fileState, bool isSend, bool isOffline, bool isSkydrive)
        {
            string stateString = GetFileState(fileState);
            string fileSizeString = GetFileSize(long.Parse(fileLenght));
            string fileNameString = HtmlText(GetString(fileName, 18, 8));
            fileName = HtmlText(fileName);
            // Built once because the DownloadFailed case and the received None/UploadCancel case
            // share this button. It also carries the id {uuid}_downloadfile.
            string downloadHtml = string.Format("<font class=\"optionname\" id='{0}_downloadfile' onclick=\"jsobject.notify('{0}_downloadfile')\" style=\"cursor:pointer\">下载</font>", uuid);
            // Both stay empty unless a case below sets them. UploadFailed and 文件已被移除 match no
            // case, so they show only their state text, with no bar or button.
            string barHtml = "";
            string optionHtml = "";
            switch (fileState)
            {
                case FileState.Uploading:
                case FileState.Downloading:
                case FileState.DealWith:
                    // Every in-progress state gets the {uuid}_bar progress bar. Skydrive shares
                    // get no 取消 button.
                    barHtml = string.Format("<div class=\"progressbar\"><div class=\"bar\" id=\"{0}_bar\"></div></div>", uuid);
                    if (!isSkydrive)
                    {
                        optionHtml = string.Format("<font class=\"optionname\" onclick=\"jsobject.notify('{0}_cancel')\" style=\"cursor:pointer\">取消</font>", uuid);
                    }
                    break;
                case FileState.UploadComplate:
                case FileState.DownLoadComplate:
                    optionHtml = string.Format("<font class=\"optionname\" onclick=\"jsobject.notify('{0}_opfile')\" style=\"cursor:pointer\">打开</font>", uuid);
                    // For example, a received offline file that has finished downloading with
                    // isDirect false gets 打开, 打开文件夹 and the more menu. A direct transfer (isDirect
                    // true, isOffline false) gets only 打开.
                    if (!isDirect)
                    {
                        optionHtml += string.Format("&nbsp;&nbsp;<font class=\"optionname\" onclick=\"jsobject.notify('{0}_opfolder')\" style=\"cursor:pointer\">打开文件夹</font>", uuid);
                    }
                    if (isOffline || isSkydrive)
                    {
                        optionHtml += GetMoreActionDiv(uuid);
                    }
                    break;
                case FileState.DownloadFailed:
                    optionHtml = downloadHtml;
                    break;
                case FileState.None:
                case FileState.UploadCancel:
                    // On the receiving side, a file with no state or a cancelled send shows no
                    // state text and a 下载 button. On the sending side the state text stays (发送已取消!
                    // for UploadCancel) and no button is shown.
                    if (!isSend)
                    {
                        stateString = "";
                        optionHtml = downloadHtml;
                    }
                    break;
            }
            // Every state uses this one template, so {uuid}_stateTip and {uuid}_option always
            // exist, and the bar ({6}) sits between the info and the buttons.
            return string.Format("<div class=\"file_panel_sender1\" id=\"{0}_panel\"><img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div class=\"file_info_text\"><font class=\"filename\" title=\"{5}\">{2}</font><font class=\"filetip\">({3})</font><br id=\"fileBr\"/><font class=\"filetip\" id=\"{0}_stateTip\">{4}</font></div><div class=\"clear\"></div>{6}<div class=\"file_option_text\" id=\"{0}_option\">{7}</div><div class=\"clear\"></div></div>",
                uuid, fileUrl, fileNameString, fileSizeString, stateString, fileName, barHtml, optionHtml);
        }

        /// <summary>
        /// Builds a nested list menu under 更多. The leading non-breaking spaces separate it from the
        /// buttons before it. 转发 sends {uuid}_forward.
        /// </summary>
        public static string GetMoreActionDiv(string uuid)
        {
            StringBuilder returnValue = new StringBuilder();
            // 转存到网盘, which sends {uuid}_savetoSkyDrive, is included only when Init set the flag.
            if (IsShowSaveToSkyAction)
            { 
                // The item image uses a relative ../Images path, so it resolves against the page's
                // own location rather than being an absolute file URI like the other icons.
                returnValue.AppendFormat("&nbsp;&nbsp;<div class=\"menu\"><ul><li><font class=\"optionname\" style=\"cursor:pointer\">更多</font><ul><li><span onclick=\"jsobject.notify('{0}_savetoSkyDrive')\" style=\"cursor:pointer\">&nbsp;&nbsp;&nbsp;&nbsp;转存到网盘</span></li><li onmouseover=\"toggle(this)\" onmouseout=\"toggle1(this)\"><img alt=\"\" src=\"../Images/更多转发_03.png\"/><span onclick=\"jsobject.notify('{0}_forward')\" style=\"cursor:pointer\">&nbsp;&nbsp;&nbsp;&nbsp;转发</span></li></ul></li></ul></div>", uuid);
            }
            else
            {
                returnValue.AppendFormat("&nbsp;&nbsp;<div class=\"menu\"><ul><li><font class=\"optionname\" style=\"cursor:pointer\">更多</font><ul><li onmouseover=\"toggle(this)\" onmouseout=\"toggle1(this)\"><img alt=\"\" src=\"../Images/更多转发_03.png\"/><span onclick=\"jsobject.notify('{0}_forward')\" style=\"cursor:pointer\">&nbsp;&nbsp;&nbsp;&nbsp;转发</span></li></ul></li></ul></div>", uuid);
            }
            return returnValue.ToString();
        }


        /// <summary>
        /// 链接消息的内容：标题、图标（无则用iconUrl）与描述，点击打开（{uuid}_Click）；isHighLight时标出标题中的keyText
        /// </summary>
        public static string CreateLinkHtml(string uuid, string title, string icon, string description, string iconUrl, bool isHighLight, string keyText)
        {
            string titleHtml = HtmlText(title);
            // Highlighting runs on the already encoded title, so the keyword is encoded the same
            // way before matching. The second alternative consumes whole entities such as &amp;
            // and returns them unchanged, so a keyword like amp inside A&amp;B is neither wrapped
            // nor split. Only group-1 matches get the keyText font; matching is case-sensitive and
            // every occurrence is wrapped.
            if (isHighLight && !string.IsNullOrEmpty(keyText) && titleHtml != null)
            {
                titleHtml = Regex.Replace(titleHtml, "(" + Regex.Escape(HtmlText(keyText)) + ")|&#?\\w+;", m => m.Groups[1].Success ? "<font class=\"keyText\">" + m.Value + "</font>" : m.Value);
            }
            // icon falls back to iconUrl when it is null, empty or whitespace. The icon, title and
            // description are all HTML-encoded, and a click anywhere on the block sends
            // {uuid}_Click.
            return string.Format("<div class=\"chat_content_link\" onclick=\"jsobject.notify('{0}_Click')\" style=\"cursor:pointer\"><div class=\"link_title\">{1}</div><div class=\"link_body\"><img class=\"link_icon\" src=\"{2}\" width=\"40px\" height=\"40px\"/><div class=\"link_desc\">{3}</div></div></div>",
                uuid, titleHtml, HtmlText(string.IsNullOrWhiteSpace(icon) ? iconUrl : icon), HtmlText(description));
        }

        /// <summary>
        /// 合并转发消息的内容：标题（无则为“聊天记录”）与描述
        /// </summary>
        public static string CreatePacketForwardHtml(string title, string description)
        {
            // Only a null or empty title falls back to 聊天记录; a whitespace-only title is kept and
            // encoded.
            return string.Format("<div class=\"chat_content_packet\"><div class=\"packet_title\">{0}</div><div class=\"packet_desc\">{1}</div></div>",
                HtmlText(string.IsNullOrEmpty(title) ? "聊天记录" : title), HtmlText(description));
        }

        /// <summary>
        /// 撤回提示，带“重新编辑”（{uuid}_WithDrawAndEdit）
        /// </summary>
        public static string GetContentForWithdrawAndEditNotice(string uuid, string notice)
        {
            // notice goes in unencoded, so markup in it is rendered. Plain text that may hold < or
            // & has to be encoded by the caller.
            return string.Format("<div class=\"noticeDiv\" id=\"{0}\">{1}&nbsp;<font class=\"optionname\" onclick=\"jsobject.notify('{0}_WithDrawAndEdit')\" style=\"cursor:pointer\">重新编辑</font></div><a id=\"ok\"></a>", uuid, notice);
        }

        public static string GetContentForTime(string uuid, string time)
        {
            // time is inserted as given. Unlike the notices, this block has no trailing ok anchor.
            return string.Format("<div class=\"timeDiv\" id=\"{0}\">{1}</div>", uuid, time);
        }

        public static string GetContentForNotice(string uuid, string notice)
        {
            // The same block as the withdraw notice, without the 重新编辑 button; notice is again
            // unencoded.
            return string.Format("<div class=\"noticeDiv\" id=\"{0}\">{1}</div><a id=\"ok\"></a>", uuid, notice);
        }

        public static string GetContentForFailedNotice(string notice)
        {
            // A one-off failure line with the 16px failure icon and no uuid or click handler;
            // notice is unencoded.
            Uri uri = new Uri(msgLoadTimeOutIcon);
            return string.Format("<div class=\"noticeDiv\" ><img src=\"{0}\" width=\"16px\" height=\"16px\"/><font>{1}</font></div><a id=\"ok\"></a>", uri.ToString(), notice);
        }

        public static string GetContentForMoreMessage()
        {
            // Clicking sends the fixed id moreMessage, which carries no uuid. string.Format gets
            // no arguments and the text has no braces, so the string comes back as written.
            return string.Format("<div class=\"moreMessageDiv\"onclick=\"jsobject.notify('moreMessage')\"style=\"cursor:pointer\">查看更多消息</div>");
        }

        /// <summary>
        /// Switches units at 1000 of the smaller unit but divides by 1024. So 999 gives 999B, 1000
        /// gives 0.98KB, 1,500,000 gives 1.43MB and 2,000,000,000 gives 1.86GB. F2 follows the
        /// current culture, so the decimal mark may be a comma. Negative sizes take the first case.
        /// </summary>
        public static string GetFileSize(long size)
        {
            if (size < 1000)
            {
                return size.ToString() + "B";
            }
            else if (size < 1024 * 1000)
            {
                return (size / 1024.0).ToString("F2") + "KB";
            }
            else if (size < 1024 * 1000 * 1000)
            {
                return (size / 1024.0 / 1024.00).ToString("F2") + "MB";
            }
            else
            {
                return (size / 1024.0 / 1024.00 / 1024.00).ToString("F2") + "GB";
            }
        }

        /// <summary>
        /// Shortens text to a display width, counting characters above code 255 as 2 and all others
        /// as 1, and joins the kept head and tail with "...". The file panels call it with len 18
        /// and lastLen 8, keeping the last 8 width units and the first 10.
        /// </summary>
        public static string GetString(string str, int len, int lastLen)
        {
            int maxLength = Math.Max(len, lastLen);
            string Result = string.Empty;
            // The entry test counts bytes in Encoding.Default, whereas the loops below use the
            // >255 rule. Text within maxLength bytes is returned whole.
            int sLen = System.Text.Encoding.Default.GetByteCount(str); //使用GB2312字符集计算字节数这样好判断中英文  
            int sLenLen = str.Length;
            int iLenth = 0;
            int start = 0;
            int ourLen = 0;
            //sLen相当于是实际字符（符号+汉字）的测量长度
            if (sLen > maxLength)
            {
                // When lastLen >= len, only the tail is kept: "..." followed by the last lastLen
                // width units.
                if (lastLen >= len)
                {
                    char[] ch = str.ToCharArray();
                    ourLen = 0;
                    for (int i = sLenLen - 1; i >= 0; i--)
                    {
                        if (Convert.ToInt32(ch[i]) > 255) //一个汉字相当于2个长度，一个英文字符相当于一个长度  
                            ourLen += 2;
                        else
                            ourLen += 1;

                        // Walking back from the end, start marks where the tail begins. A wide
                        // character that would overshoot the limit is left out by using i + 1.
                        if (ourLen > lastLen)
                        {
                            start = i + 1;
                            break;
                        }
                        else if (ourLen == lastLen)
                        {
                            start = i;
                            break;
                        }
                    }
                    if (start >= 0)
                    {
                        Result = "..." + str.Substring(start);
                    }
                }
                else
                {
                    char[] ch = str.ToCharArray();
                    ourLen = 0;
                    for (int i = sLenLen - 1; i >= 0; i--)
                    {
                        if (Convert.ToInt32(ch[i]) > 255) //一个汉字相当于2个长度，一个英文字符相当于一个长度  
                            ourLen += 2;
                        else
                            ourLen += 1;

                        if (ourLen > lastLen)
                        {
                            start = i + 1;
                            break;
                        }
                        else if (ourLen == lastLen)
                        {
                            start = i;
                            break;
                        }
                    }

                    // Trace with the 26 letters a to z, len 18, lastLen 8: the tail loop stops at
                    // i = 18, giving stuvwxyz. firstCharLen is 10, the head loop stops at i = 9
                    // with end = 9, and Substring(0, 9) is abcdefghi, so the result is
                    // abcdefghi...stuvwxyz.
                    int firstCharLen = len - lastLen;
                    ourLen = 0;
                    int end = 0;
                    for (int i = 0; i < sLenLen; i++)
                    {
                        if (Convert.ToInt32(ch[i]) > 255) //一个汉字相当于2个长度，一个英文字符相当于一个长度  
                            ourLen += 2;
                        else
                            ourLen += 1;

                        if (ourLen > firstCharLen)
                        {
                            // When a wide character overshoots, end is set to i - 1. Substring(0,
                            // end) then keeps the characters before that index.
                            end = i - 1;
                            break;
                        }
                        else if (ourLen == firstCharLen)
                        {
                            end = i;
                            break;
                        }
                    }

                    // If end stays 0 or goes negative, as with a wide first character when
                    // firstCharLen is 1, Result stays the empty string.
                    if (start >= 0 && end > 0)
                    {
                        Result = str.Substring(0, end) + "..." + str.Substring(start);
                    }
                }
            }
            else
            {
                Result = str;
            }
            return Result;
        }

        /// <summary>
        /// Gives the text shown under the file name. The complete states, None and any unlisted
        /// state give an empty string, which leaves the state line blank.
        /// </summary>
        public static string GetFileState(FileState fileState)
        {
            string stateString = "";
            switch (fileState)
            {
                case FileState.Uploading:
                    stateString = "正在发送文件...";
                    break;
                case FileState.Downloading:
                    stateString = "正在下载文件...";
                    break;
                case FileState.DownloadFailed:
                    stateString = "下载失败!";
                    break;
                case FileState.UploadFailed:
                    stateString = "发送失败!";
                    break;
                case FileState.UploadCancel:
                    stateString = "发送已取消!";
                    break;
                case FileState.DealWith:
                    stateString = "正在处理文件...";
                    break;
                case FileState.DownLoadComplate:
                    stateString = "";
                    break;
                case FileState.UploadComplate:
                    stateString = "";
                    break;
                case FileState.文件已被移除:
                    stateString = "文件已被移除!";
                    break;
                case FileState.None:
                    stateString = "";
                    break;
                default:
                    stateString = "";
                    break;
            }
            return stateString;
        }

        /// <summary>
        /// Maps the extension to an icon under FileType in the startup folder and returns an
        /// absolute local path, not a URI. EndsWith is case-sensitive, so Report.PDF gets 其他.png;
        /// anything that is not a file gets 文件夹.png. A null Name throws when isFile is true.
        /// </summary>
        public static string GetFileTypeURL(string Name, bool isFile)
        {
            string imgUrl = null;
            if (isFile)
            {
                if (Name.EndsWith(".xls") || Name.EndsWith(".xlsx"))
                {
                    imgUrl = Application.StartupPath + "\\FileType\\Excel.png";
                }
                else if (Name.EndsWith(".pdf"))
                {
                    imgUrl = Application.StartupPath + "\\FileType\\pdf.png";
                }
                else if (Name.EndsWith(".ppt") || Name.EndsWith(".pptx"))
                {
                    imgUrl = Application.StartupPath + "\\FileType\\ppt.png";
                }
                else if (Name.EndsWith(".txt") || Name.EndsWith(".ini") || Name.EndsWith(".log"))
                {
                    imgUrl = Application.StartupPath + "\\FileType\\txt.png";
                }
                else if (Name.EndsWith(".doc") || Name.EndsWith(".docx"))
                {
                    imgUrl = Application.StartupPath + "\\FileType\\word.png";
                }
                else if (Name.EndsWith(".rm") || Name.EndsWith(".rmvb") || Name.EndsWith(".mpeg") || Name.EndsWith(".mov") || Name.EndsWith(".mtv") || Name.EndsWith(".dat") || Name.EndsWith(".wmv") || Name.EndsWith(".avi") || Name.EndsWith(".3gp") || Name.EndsWith(".amv") || Name.EndsWith(".flv") || Name.EndsWith(".mp4") || Name.EndsWith(".flash"))
                {
                    imgUrl = Application.StartupPath + "\\FileType\\视频.png";
                }
                else if (Name.EndsWith(".bmp") || Name.EndsWith(".jpg") || Name.EndsWith(".jpeg") || Name.EndsWith(".png") || Name.EndsWith(".ico") || Name.EndsWith(".gif"))
                {
                    imgUrl = Application.StartupPath + "\\FileType\\图片.png";
                }
                else if (Name.EndsWith(".zip") || Name.EndsWith(".rar"))
                {
                    imgUrl = Application.StartupPath + "\\FileType\\压缩.png";
                }
                else if (Name.EndsWith(".mp3") || Name.EndsWith(".wma") || Name.EndsWith(".wav"))
                {
                    imgUrl = Application.StartupPath + "\\FileType\\音频.png";
                }
                else if (Name.EndsWith(".exe"))
                {
                    imgUrl = Application.StartupPath + "\\FileType\\exe.png";
                }
                else if (Name.EndsWith(".htm") || Name.EndsWith(".html"))
                {
                    imgUrl = Application.StartupPath + "\\FileType\\html.png";
                }
                else
                {
                    imgUrl = Application.StartupPath + "\\FileType\\其他.png";
                }
            }
            else
            {
                imgUrl = Application.StartupPath + "\\FileType\\文件夹.png";
            }
            return imgUrl;
        }
        /// <summary>
        /// 文件类型图标；fileTypeDir不为空时取该目录下的同名图标（如导出记录的./FileType）
        /// </summary>
        public static string GetFileTypeURL(string Name, bool isFile, string fileTypeDir)
        {
            // Keeps only the icon's file name and joins it to fileTypeDir with a forward slash;
            // for example, ./FileType with a.pdf gives ./FileType/pdf.png. A null or empty dir
            // returns the absolute path unchanged.
            string imgUrl = GetFileTypeURL(Name, isFile);
            return string.IsNullOrEmpty(fileTypeDir) ? imgUrl : fileTypeDir + "/" + imgUrl.Substring(imgUrl.LastIndexOf('\\') + 1);
        }

        /// <summary>
        /// Uses the same extension groups in the same order as GetFileTypeURL. An edit to one list
        /// must be mirrored in the other, or the icon and description will disagree.
        /// </summary>
        public static string GetFileTypeDescribe(string Name, bool isFile)
        {
            string describeString = null;
            if (isFile)
            {
                if (Name.EndsWith(".xls") || Name.EndsWith(".xlsx"))
                {
                    describeString = "表格文件";
                }
                else if (Name.EndsWith(".pdf"))
                {
                    describeString = "pdf文件";
                }
                else if (Name.EndsWith(".ppt") || Name.EndsWith(".pptx"))
                {
                    describeString = "ppt文件";
                }
                else if (Name.EndsWith(".txt") || Name.EndsWith(".ini") || Name.EndsWith(".log"))
                {
                    describeString = "文本文件";
                }
                else if (Name.EndsWith(".doc") || Name.EndsWith(".docx"))
                {
                    describeString = "word文件";
                }
                else if (Name.EndsWith(".rm") || Name.EndsWith(".rmvb") || Name.EndsWith(".mpeg") || Name.EndsWith(".mov") || Name.EndsWith(".mtv") || Name.EndsWith(".dat") || Name.EndsWith(".wmv") || Name.EndsWith(".avi") || Name.EndsWith(".3gp") || Name.EndsWith(".amv") || Name.EndsWith(".flv") || Name.EndsWith(".mp4") || Name.EndsWith(".flash"))
                {
                    describeString = "视频文件";
                }
                else if (Name.EndsWith(".bmp") || Name.EndsWith(".jpg") || Name.EndsWith(".jpeg") || Name.EndsWith(".png") || Name.EndsWith(".ico") || Name.EndsWith(".gif"))
                {
                    describeString = "图片文件";
                }
                else if (Name.EndsWith(".zip") || Name.EndsWith(".rar"))
                {
                    describeString = "压缩文件";
                }
                else if (Name.EndsWith(".mp3") || Name.EndsWith(".wma") || Name.EndsWith(".wav"))
                {
                    describeString = "音频文件";
                }
                else if (Name.EndsWith(".exe"))
                {
                    describeString = "可执行文件";
                }
                else if (Name.EndsWith(".htm") || Name.EndsWith(".html"))
                {
                    describeString = "网页文件";
                }
                else
                {
                    describeString = "未知类型的文件";
                }
            }
            else
            {
                describeString = "文件夹";
            }
            return describeString;
        }

        /// <summary>
        /// Fits the image inside scaleWidth by scaleHeight while keeping its ratio, and never
        /// enlarges positive sizes. The ratio test decides which side limits the fit.
        /// </summary>
        public static void GetScaleWidthHeight(double imgWidth, double imgHeight, double scaleWidth, double scaleHeight, out double newWidth, out double newHeight)
        {
            newHeight = 0;
            newWidth = 0;
            double scale1 = imgWidth / imgHeight;
            // For example, 800×600 in a 400×400 box has ratio 1.33 ≥ 1, so width becomes 400 and
            // height 400×600/800 = 300. 300×900 has ratio 0.33, so height becomes 400 and width
            // 400×300/900 ≈ 133.3. 200×100 is smaller than the box and is kept as is.
            if (scale1 >= scaleWidth / scaleHeight)
            {
                if (imgWidth >= scaleWidth)
                {
                    newWidth = scaleWidth;
                    newHeight = scaleWidth * imgHeight / imgWidth;
                }
                else
                {
                    newWidth = imgWidth;
                    newHeight = imgHeight;
                }
            }
            else
            {
                if (imgHeight >= scaleHeight)
                {
                    newHeight = scaleHeight;
                    newWidth = scaleHeight * imgWidth / imgHeight;
                }
                else
                {
                    newWidth = imgWidth;
                    newHeight = imgHeight;
                }
            }
        }

        /// <summary>
        /// Reads the pixel size from the file, then delegates to the overload above. The stream is
        /// opened read-only and closed by the using block; a missing or unreadable file throws from
        /// FileStream or Image.FromStream.
        /// </summary>
        public static void GetScaleWidthHeight(string strImagePath,double scaleWidth,double scaleHeight,out double newWidth,out double newHeight)
        {
            newHeight = 0;
            newWidth = 0;
            double imgWidth=0;
            double imgHeight=0;
            using (FileStream filestream = new FileStream(strImagePath, FileMode.Open, FileAccess.Read))
            {
                var image = System.Drawing.Image.FromStream(filestream);
                imgWidth = image.Width;
                imgHeight = image.Height;
                image.Dispose();
            }
            GetScaleWidthHeight(imgWidth, imgHeight, scaleWidth, scaleHeight, out newWidth, out newHeight);
        }

        /// <summary>
        /// 图片的缩略图路径：同目录下的“名字_scale.扩展名”
        /// </summary>
        public static void SourceToScaleUrl(string source, ref string scaleUrl)
        {
            // scaleUrl is left as the caller passed it when source is empty or its last dot comes
            // before the last backslash. So C:\img\a.jpg gives C:\img\a_scale.jpg, while
            // C:\img.v\a is left unchanged.
            if (string.IsNullOrEmpty(source) || source.LastIndexOf('.') <= source.LastIndexOf('\\'))
            {
                return;
            }
            scaleUrl = source.Insert(source.LastIndexOf('.'), "_scale");
        }

        /// <summary>
        /// 图片大于maxWidth×maxHeight时按比例缩小存到scaleUrl，返回是否生成了缩略图；width、height为缩小后的尺寸
        /// </summary>
        public static bool ScaleBitmap(string source, string scaleUrl, double maxWidth, double maxHeight, ref double width, ref double height)
        {
            // Any exception, from a missing source to a failed save, gives false. width and height
            // receive the fitted size before the check, so they are set even when false is
            // returned.
            try
            {
                using (FileStream filestream = new FileStream(source, FileMode.Open, FileAccess.Read))
                using (var image = System.Drawing.Image.FromStream(filestream))
                {
                    GetScaleWidthHeight(image.Width, image.Height, maxWidth, maxHeight, out width, out height);
                    // Only the truncated width is compared with the original. 200×100 under
                    // 400×400 fits as 200×100 and 200 ≥ 200, so no file is written. 800×600 is
                    // written as 400×300 and true is returned.
                    if ((int)width >= image.Width || (int)width <= 0 || (int)height <= 0)
                    {
                        return false;
                    }
                    using (var bitmap = new System.Drawing.Bitmap(image, (int)width, (int)height))
                    {
                        // The Bitmap constructor resizes to the truncated integer size, and the
                        // copy is saved in the source image's format.
                        bitmap.Save(scaleUrl, image.RawFormat);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Picks the shortest fitting label: HH:mm for today, 昨天 HH:mm for yesterday, MM-dd 星期X
        /// HH:mm within this year, and yyyy-MM-dd 星期X HH:mm otherwise.
        /// </summary>
        public static string GetDateTimeFormat(DateTime time)
        {
            string dateTimeStr = null;
            DateTime yesterday = DateTime.Now.AddDays(-1);
            // Set to yesterday at midnight, so comparing time.Date against it matches any clock
            // time on yesterday's date.
            yesterday = new DateTime(yesterday.Year, yesterday.Month, yesterday.Day);

            // Both tests must hold. A time from last evening is under 24 hours old but fails the
            // day check, so it becomes 昨天 21:30. A future time has a negative difference, so it
            // takes this form whenever its day of month matches.
            if (((DateTime.Now.Subtract(time)).TotalHours < 24) && DateTime.Now.Day == time.Day)
            {
                dateTimeStr = time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            else if (time.Date == yesterday)
            {
                dateTimeStr = "昨天" + " " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            else
            {
                // The year is dropped only when it equals the current year, and every time outside
                // today and yesterday gets the weekday from GetWeekNow.
                if (time.Year == DateTime.Now.Year)
                {
                    //this year
                    dateTimeStr = time.Month.ToString("00") + "-" + time.Day.ToString("00") + " " + GetWeekNow(time) + " " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
                }
                else
                {
                    //other year
                    dateTimeStr = time.Year.ToString("0000") + "-" + time.Month.ToString("00") + "-" + time.Day.ToString("00") + " " + GetWeekNow(time) + " " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
                }
            }
            return dateTimeStr;
        }

        /// <summary>
        /// 根据日期获取星期
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string GetWeekNow(DateTime dt)
        {
            // DayOfWeek.ToString gives the English member name whatever the culture, so one of the
            // seven cases matches for any real day.
            string strWeek = dt.DayOfWeek.ToString();
            switch (strWeek)
            {
                case "Monday": return "星期一";
                case "Tuesday": return "星期二";
                case "Wednesday": return "星期三";
                case "Thursday": return "星期四";
                case "Friday": return "星期五";
                case "Saturday": return "星期六";
                case "Sunday": return "星期日";
                default: return "";
            }
        }

        /// <summary>
        /// HTML-encodes text placed between tags or in attribute values. &amp;, &lt;, &gt;, double
        /// quote and single quote become entities.
        /// </summary>
        private static string HtmlText(string value)
        {
            return WebUtility.HtmlEncode(value);
        }

        /// <summary>
        /// Escapes a value for a single-quoted JavaScript string inside a double-quoted HTML
        /// attribute. Backslashes, quotes, CR, LF and U+2028/U+2029 are backslash-escaped first,
        /// and the result is then HTML-encoded because the browser decodes entities before the
        /// script runs. O'Brien becomes O\'Brien, then O\&amp;#39;Brien in the markup, which the
        /// script reads as O\'Brien. Null or empty input is returned as it is.
        /// </summary>
        private static string JsAttributeText(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\'': sb.Append("\\'"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\u2028': sb.Append("\\u2028"); break;
                    case '\u2029': sb.Append("\\u2029"); break;
                    default: sb.Append(c); break;
                }
            }
            return WebUtility.HtmlEncode(sb.ToString());
        }
        #endregion
    }
}
