/*
 * Code-behind for a window that creates a chat group in two steps (group details, then member
 * selection), or opens directly on member selection when adding members or quick-creating a group.
 * The constructor binds a CreateGroupViewModel, and the caller then picks a mode with one of the
 * InitData overloads. Each overload sets the view model's GroupType and hides panels. On Loaded
 * the member-selection list is initialised and, in quick mode, seeded with the given item. The
 * Next and Previous buttons validate the name and announcement fields, then swap the step
 * indicators and the visible panels.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using DrariBex.Common.TipWindow;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core;
using DrariBex.Core.GardaVia;
using DrariBex.Header.ViewModel;
using DrariBex.Header;
using DrariBex.ResourceDictionary;

namespace DrariBex.Contacts
{
    /// <summary>
    /// CreateGroupEx.xaml 的交互逻辑
    /// </summary>
    public partial class CreateGroupEx : Window
    {

        /// <summary>
        /// Callers can read the group id, but only this class can assign it.
        /// </summary>
        public string GroupId
        { get; private set; }

        /// <summary>
        /// 快速创建群
        /// </summary>
        private GardaViaOrgItemViewModel quickModel;
        public CreateGroupEx()
        {
            // The theme is applied before InitializeComponent, so it is already in place when the
            // XAML content is built.
            ThemeSetting.SetWindowTheme(this);
            InitializeComponent();
            // The view model receives the window itself, and every handler below reads it back by
            // casting DataContext.
            this.DataContext = new CreateGroupViewModel(this);
            this.Loaded += CreateGroupEx_Loaded;
        }

        /// <summary>
        /// Used for normal creation or for adding members to an existing group. Only AddMembers
        /// skips the group-info step and hides Previous, so the user cannot go back to it.
        /// </summary>
        public void InitData(GardaViaOrgItemViewModel model, CreateGroupType crtTyp)
        {
            var ctx = (this.DataContext as CreateGroupViewModel);
            ctx.GroupType = crtTyp;
            ctx.Group = model;
            if (crtTyp == CreateGroupType.AddMembers)
            {
                grdOption.Visibility = Visibility.Collapsed;
                grdGroupInfo.Visibility = Visibility.Collapsed;
                grdGroupMember.Visibility = Visibility.Visible;

                rbtnPre.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// In quick-create mode the item is stored in quickModel rather than Group, and is added to
        /// the selection on Loaded. This overload must therefore run before the window is shown, or
        /// Loaded will not see the item.
        /// </summary>
        public void InitData(GardaViaOrgItemViewModel model)
        {
            var ctx = (this.DataContext as CreateGroupViewModel);
            ctx.GroupType = CreateGroupType.QuickCreateGroup;
            quickModel = model;
            grdOption.Visibility = Visibility.Collapsed;
            grdGroupInfo.Visibility = Visibility.Collapsed;
            grdGroupMember.Visibility = Visibility.Visible;

            rbtnPre.Visibility = Visibility.Collapsed;
        }

        private void CreateGroupEx_Loaded(object sender, RoutedEventArgs e)
        {
            // The selection list has its own view model, taken from the selList control, and is
            // initialised here once the visual tree exists.
            var list = selList.DataContext as SelectedAndSearchViewModel;
            if (list != null)
            {
                list.InitData();
            }
            var ctx = this.DataContext as CreateGroupViewModel;
            // In quick mode the stored item is marked checked and added to the selection, so the
            // new group starts with that member already picked.
            if (quickModel != null && ctx.GroupType == CreateGroupType.QuickCreateGroup)
            {
                quickModel.IsChecked = true;
                list.AddItems(quickModel);
            }
        }

        #region

        private void grdfirst_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void grdsecond_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Moves from group details to member selection. The checks run only for CreateGroup; other
        /// modes go straight to switching panels.
        /// </summary>
        private void rbtnNext_Click(object sender, RoutedEventArgs e)
        {
            var ctx = this.DataContext as CreateGroupViewModel;
            if (ctx.GroupType == CreateGroupType.CreateGroup)
            {
                // A blank name shows an error, focuses the name box and keeps the user on step
                // one.
                if (string.IsNullOrWhiteSpace(ctx.GroupName))
                {
                    TipAlert talert = new TipAlert(MessageBoxState.MB_ERR, "请输入群名称!", this);
                    talert.ShowDialog();
                    this.txtGroupName.Focus();
                    return;
                }
                // The trimmed value is written back, so leading and trailing spaces are dropped
                // but inner spaces are still checked below.
                ctx.GroupName = ctx.GroupName.Trim();
                foreach (char c in ctx.GroupName)
                {
                    // Only characters below 127 are checked. ASCII letters and digits pass, while
                    // other ASCII such as space, '_' or '-' is rejected, and non-ASCII characters
                    // are not checked at all. For example, "Dev Team" fails on its space, but
                    // "开发组1" passes.
                    if (c < 127)
                    {
                        if ((c < 48 || c > 57) && (c < 97 || c > 122) && (c < 65 || c > 90))
                        {
                            TipAlert talert = new TipAlert(MessageBoxState.MB_ERR, "群名称不能包含特殊字符!", this);
                            talert.ShowDialog();
                            this.txtGroupName.Focus();
                            return;
                        }
                    }
                }
                // The announcement title and content go together: both must be filled or both left
                // blank. If only one is given, the check stops here and focuses the missing field.
                if (!string.IsNullOrWhiteSpace(ctx.GroupDsp) && string.IsNullOrWhiteSpace(ctx.GroupDspTitle))
                {
                    TipAlert talert = new TipAlert(MessageBoxState.MB_ERR, "请输入群公告标题!", this);
                    talert.ShowDialog();
                    this.txtGroupDspTitle.Focus();
                    return;
                } if (!string.IsNullOrWhiteSpace(ctx.GroupDspTitle) && string.IsNullOrWhiteSpace(ctx.GroupDsp))
                {
                    TipAlert talert = new TipAlert(MessageBoxState.MB_ERR, "请输入群公告内容!", this);
                    talert.ShowDialog();
                    this.txtGroupDsp.Focus();
                    return;
                }
            }
            // The step indicator dims step one with its _1 image and highlights step two in black
            // with its active image, the mirror of rbtnPre_Click.
            txtfirst.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF96A5B4"));
            BitmapImage bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Group/crt_first_1.png", UriKind.RelativeOrAbsolute);
            bmp.EndInit();
            imgfirst.Source = bmp;
            txtsecond.Foreground = System.Windows.Media.Brushes.Black;
            BitmapImage bmp2 = new BitmapImage();
            bmp2.BeginInit();
            bmp2.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Group/crt_scend.png", UriKind.RelativeOrAbsolute);
            bmp2.EndInit();
            imgsecond.Source = bmp2;
            grdGroupInfo.Visibility = Visibility.Collapsed;
            grdGroupMember.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Reverses rbtnNext_Click without any checks, restoring step one's look and showing the
        /// group-info panel again.
        /// </summary>
        private void rbtnPre_Click(object sender, RoutedEventArgs e)
        {
            txtfirst.Foreground = System.Windows.Media.Brushes.Black;
            BitmapImage bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Group/crt_first.png", UriKind.RelativeOrAbsolute);
            bmp.EndInit();
            imgfirst.Source = bmp;
            txtsecond.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF96A5B4"));
            BitmapImage bmp2 = new BitmapImage();
            bmp2.BeginInit();
            bmp2.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Group/crt_scend_1.png", UriKind.RelativeOrAbsolute);
            bmp2.EndInit();
            imgsecond.Source = bmp2;
            grdGroupInfo.Visibility = Visibility.Visible;
            grdGroupMember.Visibility = Visibility.Collapsed;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lets the window be dragged by this grid. DragMove requires the left button to be down,
        /// hence the check.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Opens the avatar picker as a modal dialog. After it closes, a non-blank CurrentURL
        /// replaces the group header, while a blank one leaves the current header unchanged.
        /// </summary>
        private void hyplk_Click(object sender, RoutedEventArgs e)
        {
            HeaderSelecter selecter = new HeaderSelecter();
            selecter.Owner = this;
            selecter.IsGroupHeader = true;
            selecter.ShowDialog();
            var ctx = this.DataContext as CreateGroupViewModel;
            var m = selecter.DataContext as HeaderSelecterViewModel;
            if (m != null && ctx != null && !string.IsNullOrWhiteSpace(m.CurrentURL))
            {
                ctx.GroupHeader = m.CurrentURL;
            }
        }
    }
}
