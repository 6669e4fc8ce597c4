/*
 * A dialog records a screen-capture shortcut as up to three text parts, Key1 to Key3, which the
 * caller reads after DialogResult is set. InitData seeds the parts and the display text. Once the
 * window has loaded, each key press rewrites the parts according to whether left Ctrl and left Alt
 * are held, and Escape resets them. Incomplete combinations are shown in red and complete ones in
 * black.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DrariBex.SysMenu.View
{
    /// <summary>
    /// 屏幕捕捉快捷键设定窗口
    /// </summary>
    public partial class ScreenKeySettingWin : Window
    {
        /// <summary>
        /// 快捷键第一部分 text
        /// </summary>
        public string Key1
        {
            get;
            private set;
        }

        /// <summary>
        /// 快捷键第二部分 text
        /// </summary>
        public string Key2
        {
            get;
            private set;
        }

        /// <summary>
        /// 快捷键第三部分 text
        /// </summary>
        public string Key3
        {
            get;
            private set;
        }

        public ScreenKeySettingWin()
        {
            InitializeComponent();

            // KeyDown is attached only after loading, so key presses before then are ignored.
            this.Loaded += new RoutedEventHandler(ScreenKeySettingWin_Loaded);
        }

        /// <summary>
        /// Loaded
        /// </summary>
        void ScreenKeySettingWin_Loaded(object sender, RoutedEventArgs e)
        {
            this.KeyDown += new KeyEventHandler(ScreenKeySettingWin_KeyDown);
        }

        /// <summary>
        /// KeyDown
        /// </summary>
        void ScreenKeySettingWin_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the left modifier keys are checked. Holding left Ctrl and left Alt and pressing
            // A gives Key3 "A" and the text "Ctrl + Alt + A".
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                this.Key1 = "Ctrl";
                this.Key2 = "Alt";
                // Pressing only a modifier leaves the last part empty, and a trailing "+" is shown
                // in red.
                if (e.Key != Key.LeftAlt && e.Key != Key.LeftCtrl)
                {
                    this.Key3 = e.Key.ToString();
                    txt.Text = this.Key1 + " + " + this.Key2 + " + " + this.Key3;
                    txt.Foreground = Brushes.Black;
                }
                else
                {
                    txt.Text = this.Key1 + " + " + this.Key2 + " + ";
                    this.Key3 = "";
                    txt.Foreground = Brushes.Red;
                }
            }
            else if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.LeftAlt))
            {
                this.Key1 = "Ctrl";
                if (e.Key != Key.LeftAlt && e.Key != Key.LeftCtrl)
                {
                    this.Key2 = e.Key.ToString();
                    txt.Text = this.Key1 + " + " + this.Key2;
                    this.Key3 = "";
                    txt.Foreground = Brushes.Black;
                }
                else
                {
                    txt.Text = this.Key1 + " + ";
                    this.Key2 = "";
                    this.Key3 = "";
                    txt.Foreground = Brushes.Red;
                }
            }
            else if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                this.Key1 = "Alt";
                if (e.Key != Key.LeftAlt && e.Key != Key.LeftCtrl)
                {
                    // With only Alt held, WPF reports the key as Key.System and puts the real key
                    // in SystemKey; for any other Key value, Key2 keeps its previous value.
                    if (e.Key == Key.System)
                    {
                        this.Key2 = e.SystemKey.ToString();
                    }
                    txt.Text = this.Key1 + " + " + this.Key2;
                    this.Key3 = "";
                    txt.Foreground = Brushes.Black;
                }
                else
                {
                    txt.Text = this.Key1 + " + ";
                    this.Key2 = "";
                    this.Key3 = "";
                    txt.Foreground = Brushes.Red;
                }
            }
            else if (e.Key == Key.Escape)
            {
                this.Key1 = "无";
                this.Key2 = "";
                this.Key3 = "";
                txt.Text = "<" + this.Key1 + ">";
                txt.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData(string key1,string key2, string key3)
        {
            this.Key1 = key1;
            this.Key2 = key2;
            this.Key3 = key3;

            // The first two parts are always joined; ("Ctrl", "Alt", "A") shows "Ctrl + Alt + A",
            // and ("Alt", "Q", "") shows "Alt + Q".
            txt.Text = key1 + " + " + key2;

            if (!string.IsNullOrWhiteSpace(key3))
            {
                txt.Text += " + " + key3;
            }
        }

        /// <summary>
        /// 确定
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // For a window opened with ShowDialog, this closes it and makes ShowDialog return
            // true; Key1 to Key3 then hold the chosen shortcut.
            this.DialogResult = true;
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
