/*
 * Drives a contacts panel whose radio buttons switch between organisation, student, parent, friend
 * and group grids, with a view model holding one count per list. The control registers
 * message-manager subscriptions in its constructor, drops them on Unloaded and restores them on
 * the next Loaded. The view model loads organisation data on worker threads and raises OrgUpdate
 * through the dispatcher, and the control then rebuilds the child trees it has loaded. A refresh
 * icon spins while a worker thread fetches online status for every known user id, writes IsOnline
 * onto the nodes, then returns to the UI thread to stop the spin and recount. Shared state lives
 * in the GardaViaUserManager singleton and in CheckNode.CheckNodeIns.IsCheckOnline.
 */
using AutoLoginDemo.Core;
using IMServer_SDK;
using DrariBex.Common;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.Node;
using DrariBex.Core.GardaVia;
using DrariBex.Core.FensaVio.Data;
using DrariBex.GardaVia;
using DrariBex.ChartFriends.ViewModel;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using DrariBex.CustomizationReourses;
using MeldeVel.IM;

namespace MeldeVel.Lianxiren
{
    /// <summary>
    /// LianxirenCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class LianxirenCtrl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// private
        /// </summary>

        LianxirenViewModelEx vm;

        /// <summary>
        /// Registrations made through this manager are tied to the control and all removed by
        /// UnRegisterXMessage in the Unloaded handler, so the Loaded handler adds them again when
        /// isUnloaded is set.
        /// </summary>
        private DrariBex.Core.XFMessageManager MessageManager = new XFMessageManager();

        /// <summary>
        /// Rotation applied to imgFresh in the Loaded handler; the storyboard animates its Angle to
        /// make the refresh icon spin.
        /// </summary>
        private RotateTransform rtf = new RotateTransform();

        /// <summary>
        /// One full turn per second; the Loaded handler sets it to repeat forever, so only
        /// storyboard.Stop in GetOnlineData ends it.
        /// </summary>
        private DoubleAnimation dbAscending = new DoubleAnimation(0, 360,
            new Duration(TimeSpan.FromSeconds(1)));

        private Storyboard storyboard = new Storyboard();

        /// <summary>
        /// Set by the Unloaded handler and cleared by the Loaded handler, which re-registers
        /// messages; without it a control that is unloaded and loaded again would get no IsOrg,
        /// RefreshOrg or UpdateOrgCount messages.
        /// </summary>
        private bool isUnloaded = false;
        /// <summary>
        /// 构造初始化
        /// </summary>
        public LianxirenCtrl()
        {
            InitializeComponent();
            // The view model is built and subscribed before it becomes the DataContext, so an
            // OrgUpdate raised by a worker-thread sync reaches vm_OrgUpdate.
            vm = new LianxirenViewModelEx();
            vm.OrgUpdate += vm_OrgUpdate;
            vm.OrgCountVisibility = GardaViaUserManager.GardaViaMnger.IsShowDeptHeadCount ? Visibility.Visible : Visibility.Collapsed;
            DataContext = vm;
            Loaded += LianxirenCtrl_Loaded;
            Unloaded += LianxirenCtrl_Unloaded;
            IsVisibleChanged += LianxirenCtrl_IsVisibleChanged;
            #region 特定学校的特殊处理
            // Two specific school numbers hide tabs: the first also hides the friend tab and its
            // title, the second hides only the student and parent tabs.
            if (SettingsFactory.CurrentSettings.SchoolNo == "hdsyex")
            {
                this.Friend.Visibility = Visibility.Hidden;
                this.Stu.Visibility = Visibility.Hidden;
                this.Parent.Visibility = Visibility.Hidden;
                this.bdFriendTitle.Visibility = Visibility.Hidden;
            }
            else if (SettingsFactory.CurrentSettings.SchoolNo == "lorsaren")
            {
                this.Stu.Visibility = Visibility.Hidden;
                this.Parent.Visibility = Visibility.Hidden;
            }
            // Applied after the school check and for any school, so a group-type organisation
            // always has student and parent hidden.
            if (GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.organization_type == "group")
            {
                this.Stu.Visibility = Visibility.Hidden;
                this.Parent.Visibility = Visibility.Hidden;
            }
            #endregion

            // For this IM channel, incoming messages are handed to the friend control's handler.
            if (IMSelector.Instance.isIM == IMPassway.Tencent)
            {
                TIMClient.Instance.OnMessage = friend.IM_OnMessage;
            }

            // The same registration runs again from the Loaded handler after an unload.
            InitAndRegisterMessage();
        }

