using System;
using System.Windows;
using System.Windows.Threading;
using Awesomium.Core;
using Awesomium.Windows.Controls;
using DrariBex.Core.Helpers;
using WebChartLibrary.Template;
using System.IO;

namespace WebChartLibrary
{
    /// <summary>
    /// Builds script strings that edit the chat page shown in an Awesomium WebControl. Most changes
    /// are queued on the application dispatcher, so they run on the UI thread in the order they
    /// were queued. The few that use Invoke block the caller until the script has run.
    /// </summary>
    public class WebChartHelper : IDisposable
    {
        /// <summary>
        /// Dispatcher.Invoke and BeginInvoke take a Delegate plus its arguments, hence these typed
        /// delegates.
        /// </summary>
        private delegate void EvaluateScriptDelegate(string js);

        private delegate JSValue EvaluateScriptWithRetDelegate(string js);

        public string HtmlTemplatePath { get; set; }

        private WebControl browser;

        public WebChartHelper(WebControl webbrowser)
        {
            this.browser = webbrowser;
        }

        public void InitData()
        {
        }

        public void EvaluateScriptMethod(string js)
        {
            // With no browser or a page that is not ready, the script is skipped rather than kept
            // for later.
            if (this.browser != null && this.browser.IsDocumentReady)
            {
                this.browser.ExecuteJavascript(js);
            }
        }

        public JSValue EvaluateScriptWithRetMethod(string js)
        {
            if (this.browser != null && this.browser.IsDocumentReady)
            {
                JSValue tmpStr = this.browser.ExecuteJavascriptWithResult(js);
                return tmpStr;
            }
            else
            {
                // The empty string is converted to a JSValue. It is not an integer, so CheckScrool
                // returns false, and GetCheckMessageIDs turns it into an empty array.
                return "";
            }
        }

        public void Dispose()
        {
        }

