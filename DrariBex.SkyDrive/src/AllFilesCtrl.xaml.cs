/*
 * Shows a folder's items in either an icon list or a details list, and keeps each item's
 * IsSelected and IsChecked flags in step with mouse, keyboard and checkbox input. Opening,
 * sorting, view switching and context-menu actions are forwarded to the MainViewModel held in
 * DataContext, and many handlers branch on vm.CurrentSelectedText, the label of the active view.
 * Scrolling to the bottom asks the manager singleton for that view to fetch more items. Local
 * files dropped on the list start an upload, while a Ctrl-drag out of the list writes a marker
 * temp file whose counterpart at the drop target is caught by per-drive FileSystemWatchers, and
 * the folder found there becomes the download destination. The drag state (itemDragStart,
 * dragItemTempFileName and the static watchers table) is set up on a Ctrl press and torn down by
 * ClearDragData after the drag or on any left-button release.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DrariBex.Core;
using DrariBex.SkyDrive.Core;
using DrariBex.SkyDrive.View;
using DrariBex.SkyDrive.ViewModel;
using DrariBex.CustomizationReourses;
using DrariBex.Common.Helper;
using SortBy = DrariBex.SkyDrive.Core.SortBy;
using SortForward = DrariBex.SkyDrive.Core.SortForward;

namespace DrariBex.SkyDrive
{
    /// <summary>
    /// AllFilesCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class AllFilesCtrl : UserControl
    {
        /// <summary>
        /// 拖放操作的 Item 文件名前缀
        /// </summary>
        internal const string DRAG_SOURCE_PREFIX = @"__DrariBex__Temp__";

        /// <summary>
        /// 临时目录监视器
        /// </summary>
        private static FileSystemWatcher tempDirectoryWatcher = null;

        /// <summary>
        /// 保存拖动操作的 Item 文件监视器
        /// </summary>
        public static Hashtable watchers = null;

        /// <summary>
        /// Item 拖动开始
        /// </summary>
        private bool itemDragStart = false;

        /// <summary>
        /// 临时创建的,用于保存拖放操作的 Item 文件的临时路径
        /// </summary>
        private string dragItemTempFileName = string.Empty;

        /// <summary>
        /// 滚动条滚动至底部是否刷新
        /// </summary>
        private bool bscrollrefresh = false;

        /// <summary>
        /// Raised after the selection or the check-all box changes; it passes the original sender
        /// and null in place of the event arguments, so subscribers must not read the args.
        /// </summary>
        public event SelectionChangedEventHandler listboxSelectionChanged;

        /// <summary>
        /// Raised by Open with the matching child of the current folder when a folder is opened
        /// from the personal-files views.
        /// </summary>
        public event Action<object> OpenFolderClick;

        /// <summary>
        /// Sets the date column as the initial sort, descending, so the header arrow and the column
        /// Tag match a time-descending list before any click. It then starts watching the temp
        /// directory for the drag marker file, and registers Element_MouseLeftButtonUp with
        /// handledEventsToo set, so the drag cleanup runs even when a child element has already
        /// handled the release.
        /// </summary>
        public AllFilesCtrl()
        {
            InitializeComponent();
            //设置排序的方式
            SetSortMode(SortBy.Time, SortForward.Down);
            // Each constructed control assigns a new watcher to the static tempDirectoryWatcher
            // field.
            CreateTempWatcher();
            //添加在当前控件上的MouseLeftButtonUp冒泡事件处理
            this.AddHandler(UserControl.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.Element_MouseLeftButtonUp), true);
        }

        /// <summary>
        /// Two kinds of drop arrive here. An internal drag carrying the "FileOrFolder" format goes
        /// to the first branch and starts nothing. A shell file drop starts an upload, unless the
        /// first path is this control's own drag marker file; that check is how a Ctrl-drag
        /// released back over the list is ignored.
        /// </summary>
        private void listbox_Drop(object sender, System.Windows.DragEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            // Read before the worker thread starts, so the upload targets the folder that was
            // current at drop time.
            ItemModel parentfolder = vm.OptHeaderVM.CurrentFolder;
            if (e.Data.GetDataPresent("FileOrFolder"))
            {
                object value = e.Data.GetData("FileOrFolder") as ItemModel;
                value.ToString();
            }
            else
            {
                string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                // The marker path is rebuilt the same way listbox_MouseMove builds it: the temp
                // directory (GetTempPath ends with a separator), then DRAG_SOURCE_PREFIX, then
                // "item.tmp".
                if ((files != null) && (files.Length != 0) && (files[0] != string.Format(@"{0}{1}{2}.tmp", Path.GetTempPath(), AllFilesCtrl.DRAG_SOURCE_PREFIX, "item")))
                {
                    // The worker thread only posts the work back to the application's dispatcher.
                    // AddUpLoadTask therefore runs later on the UI thread, after this drop handler
                    // has returned.
                    System.Threading.Thread th = new System.Threading.Thread(delegate()
                    {
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Uploads are accepted only in the personal-files and category views,
                            // or when no view label is set. Drops in the received, shared or
                            // recycle views fall through and do nothing.
                            if (vm.CurrentSelectedText == "全部文件"|| vm.CurrentSelectedText == "我的全部文件" || vm.CurrentSelectedText == null || vm.CurrentSelectedText == "" || vm.CurrentSelectedText == "文档" || vm.CurrentSelectedText == "图片" || vm.CurrentSelectedText == "音乐" || vm.CurrentSelectedText == "视频" || vm.CurrentSelectedText == "其他")
                                {
                                    string parentfolder_Name = "全部文件";
                                    string parentfolder_ID = "document";
                                    // Only in "全部文件" does the upload go into the folder being
                                    // browsed. For example, inside a folder with Id "a1" and Name
                                    // "Docs" the task gets ("a1", "Docs"); at a root folder whose
                                    // Id is null, the id becomes "document" but the folder's own
                                    // Name is kept.
                                    if (vm.CurrentSelectedText == "全部文件")
                                    {
                                        parentfolder_ID = parentfolder.Id;
                                        parentfolder_Name = parentfolder.Name;
                                        if (parentfolder.Id == null)
                                        {
                                            parentfolder_ID = "document";
                                        }
                                    }
                                    else
                                    {
                                        // Category views, "我的全部文件" and an unset label upload to
                                        // the root, named "全部文件" with id "document".
                                        parentfolder_Name = "全部文件";
                                        parentfolder_ID = "document";
                                    }
                                    // Every dropped path goes into this one upload task on the
                                    // view model's transfer list.
                                    vm.TransList.AddUpLoadTask(parentfolder_ID, parentfolder_Name, null, files.ToList(), null);
                                }
                        }));
                    });
                    th.Start();
                }
            }
        }

        /// <summary>
        /// Mirrors the ListBox selection into ItemModel.IsSelected and refreshes the selected-count
        /// display. Subscribers are notified at the end even when the selection has become empty.
        /// </summary>
        private void listbox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            // The count is refreshed only while something is selected; when the whole selection is
            // cleared, GetSelectedCount is not called here.
            if ((listbox.SelectedItems != null) && listbox.SelectedItems.Count != 0)
            {
                if ((listbox.SelectedItems.Count == 1))
                {
                    if (vm != null)
                    {
                        vm.DspVM.GetSelectedCount(vm.ViewType);
                    }
                }
                else
                {
                    if (vm != null)
                    {
                        vm.DspVM.GetSelectedCount(vm.ViewType);
                    }
                }
                // With a single selected item only the added item is flagged, and removed items
                // keep their IsSelected value. With several selected items, each added item is set
                // true and each removed item is reset to false.
                if ((e.AddedItems != null) && (e.AddedItems.Count != 0))
                {
                    //只选中1项
                    if (listbox.SelectedItems.Count == 1)
                    {

                        ItemModel item = e.AddedItems[0] as ItemModel;
                        if (item != null)
                        {
                            item.IsSelected = true;
                        }
                    }
                    else
                    {
                        foreach (var i in e.AddedItems)
                        {
                            ItemModel item = i as ItemModel;
                            if (item != null)
                            {
                                item.IsSelected = true;
                            }
                        }
                        if ((e.RemovedItems != null) && (e.RemovedItems.Count != 0))
                        {
                            foreach (var i in e.RemovedItems)
                            {
                                ItemModel item = i as ItemModel;
                                if (item != null)
                                {
                                    item.IsSelected = false;
                                }
                            }
                        }
                    }
                }
            }
            if (listboxSelectionChanged != null)
            {
                listboxSelectionChanged(sender, null);
            }
        }

        /// <summary>
        /// 鼠标滚轮滚动时刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listbox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // This is a preview event, so the offset Scroll reads is the one from before the wheel
            // moves the list.
            Scroll();
        }

        /// <summary>
        /// 滚动条滚动时刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listbox_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            // The scrollbar runs the same bottom-of-list check as the wheel.
            Scroll();
        }

        /// <summary>
        /// 获取子控件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            T grandChild = null;

            // Depth-first, pre-order walk: each child is tested before its own descendants, so a
            // match deep in an earlier branch wins over a later sibling. Returns null when nothing
            // matches, including for an element with no children.
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                // A null or empty name matches any element of type T. The non-short-circuit |
                // evaluates both sides, and either one is enough for a match.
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

        /// <summary>
        /// Paging on scroll. The first scroll or wheel event seen while the viewer is at the bottom
        /// only arms bscrollrefresh. Each further event while still at the bottom requests more
        /// items for the active view, because the flag is not cleared after a request. Any position
        /// above the bottom disarms it. For example, reaching the end and then turning the wheel
        /// twice gives one request, on the second turn.
        /// </summary>
        private void Scroll()
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm != null)
            {
                ScrollViewer sv = null;

                // Takes the ScrollViewer of whichever list is showing; the details list is used
                // when it is visible.
                if (listbox_details.Visibility == System.Windows.Visibility.Visible)
                {
                    sv = GetChildObject<ScrollViewer>(listbox_details, null);
                }
                else
                {
                    sv = GetChildObject<ScrollViewer>(listbox, null);
                }

                if (sv != null)
                {
                    // The bottom is detected by exact equality of VerticalOffset and
                    // ScrollableHeight. When the content doesn't overflow both values are 0, so a
                    // list that fits the view counts as being at the bottom.
                    if (sv.VerticalOffset == sv.ScrollableHeight)
                    {
                        if (bscrollrefresh)
                        {
                            // Each branch maps the view label to the manager that fetches that
                            // view's items with the current sort. The received and shared views
                            // differ by whether vm.OtherUserId limits the request to one other
                            // user. Only the general received view passes the header's filter
                            // type.
                            if (vm.CurrentSelectedText == "我收到的文件")
                            {
                                MyRecvFileManager.Mnger.GetMyReceiveFiles(vm.SortType, vm.SortFor, null,  vm.OptHeaderVM.CuttentFilterType);
                                return;
                            }
                            else if (vm.CurrentSelectedText == "对方分享给我的文件")
                            {
                                MyRecvFileManager.Mnger.GetMyReceiveFiles(vm.SortType, vm.SortFor, vm.OtherUserId, null);
                                return;
                            }
                            else if (vm.CurrentSelectedText == "我分享的文件")
                            {
                                MyShareFileManager.Mnger.GetMyShareFiles(vm.SortType, vm.SortFor, null);
                                return;
                            }
                            else if (vm.CurrentSelectedText == "我分享给对方的文件")
                            {
                                MyShareFileManager.Mnger.GetMyShareFiles(vm.SortType, vm.SortFor, vm.OtherUserId);
                                return;
                            }
                            else if (vm.CurrentSelectedText == "全部文件" || vm.CurrentSelectedText == "我的全部文件" || vm.CurrentSelectedText == "文档" || vm.CurrentSelectedText == "图片" || vm.CurrentSelectedText == "音乐" || vm.CurrentSelectedText == "视频" || vm.CurrentSelectedText == "其他" || string.IsNullOrWhiteSpace(vm.CurrentSelectedText))
                            {
                                // In the personal and category views an active search text takes
                                // priority, so paging continues the search results rather than the
                                // folder or category listing.
                                if (!string.IsNullOrWhiteSpace(vm.OptHeaderVM.SearchText))
                                {
                                    MyDocumentSearchManager.Mnger.GetMyDocumentFiles(vm.OptHeaderVM.SearchText , vm.SortType, vm.SortFor);
                                    return;
                                } 
                                else
                                {
                                    if (vm.CurrentSelectedText == "全部文件" || vm.CurrentSelectedText == "我的全部文件" || string.IsNullOrWhiteSpace(vm.CurrentSelectedText))
                                    {
                                        ItemModel currentfolder = vm.OptHeaderVM.CurrentFolder;
                                        // With no current folder nothing is requested and the flag
                                        // stays armed.
                                        if (currentfolder != null)
                                        {
                                            MyDocumentManager.Mnger.GetMyDocumentFiles(currentfolder.Id, vm.SortType, vm.SortFor);
                                            return;
                                        }
                                    }
                                    else if (vm.CurrentSelectedText == "文档")
                                    {
                                        // Category views page through MyFilesForTypeManager with a
                                        // fixed type key for each label.
                                        MyFilesForTypeManager.Mnger.GetMyFilesForType(vm.SortType, vm.SortFor, "office");
                                        return;
                                    }
                                    else if (vm.CurrentSelectedText == "图片")
                                    {
                                        MyFilesForTypeManager.Mnger.GetMyFilesForType(vm.SortType, vm.SortFor, "photo");
                                        return;
                                    }
                                    else if (vm.CurrentSelectedText == "音乐")
                                    {
                                        MyFilesForTypeManager.Mnger.GetMyFilesForType(vm.SortType, vm.SortFor, "audio");
                                        return;
                                    }
                                    else if (vm.CurrentSelectedText == "视频")
                                    {
                                        MyFilesForTypeManager.Mnger.GetMyFilesForType(vm.SortType, vm.SortFor, "video");
                                        return;
                                    }
                                    else if (vm.CurrentSelectedText == "其他")
                                    {
                                        MyFilesForTypeManager.Mnger.GetMyFilesForType(vm.SortType, vm.SortFor, "other");
                                        return;
                                    }
                                }
                            }
                            else if (vm.CurrentSelectedText == "回收站")
                            {
                                RecycleManager.Mnger.GetRecycleFiles(vm.SortType, vm.SortFor);
                                return;
                            }
                        }
                        else
                        {
                            // First arrival at the bottom only arms the flag, so one more scroll
                            // event is needed before a request is made.
                            bscrollrefresh = true;
                            return;
                        }
                    }
                    else if (sv.VerticalOffset < sv.ScrollableHeight)
                    {
                        // Leaving the bottom disarms the flag, so the next request needs a fresh
                        // arrival at the bottom followed by another event.
                        bscrollrefresh = false;
                    }
                }
            }
        }



        /// <summary>
        /// Starts the outgoing Ctrl-drag only after listbox_PreviewMouseLeftButtonDown has set
        /// itemDragStart, and only while the left button and left Ctrl are both held and items are
        /// selected.
        /// </summary>
        private void listbox_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed && Keyboard.IsKeyDown(Key.LeftCtrl) && this.itemDragStart && (this.listbox.SelectedItems != null) && (this.listbox.SelectedItems.Count > 0))
            {
                // This is the same path that listbox_Drop compares against, and it matches
                // CreateTempWatcher's filter. Writing the file here fires
                // TempDirectoryWatcherCreated, which sets up the per-drive watchers before the
                // drop can happen.
                this.dragItemTempFileName = string.Format(@"{0}{1}{2}.tmp", Path.GetTempPath(), AllFilesCtrl.DRAG_SOURCE_PREFIX, "item");
                //Start
                try
                {
                    CreateDragItemTempFile(this.dragItemTempFileName);
                    string[] data = new string[] { this.dragItemTempFileName };
                    DataObject dragData = new DataObject(DataFormats.FileDrop, data);
                    // The drag data carries only the marker path, not the selected items. A drop
                    // into a folder is expected to create a file with the marker's name there, and
                    // FileWatcherCreated turns that into a download destination. DoDragDrop blocks
                    // until the drop ends, then ClearDragData removes the marker and the drive
                    // watchers. If an exception is thrown, the catch logs it and ClearDragData is
                    // skipped.
                    DragDrop.DoDragDrop(this.listbox, dragData, System.Windows.DragDropEffects.Move);
                    //Clear Data
                    ClearDragData();
                }
                catch (Exception ex)
                {
                    DrariBex_Core_Log.WriteLog(ex);
                }
            }
        }

        /// <summary>
        /// Runs before the ListBox handles the press. Double-clicks return at once so that
        /// Grid_MouseLeftButtonDown can open the item. Left Ctrl arms a drag, Shift selects a
        /// range, and a plain click resets the selection flags.
        /// </summary>
        private void listbox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (e.ClickCount > 1) return;
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                // Any old marker file and drive watchers are removed before a new drag can be
                // armed.
                ClearDragData();
                if ((e.LeftButton == MouseButtonState.Pressed) && (this.listbox.IsVisible) && (listbox.SelectedItems != null) && (listbox.SelectedItems.Count > 0))
                {
                    itemDragStart = true;
                    // Marking the press handled keeps the ListBox from changing its selection, so
                    // the current selection survives to become the drag source.
                    e.Handled = true;
                }
            }
            else
            {
                object current_item = listbox.SelectedItem;
                bool is_item_checked = false;
                ItemModel item_model = null;
                // Finds the ListBoxItem under the pointer. A click on empty space finds none, so
                // item_model stays null.
                ListBoxItem clicked_item = VisualUpwardSearch<ListBoxItem>(e.OriginalSource as DependencyObject) as ListBoxItem;
                item_model = clicked_item != null ? clicked_item.DataContext as ItemModel : null;

                // Shift-click range selection. The ListBox's current SelectedItem is the anchor,
                // and the range is applied to FileOrFolders by index, which relies on
                // listbox.Items and FileOrFolders being in the same order.
                if ((e.ClickCount == 1) && Keyboard.IsKeyDown(Key.LeftShift) && current_item != null && item_model != null && current_item != item_model)
                {
                    int start_index = -1;
                    int end_index = -1;
                    start_index = listbox.Items.IndexOf(current_item);
                    end_index = listbox.Items.IndexOf(item_model);
                    // For example, an anchor at index 5 and a click at index 2 swap to 2..5, so
                    // items 2, 3, 4 and 5 are selected and all others are cleared.
                    if (start_index > end_index)
                    {
                        int temp = start_index;
                        start_index = end_index;
                        end_index = temp;
                    }
                    for (int i = 0; i < vm.DspVM.FileOrFolders.Count; i++)
                    {
                        if (i < start_index || i > end_index)
                        {
                            vm.DspVM.FileOrFolders[i].IsSelected = false;
                        }
                        else
                        {
                            vm.DspVM.FileOrFolders[i].IsSelected = true;
                        }
                    }
                    if (this.listbox.IsVisible)
                    {
                        // The press is marked handled only while the icon list is visible, so
                        // there the ListBox's own click selection doesn't override the range.
                        e.Handled = true;
                    }
                }
                else
                {
                    // A plain click on an item clears every IsSelected flag. The event is left
                    // unhandled, so the ListBox then applies its own selection for the clicked
                    // item.
                    if (item_model != null)
                    {
                        is_item_checked = true;
                        foreach (ItemModel it in vm.DspVM.FileOrFolders)
                        {
                            it.IsSelected = false;
                        }
                    }
                    else
                    {
                        is_item_checked = false;
                    }

                    // Assigning FileOrFolders to itself runs its setter again with the same
                    // collection.
                    vm.DspVM.FileOrFolders = vm.DspVM.FileOrFolders;
                    // The count is refreshed here only for clicks on empty space; for clicks on an
                    // item it is left to listbox_SelectionChanged.
                    if (is_item_checked == false && vm != null)
                    {
                        //更新选中的item上方的选中数量显示
                        vm.DspVM.GetSelectedCount(vm.ViewType);
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the visual parents from source until it reaches an element whose exact runtime
        /// type is T; subclasses of T don't match. Returns null when it passes the root or when
        /// source is null, for example when OriginalSource is not a DependencyObject.
        /// </summary>
        private static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);

            return source;
        }

        /// <summary>
        /// A release with left Ctrl held toggles IsSelected on the item under the pointer. This is
        /// the Ctrl-click selection, since the matching press may have been handled before the
        /// ListBox saw it.
        /// </summary>
        private void listbox_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                DependencyObject dep = VisualUpwardSearch<ListBoxItem>(e.OriginalSource as DependencyObject);
                if (dep is ListBoxItem)
                {
                    ItemModel item = (dep as ListBoxItem).DataContext as ItemModel;
                    item.IsSelected = !item.IsSelected;
                }
            }

        }

        /// <summary>
        /// Calls IsExistSelOrCheckedItems with false before the menu is shown; its return value is
        /// not used here.
        /// </summary>
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm != null)
            {
                vm.DspVM.IsExistSelOrCheckedItems(vm.ViewType , false);
            }
        }

        /// <summary>
        /// A double-click on an item's grid opens it, and single clicks pass through. The preview
        /// press handler returns early for ClickCount &gt; 1 without handling it, so the second
        /// click reaches this handler.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                Open(e);
            }
        }

        private void Grid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Acts on the first selected item only, and does nothing when there is no selection or no
        /// view model. The event args are optional so that the context menu's Open can reuse this
        /// method; when they are given, they are marked handled only if something is selected.
        /// </summary>
        private void Open(MouseButtonEventArgs e = null)
        {
            ItemModel selectitem = null;
            if (listbox.SelectedItems != null && listbox.SelectedItems.Count != 0)
            {
                selectitem = listbox.SelectedItems[0] as ItemModel;
                if (e != null)
                {
                e.Handled = true;
                }
            }
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm != null && selectitem != null)
            {
                // Personal-files views, where a null or empty label also counts: folders navigate
                // and files are opened or downloaded.
                if (vm.CurrentSelectedText == "全部文件" || vm.CurrentSelectedText == "我的全部文件" || vm.CurrentSelectedText == null || vm.CurrentSelectedText=="")
                {
                    if (selectitem.FileOrFolderType == FileOrFolderType.Folder)
                    {
                        if (vm.OptHeaderVM.CurrentFolder != null && vm.OptHeaderVM.CurrentFolder.Children != null)
                        {
                            // The event carries the instance from CurrentFolder.Children that has
                            // the same Id, not the list item, so subscribers get that folder node.
                            // If no child has that Id, nothing is raised.
                            var childitems = vm.OptHeaderVM.CurrentFolder.Children.Where(item => item.Id == selectitem.Id);
                            if (childitems != null && childitems.Count() != 0)
                            {
                            if(OpenFolderClick!=null)
                                {
                                    OpenFolderClick(childitems.ElementAt(0));
                                }
                            }
                        }
                    }
                    else
                    {
                        // In this server context, files are handed to DownLoadCMD, which opens the
                        // download dialog, instead of being opened.
                        if (SettingsFactory.CurrentSettings.SkyDrivePTContext == "/lexueserver")
                        {
                            //该服务端环境下打开下载文件的选择对话框
                            (this.DataContext as MainViewModel).DownLoadCMD.Execute(null);
                        }
                        else
                        {
                            vm.OpenFile(selectitem);
                        }
                    }
                }
                else
                {
                    // Other views: under this server context everything is downloaded. Otherwise
                    // folders are downloaded, and files are opened only when
                    // FileTypeUrlHelper.CanTransform accepts the name, falling back to a download.
                    if (SettingsFactory.CurrentSettings.SkyDrivePTContext == "/lexueserver")
                    {
                        //该服务端环境下打开下载文件的选择对话框
                        (this.DataContext as MainViewModel).DownLoadCMD.Execute(null);
                    }
                    else
                    {
                        if (selectitem.FileOrFolderType == FileOrFolderType.Folder)
                        {
                            (this.DataContext as MainViewModel).DownLoadCMD.Execute(null);
                        }
                        else
                        {
                            if (FileTypeUrlHelper.CanTransform(selectitem.Name))
                            {
                                vm.OpenFile(selectitem);
                            }
                            else
                            {
                                (this.DataContext as MainViewModel).DownLoadCMD.Execute(null);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The check-all box sets IsChecked, not IsSelected, on every item. A box that is unchecked
        /// or indeterminate (IsChecked is not true) clears all the checks. Afterwards the count is
        /// refreshed and listboxSelectionChanged is raised with the checkbox as sender.
        /// </summary>
        private void chkAll_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            CheckBox chk = sender as CheckBox;
            if (vm != null && chk != null)
            {
                if (vm.DspVM.FileOrFolders != null)
                {
                    if (chk.IsChecked == true)
                    {
                        foreach (ItemModel i in vm.DspVM.FileOrFolders)
                        {
                            i.IsChecked = true;
                        }
                    }
                    else
                    {
                        foreach (ItemModel i in vm.DspVM.FileOrFolders)
                        {
                            i.IsChecked = false;
                        }
                    }
                }
            }
            //更新选中的item上方的选中数量显示
            if (vm != null)
            {
                vm.DspVM.GetSelectedCount(vm.ViewType);
            }

            if (listboxSelectionChanged != null)
            {
                listboxSelectionChanged(sender, null);
            }
        }

        #region 公开方法
        /// <summary>
        /// 控制大小View和列表View的显示与隐藏
        /// </summary>
        /// <param name="isDetails"></param>
        public void SetGridViewOrListBoxVisible(bool isDetails)
        {
            // Details mode picks the row template from the view label, then shows listbox_details
            // with its header. Icon mode shows listbox and hides both of those. Either way, the
            // view model's UpdateFileForders runs afterwards.
            if (isDetails)
            {
                MainViewModel vm = this.DataContext as MainViewModel;
                if (vm != null)
                {
                    // Received views show the sender column, shared views show the share-info
                    // column, and all other views show neither.
                    if (vm.CurrentSelectedText == "我收到的文件" || vm.CurrentSelectedText == "对方分享给我的文件")
                    {
                        this.SetTemplate(DirectoryTemplateType.RecvFile);
                    }
                    else if (vm.CurrentSelectedText == "我分享的文件" || vm.CurrentSelectedText == "我分享给对方的文件")
                    {
                        this.SetTemplate(DirectoryTemplateType.SendFile);
                    }
                    else
                    {
                        this.SetTemplate(DirectoryTemplateType.NormalFile);
                    }
                }
                listbox.Visibility = System.Windows.Visibility.Collapsed;
                listbox_details.Visibility = System.Windows.Visibility.Visible;
                this.grdDetailsHeader.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                listbox.Visibility = System.Windows.Visibility.Visible;
                listbox_details.Visibility = System.Windows.Visibility.Collapsed;
                this.grdDetailsHeader.Visibility = System.Windows.Visibility.Collapsed;
            }

            var vm1 = this.DataContext as MainViewModel;
            if (vm1 != null)
            {
                vm1.DspVM.UpdateFileForders();
            }
        }

        /// <summary>
        /// 设置checkbox的选中状态
        /// </summary>
        /// <param name="ischecked"></param>
        public void SetCheckAllMode(bool ischecked)
        {
            this.chkAll.IsChecked = ischecked;
        }

        /// <summary>
        /// 获取第一个选中的Item
        /// </summary>
        /// <returns></returns>
        public object GetSelectedItem()
        {
            if (listbox.SelectedItems != null && listbox.SelectedItems.Count != 0)
            {
                object item0 = listbox.SelectedItems[0];
            }
            // SelectedItem is the first item of the selection, or null when nothing is selected.
            return listbox.SelectedItem;
        }

        /// <summary>
        /// 设置模版
        /// </summary>
        /// <param name="type"></param>
        public void SetTemplate(DirectoryTemplateType type)
        {
            // Each template has a matching header layout, so the share-user and share-info header
            // columns are toggled together with the details list's ItemTemplate. FindResource
            // throws if a resource key can't be found.
            if (type == DirectoryTemplateType.SendFile)
            {
                //发送文件显示分享信息
                bdColumnShareUserName.Visibility = Visibility.Collapsed;
                bdColumnShareInfo.Visibility = Visibility.Visible;
                this.listbox_details.ItemTemplate = this.FindResource("dtDetails_send") as DataTemplate;
            }
            else if (type == DirectoryTemplateType.RecvFile)
            {
                //接收文件显示发送者，不显示分享信息
                bdColumnShareUserName.Visibility = Visibility.Visible;
                bdColumnShareInfo.Visibility = Visibility.Collapsed;
                this.listbox_details.ItemTemplate = this.FindResource("dtDetails_recv") as DataTemplate;
            }
            else
            {
                //正常情况不显示发送者
                bdColumnShareUserName.Visibility = Visibility.Collapsed;
                bdColumnShareInfo.Visibility = Visibility.Collapsed;
                this.listbox_details.ItemTemplate = this.FindResource("dtDetails_normal") as DataTemplate;
            }
        }

        #endregion

        #region 列头单击
        private void bdColumnName_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover highlight for the sortable column headers; MouseLeave puts back a second fixed
            // brush.
            var bd = sender as Border;
            if (bd != null)
            {
                var bc = new BrushConverter();
                bd.Background = bc.ConvertFrom("#77C1DAFF") as Brush;
            }
        }

        private void bdColumnName_MouseLeave(object sender, MouseEventArgs e)
        {
            var bd = sender as Border;
            if (bd != null)
            {
                var bc = new BrushConverter();
                bd.Background = bc.ConvertFrom("#01000000") as Brush;
            }
        }

        /// <summary>
        /// Raised by a header click or a sort-menu choice with the new column and direction. This
        /// control only updates the header arrows and leaves the sorting itself to subscribers.
        /// </summary>
        public event Action<SortBy, SortForward> SortChanged;
        /// <summary>
        /// The header's Tag holds its last direction: "down" switches to up, and anything else,
        /// including a Tag that was never set, switches to down. For example, after the
        /// constructor's SetSortMode(Time, Down) the date header's Tag is "down", so its first
        /// click sorts up, while a first click on the name header sorts down.
        /// </summary>
        private void bdColumnName_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Border bd = sender as Border;
            if (bd != null)
            {
                // A header whose name matches none of the branches below keeps SortBy.Time.
                SortBy sortby = SortBy.Time;
                SortForward sortfor = SortForward.Down;
                string strbitmappath = null;
                if (bd.Tag == "down")
                {
                    strbitmappath = "/DrariBex.Common;component/CustomResources/Arrow/upArrow_1.png";
                    bd.Tag = "up";
                    sortfor = SortForward.Up;
                }
                else
                {
                    strbitmappath = "/DrariBex.Common;component/CustomResources/Arrow/bottomArrow_1.png";
                    bd.Tag = "down";
                    sortfor = SortForward.Down;
                }
                BitmapImage src = new BitmapImage();
                src.BeginInit();
                src.UriSource = new Uri(strbitmappath, UriKind.RelativeOrAbsolute);
                src.EndInit();
                // All five arrows are hidden first, so only the clicked column shows one.
                imgSortName.Visibility = Visibility.Collapsed;
                imgSortDate.Visibility = Visibility.Collapsed;
                imgSortSize.Visibility = Visibility.Collapsed;
                imgSortType.Visibility = Visibility.Collapsed;
                imgSortShareUserName.Visibility = Visibility.Collapsed;
                if (bd.Name == "bdColumnName")
                {
                    imgSortName.Visibility = Visibility.Visible;
                    imgSortName.Source = src;
                    sortby = SortBy.Name;
                }
                else if (bd.Name == "bdColumnDate")
                {
                    imgSortDate.Visibility = Visibility.Visible;
                    imgSortDate.Source = src;
                    sortby = SortBy.Time;
                }
                else if (bd.Name == "bdColumnType")
                {
                    imgSortType.Visibility = Visibility.Visible;
                    imgSortType.Source = src;
                    sortby = SortBy.Type;
                }
                else if (bd.Name == "bdColumnSize")
                {
                    imgSortSize.Visibility = Visibility.Visible;
                    imgSortSize.Source = src;
                    sortby = SortBy.Size;
                }
                else if (bd.Name == "bdColumnShareUserName")
                {
                    imgSortShareUserName.Visibility = Visibility.Visible;
                    imgSortShareUserName.Source = src;
                    sortby = SortBy.ShareUser;
                }
                if (SortChanged != null)
                {
                    SortChanged(sortby, sortfor);
                }
            }
        }

        /// <summary>
        /// Shows only the chosen column's arrow and writes "up" or "down" into that column's Tag,
        /// so the next header click continues from this direction. It raises no event, and other
        /// columns' Tags are left as they were.
        /// </summary>
        public void SetSortMode(SortBy sortby, SortForward sortfor)
        {
            string strbitmappath = "";
            if (sortfor == SortForward.Up)
            {
                strbitmappath = "/DrariBex.Common;component/CustomResources/Arrow/upArrow_1.png";
            }
            else
            {
                strbitmappath = "/DrariBex.Common;component/CustomResources/Arrow/bottomArrow_1.png";
            }
            BitmapImage src = new BitmapImage();
            src.BeginInit();
            src.UriSource = new Uri(strbitmappath, UriKind.RelativeOrAbsolute);
            src.EndInit();
            if (sortby == SortBy.Name)
            {
                imgSortName.Visibility = Visibility.Visible;
                imgSortDate.Visibility = Visibility.Collapsed;
                imgSortType.Visibility = Visibility.Collapsed;
                imgSortSize.Visibility = Visibility.Collapsed;
                imgSortShareUserName.Visibility = Visibility.Collapsed;
                imgSortName.Source = src;
                bdColumnName.Tag = sortfor == SortForward.Up ? "up" : "down";
            }
            else if (sortby == SortBy.Time)
            {
                imgSortName.Visibility = Visibility.Collapsed;
                imgSortDate.Visibility = Visibility.Visible;
                imgSortType.Visibility = Visibility.Collapsed;
                imgSortSize.Visibility = Visibility.Collapsed;
                imgSortShareUserName.Visibility = Visibility.Collapsed;
                imgSortDate.Source = src;
                bdColumnDate.Tag = sortfor == SortForward.Up ? "up" : "down";
            }
            else if (sortby == SortBy.Type)
            {
                imgSortName.Visibility = Visibility.Collapsed;
                imgSortDate.Visibility = Visibility.Collapsed;
                imgSortType.Visibility = Visibility.Visible;
                imgSortSize.Visibility = Visibility.Collapsed;
                imgSortShareUserName.Visibility = Visibility.Collapsed;
                imgSortType.Source = src;
                bdColumnType.Tag = sortfor == SortForward.Up ? "up" : "down";
            }
            else if (sortby == SortBy.Size)
            {
                imgSortName.Visibility = Visibility.Collapsed;
                imgSortDate.Visibility = Visibility.Collapsed;
                imgSortType.Visibility = Visibility.Collapsed;
                imgSortSize.Visibility = Visibility.Visible;
                imgSortShareUserName.Visibility = Visibility.Collapsed;
                imgSortSize.Source = src;
                bdColumnSize.Tag = sortfor == SortForward.Up ? "up" : "down";
            }
            else if (sortby == SortBy.ShareUser)
            {
                imgSortName.Visibility = Visibility.Collapsed;
                imgSortDate.Visibility = Visibility.Collapsed;
                imgSortType.Visibility = Visibility.Collapsed;
                imgSortSize.Visibility = Visibility.Collapsed;
                imgSortShareUserName.Visibility = Visibility.Visible;
                imgSortShareUserName.Source = src;
                bdColumnShareUserName.Tag = sortfor == SortForward.Up ? "up" : "down";
            }

        }

        #endregion

        /// <summary>
        /// 菜单项禁用时隐藏,启用时显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Disabled menu items are collapsed rather than greyed out, so the IsEnabled values
            // set in menuOpen_Loaded decide which items appear at all.
            MenuItem mi = sender as MenuItem;
            if (mi != null)
            {
                if (mi.IsEnabled)
                {
                    mi.Visibility = Visibility.Visible;
                }
                else
                {
                    mi.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 更新视图切换或排序方式切换后的视图切换菜单和排序方式切换菜单的checked状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Relies on a fixed order of child items, the same one MenuItem_Click uses. Under
            // "视图", index 0 is "大视图" and index 1 is the details view. Under "排序方式", indexes 0 to 3
            // are name, size, time and share user.
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm == null)
            {
                return;
            }
            MenuItem mi = sender as MenuItem;
            if (mi.Header.ToString() == "视图")
            {
                if (mi.Items != null && mi.Items.Count > 0)
                {
                    if (vm.ViewType == ViewType.Details)
                    {
                        (mi.Items[1] as MenuItem).IsChecked = true;
                        (mi.Items[0] as MenuItem).IsChecked = false;
                    }
                    else
                    {
                        (mi.Items[1] as MenuItem).IsChecked = false;
                        (mi.Items[0] as MenuItem).IsChecked = true;
                    }
                }
            }
            else if (mi.Header.ToString() == "排序方式")
            {
                if (mi.Items != null && mi.Items.Count > 0)
                {
                    (mi.Items[0] as MenuItem).IsChecked = false;
                    (mi.Items[1] as MenuItem).IsChecked = false;
                    (mi.Items[2] as MenuItem).IsChecked = false;
                    (mi.Items[3] as MenuItem).IsChecked = false;

                    // A sort type with no entry in this menu leaves index at 0.
                    int index = 0;

                    if (vm.SortType == SortBy.Name)
                    {
                        index = 0;
                    }
                    else if (vm.SortType == SortBy.Size)
                    {
                        index = 1;
                    }
                    else if (vm.SortType == SortBy.Time)
                    {
                        index = 2;
                    }
                    else if (vm.SortType == SortBy.ShareUser)
                    {
                        index = 3;
                    }

                    (mi.Items[index] as MenuItem).IsChecked = true;
                    // The active item's Tag records the current direction. MenuItem_Click reads it
                    // to flip the direction when that same item is chosen again.
                    if (vm.SortFor == SortForward.Down)
                    {
                        (mi.Items[index] as MenuItem).Tag = "down";
                    }
                    else
                    {
                        (mi.Items[index] as MenuItem).Tag = "up";
                    }

                }
            }
        }

        /// <summary>
        /// 视图切换和排序方式切换的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public event Action ViewTypeChanged;
        /// <summary>
        /// Tells the two submenus apart by the header of mi.Parent, so it serves items placed
        /// directly inside those submenus.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm == null)
            {
                return;
            }
            MenuItem mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }
            MenuItem parentMenuItem = mi.Parent as MenuItem;

            if (parentMenuItem.Header.ToString() == "视图")
            {
                (parentMenuItem.Items[1] as MenuItem).IsChecked = false;
                (parentMenuItem.Items[0] as MenuItem).IsChecked = false;
                // Any item other than "大视图" selects the details view.
                if (mi.Header.ToString() == "大视图")
                {
                    vm.ViewType = ViewType.Medium;
                    (parentMenuItem.Items[0] as MenuItem).IsChecked = true;
                    this.SetGridViewOrListBoxVisible(false);
                }
                else
                {
                    vm.ViewType = ViewType.Details;
                    (parentMenuItem.Items[1] as MenuItem).IsChecked = true;
                    this.SetGridViewOrListBoxVisible(true);
                }

                if (ViewTypeChanged != null)
                {
                    ViewTypeChanged();
                }
            }
            else if (parentMenuItem.Header.ToString() == "排序方式")
            {
                (parentMenuItem.Items[0] as MenuItem).IsChecked = false;
                (parentMenuItem.Items[1] as MenuItem).IsChecked = false;
                (parentMenuItem.Items[2] as MenuItem).IsChecked = false;
                (parentMenuItem.Items[3] as MenuItem).IsChecked = false;
                // The direction flips only when the chosen sort is already active. For example,
                // while sorting by size with Tag "down", choosing "大小" again gives Up, whereas
                // switching from size to "名称" keeps the current direction.
                var advfor = vm.SortFor;
                var advby = vm.SortType;
                if (mi.Header.ToString() == "名称")
                {
                    if (advby == SortBy.Name)
                    {
                        vm.SortFor = mi.Tag.ToString() == "down" ? SortForward.Up : SortForward.Down;
                    }
                    vm.SortType = SortBy.Name;
                    (parentMenuItem.Items[0] as MenuItem).IsChecked = true;
                }
                else if (mi.Header.ToString() == "大小")
                {
                    if (advby == SortBy.Size)
                    {
                        vm.SortFor = mi.Tag.ToString() == "down" ? SortForward.Up : SortForward.Down;
                    }
                    vm.SortType = SortBy.Size;
                    (parentMenuItem.Items[1] as MenuItem).IsChecked = true;
                }
                else if (mi.Header.ToString() == "时间")
                {
                    if (advby == SortBy.Time)
                    {
                        vm.SortFor = mi.Tag.ToString() == "down" ? SortForward.Up : SortForward.Down;
                    }
                    vm.SortType = SortBy.Time;
                    (parentMenuItem.Items[2] as MenuItem).IsChecked = true;
                }
                else if (mi.Header.ToString() == "分享人")
                {
                    if (advby == SortBy.ShareUser)
                    {
                        vm.SortFor = mi.Tag.ToString() == "down" ? SortForward.Up : SortForward.Down;
                    }
                    vm.SortType = SortBy.ShareUser;
                    (parentMenuItem.Items[3] as MenuItem).IsChecked = true;
                }
                // Brings the header arrows in line with the menu choice, then notifies SortChanged
                // subscribers.
                this.SetSortMode(vm.SortType, vm.SortFor);
                if (SortChanged != null)
                {
                    SortChanged(vm.SortType, vm.SortFor);
                }
            }

        }

        #region contextmemnu
        /// <summary>
        /// The context-menu commands forward to the view model, which acts on whatever it treats as
        /// selected or checked. Each one does nothing without a MainViewModel.
        /// </summary>
        private void menuDownload_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm != null)
            {
                vm.DownLoadCMD.Execute(null);
            }
        }

        private void menuDelete_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm != null)
            {
                vm.DeleteCMD.Execute(null);
            }
        }

        private void menuPaste_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm != null)
            {
                vm.PasteTo();
            }
        }

        private void menuRename_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm != null)
            {
                vm.ReName();
            }
        }

        private void menuShare_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm != null)
            {
                vm.ShareCMD.Execute(null);
            }
        }

        private void menuCancelShare_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm != null)
            {
                vm.CancelShareCMD.Execute(null);
            }
        }

        private void menuMoveTo_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm != null)
            {
                vm.MoveTo();
            }
        }

        /// <summary>
        /// Same path as a double-click, but with no event args to mark handled.
        /// </summary>
        private void menuOpen_Click(object sender, RoutedEventArgs e)
        {
            Open();
        }

        /// <summary>
        /// The item comes from the menu item's own DataContext rather than from the list selection.
        /// The Recever dialog is shown modally over the main window.
        /// </summary>
        private void menuRecever_Click(object sender, RoutedEventArgs e)
        {
            ItemModel currentitem = (sender as MenuItem).DataContext as ItemModel;
            if (this.DataContext is MainViewModel && currentitem != null)
            {
                var recvers = new DrariBex.SkyDrive.View.Recever();
                recvers.Owner = Application.Current.MainWindow;
                recvers.InitData(currentitem);
                recvers.ShowDialog();
            }
        }

        private void menuCut_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm != null)
            {
                vm.CutFrom();
            }
        }

        private void menuCopy_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            if (vm != null)
            {
                vm.CopyFrom();
            }
        }

        /// <summary>
        /// Enables or disables each context-menu item by its header whenever it loads, combining
        /// the selected count with the active view label; MenuItem_IsEnabledChanged then hides the
        /// disabled ones. Headers not listed below keep their current state.
        /// </summary>
        private void menuOpen_Loaded(object sender, RoutedEventArgs e)
        {
            MainViewModel vm = this.DataContext as MainViewModel;
            MenuItem mi = sender as MenuItem;
            if (mi.Header.ToString() == "打开")
            {
                // Open needs exactly one selected item: a folder, only in "全部文件", or a file whose
                // name CanTransform accepts, except under that server context. Every other case
                // falls through to disabled.
                if (vm.DspVM.GetSelectedCount(vm.ViewType) == 1)
                {
                    ItemModel item = null;
                    if (listbox.SelectedItems != null && listbox.SelectedItems.Count != 0)
                    {
                        item = listbox.SelectedItems[0] as ItemModel;
                    }
                    if (item != null && item.FileOrFolderType == FileOrFolderType.Folder && vm.CurrentSelectedText == "全部文件")
                    {
                        mi.IsEnabled = true;
                        return;
                    }
                    else
                    {
                        if (item != null && item.FileOrFolderType == FileOrFolderType.File && FileTypeUrlHelper.CanTransform(item.Name))
                        {
                            if (SettingsFactory.CurrentSettings.SkyDrivePTContext == "/lexueserver")
                            {
                                mi.IsEnabled = false;
                            }
                            else
                            {
                                mi.IsEnabled = true;
                            }
                            return;
                        }
                    }
                }
                mi.IsEnabled = false;
                return;
            }
            else if (mi.Header.ToString() == "下载")
            {
                // Download needs at least one selected item, in any view.
                if (vm.DspVM.GetSelectedCount(vm.ViewType) > 0)
                {
                    mi.IsEnabled = true;
                    return;
                }
                else
                {
                    mi.IsEnabled = false;
                    return;
                }
            }
            else if (mi.Header.ToString() == "分享")
            {
                // Share is offered in the shared, personal-files and category views, Cancel share
                // only in the shared views, and Forward only in the received views.
                if (vm.CurrentSelectedText == "我分享的文件" || vm.CurrentSelectedText == "我分享给对方的文件" || vm.CurrentSelectedText == "全部文件"|| vm.CurrentSelectedText == "我的全部文件" || vm.CurrentSelectedText == "文档" || vm.CurrentSelectedText == "图片" || vm.CurrentSelectedText == "音乐" || vm.CurrentSelectedText == "视频" || vm.CurrentSelectedText == "其他")
                {
                    mi.IsEnabled = true;
                    return;
                }
                else
                {
                    mi.IsEnabled = false;
                    return;
                }
            }
            else if (mi.Header.ToString() == "取消分享")
            {
                if (vm.CurrentSelectedText == "我分享的文件" || vm.CurrentSelectedText == "我分享给对方的文件")
                {
                    mi.IsEnabled = true;
                    return;
                }
                else
                {
                    mi.IsEnabled = false;
                    return;
                }
            }
            else if (mi.Header.ToString() == "转发")
            {
                if (vm.CurrentSelectedText == "我收到的文件" || vm.CurrentSelectedText == "对方分享给我的文件")
                {
                    mi.IsEnabled = true;
                    return;
                }
                else
                {
                    mi.IsEnabled = false;
                    return;
                }
            }
            else if (mi.Header.ToString() == "移动到")
            {
                // Move-to is limited to the exact label "全部文件", while copy and cut also accept
                // "我的全部文件" and a null label.
                if (vm.CurrentSelectedText == "全部文件")
                {
                    mi.IsEnabled = true;
                    return;
                }
                else
                {
                    mi.IsEnabled = false;
                    return;
                }
            }
            else if (mi.Header.ToString() == "复制" || mi.Header.ToString() == "剪切")
            {
                if (vm.CurrentSelectedText == null || vm.CurrentSelectedText == "全部文件" || vm.CurrentSelectedText == "我的全部文件")
                {
                    mi.IsEnabled = true;
                    return;
                }
                else
                {
                    mi.IsEnabled = false;
                    return;
                }
            }
            else if (mi.Header.ToString() == "粘贴")
            {
                if (vm.CurrentSelectedText == null || vm.CurrentSelectedText == "全部文件" || vm.CurrentSelectedText == "我的全部文件")
                {
                    // Paste also requires the view model's copy/cut/paste manager to be in the
                    // CanPaste state.
                    if (vm.CCPManager.CCPState == CopyCutPasteState.CanPaste)
                    {
                        mi.IsEnabled = true;
                        return;
                    }
                    else
                    {
                        mi.IsEnabled = false;
                        return;
                    }
                }
                else
                {
                    mi.IsEnabled = false;
                    return;
                }
            }
            else if (mi.Header.ToString() == "重命名")
            {
                // Rename is allowed in the personal-files and category views and with a null
                // label, but not in the shared, received or recycle views.
                if (vm.CurrentSelectedText == null || vm.CurrentSelectedText == "全部文件" || vm.CurrentSelectedText == "我的全部文件" || vm.CurrentSelectedText == "文档" || vm.CurrentSelectedText == "图片" || vm.CurrentSelectedText == "音乐" || vm.CurrentSelectedText == "视频" || vm.CurrentSelectedText == "其他")
                {
                    mi.IsEnabled = true;
                    return;
                }
                else
                {
                    mi.IsEnabled = false;
                    return;
                }
            }
            else if (mi.Header.ToString() == "收件人")
            {
                // The recipients item is shown only in the received and shared views.
                if (vm.CurrentSelectedText == "我收到的文件" || vm.CurrentSelectedText == "我分享的文件" || vm.CurrentSelectedText == "对方分享给我的文件" || vm.CurrentSelectedText == "我分享给对方的文件")
                {
                    mi.IsEnabled = true;
                    return;
                }
                else
                {
                    mi.IsEnabled = false;
                    return;
                }
            }
        }
        #endregion

        #region Item Drag n Move

        /// <summary>
        /// 用于监视系统临时目录的 FileSystemWatcher, 只监视传入的拖拽操作的 Item 
        /// </summary>
        private void CreateTempWatcher()
        {
            // Watches only file names directly in the temp directory that start with the prefix
            // and end in .tmp. A Created event there means a drag marker has just been written,
            // which is the cue to start watching every drive.
            tempDirectoryWatcher = new FileSystemWatcher();
            tempDirectoryWatcher.Path = System.IO.Path.GetTempPath();
            tempDirectoryWatcher.Filter = string.Format(@"{0}*.tmp", AllFilesCtrl.DRAG_SOURCE_PREFIX);
            tempDirectoryWatcher.NotifyFilter = NotifyFilters.FileName;
            tempDirectoryWatcher.IncludeSubdirectories = false;
            tempDirectoryWatcher.EnableRaisingEvents = true;
            tempDirectoryWatcher.Created += new FileSystemEventHandler(this.TempDirectoryWatcherCreated);
        }

        /// <summary>
        /// 临时目录检测到拖放操作按照预计命名规则创建的文件创建请求后, 创建各逻辑驱动器的监视器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TempDirectoryWatcherCreated(object sender, FileSystemEventArgs e)
        {
            // Runs on a FileSystemWatcher thread; failures are logged so they don't escape onto
            // that thread.
            try
            {
                this.CreateFileWatchers();
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex);
            }
        }

        /// <summary>
        /// 监视各驱动器上将要创建的预计名称的文件(包含子文件夹)
        /// </summary>
        public void CreateFileWatchers()
        {
            // Builds one recursive watcher per accessible logical drive, all reporting to
            // FileWatcherCreated, and stores them under the keys "file_watcher0", "file_watcher1"
            // and so on. The counter advances only when a watcher is added, so the keys stay
            // consecutive, which ClearFileWatchers depends on. While the static table exists,
            // further calls do nothing.
            try
            {
                if (watchers == null)
                {
                    int i = 0;
                    Hashtable ht = new Hashtable();
                    foreach (string sDrive in System.IO.Directory.GetLogicalDrives())
                    {
                        // Drives that Directory.Exists reports as missing, such as a drive with no
                        // media, get no watcher.
                        if (System.IO.Directory.Exists(sDrive))
                        {
                            FileSystemWatcher watcher = new FileSystemWatcher();
                            watcher.Filter = string.Format(@"{0}*.tmp", AllFilesCtrl.DRAG_SOURCE_PREFIX);
                            watcher.NotifyFilter = NotifyFilters.FileName;
                            watcher.Created += new FileSystemEventHandler(this.FileWatcherCreated);
                            watcher.IncludeSubdirectories = true;
                            watcher.Path = sDrive;
                            watcher.EnableRaisingEvents = true;
                            ht.Add("file_watcher" + i, watcher);
                            i += 1;
                        }
                    }
                    // The table is published only after the loop finishes; if a watcher throws
                    // during setup, the catch logs it and watchers stays null.
                    watchers = ht;
                    ht = null;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex);
            }
        }

        /// <summary>
        /// 监视到预计创建的文件创建请求, 并截取拖放操作的目标文件路径
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileWatcherCreated(object sender, FileSystemEventArgs e)
        {
            // A prefix-matching file created anywhere on a watched drive is taken as the drop
            // target's copy of the marker. It is deleted so no marker stays behind in the target
            // folder, and its path is passed on. This runs on a watcher thread.
            try
            {
                if (System.IO.File.Exists(e.FullPath))
                {
                    System.IO.File.Delete(e.FullPath);
                }
                this.OnFileDropPathFound(e.FullPath);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex);
            }
        }

        /// <summary>
        /// 获取拖放操作的目标文件路径后的后续处理
        /// </summary>
        /// <param name="dropedFilePath"></param>
        private void OnFileDropPathFound(string dropedFilePath)
        {
            // Queues the follow-up on this control's dispatcher, so the view model is used on the
            // UI thread.
            OnFileDropPathFoundDelegate del = new OnFileDropPathFoundDelegate(this.OnFileDropPathFoundMethod);
            this.Dispatcher.BeginInvoke(del, new object[] { dropedFilePath });
        }
        private delegate void OnFileDropPathFoundDelegate(string dropedFilePath);
        private void OnFileDropPathFoundMethod(string dropedFilePath)
        {
            try
            {
                MainViewModel vm = this.DataContext as MainViewModel;
                // The download folder is everything before the last backslash. For example,
                // D:\Work\__DrariBex__Temp__item.tmp gives D:\Work, and a file at a drive root
                // such as C:\ gives "C:". The download starts without a dialog only when selected
                // or checked items exist.
                if (dropedFilePath.Trim() != string.Empty)
                {
                    string savePath = dropedFilePath.Substring(0, dropedFilePath.LastIndexOf('\\'));
                    if (vm.DspVM.IsExistSelOrCheckedItems(vm.ViewType , true))
                    {
                        vm.DownloadFilesWithOutDialog(savePath);
                    }
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex);
            }
        }

        /// <summary>
        /// Disposes each drive watcher by its consecutive key, then drops the table, so the next
        /// marker file in the temp directory builds a fresh set.
        /// </summary>
        private static void ClearFileWatchers()
        {
            try
            {
                if (watchers != null && watchers.Count > 0)
                {
                    for (int i = 0; i < watchers.Count; i++)
                    {
                        (watchers["file_watcher" + i] as FileSystemWatcher).Dispose();
                    }
                    watchers.Clear();
                    watchers = null;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex);
            }
        }

        /// <summary>
        /// Because of handledEventsToo, any left-button release inside the control resets the drag
        /// state and removes the drive watchers, even after a child has handled the release.
        /// </summary>
        private void Element_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //可以使用些事件处理多选checkbox后的ctrl+拖动
            ClearDragData();
        }

        /// <summary>
        /// 创建一个临时文件用于触发拖动操作
        /// </summary>
        /// <param name="dragItemTempFileName"></param>
        internal static void CreateDragItemTempFile(string dragItemTempFileName)
        {
            // FileMode.Create makes an empty file or truncates an existing one. Only IOException
            // is caught here; other failures, such as an access error, propagate to the caller,
            // which in listbox_MouseMove logs them and skips the drag.
            FileStream fileStream = null;
            try
            {
                //创建一个临时文件
                fileStream = new FileStream(dragItemTempFileName, FileMode.Create);
            }
            catch (IOException ioEx)
            {
                DrariBex_Core_Log.WriteLog(ioEx);
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Flush();
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
        }

        /// <summary>
        /// 清理拖动操作的痕迹
        /// </summary>
        private void ClearDragData()
        {
            // When no drag is pending the name is empty and File.Exists returns false for it, so
            // repeated calls only reset the flag and the watchers.
            try
            {
                if (System.IO.File.Exists(dragItemTempFileName))
                {
                    System.IO.File.Delete(dragItemTempFileName);
                }
                dragItemTempFileName = string.Empty;
                itemDragStart = false;
                // The watchers table is static, so clearing it here removes watchers built by any
                // instance of this control.
                ClearFileWatchers();
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex);
            }
        }
        #endregion

        /// <summary>
        /// Two overloads serve the share-info element in the row templates: a Button click and a
        /// StackPanel mouse event both open the Recever dialog for that row's item, owned by the
        /// main window.
        /// </summary>
        private void ShareInfo_Click(object sender, RoutedEventArgs e)
        {
            ItemModel item = (sender as Button).DataContext as ItemModel;
            if (item != null)
            {
                Recever rStorage = new Recever();
                rStorage.Owner = Application.Current.MainWindow;
                rStorage.InitData(item);
                rStorage.ShowDialog();
            }
        }

        private void ShareInfo_Click(object sender, MouseButtonEventArgs e)
        {
            ItemModel item = (sender as StackPanel).DataContext as ItemModel;
            if (item != null)
            {
                Recever rStorage = new Recever();
                rStorage.Owner = Application.Current.MainWindow;
                rStorage.InitData(item);
                rStorage.ShowDialog();
            }
        }
    }
}
