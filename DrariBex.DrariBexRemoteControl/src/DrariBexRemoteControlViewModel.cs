/*
 * Two MVVM Light view models for remote-assistance state. Each setter stores the value and then
 * raises PropertyChanged with a literal property name, even when the value did not change. Bound
 * views and code subscribers such as RemoteHandleControl react to that notification.
 */
using GalaSoft.MvvmLight;

namespace DrariBex.DrariBexRemoteControl
{
    /// <summary>
    /// 远程协助状态
    /// </summary>
    public enum RemoteControlStateTypes
    {
        /// <summary>
        /// 未在远程协助
        /// </summary>
        None,
        /// <summary>
        /// 被对方控制
        /// </summary>
        BeingCotrolled,
    }

    /// <summary>
    /// 远程桌面会话
    /// </summary>
    public class RemoteDesktopViewModel : ViewModelBase
    {
        private string otherPeer;
        /// <summary>
        /// 对方jid(user@xx)
        /// </summary>
        public string OtherPeer
        {
            get { return otherPeer; }
            set
            {
                otherPeer = value;
                RaisePropertyChanged("OtherPeer");
            }
        }

        private RemoteControlStateTypes remoteControlStateType = RemoteControlStateTypes.None;
        /// <summary>
        /// 远程协助状态
        /// </summary>
        public RemoteControlStateTypes RemoteControlStateType
        {
            get { return remoteControlStateType; }
            set
            {
                remoteControlStateType = value;
                // The name string must stay "RemoteControlStateType", because RemoteHandleControl
                // filters PropertyChanged by that exact text.
                RaisePropertyChanged("RemoteControlStateType");
            }
        }
    }

    /// <summary>
    /// 远程协助
    /// </summary>
    public class DrariBexRemoteControlViewModel : ViewModelBase
    {
        private RemoteDesktopViewModel remoteDesktopVM = new RemoteDesktopViewModel();
        public RemoteDesktopViewModel RemoteDesktopVM
        {
            get { return remoteDesktopVM; }
            set
            {
                remoteDesktopVM = value;
                // Replacing the instance notifies bindings only. Handlers that code attached to
                // the old instance's PropertyChanged stay attached to it until they subscribe
                // again.
                RaisePropertyChanged("RemoteDesktopVM");
            }
        }
    }
}
