/*
 * Shows an app catalog bound to the shared MoreAppViewModel.MoreApp instance, and defines an
 * XML-serializable record of one app's details. On load the control registers an OpenMyApp message
 * handler and empties the view model's my-app and platform lists. The first visibility change
 * while loaded calls InitData, guarded by a static flag that Unloaded clears. Buttons toggle edit
 * mode (saving when it ends), add an app through a remote proxy call, open an app or reload data,
 * and the search box filters through SearchAllApp. The remaining handlers set tile borders, swap
 * in a default icon, expand sections and change hover visuals.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using MeldeVel.Work.DragView;
using Microsoft.Win32;
using DrariBex.Core.FensaVio.Data;
using DrariBex.CustomizationReourses;
using System.Windows.Threading;
using System.Xml.Serialization;
using DrariBex.Common.TipWindow;
using DrariBex.Core;

namespace MeldeVel.Work
{
    public partial class MoreAppCtrl : UserControl
    {
        /// <summary>
        /// Static, so one flag is shared by every instance of the control; IsVisibleChanged sets it
        /// after InitData and Unloaded clears it, so InitData runs once per load-and-show cycle.
        /// </summary>
        private static bool isInited = false;
        /// <summary>
        /// Registrations made in Loaded are released through this manager in Unloaded.
        /// </summary>
        XFMessageManager MessageManager = new XFMessageManager();
        public MoreAppCtrl()
        {
            InitializeComponent();
            
            this.Loaded +=new RoutedEventHandler(MoreAppCtrl_Loaded);
            this.Unloaded +=new RoutedEventHandler(MoreAppCtrl_Unloaded);
            // Every handler below that casts DataContext to MoreAppViewModel therefore reaches
            // this one shared instance.
            this.DataContext = MoreAppViewModel.MoreApp;
            MoreAppViewModel.MoreApp.AppItemClicked += new Action<AppItemModel>(MoreApp_AppItemClicked);
        }

        void MoreApp_AppItemClicked(AppItemModel obj)
        {
           
        }
        /// <summary>
        /// Handles the OpenMyApp message, whose payload is an app id. It finds the items in
        /// AllAppItems with that AppId and passes the first one to AppItemClick, the same path
        /// btnOpenApp_Click uses. With no match, or a DataContext of another type, it does nothing;
        /// with duplicate ids, the first in enumeration order wins.
        /// </summary>
        private void OpenMyApp(string openId)
        {
            MoreAppViewModel vm = this.DataContext as MoreAppViewModel;
            if (vm != null)
            {
                // The query is deferred and is never null, so Count() and ElementAt each enumerate
                // AllAppItems again.
                var myApp = from item in vm.AllAppItems where item.AppId == openId select item;
                if (myApp != null && myApp.Count() != 0)
                {
                    vm.AppItemClick(myApp.ElementAt(0));
                }
            }
            
        }
        private void MoreAppCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // Pairs with UnRegisterXMessage in Unloaded, so each load registers the handler
            // afresh.
            MessageManager.AddMessage<string>(this, DrariBex.Core.XMessage.XMessageType.OpenMyApp, OpenMyApp);
            MoreAppViewModel vm = this.DataContext as MoreAppViewModel; ;
            // Each load empties these collections.
            vm.MyAppTypeItems.Clear();
            vm.AllAppPlatformItems.Clear();
            // Passing false selects the non-edit tile template, matching the false branch of
            // btnEditMyApp_Click.
            grdMyApp.ChangeTemplate(false);


            // isSearchInited is an instance field and is set before the settings check, so
            // InitMyApp is tried only on the first load of this instance; if the settings reject
            // it then, later loads do not retry.
            if (this.IsLoaded && !isSearchInited)
            {
                MoreAppViewModel vm1 = this.DataContext as MoreAppViewModel;
                if (vm1 != null)
                {
                    isSearchInited = true;
                    if (SettingsFactory.CurrentSettings.IsHavePlatform && SettingsFactory.CurrentSettings.XXConfig != default(DrariBexConfig))
                    {
                        vm1.InitMyApp();
                    }
                }
            }
        }

        /// <summary>
        /// Dropping the message registration and clearing the static flag lets the next showing of
        /// a control run InitData again.
        /// </summary>
        private void MoreAppCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            MessageManager.UnRegisterXMessage();
            isInited = false;
        }

        #region Event
        /// <summary>
        /// Runs on both show and hide, but acts only when the control is loaded, now visible and
        /// not yet initialized, so data loading waits until the control is actually shown.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsLoaded && this.IsVisible && !isInited)
            {
                MoreAppViewModel vm1 = this.DataContext as MoreAppViewModel;
                if (vm1 != null)
                {
                    vm1.InitData();
                    isInited = true;
                }
                
            }
        }
        /// <summary>
        /// IsEdit lives on the shared instance. Entering edit mode switches the grid to the editing
        /// template; leaving it switches back and persists the list through SaveMyAppList, so the
        /// list is saved only when editing ends.
        /// </summary>
        private void btnEditMyApp_Click(object sender, RoutedEventArgs e)
        {
            MoreAppViewModel.MoreApp.IsEdit = !MoreAppViewModel.MoreApp.IsEdit;
            if (MoreAppViewModel.MoreApp.IsEdit)
            {
                grdMyApp.ChangeTemplate(true);
                
            }
            else
            {
                grdMyApp.ChangeTemplate(false);
                MoreAppViewModel.MoreApp.SaveMyAppList();
            }
        }

        /// <summary>
        /// Reloads through InitData without touching the static init flag.
        /// </summary>
        private void btnAddAppType_Click(object sender, RoutedEventArgs e)
        {
            MoreAppViewModel vm = this.DataContext as MoreAppViewModel;
            if (vm != null)
            {
                vm.InitData();
            }

        }

        /// <summary>
        /// The sender is expected to be a RadButton whose DataContext is the AppItemModel of its
        /// tile.
        /// </summary>
        private void btnGetApp_Click(object sender, RoutedEventArgs e)
        {
            AppItemModel appitem = (sender as RadButton).DataContext as AppItemModel;
            MoreAppViewModel vm = this.DataContext as MoreAppViewModel;
            if (vm != null && appitem != null)
            {
                AddItemToMyApp(vm, appitem);
            }
        }
        /// <summary>
        /// 添加应用
        /// </summary>
        private void AddItemToMyApp(MoreAppViewModel vm, AppItemModel appitem)
        {
            // Expired apps stop here with an error alert, before any network call.
            if (appitem.IsExpire)
            {
                TipAlert alert = new TipAlert(MessageBoxState.Error, "应用已过期，请联系管理员授权", Application.Current.MainWindow);
                alert.ShowDialog();
                return;
            }

            // Walks two ParentVM hops up to the top view model's my-app types. Adding goes ahead
            // only if some type has the same IsSysApp as the item, or has IsDefaultFolder "1".
            // Example: item IsSysApp true, types [{IsSysApp false, IsDefaultFolder "0"}] gives no
            // match, so the else branch shows its error alert.
            var myType = from findType in appitem.ParentVM.ParentVM.MyAppTypeItems where findType.IsSysApp == appitem.IsSysApp || findType.IsDefaultFolder == "1" select findType;
            if (myType != null && myType.Count() > 0)
            {
                // Stays empty and is passed unchanged to AddAppToMyApp.
                var OperateString = "";

                DrariBex.Core.FensaVio.Proxy.FensaVioProxy proxy = new DrariBex.Core.FensaVio.Proxy.FensaVioProxy(DrariBex.Core.FensaVio.Proxy.FensaVioProxy.ZenreRenHttpItem);

                OperateData responseData;
                // Asks the server to add the app with the "add" verb; responseData carries its
                // reply for the failure branch.
                if (proxy.OperateAppList(appitem.AppId, "add", out responseData))
                {
                    // With this setting on, the whole catalog is reloaded through InitData instead
                    // of the item being inserted locally.
                    if (SettingsFactory.CurrentSettings.IsObneza)
                    {
                        if (vm != null)
                        {
                            vm.InitData();
                        }
                        return;
                    }
                    vm.AddAppToMyApp(appitem, OperateString);
                }
                else
                {
                    // The default message is replaced by the server's msg only when responseData
                    // exists and msg is not blank.
                    var msg = "添加应用失败，请稍候重试!";
                    if (responseData != null && !string.IsNullOrWhiteSpace(responseData.msg))
                    {
                        msg = responseData.msg;
                    }
                    TipAlert alert = new TipAlert(MessageBoxState.Error, msg, Application.Current.MainWindow);
                    alert.ShowDialog();
                }


            }
            else
            {
                TipAlert alert = new TipAlert(MessageBoxState.Error, "添加应用失败，请尝试刷新列表后重试!", Application.Current.MainWindow);
                alert.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the tile's app through AppItemClick, the same route the OpenMyApp message takes.
        /// </summary>
        private void btnOpenApp_Click(object sender, RoutedEventArgs e)
        {

            AppItemModel appitem = (sender as RadButton).DataContext as AppItemModel;

            MoreAppViewModel vm = this.DataContext as MoreAppViewModel;
            if (vm != null && appitem != null)
            {
                vm.AppItemClick(appitem);
            }
        }
        #endregion

        #region SearchArea
        /// <summary>
        /// Despite its region, this flag guards the one-time InitMyApp call in MoreAppCtrl_Loaded.
        /// </summary>
        bool isSearchInited = false;
        /// <summary>
        /// TextChanged already searches on every edit, so Return repeats the search for the current
        /// text.
        /// </summary>
        private void searchbox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MoreAppViewModel vm = this.DataContext as MoreAppViewModel;
                if (vm != null)
                {
                    vm.SearchAllApp(searchbox.Text);
                }

            }
        }

        /// <summary>
        /// Setting the text to "" raises TextChanged, which hides the result grid without
        /// searching; the explicit call then runs SearchAllApp with the empty string.
        /// </summary>
        private void btnClearSearch_Click(object sender, RoutedEventArgs e)
        {
            searchbox.Text = "";
            MoreAppViewModel vm = this.DataContext as MoreAppViewModel;
            if (vm != null)
            {
                vm.SearchAllApp(searchbox.Text);
            }

        }

        private void searchbox_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Text that is non-blank shows the clear button and result grid, hides the search image
        /// and searches. Empty or whitespace-only text, such as " ", restores the image and hides
        /// the grid but does not call SearchAllApp.
        /// </summary>
        private void searchbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(searchbox.Text))
            {
                btnClearSearch.Visibility = System.Windows.Visibility.Visible;
                imgSer.Visibility = System.Windows.Visibility.Collapsed;
                grdSeachApp.Visibility = System.Windows.Visibility.Visible;

                MoreAppViewModel vm = this.DataContext as MoreAppViewModel;
                if (vm != null)
                {
                    vm.SearchAllApp(searchbox.Text);
                }
            }
            else
            {
                btnClearSearch.Visibility = System.Windows.Visibility.Collapsed;
                imgSer.Visibility = System.Windows.Visibility.Visible;
                grdSeachApp.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        #endregion

        #region UIEvent
        /// <summary>
        /// Sets the border of a tile in a four-per-row layout. It takes the first app type in the
        /// current platform whose AppItems contain the item and finds the item's 1-based position
        /// there. Example: 10 items give iLeft 2, so item 8 (8+2 = 10, not over 10) gets a bottom
        /// border, item 9 (11 &gt; 10) gets a right border, and item 5 (7, not over 10) keeps its
        /// XAML thickness.
        /// </summary>
        private void bdAppBorder_Loaded(object sender, RoutedEventArgs e)
        {
            MoreAppViewModel vm = this.DataContext as MoreAppViewModel;
            Border bd = sender as Border;
            AppItemModel itemData = bd.DataContext as AppItemModel;
            if (itemData != null && vm != null && vm.CurrentPlatformItem != null && vm.CurrentPlatformItem.AllAppTypeItems != null)
            {
                var appTypes = from item in vm.CurrentPlatformItem.AllAppTypeItems where item.AppItems != null && item.AppItems.Contains(itemData) select item;
                if (appTypes != null && appTypes.Count() != 0)
                {
                    int iAppIndex = 1;
                    foreach (AppItemModel findItem in appTypes.ElementAt(0).AppItems)
                    {
                        if (findItem == itemData) break;
                        iAppIndex++;
                    }
                    // Positions 4, 8, 12 and so on end a row; they get no border when position
                    // plus iLeft exceeds the count, otherwise a bottom line only.
                    if (iAppIndex % 4 == 0)
                    {
                        int iLeft = appTypes.ElementAt(0).AppItems.Count % 4;
                        if (iAppIndex + iLeft > appTypes.ElementAt(0).AppItems.Count)
                            bd.BorderThickness = new System.Windows.Thickness(0, 0, 0, 0);
                        else
                            bd.BorderThickness = new System.Windows.Thickness(0, 0, 0, 1);
                    }
                    else
                    {
                        // The other columns change only when position plus iLeft exceeds the
                        // count, getting a right line alone; otherwise their thickness is left as
                        // declared.
                        int iLeft = appTypes.ElementAt(0).AppItems.Count % 4;
                        if (iAppIndex + iLeft > appTypes.ElementAt(0).AppItems.Count)
                            bd.BorderThickness = new System.Windows.Thickness(0, 0, 1, 0);
                    }
                }
            }

        }

        /// <summary>
        /// When an icon fails to load, the item's AppIcon is set to the default icon packaged in
        /// DrariBex.Common.
        /// </summary>
        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            Image img = sender as Image;
            if (img != null)
            {
                AppItemModel dataItem = img.DataContext as AppItemModel;
                if (dataItem != null)
                {
                    dataItem.AppIcon = @"/DrariBex.Common;component/CustomResources/Work/defaultAppIcon.png";
                }
            }
        }

        /// <summary>
        /// Clicking a section header flips that type's IsExpand.
        /// </summary>
        private void bdHeader_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Border bd = sender as Border;
            if (bd != null)
            {
                AppTypeModel appItem = bd.DataContext as AppTypeModel;

                if (appItem != null)
                {
                    appItem.IsExpand = !appItem.IsExpand;
                }
            }
        }
        #endregion

        /// <summary>
        /// Each hover builds a new BitmapImage from a pack resource in DrariBex.Common; enter and
        /// leave load two different images into imgClear.
        /// </summary>
        private void btnClearSearch_MouseEnter(object sender, MouseEventArgs e)
        {
            BitmapImage imgClearMox = new BitmapImage();
            imgClearMox.BeginInit();
            imgClearMox.UriSource = new Uri("/DrariBex.Common;component/CustomResources/login/关闭_05.png", UriKind.RelativeOrAbsolute);
            imgClearMox.EndInit();
            imgClear.Source = imgClearMox;
        }

        private void btnClearSearch_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage imgClearMox = new BitmapImage();
            imgClearMox.BeginInit();
            imgClearMox.UriSource = new Uri("/DrariBex.Common;component/CustomResources/login/关闭_03.png", UriKind.RelativeOrAbsolute);
            imgClearMox.EndInit();
            imgClear.Source = imgClearMox;
        }

        private void btnAddAppType_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover darkens the text to opaque #FF333333, and leaving restores #FF666666.
            btnAddAppType.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF333333"));
        }

        private void btnAddAppType_MouseLeave(object sender, MouseEventArgs e)
        {
            btnAddAppType.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF666666"));

        }
    }

    /// <summary>
    /// Plain record for XmlSerializer, with each property written as an element. The parameterless
    /// constructor is what XmlSerializer needs to create instances.
    /// </summary>
    [Serializable]
    public class XMLAppItem
    {
        [XmlElement]
        public string AppName { get; set; }
        [XmlElement]
        public string AppId { get; set; }

        [XmlElement]
        public string AppSize { get; set; }
        [XmlElement]
        public string AppIcon { get; set; }


        /// <summary>
        /// 应用执行文件名
        /// </summary>
        [XmlElement]
        public string AppExeName { get; set; }
        /// <summary>
        /// 应用执行路径
        /// </summary>
        [XmlElement]
        public string AppExePath { get; set; }

        /// <summary>
        /// 执行类型
        /// </summary>
        private int iAppType;
        /// <summary>
        /// Backed by the explicit iAppType field, so it behaves like the auto-properties around it.
        /// </summary>
        [XmlElement]
        public int AppType { get { return iAppType; } set { iAppType = value; } }

        /// <summary>
        /// 应用版本
        /// </summary>
        [XmlElement]
        public string AppVer { get; set; }
        /// <summary>
        /// 应用地址
        /// </summary>
        [XmlElement]
        public string AppUrl { get; set; }

        public XMLAppItem()
        {
        }
        /// <summary>
        /// Copies each argument into its property. The parameter order (name, exe name, exe path,
        /// size, icon, type, id, version, url) differs from the declaration order, so callers must
        /// match it.
        /// </summary>
        public XMLAppItem(string strAppName, string strAppExeName, string strAppExePath, string strAppSize, string strAppIcon, int iappType, string appId,string appVer,string appUrl)
        {
            AppName = strAppName;
            AppExeName = strAppExeName;
            AppExePath = strAppExePath;
            AppSize = strAppSize;
            AppIcon = strAppIcon;
            AppType = iappType;
            AppId = appId;
            AppVer = appVer;
            AppUrl = appUrl;
        }
    }
}
