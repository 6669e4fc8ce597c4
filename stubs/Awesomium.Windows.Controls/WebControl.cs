// Stand-in for Awesomium (Awesomium.Windows.Controls), a browser engine that no registry serves.
// A plain stand-in: the WPF control keeps the address it was given and reports the document ready;
// it renders nothing and runs no JavaScript.
using System;
using System.Windows.Controls;
using Awesomium.Core;

namespace Awesomium.Windows.Controls
{
    /// <summary>
    /// 网页控件：保存所给地址，加载后触发 DocumentReady
    /// </summary>
    public class WebControl : Control, IDisposable
    {
        private Uri source;
        private readonly Selection selection = new Selection();

        public event DocumentReadyEventHandler DocumentReady;

        public event Awesomium.Core.ContextMenuEventHandler ShowContextMenu;

        public bool IsDocumentReady { get; private set; }

        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                IsDocumentReady = false;
                if (value != null)
                {
                    Dispatcher.BeginInvoke(new Action(OnDocumentReady));
                }
            }
        }

        public Selection Selection
        {
            get { return selection; }
        }

        private void OnDocumentReady()
        {
            IsDocumentReady = true;
            if (DocumentReady != null)
            {
                DocumentReady(this, new DocumentReadyEventArgs());
            }
        }

        public void ExecuteJavascript(string javascript)
        {
        }

        public JSValue ExecuteJavascriptWithResult(string javascript)
        {
            return new JSValue();
        }

        public JSValue CreateGlobalJavascriptObject(string name)
        {
            return new JSValue(new JSObject());
        }

        public void Dispose()
        {
            IsDocumentReady = false;
        }
    }
}
