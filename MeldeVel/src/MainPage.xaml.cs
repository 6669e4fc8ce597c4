/*
 * Code-behind for the main page: it shows one of the grdHuihua, grdLianxiren and grdWork panels
 * when a header tab is chosen, runs a global search popup, and handles title-bar dragging and the
 * avatar editor. Typing in the search box fills the MainViewModel's SearchItems with matched
 * users, groups and apps. The arrow keys move the list selection past type-header rows. Return or
 * a mouse click opens the selected item, closes the popup and clears the box. The avatar editor is
 * a HeaderSelecterCtrl hosted in a popup, and its OK handler unsubscribes itself after the first
 * call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using DrariBex.Core.GardaVia;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using DrariBex.Core.Node;
using DrariBex.Header.ViewModel;
using DrariBex.Core.XMessage;
using DrariBex.Common;
using DrariBex.Header;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Config;
using MeldeVel.Work;
using Telerik.Windows.Controls;


namespace MeldeVel
{
    /// <summary>
    /// MainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Raised on a double click of the title border; while it is null, a double click does
        /// nothing.
        /// </summary>
        public Action Title_DoubleCLick;
        public MainPage()
        {

            InitializeComponent();

            optHeader.TabSelected += optHeader_TabSelected;


            ///头像
            grdHeader.DataContext = PerHeaderViewModel.UserHeader;

            ///搜索框
            searchbox.TextChangedEx += textSearh_TextChangedEx;
            searchbox.SearchKeyDown += textSearh_SearchKeyDown;

            // The logo comes from the configured MainTitleURI when that path exists as a file,
            // otherwise from the packaged default image; BeginInit and EndInit must surround the
            // UriSource assignment so the image is loaded from it.
            BitmapImage logoimg = new BitmapImage();
            logoimg.BeginInit();
            if (System.IO.File.Exists(DrariBex.CustomizationReourses.SettingsFactory.CurrentSettings.MainTitleURI))
            {
                logoimg.UriSource = new Uri(DrariBex.CustomizationReourses.SettingsFactory.CurrentSettings.MainTitleURI, UriKind.RelativeOrAbsolute);
            }
            else
            {
                logoimg.UriSource = new Uri("pack://application:,,,/DrariBex.CustomizationReourses;component/default/mainlogo.png", UriKind.RelativeOrAbsolute);
            }
            logoimg.EndInit();
            imgLogo.Source = logoimg;

        }

        /// <summary>
        /// Each known tab key leaves exactly one of the three panels visible; null or any other key
        /// leaves the current visibility unchanged.
        /// </summary>
        void optHeader_TabSelected(string arg)
        {
            if (arg == null)
            {
                return;
            }
            if (arg == "huihua")
            {
                grdHuihua.Visibility = System.Windows.Visibility.Visible;
                grdLianxiren.Visibility = System.Windows.Visibility.Collapsed;
                grdWork.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (arg == "contact")
            {
                grdHuihua.Visibility = System.Windows.Visibility.Collapsed;
                grdLianxiren.Visibility = System.Windows.Visibility.Visible;
                grdWork.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (arg == "app")
            {
                grdHuihua.Visibility = System.Windows.Visibility.Collapsed;
                grdLianxiren.Visibility = System.Windows.Visibility.Collapsed;
                grdWork.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Moves the searchlst selection through the view model's SearchItems, skipping rows
        /// flagged IsTypeTitle. Example: with items [title, A, title, B] and A selected at index 1,
        /// Down sees a title at index 2 and selects B at index 3; if that title were the last item,
        /// the selection would stay put.
        /// </summary>
        void textSearh_SearchKeyDown(object sender, KeyEventArgs e)
        {
            ViewModel.MainViewModel mymodel = this.DataContext as ViewModel.MainViewModel;
            if (mymodel != null)
            {
                if (e.Key == Key.Down)
                {
                    if (searchlst.SelectedIndex < mymodel.SearchItems.Count - 1)
                    {
                        if (mymodel.SearchItems[searchlst.SelectedIndex + 1].IsTypeTitle)
                        {
                            //如果下一个是title.那么继续向下
                            if ((searchlst.SelectedIndex + 2) <= (mymodel.SearchItems.Count - 1))
                            {
                                searchlst.SelectedItem = mymodel.SearchItems[searchlst.SelectedIndex + 2];
                            }
                        }
                        else
                        {
                            searchlst.SelectedItem = mymodel.SearchItems[searchlst.SelectedIndex + 1];
                        }
                    }
                    return;
                }

                // Up mirrors Down: from B at index 3, the title at index 2 is skipped and A at
                // index 1 is selected; from index 1 with a title at index 0, index -1 is out of
                // range, so nothing changes.
                if (e.Key == Key.Up)
                {
                    if (searchlst.SelectedIndex > 0)
                    {
                        if (mymodel.SearchItems[searchlst.SelectedIndex - 1].IsTypeTitle)
                        {
                            //如果上一个是title.那么继续向上
                            if ((searchlst.SelectedIndex - 2) >= 0)
                            {
                                searchlst.SelectedItem = mymodel.SearchItems[searchlst.SelectedIndex - 2];
                            }
                        }
                        else
                        {
                            searchlst.SelectedItem = mymodel.SearchItems[searchlst.SelectedIndex - 1];
                        }
                    }
                    return;
                }
                if (e.Key == Key.Return)
                {
                    OpenSelectItem();
                }
            }
        }

        /// <summary>
        /// Acts on the selected search item. Users and groups are looked up by the bare JID built
        /// from the item's Id and passed to SendMsg_JudgeIfMyself, and an unknown user or group is
        /// ignored; apps are opened by Id. The popup is closed first and the text cleared last,
        /// also for item types that match no branch.
        /// </summary>
        private void OpenSelectItem()
        {
            var item = searchlst.SelectedItem as DrariBex.Core.Search.SearchItemModel;
            if (item != null)
            {
                searchpop.IsOpen = false;
                if (item.ItemType == DrariBex.Core.Search.SearchItemItemType.JyUser || item.ItemType == DrariBex.Core.Search.SearchItemItemType.ContactUser)
                {
                    var node = GardaViaUserManager.GardaViaMnger.GetUser(XFMainConfig.GetJid(item.Id).Bare);
                    if (node != null)
                    {
                        XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(node);
                    }
                }
                else if (item.ItemType == DrariBex.Core.Search.SearchItemItemType.Group)
                {
                    var group = GardaViaUserManager.GardaViaMnger.GetGroup(XFMainConfig.GetJid(item.Id).Bare);
                    if (group != null)
                    {
                        XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(group);
                    }
                }
                else if (item.ItemType == DrariBex.Core.Search.SearchItemItemType.App)
                {
                    //点击开启应用
                    XMessageManager.MessageMnger.SendMsg_OpenMyApp(item.Id);
                }

                searchbox.ClearText();
            }
        }

        /// <summary>
        /// Rebuilds the search results on each text change, except while left Alt is held down;
        /// blank text closes the popup and returns before any logging or search.
        /// </summary>
        void textSearh_TextChangedEx(object sender, TextChangedEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftAlt))
            {
                return;
            }
            Telerik.Windows.Controls.RadWatermarkTextBox autobox = sender as Telerik.Windows.Controls.RadWatermarkTextBox;

            ViewModel.MainViewModel mymodel = this.DataContext as ViewModel.MainViewModel;

            //处理更新用户列表功能
            if (mymodel != null && autobox != null)
            {
                if (!string.IsNullOrWhiteSpace(autobox.Text))
                {
                    searchpop.IsOpen = true;
                }
                else
                {
                    searchpop.IsOpen = false;
                    return;
                }


                if (LoggerHelper.BigDataLogger.LoggerInstance.CheckIfNeedLog(LoggerHelper.EventIds.GlobalSearch))
                {
                    string Searchdata = LoggerHelper.BigDataLogger.LoggerInstance.GetSearchData(autobox.Text);
                    LoggerHelper.BigDataLogger.LoggerInstance.DoLog(LoggerHelper.EventIds.GlobalSearch, LoggerHelper.ModuleIds.ToolBar, Searchdata);
                }

                // User and group matches come first; matching apps are appended after them under a
                // single App type header row.
                List<DrariBex.Core.Search.SearchItemModel> sims = GardaViaUserManager.GardaViaMnger.GetMatchItems(autobox.Text);

                //先检索完成，不会走下面的工作区检索，导致检索报错
                if (sims == null)
                {
                    sims = new List<DrariBex.Core.Search.SearchItemModel>();
                }

                //搜索应用
                var matchMyApp = from item in MoreAppViewModel.MoreApp.AllMyItemsSearch
                                 where (item.AppName != null && item.AppName.ToLower().Contains(autobox.Text.ToLower()))
                                        || (item.Pinyin != null && item.Pinyin.ToLower().Contains(autobox.Text.ToLower()))
                                 select item;

                // The query is deferred, so Count() runs it here and the foreach below runs it
                // again.
                if (matchMyApp != null && matchMyApp.Count() > 0)
                {
                    List<DrariBex.Core.Search.SearchItemModel> searhIterms = new List<DrariBex.Core.Search.SearchItemModel>();
                    searhIterms.Add(new DrariBex.Core.Search.SearchItemModel(DrariBex.Core.Search.SearchItemItemType.App));

                    foreach (var item in matchMyApp)
                    {
                        searhIterms.Add(new DrariBex.Core.Search.SearchItemModel(item.AppId, item.AppName, DrariBex.Core.Search.SearchItemItemType.App, null, item.HeaderURI, item.AppId, 3));
                    }

                    sims.AddRange(searhIterms);
                }

                //如果有搜索到的，那么选中第一个Item.如果没有搜索到，那么显示 未搜索到项
                if (sims != null && sims.Count > 0 && sims.Count > 1)
                {
                    // Only a list of two or more items is shown, and the second item (index 1) is
                    // preselected, as fits a list whose first row is a type header; a single item
                    // or none goes to the else branch, which shows one Norecord row instead.
                    mymodel.SearchItems = new ObservableCollection<DrariBex.Core.Search.SearchItemModel>(sims);
                    searchlst.SelectedItem = mymodel.SearchItems[1];
                }
                else
                {
                    // This branch clears the existing collection in place, while the branch above
                    // replaces it with a new one.
                    mymodel.SearchItems.Clear();
                    mymodel.SearchItems.Add(new DrariBex.Core.Search.SearchItemModel(DrariBex.Core.Search.SearchItemItemType.Norecord));
                }
            }
        }

        private void radDropbtn_MouseEnter(object sender, MouseEventArgs e)
        {
            triangle.Visibility = System.Windows.Visibility.Visible;
        }

        private void radDropbtn_MouseLeave(object sender, MouseEventArgs e)
        {
            triangle.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void radDropbtn_Click(object sender, RoutedEventArgs e)
        {
            EditMyHeader();
        }

        /// <summary>
        /// Handles OK from the avatar selector and unsubscribes itself, so it runs at most once per
        /// selector. Group headers are ignored. For the user's own header, a non-blank CurrentURL
        /// is applied to the shared PerHeaderViewModel, and a change message is sent with the
        /// logged-in user's id.
        /// </summary>
        void headerctrl_SelHeaderOK(object arg1, string arg2)
        {
            var header = arg1 as HeaderSelecterCtrl;
            if (header != null)
            {
                header.SelHeaderOK -= headerctrl_SelHeaderOK;
                if (!header.IsGroupHeader)
                {
                    HeaderSelecterViewModel model = header.DataContext as HeaderSelecterViewModel;
                    if (model != null && !string.IsNullOrWhiteSpace(model.CurrentURL))
                    {
                        PerHeaderViewModel.UserHeader.SetCurrentURI(model.CurrentURL);
                        XMessageManager.MessageMnger.SendMsg_ChangeUserHeader(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId);
                    }
                }
            }
        }

        private void triangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            EditMyHeader();
        }

        /// <summary>
        /// 修改用户头像
        /// </summary>
        private void EditMyHeader()
        {
            // A new popup and selector are built on each call, and the OK handler is attached
            // before the popup is shown.
            HostPopup pop = new HostPopup();
            HeaderSelecterCtrl headerctrl = new HeaderSelecterCtrl(pop);
            headerctrl.SelHeaderOK += headerctrl_SelHeaderOK;
            pop.InitChild(headerctrl);
            pop.ShowHost();



        }

        /// <summary>
        /// A single left-button press drags the main window when its MainViewModel allows it, and a
        /// second click in the same sequence invokes Title_DoubleCLick.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (Application.Current.MainWindow != null)
                    {

                        if ((Application.Current.MainWindow.DataContext as ViewModel.MainViewModel).CanDrag)
                        {
                            Application.Current.MainWindow.DragMove();
                        }
                    }
                }
            }

            if (e.ClickCount == 2)
            {
                if (Title_DoubleCLick != null)
                {
                    Title_DoubleCLick();
                }
            }

        }

        /// <summary>
        /// On load, grdWork's children are replaced with a MoreAppCtrl when XXConfig is not None or
        /// IsHavePlatform is false; otherwise grdWork keeps its existing content.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //云校园不需要加载“更多应用”
            if ((DrariBex.CustomizationReourses.SettingsFactory.CurrentSettings.XXConfig != DrariBex.CustomizationReourses.DrariBexConfig.None) || (!DrariBex.CustomizationReourses.SettingsFactory.CurrentSettings.IsHavePlatform))
            {
                MoreAppCtrl appctrl = new MoreAppCtrl();

                //工作区添加应用
                grdWork.Children.Clear();
                grdWork.Children.Add(appctrl);
            }

            //如果系统设置了自动进入工作圈，则加载进入工作圈
            if (DrariBex.Core.SystemSetting.XntSystemSetting.SysSetting.Useful.AutoEnterDigitalCampus)
            {
                ServiceUtils.enterDigitalCampus();
            }

            //加载远程控制类的实例
            DrariBex.DrariBexRemoteUserControl.RemoteDisplayControl.RemoteControlInstent = new DrariBex.DrariBexRemoteUserControl.RemoteDisplayControl();

            //加载资源上传功能
            if (DrariBex.CustomizationReourses.SettingsFactory.CurrentSettings.ShowResUploadTool)
            {
                DrariBex.ResLibUploadControl.ResLib.ResLibUploadMnger.Mnger.Init();
            }
            // Queued on the dispatcher, so the web control is created after this handler returns;
            // it is added to gridLogo in column 0.
            gridLogo.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var browser = new Awesomium.Windows.Controls.WebControl();
                    gridLogo.Children.Add(browser);
                    Grid.SetColumn(browser, 0);
                }));
        }

        /// <summary>
        /// However the popup is closed, the search box is cleared.
        /// </summary>
        private void searchpop_Closed(object sender, EventArgs e)
        {
            if (searchbox != null)
            {
                searchbox.ClearText();
            }
        }

        /// <summary>
        /// Opens the selected item through the same path that Return takes.
        /// </summary>
        private void searchlst_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {


            if (searchbox == null)
            {
                return;
            }
            OpenSelectItem();
        }
    }
}
