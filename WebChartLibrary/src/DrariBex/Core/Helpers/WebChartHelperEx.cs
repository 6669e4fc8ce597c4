/*
 * Renders a chat conversation inside an Awesomium WebControl: each message, notice or time label
 * is built from a C# format template and injected into a page as a JavaScript string. Static Init
 * writes the two base pages and a jQuery copy to a cache folder and sets the shared paths. Each
 * instance then wraps one browser, and its public methods pick a template and a state marker for
 * the message. Private helpers such as InsertElement, InsertMoreElement, InsertOrReviseElement and
 * ReviseElement escape that HTML into a script and queue it on the WPF dispatcher.
 * EvaluateScriptMethod runs the script only if the document is ready. Elements get ids derived
 * from a message uuid (uuid_Content, uuid_LoadState, uuid_panel, uuid_bar), so later calls find
 * and rewrite earlier bubbles, and clicks in the page come back through jsobject.notify with keys
 * built from the same uuid.
 */
using System;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Windows;

using Awesomium.Core;
using Awesomium.Windows.Controls;

using HtmlAgilityPack;

namespace DrariBex.Core.Helpers
{
    /// <summary>
    /// Each instance holds its own browser reference, but every path, template and the
    /// save-to-drive flag is static. That state is shared by all instances, so calling Init once
    /// affects every helper.
    /// </summary>
    public class WebChartHelperEx
    {
        /// <summary>
        /// Target of every generated script. If it is null or its document is not ready,
        /// EvaluateScriptMethod and UpDownloadFileProcessChanged drop the script without raising an
        /// error.
        /// </summary>
        WebControl browser;

        /// <summary>
        /// Set by Init to the user header directory the caller passes in.
        /// </summary>
        public static string ImageHeaderDir = null;
        /// <summary>
        /// Set by Init to the capture image directory the caller passes in.
        /// </summary>
        public static string ImageCapturerDir = null;
        /// <summary>
        /// Set by Init to the GardaViaNew folder under the application's Images directory.
        /// </summary>
        public static string ImageFaceDir = null;

        /// <summary>
        /// Set by Init to the relative path ./FileType. GetFileTypeURL builds its icon paths from
        /// the startup folder instead, so icon lookup does not depend on this value.
        /// </summary>
        public static string FileTypeDir = null;

        /// <summary>
        /// Forward-slash path of the chat page that Init writes from BaseChatHtmlStr into the
        /// CSSTemp cache folder. The slashes make it usable as a browser-style location.
        /// </summary>
        public static string ChartCSS = null;

        /// <summary>
        /// Forward-slash path of the image viewer page that Init writes from BaseChatImageHtmlStr
        /// next to the chat page.
        /// </summary>
        public static string ChartImageCSS = null;

        /// <summary>
        /// Placeholder picture under the startup folder's Images directory, null until Init runs.
        /// The image methods show it at 48 by 48 whenever the real picture file is missing.
        /// </summary>
        public static string LoadingImage = null;

        #region 加载页面初始html

        /// <summary>
        /// Skeleton of the chat page. It sets the hash to #ok and loads jQuery by a relative name,
        /// which is why Init copies the script next to the written file. getClass removes the
        /// wrapper of any timeDiv whose HTML contains a given text. setNewMessageEle and
        /// setNewMessageEleNull keep the newOk marker. scrollFunc counts upward wheel turns at the
        /// top and, after more than ten, notifies 'moreMessage'. scrollFun notifies 'scrollToRead'
        /// once downward scrolling brings the marker within the client height. Drag events are
        /// cancelled. The CSS defines the class names the templates use.
        /// </summary>
        public static string BaseChatHtmlStr = @"
        <head>
        <script type=""text/javascript"">window.location.hash = ""#ok"";</script>
        <script src=""jquery-3.1.0.min.js"" type=""text/javascript""></script>
        <script type=""text/javascript"">
            function scrollShow() {
	            $('body').css('overflow', 'auto');
            }
            function scrollHidden() {
	            $('body').css('overflow', 'hidden').height();
            }
            function scrollAddHidden() {
	            $('body').addClass(""hidden"");
	            $('body').css('overflow', 'hidden').height();
	            $('body').css('overflow', 'auto');
            }
            function scrollChange() {
	            $("".hidden,.show"").toggleClass(""hidden"").toggleClass(""show"");
                var pos = $(document).scrollTop();
	            $('body').css('overflow', 'hidden').height();
	            $('body').css('overflow', 'auto');
                window.scrollTo(0,pos);
            }
            function right(parm){  
                var e=window.event;  
                if(e.button==""2""){ 
                    jsobject.notify(parm);
                }  
            }  
        </script>
        <script type=""text/javascript"">
            function toggle(_this){
                var img = _this.getElementsByTagName('img')[0];
                if(img){
                    img.src = '../Images/更多转发_05.png';
                }
                var span = _this.getElementsByTagName('span')[0];
                if(span){
                    span.style.color = ""#ffffff"";
                }
            }
            function toggle1(_this){
                var img = _this.getElementsByTagName('img')[0];
                if(img){
                    img.src = '../Images/更多转发_03.png';
                }
                var span = _this.getElementsByTagName('span')[0];
                if(span){
                    span.style.color = ""#000000"";
                }
            }
        </script>
        <script type=""text/javascript"">
            function getClass(className,innerhtlmStr) //类名className的元素,内部代码innerhtlmStr的元素
            {   
                var tags=document.getElementsByTagName('div');//获取标签
                var tagArr=[];//用于返回类名为className的元素
                for(var i=0;i < tags.length; i++)
                {
                    if(tags[i].className == className)
                    {
                        tagArr[tagArr.length] = tags[i];//保存满足条件的元素
                    }
                }
                if(tagArr.length>0)
                {
                    for(var j=0;j < tagArr.length; j++)
                    {
                        if(tagArr[j].innerHTML.indexOf(innerhtlmStr) >= 0)
                        {
                            var parentElement = tagArr[j].parentNode.parentNode;
                            if(parentElement){parentElement.removeChild(tagArr[j].parentNode);};
                        }   
                    }              
                }
            }
        </script>
        <script type=""text/javascript"">
        /*$(document).ready(function() {
            $(window).scroll(function() {
                if ($(document).scrollTop() <= 0) {
                    jsobject.notify('moreMessage');
                }
            });
        });  */
        var firstNewMessageEle;
        function setNewMessageEle(e) {
	            firstNewMessageEle = e;
        }
        function setNewMessageEleNull() {
	            firstNewMessageEle = null;
        }
        var triggerTimes = 0;
        var scrollFunc = function (e) {
            var direct = 0;
            e = e || window.event;
            if (e.wheelDelta) {  //判断浏览器IE，谷歌滑轮事件             
                if (e.wheelDelta > 0) { //当滑轮向上滚动时    
                    if ($(document).scrollTop() <= 0) {
                        triggerTimes++;
                        if(triggerTimes>10){
                            var el = document.getElementById('moreMessage');
                            if(el){
                            jsobject.notify('moreMessage');
                            }
                            triggerTimes = 0;
                        }
                    }
                    else{
                        triggerTimes = 0;                        
                    }            
                }
                if (e.wheelDelta < 0) { //当滑轮向下滚动时      
                    triggerTimes = 0; 
                    /*if(firstNewMessageEle!=null){
                        var firstTop = firstNewMessageEle.getBoundingClientRect().top;
                        var clientHeight = document.body.clientHeight;
                        if(firstTop<clientHeight){
                            jsobject.notify('scrollToRead');
                        }
                    }*/     
                }
            } else if (e.detail) {  //Firefox滑轮事件
                if (e.detail> 0) { //当滑轮向上滚动时                
                }
                if (e.detail< 0) { //当滑轮向下滚动时                
                }
            }
        }
        var beforeScrollTop;
        function scrollFun() {
            if(beforeScrollTop){
            var afterScrollTop = document.body.scrollTop,
                delta = afterScrollTop - beforeScrollTop;
            if( delta === 0 ) return false;
            if( delta > 0 ){
                if(firstNewMessageEle!=null){
                    var firstTop = firstNewMessageEle.getBoundingClientRect().top;
                    var clientHeight = document.body.clientHeight;
                    if(firstTop<clientHeight){
                        jsobject.notify('scrollToRead');
                    }
                }    
            }
            beforeScrollTop = afterScrollTop;
            }
            else{beforeScrollTop = document.body.scrollTop;}
        }   
        //给页面绑定滑轮滚动事件
        if (document.addEventListener) {
            document.addEventListener('DOMMouseScroll', scrollFunc, false);
        }
        //滚动滑轮触发scrollFunc方法
        window.onmousewheel = document.onmousewheel = scrollFunc; 
        window.onscroll = scrollFun;
        function imageRightClick(content){
            jsobject.notify(content);
            event.returnValue=false;
            event.cancelBubble=true;
            return false;
        }
        function imageRightClickNoShowMenu()
        {
            event.returnValue=false;
            event.cancelBubble=true;
            return false;
        }
        </script>
        <script type=""text/javascript"">
        document.addEventListener(""dragenter"", function(e){  
        e.stopPropagation();  
        e.preventDefault();  
        }, false);  
        document.addEventListener(""dragleave"", function(e){  
        e.stopPropagation();  
        e.preventDefault();  
        }, false);  
        document.addEventListener(""dragover"", function(e){ 
        e.stopPropagation();  
        e.preventDefault();  
        }, false); 
        document.addEventListener(""drop"", function(e){  
        e.stopPropagation();  
        e.preventDefault();  
        }, false); 
        </script>
        <style type=""text/css"">
        body{
        font-family:Microsoft YaHei;
        font-size:12px;    
        }
        /*滚动条宽度*/  
        ::-webkit-scrollbar {  
        width: 10px;  
        height: 0px;
        }  
   
        /* 轨道样式 */  
        ::-webkit-scrollbar-track {  
        background-color: #FFFFFF; 
        }  
   
        /* Handle样式 */  
        .hidden::-webkit-scrollbar-thumb {  
        border-radius: 10px;  
        background: rgba(1,1,1,0);   
        }  
        .show::-webkit-scrollbar-thumb {  
        border-radius: 10px;  
        background: rgba(0,0,0,0.2);   
        }  
  
        /*当前窗口未激活的情况下*/  
        ::-webkit-scrollbar-thumb:window-inactive {  
        background: rgba(0,0,0,0.1);   
        }  
  
        /*hover到滚动条上*/  
        ::-webkit-scrollbar-thumb:vertical:hover{  
        background-color: rgba(0,0,0,0.3);  
        } 
        ::-webkit-scrollbar-thumb:horizontal:hover{  
        background-color: rgba(0,0,0,0.3);  
        }   
        /*滚动条按下*/  
        ::-webkit-scrollbar-thumb:vertical:active{  
        background-color: rgba(0,0,0,0.7);  
        }
        ::-webkit-scrollbar-thumb:horizontal:active{  
        background-color: rgba(0,0,0,0.7);  
        }
        textarea{width: 500px;height: 300px;border: none;padding: 5px;}
        *{margin:0;padding:0;}     

	    .chat_content_group_self {
        padding: 10px;
        text-align: right;
        }
        .chat_content_group {
        padding: 10px;
        text-align: left;
        }
        .chat_content {
            display: inline-block;
            min-height: 16px;
            max-width: 60%;
            border:none;
            background: #cae1fe;
            color:#333333;
            
            font-family:Microsoft YaHei;
            font-size:14px;
            -webkit-border-radius: 5px;
            -moz-border-radius: 5px;
            border-radius: 10px;
            padding: 8px 10px;
            word-break: break-all;
            line-height: 1.4;
            position:relative;
        }
        .chat_content_self 
        {
            text-align: left;
            background: #e9ecf6;
            color:#333333;
            border: none;
            display: inline-block;
            min-height: 16px;
            max-width: 60%;
            font-family:Microsoft YaHei;
            font-size:14px;
            -webkit-border-radius: 5px;
            -moz-border-radius: 5px;
            border-radius: 10px;
            padding: 8px 10px;
            word-break: break-all;
            line-height: 1.4;
            position:relative;
        }
        
        .chat_content_avatar {
        float: left;
        width: 40px;
        height: 40px;
        margin-right: 10px;
        border-radius: 20px;
        -webkit-user-select: none;
        }

        .chat_content_avatar_self {
            float: right;
            margin: 0 0 0 10px;
            border-radius: 20px;
            -webkit-user-select: none;
        }
        
        .chart_load_state
        {
            display: inline-block;
            vertical-align:top;
            color:#666666;
            font-size:11px;
            -webkit-user-select: none;
        }

        .arrow_self {
        position:absolute;
        top:8px;
        right:-10px; /* 圆角的位置需要细心调试哦 */
        width:0;
        height:0;
        font-size:0;
        border:solid 5px;
        border-color:#fff #fff #fff #e9ecf6;
        -webkit-user-select: none;
        }
        .arrowChild_self {
        position:absolute;
        top:8px;
        right:-9px; /* 圆角的位置需要细心调试哦 */
        width:0;
        height:0;
        font-size:0;
        border:solid 5px;
        border-color:transparent transparent transparent #e9ecf6;
        -webkit-user-select: none;
        }
        .arrowChild_self1 {
        position:absolute;
        top:8px;
        right:-10px; /* 圆角的位置需要细心调试哦 */
        width:5px;
        height:5px;
        margin-right:5px;
        margin-top:5px;
        font-size:0;
        background-color :#fff;
        -webkit-user-select: none;
        }
        .arrow_buddy {
        position:absolute;
        top:8px;
        left:-10px; /* 圆角的位置需要细心调试哦 */
        width:0;
        height:0;
        font-size:0;
        border:solid 5px;
        border-color:#fff #cae1fe #fff #fff;
        -webkit-user-select: none;
        }
        .arrowChild_buddy {
        position:absolute;
        top:8px;
        left:-9px; /* 圆角的位置需要细心调试哦 */
        width:0;
        height:0;
        font-size:0;
        border:solid 5px;
        border-color:transparent #cae1fe transparent transparent;
        -webkit-user-select: none;
        }
        .arrowChild_buddy1 {
        position:absolute;
        top:8px;
        left:-10px; /* 圆角的位置需要细心调试哦 */
        width:5px;
        height:5px;
        margin-left:5px;
        margin-top:5px;
        font-size:0;
        background-color :#fff;
        -webkit-user-select: none;        
        }
        /*用于显示用户名*/
        .chat_user_title {
            color:#000;
            background: #ffffff;
            font-family:Microsoft YaHei;
            font-size:12px;
            line-height: 1.4;  
            -webkit-user-select: none;          
        }

        .file_type_img{        
        padding: 8px 5px 8px 10px;
        float:left;
        width:40;
        height:40;
        }    
        .file_info_text{
        padding: 8px 10px 8px 5px;
        float:right;
        width:200;
        height:40;
        text-align: left;
        line-height: 1.6;
        }   
        .file_info_text>.filename{        
        color:#30343f;
        font-family:Microsoft YaHei;
        font-size:12px;
        }    
        .file_info_text>.filetip{        
        color:#8a8a8a;
        font-family:Microsoft YaHei;
        font-size:12px;
        }      
        .file_option_text{
        display: inline-block;
        text-align: right;
        margin:8px 8px 8px 8px;
        float:right;
        }  
        .file_option_text>.optionname{     
        color:#478de4;
        font-family:Microsoft YaHei;
        font-size:12px;
        }  
        /*通知消息样式*/
        .noticeDiv
        {
            background-color:f2f2f2;
            width:55%;
            color:8b8b8b;
            margin-left:auto;
            margin-right:auto;
            margin-bottom:10px;
            margin-top:10px;
            text-align:center;
            border-radius: 5px;
            white-space: normal;
            word-wrap: break-word;    
	        line-height :16px;            
        }

        /*查看更多消息*/
        .moreMessageDiv
        {
            text-align:center;
            text-decoration:underline;
            margin-bottom:8px;
            color:#4a8af3;
            -webkit-user-select: none;
        }

        .noticeDiv>img
        {
            margin-bottom:-3px;
        }
        
        /*时间消息样式*/
        .timeDiv
        {
            margin-bottom:10px;
            margin-top:10px;
            text-align:center;
            color:#666666;
        }
        .clear{clear:both;}

        /*发送端等待对方接收框*/ 
        .file_panel_sender1{
        width:270;
        height:90;
        border:solid 3px;
        border-color:#478DE4;
        float: right;
        display: inline-block;
        background: #fff;
        color:#fff;
        -webkit-border-radius: 5px;
        -moz-border-radius: 5px;
        border-radius: 5px;
        position:relative;
        -webkit-user-select: none;
        }  

        .chat_content_imagehis{
        max-width:100%;
        vertical-align:middle;
        }
        .chat_content_image{
        max-width:100%;
        vertical-align:middle;
        }
        .chat_content_url{
        display: inline-block;
        text-decoration:underline;
        color:#49c7eb
        }
        .chat_content_altName{
        display: inline-block;
        color:Blue
        }
        .chat_content_altSelf{
        display: inline-block;
        color:#79009d
        }

        /*进度条样式*/ 
        .progressbar{ 
        background-color:#e1e5e8; 
        height:3px; 
        width:270px; 
        border:0px;
        } 
        .progressbar .bar { 
        background-color:#98cb60; 
        height:3px; 
        width:0px; 
        } 

        /*声音文件样式*/
        .sound {
        height:16px;
        display:table;
        -webkit-user-select: none;
        }

        .soundContent {
        vertical-align:middle;
        display:table-cell;
        margin: 0 0 0 0px;
        padding: 0 0 0 10px;
        }

