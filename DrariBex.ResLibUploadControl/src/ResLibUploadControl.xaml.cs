/*
 * Turns files dropped onto the drop grid into upload tasks, one per file, for the folder currently
 * selected in uploadtree, and lists them in the ResLibUploadViewModel found in DataContext. Tree
 * events show or hide the drop area. Row buttons stop, continue, cancel or open the folder of a
 * task, and a menu item and a clear link remove tasks from the list. The view model is read from
 * DataContext on every event rather than cached, so a replaced DataContext takes effect at once.
 * ExistUploading and StopUpload are called by the hosting window when it is closed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using System.Security.Cryptography;
using System.Windows.Controls.Primitives;
using DrariBex.Core;
using DrariBex.CustomizationReourses;
using System.Windows.Markup;

namespace DrariBex.ResLibUploadControl.ResLib
{
    public partial class ResLibUploadControl : UserControl, IComponentConnector
    {

        public ResLibUploadControl()
        {
            // InitializeComponent must run before the handlers below are attached, because it
            // creates uploadtree and its tree view.
            InitializeComponent();
            this.uploadtree.radTreeView1.SelectionChanged += new SelectionChangedEventHandler(radTreeView1_SelectionChanged);
            this.uploadtree.UserTargetUpdate += new Action<string>(Uploadtree_UserTargetUpdate);
        }

        /// <summary>
        /// The drop area is shown only when the tree's DataContext is a ResLibFolderTreeViewModel
        /// with at least one folder; with no folders, or any other DataContext, it is hidden so
        /// there is no visible drop target. The string argument is not used.
        /// </summary>
        private void Uploadtree_UserTargetUpdate(string obj)
        {
            ResLibFolderTreeViewModel folders = this.uploadtree.DataContext as ResLibFolderTreeViewModel;
            if (folders != null && folders.Folders != null && folders.Folders.Count > 0)
            {
                this.rectdrop.Visibility = System.Windows.Visibility.Visible;
                this.grddrop.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.rectdrop.Visibility = System.Windows.Visibility.Hidden;
                this.grddrop.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// Shows the drop area when the tree reports a selection change with added items, so drops
        /// follow a choice in the tree.
        /// </summary>
        private void radTreeView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            {
                this.rectdrop.Visibility = System.Windows.Visibility.Visible;
                this.grddrop.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.rectdrop.Visibility = System.Windows.Visibility.Hidden;
                this.grddrop.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// Builds the folder address by appending the task's ParentFolderId to the configured
        /// folder URL, and passes the resource server context path with it. Any exception raised
        /// while building or opening it is swallowed, so a failed open leaves the view unchanged.
        /// </summary>
        private void btnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            Button src = sender as Button;
            if (null != src)
            {
                TaskItemViewModel item = src.DataContext as TaskItemViewModel;
                try
                {
                    DrariBex.Core.ServiceUtils.openBrowseByUrlUseContext(
                                DrariBex.Core.FensaVio.Config.XFMainConfig.OpenReslibFolderUrl + item.ParentFolderId,
                                "",
                                DrariBex.CustomizationReourses.SettingsFactory.CurrentSettings.ResServerContextPath);
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Cancel stops the task's upload before taking it out of Tasks. The Contains check makes a
        /// second click, or a click on a task already removed by newtask_CancelUpload, do nothing.
        /// </summary>
        private void hlkCancel_Click(object sender, RoutedEventArgs e)
        {
            Button src = sender as Button;
            if (null != src)
            {
                TaskItemViewModel item = src.DataContext as TaskItemViewModel;
                if (null != item)
                {
                    item.StopUpload();
                    ResLibUploadViewModel vm = this.DataContext as ResLibUploadViewModel;
                    if (null != vm && null != vm.Tasks)
                    {
                        if (vm.Tasks.Contains(item))
                        {
                            vm.Tasks.Remove(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Continue restarts the same task object, so its row, its CancelUpload subscription and
        /// its place in the list are kept.
        /// </summary>
        private void hlkContinue_Click(object sender, RoutedEventArgs e)
        {
            Button src = sender as Button;
            if (null != src)
            {
                TaskItemViewModel item = src.DataContext as TaskItemViewModel;
                if (null != item)
                {
                    item.AsyncStartUpload();
                }
            }
        }

        /// <summary>
        /// Removes the task bound to the menu item only if the modal prompt owned by the upload
        /// window returns DialogResult true. Unlike Cancel, it does not call StopUpload on the task
        /// first.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            ResLibUploadViewModel vm = this.DataContext as ResLibUploadViewModel;

                MenuItem main = sender as MenuItem;
                if (null != main && null != vm)
                {
                    TaskItemViewModel select = main.DataContext as TaskItemViewModel;
                    if (null != select)
                    {
                        Window w = new DrariBex.Common.TipWindow.TipAlert(DrariBex.Common.TipWindow.MessageBoxState.Conform, "您确定要删除该项吗? ", ResLibUploadMnger.Mnger.Window);
                        w.ShowDialog();
                        if (w.DialogResult == true)
                        {
                            vm.Tasks.Remove(select);
                        }
                    }
                }
        }

        private void txtClearList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ResLibUploadViewModel vm = this.DataContext as ResLibUploadViewModel;
            if (null != vm && null != vm.Tasks)
            {
                // The query reads Tasks lazily, so the matches are copied into a new list before
                // removal; removing items from an ObservableCollection while it is being
                // enumerated throws.
                var complates = from item in vm.Tasks
                                where item.UploadState == UploadState.Complate
                                select item;
                if (null != complates && complates.Count() > 0)
                {
                    foreach (var item in (new List<TaskItemViewModel>(complates)))
                    {
                        vm.Tasks.Remove(item);
                    }
                }
            }
        }
        private void Grid_Drop(object sender, DragEventArgs e)
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            // Only file drops are handled; other data gives null and the drop is ignored.
            if (files == null || files.Length == 0) return;

            string target = null;
            string navPath = null;
            string parentId = null;
            // The target folder is read once per drop, so every file in one drop goes to the same
            // folder.
            this.uploadtree.GetCurrentFolder(out target, out parentId, out navPath);

            ResLibUploadViewModel vm = this.DataContext as ResLibUploadViewModel;
            if (null != vm)
            {
                foreach (string item in files)
                {
                    // Each path becomes its own task. Inserting at index 0 puts the newest first:
                    // dropping a, b, c in one go lists c, b, a at the top.
                    TaskItemViewModel newtask = new TaskItemViewModel(new string[] { item }, parentId, target, navPath);
                    // This subscription lets a task that cancels itself be taken out of the list
                    // by newtask_CancelUpload.
                    newtask.CancelUpload += new Action<TaskItemViewModel>(newtask_CancelUpload);
                    vm.Tasks.Insert(0, newtask);
                }
                this.scrollItems.Visibility = System.Windows.Visibility.Visible;
                this.txtClearList.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void newtask_CancelUpload(TaskItemViewModel obj)
        {
            // The removal is posted to the application dispatcher. It therefore runs on the UI
            // thread that owns the collection, and it runs after the event returns, so a raise
            // during a loop over Tasks does not change the collection mid-loop.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Unsubscribing drops the task's reference to this handler, so a removed task no
                // longer points back at this control.
                obj.CancelUpload -= new Action<TaskItemViewModel>(newtask_CancelUpload);
                ResLibUploadViewModel vm = this.DataContext as ResLibUploadViewModel;
                if (null != vm)
                {
                    vm.Tasks.Remove(obj);
                }
            }));

        }

        private void grdWebContent_Loaded(object sender, RoutedEventArgs e)
        {

            var str = DrariBex.Core.ServiceUtils.getAuthenticationSecurity(new string[] { "" });
            Uri url = null;
            Uri.TryCreate(str, UriKind.RelativeOrAbsolute, out url);
        }
        /// <summary>
        /// Returns true if any task has a state other than Complate; a missing or empty list gives
        /// false.
        /// </summary>
        public bool ExistUploading()
        {
            ResLibUploadViewModel vm = this.DataContext as ResLibUploadViewModel;
            if (null != vm && null != vm.Tasks)
            {
                var uploadings = from item in vm.Tasks
                                 where item.UploadState != UploadState.Complate
                                 select item;
                if (null != uploadings && uploadings.Count() > 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Stops every task but leaves each one in Tasks.
        /// </summary>
        public void StopUpload()
        {
            ResLibUploadViewModel vm = this.DataContext as ResLibUploadViewModel;
            if (null != vm && null != vm.Tasks)
            {
                foreach (var item in vm.Tasks)
                {
                    item.StopUpload();
                }
            }
        }

        /// <summary>
        /// Stop halts the task but keeps its row, unlike Cancel, so Continue can restart it.
        /// </summary>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            Button src = sender as Button;
            if (null != src)
            {
                TaskItemViewModel item = src.DataContext as TaskItemViewModel;
                if (null != item)
                {
                    item.StopUpload();
                }
            }
        }
    }
}
