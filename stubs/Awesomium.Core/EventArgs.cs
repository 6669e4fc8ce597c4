// Stand-in for Awesomium (Awesomium.Core), a browser engine that no registry serves.
// A plain stand-in: the event data the web control hands out; nothing is rendered or selected.
using System;

namespace Awesomium.Core
{
    /// <summary>
    /// 文档已就绪事件的处理函数
    /// </summary>
    public delegate void DocumentReadyEventHandler(object sender, DocumentReadyEventArgs e);

    /// <summary>
    /// 文档已就绪事件的参数
    /// </summary>
    public class DocumentReadyEventArgs : EventArgs
    {
    }

    /// <summary>
    /// 显示右键菜单事件的处理函数
    /// </summary>
    public delegate void ContextMenuEventHandler(object sender, ContextMenuEventArgs e);

    /// <summary>
    /// 显示右键菜单事件的参数
    /// </summary>
    public class ContextMenuEventArgs : EventArgs
    {
        public bool Handled { get; set; }

        public WebContextMenuInfo Info { get; private set; }
    }

    /// <summary>
    /// 右键所在处的信息
    /// </summary>
    public struct WebContextMenuInfo
    {
        public MediaType MediaType { get; private set; }

        public Uri SourceURL { get; private set; }
    }

    /// <summary>
    /// 右键所在处的媒体类型
    /// </summary>
    public enum MediaType
    {
        None,
        Image
    }

    /// <summary>
    /// 页面中选中的内容（没有渲染，始终为空）
    /// </summary>
    public class Selection
    {
        public string HTML
        {
            get { return string.Empty; }
        }

        public string Text
        {
            get { return string.Empty; }
        }
    }
}