        /*下拉菜单样式*/  
        .menu {font-size:12px;display:inline-block;color:#478de4;font-family:Microsoft YaHei;text-align: left;}   
        .menu ul {list-style:none;}   
        .menu li {position:relative;}  
        .menu ul ul {visibility:hidden;position:absolute;left:3px;top:17px;color:#000000;}   
        .menu ul li:hover ul, 
        .menu ul font:hover ul {visibility:visible;}   
        .menu a {display:block;margin:3px;text-decoration:none;color:#000000;}  
        .menu ul ul li {clear:both;font-size:12px;width:90px;background:#fff;height:30px;}   
        .menu ul ul li:hover {background:#4A8AF3;}  
        .menu ul ul li a {display:inline-block;height:12px;margin:9px 0px 0px 8px;border:0;border:0;}   
        .menu ul ul li a:hover {border:0;border-left:1px solid #808080;} 
        .menu ul ul li img {width:12px;height:12px;margin:9px 0px 0px 8px;border:0;} 
        .menu ul ul li span {line-height:30px;} 

	    </style>
        </head><body></body>";

        #endregion

        #region 加载页面初始图片html

        /// <summary>
        /// Skeleton of the image viewer page. It suppresses the context menu, sends every key
        /// press's keyCode and every mouse-up as 'mouseup' through jsobject.notify, and cancels
        /// drag and drop. Its absolute-center1 to 3 classes rotate content by 90, 180 and 270
        /// degrees over a half-transparent black background with zero-width scrollbars.
        /// </summary>
        public static string BaseChatImageHtmlStr = @"<html><head>
        <script type=""text/javascript"">document.oncontextmenu = function(){return false;};</script>
        <script type=""text/javascript"">document.onkeydown = function(event){var event=event
                        ||window.event;jsobject.notify(event.keyCode);};</script>
        <script type=""text/javascript"">document.onmouseup = function(event){var event=event
                        ||window.event;jsobject.notify('mouseup');};</script>
        <script type=""text/javascript"">
        document.addEventListener(""dragenter"", function(e){  
        e.stopPropagation();  
        e.preventDefault();  
        }, false);  
        document.addEventListener(""dragleave"", function(e){  
        e.stopPropagation();  
        e.preventDefault();  
        }, false);  
        document.addEventListener(""dragover"", function(e){ 
        e.stopPropagation();  
        e.preventDefault();  
        }, false); 
        document.addEventListener(""drop"", function(e){  
        e.stopPropagation();  
        e.preventDefault();  
        }, false); 
        </script>        
        <style type=""text/css"">
        body{
        background-color: rgba(0,0,0,0.5); 
        font-family:Microsoft YaHei;
        font-size:12px;
        -webkit-user-select:none;
        }
        /*滚动条宽度*/  
        ::-webkit-scrollbar {  
        width: 0px;  
        height: 0px;
        }  
   
        /* 轨道样式 */  
        ::-webkit-scrollbar-track {  
        }  
   
        /* Handle样式 */  
        ::-webkit-scrollbar-thumb {  
        border-radius: 10px;  
        background: rgba(0,0,0,0.2);   
        }  
  
        /*当前窗口未激活的情况下*/  
        ::-webkit-scrollbar-thumb:window-inactive {  
        background: rgba(0,0,0,0.1);   
        }  
  
        /*hover到滚动条上*/  
        ::-webkit-scrollbar-thumb:vertical:hover{  
        background-color: rgba(0,0,0,0.3);  
        }
        ::-webkit-scrollbar-thumb:horizontal:hover{  
        background-color: rgba(0,0,0,0.3);  
        }  
        /*滚动条按下*/  
        ::-webkit-scrollbar-thumb:vertical:active{  
        background-color: rgba(0,0,0,0.7);  
        }
        ::-webkit-scrollbar-thumb:horizontal:active{  
        background-color: rgba(0,0,0,0.7);  
        }

        .chat_image_box{
        background-color: rgba(0,0,0,0); 
        }
        .absolute-center {
        position:relative;
        }
        .absolute-center1 {
        position:relative;
        -webkit-transform:rotate(90deg);
        }
        .absolute-center2 {
        position:relative;
        -webkit-transform:rotate(180deg);
        }
        .absolute-center3 {
        position:relative;
        -webkit-transform:rotate(270deg);
        }

        .chat_toolbar_popup{
        float:left;
        margin: auto auto 20 auto;
        position: absolute;
        top: 0; left: 0; bottom: 0; right: 0;
        display: inline-block;
        background-color: rgba(0,0,0,0.5); 
        padding:0 10 0 14
        }

        .chat_toolbar_button{
        margin: 20 13 20 13;
        opacity: 0.8;
        display: inline-block;
        }
        .chat_toolbar_button:hover{
        opacity: 1;   
        }
        .chat_toolbar_Font{
        font-family:Microsoft YaHei;
        font-size:12px;
        color:#ffffff;    
        }

        .clear{clear:both;}
	    </style>
        </head><body></body>";

        #endregion

        #region 页面html插入样式

        /// <summary>
        /// Bubble for an incoming message. The placeholders are {0} avatar source, {1} body HTML,
        /// {2} uuid (the outer div id), {3} the uuid_Content id, {4} the uuid_LoadState id, {5}
        /// state markup and {6} sender title. Right-clicking the avatar notifies '{2}_Header_{6}'.
        /// The trailing ok anchor is the scroll target the insert scripts jump to and then remove.
        /// </summary>
        static string _receiveHtml = "<div class=\"chat_content_group\" id=\"{2}\"><img class=\"chat_content_avatar\" src=\"{0}\" width=\"40px\" height=\"40px\" " +
             "oncontextmenu=\"imageRightClick('{2}_Header_{6}')\"/>" +
            "<div>" +
            "<div  class=\"chat_user_title\">{6}</div>" +
            "<div class=\"chat_content\" id=\"{3}\">" +
            "{1}" +
            "<div class=\"arrow_buddy\"></div><div class=\"arrowChild_buddy\"></div><div class=\"arrowChild_buddy1\"></div>" +
            "</div>" +
            "<div  class=\"chart_load_state\" id=\"{4}\">" +
            "{5}" +
            "</div>" +
            "</div>" +
            "</div>" +
            "<div class=\"clear\"></div><a id=\"ok\"></a>";

        /// <summary>
        /// Same layout and placeholders as _receiveHtml. The only difference is a pointer cursor on
        /// the avatar; callers pick it when the isGroup flag is set.
        /// </summary>
        static string _receiveHtmlGroup = "<div class=\"chat_content_group\" id=\"{2}\"><img class=\"chat_content_avatar\" src=\"{0}\" width=\"40px\" height=\"40px\" oncontextmenu=\"imageRightClick('{2}_Header_{6}')\" style=\"cursor:pointer\"/>" +
            "<div>" +
            "<div  class=\"chat_user_title\">{6}</div>" +
            "<div class=\"chat_content\" id=\"{3}\">" +
            "{1}" +
            "<div class=\"arrow_buddy\"></div><div class=\"arrowChild_buddy\"></div><div class=\"arrowChild_buddy1\"></div>" +
            "</div>" +
            "<div  class=\"chart_load_state\" id=\"{4}\">" +
            "{5}" +
            "</div>" +
            "</div>" +
            "</div>" +
            "<div class=\"clear\"></div><a id=\"ok\"></a>";

        /// <summary>
        /// Bubble for an outgoing message. It has no {6} placeholder, so callers that pass a
        /// seventh format argument have it ignored. The state cell {4}/{5} comes before the content
        /// div, so it sits to the left of the right-aligned bubble. Right-clicking the avatar is
        /// swallowed without any notify.
        /// </summary>
        static string _sendHtml = "<div class=\"chat_content_group_self\" id=\"{2}\"><img class=\"chat_content_avatar_self\" src=\"{0}\" width=\"40px\" height=\"40px\" oncontextmenu=\"imageRightClickNoShowMenu()\"/>" +
            "<div class=\"chart_load_state\" id=\"{4}\">" +
            "{5}" +
            "</div>" +
            "<div class=\"chat_content_self\" id=\"{3}\">" +
            "{1}" +
            "<div class=\"arrow_self\"></div><div class=\"arrowChild_self\"></div><div class=\"arrowChild_self1\"></div>" +
            "</div>" +

            "</div>" +
            "<div class=\"clear\"></div><a id=\"ok\"></a>";

        /// <summary>
        /// Inline picture. {0} is the source URI, {1} and {2} are the pixel width and height, and
        /// {3} is the uuid. Clicking notifies '{3}_Image', and right-clicking notifies
        /// '{3}_RightImage'.
        /// </summary>
        public static string _imageContent = "<img class=\"chat_content_image\" style=\"cursor:pointer\" src=\"{0}\" " +
            " oncontextmenu=\"imageRightClick('{3}_RightImage')\"\r\n" +
            "            width=\"{1}px\" height=\"{2}px\" onclick=\"jsobject.notify('{3}_Image')\" id=\"{3}_Image\"/>";
        /// <summary>
        /// Picture for history strings. There is no fixed size, so the chat_content_imagehis rule
        /// caps it at the bubble width. {1} serves as both the element id and the notify key.
        /// </summary>
        public static string _imageContentHis = "<img class=\"chat_content_imagehis\" style=\"cursor:pointer\" src=\"{0}\" \r\n" +
           "            onclick=\"jsobject.notify('{1}')\" id=\"{1}\"/>";

        /// <summary>
        /// Emoticon-sized picture with explicit width and height and no handlers.
        /// </summary>
        public static string _faceContent = "<img class=\"chat_content_image\" src=\"{0}\" \r\n" +
            "            width=\"{1}px\" height=\"{2}px\"/>";

        /// <summary>
        /// Clickable link text. {0} is shown and is also embedded in the notify key '{1}_Url_{0}',
        /// so the handler receives the link text itself.
        /// </summary>
        public static string _urlContent = "<div class=\"chat_content_url\" onclick=\"jsobject.notify('{1}_Url_{0}')\" style=\"cursor:pointer\">{0}</div>";

        /// <summary>
        /// Wraps {0} in a div coloured by the chat_content_altName rule.
        /// </summary>
        public static string _altNameContent = "<div class=\"chat_content_altName\">{0}</div>";

        /// <summary>
        /// Wraps {0} in a div coloured by the chat_content_altSelf rule.
        /// </summary>
        public static string _altSelfContent = "<div class=\"chat_content_altSelf\">{0}</div>";

        /// <summary>
        /// State cell showing a 20 by 20 icon from {0}. Callers pass the 加载.gif path.
        /// </summary>
        public static string _msg_state_loading = "<img  src=\"{0}\" width=\"20px\" height=\"20px\"/>";

        /// <summary>
        /// Empty state. Revising the state cell with it clears any icon or text already there.
        /// </summary>
        public static string _msg_state_loaded = "";

        /// <summary>
        /// Clickable 20 by 20 failure icon whose click notifies {1}. DownloadFileFailed passes
        /// uuid_downloadfile, so the icon sends the same key as the download link.
        /// </summary>
        public static string _msg_state_recvfailed_downloadfailed = "<img  src=\"{0}\" onclick=\"jsobject.notify('{1}')\" width=\"20px\" height=\"20px\"/>";

        /// <summary>
        /// Blue span used as the single-chat marker for one send state value.
        /// </summary>
        public static string _msg_state_sended = "<span style=\"color:Blue\">送达</span>";

        /// <summary>
        /// Plain span used as the single-chat marker for the other send state value.
        /// </summary>
        public static string _msg_state_readed = "<span>已读</span>";

        /// <summary>
        /// Clickable failure icon. Callers pass keys such as uuid_Timeout, uuid_sound_Timeout or
        /// uuid_Image_Timeout, so one template serves several retry actions.
        /// </summary>
        public static string _msg_state_sendfailed_timeout = "<img  src=\"{0}\"  onclick=\"jsobject.notify('{1}')\" width=\"20px\" height=\"20px\"/>";

        /// <summary>
        /// Same markup as the timeout template. Callers pass uuid_UploadFileFail so the click can
        /// be told apart.
        /// </summary>
        public static string _msg_state_sendfailed_uploadfailed = "<img  src=\"{0}\" onclick=\"jsobject.notify('{1}')\" width=\"20px\" height=\"20px\"/>";

        /// <summary>
        /// Incoming voice bubble while still loading. It has the speaker icon, an empty length cell
        /// and no click handler, so it cannot be played yet.
        /// </summary>
        public static string _soundLoadContent = "<div style=\"cursor:pointer\" class=\"sound\"><img  src=\"{0}\"  width=\"16px\" height=\"16px\" oncontextmenu=\"imageRightClickNoShowMenu()\"/><div class=\"soundContent\"></div></div>";

        /// <summary>
        /// Playable incoming voice bubble. {0} is the icon, {1} is both the element id and the
        /// notify key (callers pass uuid_sound), and {2} is the length text.
        /// </summary>
        public static string _soundContent = "<div style=\"cursor:pointer\" onclick=\"jsobject.notify('{1}')\" id=\"{1}\" class=\"sound\">" +
            "<img  src=\"{0}\"  width=\"16px\" height=\"16px\" oncontextmenu=\"imageRightClickNoShowMenu()\"/>" +
            "<div class=\"soundContent\">{2}</div></div>";

        /// <summary>
        /// Markup identical to _soundContent. PalySound passes a .gif icon into it, which is the
        /// only difference while playing.
        /// </summary>
        public static string _soundPlayContent = "<div style=\"cursor:pointer\" onclick=\"jsobject.notify('{1}')\" id=\"{1}\" class=\"sound\">" +
            "<img  src=\"{0}\"  width=\"16px\" height=\"16px\" oncontextmenu=\"imageRightClickNoShowMenu()\"/>" +
            "<div class=\"soundContent\">{2}</div></div>";

        /// <summary>
        /// Outgoing counterpart of _soundLoadContent, with the length cell placed before the icon
        /// so the bubble reads right to left.
        /// </summary>
        public static string _soundSendLoadContent = "<div style=\"cursor:pointer\" class=\"sound\"><div class=\"soundContent\"></div>" +
            "<img  src=\"{0}\"  width=\"16px\" height=\"16px\" oncontextmenu=\"imageRightClickNoShowMenu()\"/></div>";

        /// <summary>
        /// Outgoing counterpart of _soundContent, with the length {2} placed before the icon.
        /// </summary>
        public static string _soundSendContent = "<div style=\"cursor:pointer\" onclick=\"jsobject.notify('{1}')\" id=\"{1}\" class=\"sound\"><div class=\"soundContent\">{2}</div>" +
            "<img  src=\"{0}\"  width=\"16px\" height=\"16px\" oncontextmenu=\"imageRightClickNoShowMenu()\"/></div>";

        /// <summary>
        /// Outgoing play markup. It is identical to _soundSendContent and differs only by the icon
        /// PalySound supplies.
        /// </summary>
        public static string _soundSendPlayContent = "<div style=\"cursor:pointer\" onclick=\"jsobject.notify('{1}')\" id=\"{1}\" class=\"sound\"><div class=\"soundContent\">{2}</div>" +
            "<img  src=\"{0}\"  width=\"16px\" height=\"16px\" oncontextmenu=\"imageRightClickNoShowMenu()\"/></div>";

        /// <summary>
        /// File panel without actions. {0} is the uuid used for the uuid_panel id, {1} the type
        /// icon, {2} the shortened name, {3} the size, {4} the status tip, and {5} the full name
        /// shown as a tooltip.
        /// </summary>
        public static string _fileLoadContent = "<div class=\"file_panel_sender1\" id=\"{0}_panel\">" +
                "<img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/>" +
                "<div class=\"file_info_text\">" +
                "<font class=\"filename\" title=\"{5}\">{2}</font>" +
                "<font class=\"filetip\">({3})</font>" +
                "<br id=\"fileBr\"/>" +
                "<font class=\"filetip\" >{4}</font>" +
                "</div>" +
                "<div class=\"clear\"></div>" +
                "</div>";

        /// <summary>
        /// Offline file panel while transferring. It adds uuid_stateTip on the tip, a progress bar
        /// whose inner uuid_bar element UpDownloadFileProcessChanged widens, and a uuid_option
        /// block whose cancel text notifies '{0}_cancel'.
        /// </summary>
        public static string _offlineFileLoadContent = "<div class=\"file_panel_sender1\" id=\"{0}_panel\">" +
                "<img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/>" +
                "<div class=\"file_info_text\">" +
                "<font class=\"filename\" title=\"{5}\">{2}</font>" +
                "<font class=\"filetip\">({3})</font>" +
                "<br id=\"fileBr\"/>" +
                "<font class=\"filetip\" id=\"{0}_stateTip\">{4}</font>" +
                "</div>" +
                "<div class=\"clear\"></div>" +
                "<div class=\"progressbar\"><div class=\"bar\" id=\"{0}_bar\"></div></div>" +
                "<div class=\"file_option_text\" id=\"{0}_option\">" +
                "<font class=\"optionname\" onclick=\"jsobject.notify('{0}_cancel')\" style=\"cursor:pointer\">取消</font>" +
                "</div>" +
                "</div>";

        /// <summary>
        /// Incoming file panel offering a download link. Unlike the others, {5} is the notify key
        /// (callers pass uuid_downloadfile) and {6} is the full-name tooltip.
        /// </summary>
        public static string _fileContent = "<div class=\"file_panel_sender1\" id=\"{0}_panel\">" +
              "<img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/>" +
              "<div class=\"file_info_text\">" +
              "<font class=\"filename\" title=\"{6}\">{2}</font>" +
              "<font class=\"filetip\">({3})</font>" +
              "<br id=\"fileBr\"/>" +
              "<font class=\"filetip\" >{4}</font>" +
              "</div>" +
              "<div class=\"file_option_text\">" +
              "<font class=\"optionname\" onclick=\"jsobject.notify('{5}')\" style=\"cursor:pointer\">下载</font>" +
              "</div>" +
              "<div class=\"clear\"></div>" +
              "</div>";

        /// <summary>
        /// Offline file panel before download. It carries an empty progress bar, and its download
        /// link notifies '{0}_downloadfile' built from the uuid directly.
        /// </summary>
        public static string _offlineFileContent = "<div class=\"file_panel_sender1\" id=\"{0}_panel\">" +
              "<img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/>" +
              "<div class=\"file_info_text\">" +
              "<font class=\"filename\" title=\"{5}\">{2}</font>" +
              "<font class=\"filetip\">({3})</font>" +
              "<br id=\"fileBr\"/>" +
              "<font class=\"filetip\" >{4}</font>" +
              "</div>" +
              "<div class=\"clear\"></div>" +
              "<div class=\"progressbar\"><div class=\"bar\" id=\"{0}_bar\"></div></div>" +
              "<div class=\"file_option_text\">" +
              "<font class=\"optionname\" onclick=\"jsobject.notify('{0}_downloadfile')\" style=\"cursor:pointer\">下载</font>" +
              "</div>" +
              "<div class=\"clear\"></div>" +

              "</div>";

        /// <summary>
        /// Builds the finished-file panel with the same {0} to {5} placeholders as
        /// _fileLoadContent. The returned text still holds the {0} placeholders inside
        /// MoreActionDiv, so the caller's String.Format fills those menu keys with the uuid as
        /// well.
        /// </summary>
        public string _fileDownLoadComplateContent(bool isDirect)
        {
            // When the flag is true, only the open link is offered. Otherwise an open-folder link
            // notifying '{0}_opfolder' is added.
            if (isDirect)
            {
                return "<div class=\"file_panel_sender1\" id=\"{0}_panel\">" +
             "<img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/>" +
             "<div class=\"file_info_text\">" +
             "<font class=\"filename\" title=\"{5}\">{2}</font>" +
             "<font class=\"filetip\">({3})</font>" +
             "<br id=\"fileBr\"/>" +
             "<font class=\"filetip\" >{4}</font>" +
             "</div>" +
             "<div class=\"file_option_text\">" +
             "<font class=\"optionname\" onclick=\"jsobject.notify('{0}_opfile')\" style=\"cursor:pointer\">打开</font>" +
               MoreActionDiv +
                "</div>" +
             "<div class=\"clear\"></div>" +
             "</div>";
            }
            else
            {
                return "<div class=\"file_panel_sender1\" id=\"{0}_panel\">" +
             "<img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/>" +
             "<div class=\"file_info_text\">" +
             "<font class=\"filename\" title=\"{5}\">{2}</font>" +
             "<font class=\"filetip\">({3})</font>" +
             "<br id=\"fileBr\"/>" +
             "<font class=\"filetip\" >{4}</font>" +
             "</div>" +
             "<div class=\"file_option_text\">" +
             "<font class=\"optionname\" onclick=\"jsobject.notify('{0}_opfile')\" style=\"cursor:pointer\">打开</font>" +
             "&nbsp;&nbsp;" +
             "<font class=\"optionname\" onclick=\"jsobject.notify('{0}_opfolder')\" style=\"cursor:pointer\">打开文件夹</font>" +
               MoreActionDiv +
                "</div>" +
             "<div class=\"clear\"></div>" +
             "</div>";
            }
        }

        /// <summary>
        /// Read each time a finished-file template is built. Changing IsShowSaveToSkyAction
        /// therefore affects only panels created afterwards.
        /// </summary>
        private static String MoreActionDiv
        {
            get
            {
                if (IsShowSaveToSkyAction)
                {
                    return moreActionDiv;
                }
                else
                {
                    return moreActionNoSkyDiv;
                }
            }
        }

        /// <summary>
        /// Hover menu with a save-to-drive entry notifying '{0}_savetoSkyDrive' and a forward entry
        /// notifying '{0}_forward'. The forward row's icon is swapped by the page's toggle and
        /// toggle1 functions. The CSS makes the inner list visible on hover.
        /// </summary>
        private static String moreActionDiv = "&nbsp;&nbsp;"+
"<div class=\"menu\"><ul>"+
"<li><font class=\"optionname\" style=\"cursor:pointer\">更多</font>"+
"<ul>"+
"<li><span onclick=\"jsobject.notify('{0}_savetoSkyDrive')\" style=\"cursor:pointer\">&nbsp;&nbsp;&nbsp;&nbsp;转存到网盘</span></li>"+
"<li onmouseover=\"toggle(this)\" onmouseout=\"toggle1(this)\">"+
"<img alt=\"\" src=\"../Images/更多转发_03.png\"/>" +
"<span onclick=\"jsobject.notify('{0}_forward')\" style=\"cursor:pointer\">&nbsp;&nbsp;&nbsp;&nbsp;转发</span>"+
"</li>"+
"</ul>"+
"</li>"+
"</ul></div>";

        /// <summary>
        /// Same menu as moreActionDiv, but the only entry is forward.
        /// </summary>
        private static String moreActionNoSkyDiv = "&nbsp;&nbsp;"+
"<div class=\"menu\"><ul>"+
"<li><font class=\"optionname\" style=\"cursor:pointer\">更多</font>"+
"<ul>"+
"<li onmouseover=\"toggle(this)\" onmouseout=\"toggle1(this)\">" +
"<img alt=\"\" src=\"../Images/更多转发_03.png\"/>" +
"<span onclick=\"jsobject.notify('{0}_forward')\" style=\"cursor:pointer\">&nbsp;&nbsp;&nbsp;&nbsp;转发</span>"+
"</li>"+
"</ul>"+
"</li>"+
"</ul></div>";

        /// <summary>
        /// Markup identical to _fileDownLoadComplateContent, including the flag meaning: true gives
        /// only the open link, false adds open-folder. The offline and direct code paths each call
        /// their own copy.
        /// </summary>
        public string _offlinefileDownLoadComplateContent(bool isDirectory)
        {
            if (isDirectory)
            {
                return "<div class=\"file_panel_sender1\" id=\"{0}_panel\">" +
              "<img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/>" +
              "<div class=\"file_info_text\">" +
              "<font class=\"filename\" title=\"{5}\">{2}</font>" +
              "<font class=\"filetip\">({3})</font>" +
              "<br id=\"fileBr\"/>" +
              "<font class=\"filetip\" >{4}</font>" +
              "</div>" +
              "<div class=\"file_option_text\">" +
              "<font class=\"optionname\" onclick=\"jsobject.notify('{0}_opfile')\" style=\"cursor:pointer\">打开</font>" +
                MoreActionDiv +
              "</div>" +
              "<div class=\"clear\"></div>" +

              "</div>";
            }
            else
            {
                return "<div class=\"file_panel_sender1\" id=\"{0}_panel\">" +
              "<img class=\"file_type_img\" src=\"{1}\" oncontextmenu=\"imageRightClickNoShowMenu()\"/>" +
              "<div class=\"file_info_text\">" +
              "<font class=\"filename\" title=\"{5}\">{2}</font>" +
              "<font class=\"filetip\">({3})</font>" +
              "<br id=\"fileBr\"/>" +
              "<font class=\"filetip\" >{4}</font>" +
              "</div>" +
              "<div class=\"file_option_text\">" +
              "<font class=\"optionname\" onclick=\"jsobject.notify('{0}_opfile')\" style=\"cursor:pointer\">打开</font>" +
              "&nbsp;&nbsp;" +
              "<font class=\"optionname\" onclick=\"jsobject.notify('{0}_opfolder')\" style=\"cursor:pointer\">打开文件夹</font>" +
                MoreActionDiv +
              "</div>" +
              "<div class=\"clear\"></div>" +

              "</div>";
            }
        }

        /// <summary>
        /// CSSTemp folder under the cache directory, set by Init and used as the destination for
        /// both page files and the jQuery copy.
        /// </summary>
        private static string rootDir = null;

        /// <summary>
        /// Lets script strings be passed through Dispatcher.Invoke and BeginInvoke, which need a
        /// delegate type.
        /// </summary>
        private delegate void EvaluateScriptDelegate(string js);

        /// <summary>
        /// Delegate used by CheckScrool to run a script synchronously on the UI thread and get its
        /// JSValue back.
        /// </summary>
        private delegate JSValue EvaluateScriptWithRetDelegate(string js);

        /// <summary>
        /// Time label. {0} is the element id and {1} the formatted time. It has no ok anchor, so
        /// inserting it never moves the view.
        /// </summary>
        private static string _timeHtml = "<div class=\"timeDiv\" id=\"{0}\">{1}</div>";

        /// <summary>
        /// Link text for loading older messages. It carries no id itself; AddMoreMessage wraps it
        /// in a div with id moreMessage, which the page's wheel handler and ScrollViewToMoreMessage
        /// look for.
        /// </summary>
        private static string _moreMessageHtml = "<div class=\"moreMessageDiv\"onclick=\"jsobject.notify('moreMessage')\"style=\"cursor:pointer\">查看更多消息</div>";

        /// <summary>
        /// Centred notice with id {0} and text {1}. It ends with the ok anchor so NormalHref
        /// inserts can scroll to it.
        /// </summary>
        private static string _noticeHtml = "<div class=\"noticeDiv\" id=\"{0}\">{1}</div><a id=\"ok\"></a>";

        /// <summary>
        /// Notice with a 16 by 16 icon {0} before the text {1} and no element id, so it cannot be
        /// revised later.
        /// </summary>
        private static string _noticeHtml1 = "<div class=\"noticeDiv\" ><img src=\"{0}\" width=\"16px\" height=\"16px\"/><font>{1}</font></div><a id=\"ok\"></a>";

        /// <summary>
        /// Same markup as _timeHtml.
        /// </summary>
        private static string _timeHtrml = "<div class=\"timeDiv\" id=\"{0}\">{1}</div>";

        /// <summary>
        /// Chooses between the two menus in MoreActionDiv. Init overwrites it, and its field
        /// initializer leaves the save-to-drive entry hidden.
        /// </summary>
        public static bool IsShowSaveToSkyAction = false;

        /// <summary>
        /// Maps a name's extension to an icon file under the startup folder's FileType directory.
        /// Checks run top to bottom with case-sensitive EndsWith, so REPORT.PDF falls through to
        /// the generic icon. Anything unmatched gets 其他.png, and isFile false always gives the
        /// folder icon. Name must not be null when isFile is true.
        /// </summary>
        public static string GetFileTypeURL(string Name, bool isFile)
        {
            string strPicPath = null;
            if (isFile)
            {
                if (Name.EndsWith(".xls") || Name.EndsWith(".xlsx"))
                {
                    strPicPath = System.Windows.Forms.Application.StartupPath + "\\FileType\\Excel.png";
                }
                else if (Name.EndsWith(".pdf"))
                {
                    strPicPath = System.Windows.Forms.Application.StartupPath + "\\FileType\\pdf.png";
                }
                else if (Name.EndsWith(".ppt") || Name.EndsWith(".pptx"))
                {
                    strPicPath = System.Windows.Forms.Application.StartupPath + "\\FileType\\ppt.png";
                }
                else if (Name.EndsWith(".txt") ||
                    Name.EndsWith(".ini") || Name.EndsWith(".log"))
                {
                    strPicPath = System.Windows.Forms.Application.StartupPath + "\\FileType\\txt.png";
                }
                else if (Name.EndsWith(".doc") || Name.EndsWith(".docx"))
                {
                    strPicPath = System.Windows.Forms.Application.StartupPath + "\\FileType\\word.png";
                }
                else if (Name.EndsWith(".rm") || Name.EndsWith(".rmvb") ||
                    Name.EndsWith(".mpeg") || Name.EndsWith(".mov") || Name.EndsWith(".mtv") || Name.EndsWith(".dat")
                    || Name.EndsWith(".wmv") || Name.EndsWith(".avi") || Name.EndsWith(".3gp") || Name.EndsWith(".amv")
                    || Name.EndsWith(".flv") || Name.EndsWith(".mp4") || Name.EndsWith(".flash"))
                {
                    strPicPath = System.Windows.Forms.Application.StartupPath + "\\FileType\\视频.png";
                }
                else if (Name.EndsWith(".bmp") || Name.EndsWith(".jpg") || Name.EndsWith(".jpeg") ||
                    Name.EndsWith(".png") || Name.EndsWith(".ico") || Name.EndsWith(".gif"))
                {
                    strPicPath = System.Windows.Forms.Application.StartupPath + "\\FileType\\图片.png";
                }
                else if (Name.EndsWith(".zip") || Name.EndsWith(".rar"))
                {
                    strPicPath = System.Windows.Forms.Application.StartupPath + "\\FileType\\压缩.png";
                }
                else if (Name.EndsWith(".mp3") || Name.EndsWith(".wma") || Name.EndsWith(".wav"))
                {
                    strPicPath = System.Windows.Forms.Application.StartupPath + "\\FileType\\音频.png";
                }
                else if (Name.EndsWith(".exe"))
                {
                    strPicPath = System.Windows.Forms.Application.StartupPath + "\\FileType\\exe.png";
                }
                else if (Name.EndsWith(".htm") || Name.EndsWith(".html"))
                {
                    strPicPath = System.Windows.Forms.Application.StartupPath + "\\FileType\\html.png";
                }
                else
                {
                    strPicPath = System.Windows.Forms.Application.StartupPath + "\\FileType\\其他.png";
                }
            }
            else
            {
                strPicPath = System.Windows.Forms.Application.StartupPath + "\\FileType\\文件夹.png";
            }
            return strPicPath;
        }
        
        /// <summary>
        /// Uses the same extension chain as GetFileTypeURL, so an icon and its description always
        /// come from the same branch. For example, a.docx gives word文件 here and word.png there.
        /// Unmatched names give 未知类型的文件, and folders give 文件夹.
        /// </summary>
        public static string GetFileTypeDescribe(string Name, bool isFile)
        {
            string strDescribe = null;
            if (isFile)
            {
                if (Name.EndsWith(".xls") || Name.EndsWith(".xlsx"))
                {
                    strDescribe = "表格文件";
                }
                else if (Name.EndsWith(".pdf"))
                {
                    strDescribe = "pdf文件";
                }
                else if (Name.EndsWith(".ppt") || Name.EndsWith(".pptx"))
                {
                    strDescribe = "ppt文件";
                }
                else if (Name.EndsWith(".txt") ||
                    Name.EndsWith(".ini") || Name.EndsWith(".log"))
                {
                    strDescribe = "文本文件";
                }
                else if (Name.EndsWith(".doc") || Name.EndsWith(".docx"))
                {
                    strDescribe = "word文件";
                }
                else if (Name.EndsWith(".rm") || Name.EndsWith(".rmvb") ||
                    Name.EndsWith(".mpeg") || Name.EndsWith(".mov") || Name.EndsWith(".mtv") || Name.EndsWith(".dat")
                    || Name.EndsWith(".wmv") || Name.EndsWith(".avi") || Name.EndsWith(".3gp") || Name.EndsWith(".amv")
                    || Name.EndsWith(".flv") || Name.EndsWith(".mp4") || Name.EndsWith(".flash"))
                {
                    strDescribe = "视频文件";
                }
                else if (Name.EndsWith(".bmp") || Name.EndsWith(".jpg") || Name.EndsWith(".jpeg") ||
                    Name.EndsWith(".png") || Name.EndsWith(".ico") || Name.EndsWith(".gif"))
                {
                    strDescribe = "图片文件";
                }
                else if (Name.EndsWith(".zip") || Name.EndsWith(".rar"))
                {
                    strDescribe = "压缩文件";
                }
                else if (Name.EndsWith(".mp3") || Name.EndsWith(".wma") || Name.EndsWith(".wav"))
                {
                    strDescribe = "音频文件";
                }
                else if (Name.EndsWith(".exe"))
                {
                    strDescribe = "可执行文件";
                }
                else if (Name.EndsWith(".htm") || Name.EndsWith(".html"))
                {
                    strDescribe = "网页文件";
                }
                else
                {
                    strDescribe = "未知类型的文件";
                }
            }
            else
            {
                strDescribe = "文件夹";
            }
            return strDescribe;
        }

        #endregion

        #region init

        /// <summary>
        /// Must run before any rendering. It sets the static paths and flag, then writes both page
        /// skeletons as UTF-8 files into CSSTemp, replacing any earlier copies because File.Create
        /// truncates. LoadingImage stays null until this runs, and new Uri on it would throw in the
        /// image methods.
        /// </summary>
        public static void Init(string appDataCacheDir, string userHeaderDir,
            string captureImageDir, bool isShowSaveToSkyAction)
        {
            IsShowSaveToSkyAction = isShowSaveToSkyAction;
            // The cache directory must not end with a separator, otherwise the path gains a
            // doubled backslash.
            rootDir = appDataCacheDir + "\\CSSTemp\\";
            // Backslashes become forward slashes so the path reads like a URL when the page is
            // loaded.
            ChartCSS = (rootDir + "ChartCSS.html").Replace("\\", "/");

            ChartImageCSS = (rootDir + "ChartImageCSS.html").Replace("\\", "/");

            ImageHeaderDir = userHeaderDir;

            ImageCapturerDir = captureImageDir;

            ImageFaceDir = System.Windows.Forms.Application.StartupPath + "\\Images\\GardaViaNew";

            LoadingImage = System.Windows.Forms.Application.StartupPath + "\\Images\\loading.png";

            FileTypeDir = "./FileType";

            // CreateDirectory also creates missing parent folders, so a nested cache path works on
            // first run.
            if (!Directory.Exists(rootDir))
            {
                Directory.CreateDirectory(rootDir);
            }

            // Encoding.GetBytes emits no byte-order mark, so the file holds exactly the template
            // text.
            FileStream fileStream = File.Create(ChartCSS);
            Encoding encoding = Encoding.UTF8;
            byte[] data = encoding.GetBytes(BaseChatHtmlStr);
            fileStream.Write(data, 0, data.Length);
            fileStream.Close();
            fileStream.Dispose();

            // The stream and encoding variables are reused for the second page.
            fileStream = File.Create(ChartImageCSS);
            encoding = Encoding.UTF8;
            data = encoding.GetBytes(BaseChatImageHtmlStr);
            fileStream.Write(data, 0, data.Length);
            fileStream.Close();
            fileStream.Dispose();

            //将jquery拷贝到临时目录
            try
            {
                // The chat page loads jquery-3.1.0.min.js by relative name, so the file must sit
                // beside ChartCSS.html. Copy overwrites any older copy, and the empty catch
                // ignores any failure, leaving the page without $ for the functions that use it.
                if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\jquery-3.1.0.min.js"))
                {
                    File.Copy(System.Windows.Forms.Application.StartupPath + "\\jquery-3.1.0.min.js", rootDir + "\\jquery-3.1.0.min.js", true);
                }
            }
            catch { }
        }

        #endregion

        #region 构造方法

        /// <summary>
        /// Only stores the control. Nothing is rendered until a page is loaded into it, because
        /// every script checks IsDocumentReady first.
        /// </summary>
        public WebChartHelperEx(WebControl browser)
        {
            this.browser = browser;
        }

        #endregion

        #region 发送文本

        /// <summary>
        /// Appends an outgoing text bubble at the bottom of the page and scrolls to it. istate
        /// selects the state cell: -1 shows the loading icon and 2 shows a clickable timeout icon
        /// keyed uuid_Timeout. In a group both 0 and 1 clear the cell; in a single chat 0 gives the
        /// readed span and 1 the sended span. Any other value leaves msg_state null, which
        /// String.Format renders as empty.
        /// </summary>
        public void SendText(string header, string text, string uuid, int istate,bool isgroup=false)
        {
            string imagePath = null;
            string msg_state = null;
            if (isgroup)
            {    //发送文本，在发送前发送时间的状态
                if (istate == -1)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                    imagePath = new Uri(imagePath).ToString();   
                    msg_state = String.Format(_msg_state_loading,imagePath);
                }
                else if (istate == 0)
                {
                    msg_state = _msg_state_loaded;
                }
                else if (istate == 1)
                {
                    msg_state = _msg_state_loaded;
                }
                else if (istate == 2)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();   
                    msg_state = String.Format(_msg_state_sendfailed_timeout,imagePath, uuid + "_Timeout");
                }
            }
            else
            {   //发送文本，在发送前发送时间的状态
                if (istate == -1)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                    imagePath = new Uri(imagePath).ToString();
                    msg_state = String.Format(_msg_state_loading, imagePath);
                }
                else if (istate == 0)
                {
                    msg_state = _msg_state_readed;
                }
                else if (istate == 1)
                {
                    msg_state = _msg_state_sended;
                }
                else if (istate == 2)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString(); 
                    msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_Timeout");
                }
            }
            // The text ends up inside a JavaScript string literal, where a lone backslash would
            // start an escape. Doubling it first means a typed a\b is shown as a\b.
            text = text.Replace("\\", "\\\\");
            // Fills _sendHtml so that later calls can find this bubble's content and state cells
            // by uuid_Content and uuid_LoadState.
            string content = String.Format(_sendHtml, header, text, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);

            InsertElement(content, HrefType.NormalHref);
        }

        /// <summary>
        /// Appends an incoming text bubble with the empty state. hrefType decides whether the view
        /// jumps to it (NormalHref), marks it as the first unread message (NewHref) or leaves the
        /// view alone (NoHref).
        /// </summary>
        public void ReceiveText(string header, string text, string uuid, string userText, HrefType hrefType,bool isGroup)
        {
            string _receiveHtml_ = _receiveHtml;
            if (isGroup)
            {
                _receiveHtml_ = _receiveHtmlGroup;
            }
            text = text.Replace("\\", "\\\\");
            string content = String.Format(_receiveHtml_, header, text, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, userText);
            InsertElement(content, hrefType);
        }

        #endregion

        #region 发送图片及表情

        /// <summary>
        /// Appends an outgoing picture bubble. The state mapping matches SendText, plus istate 3,
        /// which shows an upload-failure icon keyed uuid_UploadFileFail. Any exception, including a
        /// missing file or a malformed source, is swallowed by the outer catch and nothing is
        /// inserted.
        /// </summary>
        public void SendImage(string header, string source, string uuid, string dir, int istate,bool isgroup,string localPath)
        {
            try
            {
                string imagePath = null;
                string msg_state = null;
                if (isgroup)
                {   //发送图片，在发送前发送时间的状态
                    if (istate == -1)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();   
                        msg_state = String.Format(_msg_state_loading,imagePath);
                    }
                    else if (istate == 0)
                    {
                        msg_state = _msg_state_loaded;
                    }
                    else if (istate == 1)
                    {
                        msg_state = _msg_state_loaded;
                    }
                    else if (istate == 2)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                        imagePath = new Uri(imagePath).ToString();
                        msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_Timeout");
                    }
                    else if (istate == 3)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                        imagePath = new Uri(imagePath).ToString();
                        msg_state = String.Format(_msg_state_sendfailed_uploadfailed, imagePath, uuid + "_UploadFileFail");
                    }
                }
                else
                {   //发送图片，在发送前发送时间的状态
                    if (istate == -1)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_loading, imagePath);
                    }
                    else if (istate == 0)
                    {
                        msg_state = _msg_state_readed;
                    }
                    else if (istate == 1)
                    {
                        msg_state = _msg_state_sended;
                    }
                    else if (istate == 2)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_Timeout");
                    }
                    else if (istate == 3)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_sendfailed_uploadfailed, imagePath, uuid + "_UploadFileFail");
                    }
                }
                // N ends up holding the width and W the height, matching {1} and {2} in
                // _imageContent.
                string N = "", W = "", imgSource = null, imgContent = null, content = null;

                // A null source means the picture is not yet known, so the loading placeholder is
                // shown at 48 by 48.
                if (source == null)
                {
                    N = "48";
                    W = "48";
                    imgSource = new Uri(LoadingImage).ToString();
                    imgContent = String.Format(_imageContent, imgSource, N, W, uuid);
                    content = String.Format(_sendHtml, header, imgContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertElement(content, HrefType.NormalHref);
                }
                else
                {
                    // The file name is the text between the last '/' and the last '?'. For
                    // example, a/b/pic.png?v=1 gives pic.png. If no '?' follows the last '/',
                    // Substring throws and the catch drops the message.
                    int begin = source.LastIndexOf('/') + 1;
                    int end = source.LastIndexOf('?');
                    string filename = source.Substring(begin, end - begin);
                    string filepath = dir + @"\" + filename;
                    // When the picture is not yet in dir, it is copied there from localPath. If
                    // neither exists, the placeholder is shown instead.
                    if (!File.Exists(filepath) && File.Exists(localPath))
                    {
                        System.IO.File.Copy(localPath, filepath);
                    }
                    else if (!File.Exists(filepath) && !File.Exists(localPath))
                    {
                        filepath = LoadingImage;
                    }
                    N = "48";
                    W = "48";
                    using (FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                    {
                        System.Drawing.Image imageHome = System.Drawing.Image.FromStream(fs);
                        // The placeholder keeps the fixed 48 by 48 size; only a real picture is
                        // measured and scaled.
                        if (filepath != LoadingImage)
                        {
                            double newWidth = 0, newHeight = 0;
                            // Fits the picture inside 160 by 130 while keeping its aspect ratio.
                            // For example, 320 by 260 becomes 160 by 130.
                            GetSacleWidthHeight(imageHome.Width, imageHome.Height, 160, 130, out newWidth, out newHeight);
                            N = ((int)newWidth).ToString();
                            W = ((int)newHeight).ToString();
                        }
                    }
                    // The Uri turns the Windows path into a file URI the page can load.
                    filepath = new Uri(filepath).ToString();
                    imgContent = String.Format(_imageContent, filepath, N, W, uuid);
                    content = String.Format(_sendHtml, header, imgContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertElement(content, HrefType.NormalHref);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Appends an incoming picture bubble. If the file exists it is scaled into 160 by 130;
        /// otherwise the 48 by 48 placeholder is used. Unlike SendImage there is no catch, so an
        /// unreadable picture throws to the caller.
        /// </summary>
        public void ReceiveImage(string header, string image, string uuid, string userText, HrefType hrefType,bool isGroup)
        {
            string N = "48", W = "48";
            if (File.Exists(image))
            {
                using (FileStream fs = new FileStream(image, FileMode.Open, FileAccess.Read))
                {
                    System.Drawing.Image imageHome = System.Drawing.Image.FromStream(fs);
                    double newWidth = 0, newHeight = 0;
                    GetSacleWidthHeight(imageHome.Width, imageHome.Height, 160, 130, out newWidth, out newHeight);
                    N = ((int)newWidth).ToString();
                    W = ((int)newHeight).ToString();
                }
                image = new Uri(image).ToString();
            }
            else
            {
                // The placeholder is opened and decoded before any HTML is built, so a missing or
                // invalid LoadingImage throws here.
                FileStream fs = new FileStream(LoadingImage, FileMode.Open, FileAccess.Read);
                using (fs)
                {
                    System.Drawing.Image imageHome = System.Drawing.Image.FromStream(fs);
                }
                image = new Uri(LoadingImage).ToString();
            }

            string _receiveHtml_ = _receiveHtml;
            if (isGroup)
            {
                _receiveHtml_ = _receiveHtmlGroup;
            }
            string imgContent = String.Format(_imageContent, image, N, W, uuid);
            string content = String.Format(_receiveHtml_, header, imgContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, userText);
            InsertElement(content, hrefType);
        }

        /// <summary>
        /// Replaces a picture bubble's content once the file is available. The picture is copied
        /// from localPath to savePath when savePath does not yet exist; Copy with overwrite false
        /// throws if it appears in the meantime. The picture is scaled into 160 by 130, and the
        /// bubble is then scrolled into view.
        /// </summary>
        public void ImageSendComplete(string uuid, string savePath, string localPath, bool isSend)
        {
            string tag = "";
            if (isSend)
            {
                // ReviseElement replaces the whole content div, which also held the arrow divs
                // from the outer template, so they are added back here on the side matching the
                // sender.
                tag = "<div class=\"arrow_self\"></div><div class=\"arrowChild_self\"></div><div class=\"arrowChild_self1\"></div>";
            }
            else
            {
                tag = "<div class=\"arrow_buddy\"></div><div class=\"arrowChild_buddy\"></div><div class=\"arrowChild_buddy1\"></div>";
            }

            string N = "48", W = "48";
            if (!System.IO.File.Exists(savePath))
            {
                System.IO.File.Copy(localPath, savePath, false);
            }
            using (FileStream fs = new FileStream(savePath, FileMode.Open, FileAccess.Read))
            {
                System.Drawing.Image imageHome = System.Drawing.Image.FromStream(fs);
                double newWidth = 0, newHeight = 0;
                GetSacleWidthHeight(imageHome.Width, imageHome.Height, 160, 130, out newWidth, out newHeight);
                N = ((int)newWidth).ToString();
                W = ((int)newHeight).ToString();
            }
            savePath = new Uri(savePath).ToString();
            // The arrow tag contains no braces, so adding it before formatting leaves the
            // placeholder numbering intact.
            string content = String.Format(_imageContent + tag, savePath, N, W, uuid);
            // An ok anchor is added because ReviseElement with NormalHref jumps to #ok and then
            // removes it.
            content += "<a id=\"ok\"></a>";
            ReviseElement(uuid + "_Content", content, HrefType.NormalHref);
        }

        #endregion

        #region 添加及修改文本

        /// <summary>
        /// Inserts new HTML, wrapped in a div, before the element whose id is uid. If no such
        /// element exists, insertBefore receives null and the DOM appends the div at the end. The
        /// href handling matches InsertElement.
        /// </summary>
        void InsertElementBefore(string uid, string newElementHtml, HrefType hrefType)
        {
            // Escapes quotes and removes CRLF so the HTML fits inside a double-quoted JavaScript
            // literal, which cannot span lines.
            newElementHtml = newElementHtml.Replace("\"", "\\\"").Replace("\r\n", "");
            string script = "";
            script += "var divnew = document.createElement('div');";
            script += "divnew.innerHTML=\"" + newElementHtml + "\";";
            script += "var div = document.getElementById('" + uid + "');";
            script += "document.body.insertBefore(divnew,div);";
            switch (hrefType)
            {
                case (HrefType.NewHref):
                    script += "var newOkElement = document.getElementById('newOk');";
                    script += "if(newOkElement){}else{var okToInsert = document.createElement('a');";
                    script += "okToInsert.id='newOk';document.body.insertBefore(okToInsert,divnew);setNewMessageEle(okToInsert);}";
                    break;
                case (HrefType.NormalHref):
                    // Queued before this method's own script, so its cleanup of newOk and the
                    // stored marker runs first.
                    SetHrefNull();
                    script += "location.href='#ok';";
                    script += "var newOkElement = document.getElementById('newOk');";
                    script += "var newParentElement = newOkElement.parentNode;";
                    script += "if(newParentElement){newParentElement.removeChild(newOkElement);}";
                    break;
                case (HrefType.NoHref):
                    break;
            }
            // Removes the ok anchor carried by the inserted template, so at most one ok anchor
            // exists after each script.
            script += "var okElement = document.getElementById('ok');";
            script += "var parentElement = okElement.parentNode;";
            script += "if(parentElement){parentElement.removeChild(okElement);}";

            EvaluateScriptDelegate del = new EvaluateScriptDelegate(EvaluateScriptMethod);
            // BeginInvoke queues the script on the UI thread and returns at once. Scripts queued
            // this way run in the order they were queued.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(del,
                    new object[] { script });
        }

        /// <summary>
        /// 根据状态改变消息状态提示内容
        /// </summary>
        public void UpdateSendMsgState(string uuid, int istate,bool isgroup=false)
        {
            // Rewrites only the uuid_LoadState cell, without moving the view. The mapping is the
            // same as SendText: in a group 0 and 1 clear it, and in a single chat 0 is readed and
            // 1 is sended. -1 shows loading, 2 shows the uuid_Timeout icon, and any other value
            // changes nothing.
            if (isgroup)
            {
                if (istate == -1)
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                    imagePath = new Uri(imagePath).ToString();
                    string msg_state = String.Format(_msg_state_loading,imagePath);
                    ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
                }
                else if (istate == 0)
                {
                    string msg_state = _msg_state_loaded;
                    ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
                }
                else if (istate == 1)
                {
                    string msg_state = _msg_state_loaded;
                    ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
                }
                else if (istate == 2)
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();
                    string msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_Timeout");
                    ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
                }
            }
            else
            {
                if (istate == -1)
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                    imagePath = new Uri(imagePath).ToString();  
                    string msg_state = String.Format(_msg_state_loading,imagePath);
                    ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
                }
                else if (istate == 0)
                {
                    string msg_state = _msg_state_readed;
                    ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
                }
                else if (istate == 1)
                {
                    string msg_state = _msg_state_sended;
                    ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
                }
                else if (istate == 2)
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();
                    string msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_Timeout");
                    ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
                }
            }
        }

        /// <summary>
        /// Puts a group file back into the sending state. The state cell gets the loading icon, and
        /// the panel's inner HTML is replaced with a _fileLoadContent panel carrying the sending
        /// tip. fileLenght must parse as a long, or FormatException escapes.
        /// </summary>
        public void UpdateSendFileMsgStateForGroup(string uuid,string filename,string fileLenght)
        {
            string imgURL = GetFileTypeURL(filename, true);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleFileName = GetString(filename, 18, 8);
            string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
            imagePath = new Uri(imagePath).ToString();  
            string msg_state = String.Format(_msg_state_loading, imagePath);
            ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);

            string sendFileContent = String.Format(_fileLoadContent, uuid,
                imgURL, simpleFileName, fileLength, "正在发送文件...", filename);
            ReviseElement(uuid + "_panel", sendFileContent, HrefType.NoHref);
        }

        /// <summary>
        /// Wraps the HTML in a new div appended to the end of body. InsertOrReviseElement later
        /// relies on that wrapper by rewriting parentNode.innerHTML. Escaping and anchor handling
        /// follow the pattern described in InsertElementBefore.
        /// </summary>
        void InsertElement(string newElementHtml, HrefType hrefType)
        {
            newElementHtml = newElementHtml.Replace("\"", "\\\"").Replace("\r\n", "");
            string script = "";
            script += "var div = document.createElement('div');";
            script += "div.innerHTML=\"" + newElementHtml + "\";";
            script += "document.body.appendChild(div);";
            switch (hrefType)
            {
                // A newOk anchor is created before the new message only if none exists yet, so a
                // run of NewHref inserts keeps the marker at the first unread one.
                // setNewMessageEle hands it to the page's scroll handler, which notifies
                // 'scrollToRead' once it comes into view.
                case (HrefType.NewHref):
                    script += "var newOkElement = document.getElementById('newOk');";
                    script += "if(newOkElement){}else{var okToInsert = document.createElement('a');";
                    script += "okToInsert.id='newOk';document.body.insertBefore(okToInsert,div);setNewMessageEle(okToInsert);}";
                    break;
                case (HrefType.NormalHref):
                    SetHrefNull();
                    // Jumping to #ok scrolls to the anchor at the end of the template just
                    // inserted; removing newOk afterwards ends any unread run.
                    script += "location.href='#ok';";
                    script += "var newOkElement = document.getElementById('newOk');";
                    script += "if(newOkElement){";
                    script += "     var newParentElement = newOkElement.parentNode;";
                    script += "     if(newParentElement){";
                    script += "          newParentElement.removeChild(newOkElement);";
                    script += "     }";
                    script += "}";
                    break;
                case (HrefType.NoHref):
                    break;
            }
            script += "var okElement = document.getElementById('ok');";
            script += "if(okElement){";
            script += "     var parentElement = okElement.parentNode;";
            script += "     if(parentElement){parentElement.removeChild(okElement);}";
            script += "}";
            EvaluateScriptDelegate del = new EvaluateScriptDelegate(EvaluateScriptMethod);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(del,
                    new object[] { script });
        }

        /// <summary>
        /// Prepends a time label for history loading. It first calls the page's getClass so that
        /// any timeDiv whose HTML contains innerStr is removed along with its wrapper, which avoids
        /// showing two identical labels. Dispatcher.Invoke makes the caller wait until the script
        /// has run. If body is empty, firstChild is null and nothing is inserted.
        /// </summary>
        void InsertTime(string timeStr,string innerStr)
        {
            timeStr = timeStr.Replace("\"", "\\\"").Replace("\r\n", "");
            string script = "";
            script += "getClass('timeDiv','" + innerStr + "');";
            script += "var div = document.createElement('div');";
            script += "div.innerHTML=\"" + timeStr + "\";";
            script += "var firseElement = document.body.firstChild;";
            script += "if(firseElement){document.body.insertBefore(div,firseElement);}";
            EvaluateScriptDelegate del = new EvaluateScriptDelegate(EvaluateScriptMethod);
            System.Windows.Application.Current.Dispatcher.Invoke(del,
                    new object[] { script });
        }

        /// <summary>
        /// If an element with id uid exists, its parent's HTML is replaced. That parent is the
        /// wrapper div from an earlier insert, since uid is the outer bubble id. Otherwise the HTML
        /// is appended as a new wrapper. Repeated calls for one uuid therefore keep rebuilding one
        /// bubble, and findElement gives the newOk marker its position either way.
        /// </summary>
        void InsertOrReviseElement(string uid,string newElementHtml, HrefType hrefType)
        {
            newElementHtml = newElementHtml.Replace("\"", "\\\"").Replace("\r\n", "");
            string script = "";
            script += "var findElement;";
            script += "var imageElement = document.getElementById('" + uid + "');";
            script += "if(imageElement){imageElement.parentNode.innerHTML=\"" + newElementHtml + "\";findElement = imageElement;}";
            script += "else {var div = document.createElement('div');div.innerHTML=\"" + newElementHtml + "\";document.body.appendChild(div);findElement = div;}";
            switch (hrefType)
            {
                case (HrefType.NewHref):
                    script += "var newOkElement = document.getElementById('newOk');";
                    script += "if(newOkElement){}else{var okToInsert = document.createElement('a');";
                    script += "okToInsert.id='newOk';document.body.insertBefore(okToInsert,findElement);setNewMessageEle(okToInsert);}";
                    break;
                case (HrefType.NormalHref):
                    SetHrefNull();
                    script += "location.href='#ok';";
                    script += "var newOkElement = document.getElementById('newOk');";
                    script += "if(newOkElement){";
                    script += "     var newParentElement = newOkElement.parentNode;";
                    script += "     if(newParentElement){";
                    script += "          newParentElement.removeChild(newOkElement);";
                    script += "     }";
                    script += "}";
                    break;
                case (HrefType.NoHref):
                    break;
            }
            script += "var okElement = document.getElementById('ok');";
            script += "if(okElement){";
            script += "     var parentElement = okElement.parentNode;";
            script += "     if(parentElement){parentElement.removeChild(okElement);}";
            script += "}";
            EvaluateScriptDelegate del = new EvaluateScriptDelegate(EvaluateScriptMethod);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(del,
                    new object[] { script });
        }

        /// <summary>
        /// Prepends HTML above the current first child, with no scrolling. Each call lands above
        /// everything inserted before it, so the last one inserted ends up topmost. If body has no
        /// child, the HTML is not inserted.
        /// </summary>
        void InsertMoreElement(string newElementHtml)
        {
            newElementHtml = newElementHtml.Replace("\"", "\\\"").Replace("\r\n", "");
            string script = "";
            script += "var div = document.createElement('div');";
            script += "div.innerHTML=\"" + newElementHtml + "\";";
            script += "var firseElement = document.body.firstChild;";
            script += "if(firseElement){document.body.insertBefore(div,firseElement);}";
            script += "var okElement = document.getElementById('ok');";
            script += "if(okElement){";
            script += "     var parentElement = okElement.parentNode;";
            script += "     if(parentElement){parentElement.removeChild(okElement);}";
            script += "}";
            EvaluateScriptDelegate del = new EvaluateScriptDelegate(EvaluateScriptMethod);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(del,
                new object[] { script });
        }

        /// <summary>
        /// Replaces the inner HTML of the element with id uid and leaves the element itself in
        /// place. If the id is missing, nothing is replaced, though the href handling still runs.
        /// The new HTML must bring back anything the old content held, such as arrow divs.
        /// </summary>
        void ReviseElement(string uid, string newElementHtml, HrefType hrefType)
        {
            newElementHtml = newElementHtml.Replace("\"", "\\\"").Replace("\r\n", "");
            string script = "";
            script += "var imageElement = document.getElementById('" + uid + "');";
            script += "if(imageElement){imageElement.innerHTML=\"" + newElementHtml + "\";}";
            switch (hrefType)
            {
                // When no newOk exists yet, any ok anchor is renamed newOk, and a newOk anchor is
                // placed before the revised element and registered with setNewMessageEle.
                case (HrefType.NewHref):
                    script += "var newOkElement = document.getElementById('newOk');";
                    script += "if(newOkElement){}else{var okToReplace = document.getElementById('ok'); if(okToReplace){okToReplace.id = 'newOk';}}";
                    script += "if(newOkElement){}else{if(imageElement){";
                    script += "var okToReplace = document.createElement('a');okToReplace.id='newOk';";
                    script += "document.body.insertBefore(okToReplace,imageElement);setNewMessageEle(okToReplace);}}";
                    break;
                case (HrefType.NormalHref):
                    SetHrefNull();
                    script += "location.href='#ok';";
                    script += "var newOkElement = document.getElementById('newOk');";
                    script += "if(newOkElement){";
                    script += "     var newParentElement = newOkElement.parentNode;";
                    script += "     if(newParentElement){";
                    script += "          newParentElement.removeChild(newOkElement);";
                    script += "     }";
                    script += "}";
                    break;
                case (HrefType.NoHref):
                    break;
            }
            script += "var okElement = document.getElementById('ok');";
            script += "if(okElement){";
            script += "     var parentElement = okElement.parentNode;";
            script += "     if(parentElement){parentElement.removeChild(okElement);}";
            script += "}";
            EvaluateScriptDelegate del = new EvaluateScriptDelegate(EvaluateScriptMethod);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(del,
                    new object[] { script });
        }

        /// <summary>
        /// 滚动视图到元素
        /// </summary>
        public void ScrollViewToElement(HrefType hrefType)
        {
            // NewHref jumps to the unread marker and then removes it, NormalHref jumps to #ok, and
            // NoHref does neither. The ok anchor is removed in every case.
            string script = "";
            switch (hrefType)
            {
                case (HrefType.NewHref):
                    //滚动视图到元素
                    script += "location.href='#newOk';";
                    //移出newOk元素
                    script += "var newOkElement = document.getElementById('newOk');";
                    script += "if(newOkElement){";
                    script += "     var parentElement = newOkElement.parentNode;";
                    script += "     if(parentElement){parentElement.removeChild(newOkElement);}";
                    script += "}";
                    break;
                case (HrefType.NormalHref):
                    //滚动视图到元素
                    script += "location.href='#ok';";
                    break;
                case (HrefType.NoHref):
                    break;
            }
            //移出okElement元素
            script += "var okElement = document.getElementById('ok');";
            script += "if(okElement){";
            script += "     var parentElement = okElement.parentNode;";
            script += "     if(parentElement){parentElement.removeChild(okElement);}";
            script += "}";
            EvaluateScriptDelegate del = new EvaluateScriptDelegate(EvaluateScriptMethod);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(del,
                new object[] { script });

            // Queued after the scroll script, so the stored marker is cleared only after the jump
            // has used it.
            SetHrefNull();
        }

        /// <summary>
        /// Clears the page's stored unread marker and removes the newOk anchor. Other methods call
        /// it before building their own script, so this cleanup is queued first.
        /// </summary>
        public void SetHrefNull()
        {
            string script = "setNewMessageEleNull();";
            script += "var newOkElement = document.getElementById('newOk');";
            script += "if(newOkElement){";
            script += "     var parentElement = newOkElement.parentNode;";
            script += "     if(parentElement){parentElement.removeChild(newOkElement);}";
            script += "}";
            EvaluateScriptDelegate del = new EvaluateScriptDelegate(EvaluateScriptMethod);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(del,
                new object[] { script });
        }

        /// <summary>
        /// Jumps to the element with id moreMessage that AddMoreMessage creates. Nothing happens if
        /// it is absent.
        /// </summary>
        public void ScrollViewToMoreMessage()
        {
            string script = "";
            script += "location.href='#moreMessage';";
            EvaluateScriptDelegate del = new EvaluateScriptDelegate(EvaluateScriptMethod);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(del,
                new object[] { script });
        }

        /// <summary>
        /// Ensures exactly one load-more link at the top. Any earlier one is removed first;
        /// removeChild on body works because the div is always created as a direct child of body.
        /// Like InsertMoreElement, nothing is inserted when body has no child.
        /// </summary>
        public void AddMoreMessage()
        {
            string tempHtml = _moreMessageHtml.Replace("\"", "\\\"").Replace("\r\n", "");
            string script = "";
            script += "var oldElement = document.getElementById('moreMessage');";
            script += "if(oldElement){document.body.removeChild(oldElement);}";
            script += "var div = document.createElement('div');";
            script += "div.setAttribute('id','moreMessage');";
            script += "div.innerHTML=\"" + tempHtml + "\";";
            script += "var firseElement = document.body.firstChild;";
            script += "if(firseElement){document.body.insertBefore(div,firseElement);}";
            EvaluateScriptDelegate del = new EvaluateScriptDelegate(EvaluateScriptMethod);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(del, new object[] { script });
        }

        #endregion

        #region 添加和修改两条消息之间的时间标志

        /// <summary>
        /// Math.Abs makes the order of the two times irrelevant. For example, messages 40 seconds
        /// apart return true after moving the label, and 90 seconds apart return false with no
        /// change.
        /// </summary>
        public bool MoveTime(string uuid, DateTime dt, DateTime firstTime, string messageUUID)
        {
            if (Math.Abs((dt - firstTime).TotalMinutes) < 1)//1分钟之内有两条消息，就把时间移动到后者之前
            {
                MoveTime(uuid, messageUUID, dt);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Inserts a time label with id timeuuid directly above the wrapper of the message with id
        /// messageuuid, using the same label formats as ReceiveTimeMsg. The day test differs:
        /// TimeSpan.Days counts whole 24-hour periods. A time 10 hours ago gives 0 and shows as
        /// HH:mm even across midnight, while 30 hours ago gives 1 and gets the 昨天 prefix.
        /// </summary>
        public void MoveTime(string timeuuid, string messageuuid, DateTime time)
        {
            string timeStr = null;
            if ((DateTime.Now - time).Days == 0)
            {
                timeStr = time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            else if ((DateTime.Now - time).Days == 1)
            {
                timeStr = "昨天 " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            else if (time.Year == DateTime.Now.Year)
            {
                timeStr = time.Month.ToString("00") + "-" + time.Day.ToString("00") + " " + m_GetWeekNow(time) + " " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            else
            {
                timeStr = time.Year.ToString("0000") + "-" + time.Month.ToString("00") + "-" + time.Day.ToString("00") + " " + m_GetWeekNow(time) + " " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            string tempHtml = String.Format(_timeHtml, timeuuid, timeStr);
            tempHtml = tempHtml.Replace("\"", "\\\"").Replace("\r\n", "");
            string script = "";
            script += "var div = document.createElement('div');";
            script += "div.innerHTML=\"" + tempHtml + "\";";
            script += "var messageElement = document.getElementById('" + messageuuid + "');";
            // The message id sits on the group div, so its parent is the wrapper created by the
            // insert helpers, and the label goes above that wrapper.
            script += "var parentElement = messageElement.parentNode;";
            script += "if(parentElement){ document.body.insertBefore(div,parentElement);}";
            EvaluateScriptDelegate del = new EvaluateScriptDelegate(EvaluateScriptMethod);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(del, new object[] { script });
        }

        /// <summary>
        /// 滚动到最底端
        /// </summary>
        public void ScrollToEnd()
        {
            // Scrolls to the full body height, which puts the view at the last message regardless
            // of any anchor.
            string script = "window.scrollTo(0,document.body.scrollHeight)";
            EvaluateScriptDelegate del = new EvaluateScriptDelegate(EvaluateScriptMethod);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(del,
                new object[] { script });
        }

        /// <summary>
        /// Removes the load-more link, if present, leaving the history above untouched.
        /// </summary>
        public void RemoveMoreMessage()
        {
            string script = "";
            script += "var oldElement = document.getElementById('moreMessage');";
            script += "if(oldElement){document.body.removeChild(oldElement);}";
            EvaluateScriptDelegate del = new EvaluateScriptDelegate(EvaluateScriptMethod);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(del,
                new object[] { script });
        }

        #endregion

        #region 发送语音消息及接收消息

        /// <summary>
        /// Appends a voice bubble on the side given by isSend. When isComplete is set, it shows a
        /// playable element with id and key uuid_sound and an empty state. Otherwise it shows the
        /// non-clickable loading layout with the loading icon in the state cell, which
        /// ReceiveSoundComplate later replaces.
        /// </summary>
        public void ReceiveOrSendSound(string header, string uuid, string soundLenght, string userText,
            bool isComplete, HrefType hrefType, bool isGroup,bool isSend)
        {
            if (!isSend)
            {
                if (isComplete)
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\语音.png";
                    imagePath = new Uri(imagePath).ToString();  
                    string _receiveHtml_ = _receiveHtml;
                    if (isGroup)
                    {
                        _receiveHtml_ = _receiveHtmlGroup;
                    }
                    // The length gets a '"' suffix as a seconds mark, so "7" shows as 7". The
                    // added quote is escaped later with the rest of the HTML.
                    string soundContent = string.Format(_soundContent, imagePath, uuid+"_sound", soundLenght + "\"");
                    string msg_state = _msg_state_loaded;
                    string content = String.Format(_receiveHtml_, header, soundContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state, userText);
                    InsertElement(content, hrefType);
                }
                else
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\语音.png";
                    imagePath = new Uri(imagePath).ToString();  
                    string imagePath1 = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                    imagePath1 = new Uri(imagePath1).ToString();  
                    string _receiveHtml_ = _receiveHtml;
                    if (isGroup)
                    {
                        _receiveHtml_ = _receiveHtmlGroup;
                    }
                    string soundContent = string.Format(_soundLoadContent, imagePath);
                    string msg_state = String.Format(_msg_state_loading, imagePath1);
                    string content = String.Format(_receiveHtml_, header, soundContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state, userText);
                    InsertElement(content, hrefType);
                }
            }
            else
            {
                if (isComplete)
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\语音发送.png";
                    imagePath = new Uri(imagePath).ToString(); 
                    string soundContent = string.Format(_soundSendContent, imagePath, uuid + "_sound", soundLenght + "\"");
                    string msg_state = _msg_state_loaded;
                    string content = String.Format(_sendHtml, header, soundContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertElement(content, hrefType);
                }
                else
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\语音发送.png";
                    imagePath = new Uri(imagePath).ToString(); 
                    string imagePath1 = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                    imagePath1 = new Uri(imagePath1).ToString(); 

                    string soundContent = string.Format(_soundSendLoadContent, imagePath);
                    string msg_state = String.Format(_msg_state_loading, imagePath1);
                    string content = String.Format(_sendHtml, header, soundContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertElement(content, hrefType);
                }
            }
        }

        /// <summary>
        /// Appends a centred notice with id uuid. noticeText is inserted as HTML, not as plain
        /// text.
        /// </summary>
        public void ReceiveNotice(string uuid, string noticeText, HrefType hrefType)
        {
            string html = String.Format(_noticeHtml, uuid, noticeText);
            InsertElement(html, hrefType);
        }

        /// <summary>
        /// Appends a notice with the warning icon. This template has no id, so later calls cannot
        /// revise it.
        /// </summary>
        public void ReceiveSendFailedNotice(string noticeText, HrefType hrefType)
        {
            string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
            imagePath = new Uri(imagePath).ToString();  
            string html = String.Format(_noticeHtml1, imagePath, noticeText);
            InsertElement(html, hrefType);
        }

        /// <summary>
        /// Appends a time label at the bottom without moving the view. For example, a message from
        /// 2 hours earlier today shows as 08:05. One from late yesterday evening seen this morning
        /// gets the 昨天 prefix, an older one this year shows MM-dd with the weekday, and earlier
        /// years add yyyy.
        /// </summary>
        public void ReceiveTimeMsg(string uuid,DateTime time)
        {
            string timeStr = null;
            // day becomes midnight at the start of yesterday, the reference for the second test.
            DateTime day = DateTime.Now.AddDays(-1);
            day = new DateTime(day.Year,day.Month,day.Day);
            // Both conditions are needed: under 24 hours ago alone would also match late-yesterday
            // times, so the day number must match today's too.
            if ((DateTime.Now-time).TotalHours<24 && DateTime.Now.Day == time.Day)
            {
                timeStr = time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            else if ((time - day).TotalHours < 24&&day.Day==time.Day)
            {
                timeStr = "昨天 " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            else if (time.Year == DateTime.Now.Year)
            {
                timeStr = time.Month.ToString("00") + "-" + time.Day.ToString("00") + " " + m_GetWeekNow(time) + " " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            else 
            {
                timeStr = time.Year.ToString("0000") + "-" + time.Month.ToString("00") + "-" + time.Day.ToString("00") + " " + m_GetWeekNow(time) + " " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            string timeMsgHtml = String.Format(_timeHtml, uuid, timeStr);
            InsertElement(timeMsgHtml, HrefType.NoHref);
        }

        /// <summary>
        /// DayOfWeek.ToString returns the English enum name regardless of culture, so the switch
        /// always matches one of the seven cases and returns a Chinese weekday label.
        /// </summary>
        private string m_GetWeekNow(DateTime dt)
        {
            string strWeek=dt.DayOfWeek.ToString();
            switch (strWeek)
            {
                case "Monday":
                    return "星期一";
                case "Tuesday":
                    return "星期二";
                case "Wednesday":
                    return "星期三";
                case "Thursday":
                    return "星期四";
                case "Friday":
                    return "星期五";
                case "Saturday":
                    return "星期六";
                case "Sunday":
                    return "星期日";
                default:
                    return "";
            }

        }

        /// <summary>
        /// Rebuilds a voice bubble once its file is ready. The content is replaced with a playable
        /// element plus the arrow divs the replacement removed. The state cell is cleared unless
        /// this is a single-chat send: then r 0 shows sended, 1 shows readed and 2 shows the
        /// uuid_Timeout icon.
        /// </summary>
        public void ReceiveSoundComplate(string uuid, string ilenght, bool isSend,int r,bool isGroup)
        {
            string soundContent="";
            if (!isSend)
            {
                string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\语音.png";
                imagePath = new Uri(imagePath).ToString();
                soundContent = String.Format(_soundContent, imagePath, uuid + "_sound", ilenght.ToString() + "\"");
            }
            else
            {
                string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\语音发送.png";
                imagePath = new Uri(imagePath).ToString();
                soundContent = String.Format(_soundSendContent, imagePath, uuid + "_sound", ilenght.ToString() + "\"");
            }
            if (isSend)
            {
                soundContent += "<div class=\"arrow_self\"></div><div class=\"arrowChild_self\"></div><div class=\"arrowChild_self1\"></div>";
            }
            else
            {
                soundContent += "<div class=\"arrow_buddy\"></div><div class=\"arrowChild_buddy\"></div><div class=\"arrowChild_buddy1\"></div>";
            }
            ReviseElement(uuid + "_Content", soundContent, HrefType.NoHref);

            string msg_state = _msg_state_loaded;
            if (isSend&&!isGroup)
            {
                if (r == 0)
                {
                    msg_state = _msg_state_sended;
                }
                else if (r == 1)
                {
                    msg_state = _msg_state_readed;
                }
                else if (r == 2)
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();
                    msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_Timeout");
                }
            }
            ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
        }

        /// <summary>
        /// Clears the failure icon from a voice bubble's state cell before it is fetched again.
        /// </summary>
        public void ReDownSound(string uuid)
        {
            ReviseElement(uuid + "_LoadState", _msg_state_loaded, HrefType.NoHref);
        }

        /// <summary>
        /// Shows a clickable failure icon keyed uuid_sound_Timeout in the voice bubble's state
        /// cell.
        /// </summary>
        public void ReceiveSoundFailed(string uuid)
        {
            string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
            imagePath = new Uri(imagePath).ToString();  
            string msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_sound_Timeout");
            ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
        }

        /// <summary>
        /// Swaps a voice bubble to its .gif icon variant and adds the arrow divs back, since
        /// replacing the content removed them. The length text stays as given.
        /// </summary>
        public void PalySound(string uuid, string ilenght, bool isSend)
        {
            string soundContent = "";
            if (!isSend)
            {
                string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\语音.gif";
                imagePath = new Uri(imagePath).ToString();
                soundContent = String.Format(_soundPlayContent, imagePath, uuid + "_sound", ilenght.ToString() + "\"");
                soundContent += "<div class=\"arrow_buddy\"></div><div class=\"arrowChild_buddy\"></div><div class=\"arrowChild_buddy1\"></div>";
            }
            else
            {
                string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\语音发送.gif";
                imagePath = new Uri(imagePath).ToString();
                soundContent = String.Format(_soundSendPlayContent, imagePath, uuid + "_sound", ilenght.ToString() + "\"");
                soundContent += "<div class=\"arrow_self\"></div><div class=\"arrowChild_self\"></div><div class=\"arrowChild_self1\"></div>";
            }
            ReviseElement(uuid + "_Content", soundContent, HrefType.NoHref);
        }

        #endregion

        #region 发送文件及下载文件

        /// <summary>
        /// Appends an outgoing file bubble. isDirectory picks the folder icon and, in the finished
        /// panel, the open-only actions. isComplete selects the finished panel with its menu,
        /// inserted without scrolling. Otherwise istate 3 shows an upload-failure panel without
        /// scrolling, and any other istate shows a sending panel and scrolls to it. fileLenght must
        /// parse as a long.
        /// </summary>
        public void SendFile(string header, string uuid, string filename, string fileLenght, bool isComplete, int istate,bool isgroup,bool isDirectory)
        {
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleFileName = GetString(filename, 18, 8);
            if (isComplete)
            {
                string imagePath = null;
                string msg_state = null;
                string res = null;
                if (isgroup)
                {
                    if (istate == -1)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();
                        msg_state = String.Format(_msg_state_loading,imagePath);
                    }
                    else if (istate == 0)
                    {
                        msg_state = _msg_state_loaded;
                    }
                    else if (istate == 1)
                    {
                        msg_state = _msg_state_loaded;
                    }
                    else if (istate == 2)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_sendfailed_timeout,imagePath, uuid + "_Timeout");
                    }
                }
                else
                {   //发送文件，在发送前发送时间的状态
                    if (istate == -1)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();
                        msg_state = String.Format(_msg_state_loading,imagePath);
                    }
                    else if (istate == 0)
                    {
                        msg_state = _msg_state_readed;
                    }
                    else if (istate == 1)
                    {
                        msg_state = _msg_state_sended;
                    }
                    else if (istate == 2)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath,uuid + "_Timeout");
                    }
                }
                // {4} gets an empty tip and {5} the full name for the tooltip, and the menu's {0}
                // placeholders receive the uuid here.
                res = String.Format(_fileDownLoadComplateContent(isDirectory), uuid,
                imgURL, simpleFileName, fileLength, "",filename);
                string content = String.Format(_sendHtml, header, res, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                InsertElement(content, HrefType.NoHref);
            }
            else
            {
                string imagePath = null;
                string msg_state = null;
                string sendFileContent = null;
                if (istate == 3)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();  
                    msg_state = String.Format(_msg_state_sendfailed_uploadfailed,imagePath, uuid + "_UploadFileFail");
                    sendFileContent = String.Format(_fileLoadContent, uuid,
                    imgURL, simpleFileName, fileLength, "发送失败...", filename);
                    string content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertElement(content, HrefType.NoHref);
                }
                else 
                {
                    if (isgroup)
                    {
                        if (istate == -1)
                        {
                            imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                            imagePath = new Uri(imagePath).ToString();  
                            msg_state = String.Format(_msg_state_loading,imagePath);
                        }
                        else if (istate == 0)
                        {
                            msg_state = _msg_state_loaded;
                        }
                        else if (istate == 1)
                        {
                            msg_state = _msg_state_loaded;
                        }
                        else if (istate == 2)
                        {
                            imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                            imagePath = new Uri(imagePath).ToString();  
                            msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_Timeout");
                        }
                    }
                    else
                    {   //发送文件，在发送前发送时间的状态
                        if (istate == -1)
                        {
                            imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                            imagePath = new Uri(imagePath).ToString();
                            msg_state = String.Format(_msg_state_loading,imagePath);
                        }
                        else if (istate == 0)
                        {
                            msg_state = _msg_state_readed;
                        }
                        else if (istate == 1)
                        {
                            msg_state = _msg_state_sended;
                        }
                        else if (istate == 2)
                        {
                            imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                            imagePath = new Uri(imagePath).ToString();
                            msg_state = String.Format(_msg_state_sendfailed_timeout,imagePath, uuid + "_Timeout");
                        }
                    }
                    sendFileContent = String.Format(_fileLoadContent, uuid,
                    imgURL, simpleFileName, fileLength, "正在发送文件...", filename);
                    string content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertElement(content, HrefType.NormalHref);
                }
            }
        }

        /// <summary>
        /// Appends a file bubble for an incoming message or, when isSend is set, one of the user's
        /// own. If not complete it offers a download link keyed uuid_downloadfile; when complete it
        /// shows the open actions. The state cell is always empty.
        /// </summary>
        public void RecvFile(string header, string uuid, string filename, string fileLenght, string userText,
            bool isComplete,bool isSend,bool isDirectory, HrefType hrefType,bool isGroup)
        {
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleFileName = GetString(filename, 18, 8);

            if (!isSend)
            {
                if (!isComplete)
                {
                    string _receiveHtml_ = _receiveHtml;
                    if (isGroup)
                    {
                        _receiveHtml_ = _receiveHtmlGroup;
                    }
                    string sendFileContent = String.Format(_fileContent, uuid,
                    imgURL,
                    simpleFileName,
                    fileLength,
                    "",
                    uuid + "_downloadfile", filename);
                    string content = String.Format(_receiveHtml_, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, userText);
                    InsertElement(content, hrefType);
                }
                else
                {
                    string _receiveHtml_ = _receiveHtml;
                    if (isGroup)
                    {
                        _receiveHtml_ = _receiveHtmlGroup;
                    }
                    string sendFileContent = String.Format(_fileDownLoadComplateContent(isDirectory), uuid,
                    imgURL, simpleFileName, fileLength, "", filename);//下载完成
                    string content = String.Format(_receiveHtml_, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, userText);
                    InsertElement(content, hrefType);
                }
            }
            else
            {
                if (!isComplete)
                {
                    string sendFileContent = String.Format(_fileContent, uuid,
                    imgURL,
                    simpleFileName,
                    fileLength,
                    "",
                    uuid + "_downloadfile", filename);
                    // _sendHtml has no {6}, so passing userText here has no effect.
                    string content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, userText);
                    InsertElement(content, hrefType);
                }
                else
                {
                    string sendFileContent = String.Format(_fileDownLoadComplateContent(isDirectory), uuid,
                    imgURL, simpleFileName, fileLength, "", filename);//下载完成
                    string content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, userText);
                    InsertElement(content, hrefType);
                }
            }
        }

        #endregion

        #region 发送离线文件及下载文件

        /// <summary>
        /// Shows an offline file being sent. It goes through InsertOrReviseElement, so repeated
        /// calls with one uuid rebuild the same bubble. istate 3 shows 发送失败 and 4 shows 发送已取消, both
        /// with the upload-failure icon. -1 shows the sending tip and 5 the processing tip with a
        /// progress bar. Any other incomplete istate leaves the body empty.
        /// </summary>
        public void SendOfflineFile(string header, string uuid, string filename, string fileLenght, bool isComplete, int istate,bool isDirectory)
        {
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleFileName = GetString(filename, 18, 8);
            if (isComplete)
            {
                string imagePath = null;
                string msg_state = null;
                if (istate == -1)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                    imagePath = new Uri(imagePath).ToString();
                    msg_state = String.Format(_msg_state_loading, imagePath);
                }
                else if (istate == 0)
                {
                    msg_state = _msg_state_readed;
                }
                else if (istate == 1)
                {
                    msg_state = _msg_state_sended;
                }
                else if (istate == 2)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();  
                    msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_Timeout");
                }
                string res = String.Format(_offlinefileDownLoadComplateContent(isDirectory), uuid,
                    imgURL, simpleFileName, fileLength, "", filename);
                string content = String.Format(_sendHtml, header, res, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                InsertOrReviseElement(uuid,content, HrefType.NormalHref);
            }
            else
            {
                string imagePath = null;
                string msg_state = null, sendFileContent = null;
                if (istate == 3)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();  
                    msg_state = String.Format(_msg_state_sendfailed_uploadfailed,imagePath, uuid + "_UploadFileFail");
                    sendFileContent = String.Format(_fileLoadContent, uuid,
                        imgURL, simpleFileName, fileLength, "发送失败", filename);
                    string content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertOrReviseElement(uuid,content, HrefType.NormalHref);
                }
                else if (istate == 4)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();  
                    msg_state = String.Format(_msg_state_sendfailed_uploadfailed,imagePath, uuid + "_UploadFileFail");
                    sendFileContent = String.Format(_fileLoadContent, uuid,
                        imgURL, simpleFileName, fileLength, "发送已取消", filename);
                    string content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertOrReviseElement(uuid,content, HrefType.NormalHref);
                }
                else
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                    imagePath = new Uri(imagePath).ToString();  
                    msg_state = String.Format(_msg_state_loading,imagePath);
                    if (istate == -1)
                    {
                        sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                            imgURL, simpleFileName, fileLength, "正在发送文件...", filename);
                    }
                    else if (istate == 5)
                    {
                        sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                            imgURL, simpleFileName, fileLength, "正在处理文件...", filename);
                    }
                    string content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertOrReviseElement(uuid,content, HrefType.NormalHref);
                }
            }
        }

        /// <summary>
        /// Shows an offline file bubble, rebuilt in place on repeat calls. When incomplete, -1
        /// means downloading and 5 processing, both with the loading icon and a progress bar. Other
        /// values show the download link; on the sender side 0 and 1 add the readed and sended
        /// markers. Complete shows the open actions. The sender title is passed as null and renders
        /// empty.
        /// </summary>
        public void RecvOfflineFile(string header, string uuid, string filename, string fileLenght, bool isComplete, int istate,bool isDirectory, HrefType hrefType, bool isGroup,bool isSend)
        {
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleFileName = GetString(filename, 18, 8);
            if (!isSend)
            {
                if (!isComplete)
                {
                    string imagePath = null;
                    string msg_state = null;
                    string sendFileContent = null;
                    if (istate == -1)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_loading,imagePath);
                        sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                            imgURL, simpleFileName, fileLength, "正在下载...", filename);
                    }
                    else if (istate == 5)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_loading,imagePath);
                        sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                            imgURL, simpleFileName, fileLength, "正在处理文件...", filename);
                    }
                    else
                    {
                        msg_state = _msg_state_loaded;
                        sendFileContent = String.Format(_offlineFileContent, uuid,
                            imgURL, simpleFileName, fileLength, "", filename);
                    }
                    string _receiveHtml_ = _receiveHtml;
                    if (isGroup)
                    {
                        _receiveHtml_ = _receiveHtmlGroup;
                    }
                    string content = String.Format(_receiveHtml_, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state, null);
                    InsertOrReviseElement(uuid, content, hrefType);
                }
                else
                {
                    string _receiveHtml_ = _receiveHtml;
                    if (isGroup)
                    {
                        _receiveHtml_ = _receiveHtmlGroup;
                    }
                    string sendFileContent = String.Format(_offlinefileDownLoadComplateContent(isDirectory), uuid,
                    imgURL, simpleFileName, fileLength, "", filename);//下载完成
                    string content = String.Format(_receiveHtml_, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, null);
                    InsertOrReviseElement(uuid, content, hrefType);
                }
            }
            else
            {
                if (!isComplete)
                {
                    string imagePath = null;
                    string msg_state = null;
                    string sendFileContent = null;
                    if (istate == -1)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_loading,imagePath);
                        sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                            imgURL, simpleFileName, fileLength, "正在下载...", filename);
                    }
                    else if (istate == 5)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_loading,imagePath);
                        sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                            imgURL, simpleFileName, fileLength, "正在处理文件...", filename);
                    }
                    else if (istate == 0)
                    {
                        msg_state = _msg_state_readed;
                        sendFileContent = String.Format(_offlineFileContent, uuid,
                            imgURL, simpleFileName, fileLength, "", filename);
                    }
                    else if (istate == 1)
                    {
                        msg_state = _msg_state_sended;
                        sendFileContent = String.Format(_offlineFileContent, uuid,
                            imgURL, simpleFileName, fileLength, "", filename);
                    }
                    else
                    {
                        msg_state = _msg_state_loaded;
                        sendFileContent = String.Format(_offlineFileContent, uuid,
                            imgURL, simpleFileName, fileLength, "", filename);
                    }
                    string content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertOrReviseElement(uuid, content, hrefType);
                }
                else
                {
                    string sendFileContent = String.Format(_offlinefileDownLoadComplateContent(isDirectory), uuid,
                        imgURL, simpleFileName, fileLength, "", filename);//下载完成
                    string content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded);
                    InsertOrReviseElement(uuid,content, hrefType);
                }
            }
        }

        /// <summary>
        /// Switches an incoming file bubble to downloading. The content becomes a plain panel with
        /// the downloading tip plus two arrow divs, and the state cell shows the loading icon.
        /// </summary>
        public void DownloadFile(string uuid, string filename, string fileLenght,bool IsDirectory)
        {
            string tag = "<div class=\"arrow_buddy\"></div><div class=\"arrowChild_buddy\"></div>";
            string imgURL = GetFileTypeURL(filename, !IsDirectory);
            imgURL = new Uri(imgURL).ToString();
            string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
            imagePath = new Uri(imagePath).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));

            string simpleFileName = GetString(filename, 18, 8);
            // The arrow tag is added after the panel's closing div, so the arrows sit beside the
            // panel inside the content div.
            string content = _fileLoadContent + tag;
            string sendFileContent = String.Format(content, uuid,
                imgURL,
                simpleFileName,
                fileLength,
                "正在下载文件...",
                filename);
            string msg_state = String.Format(_msg_state_loading,imagePath);
            ReviseElement(uuid + "_Content", sendFileContent, HrefType.NoHref);
            ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
        }

        /// <summary>
        /// Same as DownloadFile but uses the offline panel. That panel carries a uuid_bar progress
        /// bar and a cancel link for progress updates.
        /// </summary>
        public void DownloadOfflineFile(string uuid, string filename, string fileLenght, bool isDirectory)
        {
            string tag = "<div class=\"arrow_buddy\"></div><div class=\"arrowChild_buddy\"></div>";
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
            imagePath = new Uri(imagePath).ToString();  
            string fileLength = GetFileSize(long.Parse(fileLenght));

            string simpleFileName = GetString(filename, 18, 8);
            string content = _offlineFileLoadContent + tag;
            string sendFileContent = String.Format(content, uuid,
                imgURL,
                simpleFileName,
                fileLength,
                "正在下载文件...",
                filename);
            string msg_state = String.Format(_msg_state_loading,imagePath);
            ReviseElement(uuid + "_Content", sendFileContent, HrefType.NoHref);
            ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
        }

        #endregion

        #region 压缩文件及解压文件

        /// <summary>
        /// Replaces the content with an offline panel showing the processing tip. No arrow divs or
        /// state change are added.
        /// </summary>
        public void ZipOfflineFile(string uuid, string filename, string fileLenght, bool isDirectory)
        {
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));

            string simpleFileName = GetString(filename, 18, 8);
            string sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                imgURL,
                simpleFileName,
                fileLength,
                "正在处理文件...",
                filename);
            ReviseElement(uuid + "_Content", sendFileContent, HrefType.NoHref);
        }

        /// <summary>
        /// Replaces the content with an offline panel showing the sending tip, ready for progress
        /// updates on uuid_bar.
        /// </summary>
        public void ZipOfflineFileFinished(string uuid, string filename, string fileLenght, bool isDirectory)
        {
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));

            string simpleFileName = GetString(filename, 18, 8);
            string sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                imgURL,
                simpleFileName,
                fileLength,
                "正在发送文件...",
                filename);
            ReviseElement(uuid + "_Content", sendFileContent, HrefType.NoHref);
        }

        /// <summary>
        /// Replaces the content with an offline panel showing the processing tip.
        /// </summary>
        public void UnZipOfflineFile(string uuid, string filename, string fileLenght, bool isDirectory)
        {
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));

            string simpleFileName = GetString(filename, 18, 8);
            string sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                imgURL,
                simpleFileName,
                fileLength,
                "正在处理文件...",
                filename);
            ReviseElement(uuid + "_Content", sendFileContent, HrefType.NoHref);
        }

        /// <summary>
        /// Replaces the content with an offline panel showing the downloading tip.
        /// </summary>
        public void UnZipOfflineFileFinished(string uuid, string filename, string fileLenght, bool isDirectory)
        {
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));

            string simpleFileName = GetString(filename, 18, 8);
            string sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                imgURL,
                simpleFileName,
                fileLength,
                "正在下载文件...",
                filename);
            ReviseElement(uuid + "_Content", sendFileContent, HrefType.NoHref);
        }

        #endregion

        #region 下载文件完成及失败

        /// <summary>
        /// Shows a finished file with its open actions and the arrow divs for the given side. {4}
        /// is filled with the empty tag1. In a single-chat send, r 0 shows readed, 1 sended and 2
        /// the uuid_Timeout icon; every other case clears the state cell.
        /// </summary>
        public void DownloadFileComplate(string uuid, string filename, string fileLenght, bool isDirectory, 
            bool isSend,int r,bool isGroup)
        {
            string tag = "";
            string tag1 = "";
            if (isSend)
            {
                tag = "<div class=\"arrow_self\"></div><div class=\"arrowChild_self\"></div><div class=\"arrowChild_self1\"></div>";
                tag1 = "";
            }
            else
            {
                tag = "<div class=\"arrow_buddy\"></div><div class=\"arrowChild_buddy\"></div><div class=\"arrowChild_buddy1\"></div>";
                tag1 = "";
            }
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleFileName = GetString(filename, 18, 8);
            string content = this._fileDownLoadComplateContent(isDirectory) + tag;
            string sendFileContent = String.Format(content, uuid,
                imgURL, simpleFileName, fileLength, tag1, filename);
            ReviseElement(uuid + "_Content", sendFileContent, HrefType.NoHref);

            string msg_state = _msg_state_loaded;
            if (isSend&&!isGroup)
            {
                if (r == 0)
                {
                    msg_state = _msg_state_readed;
                }
                else if (r == 1)
                {
                    msg_state = _msg_state_sended;
                }
                else if (r == 2)
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();
                    msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_Timeout");
                }
            }
            ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
        }

        /// <summary>
        /// Restores the download link after a failed download. It shows a clickable failure icon in
        /// the state cell that notifies the same uuid_downloadfile key as the link.
        /// </summary>
        public void DownloadFileFailed(string uuid, string filename, string fileLenght,bool isDirectory)
        {
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleFileName = GetString(filename, 18, 8);
            string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
            imagePath = new Uri(imagePath).ToString();  
            string sendFileContent = String.Format(_fileContent, uuid,
                imgURL,
                simpleFileName,
                fileLength,
                "",
                uuid+"_downloadfile",filename);

            string msg_state = String.Format(_msg_state_recvfailed_downloadfailed,imagePath, uuid + "_downloadfile");
            ReviseElement(uuid + "_Content", sendFileContent, HrefType.NoHref);
            ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
        }

        /// <summary>
        /// Shows a finished offline file with its open actions and side arrows, and clears the
        /// state cell.
        /// </summary>
        public void DownOfflineFileComplete(string uuid, string filename, string fileLenght, bool isDirectory, bool isSend)
        {
            string tag = "";
            string tag1 = "";
            if (isSend)
            {
                tag = "<div class=\"arrow_self\"></div><div class=\"arrowChild_self\"></div><div class=\"arrowChild_self1\"></div>";
                tag1 = "";
            }
            else
            {
                tag = "<div class=\"arrow_buddy\"></div><div class=\"arrowChild_buddy\"></div><div class=\"arrowChild_buddy1\"></div>";
                tag1 = "";
            }
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleFileName = GetString(filename, 18, 8);
            string content = this._offlinefileDownLoadComplateContent(isDirectory) + tag;
            string sendFileContent = String.Format(content, uuid,
                imgURL, simpleFileName, fileLength, tag1, filename);
            ReviseElement(uuid + "_Content", sendFileContent, HrefType.NoHref);
            ReviseElement(uuid + "_LoadState", _msg_state_loaded, HrefType.NoHref);
        }

        /// <summary>
        /// Always sets the upload-failure icon. Types 1 and 2 also empty the uuid_option block,
        /// removing the cancel link. The uuid_stateTip text is set to 发送已取消 for type 1 and 发送失败
        /// otherwise. Type 0 has no option block, which only exists in offline panels.
        /// </summary>
        public void UploadFileFailed(string uuid, int optiontype = 0)//0:直接发送 1：220保存上传 2：263保存上传
        {
            string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
            imagePath = new Uri(imagePath).ToString();  
            string msg_state = String.Format(_msg_state_sendfailed_uploadfailed, imagePath, uuid + "_UploadFileFail");
            ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
            if (optiontype == 1)
            {
                ReviseElement(uuid + "_option", "", HrefType.NoHref);
                ReviseElement(uuid + "_stateTip", "发送已取消", HrefType.NoHref);
            }
            else if (optiontype == 2)
            {
                ReviseElement(uuid + "_option", "", HrefType.NoHref);
                ReviseElement(uuid + "_stateTip", "发送失败", HrefType.NoHref);
            }
            else
            {
                ReviseElement(uuid + "_stateTip", "发送失败", HrefType.NoHref);
            }
        }

        /// <summary>
        /// Shows a failed group file upload. The state cell gets the upload-failure icon, and the
        /// panel is given a plain panel whose tip reads 发送失败!.
        /// </summary>
        public void UploadFileFailedForGroup(string uuid, string filename,string fileLenght)
        {
            string imgURL = GetFileTypeURL(filename, true);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleFileName = GetString(filename, 18, 8);
            string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
            imagePath = new Uri(imagePath).ToString();
            string msg_state = String.Format(_msg_state_sendfailed_uploadfailed, imagePath, uuid + "_UploadFileFail");
            ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
            string sendFileContent = String.Format(_fileLoadContent, uuid,
                imgURL, simpleFileName, fileLength, "发送失败!", filename);
            ReviseElement(uuid + "_panel", sendFileContent, HrefType.NoHref);
        }

        /// <summary>
        /// Resets an offline file bubble after a failed download. It shows the download link again,
        /// with the side arrows, and clears the state cell.
        /// </summary>
        public void DownloadOfflineFileFailed(string uuid, string filename, string fileLenght, bool isDirectory,bool isSend)
        {
            string tag = "";
            if (isSend)
            {
                tag = "<div class=\"arrow_self\"></div><div class=\"arrowChild_self\"></div><div class=\"arrowChild_self1\"></div>";
            }
            else
            {
                tag = "<div class=\"arrow_buddy\"></div><div class=\"arrowChild_buddy\"></div><div class=\"arrowChild_buddy1\"></div>";
            }
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleFileName = GetString(filename, 18, 8);
            string content = _offlineFileContent + tag;
            string sendFileContent = String.Format(content, uuid,
                imgURL,
                simpleFileName,
                fileLength,
                "",
                filename);
            ReviseElement(uuid + "_Content", sendFileContent, HrefType.NoHref);
            ReviseElement(uuid + "_LoadState", _msg_state_loaded, HrefType.NoHref);
        }

        #endregion

        #region 修改上传下载进度

        /// <summary>
        /// Sets the width of the uuid_bar element inside the 270px progress track. The percent
        /// string is used as-is in CSS, so 45% gives a bar 45% of the track. This runs directly on
        /// the calling thread rather than through the dispatcher.
        /// </summary>
        public void UpDownloadFileProcessChanged(string uuid, string percent)
        {
            string script = "";
            script += "var processElement = document.getElementById('" + uuid + "_bar');";
            // The value is not checked, so anything that is not a valid CSS width leaves the bar
            // unchanged.
            script += "if(processElement){ processElement.style.width='" + percent + "';}";
            script = script.Replace("\"", "\\\"").Replace("\r\n", "");
            if (browser != null && browser.IsDocumentReady)
            {
                this.browser.ExecuteJavascript(script);
            }
        }

        #endregion

        #region 清除页面，插入页面，执行js方法

        /// <summary>
        /// Empties the body, removing every bubble, anchor and the load-more link.
        /// Dispatcher.Invoke makes the caller wait until the page is cleared.
        /// </summary>
        public void ClearDocument()
        {
            string script = "";
            script += "document.body.innerHTML=\"\";";
            EvaluateScriptDelegate del = new EvaluateScriptDelegate(EvaluateScriptMethod);
            System.Windows.Application.Current.Dispatcher.Invoke(del,
                new object[] { script });
        }

        public void SetSendMsgFailed()
        {
        }

        /// <summary>
        /// Runs on the UI thread when called through the dispatcher. The readiness test is made at
        /// run time, so scripts queued before the page finishes loading are discarded, not
        /// deferred, and exceptions from the control are swallowed.
        /// </summary>
        public void EvaluateScriptMethod(string js)
        {
            if (browser != null && browser.IsDocumentReady)
            {
                try
                {
                    this.browser.ExecuteJavascript(js);
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs a script and returns its value. If the browser is missing, not ready or throws, it
        /// returns an empty string as a JSValue.
        /// </summary>
        public JSValue EvaluateScriptWithRetMethod(string js)
        {
            try
            {
                if (browser != null && browser.IsDocumentReady)
                {
                    JSValue jsv = this.browser.ExecuteJavascriptWithResult(js);
                    return jsv;
                }
            }
            catch
            {
            }
            return "";
        }

        #endregion

        #region 设置发送图片发送成功或者失败

        /// <summary>
        /// Replaces a picture bubble's content with the scaled picture from savePath, adds the side
        /// arrows and an ok anchor, and applies hrefType to both rewrites. savePath must exist,
        /// because it is opened without a check. In a single-chat send, r 0 shows readed, 1 sended
        /// and 2 the uuid_Timeout icon; otherwise the state is cleared.
        /// </summary>
        public void SetImageSuccess(string uuid, string savePath, HrefType hrefType,bool isSend,int r,bool isGroup)
        {
            string N = "48", W = "48";
            using (FileStream fs = new FileStream(savePath, FileMode.Open, FileAccess.Read))
            {
                System.Drawing.Image imageHome = System.Drawing.Image.FromStream(fs);
                double newWidth = 0, newHeight = 0;
                GetSacleWidthHeight(imageHome.Width, imageHome.Height, 160, 130, out newWidth, out newHeight);
                N = ((int)newWidth).ToString();
                W = ((int)newHeight).ToString();
            }
            savePath = new Uri(savePath).ToString();
            string content = String.Format(_imageContent, savePath, N, W, uuid);
            if (isSend)
            {
            content += "<div class=\"arrow_self\"></div><div class=\"arrowChild_self\"></div><div class=\"arrowChild_self1\"></div>";
            }
            else
            {
            content += "<div class=\"arrow_buddy\"></div><div class=\"arrowChild_buddy\"></div><div class=\"arrowChild_buddy1\"></div>";
            }
            content += "<a id=\"ok\"></a>";
            ReviseElement(uuid + "_Content", content, hrefType);
            string msg_state = _msg_state_loaded;
            if (isSend && !isGroup)
            {
                if (r == 0)
                {
                    msg_state = _msg_state_readed;
                }
                else if (r == 1)
                {
                    msg_state = _msg_state_sended;
                }
                else if (r == 2)
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();
                    msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_Timeout");
                }
            }
            ReviseElement(uuid + "_LoadState", msg_state, hrefType);
        }

        /// <summary>
        /// 获取维持长宽比的前提下，宽高分别不多于最大宽高值的长宽值
        /// </summary>
        /// <param name="imgWidth">原图片的宽</param>
        /// <param name="imgHeight">原图片的高</param>
        /// <param name="scaleWidth">进行缩放的宽</param>
        /// <param name="scaleHeight">进行缩放的高</param>
        /// <param name="newWidth">获取到的缩放后的宽</param>
        /// <param name="newHeight">获取到的缩放后的高</param>
        public void GetSacleWidthHeight(double imgWidth, double imgHeight, double scaleWidth, double scaleHeight, out double newWidth, out double newHeight)
        {
            // For example, a 100 by 400 picture against 160 by 130 has a ratio of 0.25, below
            // 1.23, so the height branch gives height 130 and width 32.5. The callers truncate
            // that to 32.
            newWidth = 0; newHeight = 0;
            double scale = imgWidth / imgHeight;
            // Comparing aspect ratios decides which side reaches the limit first. Wider-than-box
            // pictures are limited by width, others by height.
            if (scale >= scaleWidth / scaleHeight) //则根据不大于最大宽来进行计算宽高
            {
                if (imgWidth >= scaleWidth) //当图片宽大于屏宽才进行宽比例缩减
                {
                    newWidth = scaleWidth;
                    newHeight = scaleWidth * imgHeight / imgWidth;
                }
                else
                {
                    // A picture smaller than the box keeps its own size and is never enlarged.
                    newWidth = imgWidth;
                    newHeight = imgHeight;
                }
            }
            else//按照高来进行比例缩减
            {
                if (imgHeight >= scaleHeight)//当图片高大于屏高才进行高比例缩减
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
        /// Shows a failure icon keyed uuid_Image_Timeout in a picture bubble's state cell.
        /// </summary>
        public void SetImageFailed(string uuid)
        {
            string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
            imagePath = new Uri(imagePath).ToString();  
            string msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_Image_Timeout");
            ReviseElement(uuid + "_LoadState", msg_state, HrefType.NoHref);
        }

        #endregion

        #region 格式化文件大小

        /// <summary>
        /// Switches units at 1000 rather than 1024, but divides by 1024. For example, 999 gives
        /// 999B, 1500 gives 1.46KB and 1,024,000 gives 0.98MB, each with two decimals.
        /// </summary>
        private string GetFileSize(long size)
        {
            if (size < 1000)
            {
                return size.ToString() + "B";
            }
            else if (size < 1024 * 1000)
            {
                double kbsize = size / 1024.0;
                return kbsize.ToString("F2") + "KB";
            }
            else if (size < 1024 * 1024 * 1000)
            {
                double mbsize = size / 1024.0 / 1024.0;
                return mbsize.ToString("F2") + "MB";
            }
            else
            {
                double gbsize = size / 1024.0 / 1024.0 / 1024.0;
                return gbsize.ToString("F2") + "GB";
            }
        }

        /// <summary>
        /// Shortens a name to a head and a tail joined by "...". Characters above 255 count as 2
        /// units and others as 1. A name within max(len, lastLen) bytes is returned unchanged. If
        /// lastLen is at least len, only "..." plus a tail of up to lastLen units is kept.
        /// </summary>
        private string GetString(string str, int len, int lastLen)
        {
            int maxLen = Math.Max(len, lastLen);
            string returnString = string.Empty;
            // Encoding.Default is the machine's ANSI code page on .NET Framework, so this byte
            // count, which decides whether to shorten, depends on the system settings.
            int strByteCount = Encoding.Default.GetByteCount(str);
            int strLength = str.Length;
            int lastI = 0;
            int firstI = 0;
            int endI = 0;
            if (strByteCount > maxLen)
            {
                if (lastLen >= len)
                {
                    char[] strChar = str.ToCharArray();
                    int currentLen = 0;
                    // Walks back from the end until the tail reaches lastLen units. A 2-unit
                    // character that would pass the budget is left out, so lastI starts after it.
                    for (int i = strLength - 1; i >= 0; i--)
                    {
                        if (Convert.ToInt32(strChar[i]) > 255)
                        {
                            currentLen += 2;
                        }
                        else
                        {
                            currentLen += 1;
                        }
                        if (currentLen > lastLen)
                        {
                            lastI = i + 1;
                            break;
                        }
                        else if (currentLen == lastLen)
                        {
                            lastI = i;
                            break;
                        }
                    }
                    if (lastI >= 0)
                    {
                        returnString = "..." + str.Substring(lastI);
                    }
                }
                else
                {
                    char[] strChar = str.ToCharArray();
                    int currentLen = 0;
                    for (int i = strLength - 1; i >= 0; i--)
                    {
                        if (Convert.ToInt32(strChar[i]) > 255)
                        {
                            currentLen += 2;
                        }
                        else
                        {
                            currentLen += 1;
                        }
                        if (currentLen > lastLen)
                        {
                            lastI = i + 1;
                            break;
                        }
                        else if (currentLen == lastLen)
                        {
                            lastI = i;
                            break;
                        }
                    }
                    // The head gets the units left over: with len 18 and lastLen 8, that is 10.
                    int firstLen = len - lastLen;
                    currentLen = 0;
                    for (int i = 0; i < strLength; i++)
                    {
                        if (Convert.ToInt32(strChar[i]) > 255)
                        {
                            currentLen += 2;
                        }
                        else
                        {
                            currentLen += 1;
                        }
                        // For example, the 30-character name abcdefghijklmnopqrstuvwxyz.txt
                        // reaches 10 units at i 9, so endI is 9. With lastI 22 the result is
                        // abcdefghi...wxyz.txt.
                        if (currentLen > firstLen)
                        {
                            endI = i - 1;
                            break;
                        }
                        else if (currentLen == firstLen)
                        {
                            endI = i;
                            break;
                        }
                    }
                    if (lastI >= 0 && endI > 0)
                    {
                        returnString = str.Substring(0, endI) + "..." + str.Substring(lastI);
                    }
                }
            }
            else
            {
                returnString = str;
            }
            return returnString;
        }

        /// <summary>
        /// The zoom text is pasted into the script unquoted, so a value such as 1.25 sets the body
        /// zoom to 125%.
        /// </summary>
        public void ChangeZoom(string zoom)
        {
            string script = "document.body.style.zoom=" + zoom + ";";
            EvaluateScriptDelegate del = new EvaluateScriptDelegate(EvaluateScriptMethod);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(del,
                    new object[] { script });
        }

        #endregion

        #region 根据消息列表内容获取添加缓存

        /// <summary>
        /// Returns a time label as HTML instead of inserting it, using the same label rules as
        /// ReceiveTimeMsg. It is wrapped in a div like the wrapper InsertElement adds. The text
        /// does not go through a JavaScript literal, so only CRLF is stripped.
        /// </summary>
        public string GetReceiveTimeMsgString(string uuid, DateTime time)
        {
            string timeStr = null;
            DateTime day = DateTime.Now.AddDays(-1);
            day = new DateTime(day.Year, day.Month, day.Day);
            if ((DateTime.Now - time).TotalHours < 24 && DateTime.Now.Day == time.Day)
            {
                timeStr = time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            else if ((time - day).TotalHours < 24 && day.Day == time.Day)
            {
                timeStr = "昨天 " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            else if (time.Year == DateTime.Now.Year)
            {
                timeStr = time.Month.ToString("00") + "-" + time.Day.ToString("00") + " " + m_GetWeekNow(time) + " " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            else
            {
                timeStr = time.Year.ToString("0000") + "-" + time.Month.ToString("00") + "-" + time.Day.ToString("00") + " " + m_GetWeekNow(time) + " " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            string timeMsgHtml = String.Format(_timeHtml, uuid, timeStr);
            return "<div>" + timeMsgHtml.Replace("\r\n", "") + "</div>";
        }

        /// <summary>
        /// Returns a notice as wrapped HTML with the ok anchor removed, so the string holds no
        /// scroll target.
        /// </summary>
        public string GetReceiveNoticeString(string uuid, string noticeText)
        {
            string html = String.Format(_noticeHtml, uuid, noticeText).Replace("<a id=\"ok\"></a>", "");
            return "<div>" + html.Replace("\r\n", "") + "</div>";
        }

        /// <summary>
        /// Returns an outgoing text bubble as wrapped HTML. In a group, r 2 shows the timeout icon
        /// and every other value, including -1, leaves the empty state. In a single chat -1 shows
        /// loading, 0 readed, 1 sended and 2 timeout. Backslashes are not doubled here because no
        /// script literal is involved.
        /// </summary>
        public string GetSendTextString(string header, string text, string uuid, int r,bool isGroup)
        {
            string msg_state = _msg_state_loaded;
            if (isGroup)
            {    //发送文本，在发送前发送时间的状态
                if (r == 0)
                {
                    msg_state = _msg_state_loaded;
                }
                else if (r == 1)
                {
                    msg_state = _msg_state_loaded;
                }
                else if (r == 2)
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();  
                    string status = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_Timeout");
                    msg_state = status;
                }
            }
            else
            {   //发送文本，在发送前发送时间的状态
                if (r == -1)
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                    imagePath = new Uri(imagePath).ToString();
                    string status = String.Format(_msg_state_loading,imagePath);
                    msg_state = status;
                }
                else if (r == 0)
                {
                    msg_state = _msg_state_readed;
                }
                else if (r == 1)
                {
                    msg_state = _msg_state_sended;
                }
                else if (r == 2)
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();  
                    string status = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_Timeout");
                    msg_state = status;
                }
            }
            string content = String.Format(_sendHtml, header, text, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
            // Removing the ok anchor keeps a string of several bubbles from carrying several
            // elements with the same id.
            return "<div>" + content.Replace("<a id=\"ok\"></a>", "").Replace("\r\n", "") + "</div>";
        }

        /// <summary>
        /// Returns an incoming text bubble as wrapped HTML with the empty state and no ok anchor.
        /// </summary>
        public string GetReceiveTextString(string header, string text, string uuid,string userText,bool isGroup)
        {
            string _receiveHtml_ = _receiveHtml;
            if (isGroup)
            {
                _receiveHtml_ = _receiveHtmlGroup;
            }
            string content = String.Format(_receiveHtml_, header, text, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, userText);
            return "<div>" + content.Replace("<a id=\"ok\"></a>", "").Replace("\r\n", "") + "</div>";
        }

        /// <summary>
        /// Returns an outgoing picture bubble built on the history image template. The picture is
        /// not sized, and clicking it notifies uuid_Image.
        /// </summary>
        public string GetSendImageString(string header, string source, string uuid)
        {
            string imgContent = String.Format(_imageContentHis, source, uuid + "_Image");
            string content = String.Format(_sendHtml, header, imgContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded);
            return "<div>" + content.Replace("<a id=\"ok\"></a>", "").Replace("\r\n", "") + "</div>";
        }

        /// <summary>
        /// Returns an incoming picture bubble on the history image template. source is used as
        /// given, not converted to a file URI.
        /// </summary>
        public string GetReceiveImageString(string header, string source, string uuid, string userText,bool isGroup)
        {
            string _receiveHtml_ = _receiveHtml;
            if (isGroup)
            {
                _receiveHtml_ = _receiveHtmlGroup;
            }
            string imgContent = String.Format(_imageContentHis, source, uuid + "_Image");
            string content = String.Format(_receiveHtml_, header, imgContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, userText);
            return "<div>" + content.Replace("<a id=\"ok\"></a>", "").Replace("\r\n", "") + "</div>";
        }

        /// <summary>
        /// Returns an incoming voice bubble whose body is a text placeholder naming the length in
        /// seconds, not a playable element.
        /// </summary>
        public string GetReceiveSoundString(string header, string uuid, string soundLenght, string userText,bool isGroup)
        {
            string _receiveHtml_ = _receiveHtml;
            if (isGroup)
            {
                _receiveHtml_ = _receiveHtmlGroup;
            }
            string content = String.Format(_receiveHtml_, header, "[语音文件：" + soundLenght + "秒]", uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, userText);
            return "<div>" + content.Replace("<a id=\"ok\"></a>", "").Replace("\r\n", "") + "</div>";
        }

        /// <summary>
        /// Returns an outgoing file bubble with a plain panel. The tip holds the type description
        /// from GetFileTypeDescribe, taken from the extension.
        /// </summary>
        public string GetGroupSendFileString(string header, string uuid, string filename, string fileLenght, bool isDirect)
        {
            string imgURL = GetFileTypeURL(filename, !isDirect);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleDescribe = GetFileTypeDescribe(filename, true);
            string simpleFileName = GetString(filename, 18, 8);
            string sendFileContent = String.Format(_fileLoadContent, uuid,
                imgURL, simpleFileName, fileLength, simpleDescribe,filename);
            string content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded);
            return "<div>" + content.Replace("<a id=\"ok\"></a>", "").Replace("\r\n", "") + "</div>";
        }

        /// <summary>
        /// Returns a file bubble with a plain panel and the extension-based description. isGroup
        /// picks the group receive template.
        /// </summary>
        public string GetGroupRecvFileString(string header, string uuid, string filename, string fileLenght, string userText, bool isDirect,bool isGroup)
        {
            string imgURL = GetFileTypeURL(filename, !isDirect);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleDescribe = GetFileTypeDescribe(filename, true);
            string simpleFileName = GetString(filename, 18, 8);
            string _receiveHtml_ = _receiveHtml;
            if (isGroup)
            {
                _receiveHtml_ = _receiveHtmlGroup;
            }
            string sendFileContent = String.Format(_fileLoadContent, uuid,
                imgURL, simpleFileName, fileLength, simpleDescribe,filename);
            string content = String.Format(_receiveHtml_, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, userText);
            return "<div>" + content.Replace("<a id=\"ok\"></a>", "").Replace("\r\n", "") + "</div>";
        }

        #endregion

        #region 获取更多历史消息

        /// <summary>
        /// Prepends a time label while loading history. The formatted text is passed as innerStr,
        /// so an existing label with the same text is removed before this one goes on top.
        /// </summary>
        public void GetMoreTimeMsg(string uuid, DateTime time)
        {
            string timeStr = null;
            DateTime day = DateTime.Now.AddDays(-1);
            day = new DateTime(day.Year, day.Month, day.Day);
            if ((DateTime.Now - time).TotalHours < 24 && DateTime.Now.Day == time.Day)
            {
                timeStr = time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            else if ((time - day).TotalHours < 24 && day.Day == time.Day)
            {
                timeStr = "昨天 " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            else if (time.Year == DateTime.Now.Year)
            {
                timeStr = time.Month.ToString("00") + "-" + time.Day.ToString("00") + " " + m_GetWeekNow(time) + " " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            else
            {
                timeStr = time.Year.ToString("0000") + "-" + time.Month.ToString("00") + "-" + time.Day.ToString("00") + " " + m_GetWeekNow(time) + " " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            }
            string timeMsgHtml = String.Format(_timeHtml, uuid, timeStr);
            InsertTime(timeMsgHtml, timeStr);
        }

        /// <summary>
        /// Prepends a notice above the existing messages without scrolling.
        /// </summary>
        public void GetMoreNotice(string uuid, string noticeText)
        {
            string html = String.Format(_noticeHtml, uuid, noticeText);
            InsertMoreElement(html);
        }

        /// <summary>
        /// Prepends an outgoing text bubble for history, with the same state mapping as SendText.
        /// Unlike SendText, backslashes in text are not doubled before the HTML enters the script
        /// literal.
        /// </summary>
        public void GetMoreSendText(string header, string text, string uuid, int istate,bool isgroup=false)
        {
            string imagePath = null;
            string msg_state = null;
            if (isgroup)
            {   //发送文本，在发送前发送时间的状态
                if (istate == -1)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                    imagePath = new Uri(imagePath).ToString();
                    msg_state = String.Format(_msg_state_loading,imagePath);
                }
                else if (istate == 0)
                {
                    msg_state = _msg_state_loaded;
                }
                else if (istate == 1)
                {
                    msg_state = _msg_state_loaded;
                }
                else if (istate == 2)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();  
                    msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_Timeout");
                }
            }
            else
            {   //发送文本，在发送前发送时间的状态
                if (istate == -1)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                    imagePath = new Uri(imagePath).ToString();  
                    msg_state = String.Format(_msg_state_loading,imagePath);
                }
                else if (istate == 0)
                {
                    msg_state = _msg_state_readed;
                }
                else if (istate == 1)
                {
                    msg_state = _msg_state_sended;
                }
                else if (istate == 2)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();
                    msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath, uuid + "_Timeout");
                }
            }

            string content = String.Format(_sendHtml, header, text, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
            InsertMoreElement(content);
        }

        /// <summary>
        /// Prepends an incoming text bubble for history, with the empty state and no scrolling.
        /// </summary>
        public void GetMoreReceiveText(string header, string text, string uuid,string userText,bool isGroup)
        {
            string _receiveHtml_ = _receiveHtml;
            if (isGroup)
            {
                _receiveHtml_ = _receiveHtmlGroup;
            }
            string content = String.Format(_receiveHtml_, header, text, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, userText);
            InsertMoreElement(content);
        }

        /// <summary>
        /// Prepends an outgoing picture for history. The picture file is looked up in dir but not
        /// copied from elsewhere, and if it is missing the placeholder is used. Any exception is
        /// swallowed and nothing is inserted.
        /// </summary>
        public void GetMoreSendImage(string header, string source, string uuid, string dir, int istate, bool isgroup=false)
        {
            try
            {
                string imagePath = null;
                string msg_state = null;
                if (isgroup)
                {   //发送图片，在发送前发送时间的状态
                    if (istate == -1)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_loading,imagePath);
                    }
                    else if (istate == 0)
                    {
                        msg_state = _msg_state_loaded;
                    }
                    else if (istate == 1)
                    {
                        msg_state = _msg_state_loaded;
                    }
                    else if (istate == 2)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_sendfailed_timeout,imagePath, uuid + "_Timeout");
                    }
                }
                else
                {   //发送图片，在发送前发送时间的状态
                    if (istate == -1)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_loading,imagePath);
                    }
                    else if (istate == 0)
                    {
                        msg_state = _msg_state_readed;
                    }
                    else if (istate == 1)
                    {
                        msg_state = _msg_state_sended;
                    }
                    else if (istate == 2)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_sendfailed_timeout,imagePath, uuid + "_Timeout");
                    }
                }
                string N = "", W = "", imgSource = null, imgContent = null, content = null;
                if (source == null)
                {
                    N = "48";
                    W = "48";
                    // The placeholder is decoded before use, so a missing or invalid LoadingImage
                    // throws here and the catch drops the message.
                    FileStream fs = new FileStream(LoadingImage, FileMode.Open, FileAccess.Read);
                    using (fs)
                    {
                        System.Drawing.Image imageHome = System.Drawing.Image.FromStream(fs);
                    }
                    imgSource = new Uri(LoadingImage).ToString();
                    imgContent = String.Format(_imageContent, imgSource, N, W, uuid);
                    content = String.Format(_sendHtml, header, imgContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertMoreElement(content);
                }
                else
                {
                    int begin = source.LastIndexOf('/') + 1;
                    int end = source.LastIndexOf('?');
                    string filename = source.Substring(begin, end - begin);
                    string filepath = dir + @"\" + filename;
                    // Here the placeholder also goes through the scaling below, so it is shown at
                    // its own size, capped at 160 by 130, instead of 48 by 48.
                    if (!File.Exists(filepath))
                    {
                        filepath = LoadingImage;
                    }
                    N = "48";
                    W = "48";
                    using (FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                    {
                        System.Drawing.Image imageHome = System.Drawing.Image.FromStream(fs);
                        double newWidth = 0, newHeight = 0;
                        GetSacleWidthHeight(imageHome.Width, imageHome.Height, 160, 130, out newWidth, out newHeight);
                        N = ((int)newWidth).ToString();
                        W = ((int)newHeight).ToString();
                    }
                    filepath = new Uri(filepath).ToString();
                    imgContent = String.Format(_imageContent, filepath, N, W, uuid);
                    content = String.Format(_sendHtml, header, imgContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertMoreElement(content);
                }
            }
            catch { }
        }

        /// <summary>
        /// Prepends an incoming picture for history, following the same sizing and fallback rules
        /// as ReceiveImage.
        /// </summary>
        public void GetMoreReceiveImage(string header, string image, string uuid, string userText,bool isGroup)
        {
            string N = "48", W = "48";
            if (File.Exists(image))
            {
                using (FileStream fs = new FileStream(image, FileMode.Open, FileAccess.Read))
                {
                    System.Drawing.Image imageHome = System.Drawing.Image.FromStream(fs);
                    double newWidth = 0, newHeight = 0;
                    GetSacleWidthHeight(imageHome.Width, imageHome.Height, 160, 130, out newWidth, out newHeight);
                    N = ((int)newWidth).ToString();
                    W = ((int)newHeight).ToString();
                }
                image = new Uri(image).ToString();
            }
            else
            {
                FileStream fs = new FileStream(LoadingImage, FileMode.Open, FileAccess.Read);
                using (fs)
                {
                    System.Drawing.Image imageHome = System.Drawing.Image.FromStream(fs);
                }
                image = new Uri(LoadingImage).ToString();
            }
            string _receiveHtml_ = _receiveHtml;
            if (isGroup)
            {
                _receiveHtml_ = _receiveHtmlGroup;
            }
            string imgContent = String.Format(_imageContent, image, N, W, uuid);
            string content = String.Format(_receiveHtml_, header, imgContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, userText);
            InsertMoreElement(content);
        }

        /// <summary>
        /// Prepends a voice bubble for history, choosing the same four layouts as
        /// ReceiveOrSendSound by isSend and isComplete.
        /// </summary>
        public void GetMoreReceiveSound(string header, string uuid, string soundLenght, string userText, bool isComplete, bool isGroup,bool isSend)
        {
            if (!isSend)
            {
                if (isComplete)
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\语音.png";
                    imagePath = new Uri(imagePath).ToString();  
                    string _receiveHtml_ = _receiveHtml;
                    if (isGroup)
                    {
                        _receiveHtml_ = _receiveHtmlGroup;
                    }
                    string soundContent = string.Format(_soundContent, imagePath, uuid+"_sound", soundLenght + "\"");
                    string msg_state = _msg_state_loaded;
                    string content = String.Format(_receiveHtml_, header, soundContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state, userText);
                    InsertMoreElement(content);
                }
                else
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\语音.png";
                    imagePath = new Uri(imagePath).ToString();  
                    string imagePath1 = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                    imagePath1 = new Uri(imagePath1).ToString();  
                    string _receiveHtml_ = _receiveHtml;
                    if (isGroup)
                    {
                        _receiveHtml_ = _receiveHtmlGroup;
                    }
                    string soundContent = string.Format(_soundLoadContent, imagePath);
                    string msg_state = String.Format(_msg_state_loading,imagePath1);
                    string content = String.Format(_receiveHtml_, header, soundContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state, userText);
                    InsertMoreElement(content);
                }
            }
            else
            {
                if (isComplete)
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\语音发送.png";
                    imagePath = new Uri(imagePath).ToString(); 
                    string soundContent = string.Format(_soundSendContent, imagePath, uuid + "_sound", soundLenght + "\"");
                    string msg_state = _msg_state_loaded;
                    string content = String.Format(_sendHtml, header, soundContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertMoreElement(content);
                }
                else
                {
                    string imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\语音发送.png";
                    imagePath = new Uri(imagePath).ToString(); 
                    string imagePath1 = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                    imagePath1 = new Uri(imagePath1).ToString(); 
                    string soundContent = string.Format(_soundSendLoadContent, imagePath);
                    string msg_state = String.Format(_msg_state_loading,imagePath1);
                    string content = String.Format(_sendHtml, header, soundContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertMoreElement(content);
                }
            }
        }

        /// <summary>
        /// Prepends an outgoing file for history with the same state mapping as SendFile. An
        /// incomplete file always shows the sending panel; there is no separate upload-failure
        /// case.
        /// </summary>
        public void GetMoreSendFile(string header, string uuid, string filename, string fileLenght, bool isComplete, int istate,bool isgroup,bool isDirectory)
        {
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleFileName = GetString(filename, 18, 8);
            if (isComplete)
            {
                string imagePath = null;
                string msg_state = null;
                if (isgroup)
                {
                    if (istate == -1)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_loading,imagePath);
                    }
                    else if (istate == 0)
                    {
                        msg_state = _msg_state_loaded;
                    }
                    else if (istate == 1)
                    {
                        msg_state = _msg_state_loaded;
                    }
                    else if (istate == 2)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath,uuid + "_Timeout");
                    }
                }
                else
                {   //发送文件，在发送前发送时间的状态
                    if (istate == -1)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_loading,imagePath);
                    }
                    else if (istate == 0)
                    {
                        msg_state = _msg_state_readed;
                    }
                    else if (istate == 1)
                    {
                        msg_state = _msg_state_sended;
                    }
                    else if (istate == 2)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath,uuid + "_Timeout");
                    }
                }
                string res = String.Format(_fileDownLoadComplateContent(isDirectory), uuid,
                    imgURL, simpleFileName, fileLength, "",filename);
                string content = String.Format(_sendHtml, header, res, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                InsertMoreElement(content);
            }
            else
            {
                string imagePath = null;
                string msg_state = null;
                if (isgroup)
                {
                    if (istate == -1)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_loading,imagePath);
                    }
                    else if (istate == 0)
                    {
                        msg_state = _msg_state_loaded;
                    }
                    else if (istate == 1)
                    {
                        msg_state = _msg_state_loaded;
                    }
                    else if (istate == 2)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath,uuid + "_Timeout");
                    }
                }
                else
                {   //发送文件，在发送前发送时间的状态
                    if (istate == -1)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_loading,imagePath);
                    }
                    else if (istate == 0)
                    {
                        msg_state = _msg_state_readed;
                    }
                    else if (istate == 1)
                    {
                        msg_state = _msg_state_sended;
                    }
                    else if (istate == 2)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath,uuid + "_Timeout");
                    }
                }
                string res = String.Format(_fileLoadContent, uuid,
                imgURL, simpleFileName, fileLength, "正在发送文件...", filename);
                string content = String.Format(_sendHtml, header, res, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                InsertMoreElement(content);
            }
        }

        /// <summary>
        /// Prepends an offline file for history. The finished case uses the direct-file completion
        /// panel. The failure states 3 and 4 go through InsertOrReviseElement, which rewrites an
        /// existing bubble with this uuid or appends at the bottom. The -1 and 5 states are
        /// prepended.
        /// </summary>
        public void GetMoreSendOfflineFile(string header, string uuid, string filename, string fileLenght, bool isComplete, int istate,bool isDirectory)
        {
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleFileName = GetString(filename, 18, 8);
            if (isComplete)
            {
                string imagePath = null;
                string msg_state = null;
                if (istate == -1)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                    imagePath = new Uri(imagePath).ToString();
                    msg_state = String.Format(_msg_state_loading, imagePath);
                }
                else if (istate == 0)
                {
                    msg_state = _msg_state_readed;
                }
                else if (istate == 1)
                {
                    msg_state = _msg_state_sended;
                }
                else if (istate == 2)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();  
                    msg_state = String.Format(_msg_state_sendfailed_timeout, imagePath,uuid + "_Timeout");
                }
                string res = String.Format(_fileDownLoadComplateContent(isDirectory), uuid,
                    imgURL, simpleFileName, fileLength, "", filename);
                string content = String.Format(_sendHtml, header, res, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                InsertMoreElement(content);
            }
            else
            {
                string imagePath = null;
                string msg_state = null, sendFileContent = null;
                // Only these two states revise or append instead of prepending, so where they
                // appear depends on whether the uuid is already on the page.
                if (istate == 3)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();  
                    msg_state = String.Format(_msg_state_sendfailed_uploadfailed,imagePath, uuid + "_UploadFileFail");
                    sendFileContent = String.Format(_fileLoadContent, uuid,
                        imgURL, simpleFileName, fileLength, "发送失败", filename);
                    string content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertOrReviseElement(uuid,content, HrefType.NormalHref);
                }
                else if (istate == 4)
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\感叹号.png";
                    imagePath = new Uri(imagePath).ToString();  
                    msg_state = String.Format(_msg_state_sendfailed_uploadfailed,imagePath, uuid + "_UploadFileFail");
                    sendFileContent = String.Format(_fileLoadContent, uuid,
                        imgURL, simpleFileName, fileLength, "发送已取消", filename);
                    string content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertOrReviseElement(uuid,content, HrefType.NormalHref);
                }
                else
                {
                    imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                    imagePath = new Uri(imagePath).ToString();  
                    msg_state = String.Format(_msg_state_loading,imagePath);
                    if (istate == -1)
                    {
                        sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                            imgURL, simpleFileName, fileLength, "正在发送文件...", filename);
                    }
                    else if (istate == 5)
                    {
                        sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                            imgURL, simpleFileName, fileLength, "正在处理文件...", filename);
                    }
                    string content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertMoreElement(content);
                }
            }
        }

        /// <summary>
        /// Prepends a file bubble for history. issend chooses between the outgoing and incoming
        /// layouts, isComplete between the download link and the open actions, and the state cell
        /// is always empty.
        /// </summary>
        public void GetMoreRecvFile(string header, string uuid, string filename, string fileLenght, string userText,
            bool isComplete,bool isDirectory, bool isGroup,bool issend)
        {
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleFileName = GetString(filename, 18, 8);
            if (!isComplete)
            {
                string _receiveHtml_ = _receiveHtml;
                if (isGroup)
                {
                    _receiveHtml_ = _receiveHtmlGroup;
                }
                string sendFileContent = String.Format(_fileContent, uuid,
                imgURL,
                simpleFileName,
                fileLength,
                "",
                uuid + "_downloadfile", filename);
                string content = "";
                if (issend)
                {
                    content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded);
                }
                else
                {
                    content = String.Format(_receiveHtml_, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, userText);
                }
                InsertMoreElement(content);
            }
            else
            {
                string _receiveHtml_ = _receiveHtml;
                if (isGroup)
                {
                    _receiveHtml_ = _receiveHtmlGroup;
                }
                string sendFileContent = String.Format(_fileDownLoadComplateContent(isDirectory), uuid,
                imgURL, simpleFileName, fileLength, "",filename);//下载完成
                string content = "";
                if (issend)
                {
                    content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded);
                }
                else
                {
                    content = String.Format(_receiveHtml_, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, userText);
                }
                InsertMoreElement(content);
            }
        }

        /// <summary>
        /// Prepends an offline file for history. The istate choices match RecvOfflineFile, except
        /// that on the sender side 0 and 1 do not add read or sent markers and show the empty
        /// state.
        /// </summary>
        public void GetMoreRecvOfflineFile(string header, string uuid, string filename, string fileLenght, bool isComplete, int istate, bool isDirectory, bool isGroup,bool isSend)
        {
            string imgURL = GetFileTypeURL(filename, !isDirectory);
            imgURL = new Uri(imgURL).ToString();
            string fileLength = GetFileSize(long.Parse(fileLenght));
            string simpleFileName = GetString(filename, 18, 8);
            if (!isSend)
            {
                if (!isComplete)
                {
                    string imagePath = null;
                    string msg_state = null;
                    string sendFileContent = null;
                    if (istate == -1)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_loading,imagePath);
                        sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                            imgURL, simpleFileName, fileLength, "正在下载...", filename);
                    }
                    else if (istate == 5)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_loading,imagePath);
                        sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                            imgURL, simpleFileName, fileLength, "正在处理文件...", filename);
                    }
                    else
                    {
                        msg_state = _msg_state_loaded;
                        sendFileContent = String.Format(_offlineFileContent, uuid,
                            imgURL, simpleFileName, fileLength, "", filename);
                    }
                    string _receiveHtml_ = _receiveHtml;
                    if (isGroup)
                    {
                        _receiveHtml_ = _receiveHtmlGroup;
                    }
                    string content = String.Format(_receiveHtml_, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state, null);
                    InsertMoreElement(content);
                }
                else
                {
                    string _receiveHtml_ = _receiveHtml;
                    if (isGroup)
                    {
                        _receiveHtml_ = _receiveHtmlGroup;
                    }
                    string sendFileContent = String.Format(_offlinefileDownLoadComplateContent(isDirectory), uuid,
                    imgURL, simpleFileName, fileLength, "", filename);//下载完成
                    string content = String.Format(_receiveHtml_, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded, null);
                    InsertMoreElement(content);
                }
            }
            else
            {
                if (!isComplete)
                {
                    string imagePath = null;
                    string msg_state = null;
                    string sendFileContent = null;
                    if (istate == -1)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_loading,imagePath);
                        sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                            imgURL, simpleFileName, fileLength, "正在下载...", filename);
                    }
                    else if (istate == 5)
                    {
                        imagePath = System.Windows.Forms.Application.StartupPath + "\\Images\\加载.gif";
                        imagePath = new Uri(imagePath).ToString();  
                        msg_state = String.Format(_msg_state_loading,imagePath);
                        sendFileContent = String.Format(_offlineFileLoadContent, uuid,
                            imgURL, simpleFileName, fileLength, "正在处理文件...", filename);
                    }
                    else
                    {
                        msg_state = _msg_state_loaded;
                        sendFileContent = String.Format(_offlineFileContent, uuid,
                            imgURL, simpleFileName, fileLength, "", filename);
                    }
                    string content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", msg_state);
                    InsertMoreElement(content);
                }
                else
                {
                    string sendFileContent = String.Format(_offlinefileDownLoadComplateContent(isDirectory), uuid,
                        imgURL, simpleFileName, fileLength, "", filename);//下载完成
                    string content = String.Format(_sendHtml, header, sendFileContent, uuid, uuid + "_Content", uuid + "_LoadState", _msg_state_loaded);
                    InsertMoreElement(content);
                }
            }
        }


        #endregion

        #region 滚动滚动条到指定位置

        /// <summary>
        /// Returns true when scrollHeight minus scrollTop is more than threshold. For example, 3000
        /// minus 2200 gives 800, so a threshold of 500 returns true. If the page is missing, not
        /// ready, returns no integer or anything throws, the result is false.
        /// </summary>
        public bool CheckScrool(double threshold)
        {
            try
            {
                string script = "";
                script += "(function(){";
                script += "var pageHeight = document.body.scrollHeight;";
                script += "var top = document.body.scrollTop;";
                script += "return pageHeight - top;";
                script += "})();";
                EvaluateScriptWithRetDelegate del = new EvaluateScriptWithRetDelegate(EvaluateScriptWithRetMethod);
                // Dispatcher.Invoke blocks until the UI thread has run the script, because the
                // value is needed before returning.
                JSValue jsV =
                        (JSValue)System.Windows.Application.Current.Dispatcher.Invoke(del, new object[] { script });
                // The subtraction of two integer DOM values gives an integer JSValue. Its text
                // form is parsed back to an int for the comparison.
                if (jsV.IsInteger && int.Parse(jsV.ToString()) > threshold)
                {
                    return true;
                }
            }
            catch { }
            return false;

        }

        #endregion

    }
}
