/*
 * Holds one XML-serializable setting, RoamingTime, which starts at 7 and raises a change
 * notification when set so that bound views update.
 */
using GalaSoft.MvvmLight;
using System;
using System.Xml.Serialization;

namespace DrariBex.Core.SystemSetting
{
    [Serializable]
    public class RoamingConfig : ViewModelBase
    {
        public RoamingConfig()
        {
        }

        /// <summary>
        /// This is the value in effect until a deserialized setting replaces it.
        /// </summary>
        private int _RoamingTime=7;
        #region 漫游配置相关

        [XmlElement]
        public int RoamingTime
        {
            get
            {
                return _RoamingTime;
            }
            set
            {
                _RoamingTime = value;
                RaisePropertyChanged("RoamingTime");
            }
        }

        #endregion
    }
}
