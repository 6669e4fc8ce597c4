/*
 * Read-only panel for one app type whose header toggles the visibility of the type's ItemsControl
 * of apps. The expand state is kept in AppTypeModel.IsExpand, shown by an up or down arrow image
 * and restored from the model whenever the control loads. Each toggle can also send an open or
 * close event to the big-data logger, tagged with the type's AppTypeId.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace MeldeVel.Work.DragView
{
    /// <summary>
    /// Interaction logic for ItemPanel.xaml
    /// </summary>
    public partial class ItemPanel : UserControl
    {
        public ItemPanel()
        {
            InitializeComponent();
        }


        /// <summary>
        /// 向上查找树
        /// </summary>
        private DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            // Walks up to the ancestor of exactly type T named grdallapptype; when there is none,
            // the loop leaves source null and null is returned.
            while ((source = VisualTreeHelper.GetParent(source)) != null)
            {
                if (source.GetType() == typeof(T) && ((FrameworkElement)source).Name == "grdallapptype")
                    break;
            }
            // The first ItemsControl child of that grid is returned, or the grid itself when it
            // has none.
            Grid grid = source as Grid;
            if (grid != null && grid.Children != null)
            {
                foreach (var item in grid.Children)
                {
                    if (item is ItemsControl)
                    {
                        source = item as ItemsControl;
                        break;
                    }
                }
            }
            return source;
        }

        /// <summary>
        /// Returns the first Image in a Border's child Grid, and otherwise the source unchanged.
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

        private void bdHeader_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Set in whichever branch runs, so the logged data matches the direction of the
            // toggle.
            string logData = "";

            var border = sender as Border;
            var itemControl = this.VisualUpwardSearch<Grid>(border) as ItemsControl;
            var image = this.VisualDownwardSearch<Grid>(border) as Image;

            var itemType = itemControl.DataContext as AppTypeModel;
            if (itemControl != null && image != null && itemType != null)
            {
                // The expand state is written to this control's own DataContext, while the logged
                // id comes from the ItemsControl's DataContext.
                var vm = this.DataContext as AppTypeModel;

                if (vm != null)
                {
                    // The current arrow source holds the state: the down arrow means collapsed, so
                    // the click expands, stores IsExpand true and logs "0"; any other source
                    // collapses, stores false and logs "1".
                    var bi = image.Source as BitmapImage;
                    if (bi!=null && bi.UriSource.ToString() == "/DrariBex.Common;component/CustomResources/Arrow/bottomArrow_1.png")
                    {
                        logData = LoggerHelper.BigDataLogger.LoggerInstance.GetOpenCloseAppTypeData( "0", "MyApp");
                        BitmapImage bimg = new BitmapImage();
                        bimg.BeginInit();
                        bimg.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Arrow/upArrow_1.png", UriKind.RelativeOrAbsolute);
                        bimg.EndInit();
                        image.Width = 10;
                        image.Height = 5;
                        image.Source = bimg;
                        itemControl.Visibility = Visibility.Visible;
                        vm.IsExpand = true;
                    }
                    else
                    {
                        logData = LoggerHelper.BigDataLogger.LoggerInstance.GetOpenCloseAppTypeData( "1", "MyApp");
                        BitmapImage bimg = new BitmapImage();
                        bimg.BeginInit();
                        bimg.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Arrow/bottomArrow_1.png", UriKind.RelativeOrAbsolute);
                        bimg.EndInit();
                        image.Width = 10;
                        image.Height = 5;
                        image.Source = bimg;
                        itemControl.Visibility = Visibility.Collapsed;
                        vm.IsExpand = false;
                    }
                    // Logging happens after the toggle, and only if the logger reports that the
                    // OpenCloseAppType event is needed.
                    if (LoggerHelper.BigDataLogger.LoggerInstance.CheckIfNeedLog(LoggerHelper.EventIds.OpenCloseAppType))
                    {
                        LoggerHelper.BigDataLogger.LoggerInstance.DoLog(LoggerHelper.EventIds.OpenCloseAppType, LoggerHelper.ModuleIds.AppModule, logData, itemType.AppTypeId, LoggerHelper.ObjectTypes.AppTypeId);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the arrow and the ItemsControl visibility from IsExpand, so a recreated panel
        /// opens in the state last chosen; without an AppTypeModel DataContext the XAML defaults
        /// stay.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as AppTypeModel;
            if (vm != null)
            {
                if (vm.IsExpand)
                {
                    BitmapImage bimg = new BitmapImage();
                    bimg.BeginInit();
                    bimg.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Arrow/upArrow_1.png", UriKind.RelativeOrAbsolute);
                    bimg.EndInit();
                    imgExpander.Width = 10;
                    imgExpander.Height = 5;
                    imgExpander.Source = bimg;
                    this.itemsctrl.Visibility = Visibility.Visible;
                }
                else
                {
                    BitmapImage bimg = new BitmapImage();
                    bimg.BeginInit();
                    bimg.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Arrow/bottomArrow_1.png", UriKind.RelativeOrAbsolute);
                    bimg.EndInit();
                    imgExpander.Width = 10;
                    imgExpander.Height = 5;
                    imgExpander.Source = bimg;
                    itemsctrl.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
