/*
 * Lets the user pick people from an organization tree or from an area-wide search, and keeps a
 * list of selected users that can be cleared or trimmed. Every handler forwards its work to the
 * SelectedAndSearchViewModel that the constructor sets as DataContext, and does nothing if
 * DataContext holds another type. Typing in the local search box restarts a one-shot timer, so the
 * search runs half a second after the last change. A user id passed in from outside is stored and
 * applied only after the view model reports that its data has loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DrariBex.SkyDrive.ViewModel;
using System.Threading;
using System.Windows.Input;
using DrariBex.CustomizationReourses;



namespace DrariBex.SkyDrive.View
{
    /// <summary>
    /// SelectedAndSearchUserCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class SelectedAndSearchUserCtrl : UserControl
    {

        /// <summary>
        /// 默认选中
        /// </summary>
        private string strUserId;
        /// <summary>
        /// Holds the latest txtSearch text, written on each change and read by the timer callback
        /// when the delayed search fires.
        /// </summary>
        private string searchText = "";//记录实时搜索框内容
        /// <summary>
        /// Debounce timer for the local search; it is created stopped in UserControl_Loaded, so it
        /// is null until the control has loaded.
        /// </summary>
        private Timer time;


        public SelectedAndSearchUserCtrl()
        {
            this.InitializeComponent();
            SelectedAndSearchViewModel vm = new SelectedAndSearchViewModel();
            this.DataContext = vm;
            // Subscribing here lets a user id given to SelCurUserForUserId before loading finishes
            // still be applied when the data arrives.
            vm.InitDataComplate += vm_InitDataComplate;
        }


 
        private void rbtnExpandAllSchoollist_Click(object sender, RoutedEventArgs e)
        {
            SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
            if (vm != null)
            {
                vm.InitDataAllSchoolList();
            }
            // Both Visibility and IsOpen are set, so the list shows even if the popup was
            // collapsed earlier.
            if (this.pOrgTree.Visibility == Visibility.Collapsed)
            {
                this.pOrgTree.Visibility = Visibility.Visible;
            }
            this.pOrgTree.IsOpen = true;
        }

        private void treeAllSchoolList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                OrgTreeNodeModel model = e.AddedItems[0] as OrgTreeNodeModel;
                // Only school nodes act here: the popup closes and that school's tree loads by its
                // Id. Picking any other node type leaves the popup open so the user can keep
                // browsing.
                if (model != null && model.NodeType == OrgTreeNodeType.School)
                {
                    this.pOrgTree.IsOpen = false;
                    SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
                    if (vm != null)
                    {
                        vm.AsyncInitDataOrgTreeForSchool(model.Id);
                    }
                }
            }
        }


        private void rbtnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Passing -1 for both times stops the timer, so a search already pending from typing
            // does not run the same query again after this explicit one.
            time.Change(-1, -1);
            SelectedAndSearchViewModel vm=this.DataContext as SelectedAndSearchViewModel;
            if (vm!=null)
            {
                vm.SearchUsers(txtSearch.Text);
            }
        }
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
             
        }
        private void tbtnDelete_Click(object sender, RoutedEventArgs e)
        {
            Button btnDelete = sender as Button;
            if (btnDelete!=null)
            {
                OrgTreeNodeModel model = btnDelete.DataContext as OrgTreeNodeModel;
                if (model!=null)
                {
                    SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
                    if (vm!=null)
                    {
                        vm.RemoveUserFromSelectedUserList(model);
                    }
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Passing -1 for both times creates the timer stopped; txtSearch_TextChanged starts
            // it, and SearchPeople is its callback.
            this.time = new Timer(SearchPeople,null,-1,-1); //设定定时搜索
            this.rbtnOrgTree.IsChecked = true;
            #region 全国平台判断
            string pt = SettingsFactory.CurrentSettings.SkyDrivePTContext;
            string no = SettingsFactory.CurrentSettings.SchoolNo;
            // When the platform context equals this path and the school number is anything other
            // than this code, the school picker, area search and expand-all-schools button are
            // hidden or disabled. A null context skips the block.
            if (pt!=null && pt == "/lexueserver" && no != "dx")
            {
                this.bdSelSchool.Visibility = Visibility.Collapsed;
                this.bdSearchArea.Visibility = Visibility.Collapsed;
                this.rbtnExpandAllSchoollist.IsEnabled = false;
                this.rbtnSearchArea.Visibility = Visibility.Collapsed;
            }
            #endregion
        }

        /// <summary>
        /// Picks the mode from whichever radio button is checked rather than from sender, so one
        /// handler can serve both buttons. If neither button is checked, only SetCurrentData runs.
        /// </summary>
        private void rbtnOrgTree_Checked(object sender, RoutedEventArgs e)
        {
            SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
            if (vm!=null)
            {
                if (this.rbtnOrgTree.IsChecked==true)
                {
                    vm.CurrentSelectedType = SelectedType.Org;
                    this.grdlocalSearch.Visibility = Visibility.Visible;
                    this.bdSearchArea.Visibility = Visibility.Collapsed;
                    this.lbSelectedTxt.Content = "组织架构已选:";
                    this.bdSelSchool.Visibility = Visibility.Visible;

                }
                else if (this.rbtnSearchArea.IsChecked==true)
                {
                    vm.CurrentSelectedType = SelectedType.AreaSearch;
                    this.grdlocalSearch.Visibility = Visibility.Collapsed;
                    this.bdSearchArea.Visibility = Visibility.Visible;
                    this.lbSelectedTxt.Content = "全区搜索已选:";
                    this.bdSelSchool.Visibility = Visibility.Collapsed;
                }
                // This runs after the mode switch, so the view model refreshes its data for the
                // newly chosen CurrentSelectedType.
                vm.SetCurrentData();
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
            if (vm!=null)
            {
                vm.ClearSelectedCurrentData();
            }
        }

        /// <summary>
        /// Only stores the id; the selection itself happens in vm_InitDataComplate. The call must
        /// therefore come before the view model finishes loading, or the id waits for the next
        /// completion event.
        /// </summary>
        public void SelCurUserForUserId(string strUserId)//外部选中
        {
            this.strUserId = strUserId;

        }

        private void vm_InitDataComplate()
        {
            if (string.IsNullOrWhiteSpace(strUserId))//当没有赋值strUserId时取消赋值操作
            { 
                return;
            }
            // BeginInvoke moves the selection onto the UI thread, so it works whichever thread
            // raises the completion event; strUserId is read when the queued action runs.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
                 if(vm!=null)
                 {
                     vm.SelCurUserForUserId(strUserId);
                 }
            }));

        }

        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.listSelUserList.SelectedItems != null)
            {
                List<OrgTreeNodeModel> lstmodel = new List<OrgTreeNodeModel>();
                // The selected items are copied into a separate list first, because removing users
                // can change SelectedItems, and enumerating a collection while it changes throws.
                foreach (var item in this.listSelUserList.SelectedItems)
                {
                    lstmodel.Add(item as OrgTreeNodeModel);
                }
                SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
                if (vm!=null)
                {
                    foreach (var item in lstmodel)
                    {
                        vm.RemoveUserFromSelectedUserList(item);
                    }
                }
            }
        }

        private void menudel_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs when the menu item loads and enables delete only when at least one row is
            // selected.
            if (this.listSelUserList.SelectedItem == null)
            {
                this.menudel.IsEnabled = false;
            }
            else
            {
                this.menudel.IsEnabled = true;
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;

            if (cb != null)
            {
                OrgTreeNodeModel orgmodel = cb.DataContext as OrgTreeNodeModel;
                if (orgmodel!=null)
                {
                    // Only non-group nodes are passed to CheckAll with the box's state; group
                    // nodes go straight to the add or remove step below.
                    if (orgmodel.NodeType != OrgTreeNodeType.Group)
                    {
                        orgmodel.CheckAll(cb.IsChecked);
                    }
                }
                SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
                if (vm!=null)
                {
                    // IsChecked is a nullable bool, so only true adds; false and the indeterminate
                    // null both remove.
                    if (cb.IsChecked==true)
                    {
                        vm.AddItems(orgmodel);
                    }
                    else
                    {
                        vm.RemoveItems(orgmodel);
                    }
                }
            }
        }



        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchText = txtSearch.Text;
            // Each change restarts a single 500 ms countdown, and -1 turns off repeating. Typing
            // "abc" quickly therefore runs one search for "abc" about half a second after the last
            // key, not three searches.
            time.Change(500, -1); //半秒后开始搜索
        }
        /// <summary>
        /// 实时搜索人
        /// </summary>
        public void SearchPeople(Object state)
        {
            // The timer calls back on a thread-pool thread, so the search is queued onto the
            // control's Dispatcher before it touches DataContext.
            Dispatcher.BeginInvoke(new Action(() =>
           {
                 SelectedAndSearchViewModel vm=this.DataContext as SelectedAndSearchViewModel;
               if (vm!=null)
               {
                   vm.SearchUsers(searchText);
               }
           }));
         
        }

        private void rbtnSearchArea1_Click(object sender, RoutedEventArgs e)
        {
            SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
            if (vm!=null)
            {
                vm.SearchAreaUsers(txtSearchArea.Text);
            }
        }

        private void txtSearchArea_KeyDown(object sender, KeyEventArgs e)
        {
            // Checks the live keyboard state for Enter rather than the event's key, then runs the
            // area search on the box's text.
            if (Keyboard.IsKeyDown(Key.Return))
            {
                SelectedAndSearchViewModel vm = this.DataContext as SelectedAndSearchViewModel;
                if (vm != null)
                {
                    vm.SearchAreaUsers(txtSearchArea.Text);
                }
            }
        }
    }
}
