/*
 * Owns the one upload window shared through the static Mnger instance. Init must be called before
 * ShowUploadWindow, because Init creates the window and ShowUploadWindow does not check it for
 * null. Closing never destroys the window: the Closing handler cancels the close and hides the
 * window. When tasks are pending it asks for confirmation first. The same window and its task list
 * are then reused by the next ShowUploadWindow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Telerik.Windows.Controls;

namespace DrariBex.ResLibUploadControl.ResLib
{
    public class ResLibUploadMnger
    {
        private ResLibUploadWindow window;
        public ResLibUploadMnger()
        {
        }
        public static  readonly ResLibUploadMnger Mnger = new ResLibUploadMnger();
        public void Init()
        {
            window = new ResLibUploadWindow();
            window.Closing += new System.ComponentModel.CancelEventHandler(window_Closing);
        }
        public ResLibUploadWindow Window
        {
            get
            {
                return window;
            }
        }
        void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancel is set first, so every path, including a declined prompt, keeps the window
            // alive; a confirmed or idle close only hides it.
            e.Cancel = true;
            if (window.ExistUploading())
            {
                Window w = new DrariBex.Common.TipWindow.TipAlert(DrariBex.Common.TipWindow.MessageBoxState.Conform, "关闭窗口将停止当前正在上传的任务, 您确定要这样做吗?", window);
                w.ShowDialog();
                if (w.DialogResult == true)
                {
                    window.StopUpload();
                }
                else
                {
                    return;
                }
            }
            window.Hide();
        }
        /// <summary>
        /// Applies the same confirm, stop and hide steps as a user close, for callers closing from
        /// code. If the user declines, the window stays shown.
        /// </summary>
        public void CloseUploadWindow()
        {
            if (null != window)
            {
                if (window.ExistUploading())
                {
                        Window w = new DrariBex.Common.TipWindow.TipAlert(DrariBex.Common.TipWindow.MessageBoxState.Err, "关闭窗口将停止当前上传任务, 您确定要这样做吗?",window);
                        w.ShowDialog();
                        if (w.DialogResult == true)
                        {
                            window.StopUpload();
                        }
                        else
                        {
                            return;
                        }
                }
                window.Hide();
            }
        }
        public void ShowUploadWindow()
        {
            window.Show();
            window.Activate();
            // Setting Normal after Show restores a window that was left minimized.
            window.WindowState = System.Windows.WindowState.Normal;
        }
    }
}
