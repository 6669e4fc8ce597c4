/*
 * Shows a one-to-one chat with a single contact. On load it takes the UserNode from DataContext,
 * sets up the shared chat base (web chat area, send box, message registration) and the
 * remote-assistance bar, and subscribes to session-start and image-capture messages. Delivery
 * receipts update the state of sent messages and can save history. Clicking or opening the chat
 * clears unread counts and sends a read receipt. bdRemote.Tag serves as the on/off flag for the
 * remote bar, shared by the click, start, close and hover handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;

using DrariBex.Core;
using DrariBex.Core.Node;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core.GardaVia;
using DrariBex.Core.Helpers;
using DrariBex.Contacts.Info;
using DrariBex.DrariBexRemoteControl;
using DrariBex.DrariBexRemoteUserControl;
using DrariBex.CustomizationReourses;

using agsXMPP;
using LoggerHelper;
using DrariBex.Common;
using DrariBex.Core.XMessage;
using Awesomium.Core;
using System.Collections;
using DrariBex.Core.FensaVio.Config;

namespace DrariBex.Contacts
{
	/// <summary>
	/// GardaViaPersonHuihuaView.xaml 的交互逻辑
	/// </summary>
    public partial class GardaViaPersonHuihuaView : ContactCharBase
    {
        /// <summary>
        /// Read from DataContext in UserControl_Loaded and set back to null on full unload. Most
        /// handlers read it as though it is set, so they are meant to run between load and unload.
        /// </summary>
        UserNode vm = null;

        private Awesomium.Windows.Controls.WebControl browserChart;

        /// <summary>
        /// Lets InitRemoteHandle pass InitRemoteHandleMethod to Dispatcher.Invoke.
        /// </summary>
        private delegate void InitRemoteHandleDelegate();//远程代理方法委托

        /// <summary>
        /// Owned by this view. The subscriptions added in UserControlLoaded are all dropped
        /// together by its UnRegisterXMessage on full unload.
        /// </summary>
        XFMessageManager MessageManager = new XFMessageManager();

        #region 汇话界面UI表现实现
        public GardaViaPersonHuihuaView()
        {
            InitializeComponent();
            sendEditBox.InitSendBox(false);
        }

        /// <summary>
        /// Receipts are ignored for groups, for other users, when the message list is empty and
        /// when no chart helper exists. The Tigase path matches the message by UUID, writes the
        /// state into R and redraws it. When that message was sent by this side and the state is
        /// Sended, it also saves history. The other path handles Sended receipts across many
        /// messages at once and all other states by UUID.
        /// </summary>
        public override void SendMsg_ReturnReceiptState(DrariBex.Core.XMessage.SendMsgReturnReceiptState state)
        {
            if (state == null || state.isgroup || vm == null || vm.ChartVM == null || vm.ChartVM.Messagelist == null || vm.ChartVM.Messagelist.Count == 0 || chartHelper == null)
            {
                return;
            }
            // A receipt addressed to a different conversation ends here.
            if (state.userid != vm.ImUserId) return;
            //
            if (IMSelector.Instance.isIM == IMPassway.Tigase)
            {
                // The LINQ query is deferred, so Count and every ElementAt run it over Messagelist
                // again. If UUIDs repeat, only the first match is changed.
                IEnumerable<GardaViaMessageItemViewModel> obs = from item in vm.ChartVM.Messagelist
                                                               where item.UUID == state.uuid
                                                               select item;
                if (obs != null && obs.Count() > 0)
                {
                    obs.ElementAt(0).R = (int)state.state;

                    if (state.state == ReturnReceiptState.Sended)
                    {
                        GardaViaMessageItemViewModel model = obs.ElementAt(0);
                        if (model != null && this.vmContactNode != null)
                        {
                            if (model.IsSend)
                            {
                                // UserBare is switched to the contact's bare JID only for the save
                                // call and then put back, so the bound message item keeps its
                                // original value.
                                string orgBare = model.UserBare;
                                model.UserBare = XFMainConfig.GetJid(this.vmContactNode.Id).Bare;
                                XMessageManager.MessageMnger.SendMsg_SaveGardaViaHistory(obs.ElementAt(0));
                                model.UserBare = orgBare;
                            }
                        }
                    }

                    chartHelper.UpdateSendMsgState(state.uuid, (int)state.state);
                }
            }
            else
            {
                // A Sended receipt here does not look at its UUID. For example, with three sent
                // messages whose R is 0, 1 and 2, the display of the first two is redrawn as
                // Sended, while the R values themselves are left as they are.
                if (state.state == ReturnReceiptState.Sended)
                {
                    foreach (var item in vm.ChartVM.Messagelist)
                    {
                        if (item.IsSend)
                        {
                            if (item.R == 0 || item.R == 1)
                            {
                                chartHelper.UpdateSendMsgState(item.UUID, (int)state.state);
                            }
                        }
                    }
                }
                else
                {
                    // Non-Sended states are matched by UUID, the same way as on the Tigase path.
                    IEnumerable<GardaViaMessageItemViewModel> obs = from item in vm.ChartVM.Messagelist
                                                                   where item.UUID == state.uuid
                                                                   select item;
                    if (obs != null && obs.Count() > 0)
                    {
                        obs.ElementAt(0).R = (int)state.state;

                        if (state.state == ReturnReceiptState.Sended)
                        {
                            GardaViaMessageItemViewModel model = obs.ElementAt(0);
                            if (model != null && this.vmContactNode != null)
                            {
                                if (model.IsSend)
                                {
                                    string orgBare = model.UserBare;
                                    model.UserBare = XFMainConfig.GetJid(this.vmContactNode.Id).Bare;
                                    XMessageManager.MessageMnger.SendMsg_SaveGardaViaHistory(obs.ElementAt(0));
                                    model.UserBare = orgBare;
                                }
                            }
                        }

                        chartHelper.UpdateSendMsgState(state.uuid, (int)state.state);
                    }
                }
            }
        }

        /// <summary>
        /// Builds preview text. Type "0" returns Msg, "1" returns a screenshot prefix plus Name,
        /// and "3" returns a file prefix plus Name. Any other Type, null included, falls back to
        /// Msg, and a null model gives null.
        /// </summary>
        private string GetMsg(GardaViaMessageItemViewModel model)
        {
            if (model != null)
            {
                if (model.Type == "0")
                {
                    return model.Msg;
                }
                else if (model.Type == "1")
                {
                    return "截图:" + model.Name;
                }
                else if (model.Type == "3")
                {
                    return "文件:" + model.Name;
                }
                else
                {
                    return model.Msg;
                }
            }

            return null;
        }

        /// <summary>
        /// Does nothing for this view, so extra messages passed in leave the unread display
        /// unchanged.
        /// </summary>
        public override void RefreshUnreadCount(ObservableCollection<GardaViaMessageItemViewModel> moreMessages)
        {

        }

        /// <summary>
        /// Opening the chat is handled the same as clicking the chat area: unread counts are
        /// cleared and a read receipt is sent.
        /// </summary>
        public override void OpenChartView(object obj)
        {
            bdChartView_MouseLeftButtonDown(null, null);
        }

		
		#endregion

        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) 
        {
            // Either condition, SchoolNo "dx" or the IM passway, hides both remote-assistance
            // elements.
            if (SettingsFactory.CurrentSettings.SchoolNo == "dx")
            {
                bdRemote.Visibility = Visibility.Collapsed;
                brRemote.Visibility = Visibility.Collapsed;
            }

            if (IMSelector.Instance.isIM == IMPassway.IM)
            {
                bdRemote.Visibility = Visibility.Collapsed;
                brRemote.Visibility = Visibility.Collapsed;
            }

            // Has to be set before UserControlLoaded runs. If DataContext is not a UserNode, vm is
            // null, and the exception that follows is caught and logged inside UserControlLoaded.
            vm = this.DataContext as UserNode;
            UserControlLoaded();
        }

        /// <summary>
        /// 加载
        /// </summary>
        public void UserControlLoaded()
        {
            // An exception logs and skips every remaining step, so the view can be left only
            // partly set up.
            try
            {
                this.MyMultiple = MultipleOperations;
                InitCharBase(griWebChart, sendEditBox);
                SetContactNodeBase(vm,ContactViewType.PersonHuiHua);
                RegisterXMessage(true);

                this.remoteHandle.Init(vm);
                // Removing before adding keeps one handler attached even when the control loads
                // more than once.
                this.remoteHandle.ControlClose -= new Action(remoteHandle_ControlClose);
                this.remoteHandle.ControlClose += new Action(remoteHandle_ControlClose);
                if (vm.ChartVM != null)
                {
                    // Attaches this view to a remote session that is already running. This happens
                    // when the global remote control targets the same peer and its state is not
                    // None. The view then takes over that view model and opens the remote bar.
                    if (RemoteDisplayControl.RemoteControlInstent != null &&
                    RemoteDisplayControl.RemoteControlInstent.vm != null &&
                    RemoteDisplayControl.RemoteControlInstent.vm.RemoteDesktopVM.OtherPeer == vm.DrariBexRemoteControlVM.RemoteDesktopVM.OtherPeer &&
                    RemoteDisplayControl.RemoteControlInstent.vm.RemoteDesktopVM.RemoteControlStateType != RemoteControlStateTypes.None)
                    {
                        vm.DrariBexRemoteControlVM = RemoteDisplayControl.RemoteControlInstent.vm;
                        this.remoteHandle.AddStateChangeAction();
                        this.startRemote();
                    }
                    // Marks the conversation read as part of opening it.
                    bdChartView_MouseLeftButtonDown(null, null);
                    vm.ChartVM.SetViewOpen();
                }
                this.InitBrowser();

                // SessionStarted messages go to InitRemoteHandle, and captured screenshots go into
                // the send box.
                MessageManager.AddMessage<string>(this, XMessageType.SessionStarted, this.InitRemoteHandle);
                MessageManager.AddMessage<System.Drawing.Bitmap>(this, XMessageType.GetImageCapture, this.InsertImageToEditBox);
                
                //bigData 埋点
                if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.OpenChart))
                {
                    BigDataLogger.LoggerInstance.DoLog(EventIds.OpenChart, ModuleIds.MessageModule, "",vm.Id, ObjectTypes.UserId, "", "");
                }
            }
            catch (Exception ex)
            {
                NewLog.Instance.WriteCommon_log("UserControlLoaded方法执行失败, 原因如下：", ex);
            }
        }

        /// <summary>
        /// 单个用户control卸载时，清空数据和注销消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (vm != null && vm.ChartVM != null)
            {
                vm.ChartVM.ClearHanders();
            }
            // A full unload drops every registration and releases the data context, view model and
            // chat helpers. The next load rebuilds them from DataContext.
            UnRegisterXMessage(true);
            MessageManager.UnRegisterXMessage();
            this.DataContext = null;
            vm = null;
            this.webChartBrowser = null;
            this.browserChart = null;
            this.chartHelper = null;
        }

        /// <summary>
        /// 单个用户卸载时，清空消息（用于切换回话时，清空数据和注销消息）
        /// </summary>
        public void UserControlUnloaded()
        {
            if (vm !=null && vm.ChartVM != null) 
            {
                vm.ChartVM.ClearHanders();
            }
            // Unlike UserControl_Unloaded, this keeps the local MessageManager subscriptions and
            // the references, so the view can be loaded again.
            UnRegisterXMessage(false);            
        }

        /// <summary>
        /// 远程处理关闭事件
        /// </summary>
        private void remoteHandle_ControlClose()
        {
            this.closeRemote();
        }
       
        /// <summary>
        /// 把图片插入到sendEditBox中
        /// </summary>
        /// <param name="bm"></param>
        public void InsertImageToEditBox(System.Drawing.Bitmap bm)
        {
            this.sendEditBox.InsertImage(bm);
        }

        /// <summary>
        /// 显示代理信息
        /// </summary>
        /// <param name="otherPeer">对方jid(user@xx)</param>
        private void InitRemoteHandle(string otherPeer)
        {
            // Acts only when the peer that started the session is this contact's bare JID and the
            // global remote control is in a state other than None.
            if (otherPeer == XFMainConfig.GetJid(this.vm.Id).Bare && RemoteDisplayControl.RemoteControlInstent.vm.RemoteDesktopVM.RemoteControlStateType != RemoteControlStateTypes.None)
            {
                vm.DrariBexRemoteControlVM = RemoteDisplayControl.RemoteControlInstent.vm;

                InitRemoteHandleDelegate removeHandle = new InitRemoteHandleDelegate(InitRemoteHandleMethod);
                //防止客户端未启动窗口后接收到被控制消息, 控制条无法显示的bug
                //这里的this.Dispatcher.Invoke相当于延迟处理, 保证InitializeComponent已经执行完毕.
                this.Dispatcher.Invoke(removeHandle); 
            }
        }

        private void InitRemoteHandleMethod()
        {
            this.remoteHandle.AddStateChangeAction();
            this.startRemote();
        }       

        private void webChartBrowser_Loaded(object sender, RoutedEventArgs e)
        {

        }        

        //  已开启远程协助通知
        private void SessionAlreadyStarted(string otherPeer)
        {
            // Changes state only when the notice concerns this contact's peer.
            if (this.vm.DrariBexRemoteControlVM.RemoteDesktopVM.OtherPeer == otherPeer)
            {
                this.vm.DrariBexRemoteControlVM.RemoteDesktopVM.RemoteControlStateType = RemoteControlStateTypes.BeingCotrolled;
            }            
        }

        /// <summary>
        /// 设计聊天窗口
        /// </summary>
        public void SetChartView()
        {
            bdChartView_MouseLeftButtonDown(null, null);
        }

        /// <summary>
        /// 鼠标左键按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bdChartView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Looks up the current contact by ImUserId. If found, a count above zero sets the base
            // flag isHasUnreadMessage. The count is then zeroed and the notification module is
            // told to clear this contact's notice.
            IEnumerable<CheckeMsgModel> obs = from item in CurrentContactViewModel.CurrentContactVM.CurrentContacts
                                              where item.Id == this.vm.ImUserId
                                              select item;
            if (obs != null && obs.Count() > 0)
            {
                if (obs.ElementAt(0).MsgCount > 0)
                {
                    //未读消息个数
                    this.isHasUnreadMessage = true;
                }
                obs.ElementAt(0).MsgCount = 0;
                if (this.vm != null)
                {
                    //通知模块管理对象清空消息通知
                    XMessageManager.MessageMnger.SendMsg_ClearNotifyMessage(this.vm);
                }
            }

            if (vm != null)
            {
                // The read receipt is sent whether or not the contact was found in the list.
                this.SendReadRecepit();
            }

            //bigData 埋点
            if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.OpenChart))
            {
                BigDataLogger.LoggerInstance.DoLog(EventIds.OpenChart, ModuleIds.MessageModule, "", vm.Id, ObjectTypes.UserId, "", "");
            }
        }
        
        /// <summary>
        /// 点击远程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bdRemote_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (SettingsFactory.CurrentSettings.SchoolNo != "dx")
            {
                // A null or blank Tag means the remote bar is closed, so the click opens it; any
                // other value means it is open, so the click closes it.
                if (bdRemote.Tag == null || string.IsNullOrWhiteSpace(bdRemote.Tag.ToString()))
                {
                    this.startRemote();
                }
                else
                {
                    this.closeRemote();
                }
            }
        }

        //开启远程
        private void startRemote()
        {
            if (SettingsFactory.CurrentSettings.SchoolNo != "dx")
            {
                // "press" marks the bar as open. The hover handlers check it and leave the icon
                // alone while the bar is open.
                bdRemote.Tag = "press";
                griRemote.Visibility = Visibility.Visible;
            }
        }

        //关闭远程
        private void closeRemote()
        {
            if (SettingsFactory.CurrentSettings.SchoolNo != "dx")
            {
                // Clearing Tag lets the next click open the bar again and brings back the hover
                // highlighting.
                bdRemote.Tag = null;
                griRemote.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 点击个人信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bdUserInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shows the contact's details in a hosted popup.
            HostPopup alert = new HostPopup();
            UserInfo user = new UserInfo();
            user.InitData(vm,true);
            alert.InitChild(user);
            alert.ShowHost();
        }

        /// <summary>
        /// 查看最新消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnReadNewMessage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (vm != null) 
            {
                // Resets the new-message counter and scrolls the web chat to its end. chartHelper
                // must still be set, which holds only between load and unload.
                vm.UnreadNewMessage = 0;
                chartHelper.ScrollViewToElement(HrefType.end);
            }
        }

        private void btnReadNewClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (vm != null)
            {
                // Hides the new-message prompt without scrolling.
                vm.ReadNewMessageVisibility = Visibility.Collapsed;
            }
        }

        private void btnReadNewMessage_MouseEnter(object sender, MouseEventArgs e)
        {
            // This handler and the three hover handlers below swap highlight images by toggling
            // visibility.
            imgDownSignHight.Visibility = Visibility.Visible;
        }

        private void btnReadNewMessage_MouseLeave(object sender, MouseEventArgs e)
        {
            imgDownSignHight.Visibility = Visibility.Collapsed;
        }

        private void btnReadNewClose_MouseEnter(object sender, MouseEventArgs e)
        {
            imgReadNewCloseHight.Visibility = Visibility.Visible;
        }

        private void btnReadNewClose_MouseLeave(object sender, MouseEventArgs e)
        {
            imgReadNewCloseHight.Visibility = Visibility.Collapsed;
        }

        private void btnCreateGroup_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HostPopup popup = new HostPopup();
            // Opens group creation seeded with the logged-in user's ID and this contact.
            CreateGroupCtrl ctrl = new CreateGroupCtrl(popup, GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId);
            ctrl.InitData(this.vm);
            popup.InitChild(ctrl);
            popup.ShowHost();
        }

        private void bdUserInfo_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover shows the highlighted icon and text colour, and MouseLeave restores the normal
            // pair.
            BitmapImage bm = new BitmapImage();
            bm.BeginInit();
            bm.UriSource = new Uri("/DrariBex.Common;component/CustomResources/newuserinfo/userinfo_h.png", UriKind.RelativeOrAbsolute);
            bm.EndInit();
            this.imgUserInfo.Source = bm;
            this.txtUserInfo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4E9DFA"));
        }

        private void bdUserInfo_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage bm = new BitmapImage();
            bm.BeginInit();
            bm.UriSource = new Uri("/DrariBex.Common;component/CustomResources/newuserinfo/userinfo.png", UriKind.RelativeOrAbsolute);
            bm.EndInit();
            this.imgUserInfo.Source = bm; 
            this.txtUserInfo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF333333"));
        }

        private void bdRemote_MouseEnter(object sender, MouseEventArgs e)
        {
            // Highlights only while the remote bar is closed, so an open bar keeps its pressed
            // look.
            if (bdRemote.Tag == null || string.IsNullOrWhiteSpace(bdRemote.Tag.ToString()))
            { 
                
                BitmapImage bm = new BitmapImage();
                bm.BeginInit();
                bm.UriSource = new Uri("/DrariBex.Common;component/CustomResources/newuserinfo/远程_h.png", UriKind.RelativeOrAbsolute);
                bm.EndInit();
                this.imgRemote.Source = bm;
                this.txtRemote.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4E9DFA"));
            }
        }

        private void bdRemote_MouseLeave(object sender, MouseEventArgs e)
        {
            if (bdRemote.Tag == null || string.IsNullOrWhiteSpace(bdRemote.Tag.ToString()))
            {
                BitmapImage bm = new BitmapImage();
                bm.BeginInit();
                bm.UriSource = new Uri("/DrariBex.Common;component/CustomResources/newuserinfo/远程.png", UriKind.RelativeOrAbsolute);
                bm.EndInit();
                this.imgRemote.Source = bm;
                this.txtRemote.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF333333"));
            }
        }
    }
}
