/*
 * Static helpers for chat-window visuals: a shared spinning animation for a refresh button,
 * BitmapImage loaders from URI strings, and a shake effect for a window. The spin animation is
 * built once in the static constructor, and every caller gets the same instance. ShakeWindow saves
 * the window's position in static fields, then runs eight short bounce-eased animations on Left
 * and Top in one storyboard. When the storyboard completes, it is removed and the window goes back
 * to the saved position. The storyboard and the saved position are static, so all windows and
 * calls share them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;

namespace DrariBex.Contacts.ViewModel
{
    public class ChartViewManager
    {
        /// <summary>
        /// P/Invoke declaration into user32, with window handles and sizes passed as int; it is
        /// public and static so any caller can use it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SetWindowPos(int hwnd, int hWndInsertAfter, int x, int y, int cx, int cy, int wFlags);

        /// <summary>
        /// Holds the storyboard of the latest shake, so the Completed handler can remove it from
        /// the window and clear its children.
        /// </summary>
        static Storyboard sb;
        /// <summary>
        /// Left and Top are saved when a shake starts and written back when it completes.
        /// </summary>
        static double ileft;
        static double itop;
        #region 刷新动画

        /// <summary>
        /// 刷新按钮转动动画
        /// </summary>
        public static DoubleAnimation RefreshAnimation { get; private set; }
        static ChartViewManager()
        {
            // Spins from 0 to 359 degrees each second and repeats forever, so the rotation runs
            // until the animation is removed or replaced on its target.
            RefreshAnimation = new DoubleAnimation();
            RefreshAnimation.From = 0;
            RefreshAnimation.To = 359;
            RefreshAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));
            RefreshAnimation.RepeatBehavior = RepeatBehavior.Forever;
        }

        #endregion

        #region 辅助函数

        public static BitmapImage GetRefreshImage()
        {
            // The path points into the DrariBex.Contacts assembly's resources; the properties set
            // between BeginInit and EndInit take effect when EndInit runs.
            BitmapImage image = new BitmapImage();

            image.BeginInit();
            image.UriSource = new Uri(" /DrariBex.Contacts;component/Images4ye/刷新截图.png", UriKind.RelativeOrAbsolute);
            image.EndInit();

            return image;
        }

        public static BitmapImage GetImage(string strFilePath)
        {
            // RelativeOrAbsolute accepts either form of path, but a string that is not a valid URI
            // makes the Uri constructor throw.
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(strFilePath, UriKind.RelativeOrAbsolute);
            image.EndInit();
            return image;
        }
        public static BitmapImage GetImage1(string strFilePath)
        {
            // Does the same as GetImage: the string may be absolute or relative, and an invalid
            // URI throws.
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(strFilePath, UriKind.RelativeOrAbsolute);
            image.EndInit();
            return image;
        }
        #endregion
        #region 抖动动画
        /// <summary>
        /// 窗口抖动
        /// </summary>
        public static void ShakeWindow(Window win)
        {
            //这个位置很重要
            ileft = win.Left;
            itop = win.Top;
            // A new storyboard is built on every call, replacing the one held in the static field.
            sb = new Storyboard();
            //刚开始执行，抖动窗口最开始从左向右  
            DoubleAnimation AnimationLeft0 = new DoubleAnimation();
            // Left moves -10 starting at 0.1s and +10 starting at 0.2s, then repeats at 0.3s and
            // 0.4s; each move lasts 0.2s, so the storyboard ends at 0.6s.
            AnimationLeft0.BeginTime = TimeSpan.FromSeconds(0.1);
            AnimationLeft0.Duration = TimeSpan.FromSeconds(0.2);
            // From and To come from win.Left at the time of the call, so with Left at 100 every
            // Left animation runs between 100 and 90 or 110.
            AnimationLeft0.From = win.Left;
            AnimationLeft0.To = win.Left - 10;
            // BounceEase with ten bounces in EaseInOut mode makes each 0.2s move oscillate instead
            // of gliding to its end.
            AnimationLeft0.EasingFunction = new BounceEase()
            {
                Bounces = 10,
                EasingMode = EasingMode.EaseInOut
            };
            Storyboard.SetTarget(AnimationLeft0, win);
            // "(Left)" addresses the Window.Left property of the target set on the line above.
            Storyboard.SetTargetProperty(AnimationLeft0, new PropertyPath("(Left)"));
            DoubleAnimation AnimationLeft = new DoubleAnimation();
            AnimationLeft.BeginTime = TimeSpan.FromSeconds(0.2);
            AnimationLeft.Duration = TimeSpan.FromSeconds(0.2);
            AnimationLeft.From = win.Left;
            AnimationLeft.To = win.Left + 10;
            AnimationLeft.EasingFunction = new BounceEase()
            {
                Bounces = 10,
                EasingMode = EasingMode.EaseInOut
            };
            Storyboard.SetTarget(AnimationLeft, win);
            Storyboard.SetTargetProperty(AnimationLeft, new PropertyPath("(Left)"));
            //刚开始执行，抖动窗口最开始从上往下  
            DoubleAnimation AnimationTop1 = new DoubleAnimation();
            AnimationTop1.BeginTime = TimeSpan.FromSeconds(0.1);
            AnimationTop1.Duration = TimeSpan.FromSeconds(0.2);
            // The Top animations mirror the Left ones but start downward, +10 first and then -10,
            // using win.Top at call time.
            AnimationTop1.From = win.Top;
            AnimationTop1.To = win.Top + 10;
            AnimationTop1.EasingFunction = new BounceEase()
            {
                Bounces = 10,
                EasingMode = EasingMode.EaseInOut
            };
            Storyboard.SetTarget(AnimationTop1, win);
            Storyboard.SetTargetProperty(AnimationTop1, new PropertyPath("(Top)"));
            DoubleAnimation AnimationTop = new DoubleAnimation();
            AnimationTop.BeginTime = TimeSpan.FromSeconds(0.2);
            AnimationTop.Duration = TimeSpan.FromSeconds(0.2);
            AnimationTop.From = win.Top;
            AnimationTop.To = win.Top - 10;
            AnimationTop.EasingFunction = new BounceEase()
            {
                Bounces = 10,
                EasingMode = EasingMode.EaseInOut
            };
            Storyboard.SetTarget(AnimationTop, win);
            Storyboard.SetTargetProperty(AnimationTop, new PropertyPath("(Top)"));
            //执行中，抖动向左向下  
            DoubleAnimation AnimationLeft1 = new DoubleAnimation();
            AnimationLeft1.BeginTime = TimeSpan.FromSeconds(0.3);
            AnimationLeft1.Duration = TimeSpan.FromSeconds(0.2);
            AnimationLeft1.From = win.Left;
            AnimationLeft1.To = win.Left - 10;
            AnimationLeft1.EasingFunction = new BounceEase()
            {
                Bounces = 10,
                EasingMode = EasingMode.EaseInOut
            };
            Storyboard.SetTarget(AnimationLeft1, win);
            Storyboard.SetTargetProperty(AnimationLeft1, new PropertyPath("(Left)"));
            DoubleAnimation AnimationLeft2 = new DoubleAnimation();
            AnimationLeft2.BeginTime = TimeSpan.FromSeconds(0.4);
            AnimationLeft2.Duration = TimeSpan.FromSeconds(0.2);
            AnimationLeft2.From = win.Left;
            AnimationLeft2.To = win.Left + 10;
            AnimationLeft2.EasingFunction = new BounceEase()
            {
                Bounces = 10,
                EasingMode = EasingMode.EaseInOut
            };
            Storyboard.SetTarget(AnimationLeft2, win);
            Storyboard.SetTargetProperty(AnimationLeft2, new PropertyPath("(Left)"));
            DoubleAnimation AnimationTop2 = new DoubleAnimation();
            AnimationTop2.BeginTime = TimeSpan.FromSeconds(0.3);
            AnimationTop2.Duration = TimeSpan.FromSeconds(0.2);
            AnimationTop2.From = win.Top;
            AnimationTop2.To = win.Top + 10;
            AnimationTop2.EasingFunction = new BounceEase()
            {
                Bounces = 10,
                EasingMode = EasingMode.EaseInOut
            };
            Storyboard.SetTarget(AnimationTop2, win);
            Storyboard.SetTargetProperty(AnimationTop2, new PropertyPath("(Top)"));
            DoubleAnimation AnimationTop3 = new DoubleAnimation();
            AnimationTop3.BeginTime = TimeSpan.FromSeconds(0.4);
            AnimationTop3.Duration = TimeSpan.FromSeconds(0.2);
            AnimationTop3.From = win.Top;
            AnimationTop3.To = win.Top - 10;
            AnimationTop3.EasingFunction = new BounceEase()
            {
                Bounces = 10,
                EasingMode = EasingMode.EaseInOut
            };
            Storyboard.SetTarget(AnimationTop3, win);
            Storyboard.SetTargetProperty(AnimationTop3, new PropertyPath("(Top)"));
            // Only animations added to Children run when the storyboard begins; all eight are
            // placed on one timeline here.
            sb.Children.Add(AnimationLeft0);
            sb.Children.Add(AnimationLeft);
            sb.Children.Add(AnimationTop1);
            sb.Children.Add(AnimationTop);
            sb.Children.Add(AnimationLeft1);
            sb.Children.Add(AnimationLeft2);
            sb.Children.Add(AnimationTop2);
            sb.Children.Add(AnimationTop3);
            // Runs once, after every child has finished at 0.6s.
            sb.Completed += delegate
            {
                // Removing the storyboard releases its hold on Left and Top; without this, the
                // animated values would override the restore below.
                sb.Remove(win);
                sb.Children.Clear();
                //将窗口的左右距离和上下距离还原  

                win.Left = ileft;
                win.Top = itop;
            };
            // The true argument makes the storyboard controllable, which sb.Remove(win) in the
            // Completed handler needs in order to act on it.
            sb.Begin(win, true);
        }
        #endregion
    }
}
