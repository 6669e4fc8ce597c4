/*
 * Holds the state of the cloud-drive main screen and carries out its operations against the server
 * through FensaVioProxy. RefreshFiles picks one of six list managers from the selected category,
 * search text and current folder and starts it on a background thread; the managers answer through
 * RefreshList and AddNewItemsToList events, which SetList and AddToList move onto the UI
 * dispatcher into DspVM. Delete, share, cancel-share, transfer and recycle operations capture the
 * selection on the calling thread, call the server on a background thread, then reload the list or
 * the folder tree. Open, rename and create-folder call the server on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DrariBex.Common;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using DrariBex.Core.Helpers;
using DrariBex.Core.XMessage;
using DrariBex.SkyDrive.Core;
using DrariBex.SkyDrive.View;
using FileOrFolderType = DrariBex.SkyDrive.Core.FileOrFolderType;
using ViewType = DrariBex.SkyDrive.Core.ViewType;

namespace DrariBex.SkyDrive.ViewModel
{
    /// <summary>
    /// 云盘主界面的视图模型：当前文件列表、导航、文件夹树、传送列表，
    /// 以及打开、下载、删除、分享、复制剪切粘贴、移动、重命名、新建文件夹等操作
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// 云盘主界面视图模型（唯一）
        /// </summary>
        public static readonly MainViewModel MainVM = new MainViewModel();

        /// <summary>
        /// 主窗口
        /// </summary>
        public Window owner;

        /// <summary>
        /// The constructor is private, so MainVM is the only instance, and each subscription below
        /// is made once for it; the defaults are the details view, sorting by Time, and
        /// SortForward.Down.
        /// </summary>
        private MainViewModel()
        {
            this.OptHeaderVM = new NavigationViewModel();
            this.OptTreeVM = new OptionTreeViewModel();
            this.DspVM = new AllFilesViewModel();
            this.TransList = new TransmissionListViewModel(5);
            this.CCPManager = new CopyCutPasteManager();
            this.ViewType = ViewType.Details;
            this.SortType = SortBy.Time;
            this.SortFor = SortForward.Down;

            // DeleteCMD takes an optional item as its parameter; the other commands act on the
            // list selection.
            this.DownLoadCMD = new RelayCommand(DownLoad);
            this.DeleteCMD = new RelayCommand<ItemModel>(Delete);
            this.ShareCMD = new RelayCommand(Share);
            this.CancelShareCMD = new RelayCommand(CancelShare);
            this.TransferCMD = new RelayCommand(Transfer);
            this.ClearRecycleCMD = new RelayCommand(ClearRecycle);
            this.RestoreRecycleCMD = new RelayCommand(RestoreRecycle);

            //导航到文件夹、粘贴完成后刷新列表
            this.OptHeaderVM.NavigateComplate += folder => RefreshFiles();
            // A paste reloads the visible list whatever folder it pasted into.
            this.CCPManager.PasteComplate += folder => RefreshFiles();

            // All six list managers feed the same list: RefreshList replaces its contents through
            // SetList and AddNewItemsToList appends through AddToList, so whichever manager
            // answers last fills the list.
            MyDocumentManager.Mnger.RefreshList += SetList;
            MyDocumentManager.Mnger.AddNewItemsToList += AddToList;
            MyDocumentSearchManager.Mnger.RefreshList += SetList;
            MyDocumentSearchManager.Mnger.AddNewItemsToList += AddToList;
            MyFilesForTypeManager.Mnger.RefreshList += SetList;
            MyFilesForTypeManager.Mnger.AddNewItemsToList += AddToList;
            MyRecvFileManager.Mnger.RefreshList += SetList;
            MyRecvFileManager.Mnger.AddNewItemsToList += AddToList;
            MyShareFileManager.Mnger.RefreshList += SetList;
            MyShareFileManager.Mnger.AddNewItemsToList += AddToList;
            RecycleManager.Mnger.RefreshList += SetList;
            RecycleManager.Mnger.AddNewItemsToList += AddToList;

            //加载列表、粘贴等操作时显示忙碌
            XMessageManager.MessageMnger.SkyDriveRegister<NotificationMessage>(this, SkyDriveMessageType.SetSkydirveBusy, msg => IsBusy = bool.Parse(msg.Notification));
        }

        #region 属性

        /// <summary>
        /// 导航（当前文件夹、历史、搜索、筛选）
        /// </summary>
        public NavigationViewModel OptHeaderVM { get; private set; }

        /// <summary>
        /// 左侧文件夹树
        /// </summary>
        public OptionTreeViewModel OptTreeVM { get; private set; }

        /// <summary>
        /// 当前显示的文件列表
        /// </summary>
        public AllFilesViewModel DspVM { get; private set; }

        /// <summary>
        /// 传送列表（上传、下载）
        /// </summary>
        public TransmissionListViewModel TransList { get; private set; }

        /// <summary>
        /// 复制、剪切、粘贴
        /// </summary>
        public CopyCutPasteManager CCPManager { get; private set; }

        private string strCurrentSelectedText;
        /// <summary>
        /// 当前选中的分类（全部文件、文档、我分享的文件、回收站…）
        /// </summary>
        public string CurrentSelectedText
        {
            get { return strCurrentSelectedText; }
            set
            {
                // RefreshFiles and Delete compare this text with fixed category names, so it must
                // match them exactly.
                strCurrentSelectedText = value;
                RaisePropertyChanged("CurrentSelectedText");
            }
        }

        private bool isBusy;
        /// <summary>
        /// 是否忙碌（主窗口显示忙碌提示）
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// ViewType, SortType and SortFor raise no change notifications; the window pushes their
        /// changes to the controls itself.
        /// </summary>
        public ViewType ViewType { get; set; }

        public SortBy SortType { get; set; }

        public SortForward SortFor { get; set; }

        /// <summary>
        /// 对方用户Id（我分享给对方的文件、对方分享给我的文件）
        /// </summary>
        public string OtherUserId { get; set; }

        public ICommand DownLoadCMD { get; private set; }

        public ICommand DeleteCMD { get; private set; }

        public ICommand ShareCMD { get; private set; }

        public ICommand CancelShareCMD { get; private set; }

        public ICommand TransferCMD { get; private set; }

        public ICommand ClearRecycleCMD { get; private set; }

        public ICommand RestoreRecycleCMD { get; private set; }

        #endregion

        #region 加载数据

        /// <summary>
        /// 加载文件夹树并显示全部文件
        /// </summary>
        public void InitData()
        {
            // The tree is loaded off the UI thread and applied on the dispatcher; the list is
            // refreshed even when no root came back.
            new Thread(() =>
            {
                FolderTreeManager.Mnger.InitData();
                ItemModel root = FolderTreeManager.Mnger.Root;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (root != null)
                    {
                        this.OptTreeVM.FolderTree = new ObservableCollection<ItemModel>() { root };
                        this.OptHeaderVM.InitData(root);
                        this.OptHeaderVM.AddHistory();
                    }
                    RefreshFiles();
                }));
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 按当前分类、文件夹、搜索词和排序重新获取文件列表
        /// </summary>
        public void RefreshFiles()
        {
            // All inputs are read here on the calling thread, so later changes do not affect this
            // request.
            string text = this.CurrentSelectedText;
            string search = this.OptHeaderVM.SearchText;
            string filter = this.OptHeaderVM.CuttentFilterType;
            ItemModel folder = this.OptHeaderVM.CurrentFolder;
            SortBy sortby = this.SortType;
            SortForward sortfor = this.SortFor;
            string other = this.OtherUserId;
            new Thread(() =>
            {
                // Order matters: the received, shared and recycle categories ignore search text,
                // search text wins over the type categories and the folder, and the folder is used
                // only when neither applies. Example: category "图片" with search "abc" runs the
                // document search.
                if (text == "我收到的文件")
                {
                    // Filter choices are loaded the first time the received list is shown.
                    if (this.OptHeaderVM.Filters.Count == 0)
                    {
                        this.OptHeaderVM.RefreshFilterData();
                    }
                    MyRecvFileManager.Mnger.RefreshMyReceiveFiles(sortby, sortfor, null, filter);
                }
                else if (text == "对方分享给我的文件")
                {
                    MyRecvFileManager.Mnger.RefreshMyReceiveFiles(sortby, sortfor, other, null);
                }
                else if (text == "我分享的文件")
                {
                    MyShareFileManager.Mnger.RefreshMyShareFiles(sortby, sortfor, null);
                }
                else if (text == "我分享给对方的文件")
                {
                    MyShareFileManager.Mnger.RefreshMyShareFiles(sortby, sortfor, other);
                }
                else if (text == "回收站")
                {
                    RecycleManager.Mnger.RefreshRecycleFiles(sortby, sortfor);
                }
                else if (!string.IsNullOrWhiteSpace(search))
                {
                    MyDocumentSearchManager.Mnger.RefreshMyDocumentFiles(search, sortby, sortfor);
                }
                else if (text == "文档")
                {
                    MyFilesForTypeManager.Mnger.RefreshMyFilesForType(sortby, sortfor, "office");
                }
                else if (text == "图片")
                {
                    MyFilesForTypeManager.Mnger.RefreshMyFilesForType(sortby, sortfor, "photo");
                }
                else if (text == "音乐")
                {
                    MyFilesForTypeManager.Mnger.RefreshMyFilesForType(sortby, sortfor, "audio");
                }
                else if (text == "视频")
                {
                    MyFilesForTypeManager.Mnger.RefreshMyFilesForType(sortby, sortfor, "video");
                }
                else if (text == "其他")
                {
                    MyFilesForTypeManager.Mnger.RefreshMyFilesForType(sortby, sortfor, "other");
                }
                else if (folder != null)
                {
                    // A folder with an empty Id, the root, is requested as "document"; if no
                    // branch matches, nothing is requested and the list keeps its contents.
                    MyDocumentManager.Mnger.RefreshMyDocumentFiles(string.IsNullOrEmpty(folder.Id) ? "document" : folder.Id, sortby, sortfor);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// count is not read; items are copied here so enumeration happens on the calling thread,
        /// and null clears the list.
        /// </summary>
        private void SetList(int count, IEnumerable<ItemModel> items)
        {
            List<ItemModel> list = items == null ? new List<ItemModel>() : items.ToList();
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A new collection replaces the old one instead of clearing it.
                this.DspVM.FileOrFolders = new ObservableCollection<ItemModel>(list);
            }));
        }

        private void AddToList(int count, IEnumerable<ItemModel> items)
        {
            // A null batch is ignored; the rest are appended on the dispatcher after any
            // replacement queued earlier, to whichever collection is current then.
            if (items == null)
            {
                return;
            }
            List<ItemModel> list = items.ToList();
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (ItemModel item in list)
                {
                    this.DspVM.FileOrFolders.Add(item);
                }
            }));
        }

        #endregion

        #region 操作

        /// <summary>
        /// 打开文件：取转换后的预览地址，在浏览窗口中显示
        /// </summary>
        public void OpenFile(ItemModel item)
        {
            if (item == null)
            {
                return;
            }
            TransformStatusData data = null;
            // The preview address is fetched on the calling thread, and the outcome is judged only
            // by data and its url.
            new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).GetTransformInfo(item.Id, out data);
            if (data != null && !string.IsNullOrWhiteSpace(data.url))
            {
                FileBrowser.ShowBrowser(data.url, item.Name);
            }
            else
            {
                // Without a url, the server's message is shown if it has one; otherwise a fixed
                // text is shown.
                FileBrowser.ShowBrowserText(data != null && !string.IsNullOrWhiteSpace(data.message) ? data.message : "该文件暂不能预览", item.Name);
            }
        }

        /// <summary>
        /// 下载选中项：选择保存位置后加入传送列表
        /// </summary>
        private void DownLoad()
        {
            // The folder dialog is skipped when nothing is selected.
            if (GetSelectedItems().Count == 0)
            {
                return;
            }
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = "选择保存位置";
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    DownloadFilesWithOutDialog(dialog.SelectedPath);
                }
            }
        }

        /// <summary>
        /// 把选中项下载到指定目录
        /// </summary>
        public void DownloadFilesWithOutDialog(string savePath)
        {
            foreach (ItemModel item in GetSelectedItems())
            {
                // Each selected item becomes its own task; the file flag decides whether the task
                // downloads one file or lists a folder.
                this.TransList.AddDownLoadTask(savePath, item.FileOrFolderType == FileOrFolderType.File, item.Id, item.Name, item.Size);
            }
        }

        /// <summary>
        /// 删除：参数为空时删除选中项。我的文件移入回收站，收到的文件从列表移除，回收站中的文件彻底删除
        /// </summary>
        private void Delete(ItemModel target)
        {
            // A given target, as passed from the folder tree menu, is deleted alone and the list
            // selection is ignored.
            List<ItemModel> items = target != null ? new List<ItemModel>() { target } : GetSelectedItems();
            if (items.Count == 0)
            {
                return;
            }
            // Falls back to the application's main window when owner was not set.
            if (MessageBox.Show(owner ?? Application.Current.MainWindow, "确定要删除选中的文件(夹)吗?", "删除", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }
            // Ids and the category are captured before the thread starts, so the worker does not
            // read UI state.
            List<string> fileIds = IdsOf(items, FileOrFolderType.File);
            List<string> folderIds = IdsOf(items, FileOrFolderType.Folder);
            string text = this.CurrentSelectedText;
            new Thread(() =>
            {
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                HttpResult result = null;
                if (text == "我收到的文件" || text == "对方分享给我的文件")
                {
                    // Received items go through RemoveMyRecvFiles along with the logged-in user's
                    // id.
                    proxy.RemoveMyRecvFiles(fileIds, folderIds, GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.userId, out result);
                }
                else if (text == "回收站")
                {
                    // In the recycle bin, files and folders are sent together as one list.
                    proxy.RemoveFiles(fileIds.Concat(folderIds).ToList(), out result);
                }
                else
                {
                    if (fileIds.Count != 0)
                    {
                        proxy.RemoveFilesToRecycle(fileIds, out result);
                    }
                    // Folders are removed from the tree only when the server call reports success,
                    // and the removal runs on the dispatcher.
                    if (folderIds.Count != 0 && proxy.RemoveFolder(folderIds))
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            foreach (string id in folderIds)
                            {
                                RemoveFromTree(this.OptTreeVM.FolderTree.FirstOrDefault(), id);
                            }
                        }));
                    }
                }
                // The list is reloaded whatever the outcome of the calls.
                RefreshFiles();
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 分享选中项：校内分享给选中的人员，或在窗口中生成公开/私密链接
        /// </summary>
        private void Share()
        {
            List<ItemModel> items = GetSelectedItems();
            if (items.Count == 0)
            {
                return;
            }
            ShareForwardWindow win = new ShareForwardWindow();
            win.Owner = owner;
            // Ids and names are passed as parallel arrays in selection order.
            win.InitData(items.Select(item => item.Id).ToArray(), items.Select(item => item.Name).ToArray());
            win.ShowDialog();
            // Cancelling, or closing with no ShareMemo, shares nothing; an empty memo still
            // shares.
            if (win.DialogResult != true || win.ShareMemo == null)
            {
                return;
            }
            SelectedAndSearchViewModel svm = win.usercontrollist.DataContext as SelectedAndSearchViewModel;
            List<string> userIds = svm == null ? null : svm.GetSelectedUserIds();
            // Only the users picked in the window's user list receive the share; with none picked,
            // nothing is sent.
            if (userIds == null || userIds.Count == 0)
            {
                return;
            }
            List<string> fileIds = IdsOf(items, FileOrFolderType.File);
            List<string> folderIds = IdsOf(items, FileOrFolderType.Folder);
            // Every recipient is sent with type "user".
            SharedUserRecord[] users = userIds.Select(id => new SharedUserRecord() { id = id, type = "user" }).ToArray();
            string memo = win.ShareMemo;
            new Thread(() =>
            {
                HttpResult result = null;
                // The result is not read, and the list is not reloaded.
                new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).SharedFilesTo(fileIds, folderIds, users, memo, out result);
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 取消分享选中项
        /// </summary>
        private void CancelShare()
        {
            List<ItemModel> items = GetSelectedItems();
            if (items.Count == 0)
            {
                return;
            }
            List<string> fileIds = IdsOf(items, FileOrFolderType.File);
            List<string> folderIds = IdsOf(items, FileOrFolderType.Folder);
            new Thread(() =>
            {
                new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).CancelSharedFiles(fileIds, folderIds, false);
                // Reloaded after the call, whatever it returned.
                RefreshFiles();
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 把选中的收到的文件(夹)转入我的网盘根目录
        /// </summary>
        private void Transfer()
        {
            List<ItemModel> items = GetSelectedItems();
            if (items.Count == 0)
            {
                return;
            }
            List<string> fileIds = IdsOf(items, FileOrFolderType.File);
            List<string> folderIds = IdsOf(items, FileOrFolderType.Folder);
            new Thread(() =>
            {
                HttpResult result = null;
                HttpShareResultRecord data = null;
                // Items go to the root, named "document" as elsewhere in this class; the tree is
                // reloaded only if folders were included and the call succeeded.
                if (new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).TransferToSkyDirve(fileIds, folderIds, "document", out result, out data) && folderIds.Count != 0)
                {
                    FolderTreeManager.Mnger.RefreshRoot();
                }
                RefreshFiles();
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 清空回收站
        /// </summary>
        private void ClearRecycle()
        {
            // Asks for confirmation first; the whole bin is cleared regardless of the selection.
            if (MessageBox.Show(owner ?? Application.Current.MainWindow, "确定要清空回收站吗?", "清空回收站", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }
            new Thread(() =>
            {
                new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).ClearRecycle();
                RefreshFiles();
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 从回收站恢复选中的文件(夹)
        /// </summary>
        private void RestoreRecycle()
        {
            List<ItemModel> items = GetSelectedItems();
            if (items.Count == 0)
            {
                return;
            }
            // Files and folders are restored in one call; the tree is reloaded only when a folder
            // was restored and the call succeeded.
            List<string> ids = items.Select(item => item.Id).ToList();
            bool hasFolder = items.Any(item => item.FileOrFolderType == FileOrFolderType.Folder);
            new Thread(() =>
            {
                if (new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).RestoreRecycle(ids) && hasFolder)
                {
                    FolderTreeManager.Mnger.RefreshRoot();
                }
                RefreshFiles();
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 复制选中项
        /// </summary>
        public void CopyFrom()
        {
            // Copying needs no source folder, unlike cutting.
            this.CCPManager.CopyFrom(GetSelectedItems());
        }

        /// <summary>
        /// 剪切选中项
        /// </summary>
        public void CutFrom()
        {
            // The current folder is passed as the source of the cut items.
            this.CCPManager.CutFrom(this.OptHeaderVM.CurrentFolder, GetSelectedItems());
        }

        /// <summary>
        /// 粘贴到指定文件夹，为空时粘贴到当前文件夹
        /// </summary>
        public void PasteTo(ItemModel folder = null)
        {
            if (folder == null)
            {
                // Without an argument, the folder on screen is the target; with none open, nothing
                // happens.
                folder = this.OptHeaderVM.CurrentFolder;
            }
            if (folder == null)
            {
                return;
            }
            List<ItemModel> targetItems;
            // This is a reference comparison: pasting into the folder on screen checks against the
            // listed items, and any other folder against its tree children, or none if it has no
            // children.
            if (folder == this.OptHeaderVM.CurrentFolder)
            {
                targetItems = this.DspVM.FileOrFolders.ToList();
            }
            else
            {
                targetItems = folder.Children == null ? new List<ItemModel>() : folder.Children.ToList();
            }
            bool isOutToInside;
            this.CCPManager.PasteTo(folder, targetItems, out isOutToInside);
        }

        /// <summary>
        /// 移动选中项到另一个文件夹
        /// </summary>
        public void MoveTo()
        {
            SendToControl ctrl = new SendToControl();
            // The popup is shown modally over owner.
            ctrl.Init(this);
            NormalPopup pop = new NormalPopup();
            pop.Owner = owner;
            pop.SizeToContent = SizeToContent.WidthAndHeight;
            pop.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            pop.AddContent(ctrl);
            pop.ShowDialog();
        }

        /// <summary>
        /// 重命名：参数为空时重命名唯一的选中项
        /// </summary>
        public void ReName(ItemModel item = null)
        {
            if (item == null)
            {
                List<ItemModel> items = GetSelectedItems();
                // Without an argument, renaming needs exactly one selected item; zero or several
                // do nothing.
                if (items.Count != 1)
                {
                    return;
                }
                item = items[0];
            }
            string name = Microsoft.VisualBasic.Interaction.InputBox("请输入新名称", "重命名", item.Name);
            // Cancelling the input box yields an empty string, which is caught here along with an
            // unchanged name.
            if (string.IsNullOrWhiteSpace(name) || name == item.Name)
            {
                return;
            }
            FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
            HttpResult result = null;
            // Folders and files are renamed by different server calls, and both run on the calling
            // thread.
            bool ok = item.FileOrFolderType == FileOrFolderType.Folder ? proxy.ReNameFolder(item.Id, name, out result) : proxy.ReNameFile(item.Id, name, out result);
            if (ok)
            {
                item.Name = name;
                // The matching tree node is renamed too, so the folder tree shows the new name
                // without a reload.
                ItemModel node = this.OptHeaderVM.GetModelFromTree(item.Id, this.OptTreeVM.FolderTree.FirstOrDefault());
                if (node != null)
                {
                    node.Name = name;
                }
            }
        }

        /// <summary>
        /// 在指定文件夹下新建文件夹
        /// </summary>
        public void CreateFolder(ItemModel parent)
        {
            if (parent == null)
            {
                return;
            }
            string name = Microsoft.VisualBasic.Interaction.InputBox("请输入文件夹名称", "新建文件夹", "新建文件夹");
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }
            string strFolderId = null;
            HttpResult result = null;
            // A parent with an empty Id is the root and is sent as "document"; a failed call adds
            // nothing.
            if (!new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).CreateFolder(name, string.IsNullOrEmpty(parent.Id) ? "document" : parent.Id, out strFolderId, out result))
            {
                return;
            }
            if (parent.Children == null)
            {
                parent.Children = new ObservableCollection<ItemModel>();
            }
            // The new folder is added locally with the id the server returned, instead of
            // reloading the tree.
            parent.Children.Add(ItemModelFactory.GetFolderModel(strFolderId, name, null));
            // The list is reloaded only when the new folder belongs to the folder on screen.
            if (parent == this.OptHeaderVM.CurrentFolder)
            {
                RefreshFiles();
            }
        }

        #endregion

        /// <summary>
        /// 当前列表中选中的文件夹和文件
        /// </summary>
        private List<ItemModel> GetSelectedItems()
        {
            List<ItemModel> items = new List<ItemModel>();
            // Selected folders come first, then files; ViewType decides which view's selection is
            // read.
            List<ItemModel> folders = this.DspVM.GetSelectedFolders(this.ViewType);
            if (folders != null)
            {
                items.AddRange(folders);
            }
            List<ItemModel> files = this.DspVM.GetSelectedFiles(this.ViewType);
            if (files != null)
            {
                items.AddRange(files);
            }
            return items;
        }

        /// <summary>
        /// 其中文件（或文件夹）的Id
        /// </summary>
        private static List<string> IdsOf(List<ItemModel> items, FileOrFolderType type)
        {
            // Keeps the ids of items of the given type, in list order.
            return items.Where(item => item.FileOrFolderType == type).Select(item => item.Id).ToList();
        }

        /// <summary>
        /// 从文件夹树中移除指定的文件夹
        /// </summary>
        private static void RemoveFromTree(ItemModel node, string id)
        {
            if (node == null || node.Children == null)
            {
                return;
            }
            // Only the first matching child at each level is removed, and a level with a match is
            // not searched further down; the node passed in is never removed itself.
            ItemModel hit = node.Children.FirstOrDefault(child => child.Id == id);
            if (hit != null)
            {
                node.Children.Remove(hit);
                return;
            }
            foreach (ItemModel child in node.Children)
            {
                RemoveFromTree(child, id);
            }
        }
    }
}
