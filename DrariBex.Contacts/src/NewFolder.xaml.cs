/*
 * Small modal dialog for entering a name: OK sets DialogResult to true, while cancel and close set
 * it to false. When the window is shown with ShowDialog, either value closes it. The name box
 * takes focus when the window loads, and dragging the border moves the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;


namespace DrariBex.Contacts
{
    /// <summary>
    /// NewFolder.xaml 的交互逻辑
    /// </summary>
    public partial class NewFolder : Window
    {
        public NewFolder()
        {
            InitializeComponent();
        }

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void RadButton_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtName.Focus();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so it is only called while the
            // button is pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
