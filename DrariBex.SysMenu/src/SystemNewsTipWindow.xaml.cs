/*
 * A single shared popup near the bottom-right of the work area announces system messages. When a
 * current message is set it shows the large layout with the message text and unread count.
 * Otherwise it shows a small badge whose count is capped at "999+". FreshContent and the Opened
 * handler apply the same layout, reset the tick count and opacity, and start a 250 ms timer,
 * unless the live-time setting is -1 or the mouse is over the popup. The timer fades the popup and
 * then closes it through the dispatcher; mouse enter pauses the timer and mouse leave resumes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Timers;
using System.Windows.Threading;
using DrariBex.SysMenu.ViewModel;
using System.Diagnostics;
using DrariBex.Core.SystemSetting;


namespace DrariBex.SysMenu
{
    /// <summary>
    /// 系统消息通知框
    /// </summary>
    public partial class SystemNewsTipWindow : Popup
    {
        /// <summary>
        /// The constructor is private, so this is the only instance and every caller works on the
        /// same popup state.
        /// </summary>
        public static readonly SystemNewsTipWindow SystemTip = new SystemNewsTipWindow();

        /// <summary>
        /// 未读消息数
        /// </summary>
        public int UnReadCount = 0;

        /// <summary>
        /// Chooses the layout: non-null shows the large message view, null shows only the count
        /// badge.
        /// </summary>
        public MessageItemViewModel CurrentMessage = null;

        private SystemNewsTipWindow()
        {
            InitializeComponent();

            // The timer field is initialized before the constructor body runs, so it exists here;
            // with one instance the handler is attached once.
            Timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
        }

        /// <summary>
        /// 关闭
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the message means a later open without a new message shows the small badge
            // layout.
            CurrentMessage = null;
            this.IsOpen = false;
            Timer.Stop();//停止消息计时器
        }

        /// <summary>
        /// 系统消息通知框 打开
        /// </summary>
        private void Popup_Opened(object sender, EventArgs e)
        {
            if (CurrentMessage != null)
            {
                // The large layout is placed 320 pixels above the work-area bottom and 300 left of
                // its right edge; with a bottom edge at 1040 the vertical offset is 720.
                this.VerticalOffset = SystemParameters.WorkArea.BottomRight.Y - 320;
                this.HorizontalOffset = SystemParameters.WorkArea.BottomRight.X - 300;
                txtBottom.Text = string.Format("您有{0}条未读消息", UnReadCount);
                txtNewMessage.Text = CurrentMessage.MsgContent;
                txtNewMessage.ToolTip = CurrentMessage.MsgContent;
                grd1.Visibility = Visibility.Visible;
                griSmall.Visibility = Visibility.Collapsed;
                griBig.Visibility = Visibility.Visible;
                // Restarts the countdown so a reopened popup gets its full display time.
                timerCount = 0;
            }
            else
            {
                this.VerticalOffset = SystemParameters.WorkArea.BottomRight.Y - 180;
                this.HorizontalOffset = SystemParameters.WorkArea.BottomRight.X - 300;
                // Keeps the badge to at most four characters: 1000 unread shows "999+", 999 shows
                // "999".
                if (UnReadCount > 999)
                {
                    txbUnreadCountSmall.Text = "999+";
                }
                else
                {
                    txbUnreadCountSmall.Text = UnReadCount.ToString();
                }
                griBig.Visibility = Visibility.Collapsed;
                grd1.Visibility = Visibility.Collapsed;
                griSmall.Visibility = Visibility.Visible;
                timerCount = 0;
            }

            //指定时间后关闭
            this.Opacity = 1;
            //判断系统消息停留时间为永远停留
            if (XntSystemSetting.SysSetting.Useful.SysMsgViewLiveTime == -1)
            {
                // A live time of -1 means the popup stays until closed, so the timer is never
                // started.
                return;
            }
            // While the pointer is inside, the timer stays off; Popup_MouseLeave starts it.
            if (!isEnter)
            {
                Timer.Start();
            }
        }

        /// <summary>
        /// 计时设定
        /// </summary>
        private System.Timers.Timer Timer = new System.Timers.Timer(250);

        /// <summary>
        /// 计时次数（每250毫秒一次）
        /// </summary>
        private int timerCount = 0;

        /// <summary>
        /// 计时器
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The counter is incremented on the timer thread, not the UI thread.
            timerCount++;
            // Four ticks make one second. With a live time of 5, nothing happens until tick 21; a
            // live time of 0 lets ticks accumulate with no effect.
            if (XntSystemSetting.SysSetting.Useful.SysMsgViewLiveTime > 0 && timerCount > XntSystemSetting.SysSetting.Useful.SysMsgViewLiveTime * 4)//使用管理员设置
            {
                // With a live time of 5, ticks 21 to 25 each lower opacity by 0.2, from 1.0 down
                // to 0, and tick 26 closes the popup at about 6.5 seconds.
                if (timerCount > XntSystemSetting.SysSetting.Useful.SysMsgViewLiveTime * 4 + 5)
                {
                    //间隔250毫秒计算一次
                    this.Dispatcher.BeginInvoke(
                      new Action(() =>
                      {
                          if (this.IsOpen)
                              this.IsOpen = false;
                      }));
                    Timer.Stop();
                }
                else
                {
                    this.Dispatcher.BeginInvoke(
                     new Action(() =>
                     {
                         this.Opacity -= 0.2;
                     }

                     ));
                }
            }
        }

        /// <summary>
        /// 查看
        /// </summary>
        private void btnCheckBottom_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Without a message there is no link to open, and the popup stays as it is.
            if (CurrentMessage == null)
            {
                return;
            }

            // The credential branch of LinkClick runs outside that method's own try block, so its
            // exceptions are caught and logged here.
            try
            {
                LinkClick(CurrentMessage);
            }
            catch (Exception ex)
            {
                DrariBex_SystemMenu_Log.WriteLog(ex.ToString());
            }

            // The popup closes whether or not opening the link succeeded.
            CurrentMessage = null;
            this.IsOpen = false;
            Timer.Stop();
        }

        /// <summary>
        ///  跳转链接
        /// </summary>
        private void LinkClick(MessageItemViewModel item)
        {
            if (item == null) return;
            string NotifyAuthorId = "44ebc2c78f6f4d2f9cfa7dc09624dbd4";//820父账号
            // The menu id matches the fixed id in any of three forms: bare, or prefixed with "4;"
            // or "5;".
            if (NotifyAuthorId == item.SysMsgMenuId || item.SysMsgMenuId == "4;" + NotifyAuthorId || item.SysMsgMenuId == "5;" + NotifyAuthorId)
            {
                // Passes the stored login username and password to SkyDriveMnger and returns
                // without opening the message URL.
                DrariBex.Core.SkyDriveMnger.SendMsgToSkyDrive(DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.username, DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.password, null, null, false, false, false);
                return;
            }
           
            try
            {
                // The first element is a fixed label; the URL is trimmed, and a null URL is passed
                // on as null.
                string[] param = new string[] { "查看系统消息", item.SysMsgURL == null ? item.SysMsgURL : item.SysMsgURL.Trim() };
                string absolutebdUrl = DrariBex.Core.ServiceUtils.getAuthenticationSecurity(param);
                Uri target;
                // Only an absolute http or https address is handed to Process.Start, which opens
                // it with the system's default handler; anything else is only logged.
                if (Uri.TryCreate(absolutebdUrl, UriKind.Absolute, out target)
                    && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(absolutebdUrl);
                }
                else
                {
                    DrariBex.SysMenu.DrariBex_SystemMenu_Log.WriteLog("系统消息链接不是有效的网址: " + absolutebdUrl);
                }
            }
            catch (Exception ex)
            {
                DrariBex.SysMenu.DrariBex_SystemMenu_Log.WriteLog(ex.ToString());
            }

        }

        /// <summary>
        /// 刷新新标记数目
        /// </summary>
        public void FreshContent()
        {
            // Stops any countdown left from an earlier message before the new content is laid out.
            Timer.Stop();
            // Setting IsOpen on an already open popup raises no Opened event, so the layout is
            // applied below as well; when the popup was closed, Popup_Opened repeats the same
            // work.
            this.IsOpen = true;
            if (CurrentMessage != null)
            {
                this.VerticalOffset = SystemParameters.WorkArea.BottomRight.Y - 320;
                this.HorizontalOffset = SystemParameters.WorkArea.BottomRight.X - 300;
                txtBottom.Text = string.Format("您有{0}条未读消息", UnReadCount);
                txtNewMessage.ToolTip = CurrentMessage.MsgContent;
                txtNewMessage.Text = CurrentMessage.MsgContent;
                grd1.Visibility = Visibility.Visible;
                griSmall.Visibility = Visibility.Collapsed;
                griBig.Visibility = Visibility.Visible;
                timerCount = 0;
            }
            else
            {
                this.VerticalOffset = SystemParameters.WorkArea.BottomRight.Y - 180;
                this.HorizontalOffset = SystemParameters.WorkArea.BottomRight.X - 300;
                if (UnReadCount > 999)
                {
                    txbUnreadCountSmall.Text = "999+";
                }
                else
                {
                    txbUnreadCountSmall.Text = UnReadCount.ToString();
                }
                grd1.Visibility = Visibility.Collapsed;
                griBig.Visibility = Visibility.Collapsed;
                griSmall.Visibility = Visibility.Visible;
                timerCount = 0;
            }

            //指定时间后关闭
            this.Opacity = 1;
            //判断系统消息停留时间为永远停留
            if (XntSystemSetting.SysSetting.Useful.SysMsgViewLiveTime == -1)
            {
                return;
            }
            if (!isEnter)
            {
                Timer.Start();
            }
        }

        /// <summary>
        /// txtBottom
        /// </summary>
        private void txtBottom_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closes the popup and stops the timer before asking the message manager to open the
            // message center.
            CurrentMessage = null;//关闭弹出窗口
            this.IsOpen = false;
            Timer.Stop();

            //点击查看更多 跳转至 消息中心
            DrariBex.Core.XMessage.XMessageManager.MessageMnger.SendMsg_OpenMsgCenter();
        }

        /// <summary>
        /// 判断鼠标是否进入窗口,以此为依据是否自行隐藏的判断条件
        /// </summary>
        private bool isEnter;

        /// <summary>
        ///鼠标移入停止计时器 （系统消息提示框）
        /// </summary>
        private void Popup_MouseEnter(object sender, MouseEventArgs e)
        {
            isEnter = true; //鼠标移入 标志鼠标在系统消息提示框内
            // The tick count is not reset, so after the mouse leaves the fade continues from the
            // point it had reached.
            Timer.Stop();

        }

        /// <summary>
        /// 鼠标移出启动计时器 （系统消息提示框）
        /// </summary>
        private void Popup_MouseLeave(object sender, MouseEventArgs e)
        {
            isEnter = false; //鼠标移出
            // The timer restarts with the current tick count and opacity, so a partly faded popup
            // keeps its opacity until the next tick changes it.
            if (XntSystemSetting.SysSetting.Useful.SysMsgViewLiveTime != -1)
            {
                Timer.Start();
            }
        }
    }
}
