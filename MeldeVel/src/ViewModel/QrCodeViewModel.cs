/*
 * View-model for a QR-code panel, exposing a tip text and Visibility flags for the view to bind
 * to. Each setter stores the value and raises PropertyChanged under the property's name, even when
 * the value is unchanged.
 */
using GalaSoft.MvvmLight;
using System.Windows;

namespace MeldeVel.ViewModel
{
    public class QrCodeViewModel : ViewModelBase
    {
        private string tipMessage = "";
        public string TipMessage
        {
            get { return tipMessage; }
            set
            {
                tipMessage = value;
                RaisePropertyChanged("TipMessage");
            }
        }

        private Visibility tipVisibility = Visibility.Collapsed;
        public Visibility TipVisibility
        {
            get { return tipVisibility; }
            set
            {
                tipVisibility = value;
                RaisePropertyChanged("TipVisibility");
            }
        }

        private Visibility recreateQrcodeImage = Visibility.Collapsed;
        public Visibility RecreateQrcodeImage
        {
            get { return recreateQrcodeImage; }
            set
            {
                recreateQrcodeImage = value;
                RaisePropertyChanged("RecreateQrcodeImage");
            }
        }

        private Visibility qrcodeImageVisibility = Visibility.Collapsed;
        public Visibility QrcodeImageVisibility
        {
            get { return qrcodeImageVisibility; }
            set
            {
                qrcodeImageVisibility = value;
                // Showing the QR image also collapses the tip and the recreate control in the same
                // set, so callers need not hide them separately. Collapsed or Hidden leaves those
                // two as they were.
                if (value == Visibility.Visible)
                {
                    TipVisibility = Visibility.Collapsed;
                    RecreateQrcodeImage = Visibility.Collapsed;
                }
                RaisePropertyChanged("QrcodeImageVisibility");
            }
        }

        private Visibility controlVisibility = Visibility.Collapsed;
        public Visibility ControlVisibility
        {
            get { return controlVisibility; }
            set
            {
                controlVisibility = value;
                RaisePropertyChanged("ControlVisibility");
            }
        }
    }
}
