/*
 * Modal dialog that asks for a folder name. Confirm closes it with DialogResult true only when
 * txtName holds valid text, and cancel closes it with false, so the caller reads both the outcome
 * and txtName after ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;
using DrariBex.Common.TipWindow;
using DrariBex.Common;
using Telerik.Windows.Controls;

namespace DrariBex.SkyDrive
{
    /// <summary>
    /// NewFolder.xaml 的交互逻辑
    /// </summary>
    public partial class NewFolder : Window
    {
        public NewFolder()
        {
            InitializeComponent();

            titleBar.SetOwner(this, false);
        }

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only text counts as empty. The alert is modal and the window stays open
            // for another try.
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                var aler = new TipAlert(MessageBoxState.ERROR, "输入字符不能为空!", Owner);
                aler.ShowDialog();
                return;
            }

            // Length counts UTF-16 characters, so 128 is accepted and 129 is refused.
            if (txtName.Text.Length > 128)
            {
                var aler = new TipAlert(MessageBoxState.ERROR, "输入字符不能大于128个!", Owner);
                aler.ShowDialog();
                return; 
            }
            DialogResult = true;
        }

        private void RadButton_Click_1(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtName.Focus();
        }
    }
}
