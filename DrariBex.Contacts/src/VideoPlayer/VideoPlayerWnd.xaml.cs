/*
 * Plays one video file in a single shared player window, with a play/pause toggle, a progress
 * slider, a volume slider and edge thumbs for resizing. ShowPlayer creates the window on first
 * use; while the static IsOpen flag is set, it reuses that window by switching its file path. The
 * Loaded handler sets the flag and Closed clears it. Every load goes through SetPlay, which stops
 * playback, resets the progress and starts playing. MediaOpened then clears the busy indicator,
 * sizes the window to the video and starts a 500 ms timer that copies the position into the
 * progress slider. If playback fails, the file is handed to explorer.exe, with a confirmation
 * prompt only when the media had already opened.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrariBex.Common.TipWindow;

namespace DrariBex.Contacts.VideoPlayer
{
    /// <summary>
    /// VideoPlayerWnd.xaml 的交互逻辑
    /// 视频播放器
    /// </summary>
    public partial class VideoPlayerWnd : Window
    {
        /// <summary>
        /// Duration of the current video in milliseconds, set when the media opens.
        /// </summary>
        private Double mVideoLong = 0;
        /// <summary>
        /// Set when playback reaches the end and cleared by the next Play call.
        /// </summary>
        private Boolean mVideoEnd = false;
        /// <summary>
        /// True from MediaOpened until the media ends or fails; MediaFailed uses it to choose
        /// between asking the user and opening the file externally at once.
        /// </summary>
        private Boolean mBoolOpen = false;

        /// <summary>
        /// Set in the Loaded handler, not the constructor, so ShowPlayer does not reuse a window
        /// that was created but has not loaded yet.
        /// </summary>
        public static bool IsOpen = false;

        private static VideoPlayerWnd videoPlayerWnd;

        /// <summary>
        /// Starts as none; the click toggle treats none like play, so the first click on the video
        /// pauses it.
        /// </summary>
        stateVideo mstateVideo = stateVideo.none;

        /// <summary>  
        /// 文件路径  
        /// </summary>  
        public string filePath = "";
        /// <summary>
        /// 定时器
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        #region 属性
        /// <summary>
        /// Bounding box that SeteWindowSize fits the video area into; the window adds fixed margins
        /// around it.
        /// </summary>
        private int wndNormalWidth = 902;
        private int wndNormalHeight = 580;
        #endregion

        public VideoPlayerWnd(string filePath)
        {
            InitializeComponent();
            // The busy indicator stays on until MainMedia_MediaOpened clears it.
            radBusy.IsBusy = true;
            this.filePath = filePath;
        }

        /// <summary>
        /// Reuses and activates the existing window while IsOpen is set; otherwise it creates a new
        /// one, whose Loaded handler starts playback.
        /// </summary>
        static public void ShowPlayer(string filePath)
        {
            if (IsOpen)
            {
                videoPlayerWnd.ChangeFilePath(filePath);
                videoPlayerWnd.Show();
                videoPlayerWnd.Activate();
            }
            else
            {
                videoPlayerWnd = new VideoPlayerWnd(filePath);
                videoPlayerWnd.Show();
            }
        }

        void ChangeFilePath(string filePath)
        {
            // With an unchanged path, the busy indicator is cleared at once; a new path keeps it
            // on until the media opens again.
            if (this.filePath == filePath)
            {
                radBusy.IsBusy = false;
            }
            else
            {
                radBusy.IsBusy = true;
            } 
            this.filePath = filePath;
            PauseBg.Visibility = Visibility.Hidden;
            SetPlay(filePath);
        }

        #region Load
        /// <summary>
        /// Sets the volume before the first source is assigned, then plays the path given to the
        /// constructor.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            IsOpen = true;
            InitVolume();
            MainMedia.MediaOpened += MainMedia_MediaOpened;
            SetPlay(filePath);
        }
        #endregion
        /// <summary>
        /// 设置播放内容
        /// </summary>
        /// <param name="filePath"></param>
        public void SetPlay(string filePath)
        {
            // The current media is stopped and the progress zeroed before the new source is
            // assigned; new Uri needs an absolute path or URI and throws otherwise.
            ReSet();
            MainMedia.Source = new Uri(filePath);
            Play();
        }

        private void InitVolume()
        {
            // A range of 0 to 1 matches MediaElement.Volume, so the slider value is passed to it
            // directly; playback starts at half volume.
            silderVolume.Minimum = 0;
            silderVolume.Maximum = 1;
            silderVolume.Value = 0.5;
            MainMedia.Volume = silderVolume.Value;
        }

        private void ReSet()
        {
            MainMedia.Stop();
            sidlerProgress.Value = 0;

        }
        #region PlayCommand
        private void PlayBg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Play();
        }

        private void Play()
        {
            if (mVideoEnd)
            {
                mVideoEnd = false;
            }
            MainMedia.Play();
            mstateVideo = stateVideo.play;
            // Swaps the visible button from play to pause.
            PauseBg.Visibility = Visibility.Visible;
            PlayBg.Visibility = Visibility.Hidden;
        }

        private void Pause()
        {
            MainMedia.Pause();
            mstateVideo = stateVideo.pause;
            PauseBg.Visibility = Visibility.Hidden;
            PlayBg.Visibility = Visibility.Visible;
            // The bottom bar is forced visible so the controls stay shown while paused, because
            // Window_MouseLeave hides it only in the play state.
            ButtomCanvas.Visibility = Visibility.Visible;


        }
        #endregion
        #region PauseCommand
        private void PauseBg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Pause();
        }
        #endregion

        #region MainMedia
        private void MainMedia_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Pause sets the state and buttons, and Stop then rewinds to the start. Clearing
            // mBoolOpen sends any later failure to the branch that does not ask.
            Pause();
            MainMedia.Stop();
            mVideoEnd = true;
            mBoolOpen = false;
        }

        private void MainMedia_MediaOpened(object sender, RoutedEventArgs e)
        {
            radBusy.IsBusy = false;
            mBoolOpen = true;
            PauseBg.Visibility = Visibility.Visible;
            PlayBg.Visibility = Visibility.Hidden;
            // Slider range is 0 to the duration in milliseconds, so slider value and media
            // position use the same unit in the tick and seek handlers.
            mVideoLong = MainMedia.NaturalDuration.TimeSpan.TotalMilliseconds;
            sidlerProgress.Minimum = 0;
            sidlerProgress.Maximum = MainMedia.NaturalDuration.TimeSpan.TotalMilliseconds;
            SeteWindowSize(MainMedia.NaturalVideoWidth, MainMedia.NaturalVideoHeight);

            // Every 500 ms the tick handler writes the current position into the progress slider.
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            dispatcherTimer.Start();
        }

        private void MainMedia_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Failure after the media had opened asks through a confirm dialog whether to open the
            // file with explorer.exe; the window closes whichever answer is given.
            if (mBoolOpen)
            {
                mBoolOpen = false;
                TipAlert wnd = new TipAlert(MessageBoxState.Confirm, "视频播放异常，使用本地播放器播放？", this);
                if (wnd.ShowDialog() == true)
                {
                    System.Diagnostics.Process.Start("explorer.exe ", "\"" + filePath + "\"");
                }
                Close();
            }
            else
            {
                // Failure before the media opened opens the file externally without asking.
                mBoolOpen = false;
                System.Diagnostics.Process.Start("explorer.exe ", "\"" + filePath + "\"");
                Close();
            }
        }
        #endregion

        /// <summary>
        /// Here height holds the display width and weight the display height. The video is scaled
        /// to fit the box when it exceeds it in either direction, keeping its aspect ratio;
        /// otherwise it keeps its natural size. The window is then given fixed margins and centred.
        /// </summary>
        private void SeteWindowSize(int videoWidth, int videoHeight)
        {
            double height = wndNormalWidth;
            double weight = wndNormalHeight;
            double wndScale = (double)wndNormalWidth / wndNormalHeight;
            double videoScale = (double)videoWidth / videoHeight;
            // Example: a 1920×1080 video has a videoScale of about 1.778, which exceeds a wndScale
            // of about 1.555. The width becomes 902 and the height 902/1.778 ≈ 507.4, giving a
            // 926×571.4 window.
            if (videoWidth >= wndNormalWidth && videoHeight >= wndNormalHeight)
            {

                if (videoScale <= wndScale)
                {
                    weight = wndNormalHeight;
                    height = weight * videoScale;
                }
                else
                {
                    height = wndNormalWidth;
                    weight = height / videoScale;
                }

            }
            else if (videoWidth >= wndNormalWidth)
            {

                // Only the width overflows: the width is clamped to 902, and the derived height
                // stays below the natural height, which is already under 580.
                height = wndNormalWidth;
                weight = height / videoScale;
            }
            else if (videoHeight >= wndNormalHeight)
            {
                // Only the height overflows: the height is clamped to 580, and the derived width
                // stays below the natural width, which is under 902.
                weight = wndNormalHeight;
                height = weight * videoScale;
            }
            else
            {
                // The video fits in both directions, so it keeps its natural size. For example,
                // 640×360 gives a 664×424 window.
                weight = videoHeight;
                height = videoWidth;
            }

            double ScreenWidth = System.Windows.SystemParameters.WorkArea.BottomRight.X;
            double ScreenHeight = System.Windows.SystemParameters.WorkArea.BottomRight.Y;

            this.Width = height + 24;
            this.Height = weight + 64;

            // Centres the window by treating the work area's bottom-right corner as the screen
            // size.
            this.Top = (ScreenHeight - this.Height) / 2;
            this.Left = (ScreenWidth - this.Width) / 2;
        }

        #region timer
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Keeps the progress slider in step with playback.
            sidlerProgress.Value = MainMedia.Position.TotalMilliseconds;
        }
        #endregion

        #region 
        #region  MainMedia
        private void MainMedia_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the video resumes playback only from pause; in any other state, including
            // none, it pauses.
            if (mstateVideo == stateVideo.pause)
            {
                Play();
            }
            else
            {
                Pause();
            }

        }
        #endregion

        #region silderVoice
        private void silderVoice_DragDelta(object sender, RoutedEventArgs e)
        {
            MainMedia.Volume = Convert.ToDouble(silderVolume.Value);
        }
        #endregion

        #region slider
        private void slider_DragDelta(object sender, RoutedEventArgs e)
        {
            // Seeks continuously while the progress thumb is dragged.
            MainMedia.Position = TimeSpan.FromMilliseconds(Convert.ToDouble(sidlerProgress.Value));
        }
        #endregion

        #region
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            ButtomCanvas.Visibility = Visibility.Visible;
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            if (mstateVideo == stateVideo.play)
            {
                // The bar hides only while playing, so it stays visible when paused or not
                // started.
                ButtomCanvas.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region silderPogress
        private void sidlerProgress_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The timer is stopped so its ticks do not overwrite the value the user is dragging.
            dispatcherTimer.Stop();
        }

        private void sidlerProgress_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Seeks to the chosen position, truncated to whole milliseconds. The timer is then
            // restarted and playback resumed, even if the video was paused.
            MainMedia.Position = new TimeSpan(0, 0, 0, 0, (int)sidlerProgress.Value);
            dispatcherTimer.Start();
            Play();
        }

        #endregion

        #region btnClose_MouseDown

        private void btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
        #endregion

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is held, hence the check.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        #endregion



        #region Resize
        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            System.Windows.Controls.Primitives.Thumb item = sender as System.Windows.Controls.Primitives.Thumb;
            if (item != null)
            {
                if (item.Name == "thTop")
                {
                    // Moving the top edge shifts Top by the drag and changes Height by the
                    // opposite amount, so the bottom edge stays put. For example, dragging up 10
                    // gives Top −10 and Height +10.
                    double top = Top;
                    double newTop = top + e.VerticalChange;
                    Height += top - newTop;
                    Top = newTop;
                }
                else if (item.Name == "thBotm")
                {
                    // The bottom edge only changes Height.
                    Height += e.VerticalChange;
                }
            }
        }

        private void Thumb_DragDelta_1(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            System.Windows.Controls.Primitives.Thumb item = sender as System.Windows.Controls.Primitives.Thumb;
            if (item != null)
            {
                if (item.Name == "thleft")
                {
                    // Same scheme horizontally: the left edge moves and Width compensates, keeping
                    // the right edge fixed.
                    double left = Left;
                    double newLeft = left + e.HorizontalChange;
                    Width += left - newLeft;
                    Left = newLeft;
                }
                else if (item.Name == "thright")
                {
                    Width += e.HorizontalChange;
                }
            }
        }

        private void Thumb_DragDelta_2(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            System.Windows.Controls.Primitives.Thumb item = sender as System.Windows.Controls.Primitives.Thumb;
            if (item != null)
            {
                // Corner thumbs combine the edge rules. Top-left moves both Left and Top with
                // compensating size changes.
                if (item.Name == "thlt")
                {
                    double left = Left;
                    double newLeft = left + e.HorizontalChange;
                    Width += left - newLeft;
                    Left = newLeft;

                    double top = Top;
                    double newTop = top + e.VerticalChange;
                    Height += top - newTop;
                    Top = newTop;
                }
                else if (item.Name == "thlb")
                {
                    double left = Left;
                    double newLeft = left + e.HorizontalChange;
                    Width += left - newLeft;
                    Left = newLeft;
                    Height += e.VerticalChange;
                }
                else if (item.Name == "thrt")
                {
                    Width += e.HorizontalChange;
                    double top = Top;
                    double newTop = top + e.VerticalChange;
                    Height += top - newTop;
                    Top = newTop;
                }
                else if (item.Name == "thrb")
                {
                    // The bottom-right corner only grows or shrinks, with no position change.
                    Height += e.VerticalChange;
                    Width += e.HorizontalChange;
                }
            }
        }
        #endregion

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing the flag makes the next ShowPlayer call create a new window.
            IsOpen = false;
        }

        enum stateVideo
        {
            none,
            play,
            pause,
        }
    }
}
