// Stand-in for the Windows Script Host COM interop library (IWshRuntimeLibrary), which no registry serves.
// Does the real work on Windows by late binding to the "WScript.Shell" COM object; where that object
// does not exist (not Windows), creating a WshShell fails as the COM library would.
using System;
using System.Reflection;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        string Arguments { get; set; }
        void Save();
    }

    public class WshShell
    {
        private readonly object shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true));

        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(Com.Call(shell, "CreateShortcut", PathLink));
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        private readonly object link;

        public WshShortcut(object link)
        {
            this.link = link;
        }

        public string TargetPath { get { return (string)Com.Get(link, "TargetPath"); } set { Com.Set(link, "TargetPath", value); } }
        public string WorkingDirectory { get { return (string)Com.Get(link, "WorkingDirectory"); } set { Com.Set(link, "WorkingDirectory", value); } }
        public int WindowStyle { get { return (int)Com.Get(link, "WindowStyle"); } set { Com.Set(link, "WindowStyle", value); } }
        public string Description { get { return (string)Com.Get(link, "Description"); } set { Com.Set(link, "Description", value); } }
        public string IconLocation { get { return (string)Com.Get(link, "IconLocation"); } set { Com.Set(link, "IconLocation", value); } }
        public string Arguments { get { return (string)Com.Get(link, "Arguments"); } set { Com.Set(link, "Arguments", value); } }

        public void Save()
        {
            Com.Call(link, "Save");
        }
    }

    internal static class Com
    {
        /// <summary>
        /// A failure inside the COM object reaches the caller wrapped in TargetInvocationException,
        /// because InvokeMember wraps whatever the called member throws. Calls made through the
        /// interop library throw the COMException itself.
        /// </summary>
        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, target, args);
        }

        public static object Get(object target, string name)
        {
            return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, null);
        }

        public static void Set(object target, string name, object value)
        {
            target.GetType().InvokeMember(name, BindingFlags.SetProperty, null, target, new[] { value });
        }
    }
}
