/*
 * xUnit tests for how chat messages are displayed. They check that face codes, @mentions, line
 * breaks and links turn into HTML, that search words are highlighted, that an anchor is converted,
 * and that the factory maps each message type string to its handler class. Expected strings are
 * built from the HtmlTextHelper methods, so the tests follow those methods' markup.
 */
using System;
using System.Collections.Generic;
using DrariBex.Common;
using DrariBex.Contacts.ChatMessageHandle;
using DrariBex.Core;
using DrariBex.Core.GardaVia;
using WebChartLibrary.Template;
using Xunit;

namespace DrariBex.Tests.Contacts
{
    public class ChatMessageTests
    {
        [Fact]
        public void TextWithFaceMentionAndLink_BecomesTheHtmlTheChatShows()
        {
            // The expected face path goes through Uri.ToString, the same form it should have in
            // the converted HTML.
            string face = new Uri(GardaViaNewFaceDictionary.DicFace1["[微笑]"], UriKind.RelativeOrAbsolute).ToString();
            // A mention of a listed member gets the member markup, the own name "我" gets the self
            // markup, "\r\n" becomes "<br/>", and "&amp;" inside the link is unescaped in the link
            // URL.
            string html = FaceTextToUrlHelper.Convert("你好[微笑]&nbsp;@张三&nbsp;@我\r\n看http://a.cn/x?a=1&amp;b=2", "m1", new List<string> { "张三", "我" }, "我", null);

            Assert.Equal("你好" + HtmlTextHelper.GetContentForFace(face, "24", "24") + "&nbsp;" + HtmlTextHelper.GetContentForAltName("@张三")
                + "&nbsp;" + HtmlTextHelper.GetContentForAltSelf("@我") + "<br/>看" + HtmlTextHelper.GetContentForUrl("http://a.cn/x?a=1&b=2", "m1"), html);
        }

        [Fact]
        public void WithoutMembers_AtAndUnknownCodesStayText()
        {
            string html;
            // With no member list, "@name" stays plain text, and a bracket code that is not in the
            // face table also stays as it was.
            FaceTextToUrlHelper.GetFaceUrl("@张三 [不是表情]", "m2", out html);

            Assert.Equal("@张三 [不是表情]", html);
        }

        [Fact]
        public void SearchHighlight_MarksTheWordsAndKeepsTheEscapedText()
        {
            string mark = "<span style=\"background-color:#FFFF00\">";

            // Every match of the search word is wrapped in the yellow span; "&nbsp;" in the text
            // is kept, and a space in the search word still matches it.
            Assert.Equal("it'" + mark + "s</span>&nbsp;" + mark + "s</span>nowing", FaceTextToUrlHelper.Convert("it's&nbsp;snowing", "m3", null, null, "s"));
            Assert.Equal(mark + "good&nbsp;morning</span>", FaceTextToUrlHelper.Convert("good&nbsp;morning", "m4", null, null, "good morning"));
            Assert.Equal(mark + "it's</span>&nbsp;ok", FaceTextToUrlHelper.Convert("it's&nbsp;ok", "m5", null, null, "it's"));
        }

        [Fact]
        public void HtmlMessage_AnchorWithPlainText_IsConvertedWithoutError()
        {
            // An anchor whose text is plain gives an img element with that text as its src.
            Assert.Equal("<img src=\"说明\"></img><br />", HtmlMessageHelper.ConvertHtmlMessage("<A href=\"#\">说明</A>"));
        }

        [Fact]
        public void Factory_PicksTheHandlerForEachMessageType()
        {
            var expected = new Dictionary<string, Type>
            {
                { "0", typeof(TextMessageHandle) }, { "1", typeof(ImageMessageHandle) }, { "2", typeof(SoundMessageHandle) },
                { "3", typeof(NormalFileMessageHandle) }, { "offlineFile", typeof(OfflineFileMessageHandle) },
                { "102", typeof(LinkMessageHandle) }, { "mergeForward", typeof(PacketForwardMessageHandle) },
                { "notice", typeof(NoticeMessageHandle) }, { "10", typeof(ShakeNotice) },
            };
            foreach (var pair in expected)
            {
                // Each type key is sent with empty extras so the factory can be tested on the type
                // alone.
                var item = new GardaViaMessageItemViewModel { Type = pair.Key, IsSend = true, UUID = "u" + pair.Key, extras = new GardaViaSysMsgExtras() };
                Assert.IsType(pair.Value, ChatMessageFactory.GetChatMessageHandle(item, null, null));
            }

            // A withdrawn message gets the withdraw notice even though its type is "0", which
            // otherwise means text.
            var withdrawn = new GardaViaMessageItemViewModel { Type = "0", UUID = "w1", WithdrawMsg = WithdrawInfo.withdrawInfo };
            Assert.IsType<WithdrawNotice>(ChatMessageFactory.GetChatMessageHandle(withdrawn, null, null));
            // An unknown type string gives no handler at all.
            Assert.Null(ChatMessageFactory.GetChatMessageHandle(new GardaViaMessageItemViewModel { Type = "unrecoMsg" }, null, null));
        }
    }
}
