/*
 * A window that shows user controls in ContentGrid and can be dragged by pressing the left mouse
 * button anywhere on it. AddContent stores this window in the control's Tag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrariBex.Common
{
    /// <summary>
    /// NormalPopup.xaml 的交互逻辑
    /// </summary>
    public partial class NormalPopup : Window
    {
        UserControl content;
        public NormalPopup()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(NormalPopup_Loaded);
            this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(NormalPopup_MouseLeftButtonDown);
        }

        void NormalPopup_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The handler is attached to MouseLeftButtonDown, so DragMove runs only while the left
            // button is pressed.
            this.DragMove();
        }

        void NormalPopup_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void AddContent(UserControl content)
        {
            // Each call adds another child to the grid, but the field keeps only the last control.
            this.content = content;
            content.Tag = this;
            this.ContentGrid.Children.Add(content);
        }
    }
}
