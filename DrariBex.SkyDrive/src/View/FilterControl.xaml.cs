/*
 * Lets the user choose a filter for the received-files list: a selection change writes the chosen
 * filter type and title into the main view model's navigation state and raises FilterChanged with
 * that type.
 */
using System;
using System.Windows.Controls;
using DrariBex.SkyDrive.ViewModel;

namespace DrariBex.SkyDrive.View
{
    /// <summary>
    /// 收到的文件的筛选：选中一个筛选条件后按其类型筛选
    /// </summary>
    public partial class FilterControl : UserControl
    {
        public event Action<string> FilterChanged;

        public FilterControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 清除选中的筛选条件
        /// </summary>
        public void ClearSelectedFilter()
        {
            // If an item was selected, clearing raises SelectionChanged with no item, which sets
            // the filter type to null and the title to "全部".
            cmbFilter.SelectedItem = null;
        }

        private void cmbFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            FileterItem item = cmbFilter.SelectedItem as FileterItem;
            // A selected item whose IsHit is false is ignored, and the previous filter stays.
            if (vm == null || (item != null && !item.IsHit))
            {
                return;
            }
            vm.OptHeaderVM.CuttentFilterType = item == null ? null : item.FilterType;
            vm.OptHeaderVM.FilterTitle = item == null ? "全部" : item.Title;
            if (FilterChanged != null)
            {
                FilterChanged(vm.OptHeaderVM.CuttentFilterType);
            }
        }
    }
}