        private void InsertElement(string newElementHtml, HrefType hrefType)
        {
            // Empty or whitespace markup is ignored, and nothing is queued.
            if (string.IsNullOrWhiteSpace(newElementHtml))
            {
                return;
            }

            // Double quotes are escaped and CRLF pairs removed so the markup fits on one line of
            // generated script.
            newElementHtml = newElementHtml.Replace("\"", "\\\"").Replace("\r\n", "");

            string eleName = "newDiv";
            string jsStr = "";
            jsStr += JSTextHelper.CreateDiv(eleName, newElementHtml);
            jsStr += JSTextHelper.InsertElementToBody(eleName);

            switch (hrefType)
            {
                case HrefType.NewHref:
                    jsStr += JSTextHelper.CreateAnchorBeforeElement(eleName, "newOk");
                    break;
                case HrefType.NormalHref:
                    jsStr += JSTextHelper.setNewMessageEleNull();
                    // The ok anchor must be located before it is removed at the end of the script.
                    // Swapping the steps would leave nothing to locate.
                    jsStr += JSTextHelper.LocationElement("ok");
                    jsStr += JSTextHelper.RemoveElement("newOk");
                    break;
                case HrefType.NoHref:
                    break;
            }
            // Each block's markup carries an anchor with id ok, which the Get...String methods
            // strip as exact text. Removing it last leaves no older ok anchor behind. Otherwise
            // getElementById would keep finding the earliest one instead of the one in the next
            // inserted block.
            jsStr += JSTextHelper.RemoveElement("ok");

            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            // BeginInvoke only queues the script. The document-ready check in EvaluateScriptMethod
            // runs later on the UI thread, and a script that finds the page not ready is dropped
            // without error.
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        private void InsertElementBefore(string uid, string newElementHtml, HrefType hrefType)
        {
            newElementHtml = newElementHtml.Replace("\"", "\\\"").Replace("\r\n", "");

            string eleName = "newDiv";
            string jsStr = "";
            jsStr += JSTextHelper.CreateDiv(eleName, newElementHtml);
            jsStr += JSTextHelper.InsertToElementForId(uid, eleName, true);

            switch (hrefType)
            {
                case HrefType.NewHref:
                    jsStr += JSTextHelper.CreateAnchorBeforeElement(eleName, "newOk");
                    break;
                case HrefType.NormalHref:
                    jsStr += JSTextHelper.setNewMessageEleNull();
                    jsStr += JSTextHelper.LocationElement("ok");
                    jsStr += JSTextHelper.RemoveElement("newOk");
                    break;
                case HrefType.NoHref:
                    break;
            }
            jsStr += JSTextHelper.RemoveElement("ok");

            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        private void InsertOrReviseElement(string uuid, string newElementHtml, HrefType hrefType)
        {
            if (newElementHtml != null)
            {
                newElementHtml = newElementHtml.Replace("\"", "\\\"").Replace("\r\n", "");
            }

            string eleName = "newDiv";
            bool isInsert;
            string jsStr = "";
            // With true, ReviseElement reports through isInsert that a new block is needed. Only
            // then is the new div appended to the body.
            jsStr += JSTextHelper.ReviseElement(eleName, uuid, newElementHtml, true, out isInsert);
            if (isInsert)
            {
                jsStr += JSTextHelper.InsertElementToBody(eleName);
            }

            switch (hrefType)
            {
                case HrefType.NewHref:
                    jsStr += JSTextHelper.CreateAnchorBeforeElement(eleName, "newOk");
                    break;
                case HrefType.NormalHref:
                    jsStr += JSTextHelper.setNewMessageEleNull();
                    jsStr += JSTextHelper.LocationElement("ok");
                    jsStr += JSTextHelper.RemoveElement("newOk");
                    break;
                case HrefType.NoHref:
                    break;
            }
            jsStr += JSTextHelper.RemoveElement("ok");

            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        public void InsertMoreElement(string newElementHtml)
        {
            if (newElementHtml != null)
            {
                newElementHtml = newElementHtml.Replace("\"", "\\\"").Replace("\r\n", "");
            }

            string eleName = "newDiv";
            string jsStr = "";
            jsStr += JSTextHelper.CreateDiv(eleName, newElementHtml);
            // The blocks loaded by the GetMore methods get no href handling.
            jsStr += JSTextHelper.InsertElementToFirstChild(eleName);
            jsStr += JSTextHelper.RemoveElement("ok");

            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        private void ReviseElement(string uuid, string newElementHtml, HrefType hrefType)
        {
            if (newElementHtml != null)
            {
                newElementHtml = newElementHtml.Replace("\"", "\\\"").Replace("\r\n", "");
            }

            string eleName = "editDiv";
            bool isInsert;
            string jsStr = "";
            // With false, a missing id is not created, and isInsert is not used.
            jsStr += JSTextHelper.ReviseElement(eleName, uuid, newElementHtml, false, out isInsert);

            // Unlike the insert paths, NewHref does nothing here, so an edited block gets no
            // new-message anchor.
            switch (hrefType)
            {
                case HrefType.NormalHref:
                    jsStr += JSTextHelper.setNewMessageEleNull();
                    jsStr += JSTextHelper.LocationElement("ok");
                    jsStr += JSTextHelper.RemoveElement("newOk");
                    break;
                case HrefType.NewHref:
                    break;
                case HrefType.NoHref:
                    break;
            }

            jsStr += JSTextHelper.RemoveElement("ok");
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        /// <summary>
        /// 插入或更新消息块；isWhole为true时整块替换已有的消息块（如撤回提示替换原消息），newElementHtml为空时用emptyHtml
        /// </summary>
        public void InsertOrReviseElement(string uuid, string newElementHtml, HrefType hrefType, bool isWhole, string emptyHtml)
        {
            this.ReviseElement(uuid, newElementHtml, hrefType, isWhole, emptyHtml, true);
        }

        /// <summary>
        /// 更新消息块；isWhole为true时整块替换，bCreate为true时找不到则加到末尾
        /// </summary>
        public void ReviseElement(string uuid, string newElementHtml, HrefType hrefType, bool isWhole, string emptyHtml, bool bCreate)
        {
            // emptyHtml stands in for null or empty markup, for example when a revised block has
            // no content left to show.
            if (string.IsNullOrEmpty(newElementHtml))
            {
                newElementHtml = emptyHtml;
            }
            // A partial revise rewrites only the element with this id. bCreate chooses between
            // insert-or-revise and revise-only.
            if (!isWhole)
            {
                if (bCreate)
                {
                    this.InsertOrReviseElement(uuid, newElementHtml, hrefType);
                }
                else
                {
                    this.ReviseElement(uuid, newElementHtml, hrefType);
                }
                return;
            }
            this.ReplaceWholeElement(uuid, newElementHtml, hrefType, bCreate);
        }

        private void ReplaceWholeElement(string uuid, string newElementHtml, HrefType hrefType, bool bCreate)
        {
            string jsStr = GetTopElement(uuid, "oldDiv");
            // newElementHtml must not be null here, or Replace throws. The public ReviseElement
            // swaps in emptyHtml only for null or empty input, so emptyHtml must then be non-null.
            jsStr += JSTextHelper.CreateDiv("newDiv", newElementHtml.Replace("\"", "\\\"").Replace("\r\n", ""));
            // Replaces the whole body-level block. When no block is found and bCreate is false,
            // the new div is built but never added. A withdraw for a message not on the page
            // therefore changes nothing.
            jsStr += "if(oldDiv){document.body.replaceChild(newDiv,oldDiv);}";
            if (bCreate)
            {
                jsStr += "else{" + JSTextHelper.InsertElementToBody("newDiv") + "}";
            }
            if (hrefType == HrefType.NormalHref)
            {
                jsStr += JSTextHelper.setNewMessageEleNull();
                jsStr += JSTextHelper.LocationElement("ok");
                jsStr += JSTextHelper.RemoveElement("newOk");
            }
            jsStr += JSTextHelper.RemoveElement("ok");
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        /// <summary>
        /// 页面脚本：取包含该id元素的整个消息块（body下的一层）存入变量varName
        /// </summary>
        private static string GetTopElement(string id, string varName)
        {
            // Walks up from the element with this id until its parent is the body. An id deep
            // inside a message, such as uuid + "_Content", therefore still yields the whole
            // message block. If no element has the id, the variable stays null, and every caller
            // tests it before use.
            return string.Format("var {0} = document.getElementById('{1}');while({0} && {0}.parentNode && {0}.parentNode != document.body){{{0} = {0}.parentNode;}}", varName, id);
        }

        private static string JsString(string value)
        {
            // Backslashes are doubled before quotes are escaped, because the other order would
            // double the backslash added for each quote. For example a'b becomes a\'b, and a\b
            // becomes a\\b. Null gives an empty string, and line breaks are dropped so the value
            // stays on one line of script.
            return value == null ? "" : value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "").Replace("\n", "");
        }

        /// <summary>
        /// 删除消息块（或时间块）
        /// </summary>
        public void RemoveElement(string uuid)
        {
            string jsStr = GetTopElement(uuid, "removeDiv");
            // The whole body-level block is removed, not just the element with this id.
            jsStr += "if(removeDiv && removeDiv.parentNode){removeDiv.parentNode.removeChild(removeDiv);}";
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        /// <summary>
        /// 删除该消息之后的所有内容（保留该消息），以便重新加载其后的消息
        /// </summary>
        public void ClearAfterNode(string uuid)
        {
            string jsStr = GetTopElement(uuid, "lastDiv");
            // Every sibling after the block is removed, text nodes included, while the block
            // itself stays.
            jsStr += "if(lastDiv && lastDiv.parentNode){while(lastDiv.nextSibling){lastDiv.parentNode.removeChild(lastDiv.nextSibling);}}";
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        /// <summary>
        /// 取消页面中的选中
        /// </summary>
        public void ClearSelect()
        {
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, "window.getSelection().removeAllRanges();");
        }

        /// <summary>
        /// 多选时勾选的消息id
        /// </summary>
        public string[] GetCheckMessageIDs()
        {
            string jsStr = "(function(){var ids=[];var checks=document.getElementsByClassName('chat_check');";
            jsStr += "for(var i=0;i<checks.length;i++){if(checks[i].checked){ids.push(checks[i].value);}}return ids.join(',');})();";
            EvaluateScriptWithRetDelegate evaluateScriptDelegate = new EvaluateScriptWithRetDelegate(EvaluateScriptWithRetMethod);
            // Invoke blocks until the script has run and returns its value. Ids come back joined
            // by commas, and RemoveEmptyEntries drops blanks: "a,,b" gives two ids, and an empty
            // result gives an empty array.
            string ids = (string)(JSValue)Application.Current.Dispatcher.Invoke(evaluateScriptDelegate, jsStr);
            return string.IsNullOrEmpty(ids) ? new string[0] : ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// 消息被撤回：整块换成撤回提示，自己撤回的文字消息带“重新编辑”
        /// </summary>
        public void WithDrawElement(string uuid, string notice, bool isTextMsgWithdraw)
        {
            // A withdrawn text message gets the notice with an edit option; any other withdrawn
            // message gets a plain notice.
            string htmlStr = isTextMsgWithdraw ? HtmlTextHelper.GetContentForWithdrawAndEditNotice(uuid, notice) : HtmlTextHelper.GetContentForNotice(uuid, notice);
            // bCreate is false, so only a block already on the page is replaced.
            this.ReplaceWholeElement(uuid, htmlStr, HrefType.NoHref, false);
        }

        /// <summary>
        /// 更换头像：type为0时换自己的头像，为1时换对方的头像
        /// </summary>
        public void RefreshUserHeader(string header, int type)
        {
            // 0 selects the own avatars; any other value selects the other side's.
            string className = type == 0 ? "chat_content_avatar_self" : "chat_content_avatar";
            string jsStr = string.Format("var headers=document.getElementsByClassName('{0}');for(var i=0;i<headers.length;i++){{headers[i].src='{1}';}}", className, JsString(header));
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        /// <summary>
        /// 群成员换了头像：把旧头像换成新头像
        /// </summary>
        public void RefreshGroupFriendHeader(string newHeader, string oldHeader)
        {
            // getAttribute reads src exactly as written in the markup, while the src property
            // returns the resolved URL. So oldHeader must match the written value, not the
            // resolved one.
            string jsStr = string.Format("var headers=document.getElementsByClassName('chat_content_avatar');for(var i=0;i<headers.length;i++){{if(headers[i].getAttribute('src')=='{1}'){{headers[i].src='{0}';}}}}", JsString(newHeader), JsString(oldHeader));
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        /// <summary>
        /// 群消息的未读人数；isShowReaded为true时0人显示“全部已读”，否则不显示
        /// </summary>
        public void UpdateGroupdMsgUnreadCount(string uuid, int unreadCount, bool isShowReaded)
        {
            // With zero unread, the text is shown only when isShowReaded is true. For example 3
            // always shows, while 0 with false empties the element.
            string text = unreadCount > 0 || isShowReaded ? HtmlTextHelper.GetUnreadCountText(unreadCount.ToString()) : "";
            this.ReviseElement(uuid + "_UnreadCount", text, HrefType.NoHref);
        }

        /// <summary>
        /// 页面把当前滚动位置经 jsobject.notify('ScrollPos_位置') 回传
        /// </summary>
        public void SaveScrollPosition()
        {
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            // Invoke waits for the script to run, but the position arrives through
            // jsobject.notify, not as a return value.
            Application.Current.Dispatcher.Invoke(evaluateScriptDelegate, "jsobject.notify('ScrollPos_' + document.body.scrollTop);");
        }

        /// <summary>
        /// 滚动到保存的位置
        /// </summary>
        public void SetScrollPosition(string position)
        {
            int top;
            // A position that fails to parse leaves top at 0, so "abc" scrolls the view to the
            // top.
            int.TryParse(position, out top);
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, JSTextHelper.ScrollView("0", top.ToString()) + ";");
        }

        public void ScrollToTop()
        {
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, JSTextHelper.ScrollView("0", "0") + ";");
        }

        public void ScrollViewToElement(HrefType hrefType)
        {
            string jsStr = "";
            switch (hrefType)
            {
                case HrefType.NewHref:
                    // The newOk anchor is located and then removed, so it is used only once.
                    jsStr += JSTextHelper.LocationElement("newOk");
                    jsStr += JSTextHelper.RemoveElement("newOk");
                    break;
                case HrefType.NormalHref:
                    jsStr += JSTextHelper.LocationElement("ok");
                    break;
                case HrefType.NoHref:
                    break;
                case HrefType.end:
                    // Scrolling to scrollHeight puts the view at the bottom of the page.
                    jsStr += JSTextHelper.ScrollView("0", "document.body.scrollHeight") + ";";
                    break;
            }
            jsStr += JSTextHelper.RemoveElement("ok");
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);

            // SetHrefNull is queued after the script above, so the new-message marker is cleared
            // only after the view has moved.
            this.SetHrefNull();
        }

        public void SetHrefNull()
        {
            string jsStr = "";
            jsStr += JSTextHelper.setNewMessageEleNull();
            jsStr += JSTextHelper.RemoveElement("newOk");
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        public void ScrollViewToMoreMessage()
        {
            string jsStr = "";
            jsStr += JSTextHelper.LocationElement("moreMessage");
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        public void ScrollToEnd()
        {
            string jsStr = "";
            jsStr += JSTextHelper.ScrollView("0", "document.body.scrollHeight");
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        public void RemoveMoreMessage()
        {
            string jsStr = "";
            jsStr += JSTextHelper.RemoveElement("moreMessage");
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        public void AddMoreMessage()
        {
            string contentStr = HtmlTextHelper.GetContentForMoreMessage();
            contentStr = contentStr.Replace("\"", "\\\"").Replace("\r\n", "");
            string jsStr = "";
            // Any existing moreMessage block is removed first, so at most one exists. It is
            // expected as a direct child of the body.
            jsStr += "var oldElement = document.getElementById('moreMessage');";
            jsStr += "if(oldElement){document.body.removeChild(oldElement);}";
            jsStr += "var div = document.createElement('div');";
            jsStr += "div.setAttribute('id','moreMessage');";
            jsStr += "div.innerHTML=\"" + contentStr + "\";";
            jsStr += "var firseElement = document.body.firstChild;";
            // The block goes before the first child, so on an empty body it is not inserted.
            jsStr += "if(firseElement){document.body.insertBefore(div,firseElement);}";
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        public bool MoveTime(string uuid, DateTime dt, DateTime firstTime, string messageUUID)
        {
            // The time block moves only when the two times are less than one minute apart in
            // either direction. Thirty seconds earlier or later moves it; ninety seconds does not.
            // The return value tells the caller which happened.
            if (Math.Abs((dt - firstTime).TotalMinutes) < 1)
            {
                this.MoveTime(uuid, messageUUID, dt);
                return true;
            }
            return false;
        }

        public void MoveTime(string timeuuid, string messageuuid, DateTime time)
        {
            string timeFormat = HtmlTextHelper.GetDateTimeFormat(time);
            string htmlStr = HtmlTextHelper.GetContentForTime(timeuuid, timeFormat);

            string eleName = "newDiv";
            string parentName = "exParEle";
            string jsStr = "";
            jsStr += JSTextHelper.CreateDiv(eleName, htmlStr.Replace("\"", "\\\""));
            jsStr += JSTextHelper.GetParentElement(messageuuid, parentName);
            jsStr += JSTextHelper.InsertToElementForVar(parentName, eleName, true);

            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        public void ClearDocument()
        {
            string jsStr = "";
            jsStr += JSTextHelper.ClearHtmlContent();
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            // Invoke blocks until the page is cleared, so anything queued after this call lands in
            // the emptied page.
            Application.Current.Dispatcher.Invoke(evaluateScriptDelegate, jsStr);
        }

        public void UpDownloadFileProcessChanged(string uuid, string percent)
        {
            // The \\' in the format becomes \' in the script. The onclick call keeps its quotes
            // inside the single-quoted innerHTML string, so notify receives uuid + "_cancel".
            string canncleStr = string.Format("<font class=\"optionname\" onclick=\"jsobject.notify(\\'{0}_cancel\\')\" style=\"cursor:pointer\">取消</font>", uuid);
            string jsStr = "";
            // percent is used verbatim as the CSS width, for example 45%.
            jsStr += "var processElement = document.getElementById('"+ uuid+"_bar');";
            jsStr += "if(processElement){ processElement.style.width='"+percent+"';}";
            jsStr += JSTextHelper.GetParentElement(uuid+"_downloadfile", "parentDownloadElement");
            jsStr += "if(parentDownloadElement){ parentDownloadElement.innerHTML='"+canncleStr+"';}";

            //转义双引号并去除回车
            jsStr = jsStr.Replace("\"", "\\\"").Replace("\r\n", "");
            // Unlike the other methods, this runs the script directly on the calling thread
            // instead of through the dispatcher.
            if (this.browser != null && this.browser.IsDocumentReady)
            {
                this.browser.ExecuteJavascript(jsStr);
            }
        }

        public void ChangeZoom(string zoom)
        {
            // zoom is inserted as a script expression, for example 1.25 for 125 percent.
            string jsStr = "document.body.style.zoom=" + zoom + ";";
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            Application.Current.Dispatcher.BeginInvoke(evaluateScriptDelegate, jsStr);
        }

        /// <summary>
        /// 检查浏览器垂直滚动条距离最下方的距离
        /// </summary>
        public bool CheckScrool(double threshold = 650)
        {
            try
            {
                string jsStr = "";
                jsStr += "(function(){";
                jsStr += "var pageHeight = document.body.scrollHeight;";
                jsStr += "var top = document.body.scrollTop;";
                // This is the distance from the top of the visible area to the bottom of the page,
                // with no window height subtracted. With scrollHeight 3000 and scrollTop 2000 the
                // result is 1000, which is above the default 650, so true is returned.
                jsStr += "return pageHeight - top;";
                jsStr += "})();";
                EvaluateScriptWithRetDelegate evaluateScriptDelegate = new EvaluateScriptWithRetDelegate(EvaluateScriptWithRetMethod);
                JSValue resultTop = (JSValue)Application.Current.Dispatcher.Invoke(evaluateScriptDelegate, jsStr);
                // Only an integer result counts. The empty value returned while the page is not
                // ready fails IsInteger, and any exception lands in the catch, so both give false.
                if (resultTop.IsInteger && int.Parse(resultTop.ToString()) > threshold)
                {
                    return true;
                }
            }
            catch 
            {
            }
            return false;
        }

        private string GetLoadStateHtml(string uuid, bool issend, int istate, bool isgroup)
        {
            // Only sent messages get a state tip; received ones always get an empty string. The
            // states are -1 loading, 2 send failed and 3 upload failed, with 0 and 1 shown as
            // below.
            string ret = "";
            if (issend)
            {
                if (isgroup)
                {
                    if (istate == -1)
                    {
                        ret = HtmlTextHelper.Msg_State_Loading;
                    }
                    else if (istate == 0)
                    {
                        // In a group, 0 and 1 both show loaded, and any state outside -1 to 3
                        // gives an empty tip.
                        ret = HtmlTextHelper.Msg_State_Loaded;
                    }
                    else if (istate == 1)
                    {
                        ret = HtmlTextHelper.Msg_State_Loaded;
                    }
                    else if (istate == 2)
                    {
                        ret = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.SendFailed);
                    }
                    else if (istate == 3)
                    {
                        ret = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.UploadFailed);
                    }
                }
                else
                {
                    if (istate == -1)
                    {
                        ret = HtmlTextHelper.Msg_State_Loading;
                    }
                    else if (istate == 0)
                    {
                        // In one-to-one chats, 0 shows read and 1 shows sent.
                        ret = HtmlTextHelper.Msg_State_Readed;
                    }
                    else if (istate == 1)
                    {
                        ret = HtmlTextHelper.Msg_State_Sended;
                    }
                    else if (istate == 2)
                    {
                        ret = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.SendFailed);
                    }
                    else if (istate == 3)
                    {
                        ret = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.UploadFailed);
                    }
                    else if (istate == 4)
                    {
                        // In one-to-one chats, 4 shows the same upload failure as 3, and unknown
                        // states fall back to loading.
                        ret = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.UploadFailed);
                    }
                    else
                    {
                        ret = HtmlTextHelper.Msg_State_Loading;
                    }
                }
            }
            return ret;
        }

        public void InsertSendText(string header, string content, string uuid, int istate, bool isgroup)
        {
            string stateTip = this.GetLoadStateHtml(uuid, true, istate, isgroup);

            string resultHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, stateTip);
            this.InsertElement(resultHtml, HrefType.NormalHref);
        }

        public void InsertRecvText(string userHeader, string content, string uuid, string userName, HrefType hrefType, bool isGroup)
        {
            string resultHtml;
            resultHtml = HtmlTextHelper.GetReceivedDiv(userName, userHeader, content, uuid, "", isGroup);
            this.InsertElement(resultHtml, hrefType);
        }

        public void InsertSendImage(string header, string source, string uuid, string dir, int istate, bool isgroup, string localPath)
        {
            string width = "48";
            string height = "48";
            //判断图片是否还在
            string imagePath = null;
            if (source == null)
            {
                imagePath = HtmlTextHelper.loadingImage;
            }
            else
            {
                // The file name is the text between the last '/' and the last '?'; for
                // .../img/a.png?t=1 that is a.png. The source must contain a '?' after the last
                // '/', or Substring throws.
                int startIndex = source.LastIndexOf('/') + 1;
                int endIndex = source.LastIndexOf('?');
                string draribexPath = source.Substring(startIndex, endIndex - startIndex);
                imagePath = dir + "\\" + draribexPath;
                if (!File.Exists(imagePath) && !File.Exists(localPath))
                {
                    imagePath = HtmlTextHelper.loadingImage;
                }
                else
                {
                    if (!File.Exists(imagePath) && File.Exists(localPath))
                    {
                        // The cached path is refilled from localPath when only the local file
                        // exists. File.Copy would throw on an existing target, which the check
                        // above rules out.
                        File.Copy(localPath, imagePath);
                    }
                    double newWidth = 0;
                    double newHeight = 0;
                    // Missing images keep the 48 by 48 placeholder size; found ones are scaled to
                    // fit within 160 by 130.
                    HtmlTextHelper.GetScaleWidthHeight(imagePath, 160, 130, out newWidth, out newHeight);
                    width = ((int)newWidth).ToString();
                    height = ((int)newHeight).ToString();
                }
            }

            string htmlStr = HtmlTextHelper.GetContentForImage(imagePath, width, height, uuid);
            string stateTip = this.GetLoadStateHtml(uuid, true, istate, isgroup);
            string resultHtml = HtmlTextHelper.GetSendedDiv(header, htmlStr, uuid, stateTip);
            this.InsertElement(resultHtml, HrefType.NormalHref);
        }

        public void InsertRecvImage(string userHeader, string imagePath, string uuid, string userName, HrefType hrefType, bool isgroup)
        {
            string width = "48";
            string height = "48";
            //判断图片是否还在

            if (File.Exists(imagePath))
            {
                double newWidth = 0;
                double newHeight = 0;
                HtmlTextHelper.GetScaleWidthHeight(imagePath, 160, 130, out newWidth, out newHeight);
                width = ((int)newWidth).ToString();
                height = ((int)newHeight).ToString();
            }
            else
            {
                imagePath = HtmlTextHelper.loadingImage;
            }

            string htmlStr = HtmlTextHelper.GetContentForImage(imagePath, width, height, uuid);
            string resultHtml;
            resultHtml = HtmlTextHelper.GetReceivedDiv(userName, userHeader, htmlStr, uuid, "", isgroup);
            this.InsertElement(resultHtml, hrefType);
        }

        public void InsertRecvSound(string userHeader, string uuid, string soundLenght, string userName, bool isComplete, HrefType hrefType, bool isGroup, bool issend)
        {
            string resultHtml = "";
            if (isComplete)
            {
                string innerStr = HtmlTextHelper.GetContentForSoundRecved(uuid, soundLenght, issend);
                resultHtml = HtmlTextHelper.GetReceivedDiv(userName, userHeader, innerStr, uuid, "", isGroup);
            }
            else
            {
                string innerStr = HtmlTextHelper.GetContentForSound(issend);
                resultHtml = HtmlTextHelper.GetReceivedDiv(userName, userHeader, innerStr, uuid, HtmlTextHelper.Msg_State_Loading, isGroup);
            }

            this.InsertElement(resultHtml, hrefType);
        }

        private void InsertMoreTime(string timeStr, string innerStr)
        {
            // Here timeStr holds the time block markup and innerStr the formatted time text,
            // matching how GetMoreTimeMsg passes them.
            timeStr = timeStr.Replace("\"", "\\\"").Replace("\r\n", "");
            string jsStr = "";
            jsStr += "getClass('timeDiv','" + innerStr + "');";
            jsStr += "var div = document.createElement('div');";
            jsStr += "div.innerHTML=\"" + timeStr + "\";";
            jsStr += "var firseElement = document.body.firstChild;";
            jsStr += "if(firseElement){document.body.insertBefore(div,firseElement);}";
            EvaluateScriptDelegate evaluateScriptDelegate = new EvaluateScriptDelegate(EvaluateScriptMethod);
            // Unlike the other inserts, this uses Invoke, so the call returns only after the time
            // block has been placed.
            Application.Current.Dispatcher.Invoke(evaluateScriptDelegate, jsStr);
        }

        public void InsertTime(string uuid, DateTime time)
        {
            string timeFormat = HtmlTextHelper.GetDateTimeFormat(time);
            string htmlStr = HtmlTextHelper.GetContentForTime(uuid, timeFormat);
            if (!string.IsNullOrWhiteSpace(htmlStr))
            {
                this.InsertElement(htmlStr, HrefType.NoHref);
            }
        }

        public void InsertNotice(string uuid, string notice, HrefType hrefType)
        {
            string htmlStr = HtmlTextHelper.GetContentForNotice(uuid, notice);
            if (!string.IsNullOrWhiteSpace(htmlStr))
            {
                this.InsertElement(htmlStr, hrefType);
            }
        }

        public void InsertSendFailedNotice(string notice, HrefType hrefType)
        {
            string htmlStr = HtmlTextHelper.GetContentForFailedNotice(notice);
            if (!string.IsNullOrWhiteSpace(htmlStr))
            {
                this.InsertElement(htmlStr, hrefType);
            }
        }

        public void UpdateSendMsgState(string uuid, int istate, bool isgroup = false)
        {
            string stateTip = this.GetLoadStateHtml(uuid, true, istate, isgroup);
            this.ReviseElement(uuid + "_LoadState", stateTip, HrefType.NoHref);
        }

        public void UpdateSendFileMsgStateForGroup(string uuid, string filename, string fileLenght)
        {
            string stateTip = this.GetLoadStateHtml(uuid, true, -1, true);
            this.ReviseElement(uuid + "_LoadState", stateTip, HrefType.NoHref);
            string innerTypeURL = HtmlTextHelper.GetFileTypeURL(filename, true);
            string innerStr = HtmlTextHelper.GetContentForFileLoad(uuid, innerTypeURL, fileLenght, filename, false, FileState.Uploading);
            this.ReviseElement(uuid + "_panel", innerStr, HrefType.NoHref);
        }

        public void ImageSendComplete(string uuid, string savePath, string localPath)
        {
            string width = "48";
            string height = "48";
            if (!File.Exists(savePath))
            {
                // The copy runs only when savePath is missing, and localPath must then exist or
                // File.Copy throws.
                File.Copy(localPath, savePath, false);
            }
            double newWidth = 0;
            double newHeight = 0;
            HtmlTextHelper.GetScaleWidthHeight(savePath, 160, 130, out newWidth, out newHeight);
            width = ((int)newWidth).ToString();
            height = ((int)newHeight).ToString();
            string content = HtmlTextHelper.GetContentForImage(savePath, width, height, uuid);
            this.ReviseElement(uuid + "_Content", content, HrefType.NormalHref);
        }

        public void SetImageSuccess(string uuid, string savePath, HrefType hrefType, bool isSend, int r, bool isGroup)
        {
            string width = "48";
            string height = "48";
            double newWidth = 0;
            double newHeight = 0;
            HtmlTextHelper.GetScaleWidthHeight(savePath, 160, 130, out newWidth, out newHeight);
            width = ((int)newWidth).ToString();
            height = ((int)newHeight).ToString();
            string image = HtmlTextHelper.GetContentForImage(savePath, width, height, uuid);
            string stateTip = this.GetLoadStateHtml(uuid, isSend, r, isGroup);
            this.ReviseElement(uuid + "_Content", image, hrefType);
            // Both revisions use hrefType, so NormalHref runs the locate steps twice.
            this.ReviseElement(uuid + "_LoadState", stateTip, hrefType);
        }

        public void SetImageFailed(string uuid)
        {
            string stateTip = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.DownloadImageFailed);
            this.ReviseElement(uuid + "_LoadState", stateTip, HrefType.NoHref);
        }

        public void ReceiveSoundComplate(string uuid, string ilenght, bool issend, int r, bool isGroup)
        {
            string innerStr = HtmlTextHelper.GetContentForSoundRecved(uuid, ilenght, issend);
            this.ReviseElement(uuid + "_Content", innerStr, HrefType.NoHref);

            string stateTip = this.GetLoadStateHtml(uuid, issend, r, isGroup);
            this.ReviseElement(uuid + "_LoadState", stateTip, HrefType.NoHref);
        }

        public void ReDownSound(string uuid)
        {
            this.ReviseElement(uuid + "_LoadState", HtmlTextHelper.Msg_State_Loaded, HrefType.NoHref);
        }

        public void ReceiveSoundFailed(string uuid)
        {
            string stateTip = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.SendFailed);
            this.ReviseElement(uuid + "_LoadState", stateTip, HrefType.NoHref);
        }

        public void PalySound(string uuid, string ilenght, bool issend)
        {
            string innerStr = HtmlTextHelper.GetContentForSoundPlay(uuid, ilenght, issend);
            this.ReviseElement(uuid + "_Content", innerStr, HrefType.NoHref);
        }

        public void InsertFileSendElement(string header, string uuid, string filename, string fileLenght, int istate, bool isgroup, bool isDirectory, FileState fileUpDownloadState)
        {
            string stateTip = this.GetLoadStateHtml(uuid, true, istate, isgroup);
            string innerTypeURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            // new Uri requires an absolute URI and throws UriFormatException otherwise.
            innerTypeURL = new Uri(innerTypeURL).ToString();
            HrefType hrefType = HrefType.NoHref;
            string innerStr = "";
            string retHtmlStr = "";
            // Only a file that is still uploading scrolls the view to the new block.
            switch (fileUpDownloadState)
            {
                case FileState.Uploading:
                    hrefType = HrefType.NormalHref;
                    break;
                default:
                    hrefType = HrefType.NoHref;
                    break;
            }
            innerStr = HtmlTextHelper.GetContentForFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, fileUpDownloadState);
            retHtmlStr = HtmlTextHelper.GetSendedDiv(header, innerStr, uuid, stateTip);
            this.InsertElement(retHtmlStr, hrefType);
        }

        public void InsertFileRecvElement(string userHeader, string uuid, string filename, string fileLenght, string userName, bool isDirectory, HrefType hrefType, bool isgroup, FileState fileUpDownloadState)
        {
            string innerTypeURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            innerTypeURL = new Uri(innerTypeURL).ToString();
            string resultHtml = "";
            string innerStr = "";

            innerStr = HtmlTextHelper.GetContentForFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, fileUpDownloadState);
            resultHtml = HtmlTextHelper.GetReceivedDiv(userName, userHeader, innerStr, uuid, "", isgroup);
            this.InsertElement(resultHtml, hrefType);
        }

        public void InsertOfflineFileSendElement(string header, string uuid, string filename, string fileLenght, int istate, bool isDirectory, FileState fileState)
        {
            string stateTip = this.GetLoadStateHtml(uuid, true, istate, false);
            string innerTypeURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            innerTypeURL = new Uri(innerTypeURL).ToString();

            string innerStr = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, fileState);
            string resultHtml = HtmlTextHelper.GetSendedDiv(header, innerStr, uuid, stateTip);

            this.InsertOrReviseElement(uuid, resultHtml, HrefType.NormalHref);
        }

        public void InsertOfflineFileRecvElement(string userHeader, string uuid, string filename, string fileLenght, int istate, bool isDirectory, HrefType hrefType, FileState fileState)
        {
            // issend is false, so the state tip is always empty here.
            string stateTip = this.GetLoadStateHtml(uuid, false, istate, false);
            string innerTypeURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            innerTypeURL = new Uri(innerTypeURL).ToString();

            string innerStr = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, fileState);
            string xmlStr = HtmlTextHelper.GetReceivedDiv("", userHeader, innerStr, uuid, stateTip, false);
            this.InsertOrReviseElement(uuid, xmlStr, hrefType);
        }

