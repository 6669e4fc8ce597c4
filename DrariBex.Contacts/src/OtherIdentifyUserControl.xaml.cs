/*
 * Lists the user's other identities and handles switching between them. While loaded, the control
 * binds to the shared OtherIdentifyVM instance and drops it on unload. Picking the identity
 * already logged in does nothing. Picking a parent identity is refused and the selection is put
 * back. Any other pick sends an identity-change message.
 */
using System.Windows;
using System.Windows.Controls;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core.GardaVia;
using DrariBex.Core.XMessage;
using DrariBex.DrariBexRemoteControl;
using DrariBex.Common.TipWindow;
using DrariBex.Common.Helper;
using DrariBex.Core;

namespace DrariBex.Contacts
{
    /// <summary>
    /// OtherIdentifyUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class OtherIdentifyUserControl : UserControl
    {
        public OtherIdentifyUserControl()
        {
            InitializeComponent();
            this.Unloaded += new RoutedEventHandler(CheckMsgUserControl_Unloaded);
            this.Loaded += new RoutedEventHandler(CheckMsgUserControl_Loaded);
        }

        private void CheckMsgUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Binds to the shared singleton rather than creating a view model, so every instance
            // of this control shows the same list.
            this.DataContext = OtherIdentifyViewModel.OtherIdentifyVM;
        }

        private void CheckMsgUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = null;
        }

        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IdentifyViewModel identify = list.SelectedItem as IdentifyViewModel;
            if (identify != null)
            {
                // The logged-in identity is compared by user id.
                if (identify.UserId == GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId)
                {
                    //当前已经是选中的身份了。。直接返回吧
                    return;
                }
                if (identify.Role == RoleHelper.Parent)//家长身份，PC端暂不支持
                {
                    identify.MsgCount = 0;
                    
                    // The refused identity's unread count is zeroed, then the total of all
                    // identities is summed and broadcast. For example, counts 0, 2 and 3 send "5".
                    int count = 0;
                    foreach (IdentifyViewModel iden in OtherIdentifyViewModel.OtherIdentifyVM.IdentifyMsgList)
                    {
                        count += iden.MsgCount;
                    }
                    // The whole list, including the zeroed count, is stored as JSON under the
                    // "Identity_Count" setting.
                    DataBaseManager.SetSettingByKey("Identity_Count", JsonHelper.ToJson(OtherIdentifyViewModel.OtherIdentifyVM.IdentifyMsgList));
                    XMessageManager.MessageMnger.SendMsg_AddIdentityCount(count.ToString());

                    TipAlert alert = new TipAlert(MessageBoxState.Info, "PC端暂时不支持家长身份登录!", Application.Current.MainWindow);
                    alert.ShowDialog();

                    // After the alert, the selection is reset so that only the logged-in identity
                    // is marked selected. This undoes the user's click.
                    OtherIdentifyViewModel ovm = this.DataContext as OtherIdentifyViewModel;
                    if (ovm != null && ovm.IdentifyMsgList != null)
                    {
                        foreach (IdentifyViewModel iden in ovm.IdentifyMsgList)
                        {
                            if (iden != null)
                            {
                                if (iden.UserId == GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId)
                                {
                                    iden.IsSelected = true;
                                }
                                else
                                {
                                    iden.IsSelected = false;
                                }
                            }
                        }
                    }
                    return;
                }
                // Only reached for identities that are neither the current login nor a parent
                // role.
                XMessageManager.MessageMnger.SendMsg_ChangedIdentify(identify);
            }
        }
    }
}
