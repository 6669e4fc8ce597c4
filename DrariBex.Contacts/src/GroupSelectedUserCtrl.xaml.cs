/*
 * Code-behind for a panel that lets the user search for users, tick or untick nodes, and remove or
 * clear selected items. All work is passed to the SelectedAndSearchViewModel in the control's
 * DataContext. Each handler does nothing when the DataContext is of another type. Ticking a group
 * node first applies the same state to the nodes under it, then adds or removes the group itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core.Node;

namespace DrariBex.Contacts
{
    /// <summary>
    /// GroupSelectedUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class GroupSelectedUserCtrl : UserControl
    {
        public GroupSelectedUserCtrl()
        {
            InitializeComponent();
        }

        private void rbtnSearch_Click(object sender, RoutedEventArgs e)
        {
            // The button click, KeyDown and TextChanged handlers all run the same search with the
            // box's current text.
            SelectedAndSearchViewModel data = this.DataContext as SelectedAndSearchViewModel;
            if (data != null)
            {
                data.SearchUsers(txtSearch.Text);
            }
        }

        /// <summary>
        /// KeyDown is raised before the pressed key changes the text, so this search uses the
        /// previous text. txtSearch_TextChanged then searches again with the new text.
        /// </summary>
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            SelectedAndSearchViewModel data = this.DataContext as SelectedAndSearchViewModel;
            if (data != null)
            {
                data.SearchUsers(txtSearch.Text);
            }
        }

        private void tbtnDelete_Click(object sender, RoutedEventArgs e)
        {
            RadButton btn = sender as RadButton;
            if (btn != null)
            {
                // Each row's delete button inherits the row's item as its DataContext, so this is
                // the node to drop from the selection.
                NodeBase model = btn.DataContext as NodeBase;
                if (model != null)
                {
                    SelectedAndSearchViewModel data = this.DataContext as SelectedAndSearchViewModel;
                    if (data != null)
                    {
                        data.RemoveItems(model);
                    }
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            SelectedAndSearchViewModel data = this.DataContext as SelectedAndSearchViewModel;
            if (data != null)
            {
                data.ClearSelectedCurrentData();
            }
        }

        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
        }

        private void menudel_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                NodeBase model = checkbox.DataContext as NodeBase;
                // For a node whose type is "group", the tick is passed on to its child nodes
                // through CheckSubAll before the group itself is added or removed.
                if (model.NodeType == "group")
                {
                    (model as TreeNode).CheckSubAll(model, checkbox.IsChecked == true);
                }
                SelectedAndSearchViewModel data = this.DataContext as SelectedAndSearchViewModel;
                if (data != null)
                {
                    // Comparing with true treats an unset (null) IsChecked as unchecked, so such a
                    // node is removed rather than added.
                    if (checkbox.IsChecked == true)
                    {
                        data.AddItems(model);
                    }
                    else
                    {
                        data.RemoveItems(model);
                    }
                }
            }
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            SelectedAndSearchViewModel data = this.DataContext as SelectedAndSearchViewModel;
            if (data != null)
            {
                data.SearchUsers(txtSearch.Text);
            }
        }
    }
}
