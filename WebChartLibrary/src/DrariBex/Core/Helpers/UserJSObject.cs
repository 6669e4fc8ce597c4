/*
 * Bridges a page JavaScript object to .NET: BindObj hooks its notify method, and each notify call
 * raises JsNotify, if subscribed, with the first argument cast to string, then returns 0 to the
 * page.
 */
using Awesomium.Core;
using System;

namespace DrariBex.Core.Helpers
{
    public class UserJSObject
    {
        public JSObject jsobject;
        public void BindObj(JSObject obj)
        {
            this.jsobject = obj;
            this.jsobject.Bind("notify", new JavascriptMethodHandler(JSHandler));
        }

        public event Action<string> JsNotify;
        private JSValue JSHandler(object sender, JavascriptMethodEventArgs args)
        {
            if (args.MethodName == "notify")
            {
                if (JsNotify != null)
                {
                    JsNotify((string)args.Arguments[0]);
                }
            }
            return new JSValue(0);
        }
    }
}
