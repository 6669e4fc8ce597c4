/*
 * Code-behind for the search box, whose elements and event wiring come from the XAML part. It
 * forwards text changes and key presses to the two public events with the inner TextBox as sender.
 * The owner does the searching, selection and opening. It also shows the clear button only while
 * there is text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrariBex.Search
{
    /// <summary>
    /// 主界面的全局搜索框：文字改变、按键（上下选择、回车打开）交给使用者处理
    /// </summary>
    public partial class NewSearchTextBox : UserControl
    {
        /// <summary>
        /// 搜索文字改变（sender 为输入框）
        /// </summary>
        public event TextChangedEventHandler TextChangedEx;

        /// <summary>
        /// 输入框中按键
        /// </summary>
        public event KeyEventHandler SearchKeyDown;

        public NewSearchTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 清空搜索文字
        /// </summary>
        public void ClearText()
        {
            txtSearch.Text = "";
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The visibility is recomputed on every edit, so the button disappears as soon as the
            // text becomes empty, including after ClearText.
            btnClear.Visibility = string.IsNullOrEmpty(txtSearch.Text) ? Visibility.Collapsed : Visibility.Visible;
            if (TextChangedEx != null)
            {
                TextChangedEx(txtSearch, e);
            }
        }

        /// <summary>
        /// PreviewKeyDown tunnels, so the owner sees Up, Down and Enter before the TextBox handles
        /// them. Setting e.Handled there keeps the TextBox from acting on the key.
        /// </summary>
        private void txtSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (SearchKeyDown != null)
            {
                SearchKeyDown(txtSearch, e);
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Setting the text raises TextChanged, which hides the button and notifies
            // TextChangedEx subscribers.
            ClearText();
        }
    }
}
