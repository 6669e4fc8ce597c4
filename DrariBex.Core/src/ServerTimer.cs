/*
 * Keeps a running estimate of server time in CurrentTime by adding one second per timer tick. When
 * a platform is configured, it also resyncs from the server every 120 ticks. A second timer runs
 * only under the IsObneza setting; it logs in again with a stored encrypted string every 12 hours
 * to renew the tgt value in the shared login info. StartTime must be called to attach handlers and
 * start the timers, because the constructor only creates them and sets their intervals.
 */
using System;
using System.Timers;

namespace DrariBex.Core
{
    public class ServerTimer
    {

        #region 构造函数
        /// <summary>
        /// CurrentTime holds the local clock until StartTime fetches server time. The tick is 1000
        /// ms, and the refresh interval is 12*60*60*1000 = 43,200,000 ms, which is 12 hours.
        /// </summary>
        private ServerTimer()
        {
            CurrentTime = DateTime.Now;
            if (timer == null)
            {
                timer = new Timer();
            }
            timer.Interval = 1000;
            // 刷新时间
            if (refreshTgtTimer == null)
            {
                refreshTgtTimer = new Timer();
            }
            refreshTgtTimer.Interval = 12 * 60 * 60 * 1000;
        }
        #endregion
        /// <summary>
        /// 静态只读ServerTimer类实例
        /// </summary>
        public  static readonly ServerTimer Timer = new ServerTimer();


        #region 成员变量
        /// <summary>
        /// 定时器
        /// </summary>
        private Timer timer;
        /// 刷新TGT定时器
        private Timer refreshTgtTimer ;
        /// <summary>
        /// 计数器
        /// </summary>
        private int iCount;

        private int iCheckTaskbarIconCount;
        #endregion
      
        #region 属性
        /// <summary>
        /// 时间
        /// </summary>
        public DateTime CurrentTime { get; set; }

        /// <summary>
        /// 上次刷新TGT的时间
        /// </summary>
        public DateTime LastRefreshTgtTime = DateTime.Now;
        #endregion

        #region 事件

        public event Action CheckTaskbarIcon;
        #endregion
        #region 私有方法

        /// <summary>
        /// 定时器触发执行方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {

            // Every 120th tick (about two minutes at 1000 ms) replaces CurrentTime with a fresh
            // server reading, so drift from adding one-second steps cannot build up. Every other
            // tick adds one second.
            iCount++;
            if (iCount>=60*2)
            {
                // 用途：防止时间偏差
                CurrentTime = GetTime(false);
                iCount = 0;
            }
            else
            {
                CurrentTime = CurrentTime.AddSeconds(1);
            }
        }

        /// <summary>
        /// 定时器触发执行方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void timerOnlyAdd_Elapsed(object sender, ElapsedEventArgs e)
        {
            CurrentTime = CurrentTime.AddSeconds(1);
        }

        /// <summary>
        /// 刷新定时器触发执行方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void refreshTgtTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Any exception from the refresh is caught and discarded, so tgt and
            // LastRefreshTgtTime keep their previous values.
            try
            {
                RefreshTgtTimeMethod();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 刷新 Tgt 时间
        /// </summary>
        public void RefreshTgtTimeMethod()
        {
            // 调用新的登录接口

            DrariBex.Core.FensaVio.Proxy.FensaVioProxy xx = new FensaVio.Proxy.FensaVioProxy(new Helpers.HttpItem());
            DrariBex.Core.FensaVio.Data.GardaViaLoginData data = null;
            string strErrInfo = "";

            // Logs in again with the stored encrypted string. Only on success with configs present
            // is the new tgt copied into the existing login info and the refresh time recorded.
            bool bResult = xx.EncryptedStringLogin(DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.EncryptedString, out data, out strErrInfo ,false);
            if (bResult && data.configs!=null)
            {
                DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.configs.tgt = data.configs.tgt;
                LastRefreshTgtTime = DateTime.Now;
            }
        }

        #endregion


        #region 方法

        /// <summary>
        /// 开始
        /// </summary>
        public void StartTime()
        {
            LastRefreshTgtTime = DateTime.Now;
            // Syncs CurrentTime to the server before the tick timer starts.
            CurrentTime = GetTime();
            // 绑定
            if (timer != null)
            {
                // Stopping and detaching every handler first lets StartTime be called again
                // without doubling subscriptions. A refresh timer left running from an earlier
                // call is stopped here and restarts only if IsObneza still holds.
                timer.Stop();
                timer.Elapsed -= timer_Elapsed;
                timer.Elapsed -= timerOnlyAdd_Elapsed;
            }
            if (refreshTgtTimer != null)
            {
                refreshTgtTimer.Stop();
                refreshTgtTimer.Elapsed -= refreshTgtTimer_Elapsed;
            }

            // With a platform, ticks periodically resync against the server; without one,
            // CurrentTime only counts up from the first GetTime result.
            if (CustomizationReourses.SettingsFactory.CurrentSettings.IsHavePlatform)
            {
                timer.Elapsed += timer_Elapsed;
                // 畅言定制： 需要刷新TGT
                if (CustomizationReourses.SettingsFactory.CurrentSettings.IsObneza)
                {
                refreshTgtTimer.Elapsed += refreshTgtTimer_Elapsed;
                refreshTgtTimer.Start();
                }
            }
            else
            {
                timer.Elapsed += timerOnlyAdd_Elapsed;
            }
            
            timer.Start();
            
        }

        /// <summary>
        /// 获取服务器时间
        /// </summary>
        /// <returns></returns>
        public DateTime GetTime(bool isUploadLog=true)
        {

            // Falls back to the local clock when the reply is not a number or the call throws; a
            // thrown exception is logged.
            DateTime now = DateTime.Now;
            try
            {

                var xDrariBexProxy = new FensaVio.Proxy.FensaVioProxy(FensaVio.Proxy.FensaVioProxy.NorrolixHttpItem);
                string time = xDrariBexProxy.GetServerTime(false,isUploadLog);
                double serverTime = 0;
                if (double.TryParse(time, out serverTime))
                {
                    // The reply is read as milliseconds counted from 1970-01-01 08:00. For
                    // example, "1500" adds 1.5 seconds, giving 08:00:01.5 on that day.
                    DateTime startTime = new DateTime(1970, 1, 1, 8, 0, 0);
                    startTime = startTime.AddSeconds(serverTime / 1000);
                    now = startTime;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "", "", true);
            }
            return now;

        }
        #endregion

    }
}
