/*
 * Supports a warning that window shakes are being sent too often. One shared view model holds the
 * warning text and a shown flag, and each CanNotShakeWarnCtrl binds to that same instance. A
 * handler with a System.Timers elapsed signature hides the warning again by clearing the flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using Timer = System.Timers.Timer;


namespace DrariBex.Contacts.CanNotShakeWarn
{
    class CanNotShakeWarnViewModel : ViewModelBase
    {
        private CanNotShakeWarnViewModel()
        {
            
        }

        /// <summary>
        /// The private constructor plus this static instance give one shared object, so setting
        /// WarnShowed from anywhere updates every control bound to it.
        /// </summary>
        public static readonly CanNotShakeWarnViewModel CanNotShake = new CanNotShakeWarnViewModel();

        private string state = "您发送的窗口抖动过于频繁，请稍后再发";
        public string State
        {
            get { return state; }
            set
            {
                state = value;
                this.RaisePropertyChanged("State");
            }
        }

        private bool warnShowed;
        public bool WarnShowed
        {
            get { return warnShowed; }
            set
            {
                warnShowed = value;
                this.RaisePropertyChanged("WarnShowed");
            }
        }

        /// <summary>
        /// The signature fits the Elapsed event of System.Timers.Timer; clearing WarnShowed raises
        /// PropertyChanged so bound views hide the warning.
        /// </summary>
        public void TimeToClose(Object source, System.Timers.ElapsedEventArgs e)
        {
            WarnShowed = false;
        }
    }

    /// <summary>
    /// CanNotShakeWarnCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class CanNotShakeWarnCtrl : UserControl
    {
        public CanNotShakeWarnCtrl()
        {
            InitializeComponent();
            this.DataContext = CanNotShakeWarnViewModel.CanNotShake;
        }
    }
}
