/*
 * Shows one reusable window that displays a document in an embedded CEF browser, or a plain text
 * tip in its place. ShowBrowser and ShowBrowserText reuse the instance in the static field fb
 * while IsOpen is true and change its content directly. Otherwise they create a new window and
 * only set url, title and tipText before Show, and Window_Loaded reads those fields to choose
 * between tip and browser. IsOpen is set on load and cleared on close, which ties the static entry
 * points to the window's lifetime. The remaining handlers swap the close icon on hover, close and
 * drag the window, and resize it from edge and corner thumbs, never below 300 by 300.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Xilium.CefGlue.WPF;
using DrariBex.Core;

namespace DrariBex.SkyDrive {
    /// <summary>
    /// FileBrowser.xaml 的交互逻辑
    /// </summary>
    public partial class FileBrowser : Window {
        /// <summary>
        /// The instance the static Show methods reuse. It is replaced only when IsOpen is false, so
        /// a call made while the window is open redirects the existing window instead of opening a
        /// second one.
        /// </summary>
        static FileBrowser fb;
        /// <summary>
        /// Created with the window but placed in grdbweb only once a URL is shown. It is disposed
        /// in Window_Closed, so a closed FileBrowser cannot navigate again.
        /// </summary>
        WpfCefBrowser browser = new WpfCefBrowser(false);

        public static bool IsOpen;

        /// <summary>
        /// The raw document address. It is passed through ServiceUtils.GetBrowseByUrl together with
        /// the title before navigating, and is never navigated to as is.
        /// </summary>
        public string url = "about:blank";

        public string title = "";

        /// <summary>
        /// A non-blank value makes Window_Loaded show the text tip instead of the browser.
        /// ChangeUrl resets it to empty.
        /// </summary>
        public string tipText = "";
        public FileBrowser() {
            InitializeComponent();
        }

        /// <summary>
        /// The tip check comes first, so in tip mode the browser is never added or navigated. A
        /// tipText of only spaces counts as blank, so browser mode is used. If ShowBrowserText was
        /// given blank text, the default url "about:blank" is passed to GetBrowseByUrl.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            IsOpen = true;
            Title = title;
            this.txbFileName.Text = title;
            if (!String.IsNullOrWhiteSpace(tipText)) {
                txtTip.Text = tipText;
                // Hidden rather than Collapsed keeps the grid's layout space while the tip is
                // shown over it.
                grdbweb.Visibility = Visibility.Hidden;
                txtTip.Visibility = Visibility.Visible;
                return;
            }
            string urlStr = ServiceUtils.GetBrowseByUrl(url, title);
            browser.NavigateTo(urlStr);
            browser.BorderThickness = new Thickness(3);
            browser.BorderBrush = new SolidColorBrush(Colors.Green);
            grdbweb.Children.Add(browser);
            grdbweb.Visibility = Visibility.Visible;
            txtTip.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 修改浏览器的文字提示
        /// </summary>
        public void ChangeTip(string tipText, string name) {
            // Updates both the visible text and the stored fields, so a later read of title or
            // tipText matches what is shown. The browser stays in the grid but hidden, and its
            // last page is not cleared.
            txtTip.Text = tipText;
            this.tipText = tipText;
            this.txbFileName.Text = name;
            Title = name;
            title = name;
            grdbweb.Visibility = Visibility.Hidden;
            txtTip.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 修改当前显示文档
        /// </summary>
        public void ChangeUrl(string url, string name) {/*修改当前显示文档*/
            // Clearing tipText puts the stored state back into browser mode, matching the
            // visibility set below.
            tipText = "";
            this.url = url;
            this.txbFileName.Text = name;
            Title = name;
            title = name;

            string urlStr = ServiceUtils.GetBrowseByUrl(url, name);
            browser.NavigateTo(urlStr);
            // A window opened in tip mode never added the browser in Window_Loaded, so it may be
            // missing here. Adding it when it is already present would throw, because a WPF
            // element can have only one parent.
            if (!grdbweb.Children.Contains(browser)) {
                grdbweb.Children.Add(browser);
            }
            grdbweb.Visibility = Visibility.Visible;
            txtTip.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Clears IsOpen so the next Show call builds a fresh window instead of reusing this closed
        /// one. Any exception from disposing the browser is swallowed, so closing always finishes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e) {
            IsOpen = false;
            try {
                browser.Dispose();
            } catch {

            }
        }

        /// <summary>
        /// 显示浏览器
        /// </summary>
        public static void ShowBrowser(string url, string name) {
            // Reuse path: the window has already loaded, so ChangeUrl navigates at once. Setting
            // WindowState to Normal restores a minimized window, and Show and Activate bring it to
            // the front.
            if (FileBrowser.IsOpen) {
                fb.ChangeUrl(url, name);
                fb.WindowState = WindowState.Normal;
                fb.Show();
                fb.Activate();
            }
            else {
                // New-window path: only the fields are set here. Navigation happens later, in
                // Window_Loaded.
                fb = new FileBrowser();
                fb.tipText = "";
                fb.url = url;
                fb.title = name;
                fb.WindowState = WindowState.Normal;
                fb.Show();

                // Activate returns whether the window became the foreground window, and that
                // result is written to the console.
                Console.WriteLine(fb.Activate());
            }
        }

        /// <summary>
        /// 显示浏览器只有文字提示的情况
        /// </summary>
        public static void ShowBrowserText(string text, string name) {
            // Same reuse-or-create logic as ShowBrowser, but it puts the window into tip mode
            // through ChangeTip or through tipText.
            if (FileBrowser.IsOpen) {
                fb.ChangeTip(text, name);
                fb.WindowState = WindowState.Normal;
                fb.Show();
                fb.Activate();
            } else {
                fb = new FileBrowser();

                fb.tipText = text;
                fb.title = name;
                fb.WindowState = WindowState.Normal;
                fb.Show();
                fb.Activate();
            }
        }


        /// <summary>
        /// Each hover builds a new BitmapImage from the DrariBex.Common resource for the
        /// highlighted close icon. Image_MouseLeave below restores the normal icon the same way.
        /// </summary>
        private void Image_MouseEnter(object sender, MouseEventArgs e) {
            Image img = sender as Image;
            if (img != null) {
                BitmapImage src = new BitmapImage();
                src.BeginInit();
                src.UriSource = new Uri("/DrariBex.Common;Component/CustomResources/skydriveweb/关闭_h.png", UriKind.RelativeOrAbsolute);
                src.EndInit();
                img.Source = src;
            }
        }

        private void Image_MouseLeave(object sender, MouseEventArgs e) {
            Image img = sender as Image;
            if (img != null) {
                BitmapImage src = new BitmapImage();
                src.BeginInit();
                src.UriSource = new Uri("/DrariBex.Common;Component/CustomResources/skydriveweb/关闭.png", UriKind.RelativeOrAbsolute);
                src.EndInit();
                img.Source = src;
            }
        }

        /// <summary>
        /// Closing raises Window_Closed, which resets IsOpen and disposes the browser.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// DragMove throws unless the left button is down, so the state is checked first.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed) {
                this.DragMove();
            }
        }

        /// <summary>
        /// Minimum height and width, in device-independent units, kept by all three resize
        /// handlers.
        /// </summary>
        double wndHeight = 300;
        double wndWidth = 300;
        /*调节上下大小*/
        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e) {
            System.Windows.Controls.Primitives.Thumb th = sender as System.Windows.Controls.Primitives.Thumb;
            if (th != null) {
                if (th.Name == "thTop") {
                    if (this.Height >= wndHeight) {
                        double top1 = this.Top;
                        double top2 = top1 + e.VerticalChange;
                        // The top edge requires the result to exceed the minimum, while the bottom
                        // edge below also accepts exactly the minimum.
                        if (this.Height + (top1 - top2) > wndHeight) {
                            this.Height = this.Height + (top1 - top2);
                            this.Top = top2;
                        }
                    } else {
                        this.Height = wndHeight;
                    }
                } else if (th.Name == "thBotm") {
                    // The bottom edge leaves Top unchanged and just adds the drag distance to
                    // Height.
                    if (this.Height >= wndHeight) {
                        if (this.Height + e.VerticalChange >= wndHeight) {
                            this.Height = this.Height + e.VerticalChange;
                        }
                    } else {
                        this.Height = wndHeight;
                    }
                }
            }
        }
        /*调节左右大小*/
        private void Thumb_DragDelta_1(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e) {
            System.Windows.Controls.Primitives.Thumb th = sender as System.Windows.Controls.Primitives.Thumb;
            if (th != null) {
                if (th.Name == "thleft") {
                    if (this.Width >= wndWidth) {
                        double left1 = this.Left;
                        double left2 = left1 + e.HorizontalChange;
                        if (this.Width + (left1 - left2) >= wndWidth) {
                            this.Width = this.Width + (left1 - left2);
                            this.Left = left2;
                        }
                    } else {
                        this.Width = wndWidth;
                    }
                } else if (th.Name == "thright") {
                    if (this.Width >= wndWidth) {
                        if (this.Width + e.HorizontalChange >= wndWidth) {
                            this.Width = this.Width + e.HorizontalChange;
                        }
                    } else {
                        this.Width = wndWidth;
                    }
                }
            }
        }

        /// <summary>
        /// Each corner applies the matching edge rules to both axes independently. A diagonal drag
        /// that would push one axis below its minimum still resizes the other axis.
        /// </summary>
        private void Thumb_DragDelta_2(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e) {
            System.Windows.Controls.Primitives.Thumb th = sender as System.Windows.Controls.Primitives.Thumb;
            if (th != null) {
                if (th.Name == "thlt") {//左上调节大小
                    if (this.Width >= wndWidth) {
                        double left1 = this.Left;
                        double left2 = left1 + e.HorizontalChange;
                        if (this.Width + (left1 - left2) >= wndWidth) {
                            this.Width = this.Width + (left1 - left2);
                            this.Left = left2;
                        }
                    } else {
                        this.Width = wndWidth;
                    }

                    if (this.Height >= wndHeight) {
                        double top1 = this.Top;
                        double top2 = top1 + e.VerticalChange;
                        if (this.Height + (top1 - top2) > wndHeight) {
                            this.Height = this.Height + (top1 - top2);
                            this.Top = top2;
                        }
                    } else {
                        this.Height = wndHeight;
                    }
                } else if (th.Name == "thlb") {//左下调节大小
                    if (this.Width >= wndWidth) {
                        double left1 = this.Left;
                        double left2 = left1 + e.HorizontalChange;
                        if (this.Width + (left1 - left2) >= wndWidth) {
                            this.Width = this.Width + (left1 - left2);
                            this.Left = left2;
                        }
                    } else {
                        this.Width = wndWidth;
                    }

                    if (this.Height >= wndHeight) {
                        if (this.Height + e.VerticalChange >= wndHeight) {
                            this.Height = this.Height + e.VerticalChange;
                        }
                    } else {
                        this.Height = wndHeight;
                    }
                } else if (th.Name == "thrt") {//右上调节大小
                    if (this.Width >= wndWidth) {
                        if (this.Width + e.HorizontalChange >= wndWidth) {
                            this.Width = this.Width + e.HorizontalChange;
                        }
                    } else {
                        this.Width = wndWidth;
                    }

                    if (this.Height >= wndHeight) {
                        double top1 = this.Top;
                        double top2 = top1 + e.VerticalChange;
                        if (this.Height + (top1 - top2) > wndHeight) {
                            this.Height = this.Height + (top1 - top2);
                            this.Top = top2;
                        }
                    } else {
                        this.Height = wndHeight;
                    }
                } else if (th.Name == "thrb") {//右下调节大小
                    if (this.Height >= wndHeight) {
                        if (this.Height + e.VerticalChange >= wndHeight) {
                            this.Height = this.Height + e.VerticalChange;
                        }
                    } else {
                        this.Height = wndHeight;
                    }

                    if (this.Width >= wndWidth) {
                        if (this.Width + e.HorizontalChange >= wndWidth) {
                            this.Width = this.Width + e.HorizontalChange;
                        }
                    } else {
                        this.Width = wndWidth;
                    }
                }
            }
        }
    }
}
