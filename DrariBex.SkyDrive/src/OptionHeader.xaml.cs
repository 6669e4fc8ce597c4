/*
 * Header toolbar above the file list: it relays search requests, opens the selected item, creates
 * folders, picks local files or a folder to upload into the current folder, and shows or hides its
 * buttons based on MainViewModel.CurrentSelectedText. Each action reads the MainViewModel from
 * DataContext and does nothing when that is not a MainViewModel. Opening a folder is not done
 * here: the matching child of the current folder is raised through OpenFolderClick for the host to
 * navigate, while files go to MainViewModel.OpenFile. SetDisplayButton collapses all of its
 * buttons before revealing a set per title, so it can run again after each title change without
 * leaving stale buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows;
using Telerik.Windows.Controls;
using DrariBex.SkyDrive.Core;
using DrariBex.SkyDrive.ViewModel;
namespace DrariBex.SkyDrive
{
    public partial class OptionHeader : UserControl
    {
        public OptionHeader()
        {
            this.InitializeComponent();
            // Hooks the search control so its event reaches this control's own BeginSearch
            // subscribers.
            this.searchctrl.BeginSearch += new Action<string>(searchctrl_BeginSearch);
        }


        public event Action BeginSearch;
        /// <summary>
        /// Relays the search control's event without its string argument, so subscribers do not
        /// receive the typed text from here.
        /// </summary>
        private void searchctrl_BeginSearch(string obj)
        {
            if (BeginSearch != null)
                BeginSearch();
        }

        /// <summary>
        /// Ties visibility to enablement, so a disabled button disappears instead of showing greyed
        /// out; the sender is assumed to be a FrameworkElement.
        /// </summary>
        private void BtnUpload_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement btnobj = sender as FrameworkElement;
            if ((bool)btnobj.IsEnabled)
            {
                btnobj.Visibility = Visibility.Visible;
            }
            else
            {
                btnobj.Visibility = Visibility.Collapsed;
            }
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            Open();
        }

        /// <summary>
        /// 在当前文件夹下新建文件夹
        /// </summary>
        private void btnCreteNew_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel mainVM = this.DataContext as MainViewModel;
            if (null != mainVM)
                mainVM.CreateFolder(mainVM.OptHeaderVM.CurrentFolder);
        }
        /// <summary>
        /// Raised with the matching ItemModel taken from CurrentFolder.Children rather than the
        /// selection object, so the host gets the instance held in the folder tree.
        /// </summary>
        public event Action<object> OpenFolderClick;
        private void Open()
        {
            MainViewModel mainVM = this.DataContext as MainViewModel;
            if (null == mainVM)
                return;
            // Folders are gathered before files and only the first entry is used, so a selected
            // folder wins over files: selecting folder A and file b.txt opens A.
            List<ItemModel> itemselects = mainVM.DspVM.GetSelectedFolders(mainVM.ViewType);
            // GetSelectedFolders can return null here; an empty list is substituted so the
            // AddRange below still works.
            if (null == itemselects)
                itemselects = new List<ItemModel>();
            itemselects.AddRange(mainVM.DspVM.GetSelectedFiles(mainVM.ViewType));

            ItemModel selectitem = itemselects.Count > 0 ? itemselects[0] : null;
            if (mainVM != null && selectitem != null)
            {
                // In the all-files views (title null, empty or one of the two all-files titles) a
                // folder can be navigated into; in every other view the item goes to OpenFile even
                // when it is a folder.
                if (mainVM.CurrentSelectedText == "全部文件" || mainVM.CurrentSelectedText == "我的全部文件" || mainVM.CurrentSelectedText == null || mainVM.CurrentSelectedText == "")
                {
                    if (selectitem.FileOrFolderType == FileOrFolderType.Folder)
                    {
                        if (mainVM.OptHeaderVM.CurrentFolder != null && mainVM.OptHeaderVM.CurrentFolder.Children != null)
                        {
                            // Matches by Id against the current folder's children; if nothing
                            // matches or OpenFolderClick has no handler, the click does nothing.
                            var items = from item in mainVM.OptHeaderVM.CurrentFolder.Children
                                        where item.Id == selectitem.Id
                                        select item;
                            if (null != items && items.Count() != 0 && OpenFolderClick != null)
                                OpenFolderClick(items.ElementAt(0));
                        }
                    }
                    else
                    {
                        mainVM.OpenFile(selectitem);
                    }
                }
                else
                {
                    mainVM.OpenFile(selectitem);
                }
            }

        }

        /// <summary>
        /// 选择文件或文件夹，上传到当前文件夹
        /// </summary>
        private void rmenuUpload_ItemClick(object sender, RadRoutedEventArgs e)
        {
            // Closes the drop-down menu before any dialog opens.
            this.rmenuUpload.IsOpen = false;
            MainViewModel mainVM = this.DataContext as MainViewModel;
            RadMenuItem radMenu = e.OriginalSource as RadMenuItem;
            if (null == mainVM || null == radMenu || null == mainVM.OptHeaderVM.CurrentFolder)
                return;
            List<string> files = new List<string>();
            // The two menu items are told apart only by header text; any header other than the
            // upload-files one opens the folder browser.
            if (radMenu.Header.ToString() == "上传文件")
            {
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.Multiselect = true;
                if (dialog.ShowDialog() == true)
                    files.AddRange(dialog.FileNames);
            }
            else
            {
                // The WinForms folder dialog is IDisposable, hence the using block.
                using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        files.Add(dialog.SelectedPath);
                }
            }
            ItemModel parentfolder = mainVM.OptHeaderVM.CurrentFolder;
            // A null or empty folder Id is sent as "document"; files holds either the chosen file
            // paths or a single folder path.
            mainVM.TransList.AddUpLoadTask(string.IsNullOrEmpty(parentfolder.Id) ? "document" : parentfolder.Id, parentfolder.Name, null, files, null);
        }
        /// <summary>
        /// 设置打开操作按钮的启用、禁用
        /// </summary>
        public void SetOpenButtonEnable(bool isEnable)
        {
            // Only the enabled state changes here; visibility is handled separately in
            // SetDisplayButton.
            this.btnOpen.IsEnabled = isEnable;
        }
        /// <summary>
        /// 设置按钮显示、隐藏
        /// </summary>
        public void SetDisplayButton()
        {
            MainViewModel mainVM = this.DataContext as MainViewModel;
            if (null != mainVM)
            {
                //标题切换时先隐藏按钮，根据具体情况安需要显示按钮
                this.BtnUpload.Visibility = Visibility.Collapsed;
                this.btnDown.Visibility = Visibility.Collapsed;
                this.btnCreteNew.Visibility = Visibility.Collapsed;
                this.btnShare.Visibility = Visibility.Collapsed;
                this.btnTransFor.Visibility = Visibility.Collapsed;
                this.btnOpen.Visibility = Visibility.Collapsed;
                this.btnDelete.Visibility = Visibility.Collapsed;
                this.btnClearRecycle.Visibility = Visibility.Collapsed;
                this.btnRestoreRecycle.Visibility = Visibility.Collapsed;

                // A null title or either all-files title gets the full set, including upload and
                // new folder.
                if (mainVM.CurrentSelectedText == null || mainVM.CurrentSelectedText == "全部文件" || mainVM.CurrentSelectedText == "我的全部文件")
                {
                    this.BtnUpload.Visibility = Visibility.Visible;
                    this.btnDown.Visibility = Visibility.Visible;
                    this.btnCreteNew.Visibility = Visibility.Visible;
                    this.btnShare.Visibility = Visibility.Visible;
                    this.btnOpen.Visibility = Visibility.Visible;
                    this.btnDelete.Visibility = Visibility.Visible;
                }

                else if (mainVM.CurrentSelectedText == "文档" || mainVM.CurrentSelectedText == "音乐" || mainVM.CurrentSelectedText == "图片" || mainVM.CurrentSelectedText == "视频" || mainVM.CurrentSelectedText == "其他")
                {
                    // Category views show download, share, open and delete, but not upload or new
                    // folder.
                    this.btnDown.Visibility = Visibility.Visible;
                    this.btnShare.Visibility = Visibility.Visible;
                    this.btnOpen.Visibility = Visibility.Visible;
                    this.btnDelete.Visibility = Visibility.Visible;
                }
                else if (mainVM.CurrentSelectedText == "我收到的文件" || mainVM.CurrentSelectedText == "对方分享给我的文件")
                {
                    // Received-file views get the same four buttons plus btnTransFor.
                    this.btnDown.Visibility = Visibility.Visible;
                    this.btnShare.Visibility = Visibility.Visible;
                    this.btnOpen.Visibility = Visibility.Visible;
                    this.btnDelete.Visibility = Visibility.Visible;
                    this.btnTransFor.Visibility = Visibility.Visible;
                }
                else if (mainVM.CurrentSelectedText == "我分享的文件" || mainVM.CurrentSelectedText == "我分享给对方的文件")
                {
                    // Views of files the user shared show the same four buttons as the category
                    // views.
                    this.btnDown.Visibility = Visibility.Visible;
                    this.btnShare.Visibility = Visibility.Visible;
                    this.btnOpen.Visibility = Visibility.Visible;
                    this.btnDelete.Visibility = Visibility.Visible;
                }
                else if (mainVM.CurrentSelectedText == "回收站")
                {
                    // The recycle bin shows only delete, clear and restore; a title matching none
                    // of these branches leaves every button collapsed.
                    this.btnDelete.Visibility = Visibility.Visible;
                    this.btnClearRecycle.Visibility = Visibility.Visible;
                    this.btnRestoreRecycle.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Replaces the text of the txtshare element with the given string.
        /// </summary>
        public void SetShareText(string text)
        {
            this.txtshare.Text = text;
        }

        public void ClearSelectedFilter()
        {
            // Delegates to the filter control so its selection can be reset from outside.
            this.filterctrl.ClearSelectedFilter();
        }


        public void SetFilterCtrlVisible(bool isVisible)
        {
            // Collapsed rather than Hidden, so a hidden filter control takes no layout space.
            if (isVisible)
                this.filterctrl.Visibility = System.Windows.Visibility.Visible;
            else
                this.filterctrl.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void SetSearchCtrlVisible(bool isVisible)
        {
            // Same Visible/Collapsed switch as the filter control, applied to the search control.
            if (isVisible)
                this.searchctrl.Visibility = System.Windows.Visibility.Visible;
            else
                this.searchctrl.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
