// Stand-in for Awesomium (Awesomium.Core), a browser engine that no registry serves.
// A plain stand-in: values and objects pass between the code and the page, no JavaScript engine runs.
using System;
using System.Collections.Generic;

namespace Awesomium.Core
{
    /// <summary>
    /// 页面脚本的值：整数、字符串或对象，未赋值时为 undefined
    /// </summary>
    public struct JSValue
    {
        private readonly object value;

        public JSValue(int value)
        {
            this.value = value;
        }

        public JSValue(JSObject value)
        {
            this.value = value;
        }

        private JSValue(string value)
        {
            this.value = value;
        }

        public bool IsInteger
        {
            get { return value is int; }
        }

        public override string ToString()
        {
            return value == null ? "undefined" : value.ToString();
        }

        public static implicit operator JSValue(string value)
        {
            return new JSValue(value);
        }

        public static explicit operator string(JSValue value)
        {
            return value.value == null ? null : value.ToString();
        }

        public static explicit operator JSObject(JSValue value)
        {
            return value.value as JSObject;
        }
    }

    /// <summary>
    /// 页面脚本调用宿主方法时的处理函数
    /// </summary>
    public delegate JSValue JavascriptMethodHandler(object sender, JavascriptMethodEventArgs e);

    /// <summary>
    /// 页面脚本调用宿主方法的参数：方法名与实参
    /// </summary>
    public class JavascriptMethodEventArgs : EventArgs
    {
        public string MethodName { get; private set; }

        public JSValue[] Arguments { get; private set; }
    }

    /// <summary>
    /// 暴露给页面脚本的对象：保存绑定的方法
    /// </summary>
    public class JSObject
    {
        private readonly Dictionary<string, JavascriptMethodHandler> methods = new Dictionary<string, JavascriptMethodHandler>();

        public void Bind(string methodName, JavascriptMethodHandler handler)
        {
            methods[methodName] = handler;
        }
    }
}
