/*
 * Shows a window with an Awesomium web control that loads a statistics URL, and closes the window
 * again after 20 seconds. ShowWindow builds a new window and browser only when none is open;
 * isOpened is cleared by the window's Closed event. It then shows the window and replaces any
 * earlier timer with a new 20-second one. When that timer fires on a pool thread, it uses the
 * application dispatcher to close the window and dispose the timer and the browser. Window_Loaded
 * chooses the URL, either from login data or from the configured address passed through
 * getAuthenticationSecurity.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Awesomium.Core;
using System.Threading;
using System.Timers;
namespace DrariBex.SysMenu.View
{
    /// <summary>
    /// 百度窗口
    /// </summary>
    public partial class BaiduStaticWindow : Window
    {
        private static bool isOpened = false;
        private static Awesomium.Windows.Controls.WebControl browser = null;
        /// <summary>
        /// An instance is created when the type is first used; ShowWindow replaces it with a fresh
        /// one on its first call.
        /// </summary>
        private static BaiduStaticWindow view = new BaiduStaticWindow();
        private static System.Timers.Timer timer1 = new System.Timers.Timer();
        public BaiduStaticWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示窗口
        /// </summary>
        public static void ShowWindow()
        {
            try
            {
                {

                    // When a window is already open, it is shown again and only the 20-second
                    // countdown restarts.
                    if (!isOpened)
                    {

                        view = new BaiduStaticWindow();
                        // A closed WPF window cannot be shown again, so clearing the flag here
                        // makes the next call build a fresh window and browser.
                        view.Closed += (s, args) => { isOpened = false; };
                        browser = new Awesomium.Windows.Controls.WebControl();

                        // The browser is placed in row 0 of the grid named gr.
                        view.gr.Children.Add(browser);
                        Grid.SetRow(browser, 0);
                        isOpened = true;
                    }
                    view.Show();

                    //20秒后关闭
                    if (timer1 != null)
                    {
                        // Disposing the previous timer stops it, so repeated calls push the close
                        // back: calls at 0 s and 15 s close the window at 35 s.
                        timer1.Dispose();
                    }
                    timer1 = new System.Timers.Timer();
                    timer1.Interval = 20 * 1000;
                    timer1.Enabled = true;
                    timer1.Elapsed += new System.Timers.ElapsedEventHandler(
                        (object sender, System.Timers.ElapsedEventArgs e) =>
                        {
                            try
                            {
                                // Application.Current can be null, for example during shutdown,
                                // and in that case nothing is closed.
                                if (Application.Current != null && Application.Current.Dispatcher != null)
                                {
                                    Application.Current.Dispatcher.BeginInvoke(
                                        new Action(
                                            () =>
                                            {
                                                if (view != null)
                                                {
                                                    // Closing also raises the Closed handler, which
                                                    // clears isOpened as well.
                                                    view.Close();
                                                    isOpened = false;
                                                }
                                                if (timer1 != null)
                                                {
                                                    // Nulling the field makes the next ShowWindow skip
                                                    // the Dispose call and just create a new timer.
                                                    timer1.Dispose();
                                                    timer1 = null;
                                                }
                                                if (browser != null)
                                                {
                                                    // The browser field is not cleared, but the next
                                                    // open builds a new browser because isOpened is now
                                                    // false.
                                                    browser.Dispose();
                                                }
                                            }
                                            )
                                        );
                                }
                            }
                            catch
                            {
                            }
                        }
                        );
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Appending the current ticks after "&amp;" makes each requested URL different.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //百度状态统计url
            string url = DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.fleafServer + DrariBex.Core.Config.MainConstantConfig.BaiduStaticURL + DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.LoginInfo.fleafSchoolId + "&" + DateTime.Now.Ticks.ToString();
            if (url != null && url.IndexOf("http://") != -1)
            {
                Uri result = null;
                // RelativeOrAbsolute accepts the string with or without a scheme; if parsing
                // fails, result stays null and is assigned as-is.
                Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out result);
                try
                {
                    browser.Source = result;
                }
                catch (Exception ex)
                {
                  DrariBex.Core.DrariBex_Core_Log.WriteLog(ex.ToString());
                }
            }
            else
            {
                // The label is empty here, and the configured address is trimmed, or passed as
                // null when it is null.
                string[] param = new string[] { "", DrariBex.Core.Config.MainConstantConfig.BaiduStaticURL == null ? DrariBex.Core.Config.MainConstantConfig.BaiduStaticURL : DrariBex.Core.Config.MainConstantConfig.BaiduStaticURL.Trim() };
                string absolutebdUrl = DrariBex.Core.ServiceUtils.getAuthenticationSecurity(param);
                Uri baidukresult = null;
                Uri.TryCreate(absolutebdUrl, UriKind.RelativeOrAbsolute, out baidukresult);
                try
                {
                    browser.Source = baidukresult;
                }
                catch (Exception ex)
                {
                    DrariBex.Core.DrariBex_Core_Log.WriteLog(ex.ToString());
                }
            }
        }

    }
}
