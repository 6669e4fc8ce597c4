/*
 * Holds application-wide state in static members: the Config.xml reader, created once in the
 * static constructor, and the two screen sizes used for scaling coordinates. InitWindow applies
 * the window size, position, cursor, borderless mode and icon from the configuration, then records
 * the window size as the current screen. SetDefaultScreen must supply the design-time size before
 * any scaling call. InitPlayVideo reads the button images and media files listed in the
 * configuration into a PlayerVideoInfo, resolving each file name under the application's site of
 * origin.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml;

namespace DrariBex.Contacts.VideoPlayer
{
    public static class GlobalManager
    {
        /// <summary>
        /// Shared by every caller; replacing it through Xml sends all later reads and writes to the
        /// new reader.
        /// </summary>
        static CXpathXml mXml;

        public static CXpathXml Xml
        {
            get { return mXml; }
            set { mXml = value; }
        }

        /// <summary>
        /// 默认屏幕大小(素材制作分辨率) 
        /// </summary>
        static Size mDefaultScreen;
        /// <summary>
        /// 当前屏幕大小
        /// </summary>
        static Size mCurrentScreen;

        /// <summary>
        /// The Format call has no placeholders, so the path is just "Config.xml" in the current
        /// directory. If the file is missing, the type initializer fails, and every later access to
        /// GlobalManager throws TypeInitializationException.
        /// </summary>
        static GlobalManager()
        {
            //初始化配置文件管理器
            mXml = new CXpathXml(String.Format("Config.xml", UriKind.Relative));
        }
        /// <summary>
        /// 设置WPF窗口基本信息
        /// </summary>
        /// <param name="element">WPF窗口</param>
        public static void InitWindow(Window element)
        {
            try
            {
                // Any parse or lookup failure jumps to the empty catch without reporting anything.
                // Settings applied before the failure stay, and the rest are skipped.
                element.Width = double.Parse(mXml.Read("xmlRoot/Basic/Window", "W"));
                element.Height = double.Parse(mXml.Read("xmlRoot/Basic/Window", "H"));
                element.Left = double.Parse(mXml.Read("xmlRoot/Basic/Window", "X"));
                element.Top = double.Parse(mXml.Read("xmlRoot/Basic/Window", "Y"));
                // Only 0 hides the cursor; any other number leaves it visible.
                if (int.Parse(mXml.Read("xmlRoot/Basic/ShowCursor", "")) == 0)
                {
                    element.Cursor = Cursors.None;
                }
                // A value of 1 removes the border and the resize grip but keeps the normal state,
                // so the window covers exactly the configured rectangle instead of being
                // maximized.
                if (int.Parse(mXml.Read("xmlRoot/Basic/FullScreen", "")) == 1)
                {
                    element.WindowState = WindowState.Normal;
                    element.WindowStyle = WindowStyle.None;
                    element.ResizeMode = ResizeMode.NoResize;
                }
                // The configured window size becomes the current screen, which the scaling methods
                // compare against the default screen.
                GlobalManager.SetCurrentScreen(new Size(double.Parse(mXml.Read("xmlRoot/Basic/Window", "W")), double.Parse(mXml.Read("xmlRoot/Basic/Window", "H"))));
                String icon = mXml.Read("xmlRoot/Basic/Icon", "");
                // An empty Icon entry keeps the window's default icon.
                if (icon != "")
                {
                    element.Icon = CurrentPath("Data/Icon/" + icon);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 设置素材设计时屏幕大小
        /// </summary>
        /// <param name="size">大小</param>
        public static void SetDefaultScreen(Size size)
        {
            mDefaultScreen = size;
        }
        /// <summary>
        /// 设置软件运行时屏幕大小
        /// </summary>
        /// <param name="size">大小</param>
        public static void SetCurrentScreen(Size size)
        {
            mCurrentScreen = size;
        }
        /// <summary>
        /// 转化X坐标
        /// </summary>
        /// <param name="x">坐标</param>
        /// <returns>返回转化值</returns>
        public static double TransValueFromWidth(double x)
        {
            try
            {
                // Scales linearly by current width over default width. With a default of 1920 and
                // a current of 1280, x = 960 gives 960 × 1280 / 1920 = 640. Double division never
                // throws, so a default width still at 0 yields infinity or NaN instead.
                return x * mCurrentScreen.Width / mDefaultScreen.Width;
            }
            catch (Exception)
            {
                throw;
            }
        }
		/// <summary>
        /// 转化Y坐标
		/// </summary>
		/// <param name="y">坐标</param>
		/// <returns>返回转化值</returns>
        public static double TransValueFromHeight(double y)
        {
            try
            {
                // Applies the same rule vertically, using the height ratio.
                return y * mCurrentScreen.Height / mDefaultScreen.Height;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 更新坐标
        /// </summary>
        /// <param name="sx">源坐标</param>
        /// <param name="sy">源坐标</param>
        /// <param name="sw">源宽</param>
        /// <param name="sh">源高</param>
        /// <param name="dx">新坐标</param>
        /// <param name="dy">新坐标</param>
        /// <param name="dw">新宽</param>
        /// <param name="dh">新高</param>
        public static void UpdateCoordinate(ref double sx, ref double sy, ref double sw, ref double sh,
            out double dx, out double dy, out double dw, out double dh)
        {
            try
            {
                // The ref inputs are only read; the scaled values leave through dx, dy, dw and dh.
                dx = TransValueFromWidth(sx);
                dy = TransValueFromHeight(sy);
                dw = TransValueFromWidth(sw);
                dh = TransValueFromHeight(sh);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 横向比率
        /// </summary>
        /// <returns>返回横向比率</returns>
        public static double RateWidth()
        {
            // Scaling 1 gives the bare ratio, for example 1280 / 1920 ≈ 0.667.
            return TransValueFromWidth(1);
        }
        /// <summary>
        /// 纵向比率
        /// </summary>
        public static double RateHeight()
        {
            return TransValueFromHeight(1);
        }
        /// <summary>
        /// 获取通过配置文件设置的路径
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static BitmapImage CurrentPath(string filePath)
        {
            // Builds a site-of-origin pack URI, so the file is looked up relative to the
            // application's launch location rather than among embedded resources. A new image is
            // created on every call.
            return new BitmapImage(new Uri(string.Format("pack://SiteOfOrigin:,,,/{0}", filePath)));
        }
        /// <summary>
        /// 获取视频文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static Uri CurrentUri(string filePath)
        {
            return new Uri(string.Format("pack://SiteOfOrigin:,,,/{0}", filePath));
        }
        /// <summary>
        /// 设置视频模块路径
        /// </summary>
        public static PlayerVideoInfo InitPlayVideo()
        {
            PlayerVideoInfo playVideoVM = new PlayerVideoInfo();
            playVideoVM.PlayButtonList = new List<BitmapImage>();
            playVideoVM.UriVideo = new List<Uri>();
            // XPath positions start at 1, hence Item[i + 1]. The count is evaluated again on every
            // iteration.
            for (int i = 0; i < GlobalManager.Xml.NodeCount("xmlRoot/Resource/PlayVideo/ButtonImage/Item"); i++)
            {
                playVideoVM.PlayButtonList.Add((GlobalManager.CurrentPath("Resource/Widget/PlayVideo/" + GlobalManager.Xml.Read("xmlRoot/Resource/PlayVideo/ButtonImage/Item[" + (i + 1) + "]", ""))));
            }
            for (int i = 0; i < GlobalManager.Xml.NodeCount("xmlRoot/Resource/PlayVideo/Media/Item"); i++)
            {
                // Each Item's text is taken as a file name under Resource/Widget/Media.
                playVideoVM.UriVideo.Add((GlobalManager.CurrentUri("Resource/Widget/Media/" + GlobalManager.Xml.Read("xmlRoot/Resource/PlayVideo/Media/Item[" + (i + 1) + "]", ""))));
            }
            return playVideoVM;
        }

    }

    /// <summary>
    /// Holds the two lists that InitPlayVideo fills.
    /// </summary>
    public class PlayerVideoInfo
    {
        //添加视频
        private List<BitmapImage> mPlayButtonList;
        private List<Uri> mUriVideo;

        public List<BitmapImage> PlayButtonList
        {
            get { return mPlayButtonList; }
            set { mPlayButtonList = value; }
        }
        public List<Uri> UriVideo
        {
            get { return mUriVideo; }
            set { mUriVideo = value; }
        }
    }

    public static class ButtonState
    {
        public enum States
        {
            None,
            Up,     //左键弹起
            Down,   //左键按下
            Leave,  //离开
            Move,   //鼠标悬浮/移动
        }
        /// <summary>
        /// One static value for the whole process, not one per button.
        /// </summary>
        public static States mState;
    }
}
