// 聊天窗口右侧的远程协助控制条：程序自己缺失的部分，这里是让聊天代码能运行的普通替身，
// 显示远程协助状态，"关闭"按钮收起控制条；不连接任何远程控制服务。
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DrariBex.DrariBexRemoteControl;

namespace DrariBex.DrariBexRemoteUserControl
{
    /// <summary>
    /// 远程协助控制条
    /// </summary>
    public class RemoteHandleControl : UserControl
    {
        /// <summary>
        /// The only part of the layout that changes after construction; ShowState rewrites its
        /// text.
        /// </summary>
        private readonly TextBlock txtState = new TextBlock { Text = "未连接远程协助", Margin = new Thickness(0, 6, 0, 6) };

        /// <summary>
        /// 关闭控制条
        /// </summary>
        public event Action ControlClose;

        public RemoteHandleControl()
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(10), Width = 180 };
            panel.Children.Add(new TextBlock { Text = "远程协助", FontSize = 14 });
            panel.Children.Add(txtState);
            Button btnClose = new Button { Content = "关闭", Width = 60, HorizontalAlignment = HorizontalAlignment.Left };
            // The control does not hide itself. Hiding is left to whoever subscribes, and the
            // click does nothing when no handler is attached.
            btnClose.Click += (s, e) => ControlClose?.Invoke();
            panel.Children.Add(btnClose);
            Content = panel;
        }

        /// <summary>
        /// 绑定聊天对象
        /// </summary>
        /// <param name="node">聊天的联系人</param>
        public void Init(object node)
        {
            // Only sets the DataContext for bindings. Any object is accepted, including null.
            DataContext = node;
        }

        /// <summary>
        /// 跟随当前远程协助的状态
        /// </summary>
        public void AddStateChangeAction()
        {
            RemoteDisplayControl display = RemoteDisplayControl.RemoteControlInstent;
            // Returns with the default text when no display window exists yet, so callers must
            // call this again once RemoteControlInstent has been created.
            if (display == null || display.vm == null)
            {
                return;
            }
            // Removing the handler first means repeated calls leave exactly one subscription
            // instead of duplicate updates. Removing a handler that is not attached does nothing.
            display.vm.RemoteDesktopVM.PropertyChanged -= RemoteDesktopVM_PropertyChanged;
            display.vm.RemoteDesktopVM.PropertyChanged += RemoteDesktopVM_PropertyChanged;
            // Shows the current state at once instead of waiting for the next change.
            ShowState(display.vm.RemoteDesktopVM.RemoteControlStateType);
        }

        private void RemoteDesktopVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RemoteDesktopViewModel desktop = sender as RemoteDesktopViewModel;
            if (desktop != null && e.PropertyName == "RemoteControlStateType")
            {
                // PropertyChanged may arrive on a non-UI thread, so the update is queued on this
                // control's dispatcher. The state is read when the queued call runs, not when the
                // event fired.
                Dispatcher.BeginInvoke(new Action(() => ShowState(desktop.RemoteControlStateType)));
            }
        }

        private void ShowState(RemoteControlStateTypes state)
        {
            // Every state other than BeingCotrolled, including None, shows the not-connected text.
            txtState.Text = state == RemoteControlStateTypes.BeingCotrolled ? "对方正在控制您的电脑" : "未连接远程协助";
        }
    }
}
