/*
 * Shows a contacts tree whose DataContext is an OrgViewModel, and passes calls on to it: InitOrg,
 * InitStu and InitPar load the teacher, student or parent list, and the InitXShow methods refresh
 * node visibility and return a member total. Double-clicks and the send button open a one-to-one
 * chat for any node that is not a "group". The info button opens a profile popup, and the menu
 * item opens a modal mass-message window. Visibility changes log a tab-switch event chosen by the
 * view model's Title. Each forwarding method checks the DataContext cast first, so with any other
 * DataContext it does nothing and the Show methods return 0.
 */
using System.Windows;
using System.Windows.Controls;
using DrariBex.Core.Node;
using DrariBex.Core.GardaVia;
using Telerik.Windows.Controls;
using DrariBex.SysMenu;
using System.Collections.ObjectModel;
using DrariBex.Contacts.Info;
using DrariBex.Common;
using LoggerHelper;
using DrariBex.Core.XMessage;
using DrariBex.Contacts;

namespace DrariBex.GardaVia
{
    /// <summary>
    /// OrgCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class OrgCtrl : UserControl
    {
        public OrgCtrl()
        {
          
            this.InitializeComponent();
          
            // The view model is created once here, and every other member reads it back through
            // DataContext.
            this.DataContext = new OrgViewModel();
            Loaded += new RoutedEventHandler(OrgCtrl_Loaded);
            Unloaded += new RoutedEventHandler(OrgCtrl_Unloaded);
        }

        void OrgCtrl_Unloaded(object sender, RoutedEventArgs e)
        {           
        }

        void OrgCtrl_Loaded(object sender, RoutedEventArgs e)
        {
          
        }


        /// <summary>
        /// 初始化，目前用于切换组织结构时的显示及计数
        /// </summary>
        public void InitializeOrgsShow()
        {
            OrgViewModel om = this.DataContext as OrgViewModel;

            if (om != null)
            {

                // An empty but non-null OrgsShow is kept by OrgViewModel.CommonInitShow, which
                // copies the source list only when OrgsShow is null. After this call, a Show call
                // returns 0 and leaves Count unchanged, unless InitOrg, InitStu or InitPar rebuilt
                // OrgsShow first.
                om.OrgsShow = new ObservableCollection<NodeBase>();
            }
        }

        /// <summary>
        /// 组织树结构
        /// </summary>
        public void InitOrg()
        {
            OrgViewModel om = this.DataContext as OrgViewModel;
            if (om != null)
            {
                om.InitOrg();
                // Count visibility is set only when the teacher tree loads. Student and parent
                // loads keep whatever value it already had, which starts as Visible.
                om.CountVisibility = GardaViaUserManager.GardaViaMnger.IsShowDeptHeadCount ? Visibility.Visible : Visibility.Collapsed;

            }
        }
        /// <summary>
        /// 学生树结构
        /// </summary>
        public void InitStu()
        {
            OrgViewModel om = this.DataContext as OrgViewModel;
            if (om != null)
            {
                om.InitStu();

            }
        }

        /// <summary>
        /// 家长树结构
        /// </summary>
        public void InitPar()
        {
            OrgViewModel om = this.DataContext as OrgViewModel;
            if (om != null)
            {
                om.InitPar();

            }
        }



        public int InitOrgShow()
        {
            // The three Show wrappers differ only in the enum value they pass, and CommonInitShow
            // maps that value back to the matching view-model method.
            return CommonInitShow(OrgViewModel.LianxirenType.Teacher);
        }


        public int InitStuShow()
        {
            return CommonInitShow(OrgViewModel.LianxirenType.Student);
        }

        public int InitParShow()
        {
            return CommonInitShow(OrgViewModel.LianxirenType.Parent);
        }
        private int CommonInitShow(OrgViewModel.LianxirenType type)
        {
            // Stays 0 when the DataContext is not an OrgViewModel, or when the view model returns
            // 0 for an empty or missing list.
            int count = 0;
            OrgViewModel om = this.DataContext as OrgViewModel;
            if (om != null)
            {
                switch (type)
                {
                    case OrgViewModel.LianxirenType.Student:
                        count = om.InitStuShow();
                        break;
                    case OrgViewModel.LianxirenType.Parent:
                        count = om.InitParShow();
                        break;
                    case OrgViewModel.LianxirenType.Teacher:
                        count = om.InitOrgShow();
                        break;
                }
            }
            return count;
        }

        /// <summary>
        /// 树形控件双击事件，发消息
        /// </summary>
        private void treeTeacher_DoubleClick(object sender, RadRoutedEventArgs e)
        {
            RadTreeView treeView = sender as RadTreeView;
            if (treeView != null)
            {

                NodeBase selectUser = treeView.SelectedItem as NodeBase;

                // Nodes whose NodeType is "group" are skipped, so only individual contacts start a
                // chat.
                if (selectUser != null && selectUser.NodeType != "group")
                {
                    //单聊
                    XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(selectUser);                   
                }
            }
        }

        private void treeTeacher_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OrgViewModel model = DataContext as OrgViewModel;

            //联系人组签页切换埋点
            if (model!= null && this.IsLoaded && BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.OpenFriendType))
            {
                // Title is compared with the exact strings that OrgViewModel.InitOrg, InitStu and
                // InitPar assign. If one side changes without the other, that tab's event is no
                // longer logged.
                if (model.Title== "我的同事")
                {                    
                    BigDataLogger.LoggerInstance.DoLog(EventIds.OpenFriendType, ModuleIds.ContactModule, "", "teacher", ObjectTypes.FriendTypeId, "", "");//点击教师
                }
                else if (model.Title== "我的学生")
                {
                    BigDataLogger.LoggerInstance.DoLog(EventIds.OpenFriendType, ModuleIds.ContactModule, "", "student", ObjectTypes.FriendTypeId, "", "");//点击学生
                }
                else if (model.Title == "学生家长")
                {
                    BigDataLogger.LoggerInstance.DoLog(EventIds.OpenFriendType, ModuleIds.ContactModule, "", "parent", ObjectTypes.FriendTypeId, "", "");//点击家长
                }
            }

        }

        private void treeTeacher_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the routed event handled stops SelectionChanged from reaching handlers on
            // ancestor elements that did not ask for handled events.
            e.Handled = true;
        }

        private void Image_Loaded(object sender, RoutedEventArgs e)
        {
            Image image = sender as Image;
            if (image != null)
            {
                UserNode user = image.DataContext as UserNode;
                if (user != null)
                {                    
                    // Avatar loading waits until each row's Image element loads, and runs only
                    // when the row is bound to a UserNode.
                    user.GetHeader(false);
                }
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem me = sender as MenuItem;
            if (me != null)
            {
                NodeBase user = me.DataContext as NodeBase;
                if (user != null)
                {
                    if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.OpenMassSendMessage))
                    {
                        BigDataLogger.LoggerInstance.DoLog(EventIds.OpenMassSendMessage, ModuleIds.ContactModule, "", "", "", "", ""); //打开群发消息埋点
                    }
                    // Unlike the chat handlers, this handler also accepts group nodes, and it
                    // passes the node to the window as its DataContext. ShowDialog blocks until
                    // the window closes, and Owner ties the dialog to the main window.
                    MassMessageWindow massWindow = new MassMessageWindow() { Owner = Application.Current.MainWindow, DataContext = user };
                    massWindow.ShowDialog();
                }
            }
        }

        /// <summary>
        /// 打开个人资料页面
        /// </summary>
        private void btnUserInfo_Click(object sender,RoutedEventArgs e)
        {
            RadButton button = sender as RadButton;
            if (button == null) return;
            // The profile needs a UserNode, while sending a message only needs a NodeBase. So rows
            // bound to other NodeBase types can send messages but cannot open a profile.
            UserNode user = button.DataContext as UserNode;
            if (user != null)
            {
                if (user.NodeType != "group")
                {
                    HostPopup popup = new HostPopup();
                    UserInfo info = new UserInfo() ;
                    // The UserInfo view is filled from the node before the popup hosts and shows
                    // it.
                    info.InitData(user, false);
                    popup.InitChild(info);
                    popup.ShowHost();
                }

            }
        }

        /// <summary>
        /// 发消息
        /// </summary>
        private void btnSendMsg_Click(object sender, RoutedEventArgs e)
        {
            RadButton button = sender as RadButton;
            if (button == null) return;
            NodeBase user = button.DataContext as NodeBase;
            if (user != null)
            {
                if (user.NodeType != "group")
                {
                    //单聊
                    XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(user);

                }

            }
        }

        private void treeTeacher_DoubleClick(object sender, RoutedEventArgs e)
        {

        }

        private void TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {

        }
        //双击打开聊天框
        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only the second press of a double-click opens the chat. Single presses pass through
            // unchanged.
            if (e.ClickCount == 2)
            {
                Grid grid = sender as Grid;
                if (grid != null)
                {
                    NodeBase user = grid.DataContext as NodeBase;
                    if (user != null && user.NodeType != "group")
                    {
                        XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(user);
                    }
                }
            }
        }

    }
}
