/*
 * A user-picker control that forwards the user's clicks, typing and checkbox changes to the
 * SelectedAndSearchViewModel held in its DataContext, which does the actual searching, selecting,
 * removing and clearing. Each handler does nothing when the DataContext is not that view model.
 * Two modes are switched by radio buttons: an org-tree mode with a local search and a school
 * picker popup, and an area-search mode whose results are paged. In area-search mode, scrolling or
 * wheeling the result list to its bottom asks the view model for the next page. The list's
 * ScrollViewer is found by walking the visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using DrariBex.Core.Node;
using DrariBex.Contacts.ViewModel;
using System.Windows.Input;
using DrariBex.CustomizationReourses;
using Telerik.Windows.Controls;
using System.Windows.Media;

namespace DrariBex.Contacts
{
    /// <summary>
    /// AreaGroupSelectedUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class AreaGroupSelectedUserCtrl : UserControl
    {
        public AreaGroupSelectedUserCtrl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs the local user search with whatever text is currently in the box.
        /// </summary>
        private void rbtnSearch_Click(object sender, RoutedEventArgs e)
        {
            SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
            if (vm != null)
                vm.SearchUsers(txtSearch.Text);
        }

        /// <summary>
        /// Searches on every key press, whatever the key; TextChanged also searches, so one typed
        /// character can trigger two searches.
        /// </summary>
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
            if (vm != null)
                vm.SearchUsers(txtSearch.Text);
        }

        /// <summary>
        /// The delete button sits inside a list item, so its DataContext is that item's node, which
        /// is then dropped from the selection.
        /// </summary>
        private void tbtnDelete_Click(object sender, RoutedEventArgs e)
        {
            RadButton btn = sender as RadButton;
            if (btn != null)
            {
                NodeBase node = btn.DataContext as NodeBase;
                if (node != null)
                {
                    SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
                    if (vm != null)
                    {
                        vm.RemoveItems(node);
                    }
                }
            }
        }

        /// <summary>
        /// Starts in org-tree mode. Under one specific settings combination (that context value,
        /// and a school number other than the one tested), the school picker, the area search box
        /// and its radio button are hidden and the expand button is disabled, leaving only org-tree
        /// mode.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
             rbtnOrgTree.IsChecked = true;
             if (SettingsFactory.CurrentSettings.DrariBexPTContext != null && SettingsFactory.CurrentSettings.DrariBexPTContext == "/lexueserver" && SettingsFactory.CurrentSettings.SchoolNo != "dx")
             {
                 this.bdSelSchool.Visibility = System.Windows.Visibility.Collapsed;
                 this.bdSearchArea.Visibility = System.Windows.Visibility.Collapsed;
                 this.rbtnExpandAllSchoollist.IsEnabled = false;
                 this.rbtnSearchArea.Visibility = System.Windows.Visibility.Collapsed;
             }
        }

        /// <summary>
        /// Empties the current selection through the view model.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
            if (vm != null)
            {
                vm.ClearSelectedCurrentData();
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

        /// <summary>
        /// For a group node, all its children are first checked or unchecked to match, then the
        /// node itself is added or removed. IsChecked == true treats an indeterminate (null) state
        /// as unchecked, so that case removes the node.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb != null)
            {
                NodeBase node = cb.DataContext as NodeBase;
                if (node.NodeType == "group")
                {
                    TreeNode treenode = node as TreeNode;
                    treenode.CheckSubAll(node, cb.IsChecked == true);
                }
                SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
                if (vm != null)
                {
                    if (cb.IsChecked == true)
                    {
                        vm.AddItems(node);
                    }
                    else
                    {
                        vm.RemoveItems(node);
                    }
                }
            }
        }

        /// <summary>
        /// Searches on each text change, so clearing the box also runs a search with empty text.
        /// </summary>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
            if (vm != null)
                vm.SearchUsers(txtSearch.Text);
        }

        /// <summary>
        /// The mode comes from whichever radio button is checked, and the panels and label are
        /// switched to match. If neither is checked the mode stays as it was, but
        /// SetCurrentShowData still refreshes the displayed data.
        /// </summary>
        private void rbtnOrgTree_Checked(object sender, RoutedEventArgs e)
        {
            SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
            if (vm != null)
            {
                if (rbtnOrgTree.IsChecked == true)
                {
                    vm.CurrentSelectedType = SelectedType.Org;
                    this.grdlocalSearch.Visibility = System.Windows.Visibility.Visible;
                    this.bdSearchArea.Visibility = System.Windows.Visibility.Collapsed;
                    this.lbSelectedTxt.Content = "组织架构已选:";
                    this.bdSelSchool.Visibility = System.Windows.Visibility.Visible;
                }
                else if (rbtnSearchArea.IsChecked == true)
                {
                    vm.CurrentSelectedType = SelectedType.AreaSearch;
                    this.grdlocalSearch.Visibility = System.Windows.Visibility.Collapsed;
                    this.bdSearchArea.Visibility = System.Windows.Visibility.Visible;
                    this.lbSelectedTxt.Content = "全区搜索已选:";
                    this.bdSelSchool.Visibility = System.Windows.Visibility.Collapsed;
                }

                vm.SetCurrentShowData();
            }
        }

        /// <summary>
        /// Loads the full school list first, then opens the pOrgTree popup, making it visible if it
        /// had been collapsed.
        /// </summary>
        private void rbtnExpandAllSchoollist_Click(object sender, RoutedEventArgs e)
        {
            SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
            if (vm != null)
            {
                vm.InitDataAllSchoolList();
            }

            if (pOrgTree.Visibility == System.Windows.Visibility.Collapsed)
            {
                pOrgTree.Visibility = System.Windows.Visibility.Visible;
            }
            pOrgTree.IsOpen = true;
        }

        /// <summary>
        /// Marking the event handled keeps this selection change from bubbling up to parent
        /// selectors. Only the first newly selected item is used. The popup closes before that
        /// school's org tree starts loading asynchronously.
        /// </summary>
        private void treeAllSchoolList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                NodeBase schoolnode = e.AddedItems[0] as NodeBase;
                if (schoolnode != null)
                {
                    this.pOrgTree.IsOpen = false;
                    SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
                    if (vm != null)
                    {
                        vm.AsyncInitDataOrgTreeForSchool(schoolnode);

                    }
                }
            }
        }

        /// <summary>
        /// A new area search always starts from the first page.
        /// </summary>
        private void rbtnSearchArea1_Click(object sender, RoutedEventArgs e)
        {

            SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
            
            if (vm != null)
            {
                vm.SearchFirstPage(this.txtSearchArea.Text);
            }
        }

        private void txtSearchArea_KeyDown(object sender, KeyEventArgs e)
        {
            // This reads the live keyboard state rather than e.Key, so it is true while Return is
            // held down, even when another key raised the event.
            if (Keyboard.IsKeyDown(Key.Return))
            {
                SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
                if (vm != null)
                {
                    vm.SearchFirstPage(this.txtSearchArea.Text);
                }
            }
        }

        /// <summary>
        /// PreviewMouseWheel fires before the list scrolls, so the bottom check uses the offset
        /// from before this wheel step.
        /// </summary>
        private void lboFinfResult_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            searchNextPage();
        }

        private void lboFinfResult_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            searchNextPage();
        }

        /// <summary>
        /// Works only in area-search mode. It takes the first ScrollViewer under treeViewUserList
        /// (a null name matches any) and loads the next page only when the view is exactly at the
        /// bottom. For example, with ScrollableHeight 300, an offset of 300 loads more and 299.5
        /// does not. When the content fits without scrolling both are 0, so every scroll or wheel
        /// event loads another page.
        /// </summary>
        private void searchNextPage()
        {
            SelectedAndSearchViewModel sasVM = this.DataContext as SelectedAndSearchViewModel;
            if (sasVM != null && sasVM.CurrentSelectedType == SelectedType.AreaSearch)
            {
                ScrollViewer sv = null;
                sv = GetChildObject<ScrollViewer>(treeViewUserList, null);
                if (sv != null && sv.VerticalOffset == sv.ScrollableHeight)
                {
                    if (sasVM != null)
                    {
                        sasVM.SearchNextPage();
                    }
                }

            }
        }

        /// <summary>
        /// Depth-first search that walks a child's whole subtree before moving to the next sibling.
        /// It returns the first element of type T whose Name equals name, or the first T of any
        /// name when name is null or empty, and null if nothing matches.
        /// </summary>
        public T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            T grandChild = null;

            // With zero children the loop never runs and the method returns null.
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                // A T with a different name is not returned, but its descendants are still
                // searched.
                if (child is T && (((T)child).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)child;
                }
                else
                {
                    grandChild = GetChildObject<T>(child, name);
                    if (grandChild != null)
                        return grandChild;
                }
            }
            return null;
        }

    }
}
