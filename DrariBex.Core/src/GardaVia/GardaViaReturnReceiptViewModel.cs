/*
 * MVVM Light view model pairing an outgoing XMPP message with its send time, display item, id and
 * status flags. Each property setter stores the value and raises PropertyChanged by name so that
 * bound views refresh; NeedFresh is the only auto-property and raises no notification.
 */
using agsXMPP.protocol.client;
using GalaSoft.MvvmLight;
using System;

namespace DrariBex.Core.GardaVia
{
    public class GardaViaReturnReceiptViewModel : ViewModelBase
    {
        private agsXMPP.protocol.client.Message sendMessage;

        public agsXMPP.protocol.client.Message SendMessage
        {
            get { return sendMessage; }
            set
            {
                sendMessage = value;
                // The string must match the property name exactly, or bindings listening for
                // SendMessage will not update.
                this.RaisePropertyChanged("SendMessage");
            }
        }

        private DateTime sendTime;

        public DateTime SendTime
        {
            get { return sendTime; }
            set
            {
                sendTime = value;
                this.RaisePropertyChanged("SendTime");
            }
        }

        private GardaViaMessageItemViewModel showMessage;

        public GardaViaMessageItemViewModel ShowMessage
        {
            get { return showMessage; }
            set
            {
                showMessage = value;
                this.RaisePropertyChanged("ShowMessage");
            }
        }

        private string id;

        public string ID
        {
            get { return id; }
            set
            {
                id = value;
                this.RaisePropertyChanged("ID");
            }
        }

        private bool isTimeOut;

        /// <summary>
        /// IsTimeOut, WaitSend and IsOrgMsg start false.
        /// </summary>
        public bool IsTimeOut
        {
            get { return isTimeOut; }
            set
            {
                isTimeOut = value;
                this.RaisePropertyChanged("IsTimeOut");
            }
        }

        /// <summary>
        /// Starts true; changing it notifies no binding.
        /// </summary>
        public bool NeedFresh { get; set; } = true;

        private bool waitSend;

        public bool WaitSend
        {
            get { return waitSend; }
            set { waitSend = value; this.RaisePropertyChanged("WaitSend"); }
        }

        private bool isOrgMsg;

        public bool IsOrgMsg
        {
            get { return isOrgMsg; }
            set { isOrgMsg = value; this.RaisePropertyChanged("IsOrgMsg"); }
        }

    }
}
