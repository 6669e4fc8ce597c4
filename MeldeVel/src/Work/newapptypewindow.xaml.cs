/*
 * Shows a dialog that asks for a new category name, checks it, and hands it back through
 * NewAppTypeName with DialogResult set to true. The caller passes the existing names to the
 * constructor. OK rejects empty input, ASCII characters other than letters and digits, and names
 * already in the list. Each rejection shows a message in txtError and leaves the dialog open.
 * Typing hides the message again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace MeldeVel.Work
{
    /// <summary>
    /// NewAppTypeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NewAppTypeWindow : Window
    {
        public List<string> AppTypeNames { get; set; }
        public string NewAppTypeName { get; set; }
        public NewAppTypeWindow(List<string> appTypeNames)
        {
            InitializeComponent();
            this.AppTypeNames = appTypeNames;
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            string name = txtName.Text.Trim();
            if (string.IsNullOrWhiteSpace(name))
            {
                txtError.Text = "分类名称不能为空或空白字符!";
                txtError.Visibility = System.Windows.Visibility.Visible;
                return;
            }
            foreach (char charaterOne in name)
            {
                // Only characters below 127 are checked, so "ab_1" fails at '_' while Chinese
                // characters, or any code point of 127 and above, pass.
                if (charaterOne < 127
                    && !((charaterOne >= '0' && charaterOne <= '9')
                    || (charaterOne >= 'a' && charaterOne <= 'z')
                    || (charaterOne >= 'A' && charaterOne <= 'Z')))
                {
                    txtError.Text = "分类名称不能包含特殊字符!";
                    txtError.Visibility = System.Windows.Visibility.Visible;
                    return;
                }
            }
            // A null list skips the duplicate check. The comparison is exact and case-sensitive on
            // the trimmed text, so "Tools" is accepted when "tools" exists.
            if (this.AppTypeNames != null)
            {
                var query = from item in this.AppTypeNames
                            where item == name
                            select item;
                if (query != null && query.Count()>0)
                {
                    txtError.Text = "分类名称已存在!";
                    txtError.Visibility = System.Windows.Visibility.Visible;
                    return;
                }
                this.NewAppTypeName = name;
            }
            else
            {
                this.NewAppTypeName = name;
            }
            // For a window opened with ShowDialog, setting DialogResult closes it and becomes the
            // return value.
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is held, so the window can be moved by
            // dragging the grid.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.txtError.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
