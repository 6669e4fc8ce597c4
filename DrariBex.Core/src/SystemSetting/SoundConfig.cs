/*
 * Describes notification sounds, with SoundConfig pairing two SoundSetItem entries: one for chat
 * messages and one for system tips. Each entry carries a file path and an on/off flag that are
 * written to XML. The constructor points the chat sound at notify.wav in the Windows Media folder
 * and gives the system-tip sound no path, so PlaySound on that entry does nothing until a path is
 * set.
 */
using GalaSoft.MvvmLight;
using System;
using System.IO;
using System.Xml.Serialization;

namespace DrariBex.Core.SystemSetting
{
    /// <summary>
    /// 声音配置
    /// </summary>
    [Serializable]
    public class SoundConfig : ViewModelBase
    {
        /// <summary>
        /// 消息提示
        /// </summary>
        [XmlElement]
        public SoundSetItem ChartMsgSound { get; set; }

        /// <summary>
        /// 系统消息提示
        /// </summary>
        [XmlElement]
        public SoundSetItem SystemTipSound { get; set; }

        public SoundConfig()
        {
            //默认为 Windows 的提示音
            ChartMsgSound = new SoundSetItem() { SoundPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Media", "notify.wav") };
            // Because SoundPath is left null here, PlaySound skips this item.
            SystemTipSound = new SoundSetItem();
        }
    }

    /// <summary>
    /// 单个声音设置项
    /// </summary>
    [Serializable]
    public class SoundSetItem : ViewModelBase
    {
        private string strSoundpath;
        [XmlElement]
        public string SoundPath
        {
            get { return strSoundpath; }
            set
            {
                strSoundpath = value;
                RaisePropertyChanged("SoundPath");
            }
        }
        /// <summary>
        /// 默认打开声音
        /// </summary>
        private bool bOpen = true;
        /// <summary>
        /// 是否开启声音
        /// </summary>
        [XmlElement]
        public bool Open
        {
            get { return bOpen; }
            // Unlike SoundPath, this setter raises no change notification.
            set { bOpen = value; }
        }

        public SoundSetItem()
        {

        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public void PlaySound()
        {
            try
            {
                // Sound plays only when the item is enabled and has a non-blank path. Otherwise
                // the method returns silently.
                if (Open && !string.IsNullOrWhiteSpace(SoundPath))
                {
                    //播放设置的声音
                    using (System.Media.SoundPlayer player = new System.Media.SoundPlayer(SoundPath))
                    {
                        // SoundPlayer.Play loads and plays the file on another thread; errors such
                        // as a missing or invalid file are caught below.
                        player.Play();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged rather than thrown, so a bad sound file never interrupts the
                // caller.
                DrariBex_Core_Log.WriteLog(ex, "", "", true);
            }
        }
    }
}
