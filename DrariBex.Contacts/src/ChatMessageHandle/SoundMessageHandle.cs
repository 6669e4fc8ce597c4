/*
 * Displays voice messages, keeping a local mp3 copy and playing it on click. PrepareForAdd
 * computes the expected cache path and sets isNeedDownload when no copy exists. AddMessage then
 * starts the base class's download thread, which fetches Source through FensaVioProxy and updates
 * the bubble through the chart helper. A click plays the copy through GardaViaPlaySoundMnger and
 * listens for its complete and new-play events to reset the bubble.
 */
using System;
using DrariBex.Core.GardaVia;
using WebChartLibrary.Template;
using DrariBex.Core;
using DrariBex.Common.Helper;
using DrariBex.Core.XMessage;
using WebChartLibrary;
using System.IO;
using DrariBex.Core.FensaVio.Proxy;
using agsXMPP.protocol.client;

namespace DrariBex.Contacts.ChatMessageHandle
{
    /// <summary>
    /// 语音处理
    /// </summary>
    public class SoundMessageHandle : MessageHandleBase
    {
        private string soundLength;

        public SoundMessageHandle(GardaViaMessageItemViewModel item, WebChartHelper chartHelper)
            : base(item, chartHelper)
        {
            // type is passed to HtmlTextHelper by the base CreateMessage.
            this.type = "sound";
            soundLength = msgItem.Length;
        }
        /// <summary>
        /// 检查是否有文件
        /// </summary>
        private void CheckSoundExist()
        {
            string str = msgItem.Source;
            str = str.Insert(str.LastIndexOf('/'), "/transfile");
            GetLocalFilePath(msgItem, str);
            // Two cache locations are tried, and a download is needed only when neither holds the
            // file. LocalFilePath is then left at the second location, which is where the download
            // writes.
            isNeedDownload = !System.IO.File.Exists(msgItem.LocalFilePath);
            if (isNeedDownload)
            {
                GetIMLocalFilePath(msgItem, str);
                isNeedDownload = !System.IO.File.Exists(msgItem.LocalFilePath);
            }
        }
        private void GetLocalFilePath(GardaViaMessageItemViewModel sycmi, string strSource)
        {
            // The text after the last "filename=" (9 characters) becomes the file name, so "ab"
            // gives "ab.mp3". Without that marker, the UUID names the file.
            int nStart = strSource.LastIndexOf("filename=");
            if (-1 != nStart)
            {
                sycmi.LocalFilePath = ApplicationDataCacheDir.GetGardaViaSoundStoreDir(
                    sycmi.UserBare, sycmi.DateTime, strSource.Substring(nStart + 9) + ".mp3");
            }
            else
            {
                sycmi.LocalFilePath = ApplicationDataCacheDir.GetGardaViaSoundStoreDir(
                    sycmi.UserBare, sycmi.DateTime, sycmi.UUID + ".mp3");
            }
        }

        private void GetIMLocalFilePath(GardaViaMessageItemViewModel sycmi, string strSource)
        {
            // Ignores strSource, uses "@" in place of the user and names the file by UUID.
            sycmi.LocalFilePath = ApplicationDataCacheDir.GetGardaViaIMSoundStoreDir(
                "@", sycmi.DateTime, sycmi.UUID + ".mp3");
        }
        /// <summary>
        /// 封装可显示的内容
        /// </summary>
        public override void PrepareForAdd()
        {
            CheckSoundExist();
            htmlContent = HtmlTextHelper.GetContentForSoundRecved(uuid, soundLength, isSend);
        }

        internal override void PrepareForExport()
        {
            // Export skips the cache check, so it never sets isNeedDownload.
            htmlContent = HtmlTextHelper.GetContentForSoundRecved(uuid, soundLength, isSend);
        }

        public override bool Downloading()
        {
            FensaVioProxy webClient = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
            // Runs on the base class's download thread and fetches the unmodified Source, not the
            // transfile form, into LocalFilePath. The bool result picks DownloadSuccess or
            // DownloadFailed.
            return webClient.DownLoadFile(msgItem.Source, msgItem.LocalFilePath);
        }

        public override void DownloadSuccess()
        {
            chartHelper.ReceiveSoundComplate(uuid, msgItem.Length, isSend, msgItem.R, isGroup);
        }

        public override void DownloadFailed()
        {
            chartHelper.ReceiveSoundFailed(uuid);
        }
        /// <summary>
        /// 消息点击事件
        /// </summary>
        /// <param name="contactbare"></param>
        public override void Message_Click(string contactbare)
        {
            // Nothing happens until the file exists locally. When Play returns false, both manager
            // events are removed and then added, so this handler listens only once, and the bubble
            // is switched to playing.
            if (File.Exists(msgItem.LocalFilePath))
            {
                if (!GardaViaPlaySoundMnger.Mnger.Play(msgItem.LocalFilePath, uuid, soundLength, isSend, msgItem.R, isGroup))
                {
                    GardaViaPlaySoundMnger.Mnger.PlayComplate -= new Action<string, string>(Mnger_PlayComplate);
                    GardaViaPlaySoundMnger.Mnger.PlayNew -= new Action<string, string, bool, int, bool>(Mnger_PlayNew);
                    GardaViaPlaySoundMnger.Mnger.PlayComplate += new Action<string, string>(Mnger_PlayComplate);
                    GardaViaPlaySoundMnger.Mnger.PlayNew += new Action<string, string, bool, int, bool>(Mnger_PlayNew);
                    chartHelper.PalySound(uuid, soundLength, isSend);
                }
            }
        }
        /// <summary>
        /// 转调至其他语音播放
        /// </summary>
        /// <param name="msguuid"></param>
        /// <param name="soundLen"></param>
        void Mnger_PlayNew(string msguuid, string soundLen, bool bSend, int sendStatus, bool bGroup)
        {
            GardaViaPlaySoundMnger.Mnger.PlayNew -= new Action<string, string, bool, int, bool>(Mnger_PlayNew);
            GardaViaPlaySoundMnger.Mnger.PlayComplate -= new Action<string, string>(Mnger_PlayComplate);
            // Another clip started: detach, then reset the bubble of the clip named by the event,
            // using the status values the event carries.
            chartHelper.ReceiveSoundComplate(msguuid, soundLen, bSend, sendStatus, bGroup);
        }
        /// <summary>
        /// 语音播放结束
        /// </summary>
        /// <param name="msguuid"></param>
        /// <param name="soundLen"></param>
        void Mnger_PlayComplate(string msguuid, string soundLen)
        {
            GardaViaPlaySoundMnger.Mnger.PlayNew -= new Action<string, string, bool, int, bool>(Mnger_PlayNew);
            GardaViaPlaySoundMnger.Mnger.PlayComplate -= new Action<string, string>(Mnger_PlayComplate);
            // Playback ended: detach, then reset the bubble using this handler's own direction, R
            // and group values.
            chartHelper.ReceiveSoundComplate(msguuid, soundLen, isSend, msgItem.R, isGroup);
        }
    }

}
