/*
 * Turns clicks on the previous, next and page-number buttons into a page change on the
 * DataPageViewModel held in DataContext. All three handlers go through ChangePage, which checks
 * the target page, writes PageIndex on the view model and then raises PageIndexChanged so the
 * owner can load that page.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DrariBex.Common
{
    /// <summary>
    /// 分页控件：DataContext 为 DataPageViewModel，换页时发出新页码
    /// </summary>
    public partial class DataPageCtrl : UserControl
    {
        /// <summary>
        /// 当前页改变（参数为新页码，从1开始）
        /// </summary>
        public event Action<int> PageIndexChanged;

        public DataPageCtrl()
        {
            InitializeComponent();
        }

        private void ChangePage(int iPage)
        {
            DataPageViewModel vm = this.DataContext as DataPageViewModel;
            // Out-of-range and same-page requests are dropped without raising the event: on page 1
            // of 4, Previous asks for 0, and on page 4 Next asks for 5, so both return here.
            if (vm == null || iPage < 1 || iPage > vm.PageList.Count || iPage == vm.PageIndex)
            {
                return;
            }
            vm.PageIndex = iPage;
            if (PageIndexChanged != null)
            {
                PageIndexChanged(iPage);
            }
        }

        private void btnPre_Click(object sender, RoutedEventArgs e)
        {
            DataPageViewModel vm = this.DataContext as DataPageViewModel;
            if (vm != null)
            {
                ChangePage(vm.PageIndex - 1);
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            DataPageViewModel vm = this.DataContext as DataPageViewModel;
            if (vm != null)
            {
                ChangePage(vm.PageIndex + 1);
            }
        }

        private void btnPage_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null && btn.DataContext is int)
            {
                ChangePage((int)btn.DataContext);
            }
        }
    }
}
