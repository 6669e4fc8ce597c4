/*
 * Groups general client preferences as XML-serializable, bindable properties: auto start, checking
 * for updates at startup, auto-entering the digital campus, system tip pop-ups, keeping the main
 * window on top and the lifetime of system message views. It also covers sending on Enter, sound,
 * a three-part key combination and font size. Each setter stores the value and raises a change
 * notification under the property's name, so bound views update and a serialized copy keeps the
 * values. Field initializers supply the defaults used before any stored values are loaded.
 */
using GalaSoft.MvvmLight;
using System;
using System.Xml.Serialization;

namespace DrariBex.Core.SystemSetting
{
    [Serializable]
    public class Useful : ViewModelBase
    {
        /// <summary>
        /// This backing field sits apart from its property further down and defaults to false.
        /// </summary>
        private bool _AutoEnterDigitalCampus;
        private bool _autoSetup = true;
        [XmlElement]
        public bool AutoSetup
        {
            get { return _autoSetup; }
            set
            {
                _autoSetup = value;
                RaisePropertyChanged("AutoSetup");
            }
        }

        private bool _CheckUpdateWhenSetup = true;
        [XmlElement]
        public bool CheckUpdateWhenSetup
        {
            get
            {
                return _CheckUpdateWhenSetup;
            }
            set
            {
                _CheckUpdateWhenSetup = value;
                RaisePropertyChanged("CheckUpdateWhenSetup");
            }
        }

        [XmlElement]
        public bool AutoEnterDigitalCampus
        {
            get { return _AutoEnterDigitalCampus; }
            set
            {
                _AutoEnterDigitalCampus = value;
                RaisePropertyChanged("AutoEnterDigitalCampus");
            }
        }

        private bool _PopUpSystemTip = true;
        [XmlElement]
        public bool PopUpSystemTip
        {
            get { return _PopUpSystemTip; }
            set
            {
                _PopUpSystemTip = value;
                RaisePropertyChanged("PopUpSystemTip");
            }
        }

        private bool _MainViewTopmost;
        [XmlElement]
        public bool MainViewTopmost
        {
            get { return _MainViewTopmost; }
            set
            {
                _MainViewTopmost = value;
                RaisePropertyChanged("MainViewTopmost");
            }
        }

        /// <summary>
        /// Starts at -1. The setter checks no range, so any int is stored as given.
        /// </summary>
        private int _SysMsgViewLiveTime = -1;
        [XmlElement]
        public int SysMsgViewLiveTime
        {
            get { return _SysMsgViewLiveTime; }
            set
            {
                _SysMsgViewLiveTime = value;
                RaisePropertyChanged("SysMsgViewLiveTime");
            }
        }

        private bool _SendMsgForEnter = true;
        [XmlElement]
        public bool SendMsgForEnter
        {
            get { return _SendMsgForEnter; }
            set
            {
                _SendMsgForEnter = value;
                RaisePropertyChanged("SendMsgForEnter");
            }
        }

        private bool _OpenSound = true;
        [XmlElement]
        public bool OpenSound
        {
            get { return _OpenSound; }
            set
            {
                _OpenSound = value;
                RaisePropertyChanged("OpenSound");
            }
        }

        /// <summary>
        /// SKey1 to SKey3 hold the parts of a key combination as text. By default these are Alt and
        /// S, with the third part empty. The setters accept any string without checking it.
        /// </summary>
        private string sKey1 = "Alt";
        [XmlElement]
        public string SKey1
        {
            get { return sKey1; }
            set
            {
                sKey1 = value;
                RaisePropertyChanged("SKey1");
            }
        }

        private string sKey2 = "S";
        [XmlElement]
        public string SKey2
        {
            get { return sKey2; }
            set
            {
                sKey2 = value;
                RaisePropertyChanged("SKey2");
            }
        }

        private string sKey3 = "";
        [XmlElement]
        public string SKey3
        {
            get { return sKey3; }
            set
            {
                sKey3 = value;
                RaisePropertyChanged("SKey3");
            }
        }

        /// <summary>
        /// Defaults to 14, and the setter accepts any double, including zero or negative values.
        /// </summary>
        private double fontSize = 14;
        [XmlElement]
        public double FontSize
        {
            get { return fontSize; }
            set
            {
                fontSize = value;
                RaisePropertyChanged("FontSize");
            }
        }
    }
}
