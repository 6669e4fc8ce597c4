  /*
   * Keeps the app-center state for the client. It loads the cloud app catalog page by page on a
   * thread-pool thread and groups it into folders sorted by name. It then loads the user's added
   * apps into a system folder and a personal folder, reusing catalog item objects whose ids match.
   * Folder collections bound to the UI are replaced on the WPF dispatcher, while the flat lists
   * AllAppItems, AllMyItems and AllMyItemsSearch are rebuilt on the worker and searched by id;
   * in-flight downloads and installs are then rebound to the new item objects. Clicks route by
   * AppType: web apps open in a browser, type 3 packages run from a per-app version folder in the
   * app store cache, type 5 installs are found through a registry value, and type 2 raises
   * AppItemClicked.
   */
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Text;
  using System.Windows;
  using AutoLoginDemo.Core;
  using GalaSoft.MvvmLight;
  using DrariBex.Common.TipWindow;
  using DrariBex.Core;
  using DrariBex.Core.GardaVia;
  using DrariBex.Core.FensaVio.Data;
  using DrariBex.Core.FensaVio.Proxy;
  using System.IO;
  using System.Diagnostics;
  using Microsoft.Win32;
  using DrariBex.CustomizationReourses;
  using System.Threading;
  using DrariBex.Core.XMessage;
  using System.Windows.Controls;
  using System.Runtime.InteropServices;
  using LoggerHelper;
  using App = MeldeVel.WpfApp;

  namespace MeldeVel.Work
  {
    /// <summary>
    /// Single shared view model: the constructor is private, so every caller goes through the
    /// static MoreApp instance, and all fields below are shared app-wide.
    /// </summary>
    public class MoreAppViewModel : ViewModelBase
    {
      /// <summary>
      /// Created when the type is first used; nothing is loaded until RefreshData or InitData is
      /// called.
      /// </summary>
      public static readonly MoreAppViewModel MoreApp = new MoreAppViewModel();
      private bool _IsEdit;

      public Grid PanelRoot;

      public ScrollViewer ScvRootScroll;

      /// <summary>
      /// Edit mode flag; each set rewrites StrTxbEditMyApp, so the button label always follows the
      /// mode without separate bookkeeping.
      /// </summary>
      public bool IsEdit
      {
          get { return _IsEdit; }
          set
          {
              _IsEdit = value;
              if (_IsEdit)
              {
                  StrTxbEditMyApp = "返回";
              }
              else
              {
                  StrTxbEditMyApp = "编辑";
              }
              RaisePropertyChanged("IsEdit");
          }
      }
      /// <summary>
      /// Starts with the same text the IsEdit setter writes for false, so the label matches the
      /// default mode before IsEdit is ever set.
      /// </summary>
      private string strTxbEditMyApp = "编辑";
      public string StrTxbEditMyApp
      {
          get { return strTxbEditMyApp; }
          set
          {
              strTxbEditMyApp = value;
              RaisePropertyChanged("StrTxbEditMyApp");
          }
      }

      /// <summary>
      /// Folders of the user's own apps shown in the UI; FreshMyAppMethod either replaces this
      /// whole collection or clears it and adds one default folder.
      /// </summary>
      public ObservableCollection<AppTypeModel> myAppTypeItems = new ObservableCollection<AppTypeModel>();
      public ObservableCollection<AppTypeModel> MyAppTypeItems
      {
          get { return myAppTypeItems; }
          set
          {
              myAppTypeItems = value;
              RaisePropertyChanged("MyAppTypeItems");
          }
      }

      /// <summary>
      /// Platform list bound to the UI; FreshAllAppPlatformItemsMethod replaces it and then selects
      /// its first entry.
      /// </summary>
      private ObservableCollection<AppModel> allAppPlatformItems = new ObservableCollection<AppModel>();
      public ObservableCollection<AppModel> AllAppPlatformItems
      {
          get { return allAppPlatformItems; }
          set
          {
              allAppPlatformItems = value;
              RaisePropertyChanged("AllAppPlatformItems");
          }

      }

      private Visibility platformItemsVisibility;
      public Visibility PlatformItemsVisibility
      {
          get { return platformItemsVisibility; }
          set
          {
              platformItemsVisibility = value;
              RaisePropertyChanged("PlatformItemsVisibility");
          }
      }

      private AppModel currentPlatformItem;

      /// <summary>
      /// Selection is exclusive: the setter clears IsSelected on every entry of AllAppPlatformItems
      /// before marking the new value, and null just clears all. InitAllApp assigns an AppModel
      /// that is not in AllAppPlatformItems, so the loop only clears entries already there.
      /// </summary>
      public AppModel CurrentPlatformItem
      {
          get { return currentPlatformItem; }
          set
          {
              if (AllAppPlatformItems != null)
              {
                  foreach (AppModel item in AllAppPlatformItems)
                  {
                      item.IsSelected = false;
                  }
              }

              currentPlatformItem = value;
              if (currentPlatformItem != null)
              {
                  currentPlatformItem.IsSelected = true;
              }
              RaisePropertyChanged("CurrentPlatformItem");
          }
      }

      private AppModel searchPlatformItem = new AppModel();

      /// <summary>
      /// Holds the filtered copy of the current platform's folders built by SearchAllApp; it starts
      /// as a non-null AppModel, so SearchAllApp can write AllAppTypeItems on it without a null
      /// check.
      /// </summary>
      public AppModel SearchPlatformItem
      {
          get { return searchPlatformItem; }
          set
          {
              searchPlatformItem = value;
              if (searchPlatformItem != null)
              {
                  searchPlatformItem.IsSelected = true;
              }

              RaisePropertyChanged("SearchPlatformItem");
          }
      }

      /// <summary>
      /// Flat list of every catalog item from InitAllApp, used for id lookups when merging the
      /// user's apps and rebinding downloads and installs.
      /// </summary>
      public List<AppItemModel> AllAppItems = new List<AppItemModel>();

      /// <summary>
      /// Flat list of the user's added apps; InitMyApp assigns AllMyItemsSearch to the same list
      /// object, so changes through one name show through the other until either is reassigned.
      /// </summary>
      public List<AppItemModel> AllMyItems = new List<AppItemModel>();

      public List<AppItemModel> AllMyItemsSearch = new List<AppItemModel>();

      /// <summary>
      /// Last text passed to SearchAllApp; InitData reapplies it after a reload so the filter
      /// survives a refresh.
      /// </summary>
      private string searchBack = "";

      /// <summary>
      /// Delegate shapes used with Dispatcher.BeginInvoke to move collection updates onto the UI
      /// thread.
      /// </summary>
      private delegate void FreshAllAppPlatformItemsDelegate(List<AppModel> AppModelListTemp);

      private delegate void FreshMyAppDelegate(List<AppTypeModel> AppTypeModelListTemp);

      private MoreAppViewModel()
      {

      }

      /// <summary>
      /// Drops the flat lists before reloading; because InitData returns at once and works in the
      /// background, the lists stay empty until the worker rebuilds them.
      /// </summary>
      public void RefreshData()
      {
          AllAppItems = new List<AppItemModel>();
          AllMyItems = new List<AppItemModel>();
          AllMyItemsSearch = new List<AppItemModel>();
          InitData();
      }


      public void InitData()
      {
          // Queued to the thread pool, so InitData returns immediately and callers cannot wait on
          // it; the UI tracks progress through IsBusy.
          ThreadPool.QueueUserWorkItem((e) =>
          {
              try
              {
                  IsBusy = true;
                  // Local app config must be loaded before InitAllApp runs, since SetLocalAppInfo
                  // reads LocalAppManager.Mnger.AppConfig for each item.
                  LocalAppManager.Mnger.InitData();
                  FensaVioProxy FensaVioProxyTemp = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                  string UserName = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId;
                  //获取云端应用列表
                  //AllAppDataList applist;可能会导致被覆盖需要单独添加
                  List<AllAppData> allItems = new List<AllAppData>();
                  AllAppDataList tempLastItem = new AllAppDataList();
                  // Pages are 1-based with 50 apps per page. For example, 120 apps come back as
                  // pages of 50, 50 and 20, and the third, short page ends the loop.
                  int index = 1;
                  int count = 50;

                  index = 1;
                  while (true)
                  {
                      AllAppDataList applist;
                      // A failed request stops paging and keeps whatever pages were already
                      // collected; if the very first request fails, allItems stays empty and the
                      // empty branch below runs.
                      if (!FensaVioProxyTemp.GetAllAppList(index, count, "school", "", "web", "web", "web", out applist))
                      {
                          break;
                      }
                      if (index == 1)
                      {
                          tempLastItem = applist;
                      }
                      if (applist.apps != null)
                      {
                          allItems.AddRange(applist.apps);
                      }
                      // An empty or short page is treated as the last one, so no extra request is
                      // made when the final page is not full.
                      if (applist.apps == null || applist.apps.Count() < count)
                      {
                          break;
                      }
                      index++;
                  }

                  if (allItems.Count != 0)
                  {
                      tempLastItem.apps = allItems.ToArray();
                      // Builds the catalog folders and AllAppItems first; InitMyApp and the
                      // download and install rebinding below all search AllAppItems by id, so this
                      // order must stay.
                      InitAllApp(tempLastItem);
                      // Reapplies the previous search text to the freshly built catalog.
                      SearchAllApp(searchBack);
                  }
                  else
                  {
                      // With no catalog, the selection and flat list are cleared and
                      // FreshMyAppMethod gets an empty list, which shows a single default folder.
                      // The return still runs the finally block, so IsBusy is reset.
                      CurrentPlatformItem = null;
                      AllAppItems.Clear();
                      FreshMyAppDelegate freshAppsDel = new FreshMyAppDelegate(FreshMyAppMethod);
                      Application.Current.Dispatcher.BeginInvoke(freshAppsDel, new List<AppTypeModel>());
                      return;
                  }

                  //获取个人应用列表

                  UserAppDataList applist2;
                  // The call's bool result is not checked; InitMyApp handles a null list by
                  // showing the default folder.
                  FensaVioProxyTemp.GetAddedAppList(out applist2);
                  InitMyApp(applist2);
                  // In-flight downloads and installs still point at item objects from the previous
                  // load, so they are rebound to the new ones after both lists exist.
                  InitDownLoadAppListData();
                  InitInstallAppListData();

              }
              catch (Exception ex)
              {
                  // Any failure in the whole load is logged instead of escaping the worker thread,
                  // and the finally still clears IsBusy.
                  DrariBex_Core_Log.WriteLog(ex, "应用模块加载失败： ", "", true);
              }
              finally
              {
                  IsBusy = false;
              }
          });
      }

      /// <summary>
      /// Lighter reload that only rebuilds the flat AllMyItems list, on a worker thread. Each item
      /// gets its own new folder object, nothing is pushed to the UI folders, and AllAppItems is
      /// not used.
      /// </summary>
      public void InitMyApp()
      {
          ThreadPool.QueueUserWorkItem((e) =>
          {
              try
              {
                  //获取个人应用列表
                  FensaVioProxy FensaVioProxyTemp = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                  UserAppDataList applist;
                  FensaVioProxyTemp.GetAddedAppList(out applist);
                  // A null result or null list leaves AllMyItems and AllMyItemsSearch unchanged.
                  if (applist != null && applist.list != null)
                  {
                      List<AppItemModel> AppItemModelList = new List<AppItemModel>();
                      foreach (UserAppData itemData in applist.list)
                      {
                          AppItemModel tempItem = new AppItemModel(new AppTypeModel(this));
                          tempItem.AppName = itemData.name;
                          tempItem.AppIcon = itemData.icon;
                          tempItem.AppId = itemData.id;
                          tempItem.AppUrl = itemData.url;
                          // Terminal type to AppType mapping in this overload: "web", "2" and "h5"
                          // become 1, "3" and "pc" become 3, and "5" becomes 5. Any other value,
                          // including null and "1", skips the item.
                          if (itemData.appTerminalType == "web")
                          {
                              tempItem.AppType = 1;
                          }
                          else if (itemData.appTerminalType == "2")
                          {
                              tempItem.AppType = 1;
                          }
                          else if (itemData.appTerminalType == "3")
                          {
                              tempItem.AppType = 3;
                          }
                          else if (itemData.appTerminalType == "5")
                          {
                              tempItem.AppType = 5;
                          }
                          else if (itemData.appTerminalType == "h5")
                          {
                              tempItem.AppType = 1;
                          }
                          else if (itemData.appTerminalType == "pc")
                          {
                              tempItem.AppType = 3;
                          }
                          else
                          {
                              continue;
                          }
                          AppItemModelList.Add(tempItem);
                      }
                      // A copy of the built list is made and then shared by both fields.
                      AllMyItemsSearch = new List<AppItemModel>(AppItemModelList);
                      AllMyItems = AllMyItemsSearch;
                  }
              }
              catch (Exception ex)
              {
                  DrariBex_Core_Log.WriteLog(ex, "应用模块加载失败： ", "", true);
              }
          });
      }

      /// <summary>
      /// Dispatcher target: replaces the platform list and selects its first entry, or clears the
      /// selection and AllAppItems when the list is empty. Exceptions are swallowed.
      /// </summary>
      private void FreshAllAppPlatformItemsMethod(List<AppModel> AppModelListTemp)
      {
          try
          {
              AllAppPlatformItems = new ObservableCollection<AppModel>(AppModelListTemp);
              if (AllAppPlatformItems.Count > 0)
              {
                  CurrentPlatformItem = AllAppPlatformItems[0];
              }
              else
              {
                  CurrentPlatformItem = null;
                  AllAppItems.Clear();
              }
          }
          catch
          {
          }
      }

      /// <summary>
      /// Builds one catalog AppModel. Apps are grouped into folders by classifyId in first-seen
      /// order, duplicate app ids are dropped, and each folder's items are kept sorted by name. The
      /// model then becomes CurrentPlatformItem. A null list or null apps array leaves everything
      /// as it was.
      /// </summary>
      public void InitAllApp(AllAppDataList applist)
      {
          if (applist != null && applist.apps != null)
          {
              AppModel tempAppModel = new Work.AppModel();

              List<AppTypeModel> AppTypeModelList = new List<AppTypeModel>();
              List<AppItemModel> AppItemModelList = new List<AppItemModel>();
              foreach (AllAppData app in applist.apps)
              {
                  // Lazy query over folders made so far; it is only run by Count() below.
                  var tempAppTypeModel = AppTypeModelList.Where(item => item.AppTypeId == app.classifyId);

                  // A new folder is built for every app but kept only when no folder with this
                  // classifyId exists yet; otherwise the existing one is used.
                  AppTypeModel typeTempModel = new AppTypeModel(this);
                  typeTempModel.AppTypeName = app.contentClassify;
                  typeTempModel.AppTypeId = app.classifyId;
                  typeTempModel.AppItems = new ObservableCollection<AppItemModel>();

                  if (tempAppTypeModel != null && tempAppTypeModel.Count() > 0)
                  {
                      typeTempModel = tempAppTypeModel.ElementAt(0);
                  }
                  else
                  {
                      // The folder is added before the app's terminal type is checked, so a folder
                      // whose apps all have unknown types stays in the list with no items;
                      // SearchAllApp skips such empty folders.
                      AppTypeModelList.Add(typeTempModel);
                  }

                  // Duplicate detection spans all folders: the first app with a given id wins, and
                  // later copies are ignored even if they belong to another classifyId.
                  var tempAppItemModel = AppItemModelList.Where(find => find.AppId == app.id);

                  if (tempAppItemModel == null || tempAppItemModel.Count() <= 0)
                  {
                      AppItemModel appmodel = new AppItemModel(typeTempModel);
                      // appProperty is matched case-insensitively against "school" and "cloud";
                      // any other value leaves AreaType at its default.
                      if (app.appProperty != null)
                      {
                          if (app.appProperty.ToLower() == "school")
                          {
                              appmodel.AreaType = (int)AppItemModel.TYPE_AREA.SCHOOL;
                          }
                          else if (app.appProperty.ToLower() == "cloud")
                          {
                              appmodel.AreaType = (int)AppItemModel.TYPE_AREA.CLOUD;
                          }
                      }
                      appmodel.IsExpire = app.expire;

                      // Terminal type mapping here: "1", "2", "web" and "h5" become 1, "3" and
                      // "pc" become 3, and "5" becomes 5. Any other value skips the app.
                      if (app.appTerminalType == "1")
                      {
                          appmodel.AppType = 1;
                      }
                      else if (app.appTerminalType == "2")
                      {
                          appmodel.AppType = 1;
                      }
                      else if (app.appTerminalType == "3")
                      {
                          appmodel.AppType = 3;
                      }
                      else if (app.appTerminalType == "5")
                      {
                          appmodel.AppType = 5;
                      }
                      else if (app.appTerminalType == "web")
                      {
                          appmodel.AppType = 1;
                      }
                      else if (app.appTerminalType == "pc")
                      {
                          appmodel.AppType = 3;
                      }
                      else if (app.appTerminalType == "h5")
                      {
                          appmodel.AppType = 1;
                      }
                      else
                      {
                          continue;
                      }

                      // The short name is preferred, with the full name used when the short one is
                      // null or blank; this name is also the sort key for InsertItemInOrder.
                      appmodel.AppName = app.shortName;
                      if (string.IsNullOrWhiteSpace(appmodel.AppName))
                      {
                          appmodel.AppName = app.name;
                      }
                      appmodel.AppIcon = app.img;
                      appmodel.AppId = app.id;
                      appmodel.AppSize = app.appSize.ToString();
                      appmodel.IsSysApp = app.sysApp;
                      appmodel.AppUrl = app.url;
                      // Copies version, exe name and registry path from the saved local config;
                      // type 3 and 5 launches rely on these fields.
                      SetLocalAppInfo(appmodel);

                      // Inserted at its sorted position within the folder; it is added to the flat
                      // list too, so later ids in this loop see it as a duplicate.
                      InsertItemInOrder(typeTempModel, appmodel);
                      AppItemModelList.Add(appmodel);
                  }
              }
              // AllAppTypeItemsBak gets its own list copy, which SearchAllApp filters from, so
              // changes to the displayed collection do not affect later searches.
              AllAppItems = new List<AppItemModel>(AppItemModelList);
              tempAppModel.AllAppTypeItems = new ObservableCollection<AppTypeModel>(AppTypeModelList);
              tempAppModel.AllAppTypeItemsBak = new List<AppTypeModel>(AppTypeModelList);
              // Assigned from the worker thread when called from InitData; the setter clears
              // IsSelected on AllAppPlatformItems first.
              CurrentPlatformItem = tempAppModel;


          }

      }

      /// <summary>
      /// Merges the user's added apps into two fixed folders, system first and personal second, and
      /// pushes them to the UI via the dispatcher. Catalog objects from AllAppItems are reused
      /// where ids match, so InitAllApp must have run first for the merged items to share state
      /// with the catalog.
      /// </summary>
      public void InitMyApp(UserAppDataList applist)
      {
          if (applist != null && applist.list != null)
          {
              List<AppItemModel> AppItemModelList = new List<AppItemModel>();

              List<AppTypeModel> AppTypeModelList = new List<AppTypeModel>();

              AppTypeModel SysTempAppTypeModel = new AppTypeModel(this);
              SysTempAppTypeModel.AppTypeName = "系统应用";
              SysTempAppTypeModel.AppTypeEditName = "系统应用";
              SysTempAppTypeModel.AppItems = new ObservableCollection<AppItemModel>();
              SysTempAppTypeModel.IsSysApp = true;

              AppTypeModel tempAppTypeModel = new AppTypeModel(this);
              tempAppTypeModel.AppTypeName = "我的应用";
              tempAppTypeModel.AppTypeEditName = "我的应用";
              tempAppTypeModel.IsSysApp = false;
              tempAppTypeModel.AppItems = new ObservableCollection<AppItemModel>();

              AppTypeModelList.Add(SysTempAppTypeModel);
              AppTypeModelList.Add(tempAppTypeModel);

              foreach (UserAppData itemData in applist.list)
              {
                  AppTypeModel temp = tempAppTypeModel;
                  // Only the exact string "true" marks a system app; any other value, including
                  // "True", goes to the personal folder.
                  if (itemData.sysApp == "true")
                  {
                      temp = SysTempAppTypeModel;
                  }
                  // Duplicate ids are checked only within the target folder, so the same id can
                  // appear once in each of the two folders.
                  var tempitem = (from item in temp.AppItems
                                  where item.AppId == itemData.id
                                  select item).ToList();
                  if (tempitem == null || tempitem.Count() <= 0)
                  {
                      var tempItemAppItem = (from item in AllAppItems
                                             where item.AppId == itemData.id
                                             select item);
                      // When the catalog already has this id, that same object is inserted here,
                      // so flags such as IsAdded, IsDownLoading and IsExpire are shared between
                      // the catalog view and the user's folders.
                      if (tempItemAppItem != null && tempItemAppItem.Count() > 0)
                      {
                          AppItemModel tempAppItem = tempItemAppItem.ElementAt(0);
                          if (tempAppItem != null)
                          {
                              tempAppItem.IsAdded = true;
                              tempAppItem.AppUrl = itemData.url;
                              // Expiry is matched case-insensitively; it is only ever set to true
                              // here, never reset to false.
                              if (itemData.expire != null && itemData.expire.ToLower() == "true")
                              {
                                  tempAppItem.IsExpire = true;
                              }
                              InsertItemInOrder(temp, tempAppItem);
                              AppItemModelList.Add(tempAppItem);
                          }
                      }
                      else
                      {
                          // Apps missing from the catalog get a fresh item built from the
                          // user-list data, with local exe info filled in as for catalog items.
                          AppItemModel tempAppItemNew = new AppItemModel(temp);
                          tempAppItemNew.AppName = itemData.name;
                          tempAppItemNew.AppIcon = itemData.icon;
                          tempAppItemNew.AppId = itemData.id;
                          tempAppItemNew.AppUrl = itemData.url;
                          SetLocalAppInfo(tempAppItemNew);

                          if (itemData.expire != null && itemData.expire.ToLower() == "true")
                          {
                              tempAppItemNew.IsExpire = true;
                          }

                          if (itemData.type != null)
                          {
                              if (itemData.type.ToLower() == "school")
                              {
                                  tempAppItemNew.AreaType = (int)AppItemModel.TYPE_AREA.SCHOOL;
                              }
                              else if (itemData.type.ToLower() == "cloud")
                              {
                                  tempAppItemNew.AreaType = (int)AppItemModel.TYPE_AREA.CLOUD;
                              }
                          }

                          // Same terminal type mapping as InitAllApp; unknown types are skipped,
                          // but only for items not found in the catalog.
                          if (itemData.appTerminalType == "1")
                          {
                              tempAppItemNew.AppType = 1;
                          }
                          else if (itemData.appTerminalType == "2")
                          {
                              tempAppItemNew.AppType = 1;
                          }
                          else if (itemData.appTerminalType == "3")
                          {
                              tempAppItemNew.AppType = 3;
                          }
                          else if (itemData.appTerminalType == "5")
                          {
                              tempAppItemNew.AppType = 5;
                          }
                          else if (itemData.appTerminalType == "web")
                          {
                              tempAppItemNew.AppType = 1;
                          }
                          else if (itemData.appTerminalType == "pc")
                          {
                              tempAppItemNew.AppType = 3;
                          }
                          else if (itemData.appTerminalType == "h5")
                          {
                              tempAppItemNew.AppType = 1;
                          }
                          else
                          {
                              continue;
                          }

                          InsertItemInOrder(temp, tempAppItemNew);

                          AppItemModelList.Add(tempAppItemNew);
                      }
                  }
              }
              FreshMyAppDelegate freshMyAppsDel = new FreshMyAppDelegate(FreshMyAppMethod);
              // Without a running WPF application or dispatcher, the folders are never pushed,
              // though the flat lists below are still updated.
              if (Application.Current != null && Application.Current.Dispatcher != null)
              {
                  //客户端要求系统应用为空则不显示
                  if (SettingsFactory.CurrentSettings.IsObneza)
                  {
                      // With the IsObneza setting on, the system folder is collapsed when it ended
                      // up with no apps.
                      if (SysTempAppTypeModel.AppItems == null || SysTempAppTypeModel.AppItems.Count == 0)
                      {
                          SysTempAppTypeModel.PanelVisibility = Visibility.Collapsed;
                      }
                  }
                  // BeginInvoke is asynchronous, so MyAppTypeItems changes later on the UI thread,
                  // while AllMyItems below is already set on this thread.
                  Application.Current.Dispatcher.BeginInvoke(freshMyAppsDel, AppTypeModelList);
              }

              // AllMyItemsSearch is made the same list object as AllMyItems, not a copy.
              AllMyItems = new List<AppItemModel>(AppItemModelList);
              AllMyItemsSearch = AllMyItems;
          }
          else
          {
              // A null result is shown as an empty list, which FreshMyAppMethod turns into a
              // single default folder.
              FreshMyAppDelegate freshMyAppsDel = new FreshMyAppDelegate(FreshMyAppMethod);
              if (Application.Current != null && Application.Current.Dispatcher != null)
              {
                  Application.Current.Dispatcher.BeginInvoke(freshMyAppsDel, new List<AppTypeModel>());
              }
          }
      }


      /// <summary>
      /// 客户端应用（3、5）的版本、执行文件名和安装路径取自本地保存的应用列表
      /// </summary>
      private void SetLocalAppInfo(AppItemModel appmodel)
      {
          // Without a loaded local config, the item keeps whatever version, exe name and path it
          // already had.
          if (LocalAppManager.Mnger.AppConfig == null || LocalAppManager.Mnger.AppConfig.AppTypeItems == null)
          {
              return;
          }
          // Flattens every saved folder's items and takes the first with the same AppId; folders
          // with null item lists are skipped.
          var saved = (from type in LocalAppManager.Mnger.AppConfig.AppTypeItems
                       where type.AppItems != null
                       from item in type.AppItems
                       where item.AppId == appmodel.AppId
                       select item).FirstOrDefault();
          if (saved != null)
          {
              appmodel.AppVer = saved.AppVer;
              appmodel.AppExeName = saved.AppExeName;
              // The saved AppExePath goes into AppPath, which CheckRegAndFindFile later splits
              // into a registry key and value name.
              appmodel.AppPath = saved.AppExePath;
          }
      }

      /// <summary>
      /// Sorted insert by AppName: a binary search over the folder's items picks the index. It
      /// needs AppItems non-null and already sorted, which holds when every insert goes through
      /// here. For an empty folder the search range is 0 to -1, so the item goes at index 0.
      /// </summary>
      public void InsertItemInOrder(AppTypeModel typeTempModel, AppItemModel appmodel)
      {
          var index = GetIndexInSorted(typeTempModel.AppItems, appmodel, 0, typeTempModel.AppItems.Count - 1);
          typeTempModel.AppItems.Insert(index, appmodel);
      }

      /// <summary>
      /// Recursive binary search using string.CompareTo. When s passes e, s is the insertion point;
      /// an equal name returns that position, so the new item goes before the existing one.
      /// Example: names A, C, E and new D: mid 1 (C &lt; D) gives range 2..2, mid 2 (E &gt; D)
      /// gives range 2..1, so it returns 2, before E. Every compared AppName must be non-null.
      /// </summary>
      private int GetIndexInSorted(ObservableCollection<AppItemModel> appItems, AppItemModel appmodel, int s, int e)
      {
          //方案一：假设当函数调用的参数s > e时则返回s的值作为要插入的位置
          if (s > e)
          {
              return s;
          }
          var mid = (s + e) / 2;
          if (appItems[mid].AppName.CompareTo(appmodel.AppName) == 0)
          {
              return mid;
          }
          else if (appItems[mid].AppName.CompareTo(appmodel.AppName) > 0)
          {
              return GetIndexInSorted(appItems, appmodel, s, mid - 1);
          }
          else if (appItems[mid].AppName.CompareTo(appmodel.AppName) < 0)
          {
              return GetIndexInSorted(appItems, appmodel, mid + 1, e);
          }
          return 0;
      }

      /// <summary>
      /// Runs on the UI thread through the dispatcher. An empty list produces one placeholder
      /// folder marked IsDefaultFolder "1", the marker AddAppToMyApp looks for, and clears
      /// AllMyItems; a non-empty list replaces MyAppTypeItems. Exceptions are swallowed.
      /// </summary>
      private void FreshMyAppMethod(List<AppTypeModel> AppTypeModelListTemp)
      {
          try
          {
              if (AppTypeModelListTemp.Count == 0)
              {
                  AppTypeModel TempItem = new AppTypeModel(this);
                  TempItem.AppTypeName = "默认";
                  TempItem.IsDefaultFolder = "1";
                  TempItem.IsSysApp = true;
                  MyAppTypeItems.Clear();
                  MyAppTypeItems.Add(TempItem);
                  // While AllMyItemsSearch still shares this list object, clearing it empties
                  // both.
                  AllMyItems.Clear();
              }
              else
              {
                  // Replacing the collection raises MyAppTypeItems change notification, so
                  // bindings pick up the new folders.
                  MyAppTypeItems = new ObservableCollection<AppTypeModel>(AppTypeModelListTemp);
              }
          }
          catch
          {
          }
      }

      /// <summary>
      /// Insertion sort by Sort, ascending; an item goes after the last entry whose Sort is less
      /// than or equal to its own, so equal keys keep input order. Example: Sort values 3, 1, 3'
      /// give [3], then [1, 3], then [1, 3, 3'].
      /// </summary>
      private List<AppTypeModel> SortView(List<AppTypeModel> AppTypeModelListTemp)
      {
          List<AppTypeModel> ReturnList = new List<AppTypeModel>();
          foreach (AppTypeModel item in AppTypeModelListTemp)
          {
              for (int i = ReturnList.Count - 1; i >= 0; i--)
              {
                  if (item.Sort >= ReturnList[i].Sort)
                  {
                      ReturnList.Insert(i + 1, item);
                      break;
                  }
              }
              // Reached when no earlier entry has a Sort less than or equal to this one, including
              // the very first item, so it goes to the front.
              if (!ReturnList.Contains(item))
              {
                  ReturnList.Insert(0, item);
              }
          }
          return ReturnList;
      }

      /// <summary>
      /// Exe names launched by OpenAppExe, shared across all instances; a relaunched name is moved
      /// to the end, so the list holds each name once, most recent last.
      /// </summary>
      private static List<string> openedApp = new List<string>();
      public static List<string> OpenedApp
      {
          get { return MoreAppViewModel.openedApp; }
          set { MoreAppViewModel.openedApp = value; }
      }

      /// <summary>
      /// Every download started from a click is added here; InitDownLoadAppListData walks it after
      /// each reload.
      /// </summary>
      private List<AppDownLoadStoreViewModel> downLoadAppList = new List<AppDownLoadStoreViewModel>();
      public List<AppDownLoadStoreViewModel> DownLoadAppList
      {
          get { return downLoadAppList; }
          set { downLoadAppList = value; }
      }

      private bool isBusy;
      /// <summary>
      /// The setter writes the visibility backing field directly and raises both notifications, so
      /// BusyIndicatorVisibility always follows IsBusy without running its own setter.
      /// </summary>
      public bool IsBusy
      {
          get
          {
              return isBusy;
          }
          set
          {
              isBusy = value;
              if (isBusy)
              {
                  busyIndicatorVisibility = Visibility.Visible;
              }
              else
              {
                  busyIndicatorVisibility = Visibility.Collapsed;
              }

              RaisePropertyChanged("IsBusy");
              RaisePropertyChanged("BusyIndicatorVisibility");
          }
      }

      private Visibility busyIndicatorVisibility = Visibility.Collapsed;
      public Visibility BusyIndicatorVisibility
      {
          get
          {
              return busyIndicatorVisibility;
          }
          set
          {
              busyIndicatorVisibility = value;
              RaisePropertyChanged("BusyIndicatorVisibility");
          }
      }

      /// <summary>
      /// Boxed object used as the Monitor lock around InstallAppList; the lock's identity is this
      /// object, so it must not be reassigned while locked.
      /// </summary>
      public object InstallLocker = 0;
      private List<AppInsrallStoreViewModel> installAppList = new List<AppInsrallStoreViewModel>();
      public List<AppInsrallStoreViewModel> InstallAppList
      {
          get { return installAppList; }
          set { installAppList = value; }
      }

      private bool isInstallBusy;
      /// <summary>
      /// Mirrors IsBusy for the install indicator, writing the visibility backing field and raising
      /// both notifications.
      /// </summary>
      public bool IsInstallBusy
      {
          get
          {
              return isInstallBusy;
          }
          set
          {
              isInstallBusy = value;
              if (isInstallBusy)
              {
                  installBusyIndicatorVisibility = Visibility.Visible;
              }
              else
              {
                  installBusyIndicatorVisibility = Visibility.Collapsed;
              }

              RaisePropertyChanged("IsInstallBusy");
              RaisePropertyChanged("InstallBusyIndicatorVisibility");
          }
      }

      private Visibility installBusyIndicatorVisibility = Visibility.Collapsed;
      public Visibility InstallBusyIndicatorVisibility
      {
          get
          {
              return installBusyIndicatorVisibility;
          }
          set
          {
              installBusyIndicatorVisibility = value;
              RaisePropertyChanged("InstallBusyIndicatorVisibility");
          }
      }

      /// <summary>
      /// After a reload, each in-flight download is pointed at the new item object with the same
      /// id, but only when version and size still match; progress is copied across, and mismatches
      /// are stopped. Catalog items are rebound first and user items second, so for an id in both
      /// lists the second pass decides.
      /// </summary>
      public void InitDownLoadAppListData()
      {
          foreach (AppDownLoadStoreViewModel item in DownLoadAppList)
          {
              var temp = (from findItem in AllAppItems where findItem.AppId == item.AppItem.AppId select findItem);
              if (temp != null && temp.Count() > 0)
              {
                  // Version and size together decide whether the running download still matches
                  // the newly listed package.
                  if (temp.ElementAt(0).AppVer == item.AppItem.AppVer && temp.ElementAt(0).AppSize == item.AppItem.AppSize)
                  {
                      item.AppItem.IsDownLoading = true;
                      temp.ElementAt(0).AppCurrentSize = item.AppItem.AppCurrentSize;
                      item.AppItem = temp.ElementAt(0);
                  }
                  else
                  {
                      item.StopDownLoad();
                  }
              }
          }

          foreach (AppDownLoadStoreViewModel item in DownLoadAppList)
          {
              var temp = (from findItem in AllMyItems where findItem.AppId == item.AppItem.AppId select findItem);
              if (temp != null && temp.Count() > 0)
              {
                  if (temp.ElementAt(0).AppVer == item.AppItem.AppVer && temp.ElementAt(0).AppSize == item.AppItem.AppSize)
                  {
                      temp.ElementAt(0).AppCurrentSize = item.AppItem.AppCurrentSize;
                      item.AppItem = temp.ElementAt(0);
                      item.AppItem.IsDownLoading = true;
                  }
                  else
                  {
                      item.StopDownLoad();
                  }
              }
          }
      }

      /// <summary>
      /// Same rebinding as InitDownLoadAppListData for installs, done under InstallLocker so the
      /// install list is not walked while other code holding the lock changes it.
      /// </summary>
      public void InitInstallAppListData()
      {
          try
          {
              Monitor.Enter(InstallLocker);
              foreach (AppInsrallStoreViewModel item in InstallAppList)
              {
                  var temp = (from findItem in AllAppItems where findItem.AppId == item.AppItem.AppId select findItem);
                  if (temp != null && temp.Count() > 0)
                  {
                      if (temp.ElementAt(0).AppVer == item.AppItem.AppVer && temp.ElementAt(0).AppSize == item.AppItem.AppSize)
                      {
                          temp.ElementAt(0).AppCurrentSize = item.AppItem.AppCurrentSize;
                          item.AppItem = temp.ElementAt(0);
                          item.AppItem.IsInstalling = true;
                      }
                      else
                      {
                          item.StopInstall();
                      }
                  }
              }


              foreach (AppInsrallStoreViewModel item in InstallAppList)
              {
                  var temp = (from findItem in AllMyItems where findItem.AppId == item.AppItem.AppId select findItem);
                  if (temp != null && temp.Count() > 0)
                  {
                      if (temp.ElementAt(0).AppVer == item.AppItem.AppVer && temp.ElementAt(0).AppSize == item.AppItem.AppSize)
                      {
                          temp.ElementAt(0).AppCurrentSize = item.AppItem.AppCurrentSize;
                          item.AppItem = temp.ElementAt(0);
                          item.AppItem.IsInstalling = true;
                      }
                      else
                      {
                          item.StopInstall();
                      }
                  }
              }
          }
          catch (Exception ex)
          {
              // Errors are logged; finally still releases the lock.
              DrariBex_Core_Log.WriteLog(ex, "", "", true);
          }
          finally
          {
              Monitor.Exit(InstallLocker);
          }

      }

      /// <summary>
      /// Reloads the local config before saving the current folders, so the save starts from what
      /// is on disk rather than a stale in-memory copy.
      /// </summary>
      public void SaveMyAppList()
      {
          LocalAppManager.Mnger.InitData();
          LocalAppManager.Mnger.Save(MyAppTypeItems.ToList());
      }

      /// <summary>
      /// Adds an item to the user's folders by SchoolNo: "cyjxt" and "szjxt" go to the default
      /// folder or the folder whose AppTypeId matches finalParentId, "dx" goes by IsDefaultFolder,
      /// and all others go by system flag. The item is also appended to AllMyItems when its id is
      /// not there yet.
      /// </summary>
      public void AddAppToMyApp(AppItemModel appitem, string finalParentId)
      {
          if (SettingsFactory.CurrentSettings.SchoolNo == "cyjxt" || SettingsFactory.CurrentSettings.SchoolNo == "szjxt")
          {
              var addedItems = (from item in MyAppTypeItems
                                from appi in item.AppItems
                                where appi.AppId == appitem.AppId
                                select appi);
              // For these two SchoolNo values the add only happens when the id is in no folder yet
              // and at least one folder exists.
              if ((addedItems == null || addedItems.Count() == 0) && (MyAppTypeItems != null && MyAppTypeItems.Count != 0))
              {
                  appitem.IsAdded = true;
                  // A blank parent id means the item goes to the folder marked IsDefaultFolder
                  // "1", which FreshMyAppMethod creates when the user has no folders.
                  if (string.IsNullOrWhiteSpace(finalParentId))
                  {
                      var parents = MyAppTypeItems.Where(findParent => findParent.IsDefaultFolder == "1");
                      if (parents != null && parents.Count() > 0)
                      {
                          AppTypeModel parent = parents.ElementAt(0);
                          appitem.ParentVM = parent;
                          InsertItemInOrder(parent, appitem);
                          // The target folder is made visible, since InitMyApp may have collapsed
                          // an empty folder, and CallChanged lets bindings refresh.
                          parent.PanelVisibility = Visibility.Visible;
                          parent.CallChanged();
                      }
                  }
                  else
                  {
                      var parents = MyAppTypeItems.Where(findParent => findParent.AppTypeId == finalParentId);
                      if (parents != null && parents.Count() > 0)
                      {
                          AppTypeModel parent = parents.ElementAt(0);
                          appitem.ParentVM = parent;
                          InsertItemInOrder(parent, appitem);
                          parent.PanelVisibility = Visibility.Visible;
                          parent.CallChanged();
                      }
                  }
              }
          }
          else if (SettingsFactory.CurrentSettings.SchoolNo == "dx")
          {
              // The folder is chosen by comparing IsDefaultFolder with the item's IsDefault turned
              // to a string.
              var folders = MyAppTypeItems.Where(item => item.IsDefaultFolder == appitem.IsDefault.ToString());
              if (folders != null && folders.Count() != 0)
              {
                  AppTypeModel folder = folders.ElementAt(0);
                  InsertItemInOrder(folder, appitem);
                  appitem.ParentVM = folder;
                  appitem.IsAdded = true;
                  folder.CallChanged();
              }
          }
          else
          {
              // Takes the first folder, in list order, whose IsSysApp equals the item's or that is
              // marked default "1"; InitMyApp puts the system folder first, so list order decides
              // between matches.
              var folders = MyAppTypeItems.Where(item => item.IsSysApp == appitem.IsSysApp || item.IsDefaultFolder == "1");
              if (folders != null && folders.Count() != 0)
              {
                  AppTypeModel folder = folders.ElementAt(0);
                  InsertItemInOrder(folder, appitem);
                  appitem.ParentVM = folder;
                  appitem.IsAdded = true;
                  folder.CallChanged();
              }
          }

          // Runs for every branch, even when no folder matched, so AllMyItems can contain items
          // not placed in any folder.
          var myItem = AllMyItems.Where(findItem => findItem.AppId == appitem.AppId);
          if (myItem == null || myItem.Count() == 0)
          {
              AllMyItems.Add(appitem);
          }
      }

      /// <summary>
      /// Raised only for AppType 2 items, just before the open-app message is sent.
      /// </summary>
      public event Action<AppItemModel> AppItemClicked;

      /// <summary>
      /// Entry point for a click on any item. It optionally logs the event, blocks expired apps
      /// with an alert, and then branches by AppType: 3 runs a cached package, 5 runs a
      /// registry-located install, 1 opens a URL, and 2 raises AppItemClicked. Any other AppType
      /// does nothing.
      /// </summary>
      public void AppItemClick(AppItemModel appitem)
      {
          if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.OpenAppItem))
          {
              BigDataLogger.LoggerInstance.DoLog(EventIds.OpenAppItem, ModuleIds.AppModule, "", appitem.AppId, ObjectTypes.AppId, "", "");
          }
          //更新的时候要注意应用编辑这里的点击事件

          if (appitem.IsExpire)
          {
              TipAlert TipAlert = new TipAlert(MessageBoxState.Alert, "此应用已过期", App.Current.MainWindow);
              TipAlert.ShowDialog();
              return;
          }

          if (appitem.AppType == 3)
          {
              // While a package is being extracted, clicks only show a notice.
              if (appitem.IsUnZip)
              {
                  TipAlert TipAlert = new TipAlert(MessageBoxState.Alert, "应用正在解压,请耐心等候。", App.Current.MainWindow);
                  TipAlert.ShowDialog();
                  return;
              }
              // A click during download offers to cancel; on yes, every download entry for this id
              // is stopped and both flags are cleared. The click never launches while downloading.
              if (appitem.IsDownLoading)
              {
                  TipAlert TipAlert = new TipAlert(MessageBoxState.YesNo, "应用正在下载,要中止下载吗？中止下载将丢失已有的下载进度。", App.Current.MainWindow);
                  bool? resDia = TipAlert.ShowDialog();
                  if (resDia == true)
                  {
                      var tempDownLoad = (from item in DownLoadAppList where item.AppItem.AppId == appitem.AppId select item);
                      if (tempDownLoad != null && tempDownLoad.Count() > 0)
                      {
                          foreach (AppDownLoadStoreViewModel item in tempDownLoad.ToList())
                          {
                              if (item.AppItem.AppId == appitem.AppId)
                              {
                                  item.StopDownLoad();
                              }
                          }
                      }
                      appitem.IsDownLoading = false;
                      appitem.IsUnZip = false;
                  }
                  return;
              }
              // Every "v" is removed after lowering, so "V1.2.0" becomes "1.2.0"; this is also the
              // folder name the package is looked up under.
              string checkVer = appitem.AppVer.ToLower().Contains("v") ? appitem.AppVer.ToLower().Replace("v", "") : appitem.AppVer.ToLower();

              string tempFindVer = ApplicationDataCacheDir.AppStoreInstallDir + "\\" + appitem.AppId + "\\" + checkVer;
              // Downloads when the listed version is newer than the highest numeric version folder
              // cached for this app and its own folder is missing. Example: AppVer "1.3" with only
              // folder "1.2" cached: CheckUpdate("1.3", "1.2") is true and folder 1.3 is missing,
              // so a download starts; with no folders at all the baseline is "-1", so any numeric
              // version downloads.
              if (CheckUpdate(checkVer, SearchVersionInfo(appitem)) && !Directory.Exists(tempFindVer) && !appitem.IsDownLoading)
              {
                  AppDownLoadStoreViewModel tempItem = new AppDownLoadStoreViewModel(appitem, this);

                  DownLoadAppList.Add(tempItem);


                  tempItem.StartDownLoad();
              }
              else
              {
                  try
                  {
                      // Otherwise the package is run from its cached version folder; launch errors
                      // are logged rather than shown.
                      OpenAppExe(appitem);
                  }
                  catch (Exception ex)
                  {
                      DrariBex_Core_Log.WriteLog(ex, "AppItemClick方法失败： ", "", true);
                  }
              }
          }
          else if (appitem.AppType == 5)
          {
              if (appitem.IsInstalling)
              {
                  TipAlert TipAlert = new TipAlert(MessageBoxState.Alert, "应用正在安装,请耐心等候。", App.Current.MainWindow);
                  TipAlert.ShowDialog();
                  return;
              }
              if (appitem.IsDownLoading)
              {
                  TipAlert TipAlert = new TipAlert(MessageBoxState.YesNo, "应用正在下载,要中止下载吗？中止下载将丢失已有的下载进度。", App.Current.MainWindow);
                  bool? resDia = TipAlert.ShowDialog();
                  if (resDia == true)
                  {
                      var tempDownLoad = (from item in DownLoadAppList where item.AppItem.AppId == appitem.AppId select item);
                      if (tempDownLoad != null && tempDownLoad.Count() > 0)
                      {
                          foreach (AppDownLoadStoreViewModel item in tempDownLoad.ToList())
                          {
                              if (item.AppItem.AppId == appitem.AppId)
                              {
                                  item.StopDownLoad();
                              }
                          }
                      }
                      appitem.IsDownLoading = false;
                      appitem.IsUnZip = false;
                  }
                  return;
              }

              string checkVer = appitem.AppVer.ToLower().Contains("v") ? appitem.AppVer.ToLower().Replace("v", "") : appitem.AppVer.ToLower();

              string installPath;

              string newestVer = "-1";

              // An install that cannot be found through the registry goes to
              // CheckStateAndDoMethod, which downloads it unless a download or install is already
              // running.
              if (!CheckRegAndFindFile(appitem, out installPath))
              {
                  CheckStateAndDoMethod(appitem);
                  return;
              }

              // For this exe name, this fixed version string is the comparison baseline when no
              // cached version folder exists.
              if (appitem.AppExeName == "TPlatform.exe")
              {
                  newestVer = "5.0.4.2";
              }
              string installDirVerTemp = SearchVersionInfo(appitem);
              // Compares the listed version with the highest cached version folder, or with the
              // baseline when none exists. With baseline "-1", any numeric listed version counts
              // as newer and triggers a download.
              if (CheckUpdate(checkVer, installDirVerTemp == "-1" ? newestVer : installDirVerTemp))
              {
                  CheckStateAndDoMethod(appitem);
              }
              else
              {
                  try
                  {
                      // Up to date: the exe is searched for under the registry-derived install
                      // directory and started.
                      OpenAppExe(appitem, installPath);
                  }
                  catch (Exception ex)
                  {
                      DrariBex_Core_Log.WriteLog(ex, "AppItemClick方法失败： ", "", true);
                  }
              }
          }
          else if (appitem.AppType == 1)
          {
              // A web app without a URL only shows a notice; with a URL, the browser helper is
              // chosen by whether HttpServerWithContext is configured.
              if (!string.IsNullOrWhiteSpace(appitem.AppUrl))
              {
                  if (string.IsNullOrWhiteSpace(SettingsFactory.CurrentSettings.HttpServerWithContext))
                  {
                      ServiceUtils.OpenCenterBrowseByUrlApp(appitem.AppUrl, appitem.AppName, false);
                  }
                  else
                  {
                      ServiceUtils.openBrowseByUrlApp(appitem.AppUrl, appitem.AppName);
                  }
              }
              else
              {
                  TipAlert TipAlert = new TipAlert(MessageBoxState.Alert, "请登录网页端查看详情", App.Current.MainWindow);
                  TipAlert.ShowDialog();
                  return;
              }
          }
          else if (appitem.AppType == 2)
          {
              if (AppItemClicked != null)
              {
                  AppItemClicked(appitem);
              }

              // Handlers run first, then the open-app message is sent with a null payload.
              XMessageManager.MessageMnger.SendMsg_OpenAppView(null);
          }
      }

      /// <summary>
      /// Starts a download unless one is already downloading or installing. During install it only
      /// alerts; during download it offers the same cancel dialog as AppItemClick.
      /// </summary>
      private void CheckStateAndDoMethod(AppItemModel appitem)
      {
          if (!appitem.IsDownLoading && !appitem.IsInstalling)
          {
              AppDownLoadStoreViewModel tempItem = new AppDownLoadStoreViewModel(appitem, this);
              DownLoadAppList.Add(tempItem);
              tempItem.StartDownLoad();
          }
          else
          {
              if (appitem.IsInstalling)
              {
                  TipAlert TipAlert = new TipAlert(MessageBoxState.Alert, "应用正在安装,请耐心等候。", App.Current.MainWindow);
                  TipAlert.ShowDialog();
              }
              else
              {
                  TipAlert TipAlert = new TipAlert(MessageBoxState.YesNo, "应用正在下载,要中止下载吗？中止下载将丢失已有的下载进度。", App.Current.MainWindow);
                  bool? resDia = TipAlert.ShowDialog();
                  if (resDia == true)
                  {
                      var tempDownLoad = (from item in DownLoadAppList where item.AppItem.AppId == appitem.AppId select item);
                      if (tempDownLoad != null && tempDownLoad.Count() > 0)
                      {
                          foreach (AppDownLoadStoreViewModel item in tempDownLoad.ToList())
                          {
                              if (item.AppItem.AppId == appitem.AppId)
                              {
                                  item.StopDownLoad();
                              }
                          }
                      }
                      appitem.IsDownLoading = false;
                      appitem.IsUnZip = false;
                  }
              }
          }
      }

      /// <summary>
      /// Returns the name of the highest all-numeric subfolder under AppStoreInstallDir\AppId, or
      /// "-1" when the folder is missing or has none. Folder names such as "beta" or "1..2" fail
      /// int.TryParse on some segment and are skipped.
      /// </summary>
      private string SearchVersionInfo(AppItemModel appitem)
      {
          string tempVerNewestStr = "-1";
          string tempFindDir = ApplicationDataCacheDir.AppStoreInstallDir + "\\" + appitem.AppId;
          if (!Directory.Exists(tempFindDir))
              return tempVerNewestStr;
          DirectoryInfo dirFind = new DirectoryInfo(tempFindDir);
          DirectoryInfo[] tempArr = dirFind.GetDirectories();
          if (tempArr != null && tempArr.Length > 0)
          {
              foreach (DirectoryInfo item in tempArr)
              {
                  try
                  {
                      string[] tempChekArr = item.Name.Split('.');
                      // The current best is split again for each folder, since it may have changed
                      // on the previous pass.
                      string[] tempNewestArr = tempVerNewestStr.Split('.');
                      if (tempChekArr != null && tempChekArr.Length > 0)
                      {
                          bool IsNumber = true;
                          foreach (string eleStr in tempChekArr)
                          {
                              int tempIntParse = 0;
                              if (!int.TryParse(eleStr, out tempIntParse))
                              {
                                  IsNumber = false;
                              }
                          }

                          //若文件夹不是纯数字类型则不进行比对
                          if (!IsNumber)
                          {
                              continue;
                          }

                          // Segment-by-segment comparison; a missing segment counts as -1. A
                          // folder becomes the new best as soon as one of its segments is larger.
                          // Example: best "-1", then "2.0.1" (2 > -1) becomes best; then "2.1.0"
                          // (2 = 2, then 1 > 0) becomes best.
                          for (int i = 0; i < Math.Max(tempChekArr.Length, tempNewestArr.Length); i++)
                          {
                              int tempCheckCompareMaxLength = -1;
                              if (tempChekArr.Length > i)
                              {
                                  tempCheckCompareMaxLength = int.Parse(tempChekArr[i]);
                              }
                              int tempCompareMaxLength = -1;
                              if (tempNewestArr.Length > i)
                              {
                                  tempCompareMaxLength = int.Parse(tempNewestArr[i]);
                              }
                              if (tempCheckCompareMaxLength > tempCompareMaxLength)
                              {
                                  tempVerNewestStr = item.Name;
                                  break;
                              }
                          }
                      }
                  }
                  catch
                  {
                      // A folder that fails during comparison is skipped and the search continues
                      // with the rest.
                      continue;
                  }

              }
          }
          return tempVerNewestStr;
      }

      /// <summary>
      /// Returns true when some dot-separated segment of verCheck is larger than the same segment
      /// of oldVer, with a missing segment counted as -1. Examples: ("1.2.0", "-1") is true at the
      /// first segment; ("1.2", "1.2") is false; ("1.2", "1.2.0") is false because -1 &lt; 0 at the
      /// third segment.
      /// </summary>
      private bool CheckUpdate(string verCheck, string oldVer)
      {
          // Strips "v" so inputs like "V2.0" can be parsed; oldVer is used as given.
          if (verCheck.ToLower().Contains("v"))
          {
              verCheck = verCheck.ToLower().Replace("v", "");
          }
          string[] checkArr = verCheck.Split('.');
          string[] oldVerArr = oldVer.Split('.');

          for (int i = 0; i < Math.Max(checkArr.Length, oldVerArr.Length); i++)
          {
              int compareMaxLength = -1;
              if (checkArr.Length > i)
              {
                  // int.Parse throws FormatException on a non-numeric segment; it is not caught
                  // here, so it reaches the caller.
                  compareMaxLength = int.Parse(checkArr[i]);
              }
              int checkCompareMaxLength = -1;
              if (oldVerArr.Length > i)
              {
                  checkCompareMaxLength = int.Parse(oldVerArr[i]);
              }
              if (compareMaxLength > checkCompareMaxLength)
              {
                  return true;
              }
          }

          return false;
      }

      /// <summary>
      /// Treats AppPath as a full registry path: the directory part is the key name and the last
      /// part is the value name. The value's data is taken as the install location, a trailing exe
      /// name is cut off, and the result counts as found only if that directory exists. Any
      /// exception is logged and gives false.
      /// </summary>
      private bool CheckRegAndFindFile(AppItemModel appitem, out string installPath)
      {
          installPath = null;
          try
          {
              // Both the registry path and the exe name are needed; without either the app is
              // treated as not installed.
              if (string.IsNullOrWhiteSpace(appitem.AppPath) || string.IsNullOrWhiteSpace(appitem.AppExeName))
              {
                  return false;
              }
              var RegistryKeyStr = Path.GetDirectoryName(appitem.AppPath);
              var RegistryValueStr = Path.GetFileName(appitem.AppPath);

              // Registry.GetValue returns null when the value does not exist and throws when the
              // key name does not start with a valid root hive; the catch below turns that into
              // false.
              var applibPath = Registry.GetValue(RegistryKeyStr, RegistryValueStr, null);
              if (applibPath != null)
              {
                  // A value that is not a string makes this cast throw, which is also logged and
                  // returns false.
                  installPath = (string)applibPath;
                  //修复换行文件路径可能错误
                  if (installPath.Contains(appitem.AppExeName) && installPath.IndexOf(appitem.AppExeName) == installPath.Length - appitem.AppExeName.Length) //控制文件名最后一个相同,剪切
                  {
                      // Only when the exe name's first occurrence sits at the very end is it cut
                      // off. Example: "C:\Apps\Foo\foo.exe" with exe name "foo.exe" becomes
                      // "C:\Apps\Foo\", and the trim then removes the trailing backslash.
                      installPath = installPath.Remove(installPath.IndexOf(appitem.AppExeName));
                  }
                  //修复换行文件路径可能错误
                  installPath = installPath.Trim('\\');
                  // A registry entry whose directory is gone is treated like a missing install,
                  // which leads back to a download.
                  if (Directory.Exists(installPath))//控制文件夹存在，进行下一步
                  {
                      return true;
                  }
              }
              return false;
          }
          catch (Exception ex)
          {
              DrariBex_Core_Log.WriteLog(ex, "CheckRegAndFindFile方法失败： ", "", true);
              return false;
          }
      }


      /// <summary>
      /// Launches a downloaded package from AppStoreInstallDir\AppId\version. When the folder or
      /// exe is missing, or the start fails, the user is offered deletion of the whole AppId
      /// folder; after that SearchVersionInfo returns "-1", so the next click downloads again.
      /// </summary>
      private void OpenAppExe(AppItemModel appitem)
      {
          if (appitem.AppExeName.Contains(".exe") && appitem.AppExeName.LastIndexOf(".exe") == (appitem.AppExeName.Length - 4))//判断文件以exe结尾
          {
              appitem.AppExeName.Remove((appitem.AppExeName.Length - 4));
          }

          string temp = appitem.AppVer.ToLower().Contains("v") ? appitem.AppVer.ToLower().Replace("v", "") : appitem.AppVer.ToLower();
          // Same version folder name that AppItemClick checked with Directory.Exists before
          // choosing to launch.
          string installTempPath = ApplicationDataCacheDir.AppStoreInstallDir + "\\" + appitem.AppId + "\\" + temp;

          if (!Directory.Exists(installTempPath))
          {
              TipAlert TipAlert = new TipAlert(MessageBoxState.YesNo, "未找到启动程序，是否清理相关目录以便重新下载？", App.Current.MainWindow);
              bool? resTip = TipAlert.ShowDialog();
              if (resTip == true)
              {
                  if (Directory.Exists(ApplicationDataCacheDir.AppStoreInstallDir + "\\" + appitem.AppId))
                  {
                      Directory.Delete(ApplicationDataCacheDir.AppStoreInstallDir + "\\" + appitem.AppId, true);
                  }
              }
              return;
          }

          DirectoryInfo dirFind = new DirectoryInfo(installTempPath);
          // Searches the version folder and all its subfolders for the exact exe file name and
          // uses the first match.
          FileInfo[] arrfind = dirFind.GetFiles(appitem.AppExeName, SearchOption.AllDirectories);
          if (arrfind == null || arrfind.Length == 0)
          {
              TipAlert TipAlert = new TipAlert(MessageBoxState.YesNo, "未找到启动程序，是否清理相关目录以便重新下载？", App.Current.MainWindow);
              bool? resTip = TipAlert.ShowDialog();
              if (resTip == true)
              {
                  if (Directory.Exists(ApplicationDataCacheDir.AppStoreInstallDir + "\\" + appitem.AppId))
                  {
                      Directory.Delete(ApplicationDataCacheDir.AppStoreInstallDir + "\\" + appitem.AppId, true);
                  }
              }
              return;
          }

          var installPath = arrfind[0].FullName;
          // The open id, user name and password are each passed through
          // CryptUtil.ThreeDesEncryptHEX and appended as arguments of the form: space, ParamTypes
          // member name, space, quoted value.
          string openID = CryptUtil.ThreeDesEncryptHEX(SettingsFactory.CurrentSettings.OpenId);
          string user = CryptUtil.ThreeDesEncryptHEX(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.username);
          string password = CryptUtil.ThreeDesEncryptHEX(GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.password);
          StringBuilder sb = new StringBuilder();

          sb.Append(" " + Enum.GetName(typeof(ParamTypes), ParamTypes.OpenID) + " \"" + openID + "\"");
          sb.Append(" " + Enum.GetName(typeof(ParamTypes), ParamTypes.UserName) + " \"" + user + "\"");
          sb.Append(" " + Enum.GetName(typeof(ParamTypes), ParamTypes.PassWord) + " \"" + password + "\"");


          Process process = new Process();
          // Started through the shell with a hidden window style requested; the launched program's
          // own windows decide what the user sees.
          process.StartInfo.UseShellExecute = true;
          process.StartInfo.FileName = installPath;
          process.StartInfo.Arguments = sb.ToString();


          process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
          try
          {
              process.Start();
          }
          catch
          {
              TipAlert TipAlert = new TipAlert(MessageBoxState.YesNo, "程序未能正常启动，是否清理相关目录以便重新下载？", App.Current.MainWindow);
              bool? resTip = TipAlert.ShowDialog();
              if (resTip == true)
              {
                  if (Directory.Exists(ApplicationDataCacheDir.AppStoreInstallDir + "\\" + appitem.AppId))
                  {
                      Directory.Delete(ApplicationDataCacheDir.AppStoreInstallDir + "\\" + appitem.AppId, true);
                  }
              }
              return;
          }

          // Removing before adding keeps one entry per exe name, with the latest launch at the
          // end.
          if (OpenedApp.Contains(appitem.AppExeName))
          {
              OpenedApp.Remove(appitem.AppExeName);
          }

          OpenedApp.Add(appitem.AppExeName);
      }

      /// <summary>
      /// Launches an installed client from the registry-derived directory, with the same argument
      /// format as the cached-package launch. Failures only show an error alert; nothing is deleted
      /// here, since the directory belongs to an installed program.
      /// </summary>
      private void OpenAppExe(AppItemModel appitem, string installPath)
      {
          if (!Directory.Exists(installPath))
          {
              TipAlert TipAlert = new TipAlert(MessageBoxState.Error, "未找到启动程序，请尝试重新加载安装", App.Current.MainWindow);
              TipAlert.ShowDialog();
              return;
          }

          DirectoryInfo dirFind = new DirectoryInfo(installPath);
          FileInfo[] arrfind = dirFind.GetFiles(appitem.AppExeName, SearchOption.AllDirectories);
          if (arrfind == null || arrfind.Length == 0)
          {
              TipAlert TipAlert = new TipAlert(MessageBoxState.Error, "未找到启动程序，请尝试重新下载安装", App.Current.MainWindow);
              TipAlert.ShowDialog();
              return;
          }


          var installPathNew = arrfind[0].FullName;

          string openID = CryptUtil.ThreeDesEncryptHEX(SettingsFactory.CurrentSettings.OpenId);
          string user = CryptUtil.ThreeDesEncryptHEX(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.username);
          string password = CryptUtil.ThreeDesEncryptHEX(GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.password);
          StringBuilder sb = new StringBuilder();
          sb.Append(" " + Enum.GetName(typeof(ParamTypes), ParamTypes.OpenID) + " \"" + openID + "\"");
          sb.Append(" " + Enum.GetName(typeof(ParamTypes), ParamTypes.UserName) + " \"" + user + "\"");
          sb.Append(" " + Enum.GetName(typeof(ParamTypes), ParamTypes.PassWord) + " \"" + password + "\"");


          Process process = new Process();
          process.StartInfo.UseShellExecute = true;
          process.StartInfo.FileName = installPathNew;
          process.StartInfo.Arguments = sb.ToString();
          try
          {
              process.Start();
          }
          catch
          {
              TipAlert TipAlert = new TipAlert(MessageBoxState.Error, "程序未能正常启动，请尝试修复或卸载后重新下载安装", App.Current.MainWindow);
              TipAlert.ShowDialog();
              return;
          }

          if (OpenedApp.Contains(appitem.AppExeName))
          {
              OpenedApp.Remove(appitem.AppExeName);
          }

          OpenedApp.Add(appitem.AppExeName);
      }

      /// <summary>
      /// Win32 SendMessage import taking a COPYDATASTRUCT by reference, the form used to send a
      /// block of data to another window.
      /// </summary>
      [DllImport("User32.dll", EntryPoint = "SendMessage")]
      private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

      /// <summary>
      /// Filters the current platform's folders by app name and writes the matches into
      /// SearchPlatformItem, keeping the original item objects. Only folders with at least one
      /// match are kept. The text is stored first, so even with no current platform it is reapplied
      /// after the next InitData.
      /// </summary>
      public void SearchAllApp(string strSearchTxt)
      {
          searchBack = strSearchTxt;
          if (CurrentPlatformItem != null)
          {
              List<AppTypeModel> TempList = new List<AppTypeModel>();
              // Searches AllAppTypeItemsBak rather than the displayed folders, so each search
              // starts from the full catalog and not from a previous result.
              foreach (AppTypeModel item in CurrentPlatformItem.AllAppTypeItemsBak)
              {
                  if (item.AppItems != null && item.AppItems.Count != 0)
                  {
                      // String.Contains is ordinal and case-sensitive; items with a null name
                      // never match, and an empty search text matches every named item.
                      var tempitem = (from itemapp in item.AppItems where itemapp.AppName != null && itemapp.AppName.Contains(strSearchTxt) select itemapp);
                      if (tempitem != null && tempitem.Count() != 0)
                      {
                          // Folders are copied with their name, id, sort key and edit name, so
                          // filtered folders display like the originals while holding only the
                          // matching items.
                          AppTypeModel tempArr = new AppTypeModel(this);
                          tempArr.AppItems = new ObservableCollection<AppItemModel>(tempitem);
                          tempArr.AppTypeName = item.AppTypeName;
                          tempArr.AppTypeId = item.AppTypeId;
                          tempArr.Sort = item.Sort;
                          tempArr.AppTypeEditName = item.AppTypeEditName;
                          TempList.Add(tempArr);
                      }
                  }
              }
              SearchPlatformItem.AllAppTypeItems = new ObservableCollection<AppTypeModel>(TempList);
              // When nothing matches, the no-app tip is shown on the current platform item;
              // otherwise it is hidden.
              if (SearchPlatformItem.AllAppTypeItems.Count == 0)
              {
                  CurrentPlatformItem.NoAppTipVisibility = Visibility.Visible;
              }
              else
              {
                  CurrentPlatformItem.NoAppTipVisibility = Visibility.Collapsed;
              }
          }
      }
    }

  }
