/*
 * Plays one voice clip at a time through a single shared WPF MediaPlayer. When a PlayNew handler
 * is attached, calling Play again for the clip that is still playing stops it; any other call
 * first reports the previously started clip through PlayNew and then opens the new file. The pre
 * fields remember the last started clip for that report, and the cur fields feed PlayComplate,
 * which fires when playback ends or fails.
 */
using System;
using System.Windows.Media;

namespace DrariBex.Contacts
{
    public class GardaViaPlaySoundMnger
    {
        /// <summary>
        /// The only instance, since the constructor is private, so every caller shares one player
        /// and one set of clip fields.
        /// </summary>
        public static readonly GardaViaPlaySoundMnger Mnger = new GardaViaPlaySoundMnger();
        public string preuuid;
        public string presoundLen = "0";
        public string curSoundLength;
        public string curuuid;
        private MediaPlayer player = new MediaPlayer();
        public bool preIsSend;
        public int preSendstatus;
        public bool preIsGroup;
        private GardaViaPlaySoundMnger()
        {
            // Both handlers are attached once, to the one player that serves every clip.
            player.MediaEnded += player_MediaEnded;
            player.MediaFailed += player_MediaFailed;
        }

        /// <summary>
        /// Arguments are the previous clip's uuid, length, isSend, sendStatus and isGroup, in that
        /// order.
        /// </summary>
        public event Action<string, string, bool, int, bool> PlayNew;


        public event Action<string, string> PlayComplate;

         //停止上一个,
        public bool Play(string strSaveFilePath, string uuid, string soundLen ,bool isSend,int sendStatus,bool isGroup)
        {
            
                //准备播放前一个的声音波纹动画
                if (PlayNew != null)
                {
                    // The stop case is only checked when a PlayNew handler exists; without one,
                    // every call opens and plays the file.
                    if ((preuuid !=null) && (preuuid == uuid))
                    {
                        //上一个在继续播放

                        //正在播放
                        if (player.NaturalDuration.HasTimeSpan && player.NaturalDuration.TimeSpan != player.Position)
                        {
                            PlayNew(preuuid, presoundLen, preIsSend, preSendstatus, preIsGroup);
                            preIsSend = isSend;
                            preSendstatus = sendStatus;
                            preIsGroup = isGroup;
                            // Clearing preuuid means the next Play with this same uuid starts the
                            // clip again instead of stopping it.
                            preuuid = null;
                            player.Stop();
                            return true;

                        }
                    }

                    // The previous clip is reported with its saved values before the lines below
                    // overwrite them.
                    if (preuuid != null)
                    {
                        PlayNew(preuuid, presoundLen, preIsSend, preSendstatus, preIsGroup);
                    }
                    
                }
            
            
            
            
                preIsSend = isSend;
                preSendstatus = sendStatus;
                preIsGroup = isGroup;
                preuuid = uuid;
             presoundLen = soundLen;
             curuuid = uuid;
             curSoundLength = soundLen;
             // Accepts either a relative or an absolute path; false tells the caller that playback
             // started.
             player.Open(new Uri(strSaveFilePath, UriKind.RelativeOrAbsolute));
            player.Play();
            return false;


        }

        /// <summary>
        /// Leaves preuuid and the cur fields unchanged.
        /// </summary>
        public void Stop()
        {
            player.Stop();
        }
        void player_MediaFailed(object sender, ExceptionEventArgs e)
        {

            if (PlayComplate != null)
            {
                PlayComplate(curuuid, curSoundLength);

            }
        }

        void player_MediaEnded(object sender, EventArgs e)
        {
            if (PlayComplate != null)
            {
                PlayComplate(curuuid, curSoundLength);

            }

        }


    }
}
