/*
 * Finds a top-level window by its title text, looks up the process that owns it, and sends that
 * window one message. The caller gets the owning process back through the out parameter and can
 * use it afterwards. When no window has that title, no message is sent and the process stays null.
 * The class keeps no state between calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace DrariBex.Common.Api
{
   public class SendSystemMessage
    {
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(
          int hWnd,          // handle to destination window 
          int msg,           // message 
          IntPtr wParam,     // first message parameter 
          IntPtr lParam      // second message parameter 
        );

        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(
         string lpClassName,
          string lpWindowName
        );

        [DllImport("user32")]
        private static extern Int32 GetWindowThreadProcessId(
           IntPtr hwnd, out int pid);

        public static void SendIntMessage(string windowName,int message,out Process p)
        {
            // Set first so that the out parameter is null on the not-found path.
            p = null;
            IntPtr SystemHandle = FindWindow(null, windowName);
            if (SystemHandle != IntPtr.Zero)
            {
                int windowProcessId = 0;
                // The return value is the thread id and is ignored; only the process id from the
                // out parameter is used.
                GetWindowThreadProcessId(SystemHandle, out windowProcessId);
                p = Process.GetProcessById(windowProcessId);
                IntPtr FocusParam = new IntPtr(14);
                // SendMessage waits until the target window has handled the message, with 14 as
                // wParam and zero as lParam.
                SendMessage(SystemHandle.ToInt32(), message, FocusParam, IntPtr.Zero);
            }
        }
    }
}
