/*
 * Adds PPAPI Flash switches to the CEF command line when flash\pepflashplayer.dll exists under the
 * application's startup folder, then lets the base class process the command line.
 */
using Xilium.CefGlue;
using System.IO;
using System.Windows.Forms;

namespace MeldeVel
{
    sealed class SampleCefApp : CefApp
    {
        protected override void OnBeforeCommandLineProcessing(string processType, CefCommandLine commandLine)
        {
            var dllpath = System.IO.Path.GetFullPath(System.Windows.Forms.Application.StartupPath + "\\flash\\pepflashplayer.dll");

            if (File.Exists(dllpath))
            {
                commandLine.AppendSwitch("--ppapi-flash-version", "23.0.0.162");
                commandLine.AppendSwitch("--ppapi-flash-path", dllpath);
            }

            base.OnBeforeCommandLineProcessing(processType, commandLine);
        }
    }
}
