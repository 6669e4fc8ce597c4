/*
 * Shows a modal dialog that asks for a new category name, checks it against a list of existing
 * names, and reports the outcome through DialogResult. The OK handler trims the input and rejects
 * empty text, ASCII symbols and exact duplicates, showing the reason in txtError. On success it
 * stores NewAppTypeName and closes with true. Typing hides the error again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace MeldeVel.Work
{
    public partial class NewAppTypeWindow : Window
    {
        /// <summary>
        /// 所有应用分类名
        /// </summary>
        public List<string> AppTypeNames { get; set; }

        public string NewAppTypeName { get; set; }

        public NewAppTypeWindow(List<string> appTypeNames)
        {
            InitializeComponent();

            AppTypeNames = appTypeNames;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var name = txtName.Text.Trim();
            if (string.IsNullOrWhiteSpace(name))
            {
                txtError.Text = "分类名称不能为空或空白字符!";
                txtError.Visibility = Visibility.Visible;
                return;
            }

            foreach (var c in name)
            {
                // Characters below 127 must be ASCII letters or digits, while characters at 127 or
                // above, such as Chinese characters, pass. For example, "a b" fails on the space
                // (32).
                if (c < 127 && (c < '0' || c > '9') && (c < 'a' || c > 'z') && (c < 'A' || c > 'Z'))
                {
                    txtError.Text = "分类名称不能包含特殊字符!";
                    txtError.Visibility = Visibility.Visible;
                    return;
                }
            }

            if (AppTypeNames != null)
            {
                // The match is exact and case-sensitive on the trimmed name, so "Games" is
                // accepted even if "games" exists.
                var same = AppTypeNames.Where(item => item == name);
                if (same != null && same.Count() > 0)
                {
                    txtError.Text = "分类名称已存在!";
                    txtError.Visibility = Visibility.Visible;
                    return;
                }
                else
                {
                    NewAppTypeName = name;
                }
            }
            else
            {
                NewAppTypeName = name;
            }

            // Setting DialogResult closes the window, so ShowDialog returns true and the caller
            // can read NewAppTypeName.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove works only while the left button is down, which this check ensures.
                DragMove();
            }
        }

        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            txtError.Visibility = Visibility.Collapsed;
        }
    }
}
