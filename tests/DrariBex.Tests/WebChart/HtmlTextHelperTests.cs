/*
 * Tests that check the markup and script text that HtmlTextHelper and JSTextHelper build for chat
 * messages, date labels and file states. Each test runs on its own with no shared state, but the
 * date test reads the current clock through DateTime.Today.
 */
using System;
using WebChartLibrary.Template;
using Xunit;

namespace DrariBex.Tests.WebChart
{
    public class HtmlTextHelperTests
    {
        [Fact]
        public void SentTextWithEmojiAndLink_BecomesTheBlockAndScriptTheChatInserts()
        {
            string uuid = "m1";
            // The URL holds an ampersand and apostrophes so the test can check how they are
            // encoded in the output.
            string content = "你好" + HtmlTextHelper.GetContentForFace("file:///faces/1.gif", "24", "24")
                + HtmlTextHelper.GetContentForUrl("http://a.cn/?x=1&y='2'", uuid);
            string html = HtmlTextHelper.GetSendedDiv("file:///me.png", content, uuid, HtmlTextHelper.Msg_State_Loaded);

            Assert.StartsWith("<div class=\"chat_content_group_self\" id=\"m1\"><img class=\"chat_content_avatar_self\" src=\"file:///me.png\"", html);
            Assert.Contains("<div id=\"m1_Content\" contentType=\"msg\">你好<img class=\"chat_content_image\" oncontextmenu=\"clearSelect()\" src=\"file:///faces/1.gif\" width=\"24px\" height=\"24px\"/>", html);
            // Inside the onclick argument each apostrophe becomes two backslashes followed by
            // &#39;, and the ampersand becomes &amp;.
            Assert.Contains("onclick=\"jsobject.notify('m1_Url_http://a.cn/?x=1&amp;y=\\\\&#39;2\\\\&#39;')\"", html);
            // The visible link text is HTML-encoded but has no backslashes.
            Assert.Contains(">http://a.cn/?x=1&amp;y=&#39;2&#39;</div>", html);
            Assert.Contains("<div class=\"chart_load_state\" id=\"m1_LoadState\"></div><div class=\"chat_content_border_self\">", html);

            // Double quotes are backslash-escaped so the markup can sit inside a double-quoted
            // script string literal.
            string js = JSTextHelper.CreateDiv("newDiv", html.Replace("\"", "\\\"")) + JSTextHelper.InsertElementToBody("newDiv");
            Assert.StartsWith("var newDiv = document.createElement('div');newDiv.innerHTML=\"<div class=\\\"chat_content_group_self\\\" id=\\\"m1\\\">", js);
            // The generated markup ends with an empty anchor whose id is "ok", so the script ends
            // with it just before the append call.
            Assert.EndsWith("<a id=\\\"ok\\\"></a>\";document.body.appendChild(newDiv);", js);
        }

        [Fact]
        public void ReceivedGroupText_ShowsTheEncodedSenderAndHeaderMenuId()
        {
            // The sender name contains markup so the test can check that it is encoded both in the
            // title and in the context-menu id.
            string html = HtmlTextHelper.GetReceivedDiv("Tom<b>", "file:///he.png", "hi", "m2", "", true);

            Assert.StartsWith("<div class=\"chat_content_group\" id=\"m2\"><img class=\"chat_content_avatar\" src=\"file:///he.png\"", html);
            Assert.Contains("oncontextmenu=\"imageRightClick('m2_Header_Tom&lt;b&gt;')\"", html);
            Assert.Contains("<div class=\"chat_user_title\">Tom&lt;b&gt;</div>", html);
            Assert.Contains("<div id=\"m2_Content\" contentType=\"msg\">hi</div>", html);
            Assert.Contains("id=\"m2_LoadState\"></div>", html);
        }

        [Fact]
        public void MessageFromAYearAgoOnYesterdaysDayNumber_IsNotLabelledYesterday()
        {
            DateTime yesterday = DateTime.Today.AddDays(-1);
            Assert.Equal("昨天 12:30", HtmlTextHelper.GetDateTimeFormat(yesterday.AddHours(12).AddMinutes(30)));
            // The same date one year earlier must not get the yesterday label, so the day alone is
            // not enough to match.
            Assert.DoesNotContain("昨天", HtmlTextHelper.GetDateTimeFormat(yesterday.AddYears(-1).AddHours(12).AddMinutes(30)));
        }

        [Fact]
        public void FileState_GivesTheTextShownUnderTheFile()
        {
            // Each even index holds a state and the next index holds its expected text; None and
            // both completed states expect an empty string.
            var expected = new object[]
            {
                FileState.None, "", FileState.Uploading, "正在发送文件...", FileState.UploadFailed, "发送失败!",
                FileState.UploadCancel, "发送已取消!", FileState.Downloading, "正在下载文件...", FileState.DownloadFailed, "下载失败!",
                FileState.DealWith, "正在处理文件...", FileState.DownLoadComplate, "", FileState.UploadComplate, ""
            };
            for (int i = 0; i < expected.Length; i += 2)
            {
                Assert.Equal(expected[i + 1], HtmlTextHelper.GetFileState((FileState)expected[i]));
            }
        }
    }
}