        public void ReviseFileElement(string uuid, string filename, string fileLenght, bool isDirectory, FileState filestate)
        {
            string innerTypeURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            innerTypeURL = new Uri(innerTypeURL).ToString();
            string innerStr = HtmlTextHelper.GetContentForFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, filestate);
            this.ReviseElement(uuid + "_Content", innerStr, HrefType.NoHref);
        }

        public void ReviseOfflineFileElement(string uuid, string filename, string fileLenght, bool isDirectory, FileState fileState)
        {
            string innerTypeURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            innerTypeURL = new Uri(innerTypeURL).ToString();

            string innerStr = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, fileState);
            this.ReviseElement(uuid + "_Content", innerStr, HrefType.NoHref);
        }

        public void UploadFileFailed(string uuid, int optiontype = 0)
        {
            string stateTip = "";
            stateTip = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.UploadFailed);
            this.ReviseElement(uuid + "_LoadState", stateTip, HrefType.NoHref);
            // 1 marks the send cancelled and 2 marks it failed, and both clear the option area.
            // Any other value marks it failed and keeps the options.
            if (optiontype == 1)
            {
                this.ReviseElement(uuid + "_option", "", HrefType.NoHref);
                this.ReviseElement(uuid + "_stateTip", "发送已取消", HrefType.NoHref);
            }
            else if (optiontype == 2)
            {
                this.ReviseElement(uuid + "_option", "", HrefType.NoHref);
                this.ReviseElement(uuid + "_stateTip", "发送失败", HrefType.NoHref);
            }
            else
            {
                this.ReviseElement(uuid + "_stateTip", "发送失败", HrefType.NoHref);
            }
        }

        /// <summary>
        /// 上传失败，文件块里显示失败原因（errorMsg为空时同两参的显示）
        /// </summary>
        public void UploadFileFailed(string uuid, int optiontype, string errorMsg)
        {
            this.UploadFileFailed(uuid, optiontype);
            // The error text is HTML-encoded because it becomes markup. A cancel (1) keeps its own
            // text.
            if (optiontype != 1 && !string.IsNullOrEmpty(errorMsg))
            {
                this.ReviseElement(uuid + "_stateTip", System.Net.WebUtility.HtmlEncode(errorMsg), HrefType.NoHref);
            }
        }

        /// <summary>
        /// 更新文件消息块（离线、直传、网盘分享文件，按收发方）
        /// </summary>
        public void ReviseOfflineFileElement(string uuid, string filename, string fileLenght, bool isDirectory, FileState fileState, bool isSend, bool isOffline, bool isSkydrive)
        {
            string innerTypeURL = new Uri(HtmlTextHelper.GetFileTypeURL(filename, !isDirectory)).ToString();
            string innerStr = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, fileState, isSend, isOffline, isSkydrive);
            this.ReviseElement(uuid + "_Content", innerStr, HrefType.NoHref);
        }

        public void UploadFileFailedForGroup(string uuid, string filename, string fileLenght)
        {
            string innerTypeURL = HtmlTextHelper.GetFileTypeURL(filename, true);
            innerTypeURL = new Uri(innerTypeURL).ToString();

            string stateTip = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.UploadFailed);
            this.ReviseElement(uuid + "_LoadState", stateTip, HrefType.NoHref);
            string innerStr = HtmlTextHelper.GetContentForFileLoad(uuid, innerTypeURL, fileLenght, filename, false, FileState.UploadFailed);
            this.ReviseElement(uuid + "_panel", innerStr, HrefType.NoHref);
        }

        public string GetReceiveTimeMsgString(string uuid, DateTime time)
        {
            string timeStr = null;
            timeStr = HtmlTextHelper.GetDateTimeFormat(time);
            string innerStr = HtmlTextHelper.GetContentForTime(uuid, timeStr);
            return "<div>" + innerStr.Replace("\r\n", "") + "</div>";
        }

        /// <summary>
        /// 导出记录中的时间：完整的日期与时间
        /// </summary>
        public string GetReceiveTimeMsgStringForExport(string uuid, DateTime time)
        {
            // Unlike GetReceiveTimeMsgString, the time bypasses GetDateTimeFormat and line breaks
            // are not stripped.
            string innerStr = HtmlTextHelper.GetContentForTime(uuid, time.ToString("yyyy-MM-dd HH:mm:ss"));
            return "<div>" + innerStr + "</div>";
        }

        public string GetReceiveNoticeString(string uuid, string noticeText)
        {
            // These strings are returned rather than inserted, so the ok anchor markup is removed
            // from them.
            string innerStr = HtmlTextHelper.GetContentForNotice(uuid, noticeText).Replace("<a id=\"ok\"></a>", "");
            return "<div>" + innerStr.Replace("\r\n", "") + "</div>";
        }

        public string GetSendTextString(string header, string content, string uuid, int r, bool isGroup)
        {
            string stateTip = this.GetLoadStateHtml(uuid, true, r, isGroup);
            string innerStr = HtmlTextHelper.GetSendedDiv(header, content, uuid, stateTip);
            return "<div>" + innerStr.Replace("<a id=\"ok\"></a>", "").Replace("\r\n", "") + "</div>";
        }

        public string GetReceiveTextString(string header, string text, string uuid, string userText, bool isgroup)
        {
            string innerStr = HtmlTextHelper.GetReceivedDiv(userText, header, text, uuid, HtmlTextHelper.Msg_State_Loaded, isgroup);
            return "<div>" + innerStr.Replace("<a id=\"ok\"></a>", "").Replace("\r\n", "") + "</div>";
        }

        public string GetSendImageString(string header, string source, string uuid)
        {
            string image = HtmlTextHelper.GetContentForImageNoResize(source, uuid);
            string innerStr = HtmlTextHelper.GetSendedDiv(header, image, uuid, HtmlTextHelper.Msg_State_Loaded);
            return "<div>" + innerStr.Replace("<a id=\"ok\"></a>", "").Replace("\r\n", "") + "</div>";
        }

        public string GetReceiveImageString(string header, string source, string uuid, string userText, bool isgroup)
        {
            string image = HtmlTextHelper.GetContentForImageNoResize(source, uuid);
            string innerStr = HtmlTextHelper.GetReceivedDiv(userText, header, image, uuid, HtmlTextHelper.Msg_State_Loaded, isgroup);
            return "<div>" + innerStr.Replace("<a id=\"ok\"></a>", "").Replace("\r\n", "") + "</div>";
        }

        public string GetReceiveSoundString(string header, string uuid, string soundLenght, string userText, bool isgroup)
        {
            string innerStr = HtmlTextHelper.GetReceivedDiv(userText, header, "[语音文件：" + soundLenght + "秒]", uuid, HtmlTextHelper.Msg_State_Loaded, isgroup);
            return "<div>" + innerStr.Replace("<a id=\"ok\"></a>", "").Replace("\r\n", "") + "</div>";
        }

        public string GetGroupSendFileString(string header, string uuid, string filename, string fileLenght, bool isDirect)
        {
            string innerTypeURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirect);
            innerTypeURL = new Uri(innerTypeURL).ToString();
            string innerStr = HtmlTextHelper.GetContentForFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirect, FileState.None);
            string resultHtml = HtmlTextHelper.GetSendedDiv(header, innerStr, uuid, HtmlTextHelper.Msg_State_Loaded);
            return "<div>" + resultHtml.Replace("<a id=\"ok\"></a>", "").Replace("\r\n", "") + "</div>";
        }

        public string GetGroupRecvFileString(string header, string uuid, string filename, string fileLenght, string userText, bool isDirect, bool isgroup)
        {
            string innerTypeURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirect);
            innerTypeURL = new Uri(innerTypeURL).ToString();
            string innerStr = HtmlTextHelper.GetContentForFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirect, FileState.None);
            string resultHtml = HtmlTextHelper.GetReceivedDiv(userText, header, innerStr, uuid, HtmlTextHelper.Msg_State_Loaded, isgroup);
            return "<div>" + resultHtml.Replace("<a id=\"ok\"></a>", "").Replace("\r\n", "") + "</div>";
        }

        public void GetMoreTimeMsg(string uuid, DateTime time)
        {
            string timeStr = HtmlTextHelper.GetDateTimeFormat(time);
            string htmlStr = HtmlTextHelper.GetContentForTime(uuid, timeStr);
            // The time markup goes first and the plain time text second, as InsertMoreTime
            // expects.
            this.InsertMoreTime(htmlStr, timeStr);
        }

        public void GetMoreNotice(string uuid, string noticeText)
        {
            string htmlStr = HtmlTextHelper.GetContentForNotice(uuid, noticeText);
            this.InsertMoreElement(htmlStr);
        }

        public void GetMoreSendText(string header, string text, string uuid, int istate, bool isgroup = false)
        {
            string stateTip = this.GetLoadStateHtml(uuid, true, istate, isgroup);
            string resultHtml = HtmlTextHelper.GetSendedDiv(header, text, uuid, stateTip);
            this.InsertMoreElement(resultHtml);
        }

        public void GetMoreReceiveText(string header, string text, string uuid, string userText, bool isgroup)
        {
            string resultHtml = HtmlTextHelper.GetReceivedDiv(userText, header, text, uuid, HtmlTextHelper.Msg_State_Loaded, isgroup);
            this.InsertMoreElement(resultHtml);
        }

        public void GetMoreSendImage(string header, string source, string uuid, string dir, int istate, bool isgroup = false)
        {
            try
            {
                string stateTip = this.GetLoadStateHtml(uuid, true, istate, isgroup);
                string width = "48";
                string height = "48";
                string htmlStr = "";
                if (source == null)
                {
                    htmlStr = HtmlTextHelper.loadingImage;
                }
                else
                {
                    int startIndex = source.LastIndexOf('/') + 1;
                    int endIndex = source.LastIndexOf('?');
                    // The same file name rule as InsertSendImage applies. A source without a '?'
                    // throws, and the catch below then leaves the message out of the page
                    // entirely.
                    string draribexPath = source.Substring(startIndex, endIndex - startIndex);
                    htmlStr = dir + "\\" + draribexPath;
                    if (!File.Exists(htmlStr))
                    {
                        htmlStr = HtmlTextHelper.loadingImage;
                    }
                    else
                    {
                        double newWidth = 0;
                        double newHeight = 0;
                        HtmlTextHelper.GetScaleWidthHeight(htmlStr, 160, 130, out newWidth, out newHeight);
                        width = ((int)newWidth).ToString();
                        height = ((int)newHeight).ToString();
                    }
                }

                string imageString = HtmlTextHelper.GetContentForImage(htmlStr, width, height, uuid);
                string resultHtml = HtmlTextHelper.GetSendedDiv(header, imageString, uuid, stateTip);
                this.InsertMoreElement(resultHtml);
            }
            catch
            { 
            }
        }

        public void GetMoreReceiveImage(string header, string image, string uuid, string userText, bool isgroup)
        {
            string width = "48";
            string height = "48";
            //判断图片是否还在
            if (File.Exists(image))
            {
                double newWidth = 0;
                double newHeight = 0;
                HtmlTextHelper.GetScaleWidthHeight(image, 160, 130, out newWidth, out newHeight);
                width = ((int)newWidth).ToString();
                height = ((int)newHeight).ToString();
            }
            else
            {
                image = HtmlTextHelper.loadingImage;
            }
            string htmlStr = HtmlTextHelper.GetContentForImage(image, width, height, uuid);
            string resultHtml = HtmlTextHelper.GetReceivedDiv(userText, header, htmlStr, uuid, HtmlTextHelper.Msg_State_Loaded, isgroup);
            this.InsertMoreElement(resultHtml);
        }

        public void GetMoreReceiveSound(string header, string uuid, string soundLenght, string userText, bool isComplete, bool isgroup, bool issend)
        {
            if (isComplete)
            {
                string innerStr = HtmlTextHelper.GetContentForSoundRecved(uuid, soundLenght, issend);
                string resultHtml = HtmlTextHelper.GetReceivedDiv(userText, header, innerStr, uuid, HtmlTextHelper.Msg_State_Loaded, isgroup);
                this.InsertMoreElement(resultHtml);
            }
            else
            {
                string innerStr = HtmlTextHelper.GetContentForSound(issend);
                string resultHtml = HtmlTextHelper.GetReceivedDiv(userText, header, innerStr, uuid, HtmlTextHelper.Msg_State_Loading, isgroup);
                this.InsertMoreElement(resultHtml);
            }
        }

        public void GetMoreSendFile(string header, string uuid, string filename, string fileLenght, bool isComplete, int istate, bool isgroup, bool isDirectory)
        {
            string innerTypeURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            innerTypeURL = new Uri(innerTypeURL).ToString();
            FileState filestate = FileState.None;
            if (isComplete)
            {
                // A sent file from history is shown either as complete or as still uploading.
                filestate = FileState.DownLoadComplate;
            }
            else
            {
                filestate = FileState.Uploading;
            }
            string stateTip = this.GetLoadStateHtml(uuid, true, istate, isgroup);
            string innerStr = HtmlTextHelper.GetContentForFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, filestate);
            string resultHtml = HtmlTextHelper.GetSendedDiv(header, innerStr, uuid, stateTip);
            this.InsertMoreElement(resultHtml);
        }

        public void GetMoreSendOfflineFile(string header, string uuid, string filename, string fileLenght, bool isComplete, int istate, bool isDirectory)
        {
            string innerTypeURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            innerTypeURL = new Uri(innerTypeURL).ToString();
            string stateTip = this.GetLoadStateHtml(uuid, true, istate, false);
            string resultHtml = "";

            if (isComplete)
            {
                string innerStr = HtmlTextHelper.GetContentForFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, FileState.DownLoadComplate);
                resultHtml = HtmlTextHelper.GetSendedDiv(header, innerStr, uuid, stateTip);
                this.InsertMoreElement(resultHtml);
            }
            else
            {
                string innerStr = "";
                if (istate == -1)
                {
                    innerStr = HtmlTextHelper.GetContentForFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, FileState.Uploading);
                    resultHtml = HtmlTextHelper.GetSendedDiv(header, innerStr, uuid, stateTip);
                    this.InsertMoreElement(resultHtml);
                }
                else if (istate == 3)
                {
                    innerStr = HtmlTextHelper.GetContentForFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, FileState.UploadFailed);
                    resultHtml = HtmlTextHelper.GetSendedDiv(header, innerStr, uuid, stateTip);
                    // Failed (3) and cancelled (4) uploads go through insert-or-revise. They
                    // replace a block already shown for this uuid or append at the end, while the
                    // other states are inserted like the rest of the history.
                    this.InsertOrReviseElement(uuid, resultHtml, HrefType.NormalHref);
                }
                else if (istate == 4)
                {
                    innerStr = HtmlTextHelper.GetContentForFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, FileState.UploadCancel);
                    resultHtml = HtmlTextHelper.GetSendedDiv(header, innerStr, uuid, stateTip);
                    this.InsertOrReviseElement(uuid, resultHtml, HrefType.NormalHref);
                }
                else if(istate == 5)
                {
                    innerStr = HtmlTextHelper.GetContentForFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, FileState.DealWith);
                    resultHtml = HtmlTextHelper.GetSendedDiv(header, innerStr, uuid, stateTip);
                    this.InsertMoreElement(resultHtml);
                }
                else
                {
                    innerStr = HtmlTextHelper.GetContentForFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, FileState.None);
                    resultHtml = HtmlTextHelper.GetSendedDiv(header, innerStr, uuid, stateTip);
                    this.InsertMoreElement(resultHtml);
                }
            }
        }

        public void GetMoreRecvFile(string header, string uuid, string filename, string fileLenght, string userText, bool isComplete, bool isDirectory, bool isgroup, bool issend)
        {
            string innerTypeURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            innerTypeURL = new Uri(innerTypeURL).ToString();
            string resultHtml = "";
            FileState filestate = FileState.None;
            if (!isComplete)
            {
                filestate = FileState.None;
            }
            else
            {
                filestate = FileState.DownLoadComplate;
            }
            string innerStr = HtmlTextHelper.GetContentForFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, filestate);
            if (issend)
            {
                resultHtml = HtmlTextHelper.GetSendedDiv(header, innerStr, uuid, HtmlTextHelper.Msg_State_Loaded);
            }
            else
            {
                resultHtml = HtmlTextHelper.GetReceivedDiv(userText, header, innerStr, uuid, HtmlTextHelper.Msg_State_Loaded, isgroup);
            }
            this.InsertMoreElement(resultHtml);
        }

        public void GetMoreRecvOfflineFile(string header, string uuid, string filename, string fileLenght, bool isComplete, int istate, bool isDirectory, bool isGroup, bool issend)
        {
            string innerTypeURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            innerTypeURL = new Uri(innerTypeURL).ToString();
            FileState filestate = FileState.None;
            // The tip is empty unless issend is true, and it always uses the one-to-one state
            // table.
            string stateTip = this.GetLoadStateHtml(uuid, issend, istate, false);
            string innerStr = "";
            string resultHtml = "";
            if (!isComplete)
            {
                // -1 shows downloading and 5 shows DealWith; other incomplete states show None.
                if (istate == -1)
                {
                    filestate = FileState.Downloading;
                }
                else if (istate == 5)
                {
                    filestate = FileState.DealWith;
                }
                else
                {
                    filestate = FileState.None;
                }
            }
            else
            {
                filestate = FileState.DownLoadComplate;
            }

            innerStr = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, innerTypeURL, fileLenght, filename, isDirectory, filestate);
            if (issend)
            {
                resultHtml = HtmlTextHelper.GetSendedDiv(header, innerStr, uuid, stateTip);
            }
            else
            {
                resultHtml = HtmlTextHelper.GetReceivedDiv(null, header, innerStr, uuid, stateTip, isGroup);
            }
            this.InsertMoreElement(resultHtml);
        }
    }
}
