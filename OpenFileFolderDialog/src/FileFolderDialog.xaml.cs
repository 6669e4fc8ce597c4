/*
 * A WPF window that lets the user pick files or folders: a folder tree shown in a popup drives a
 * grid that lists the chosen folder's subfolders and files, and the grid selection fills a text
 * box and sets whether OK is enabled. The view model built in the constructor supplies Tops, the
 * top-level folder models that the quick-access toggle buttons and Window_Loaded search by path.
 * Folders are picked by setting IsSelected on a model rather than by touching the tree directly.
 * OKClose copies the selected grid items into FolderNames and FileNames and then sets
 * DialogResult, which hands the result back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

using System.Windows.Media.Animation;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;
using System.IO;

namespace OpenFileFolderDialog
{
    /// <summary>
    /// FileFolderDialog.xaml 的交互逻辑
    /// </summary>
    public partial class FileFolderDialog : Window
    {
        /// <summary>
        /// Set by OKClose only when at least one folder is selected; otherwise it keeps its earlier
        /// value, which is null on a new dialog.
        /// </summary>
        public System.IO.DirectoryInfo[] FolderNames { get; set; }
        public System.IO.FileInfo[] FileNames { get; set; }
        /// <summary>
        /// When true, OK is enabled only if the grid selection holds at least one file; the
        /// constructor sets it to false, so callers change it after construction.
        /// </summary>
        public bool IsOnlyFile { get; set; }

        /// <summary>
        /// Created in InitData; its Tops collection is read by the toggle handler and
        /// Window_Loaded, so it must exist before either one runs.
        /// </summary>
        MainViewModel viewmodel;

        public FileFolderDialog()
        {
            InitializeComponent();
            IsOnlyFile = false;
            InitData();
        }

        /// <summary>
        /// Handles Checked for all four quick-access buttons; unchecking the other three makes them
        /// behave as a radio group before the checked one is acted on.
        /// </summary>
        private void tbtnRect_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton b = sender as ToggleButton;
            if (b == tbtnDesk)
            {
                tbtnMyDoc.IsChecked = false;
                tbtnRect.IsChecked = false;
                tbtnCompu.IsChecked = false;
            }
            else if (b == tbtnMyDoc)
            {
                tbtnDesk.IsChecked = false;
                tbtnRect.IsChecked = false;
                tbtnCompu.IsChecked = false;
            }
            else if (b == tbtnRect)
            {
                tbtnDesk.IsChecked = false;
                tbtnMyDoc.IsChecked = false;
                tbtnCompu.IsChecked = false;
            }
            else if (b == tbtnCompu)
            {
                tbtnDesk.IsChecked = false;
                tbtnMyDoc.IsChecked = false;
                tbtnRect.IsChecked = false;
            }

            txtSelected.Text = "";

            // Computer view fills the grid straight from Tops, skipping the three entries matched
            // by fixed names; IsSelected is cleared on every top entry, the skipped ones included,
            // since the clear runs before the continue.
            if (tbtnCompu.IsChecked == true)
            {
                var data = new List<FileOrFolderModel>();

                foreach (var item in viewmodel.Tops)
                {
                    item.IsSelected = false;
                    if (item.Name == "桌面" || item.Name == "我的文档" || item.Name == "最近使用项")
                        continue;
                    data.Add(item);
                }
                this.gridview.ItemsSource = data;
            }
            else
            {
                if (tbtnDesk.IsChecked == true)
                {
                    // Matches on DirInfo.FullName against the Desktop path; if no top entry has
                    // that path nothing gets selected, and the grid keeps its earlier list.
                    var temp = from item in viewmodel.Tops
                               where item.DirInfo.FullName == new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)).FullName
                               select item;
                    // Count() and ElementAt(0) each run the query over Tops again; only the first
                    // match is selected.
                    if (temp != null && temp.Count() != 0)
                        temp.ElementAt(0).IsSelected = true;
                }
                else if (tbtnMyDoc.IsChecked == true)
                {
                    var temp = from item in viewmodel.Tops
                               where item.DirInfo.FullName == new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal)).FullName
                               select item;
                    if (temp != null && temp.Count() != 0)
                        temp.ElementAt(0).IsSelected = true;
                }
                else if (tbtnRect.IsChecked == true)
                {
                    var temp = from item in viewmodel.Tops
                               where item.DirInfo.FullName == new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Recent)).FullName
                               select item;
                    if (temp != null && temp.Count() != 0)
                        temp.ElementAt(0).IsSelected = true;
                }
            }
        }

        private void InitData()
        {
            // The model is filled before it becomes the DataContext, so the XAML bindings see
            // loaded data.
            viewmodel = new MainViewModel();
            viewmodel.InitData();
            this.DataContext = viewmodel;
        }

        /// <summary>
        /// 父文件夹点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            // A top-level node has no Parent, so Up does nothing there, and a null selection does
            // nothing as well.
            FileOrFolderModel fm = this.treeview.SelectedItem as FileOrFolderModel;
            if (fm != null && fm.Parent != null)
            {
                fm.Parent.IsSelected = true;
                txtSelected.Text = "";
            }
        }

        /// <summary>
        /// 窗口loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The tree popup is opened and closed in the same pass before the Desktop model is
            // selected; the double-click handlers repeat this pair after selecting a folder.
            popTree.IsOpen = true;
            popTree.IsOpen = false;

            var temp = from item in viewmodel.Tops
                       where item.DirInfo.FullName == new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)).FullName
                       select item;
            if (temp != null && temp.Count() != 0)
                temp.ElementAt(0).IsSelected = true;

            // Each button icon is drawn at size 48; the computer button also uses the Desktop
            // path's icon.
            imgDesk.Source = new FileToIconConverter().GetImage(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)).FullName, 48);
            imgMyDoc.Source = new FileToIconConverter().GetImage(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal)).FullName, 48);
            imgRect.Source = new FileToIconConverter().GetImage(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Recent)).FullName, 48);
            imgMyCompu.Source = new FileToIconConverter().GetImage(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)).FullName, 48);
        }

        /// <summary>
        /// 节点展开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            // e.Source is used instead of sender because Expanded bubbles up from nested
            // TreeViewItems, and this picks the node that actually expanded.
            TreeViewItem tvitem = e.Source as TreeViewItem;
            if (tvitem != null)
            {
                FileOrFolderModel temp = tvitem.DataContext as FileOrFolderModel;
                if (temp != null)
                {
                    FileOrFolderFactory.ExpanderCurrentItem(temp);
                }
            }
        }

        /// <summary>
        /// 导航条选择对应的父文件夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeview_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A null selection returns at once and leaves the grid showing its previous list.
            if (treeview.SelectedItem == null)
            {
                return;
            }
            // An item that is not a FileOrFolderModel casts to null, and DisplayChildren ignores
            // null.
            FileOrFolderModel info = treeview.SelectedItem as FileOrFolderModel;
            DisplayChildren(info);
        }

        /// <summary>
        /// 展示文件信息
        /// </summary>
        /// <param name="info"></param>
        private void DisplayChildren(FileOrFolderModel info)
        {
            if (info == null)
            {
                return;
            }

            // Subfolder models from info.Children are listed first, then one model for each file
            // directly in the folder, not in subfolders. Any exception, such as access being
            // denied in GetFiles, is swallowed and leaves both the grid and tbtnNa unchanged.
            try
            {
                var l = new List<FileOrFolderModel>();
                foreach (var item in info.Children)
                {
                    l.Add(item);
                }
                string[] files = Directory.GetFiles(info.DirInfo.FullName);
                if (files != null)
                {
                    foreach (var item in files)
                    {
                        l.Add(new FileOrFolderModel(new FileInfo(item)));
                    }
                }
                // Unchecking tbtnNa runs tbtnNa_Unchecked, which closes the tree popup once a
                // folder's contents are shown.
                tbtnNa.IsChecked = false;
                this.gridview.ItemsSource = l;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 列表框选项改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridview_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            if (gridview.SelectedItems != null && gridview.SelectedItems.Count != 0)
            {
                bool IsF = false;
                string txtshow = null;
                foreach (var item in gridview.SelectedItems)
                {
                    // Example: selecting folder docs and then file a.txt builds "docs","a.txt",
                    // and the trailing comma is then trimmed away.
                    txtshow += string.Format("\"{0}\"", ((FileOrFolderModel)item).Name) + ",";
                    if (((FileOrFolderModel)item).IsFile)
                        IsF = true;
                }

                txtshow = txtshow.TrimEnd(',');
                txtSelected.Text = txtshow;

                // IsF needs only one file, so with IsOnlyFile a mixed selection of files and
                // folders still enables OK, and OKClose then returns both kinds.
                if (IsOnlyFile)
                {
                    if (IsF)
                        btnOK.IsEnabled = true;
                    else
                        btnOK.IsEnabled = false;
                }
                else
                    btnOK.IsEnabled = true;

            }
            else
                btnOK.IsEnabled = false;
        }

        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            OKClose();
        }

        /// <summary>
        /// 确认后的关闭方法
        /// </summary>
        public void OKClose()
        {
            if (gridview.SelectedItems != null)
            {
                var dirs = new List<DirectoryInfo>();
                var files = new List<FileInfo>();
                
                // Each item is split by IsFile; a kind that has no selected items leaves its
                // property as it was, so a caller can see null for it.
                foreach (var item in gridview.SelectedItems)
                {
                    if (((FileOrFolderModel)item).IsFile)
                    {
                        files.Add(((FileOrFolderModel)item).FileInfo);
                    }
                    else
                    {
                        dirs.Add(((FileOrFolderModel)item).DirInfo);
                    }
                }

                if (dirs != null && dirs.Count != 0)
                    this.FolderNames = dirs.ToArray();
                if (files != null && files.Count != 0)
                    this.FileNames = files.ToArray();
            }
            // Setting DialogResult closes a window opened with ShowDialog and returns true to the
            // caller.
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Returns false from ShowDialog and leaves FolderNames and FileNames untouched.
            this.DialogResult = false;
        }

        private void tbtnNa_Unchecked(object sender, RoutedEventArgs e)
        {
            popTree.IsOpen = false;
        }

        /// <summary>
        /// The tbtnNa toggle and the popup stay in step: checking opens the tree popup and
        /// unchecking closes it.
        /// </summary>
        private void tbtnNa_Checked(object sender, RoutedEventArgs e)
        {
            popTree.IsOpen = true;
        }

        private void listbox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The sender is a grid row, and its DataContext is the model for that row.
            GridViewRow gvr = sender as GridViewRow;
            if (gvr != null)
            {
                FileOrFolderModel fm = gvr.DataContext as FileOrFolderModel;
                if (fm != null)
                {
                    // Double-clicking a file accepts the whole current grid selection, not only
                    // the file clicked.
                    if (fm.IsFile)
                    {
                        OKClose();
                    }
                    else
                    {
                        // For a folder, its parent and the folder itself are expanded and the
                        // folder is selected through its model, the same way btnUp_Click selects a
                        // parent, and the selection text is cleared.
                        if (fm.Parent != null)
                            fm.Parent.IsExpander = true;
                        fm.IsExpander = true;
                        fm.IsSelected = true;
                        popTree.IsOpen = true;
                        popTree.IsOpen = false;
                        txtSelected.Text = "";
                    }
                }
            }
        }

        private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same steps as listbox_MouseDoubleClick, for rows shown as ListBoxItems.
            ListBoxItem gvr = sender as ListBoxItem;
            if (gvr != null)
            {
                FileOrFolderModel fm = gvr.DataContext as FileOrFolderModel;
                if (fm != null)
                {
                    if (fm.IsFile)
                    {
                        OKClose();
                    }
                    else
                    {
                        if (fm.Parent != null)
                            fm.Parent.IsExpander = true;
                        fm.IsExpander = true;
                        fm.IsSelected = true;
                        popTree.IsOpen = true;
                        popTree.IsOpen = false;
                        txtSelected.Text = "";
                    }
                }
            }
        }
    }
}
