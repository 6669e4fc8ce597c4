/*
 * A search box that raises BeginSearch with the box's current text, unchanged and possibly empty,
 * when the search button is clicked or Enter is pressed; with no subscribers nothing happens.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrariBex.SkyDrive.View
{
    /// <summary>
    /// 搜索框：输入文字后点击搜索或回车，开始搜索
    /// </summary>
    public partial class SearchControl : UserControl
    {
        public event Action<string> BeginSearch;

        public SearchControl()
        {
            InitializeComponent();
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            if (BeginSearch != null)
            {
                BeginSearch(txtSearch.Text);
            }
        }

        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && BeginSearch != null)
            {
                BeginSearch(txtSearch.Text);
            }
        }
    }
}
