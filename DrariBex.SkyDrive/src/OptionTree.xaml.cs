/*
 * Side panel for choosing a file category, a share view or a folder. Category buttons write their
 * caption into MainViewModel.CurrentSelectedText and raise TreeSelectedChanged. An
 * UpdateOptionTreeUI messenger notification does the same and also checks the matching button.
 * Folder-tree context menus and double-clicks pass the clicked ItemModel to OpenFolderAction,
 * DeleteFolderAction, CreateFolderAction or RenameFolderAction, and the subscribers do the actual
 * work. A toggle button swaps between the filter grid and the folder tree, keeping its mode in its
 * Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Command;
using DrariBex.CustomizationReourses;
using GalaSoft.MvvmLight.Messaging;
using DrariBex.SkyDrive.ViewModel;
using DrariBex.SkyDrive.Core;
using DrariBex.Core.XMessage;
using GalaSoft.MvvmLight.Threading;

namespace DrariBex.SkyDrive
{
    /// <summary>
    /// OptionTree.xaml 的交互逻辑
    /// </summary>
    public partial class OptionTree : UserControl
    {
        public OptionTree()
        {
            InitializeComponent();

            // Registration runs once per instance, with SetCurrentSelectedItem as the handler.
            XMessageManager.MessageMnger.SkyDriveRegister<NotificationMessage>(this, SkyDriveMessageType.UpdateOptionTreeUI, SetCurrentSelectedItem);
        }

        /// <summary>
        /// Does nothing unless DataContext is a MainViewModel, though the view model itself is not
        /// touched.
        /// </summary>
        public void ClearSelectedItem()
        {
            var data = DataContext as MainViewModel;
            if (data != null)
            {
                UnCheckedAll();
            }
        }

        public event Action TreeSelectedChanged;
        /// <summary>
        /// The view model text is set at once on the calling thread. The button check and
        /// TreeSelectedChanged are queued on the application dispatcher, so they run later on the
        /// UI thread. A null message or null Notification is ignored.
        /// </summary>
        private void SetCurrentSelectedItem(NotificationMessage notifymsg)
        {
            var data = DataContext as MainViewModel;
            if (data != null && notifymsg != null && notifymsg.Notification != null)
            {
                data.CurrentSelectedText = notifymsg.Notification;

                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Both all-files captions check the same button. Unlisted text checks nothing
                    // but still reaches the event raise below.
                    switch (notifymsg.Notification)
                    {
                        case "我的全部文件":
                            rbtnAllFiles.IsChecked = true;
                            break;
                        case "全部文件":
                            rbtnAllFiles.IsChecked = true;
                            break;
                        case "文档":
                            rbtnDoc.IsChecked = true;
                            break;
                        case "图片":
                            rbtnImage.IsChecked = true;
                            break;
                        case "音乐":
                            rbtnSound.IsChecked = true;
                            break;
                        case "视频":
                            rbtnVedio.IsChecked = true;
                            break;
                        case "其他":
                            rbtnOther.IsChecked = true;
                            break;
                        case "我分享的文件":
                            rbtnMtShare.IsChecked = true;
                            break;
                        case "我分享给对方的文件":
                            rbtnOtherMtShare.IsChecked = true;
                            break;
                        case "对方分享给我的文件":
                            rbtnOtherMyRecv.IsChecked = true;
                            break;
                        case "我收到的文件":
                            rbtnMyRecv.IsChecked = true;
                            break;
                        case "回收站":
                            rbtnCyc.IsChecked = true;
                            break;
                        default:
                            break;
                    }

                    if (TreeSelectedChanged != null)
                    {
                        TreeSelectedChanged();
                    }
                }));
            }
        }

        /// <summary>
        /// Shared click handler for the category buttons, keyed on each button's ToolTip text. It
        /// acts only when the click leaves the button checked and DataContext is a MainViewModel.
        /// </summary>
        private void rbtnMyShareTo_Click(object sender, RoutedEventArgs e)
        {
            var data = DataContext as MainViewModel;
            var obj = sender as RadRadioButton;
            if (obj != null && obj.ToolTip != null && data != null)
            {
                if (obj.IsChecked == true)
                {
                    // These two captions return here, so clicking them neither changes
                    // CurrentSelectedText nor raises TreeSelectedChanged.
                    if (obj.ToolTip.ToString() == "分享")
                    {
                        return;
                    }
                    else if (obj.ToolTip.ToString() == "个人分享")
                    {
                        return;
                    }
                    else if (obj.ToolTip.ToString() == "全部文件" || obj.ToolTip.ToString() == "我的全部文件")
                    {
                        // Other captions leave stkFilter's visibility unchanged.
                        stkFilter.Visibility = System.Windows.Visibility.Visible;
                    }

                    data.CurrentSelectedText = obj.ToolTip.ToString();

                    if (TreeSelectedChanged != null)
                    {
                        TreeSelectedChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the document, image, music, video, other, shared and received buttons.
        /// </summary>
        private void UnCheckedAll()
        {
            rbtnDoc.IsChecked = false;
            rbtnImage.IsChecked = false;
            rbtnSound.IsChecked = false;
            rbtnVedio.IsChecked = false;
            rbtnOther.IsChecked = false;
            rbtnMtShare.IsChecked = false;
            rbtnMyRecv.IsChecked = false;
        }

        /// <summary>
        /// The Tag holds the mode: null or "filter" means the filter grid is showing, so a click
        /// shows the folder tree and stores "foldertree", and the next click reverses it. The very
        /// first click therefore opens the folder tree.
        /// </summary>
        private void rbtnChangTree_Click(object sender, RoutedEventArgs e)
        {
            if (rbtnChangTree.Tag == null || rbtnChangTree.Tag.ToString() == "filter")
            {
                grdFilter.Visibility = Visibility.Collapsed;
                stkFolderTree.Visibility = Visibility.Visible;

                rbtnChangTree.Tag = "foldertree";
            }
            else
            {
                grdFilter.Visibility = Visibility.Visible;
                stkFolderTree.Visibility = Visibility.Collapsed;

                rbtnChangTree.Tag = "filter";
            }
        }

        /// <summary>
        /// Shows the highlighted icon on hover, and the leave handler restores the normal one. A
        /// new BitmapImage is built from the pack URI on every event, with UriSource set between
        /// BeginInit and EndInit.
        /// </summary>
        private void rbtnChangTree_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            BitmapImage logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = new Uri("/DrariBex.SkyDrive;component/Res/chang_h.png", UriKind.RelativeOrAbsolute);
            logo.EndInit();

            imgChange.Source = logo;
        }

        private void rbtnChangTree_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            BitmapImage logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = new Uri("/DrariBex.SkyDrive;component/Res/chang.png", UriKind.RelativeOrAbsolute);
            logo.EndInit();

            imgChange.Source = logo;
        }

        public event Action<ItemModel> OpenFolderAction;
        /// <summary>
        /// Context-menu open for a tree node. The node's ItemModel comes from the menu item's
        /// DataContext, becomes the tree selection, and is then passed to OpenFolderAction. Nothing
        /// happens if either data context has the wrong type.
        /// </summary>
        private void menuSearch_Click(object sender, RoutedEventArgs e)
        {
            var data = DataContext as MainViewModel;
            var menuitem = sender as MenuItem;
            if (menuitem != null)
            {
                var fold = menuitem.DataContext as ItemModel;
                if (fold != null && data != null)
                {
                    foldertree.SelectedItem = fold;

                    if (OpenFolderAction != null)
                    {
                        OpenFolderAction(fold);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the tree selection directly and, unlike the menu handlers, raises no action event
        /// itself.
        /// </summary>
        public void SetFolderTreeSelectedItem(ItemModel model)
        {
            foldertree.SelectedItem = model;
        }

        public event Action<ItemModel> DeleteFolderAction;
        /// <summary>
        /// Same pattern as the open menu: select the clicked node, then hand it to
        /// DeleteFolderAction.
        /// </summary>
        private void menuDelete_Click(object sender, RoutedEventArgs e)
        {
            var data = DataContext as MainViewModel;
            var menuitem = sender as MenuItem;
            if (menuitem != null)
            {
                var fold = menuitem.DataContext as ItemModel;
                if (fold != null && data != null)
                {
                    foldertree.SelectedItem = fold;
                    if (DeleteFolderAction != null)
                    {
                        DeleteFolderAction(fold);
                    }
                }
            }
        }

        public event Action<ItemModel> CreateFolderAction;
        /// <summary>
        /// Selects the clicked node and hands it to CreateFolderAction as the parent.
        /// </summary>
        private void menuCreateFolder_Click(object sender, RoutedEventArgs e)
        {
            var data = DataContext as MainViewModel;
            var menuitem = sender as MenuItem;
            if (menuitem != null)
            {
                var fold = menuitem.DataContext as ItemModel;
                if (fold != null && data != null)
                {
                    foldertree.SelectedItem = fold;
                    if (CreateFolderAction != null)
                    {
                        CreateFolderAction(fold);
                    }
                }
            }
        }

        public event Action<ItemModel> RenameFolderAction;
        private void menuRename_Click(object sender, RoutedEventArgs e)
        {
            var data = DataContext as MainViewModel;
            var menuitem = sender as MenuItem;
            if (menuitem != null)
            {
                var fold = menuitem.DataContext as ItemModel;
                if (fold != null && data != null)
                {
                    foldertree.SelectedItem = fold;
                    if (RenameFolderAction != null)
                    {
                        RenameFolderAction(fold);
                    }
                }
            }
        }

        /// <summary>
        /// A ClickCount above 1 filters out single clicks. Unlike the menu handlers, this does not
        /// change the tree selection before OpenFolderAction fires.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ClickCount > 1)
            {
                var data = DataContext as MainViewModel;
                var grd = sender as Grid;
                if (grd != null)
                {
                    var fold = grd.DataContext as ItemModel;
                    if (fold != null && data != null)
                    {
                        if (OpenFolderAction != null)
                        {
                            OpenFolderAction(fold);
                        }
                    }
                }
            }
        }
    }
}
