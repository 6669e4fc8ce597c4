/*
 * Dialog control for creating or editing a group album. The host calls InitData for a new album or
 * InitEditData for an existing one before the user presses OK. rbtnOK_Click then checks the name
 * and calls FensaVioProxy to create or edit the album. On success it closes the owning window and
 * raises CreateComplate or EditComplate, and creating also sends a group notice through
 * XMessageManager. Failures show an alert and return without closing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrariBex.Common;
using DrariBex.Common.TipWindow;
using DrariBex.Core.GardaVia;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.XMessage;

namespace DrariBex.Contacts.GroupExt
{
    /// <summary>
    /// CreateAblumCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class CreateAblumCtrl : UserControl
    {
        /// <summary>
        /// 相册Id
        /// </summary>
        public string AblumId { get; set; }
        public string AblumName { get; set; }
        public string AblumDsp { get; set; }

        /// <summary>
        /// Chooses the branch taken in rbtnOK_Click; InitData sets it true and InitEditData sets it
        /// false.
        /// </summary>
        public bool IsCreate { get; set; }

        /// <summary>
        /// Raised after CloseOwner, with the success flag and the new album id.
        /// </summary>
        public event Action<CreateAblumCtrl, bool,string> CreateComplate;
        public event Action<CreateAblumCtrl, bool> EditComplate;

        private string groupId;
        /// <summary>
        /// Field number sent to the proxy; the values 1 and 2 also decide the suffix on the
        /// notice's group id in rbtnOK_Click.
        /// </summary>
        private int ifieldId;

        private string realUserId;

        public CreateAblumCtrl(string realUserId)
        {
            this.InitializeComponent();

            this.realUserId = realUserId;
        }

        public void InitData(string groupId, int fieldId)
        {
            // Strips a ":fieldId" suffix so groupId holds the bare group id, e.g. "g7:2" with
            // fieldId 2 becomes "g7"; an id without the suffix is kept as is.
            if (groupId.Contains(":" + fieldId.ToString()))
            {
                groupId = groupId.Replace(":" + fieldId.ToString(), "");
            }

            this.groupId = groupId;
            this.ifieldId = fieldId;

            IsCreate = true;
        }

        /// <summary>
        /// Unlike InitData, this keeps groupId unchanged and fills the text boxes and the title
        /// from the existing album.
        /// </summary>
        public void InitEditData(string groupId, int fieldId, string ablumId, string ablumName, String ablumDsp)
        {
            IsCreate = false;

            this.groupId = groupId;
            this.ifieldId = fieldId;

            this.AblumId = ablumId;
            this.AblumName = ablumName;
            this.AblumDsp = ablumDsp;

            this.txtAblumName.Text = ablumName;
            this.txtAblumDsp.Text = ablumDsp;

            this.textBlockTitle.Text = "编辑相册";
        }

        private void btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DrariBex.Common.FrameworkElementEx.CloseOwner(this);
        }

        private void rbtnOK_Click(object sender, RoutedEventArgs e)
        {
            // An empty or whitespace-only name stops here with an alert asking for the album name,
            // and nothing is sent.
            if (string.IsNullOrWhiteSpace(txtAblumName.Text))
            {
                Common.TipWindow.TipAlert tip = new Common.TipWindow.TipAlert(Common.TipWindow.MessageBoxState.Alert, "请输入相册名称", Application.Current.MainWindow);
                tip.ShowDialog();
                return;
            }

            if (IsCreate)
            {
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                string ablumId = null;
                string strMsg = null;
                bool result = false;
                result = proxy.CreateGroupAblum(this.realUserId, this.groupId, ifieldId, txtAblumName.Text, txtAblumDsp.Text, out ablumId, out strMsg);
                if (!result)
                {
                    // The alert is queued on the dispatcher, so the handler returns before the
                    // alert is shown.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        string strMsg2 = "";
                        // A message from the server replaces the default create-failure text.
                        if (!string.IsNullOrWhiteSpace(strMsg))
                        {
                            strMsg2 = strMsg;
                        }
                        else
                        {
                            strMsg2 = "创建失败";
                        }
                        Common.TipWindow.TipAlert tip = new Common.TipWindow.TipAlert(Common.TipWindow.MessageBoxState.Alert, strMsg2, Application.Current.MainWindow);
                        tip.ShowDialog();
                    }));

                    return;
                }
                else
                {
                    //群公告
                    GardaViaGroupNoticeRecord record = new GardaViaGroupNoticeRecord();
                    // Field ids 1 and 2 put back the ":fieldId" suffix that InitData removed, e.g.
                    // "g7" and 2 give "g7:2"; other field ids use the bare id.
                    if (ifieldId == 1 || ifieldId == 2)
                    {
                        record.groupId = groupId + ":" + ifieldId;
                    }
                    else
                    {
                        record.groupId = groupId;
                    }
                    
                    // Looks up the group by the bare JID built from groupId; when no group is
                    // found, the notice carries the literal text "null" as its name.
                    var group = Core.GardaVia.GardaViaUserManager.GardaViaMnger.GetGroup(XFMainConfig.GetJid(groupId).Bare);
                    record.groupName = group != null ? group.Name : "null";
                    record.sysType = "newGroupAlbum";
                    record.msg = "您创建了一个群组相册";
                    record.sys = 1;
                    record.fromUid = Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId;
                    XMessageManager.MessageMnger.SendMsg_SendGroupNotice(record);
                }
                // Reached only on success, so CreateComplate below always receives true and the id
                // returned by the proxy.
                FrameworkElementEx.CloseOwner(this);

                if (CreateComplate != null)
                    CreateComplate(this, result,ablumId);
            }
            else
            {
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                string strMsg = null;
                bool result = false;
                result = proxy.EditGroupAblum(this.realUserId, this.groupId, ifieldId, this.AblumId, txtAblumName.Text, txtAblumDsp.Text,out strMsg);
                if (result)
                {
                    // The public name and description change only after the server accepts the
                    // edit, so a failed edit leaves the old values in place for the host.
                    this.AblumName = txtAblumName.Text;
                    this.AblumDsp = txtAblumDsp.Text;
                }
                if (!result)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        string strMsg2 = "编辑失败";
                        if(!string.IsNullOrWhiteSpace(strMsg))
                        {
                            // Appends the server message in parentheses after the default
                            // edit-failure text, whereas the create path replaces the default
                            // text.
                            strMsg2 =  strMsg2 + "(" + strMsg + ")";
                        }

                        Common.TipWindow.TipAlert tip = new Common.TipWindow.TipAlert(Common.TipWindow.MessageBoxState.Alert, strMsg2, Application.Current.MainWindow);
                        tip.ShowDialog();
                    }));

                    return;
                }
                // CloseOwner is called before EditComplate is raised, as in the create path.
                FrameworkElementEx.CloseOwner(this);

                if (EditComplate != null)
                    EditComplate(this, result);
            }
        }

        private void rbtnCancel_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElementEx.CloseOwner(this);
        }
    }
}
