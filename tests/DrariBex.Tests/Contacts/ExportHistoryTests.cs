/*
 * Builds the chat-history export page the way the summary below describes and checks the result.
 * The page template and stylesheet are read from the Template folder beside the test binaries. One
 * text message is rendered through the handler ChatMessageFactory picks, and a head is built from
 * title, style and script. AppendFormat then fills the template with head as {0} and body as {1}.
 * Last, the chat window template is checked for two script functions.
 */
using System;
using System.IO;
using System.Text;
using DrariBex.Contacts.ChatMessageHandle;
using DrariBex.Core.GardaVia;
using WebChartLibrary.Template;
using Xunit;

namespace DrariBex.Tests.Contacts
{
    public class ExportHistoryTests
    {
        /// <summary>
        /// ChartHistoryCtrl.btnExport_Click：exe 旁 Template 中的导出页面以 {0} 接头部（标题、样式表、脚本）、以 {1} 接各条消息
        /// </summary>
        [Fact]
        public void ExportPage_IsBuiltFromTheShippedTemplates()
        {
            // BaseDirectory is the test output folder, so the Template files must be copied there.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template");
            string htmlContent = File.ReadAllText(Path.Combine(dir, "exportwebcharttemplate.html"));
            string input = File.ReadAllText(Path.Combine(dir, "WebChartStyles.css"));
            MessageHandleBase messageHandle = ChatMessageFactory.GetChatMessageHandle(new GardaViaMessageItemViewModel { Type = "0", UUID = "e1", Msg = "你好", UserName = "张三" }, null, null);
            // The header is set after the handler is made; the export output uses it as the image
            // src, which the third assertion checks.
            messageHandle.header = "./picture/h.png";
            StringBuilder bodyString = new StringBuilder(messageHandle.GetExportMessage());
            StringBuilder headBuilder = new StringBuilder();
            headBuilder.AppendFormat("<title>与{0}的聊天记录</title>", "张三");
            headBuilder.AppendFormat("<style type=\"text/css\">{0}</style>", input);
            headBuilder.Append(HtmlTextHelper.JavaScriptString);

            StringBuilder htmlStringBuilder = new StringBuilder();
            // The template is the format string, so any literal brace in it must be doubled or
            // AppendFormat throws FormatException. The stylesheet goes in as an argument, so its
            // braces need no escaping.
            htmlStringBuilder.AppendFormat(htmlContent, headBuilder, bodyString);
            string html = htmlStringBuilder.ToString();

            // Removing "\r" lets the check pass whether the template has CRLF or LF line ends.
            Assert.Contains("<head>\n<meta charset=\"utf-8\" />\n<title>与张三的聊天记录</title><style type=\"text/css\">" + input + "</style>", html.Replace("\r", ""));
            Assert.Contains("<body>\n" + bodyString + "\n</body>", html.Replace("\r", ""));
            Assert.Contains("src=\"./picture/h.png\"", html);
            Assert.Contains(">你好</div>", html);

            // 聊天窗口的页面有程序调用的脚本函数
            string chatPage = File.ReadAllText(Path.Combine(dir, "webcharttemplate.html"));
            Assert.Contains("function scrollAddHidden()", chatPage);
            Assert.Contains("function scrollChange()", chatPage);
        }
    }
}
