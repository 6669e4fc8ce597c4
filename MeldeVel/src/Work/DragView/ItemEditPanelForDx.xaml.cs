/*
 * Edit-mode panel for one AppTypeModel that shows its apps as DragEditItem tiles in wpItemPanel
 * and keeps those tiles and vm.AppItems in step. On load it registers itself as the model's
 * PanelControlDx, copies the parent's root panel and scroll viewer, subscribes to ItemsDataChanged
 * and builds one tile per app; ItemsDataChanged rebuilds them. While loaded it also takes
 * ItemInsertToList messages and adds the sent app to the first type that cannot be deleted.
 * Adding, inserting and removing go through the methods here so children and model change
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using DrariBex.Common.TipWindow;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Common;
using DrariBex.Core.XMessage;

namespace MeldeVel.Work.DragView
{
    /// <summary>
    /// Interaction logic for ItemEditPanelForDx.xaml
    /// </summary>
    public partial class ItemEditPanelForDx : UserControl
    {

        /// <summary>
        /// The handler is registered in Loaded and UnRegisterXMessage is called in Unloaded, tying
        /// the subscription to the panel's time in the visual tree.
        /// </summary>
        XFMessageManager MessageManager = new XFMessageManager();

        public ItemEditPanelForDx()
        {
            InitializeComponent();
            this.Loaded += ItemEditPanel_Loaded;
            this.Unloaded += ItemEditPanel_Unloaded;
        }

        void ItemEditPanel_Loaded(object sender, RoutedEventArgs e)
        {
            MessageManager.AddMessage<object>(this, XMessageType.ItemInsertToList, AddAppToDefaultType);
        }

        void ItemEditPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            MessageManager.UnRegisterXMessage();
        }

        /// <summary>
        /// Every loaded panel receives the message, so each one checks whether its own type is the
        /// first with AllowDel false and returns otherwise; only that type's panel adds the app.
        /// </summary>
        private void AddAppToDefaultType(object obj)
        {
            var vm = DataContext as AppTypeModel;

            if (obj != null && obj is AppItemModel && vm != null && vm.ParentVM != null)
            {
                var flist = vm.ParentVM.MyAppTypeItems.Where(item => !item.AllowDel);
                if (flist != null && flist.Count() > 0)
                {

                    var root = flist.ElementAt(0);
                    if (root != vm)
                    {
                        return;
                    }

                    if (root.AppItems == null)
                    {
                        root.AppItems = new System.Collections.ObjectModel.ObservableCollection<AppItemModel>();
                    }

                    var appItem = obj as AppItemModel;

                    // Duplicates are matched by AppId: an app whose AppId is already in the list
                    // leaves both the model and the tiles unchanged.
                    var mAppItems = root.AppItems.Where(itemapp => itemapp.AppId == appItem.AppId);
                    if (mAppItems == null || mAppItems.Count() == 0)
                    {
                        // The model is updated first, so AddDragItem finds item.vm already present
                        // and only adds the tile.
                        root.AppItems.Add(appItem);

                        var newItem = new DragEditItem(appItem);
                        AddDragItem(newItem);
                    }
                }
            }
        }

        /// <summary>
        /// The arrow image's current source holds the state: the down arrow means collapsed, so
        /// clicking it switches to the up arrow and shows the items, while any other source
        /// collapses them.
        /// </summary>
        private void imgExpander_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var imamge = sender as Image;

            var itemControl = this.VisualUpwardSearch<Grid>(imamge) as ItemsControl;
            if (itemControl != null)
            {
                var bi = imamge.Source as BitmapImage;
                if (bi != null && bi.UriSource.ToString() == "/DrariBex.Common;component/CustomResources/Arrow/bottomArrow_1.png")
                {
                    BitmapImage bimg = new BitmapImage();
                    bimg.BeginInit();
                    bimg.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Arrow/upArrow_1.png", UriKind.RelativeOrAbsolute);
                    bimg.EndInit();
                    imamge.Width = 10;
                    imamge.Height = 5;
                    imamge.Source = bimg;
                    itemControl.Visibility = Visibility.Visible;
                }
                else
                {
                    BitmapImage bimg = new BitmapImage();
                    bimg.BeginInit();
                    bimg.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Arrow/bottomArrow_1.png", UriKind.RelativeOrAbsolute);
                    bimg.EndInit();
                    imamge.Width = 10;
                    imamge.Height = 5;
                    imamge.Source = bimg;
                    itemControl.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 向上查找树
        /// </summary>
        private DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            // Climbs parents until it finds an element of exactly type T named grdallapptype; if
            // there is none, source ends as null and null is returned.
            while ((source = VisualTreeHelper.GetParent(source)) != null)
            {
                if (source.GetType() == typeof(T) && ((FrameworkElement)source).Name == "grdallapptype")
                    break;
            }
            // From that grid the first WrapPanel child is returned; a grid without one is returned
            // itself.
            Grid grid = source as Grid;
            if (grid != null && grid.Children != null)
            {
                foreach (var item in grid.Children)
                {
                    if (item is WrapPanel)
                    {
                        source = item as WrapPanel;
                        break;
                    }
                }
            }
            return source;
        }
        /// <summary>
        /// Set in UserControl_Loaded and used by AddDragItem, RemoveDragItem and InsertDragItem, so
        /// those need the panel loaded with an AppTypeModel whose AppItems is not null.
        /// </summary>
        AppTypeModel vm;
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            vm = DataContext as AppTypeModel;
            if (vm != null)
            {
                // This back-reference is what DragEditItem uses to remove itself after a delete.
                vm.PanelControlDx = this;
                // Root panel and scroll viewer are copied from the parent at load time, so
                // ParentVM must be set and must already hold them.
                vm.PanelRoot = vm.ParentVM.PanelRoot;
                vm.ScvRootScroll = vm.ParentVM.ScvRootScroll;
                vm.ClearHandle();
                vm.ItemsDataChanged += new Action(vm_ItemsDataChanged);

                if (vm.AppItems != null && vm.AppItems.Count != 0)
                {
                    // Each app here is already in vm.AppItems, so AddDragItem only adds the tile
                    // and leaves the collection being enumerated unchanged; ParentVM is therefore
                    // set afterwards.
                    foreach (var item in vm.AppItems)
                    {
                        var temp = new DragEditItem(item);
                        AddDragItem(temp);
                        temp.vm.ParentVM = vm;
                    }
                }
            }
        }

        void vm_ItemsDataChanged()
        {
            // A null or empty list leaves the current tiles in place; otherwise all tiles are
            // cleared and rebuilt as new DragEditItem instances.
            if (vm.AppItems != null && vm.AppItems.Count != 0)
            {
                wpItemPanel.Children.Clear();

                foreach (var item in vm.AppItems)
                {
                    var temp = new DragEditItem(item);
                    AddDragItem(temp);
                    temp.vm.ParentVM = vm;
                }
            }
        }

        /// <summary>
        /// Adds the tile once and expands the group by resetting the arrow to up and showing
        /// wpItemPanel, then adds the model to vm.AppItems and sets its ParentVM only if it is not
        /// there yet.
        /// </summary>
        public void AddDragItem(DragEditItem item)
        {
            if (!wpItemPanel.Children.Contains(item))
            {
                wpItemPanel.Children.Add(item);
                BitmapImage bimg = new BitmapImage();
                bimg.BeginInit();
                bimg.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Arrow/upArrow_1.png", UriKind.RelativeOrAbsolute);
                bimg.EndInit();
                imgExpander.Width = 10;
                imgExpander.Height = 5;
                imgExpander.Source = bimg;
                wpItemPanel.Visibility = Visibility.Visible;
            }
            if (!vm.AppItems.Contains(item.vm))
            {
                vm.AppItems.Add(item.vm);
                item.vm.ParentVM = vm;
            }
        }
        /// <summary>
        /// Removes the tile and its model from this type, then removes the first entry with the
        /// same AppId from the parent's AllMyItems; any further entries with that id stay.
        /// </summary>
        public void RemoveDragItem(DragEditItem item)
        {
            if (wpItemPanel.Children.Contains(item))
            {
                wpItemPanel.Children.Remove(item);
            }
            if (vm.AppItems.Contains(item.vm))
            {
                vm.AppItems.Remove(item.vm);
            }

            if (vm.ParentVM!=null)
            {
                var flist = vm.ParentVM.AllMyItems.Where<AppItemModel>((findItem) => { return findItem.AppId == item.vm.AppId; });
                if (flist!=null&&flist.Count()>0)
                {
                    vm.ParentVM.AllMyItems.Remove(flist.ElementAt(0));
                }
            }
        }

        /// <summary>
        /// Unlike AddDragItem, this does not check the panel first, and an index beyond the number
        /// of children throws; the model is inserted at the same index only when absent.
        /// </summary>
        public void InsertDragItem(int index, DragEditItem item)
        {
            wpItemPanel.Children.Insert(index, item);
            if (!vm.AppItems.Contains(item.vm))
            {
                vm.AppItems.Insert(index, item.vm);
                item.vm.ParentVM = vm;
            }
        }

        /// <summary>
        /// Returns -1 when the tile is not in wpItemPanel.
        /// </summary>
        public int GetIndex(DragEditItem item)
        {
            return wpItemPanel.Children.IndexOf(item);
        }

        /// <summary>
        /// Returns the first Image inside a Border's child Grid; for any other input, or when no
        /// Image is there, the source itself is returned.
        /// </summary>
        private DependencyObject VisualDownwardSearch<T>(DependencyObject source)
        {
            var border = source as Border;
            if (border != null)
            {
                var grid = border.Child as Grid;
                if (grid != null && grid.Children != null)
                {
                    foreach (var item in grid.Children)
                    {
                        if (item is Image)
                        {
                            source = item as Image;
                            break;
                        }
                    }
                }
            }
            return source;
        }

        /// <summary>
        /// A header click looks up the group's WrapPanel and the arrow image and toggles both like
        /// the arrow click; nothing happens unless both are found.
        /// </summary>
        private void bdHeader_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;
            var itemControl = this.VisualUpwardSearch<Grid>(border) as WrapPanel;
            var image = this.VisualDownwardSearch<Grid>(border) as Image;

            if (itemControl != null && image != null)
            {
                var bi = image.Source as BitmapImage;
                if (bi != null && bi.UriSource.ToString() == "/DrariBex.Common;component/CustomResources/Arrow/bottomArrow_1.png")
                {
                    BitmapImage bimg = new BitmapImage();
                    bimg.BeginInit();
                    bimg.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Arrow/upArrow_1.png", UriKind.RelativeOrAbsolute);
                    bimg.EndInit();
                    image.Width = 10;
                    image.Height = 5;
                    image.Source = bimg;
                    itemControl.Visibility = Visibility.Visible;
                }
                else
                {
                    BitmapImage bimg = new BitmapImage();
                    bimg.BeginInit();
                    bimg.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Arrow/bottomArrow_1.png", UriKind.RelativeOrAbsolute);
                    bimg.EndInit();
                    image.Width = 10;
                    image.Height = 5;
                    image.Source = bimg;
                    itemControl.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
