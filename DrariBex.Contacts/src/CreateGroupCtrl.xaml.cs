/*
 * Drives a two-step dialog for making a group, and is reused for adding members to an existing
 * group or quick-creating one around a given user. The constructor puts a CreateGroupViewModel in
 * DataContext, and every handler reads it back from there. An InitData overload picks the mode;
 * for the member-only modes it jumps straight to the member grid and hides the back button.
 * rbtnNext validates the name and notice in create mode, then swaps the step header images and
 * shows the member grid, and rbtnPre reverses that. On Loaded, the member-selection control is
 * built for the configured edition and bound to the view model's SelUserViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using DrariBex.Common;
using DrariBex.Common.TipWindow;
using DrariBex.Core;
using DrariBex.Core.Node;
using DrariBex.CustomizationReourses;
using DrariBex.Header;
using DrariBex.Header.ViewModel;
using DrariBex.Contacts;
using DrariBex.Contacts.ViewModel;

namespace DrariBex.Contacts
{
    /// <summary>
    /// CreateGroupCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class CreateGroupCtrl : UserControl
    {
        public string GroupId { get; private set; }
        /// <summary>
        /// Member-selection control that UserControl_Loaded creates and places in grdGroupMember;
        /// its type depends on the configured edition.
        /// </summary>
        UserControl selList;
        /// <summary>
        /// User passed to InitData(UserNode); UserControl_Loaded marks it checked and preselects
        /// it, so that overload has to run before the control loads.
        /// </summary>
        UserNode quickModel;
        public CreateGroupCtrl(Window owner, string realUserId)
        {
            this.InitializeComponent();
            // The view model is created here and read back from DataContext by every other method,
            // so nothing may replace DataContext.
            CreateGroupViewModel crtVm = new CreateGroupViewModel(owner, realUserId);
            this.DataContext = crtVm;
        }
        /// <summary>
        /// Called after construction to set the mode and the target group; model is dereferenced
        /// for its name, so it must not be null. Only AddMembers changes the layout: the header
        /// text changes, the option and info grids are hidden and the member grid is shown with no
        /// way back to step one. Other types keep the two-step layout.
        /// </summary>
        public void InitData(GroupNode model, CreateGroupType crtTyp)
        {
            CreateGroupViewModel crtVm = this.DataContext as CreateGroupViewModel;
            crtVm.GroupType = crtTyp;
            crtVm.Group = model;
            crtVm.GroupName = model.Name;
            if (crtTyp == CreateGroupType.AddMembers)
            {//添加成员
                txtHeader.Text = "添加成员";
                this.grdOption.Visibility = System.Windows.Visibility.Collapsed;
                this.grdGroupInfo.Visibility = System.Windows.Visibility.Collapsed;
                this.grdGroupMember.Visibility = System.Windows.Visibility.Visible;
                rbtnPre.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Sets quick-create mode and stores the user for UserControl_Loaded to preselect; the
        /// layout matches AddMembers, but the header text and group fields are left untouched.
        /// </summary>
        public void InitData(UserNode model)
        {
            CreateGroupViewModel crtVm = this.DataContext as CreateGroupViewModel;
            crtVm.GroupType = CreateGroupType.QuickCreateGroup;
            this.quickModel = model;
            this.grdOption.Visibility = System.Windows.Visibility.Collapsed;
            this.grdGroupInfo.Visibility = System.Windows.Visibility.Collapsed;
            this.grdGroupMember.Visibility = System.Windows.Visibility.Visible;
            rbtnPre.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void grdfirst_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void grdsecond_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
     
        }

        private void rbtnNext_Click(object sender, RoutedEventArgs e)
        {
            #region 验证群信息
            CreateGroupViewModel crtVm = this.DataContext as CreateGroupViewModel;
            // Validation runs only when creating a group; in the member modes this button just
            // shows the member grid again.
            if (crtVm.GroupType == CreateGroupType.CreateGroup)
            {
                if (string.IsNullOrWhiteSpace(crtVm.GroupName))
                {
                    var tipWin = new TipAlert(MessageBoxState.Alert, "请输入群名称!", this.GetOwner());
                    tipWin.ShowDialog();
                    txtGroupName.Focus();
                    return;
                }
                // The name is trimmed before the character check and written back, so leading or
                // trailing spaces are dropped rather than rejected.
                crtVm.GroupName = crtVm.GroupName.Trim();
                // Any character with code 127 or above passes, as do ASCII digits and letters;
                // every other ASCII character, including an inner space or punctuation, stops the
                // step. So "Class 1" fails on its space, while "Class1" passes.
                foreach (var c in crtVm.GroupName)
                {
                    if (c >= 127)
                        continue;
                    if (c < '0' || c > '9')
                    {
                        if (c < 'a' || c > 'z')
                        {
                            if (c < 'A' || c > 'Z')
                            {
                                var tipWin = new TipAlert(MessageBoxState.Alert, "群名称不能包含特殊字符!", this.GetOwner());
                                tipWin.ShowDialog();
                                txtGroupName.Focus();
                                return;
                            }
                        }
                    }
                }
                // The notice title and content must be given together or both left blank; these
                // two checks report whichever half is missing.
                if (!string.IsNullOrWhiteSpace(crtVm.GroupDsp)
                    && string.IsNullOrWhiteSpace(crtVm.GroupDspTitle))
                {
                    var tipWin = new TipAlert(MessageBoxState.Alert, "请输入群公告标题!", this.GetOwner());
                    tipWin.ShowDialog();
                    txtGroupDspTitle.Focus();
                    return;
                }
                if (!string.IsNullOrWhiteSpace(crtVm.GroupDspTitle)
                    && string.IsNullOrWhiteSpace(crtVm.GroupDsp))
                {
                    var tipWin = new TipAlert(MessageBoxState.Alert, "请输入群公告内容!", this.GetOwner());
                    tipWin.ShowDialog();
                    txtGroupDsp.Focus();
                    return;
                }
            }
            #endregion
            // Marks step one as done and step two as current by swapping the header text colours
            // and images; rbtnPre sets the opposite pair.
            this.txtfirst.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF96A5B4"));
            var bm = new BitmapImage();
            // UriSource has to be set between BeginInit and EndInit; the pack URI loads the image
            // from the DrariBex.Common assembly's resources.
            bm.BeginInit();
            bm.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Group/crt_first_1.png", UriKind.RelativeOrAbsolute);
            bm.EndInit();
            this.imgfirst.Source = bm;


            this.txtsecond.Foreground = System.Windows.Media.Brushes.Black;
            var bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Group/crt_scend.png", UriKind.RelativeOrAbsolute);
            bmp.EndInit();
            this.imgsecond.Source = bmp;
            this.grdGroupInfo.Visibility = System.Windows.Visibility.Collapsed;
            this.grdGroupMember.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Returns to step one, restoring the header colours and images that rbtnNext changed and
        /// showing the info grid again; entered values are not touched.
        /// </summary>
        private void rbtnPre_Click(object sender, RoutedEventArgs e)
        {
            //创建群步骤一
            this.txtfirst.Foreground = System.Windows.Media.Brushes.Black;
            var bm = new BitmapImage();
            bm.BeginInit();
            bm.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Group/crt_first.png", UriKind.RelativeOrAbsolute);
            bm.EndInit();
            this.imgfirst.Source = bm;

            //创建群步骤二
            this.txtsecond.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF96A5B4"));
            var bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Group/crt_scend_1.png", UriKind.RelativeOrAbsolute);
            bmp.EndInit();
            this.imgsecond.Source = bmp;
            this.grdGroupInfo.Visibility = System.Windows.Visibility.Visible;
            this.grdGroupMember.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void hyplk_Click(object sender, RoutedEventArgs e)
        {//点击更换图片
            // A new popup and header picker are created on each click, and the result comes back
            // through SelHeaderOK.
            HostPopup host = new HostPopup();
            HeaderSelecterCtrl headerctrl = new HeaderSelecterCtrl(host);
            headerctrl.IsGroupHeader = true;
            headerctrl.SelHeaderOK += new Action<object, string>(headerctrl_SelHeaderOK);
            host.InitChild(headerctrl);
            host.ShowHost();
        }
        void headerctrl_SelHeaderOK(object arg1, string arg2)
        {
            HeaderSelecterCtrl hsctrl = arg1 as HeaderSelecterCtrl;
            if (hsctrl == null)
                return;
            // Unsubscribing here means each picker reports to this control at most once and no
            // longer holds a reference to it through the event.
            hsctrl.SelHeaderOK -= new Action<object, string>(headerctrl_SelHeaderOK);
            CreateGroupViewModel cmdl = this.DataContext as CreateGroupViewModel;
            HeaderSelecterViewModel hsmdl = hsctrl.DataContext as HeaderSelecterViewModel;
            // The group header changes only when the picker holds a non-blank URL; otherwise the
            // current header is kept.
            if (hsmdl != null & cmdl != null && !string.IsNullOrWhiteSpace(hsmdl.CurrentURL))
            {
                cmdl.GroupHeader = hsmdl.CurrentURL;
            }
        }

        private void txtGroupName_GotFocus(object sender, RoutedEventArgs e)
        {
            // The remaining-character hint shows only while the box has focus; Hidden rather than
            // Collapsed keeps its layout space when focus leaves.
            this.txtGroupNameChk.Visibility = System.Windows.Visibility.Visible;
        }

        private void txtGroupName_LostFocus(object sender, RoutedEventArgs e)
        {
            this.txtGroupNameChk.Visibility = System.Windows.Visibility.Hidden;
        }

        private void txtGroupName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The hint counts down from 16, leaving apostrophes out and never going below zero:
            // "ab'cd" counts as 4 and shows 12, and a 20-character name shows 0.
            int num = 16;
            if (this.txtGroupName.Text != null)
            {
                var val = this.txtGroupName.Text.Replace("'", "").Length;
                num = 16 - val > 0 ? 16 - val : 0;
            }
            this.txtGroupNameChk.Text = string.Format("可输入{0}个字", num.ToString());
        }

        private void txtGroupDspTitle_GotFocus(object sender, RoutedEventArgs e)
        {
            this.txtGroupDspTitleChk.Visibility = System.Windows.Visibility.Visible;
        }

        private void txtGroupDspTitle_LostFocus(object sender, RoutedEventArgs e)
        {
            this.txtGroupDspTitleChk.Visibility = System.Windows.Visibility.Hidden;
        }

        private void txtGroupDspTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same count as the name hint, with a limit of 20 for the notice title.
            int num = 20;
            if (this.txtGroupDspTitle.Text != null)
            {
                var val = this.txtGroupDspTitle.Text.Replace("'", "").Length;
                num = 20 - val > 0 ? 20 - val : 0;
            }
            this.txtGroupDspTitleChk.Text = string.Format("可输入{0}个字", num.ToString());
        }

        private void txtGroupDsp_GotFocus(object sender, RoutedEventArgs e)
        {
            this.txtGroupDspContentChk.Visibility = System.Windows.Visibility.Visible;
        }

        private void txtGroupDsp_LostFocus(object sender, RoutedEventArgs e)
        {
            this.txtGroupDspContentChk.Visibility = System.Windows.Visibility.Hidden;
        }

        private void txtGroupDsp_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same count with a limit of 1000 for the notice content, so 1001 characters show 0.
            int num = 1000;
            if (this.txtGroupDsp.Text != null)
            {
                var val = this.txtGroupDsp.Text.Replace("'", "").Length;
                num = 1000 - val > 0 ? 1000 - val : 0;
            }
            this.txtGroupDspContentChk.Text = string.Format("可输入{0}个字", num.ToString());
        }

        private void btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Both the close icon and the close button call CloseOwner, with no confirmation.
            this.CloseOwner();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void rbtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.CloseOwner();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
           CreateGroupViewModel crtVm= this.DataContext as CreateGroupViewModel;
           // The Zenreren configuration gets GroupSelectedUserCtrl with IsSingnalSchool true;
           // every other configuration gets AreaGroupSelectedUserCtrl with it false.
           if (SettingsFactory.CurrentSettings.XXConfig == DrariBexConfig.Zenreren)
           {
               this.selList = new GroupSelectedUserCtrl();
               if (crtVm != null)
               {
                   crtVm.SelUserViewModel.IsSingnalSchool = true;
               }
           }
           else
           {
               this.selList = new AreaGroupSelectedUserCtrl();
               if (crtVm != null)
               {
                   crtVm.SelUserViewModel.IsSingnalSchool = false;
               }
           }

            selList.Margin = new Thickness(20, 16, 20, 0);
            grdGroupMember.Children.Add(selList);
            // The selector binds to SelUserViewModel, not to the dialog's own view model.
            selList.DataContext = crtVm.SelUserViewModel;
            if (crtVm.SelUserViewModel != null)
            {
                UserNode model = null;
                // A user is preselected only in quick-create mode, and only if InitData(UserNode)
                // ran before loading; otherwise InitData receives null.
                if (this.quickModel != null && crtVm.GroupType == CreateGroupType.QuickCreateGroup)
                {
                    this.quickModel.IsChecked = true;
                    model = this.quickModel;
                }
                crtVm.SelUserViewModel.InitData(model);
            }
        }
    }
}