        private void InitAndRegisterMessage()
        {
            // IsOrg toggles the student and parent tabs, RefreshOrg reselects the organisation tab
            // and starts an online refresh, and UpdateOrgCount reacts only to "ChangeIdentify".
            MessageManager.AddMessage<bool>(this, DrariBex.Core.XMessage.XMessageType.IsOrg, On_IsOrg);
            MessageManager.AddMessage<bool>(this, DrariBex.Core.XMessage.XMessageType.RefreshOrg, OtherInitOrg);
            MessageManager.AddMessage<string>(this, DrariBex.Core.XMessage.XMessageType.UpdateOrgCount, UpdateUserCount);
        }

        private void On_IsOrg(bool isOrg)
        {
            // Both branches go through the application dispatcher, so the visibility change runs
            // on the UI thread whichever thread sent the message; any exception raised while
            // queuing is swallowed.
            try
            {
                if (isOrg)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Stu.Visibility = Visibility.Hidden;
                        Parent.Visibility = Visibility.Hidden;
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Stu.Visibility = Visibility.Visible;
                        Parent.Visibility = Visibility.Visible;
                    }));
                }
            }
            catch
            { }
        }


        void LianxirenCtrl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the control is both visible and loaded; a control that becomes
            // visible before it is loaded is handled by the Loaded handler, which starts the same
            // sync.
            if (IsVisible && IsLoaded)
            {
                LianxirenViewModelEx vm = DataContext as LianxirenViewModelEx;
                if (vm != null)
                {
                    // If organisation data is already initialised, the panel only reselects the
                    // organisation tab and refreshes online status; otherwise the sync runs and
                    // ends by sending RefreshOrg, which leads back to OtherInitOrg.
                    if (GardaViaUserManager.GardaViaMnger.IsInitOrgSucces)
                    {
                        OtherInitOrg(false);
                    }
                    else
                    {
                        vm.SyncGetOrgList();
                    }
                }
            }
        }

        /// <summary>
        /// 即时通机构数据初始化完成
        /// </summary>
        /// <param name="isOrg"></param>
        private void OtherInitOrg(bool isOrg)
        {
            // The refresh is started with null arguments, which the click handler never reads.
            Org.IsChecked = true;
            imgFresh_MouseLeftButtonDown(null, null);
        }

        /// <summary>
        /// 判断组织机构写入是否完成
        /// </summary>
        void vm_OrgUpdate()
        {
            // Each child tree is rebuilt only if that control exists and is loaded. Its returned
            // count is copied into the view model only while the online filter is on; otherwise
            // the counts set by UpdateUserCount(null) just before OrgUpdate stay.
            if (null != orgCtrl && orgCtrl.IsLoaded)
            {
                orgCtrl.InitOrg();
                int count = orgCtrl.InitOrgShow();
                if (null != vm && CheckNode.CheckNodeIns.IsCheckOnline)
                {
                    vm.OrgCount = count;
                }
            }
            if (null != stuCtrl && stuCtrl.IsLoaded)
            {
                stuCtrl.InitStu();
                int count = stuCtrl.InitStuShow();
                if (null != vm && CheckNode.CheckNodeIns.IsCheckOnline)
                {
                    vm.StuCount = count;
                }
            }
            if (null != parCtrl && parCtrl.IsLoaded)
            {
                parCtrl.InitPar();
                int count = parCtrl.InitParShow();
                if (null != vm && CheckNode.CheckNodeIns.IsCheckOnline)
                {
                    vm.ParCount = count;
                }
            }
        }

        /// <summary>
        /// 主界面出现时被调用一次。
        /// 主要加载刷新的截图设置。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void LianxirenCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model re-registers its own messages lazily in SyncGetOrgList, which is
            // called further down.
            if (isUnloaded)
            {
                isUnloaded = false;
                InitAndRegisterMessage();
            }
            // The transform must be set before the animation targets RenderTransform.Angle; the
            // rotation pivots around point (8, 8) of the icon.
            imgFresh.RenderTransform = rtf;

            rtf.CenterX = 8;
            rtf.CenterY = 8;

            dbAscending.RepeatBehavior = RepeatBehavior.Forever;
            storyboard.Children.Add(dbAscending);
            Storyboard.SetTarget(dbAscending, imgFresh);
            Storyboard.SetTargetProperty(dbAscending, new PropertyPath("RenderTransform.Angle"));

            LianxirenViewModelEx vm = DataContext as LianxirenViewModelEx;

            // Every load resets the online filter to off and shows the unchecked image, so the
            // flag and the picture start in step before the toggle handler flips them.
            CheckNode.CheckNodeIns.IsCheckOnline = false;
            BitmapImage bitmapImg = new BitmapImage();
            bitmapImg.BeginInit();
            bitmapImg.UriSource = new Uri("/DrariBex.Common;component/CustomResources/login/单选.png", UriKind.RelativeOrAbsolute);
            bitmapImg.EndInit();
            imgCheckOnline.Source = bitmapImg;

            //进行网络通讯 获取级联机构列表
            //对数据请求时 需要精确指定组织机构的范围

            if (null != vm)
            {
                // Starts a background organisation sync, or only recomputes counts if the data is
                // already initialised.
                vm.SyncGetOrgList();
            }

            if (null != orgCtrl)
            {
                //初始化局部组织机构
                orgCtrl.InitializeOrgsShow();
            }

            // The online-filter area is hidden for this IM channel, matching
            // imgFresh_MouseLeftButtonDown returning early for it.
            if (IMSelector.Instance.isIM == IMPassway.Tencent)
            {
                gridUserOnline.Visibility = Visibility.Hidden;
            }
            else
            {
                gridUserOnline.Visibility = Visibility.Visible;
            }
        }

        void LianxirenCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Drops this control's subscriptions and tells the view model to drop its own; both
            // are restored on the next Loaded or SyncGetOrgList.
            MessageManager.UnRegisterXMessage();
            isUnloaded = true;
            LianxirenViewModelEx vm = DataContext as LianxirenViewModelEx;
            if (vm != null)
            {
                vm.ReleaseData();
            }
        }

        /// <summary>
        /// 在线判断
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdCheckOnline_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Flips the shared online-filter flag and swaps the image between the "_h" checked
            // variant and the plain one; ShowStatus then redraws every list and count for the new
            // state.
            CheckNode.CheckNodeIns.IsCheckOnline = !CheckNode.CheckNodeIns.IsCheckOnline;
            if (CheckNode.CheckNodeIns.IsCheckOnline)
            {
                BitmapImage bitmapImg = new BitmapImage();
                bitmapImg.BeginInit();
                bitmapImg.UriSource = new Uri("/DrariBex.Common;component/CustomResources/login/单选_h.png", UriKind.RelativeOrAbsolute);
                bitmapImg.EndInit();
                imgCheckOnline.Source = bitmapImg;
            }
            else
            {
                BitmapImage bitmapImg = new BitmapImage();
                bitmapImg.BeginInit();
                bitmapImg.UriSource = new Uri("/DrariBex.Common;component/CustomResources/login/单选.png", UriKind.RelativeOrAbsolute);
                bitmapImg.EndInit();
                imgCheckOnline.Source = bitmapImg;
            }
            ShowStatus();
        }

        /// <summary>
        /// 在/非在线状态下的统计显示
        /// </summary>
        private void ShowStatus()
        {
             // Unlike vm_OrgUpdate, the counts returned by the child controls are discarded here;
             // the view model's counts come from InitData instead.
             if (null != orgCtrl && orgCtrl.IsLoaded)
                {
                    orgCtrl.InitOrgShow();
                }
            if (null != stuCtrl && stuCtrl.IsLoaded)
            {
                stuCtrl.InitStuShow();
            }
            if (null != parCtrl && parCtrl.IsLoaded)
            {
                parCtrl.InitParShow();
            }
            ZenreRenFriendViewModel.FriendsViewModel.GetCount();
            // InitData recounts only when Teachers is non-empty, so with no teachers the earlier
            // counts stay on screen.
            vm.InitData();
        }

        private void imgFresh_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // No online refresh for this IM channel, so the spinner is never started.
            if (IMSelector.Instance.isIM == IMPassway.Tencent)
            {
                return;
            }

            // IsFreshing prevents a second worker: two quick clicks start one thread, and the flag
            // is cleared at the end of GetOnlineData.
            if (!vm.IsFreshing)
            {
                vm.IsFreshing = true;
                try
                {
                    storyboard.Begin();
                    // The status request runs on its own thread so the UI stays responsive while
                    // the icon spins.
                    Thread thread = new Thread(new ThreadStart(GetOnlineData));
                    thread.Start();
                }
                catch (Exception ex)
                {
                    NewLog.Instance.WriteCommon_log("", ex);
                }
            }
        }

        private void GetOnlineData()
        {
            #region 获取在线数据
            // Collects all keys of Users, then the friend ids not already present, so each id is
            // requested once; Contains scans the list, so the cost grows with users times friends.
            List<string> UserIds = new List<string>();
            if (GardaViaUserManager.GardaViaMnger.Users != null)
            {
                foreach (KeyValuePair<string, NodeBase> pair in GardaViaUserManager.GardaViaMnger.Users)
                {
                    UserIds.Add(pair.Key);
                }
            }
            if (GardaViaUserManager.GardaViaMnger.GardaViaFriends != null)
            {
                foreach (NodeBase node in GardaViaUserManager.GardaViaMnger.GardaViaFriends)
                {
                    if (!UserIds.Contains(node.Id))
                    {
                        UserIds.Add(node.Id);
                    }
                }
            }
            DrariBex.Core.FensaVio.Proxy.FensaVioProxy proxy = new DrariBex.Core.FensaVio.Proxy.FensaVioProxy(DrariBex.Core.FensaVio.Proxy.FensaVioProxy.ZenreRenHttpItem);
            OnOfflineStatusData onOfflineStatusData = null;
            // If the request fails, no IsOnline values change, but the spinner is still stopped
            // and the counts redrawn below.
            if (proxy.GetOnlineStatus(UserIds, out onOfflineStatusData))
            {
                #region 设置在线状态
                // Teachers, parents, students and friends are each walked, descending through any
                // non-user nodes.
                if (GardaViaUserManager.GardaViaMnger.Teachers != null)
                {
                    UpdateOnlineStatus(onOfflineStatusData, GardaViaUserManager.GardaViaMnger.Teachers);
                }
                if (GardaViaUserManager.GardaViaMnger.Parents != null)
                {
                    UpdateOnlineStatus(onOfflineStatusData, GardaViaUserManager.GardaViaMnger.Parents);
                }
                if (GardaViaUserManager.GardaViaMnger.Students != null)
                {
                    UpdateOnlineStatus(onOfflineStatusData, GardaViaUserManager.GardaViaMnger.Students);
                }
                if (GardaViaUserManager.GardaViaMnger.GardaViaFriends != null)
                {
                    UpdateOnlineStatus(onOfflineStatusData, GardaViaUserManager.GardaViaMnger.GardaViaFriends);
                }
                #endregion
            }
            // Stopping the storyboard and redrawing must run on the UI thread; IsFreshing is
            // cleared right after queuing, so a new refresh can start before this queued work has
            // run.
            this.Dispatcher.BeginInvoke(new Action(new Action(() =>
            {
                storyboard.Stop();
                ShowStatus();
            })));
            vm.IsFreshing = false;
            #endregion
        }


        /// <summary>
        /// Recursive: a node whose NodeType is teacher, parent, student or user gets IsOnline set;
        /// any other node is treated as a container and its Children are walked. A user counts as
        /// online only if its id is in the data with at least one inner key. An id that is missing,
        /// or present with an empty map, is offline.
        /// </summary>
        private void UpdateOnlineStatus(OnOfflineStatusData onOfflineStatusData, ICollection<NodeBase> nodes)
        {
            if (nodes != null)
            {
                foreach (NodeBase node in nodes)
                {
                    if (node.NodeType == "teacher" || node.NodeType == "parent" || node.NodeType == "student" || node.NodeType == "user")
                    {
                        if (onOfflineStatusData.data.Keys.Contains(node.Id))
                        {
                            node.IsOnline = onOfflineStatusData.data[node.Id].Keys.Count > 0;
                        }
                        else
                        {
                            node.IsOnline = false;
                        }
                    }
                    else
                    {
                        UpdateOnlineStatus(onOfflineStatusData, node.Children);
                    }
                }
            }
        }
        /// <summary>
        /// Only "ChangeIdentify" is handled; the view model also receives this message and
        /// recounts. If Org is already checked, setting IsChecked to true raises no Checked event,
        /// so the organisation grid is shown and rebuilt explicitly first.
        /// </summary>
        public void UpdateUserCount(string strType)
        {
            if (strType == "ChangeIdentify")
            {
                if (Org.IsChecked == true)
                    CheckGridByName(grdOrg, "grdOrg", orgCtrl);
                Org.IsChecked = true;
                imgFresh_MouseLeftButtonDown(null, null);

            }
        }

        /// <summary>
        /// The clicked button's Name is matched by substring against each grid's Name, for example
        /// "Org" against "grdOrg", so the matching grid is shown and the others hidden; only the
        /// first three grids pass a control whose tree is rebuilt.
        /// </summary>
        private void LianxirenChecked(object sender, RoutedEventArgs e)
        {
            string name = (sender as System.Windows.Controls.RadioButton).Name;
            CheckGridByName(grdOrg, name, orgCtrl);
            CheckGridByName(grdStu, name, stuCtrl);
            CheckGridByName(grdParent, name, parCtrl);
            CheckGridByName(grdFriend, name);
            CheckGridByName(grdGroup, name);
           
            
        }

        /// <summary>
        /// A non-matching grid is set to Hidden, not Collapsed, so it keeps its layout space.
        /// </summary>
        private void CheckGridByName(System.Windows.Controls.Grid grid, string name, System.Windows.Controls.UserControl uc = null)
        {
            if (grid.Name.Contains(name))
            {
                grid.Visibility = Visibility.Visible;

                #region 对组织结构实现按需刷新
                // The tree is rebuilt only for a shown grid, according to the passed control's
                // Name.
                if (null != uc)
                {
                        System.Windows.FrameworkElement frameworkElement=uc as OrgCtrl;
                            if((uc as OrgCtrl).Name=="orgCtrl")
                            {
                                orgCtrl.InitOrg();
                            }
                            if (frameworkElement.Name == "stuCtrl")
                            {
                                stuCtrl.InitStu();
                            }
                            if (frameworkElement.Name == "parCtrl")
                            {
                                parCtrl.InitPar();
                            }
                    }
                #endregion

            }
            else
            {
                grid.Visibility = Visibility.Hidden;
            }
        }
    }

    /// <summary>
    /// Holds the counts and visibilities bound by the panel. Each setter raises PropertyChanged
    /// without comparing values, so bindings update even when the value is unchanged.
    /// </summary>
    public class LianxirenViewModelEx : ViewModelBase
    {
        private int orgCount;
        public int OrgCount
        {
            get { return orgCount; }
            set
            {
                orgCount = value;
                RaisePropertyChanged("OrgCount");
            }
        }

        private Visibility orgCountVisibility;
        public Visibility OrgCountVisibility
        {
            get { return orgCountVisibility; }
            set
            {
                orgCountVisibility = value;
                RaisePropertyChanged("OrgCountVisibility");
            }
        }

        private int stuCount;
        public int StuCount
        {
            get { return stuCount; }
            set
            {
                stuCount = value;
                RaisePropertyChanged("StuCount");
            }
        }

        private int parCount;
        public int ParCount
        {
            get { return parCount; }
            set
            {
                parCount = value;
                RaisePropertyChanged("ParCount");
            }
        }

        private Visibility stuAndParentRadioButtonVisibility;
        public Visibility StuAndParentRadioButtonVisibility
        {
            get { return stuAndParentRadioButtonVisibility; }
            set
            {
                stuAndParentRadioButtonVisibility = value;
                RaisePropertyChanged("StuAndParentRadioButtonVisibility");
            }
        }

        private int friCount;
        public int FriCount
        {
            get { return friCount; }
            set
            {
                friCount = value;
                RaisePropertyChanged("FriCount");
            }
        }

        private int grpCount;
        public int GrpCount
        {
            get { return grpCount; }
            set
            {
                grpCount = value;
                RaisePropertyChanged("GrpCount");
            }
        }

        /// <summary>
        /// True while an online-status worker runs; the control's refresh handler checks it to
        /// avoid starting a second worker.
        /// </summary>
        private bool isFreshing = false;
        public bool IsFreshing
        {
            get
            {
                return isFreshing;                
            }
            set
            {
                isFreshing = value;
                RaisePropertyChanged("IsFreshing");
            }
        }

        #region 组织机构数据获取完成事件
        /// <summary>
        /// 组织机构数据获取完成事件
        /// </summary>
        public event Action OrgUpdate;
        #endregion

        DrariBex.Core.XFMessageManager MessageManager = new XFMessageManager();

        /// <summary>
        /// Set by ReleaseData and cleared by SyncGetOrgList, which re-registers the messages when
        /// it sees it.
        /// </summary>
        private bool isReleased = false;

        /// <summary>
        /// True for the whole of SyncGetOrgListMethod and reset in its finally block, so a failure
        /// does not leave it set.
        /// </summary>
        private bool isBusy=false;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public LianxirenViewModelEx()
        {
            InitAndRegisterMessage();
        }

        private void InitAndRegisterMessage()
        {
            // UpdateOrgCount recounts by list type; InitOrg starts a background org-chart check
            // through SyncGetOrg.
            MessageManager.AddMessage<string>(this, DrariBex.Core.XMessage.XMessageType.UpdateOrgCount, UpdateUserCount);
            MessageManager.AddMessage<bool>(this, DrariBex.Core.XMessage.XMessageType.InitOrg, SyncGetOrg);
        }

        public void ReleaseData()
        {
            MessageManager.UnRegisterXMessage();
            isReleased = true;
        }

        /// <summary>
        /// Counts are recomputed only when Teachers is non-empty; the student/parent tab visibility
        /// then follows ExcistClass.
        /// </summary>
        public void InitData()
        {
            if (GardaViaUserManager.GardaViaMnger.Teachers != null &&GardaViaUserManager.GardaViaMnger.Teachers.Count > 0)
            {
                UpdateUserCount(null);
            }

            if (GardaViaUserManager.GardaViaMnger != null)
            {
                StuAndParentRadioButtonVisibility = GardaViaUserManager.GardaViaMnger.ExcistClass ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Null or blank recomputes all five counts. "friend" and "group" match in any letter case
        /// and update only one count. "ChangeIdentify" must match exactly and recomputes
        /// everything. OrgCount changes only when NodeBase.showChildrenCount is set.
        /// </summary>
        private void UpdateUserCount(string strType)
        {
            if (string.IsNullOrWhiteSpace(strType))
            {
                if (NodeBase.showChildrenCount)
                {
                    OrgCount = RefreshUserCount(GardaViaUserManager.GardaViaMnger.Teachers);
                }
                StuCount = RefreshUserCount(GardaViaUserManager.GardaViaMnger.Students);
                ParCount = RefreshUserCount(GardaViaUserManager.GardaViaMnger.Parents);
                FriCount = RefreshGroupCount(GardaViaUserManager.GardaViaMnger.GardaViaFriends);
                GrpCount = RefreshGroupCount(GardaViaUserManager.GardaViaMnger.Groups);

            }
            else
            {
                if (strType.ToLower() == "friend")
                {
                    FriCount = RefreshGroupCount(GardaViaUserManager.GardaViaMnger.GardaViaFriends);
                }
                else if (strType.ToLower() == "group")
                {
                    GrpCount = RefreshGroupCount(GardaViaUserManager.GardaViaMnger.Groups);
                }
                else if (strType == "ChangeIdentify")
                {
                    if (NodeBase.showChildrenCount)
                    {
                        OrgCount = RefreshUserCount(GardaViaUserManager.GardaViaMnger.Teachers);
                    }
                    StuCount = RefreshUserCount(GardaViaUserManager.GardaViaMnger.Students);
                    ParCount = RefreshUserCount(GardaViaUserManager.GardaViaMnger.Parents);
                    FriCount = RefreshGroupCount(GardaViaUserManager.GardaViaMnger.GardaViaFriends);
                    GrpCount = RefreshGroupCount(GardaViaUserManager.GardaViaMnger.Groups);
                }
            }
        }

        /// <summary>
        /// Sums GetDistinctChildrenCount over the top-level nodes; a null or empty list gives 0.
        /// </summary>
        private int RefreshUserCount(List<NodeBase> userList)
        {
            if (userList == null || userList.Count == 0)
            {
                return 0;
            }
            int count = 0;
            foreach (NodeBase node in userList)
            {
                count += node.GetDistinctChildrenCount();
            }
            return count;
        }

        /// <summary>
        /// Counts only entries whose IsVisibility is Visible; null gives 0, and an empty list gives
        /// 0 through Where.
        /// </summary>
        private int RefreshGroupCount(ICollection<NodeBase> userList)
        {
            if (userList == null)
            {
                return 0;
            }
            return userList.Where(p => p.IsVisibility == Visibility.Visible).Count();
        }

        /// <summary>
        ///同步获取机构
        /// </summary>
        private void SyncGetOrg(bool parm)
        {
            // The flag from the message is ignored; the check always runs on a new thread.
            Thread thread = new Thread(SyncGetOrgMethod);
            thread.Start();
        }

        /// <summary>
        /// 同步获取机构方法
        /// </summary>
        private void SyncGetOrgMethod()
        {

            GardaViaOrgChartList orgChartList = null;
            DrariBex.Core.Helpers.HttpResult result = null;
            LastSyncDatelineData lastSyncDateline = null;

            DrariBex.Core.FensaVio.Proxy.FensaVioProxy proxy = new DrariBex.Core.FensaVio.Proxy.FensaVioProxy(DrariBex.Core.FensaVio.Proxy.FensaVioProxy.ZenreRenHttpItem);
            string schoolId = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolId;
            // The chart is downloaded only when the server's last-sync dateline differs from the
            // stored one, and it is accepted only if its list or its teacher part is present.
            if (proxy.GetLastSyncDateline(schoolId, out lastSyncDateline))
            {
                if (lastSyncDateline.lastSyncDateline != GardaViaUserManager.GardaViaMnger.LastSyncDateline)
                {
                    if (proxy.GetGardaViaOrgChartNew(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolId, out result, out orgChartList) && orgChartList != null && (orgChartList.list != null || orgChartList.teacher != null))
                    {
                        try
                        {
                            GardaViaUserManager.GardaViaMnger.InitTeacher(orgChartList);

                            // InitTeacher runs on the worker thread; counts, the stored dateline
                            // and OrgUpdate are handled on the UI thread. The dateline is stored
                            // only if OrgUpdate has a subscriber, so without one the next check
                            // downloads again.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (OrgUpdate != null)
                                {
                                    UpdateUserCount(null);
                                    GardaViaUserManager.GardaViaMnger.LastSyncDateline = lastSyncDateline.lastSyncDateline;
                                    OrgUpdate();
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            // Catches failures from InitTeacher or from queuing; an exception
                            // inside the queued action happens later and is not caught here.
                            NewLog.Instance.WriteCommon_log("初始化组织机构失败, 原因如下:", ex);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 即时通获取机构
        /// </summary>
        public void SyncGetOrgList()
        {
            // Restores the subscriptions dropped by ReleaseData before any sync starts.
            if (isReleased)
            {
                isReleased = false;
                InitAndRegisterMessage();
            }
            // Once the manager reports success, only the counts are recomputed and no thread is
            // started.
            if (GardaViaUserManager.GardaViaMnger.IsInitOrgSucces)//加载过程避免重新加载
            {
                InitData();
                return;
            }
            Thread thread = new Thread(SyncGetOrgListMethod);
            thread.Start();
        }

        /// <summary>
        /// 即时通获取机构方法
        /// </summary>
        private void SyncGetOrgListMethod()
        {
            try
            {
                // The manager's sync runs synchronously on this worker; counts follow, then
                // RefreshOrg is sent on the UI thread, making the control select the organisation
                // tab and refresh online status.
                IsBusy = true;
                GardaViaUserManager.GardaViaMnger.SyncGetOrgList();
                InitData();

                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DrariBex.Core.XMessage.XMessageManager.MessageMnger.SendMsg_RefreshOrg(false);
                }));

            }
            catch
            {
                // Any exception ends the sync silently and no RefreshOrg is sent; the finally
                // block still clears IsBusy.
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
