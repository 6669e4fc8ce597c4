// 远程协助（远程控制服务）的显示窗口：程序自己缺失的部分，这里是让聊天、设置等代码能运行的普通替身，
// 不连接任何远程控制服务，只保存当前远程协助的状态。
using System;
using System.Windows;
using DrariBex.DrariBexRemoteControl;

namespace DrariBex.DrariBexRemoteUserControl
{
    /// <summary>
    /// 远程协助显示窗口
    /// </summary>
    public class RemoteDisplayControl : Window
    {
        /// <summary>
        /// 当前的远程协助窗口（主界面加载时创建）
        /// </summary>
        public static RemoteDisplayControl RemoteControlInstent;

        /// <summary>
        /// 是否正在远程协助
        /// </summary>
        public static bool IsRunning { get; set; }

        /// <summary>
        /// 窗口是否已打开
        /// </summary>
        public static bool IsOpen { get; private set; }

        /// <summary>
        /// 远程协助数据
        /// </summary>
        public DrariBexRemoteControlViewModel vm = new DrariBexRemoteControlViewModel();

        public RemoteDisplayControl()
        {
            Title = "远程协助";
            Width = 800;
            Height = 600;
            // IsOpen is static, so it reflects the most recent Loaded or Closed event of any
            // instance.
            Loaded += (s, e) => IsOpen = true;
            Closed += (s, e) => IsOpen = false;
        }

        /// <summary>
        /// 结束远程协助
        /// </summary>
        public void Stop()
        {
            // Setting the state raises PropertyChanged, so a RemoteHandleControl subscribed
            // through AddStateChangeAction switches its text back. The window itself is not
            // closed.
            IsRunning = false;
            vm.RemoteDesktopVM.RemoteControlStateType = RemoteControlStateTypes.None;
        }
    }
}
