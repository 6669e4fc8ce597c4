/*
 * Fetches a web page and pulls a title, description and image address out of it into a
 * ParseResult, for previewing a shared link. ParseHtml routes WeChat article URLs to
 * GetWeiXinHtml, which reads the article body div. All other URLs go to GetHtml, which reads the
 * head title, the description meta tag and the favicon link. Both parsers load the response into
 * HtmlAgilityPack and turn any exception into a null result, so callers must check for null.
 */
using System;
using System.Linq;
using System.Text;
using HtmlAgilityPack;
using System.Net;
using System.IO;

using System.Web;

namespace DrariBex.Contacts.HTMLParse
{
    public class HtmlParse
    {
        /// <summary>
        /// Shared instance that ParseHtml uses for both parsers.
        /// </summary>
        public static HtmlParse Instance = new HtmlParse();


        /// <summary>
        /// 解析html
        /// </summary>
        /// <param name="url"></param>
        public static ParseResult ParseHtml(string url)
        {
            // A plain substring test, so any URL that contains this host name anywhere, including
            // in its path or query, goes to the WeChat parser.
            if(url.Contains("mp.weixin.qq.com")) //微信公众号处理
            {
                return Instance.GetWeiXinHtml(url);
            }

            return Instance.GetHtml(url);
        }

        private static bool CheckUri(string strUri)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.CreateDefault(new Uri(strUri));
                req.Method = "HEAD";
                HttpWebResponse resp = (HttpWebResponse)req.GetResponse(); //取回网页Response
                return true;
            }
            catch
            {
                return false;
            }
        }

        public ParseResult GetHtml(string url)
        {
            try
            {
                HttpWebRequest Req = HttpWebRequest.Create(new Uri(url)) as HttpWebRequest;
                Req.Method = "GET";
                // Two-second limit on the request; a timeout throws, and the catch returns null.
                Req.Timeout = 2000;
                using (HttpWebResponse Rsp = Req.GetResponse() as HttpWebResponse) //取回网页返回值                
                {
                    ParseResult result = new ParseResult();

                    // Only two encodings are used: a charset starting with "gb" (e.g. "GBK" or
                    // "gb18030") is read as gb2312, and anything else as UTF-8.
                    string htmlCharSet = Rsp.CharacterSet.ToLower().StartsWith("gb") ? "gb2312" : "utf-8";
                    Stream s = Rsp.GetResponseStream();
                    HtmlAgilityPack.HtmlDocument d = new HtmlAgilityPack.HtmlDocument();
                    System.Text.Encoding charset = Encoding.GetEncoding(htmlCharSet);
                    d.Load(s, charset);

                    HtmlNode title = d.DocumentNode.SelectSingleNode("//title");
                    HtmlNodeCollection desc = d.DocumentNode.SelectNodes("//head/meta");
                    // Falls back to the URL itself when no description meta tag is found.
                    string descStr = url;
                    if (desc != null)
                    {
                        foreach (HtmlNode node in desc)
                        {
                            // The first meta tag whose markup mentions "description" anywhere
                            // wins; its content attribute is HTML-decoded, e.g. "&amp;" becomes
                            // "&".
                            if (node.OuterHtml.Contains(@"description"))
                            {
                                descStr = node.GetAttributeValue("content", url);
                                descStr = HttpUtility.HtmlDecode(descStr);
                                break;
                            }
                        }
                    }

                    //-- 取得fav.ico图标／icon图标
                    // < link rel = "shortcut icon" href = "./favicon.ico" />
                    HtmlNode faviconNode = d.DocumentNode.SelectSingleNode(@"//link[@rel='shortcut icon']");
                    string imgUrl = "";
                    if (faviconNode != null)
                    {
                        imgUrl = faviconNode.GetAttributeValue("href", "");
                    }
                    if (string.IsNullOrEmpty(imgUrl))
                    {  // 没有获取到，使用默认的favicon地址
                        imgUrl = url + "/favicon.ico";
                    }
                    else if (imgUrl.StartsWith("//"))
                    {
                        imgUrl = "https:" + imgUrl;
                    }
                    else if (imgUrl.StartsWith("/") || !imgUrl.StartsWith("https:"))
                    {
                        imgUrl = url + imgUrl;
                    }

                    string titleStr = "";
                    if (title != null)
                    {
                        titleStr = title.InnerText;
                    }

                    // SetValue substitutes a default title when the page has none.
                    result.SetValue(titleStr, descStr, imgUrl);

                    return result;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public ParseResult GetWeiXinHtml(string url)
        {
             try
            {
                HttpWebRequest Req = HttpWebRequest.Create(new Uri(url)) as HttpWebRequest;
                Req.Method = "GET";
                // No Timeout is set here, unlike GetHtml, so the request uses HttpWebRequest's
                // default limit.
                using (HttpWebResponse Rsp = Req.GetResponse() as HttpWebResponse) //取回网页返回值                
                {
                    ParseResult result = new ParseResult();

                    Stream s = Rsp.GetResponseStream();
                    HtmlAgilityPack.HtmlDocument d = new HtmlAgilityPack.HtmlDocument();
                    // Always decoded as UTF-8, whatever charset the response declares.
                    d.Load(s, Encoding.UTF8);
                    HtmlNode title = d.DocumentNode.SelectSingleNode("//head/title");
                    HtmlNodeCollection contentSc = d.DocumentNode.SelectNodes(@"//div");
                    HtmlNode contentNode = null;
                    string descStr = url;

                    // The description is the whole text of the js_content div, with newlines
                    // removed and entities decoded. If the page has no div at all, or none with
                    // that id, contentSc or contentNode stays null; the next access then throws
                    // and the catch returns null.
                    foreach (HtmlNode contentNode2 in contentSc)
                    {
                        if (contentNode2.GetAttributeValue("id", "") == "js_content")
                        {
                            contentNode = contentNode2;
                            descStr = contentNode2.InnerText.Replace("\n", "").Trim();
                            descStr = HttpUtility.HtmlDecode(descStr);
                            break;
                        }
                    }

                    // The XPath starts with //, so it searches the whole document for the first
                    // img inside a js_content div. That image's data-src attribute, or an empty
                    // string, becomes the image address.
                    var contentImgSc = contentNode.SelectSingleNode(@"//div[@id='js_content']//img");
                    string imgUrl = "";
                    imgUrl = contentImgSc != null ? contentImgSc.GetAttributeValue("data-src", "") : "";

                    string titleStr = "";
                    if (title != null)
                    {
                        titleStr = title.InnerText.Replace("\n", "").Trim();
                    }

                    result.SetValue(titleStr, descStr, imgUrl);

                    return result;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public class ParseResult
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string ImgUrl { get; set; }

        /// <summary>
        /// Internal, so only this assembly fills a result; a null or empty title becomes the
        /// default share-content text.
        /// </summary>
        internal void SetValue(string title, string descStr, string imgStr)
        {
            Title = string.IsNullOrEmpty(title) ? "分享内容" : title;
            Description = descStr;
            ImgUrl = imgStr;
        }
    }
}
