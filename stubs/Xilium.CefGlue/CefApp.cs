// Stand-in for Xilium.CefGlue, the .NET binding of the Chromium Embedded Framework, which no registry serves.
// A plain stand-in: the application hooks exist for subclasses; no Chromium process is started.
namespace Xilium.CefGlue
{
    /// <summary>
    /// 浏览器进程的应用对象，子类可修改命令行
    /// </summary>
    public abstract class CefApp
    {
        protected virtual void OnBeforeCommandLineProcessing(string processType, CefCommandLine commandLine)
        {
        }
    }

    /// <summary>
    /// 浏览器进程的命令行
    /// </summary>
    public sealed class CefCommandLine
    {
        public void AppendSwitch(string name, string value)
        {
        }
    }
}
