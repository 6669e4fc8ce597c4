// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.GridView), which no registry serves.
// Does the real work as the nearest WPF control (DataGrid): columns bound through DataMemberBinding,
// rows made as GridViewRow, SelectionChanged with SelectionChangeEventArgs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// 分组的显示方式
    /// </summary>
    public enum GroupRenderMode
    {
        Nested,
        Flat
    }

    /// <summary>
    /// 选中项变化参数
    /// </summary>
    public class SelectionChangeEventArgs : EventArgs
    {
        public SelectionChangeEventArgs(IList<object> removedItems, IList<object> addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList<object> AddedItems { get; private set; }

        public IList<object> RemovedItems { get; private set; }
    }

    /// <summary>
    /// 表格
    /// </summary>
    public class RadGridView : DataGrid
    {
        public RadGridView()
        {
            SelectionMode = DataGridSelectionMode.Single;
        }

        public GroupRenderMode GroupRenderMode { get; set; }

        public bool IsFilteringAllowed { get; set; }

        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridViewRow();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            EventHandler<SelectionChangeEventArgs> handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, new SelectionChangeEventArgs(e.RemovedItems.Cast<object>().ToList(), e.AddedItems.Cast<object>().ToList()));
            }
        }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// 表格行
    /// </summary>
    public class GridViewRow : DataGridRow
    {
    }

    /// <summary>
    /// 按 DataMemberBinding 显示的列
    /// </summary>
    public class GridViewDataColumn : DataGridTextColumn
    {
        public string UniqueName { get; set; }

        public Binding DataMemberBinding
        {
            get { return Binding as Binding; }
            set { Binding = value; }
        }
    }
}
