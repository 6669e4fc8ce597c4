/*
 * A title bar for a borderless window that acts on the window given to SetOwner: it shows that
 * window's title, drags the window with the left button, and minimizes or closes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrariBex.SkyDrive.View
{
    /// <summary>
    /// 无边框窗口的标题栏：显示标题，拖动移动窗口，关闭（可选最小化）
    /// </summary>
    public partial class TitleBarEx : UserControl
    {
        /// <summary>
        /// Null until SetOwner is called; every handler does nothing while it is null.
        /// </summary>
        private Window owner;

        public TitleBarEx()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置所属窗口
        /// </summary>
        /// <param name="owner">所属窗口</param>
        /// <param name="canMinimize">是否显示最小化按钮</param>
        public void SetOwner(Window owner, bool canMinimize)
        {
            this.owner = owner;
            // The title is copied once, so later changes to the window's Title are not shown.
            txtTitle.Text = owner.Title;
            btnMin.Visibility = canMinimize ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is down, hence the check.
            if (owner != null && e.LeftButton == MouseButtonState.Pressed)
            {
                owner.DragMove();
            }
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            if (owner != null)
            {
                owner.WindowState = WindowState.Minimized;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (owner != null)
            {
                owner.Close();
            }
        }
    }
}
