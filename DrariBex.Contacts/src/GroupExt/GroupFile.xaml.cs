/*
 * A WPF user control that lists a group's shared files and lets the user refresh the list, page
 * through it, download, upload and delete files. The code-behind normalises the group id, opens
 * the save, open and confirm dialogs, and hands each action to GroupFileViewModel, which is also
 * its DataContext. The view model fetches pages of 20 records on a thread pool thread through the
 * proxy, wraps each record in a GroupFileItemModel and replaces FileList with a new collection.
 * InitData must run before any fetch, because it sets the group id, the field id, the member type
 * and the bare jid that later calls rely on. Upload and download models report completion or
 * failure through events, and the handlers use the UI dispatcher to update Lists or UploadLists
 * and reload the file list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrariBex.Core.GardaViaGroup.Data;
using DrariBex.Common.Helper;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DrariBex.Contacts.GroupEx;
using DrariBex.Core.GardaVia;
using DrariBex.Common;
using DrariBex.Common.TipWindow;
using Microsoft.Win32;
using System.IO;
using DrariBex.Core;


namespace DrariBex.Contacts.GroupExt
{
    /// <summary>
    /// 群文件
    /// </summary>
    public partial class GroupFile : UserControl
    {
        /// <summary>
        /// Keeps the view model made in the constructor, so that Loaded can restore it after
        /// Unloaded has set DataContext to null.
        /// </summary>
        GroupFileViewModel fileVm;
        /// <summary>
        /// realUserId is passed to the view model, which uses it in every proxy call and to tell
        /// whether the current user uploaded a file.
        /// </summary>
        public GroupFile(string realUserId)
        {
            InitializeComponent();
            GroupFileViewModel vm = new GroupFileViewModel(realUserId);
            fileVm = vm;
            this.DataContext = vm;
        }

        /// <param name="iMemberType">0：访客 ；1、管理员；2、成员</param>
        public void InitData(string groupId, int ifieldId, int iMemberType)
        {
            // Strips the field suffix from the group id. With ifieldId 3, "g123:3" becomes "g123".
            // With ifieldId 3 and "g123:1", the first test fails and the split below keeps "g123".
            if (groupId.Contains(":" + ifieldId))
            {
                groupId = groupId.Replace(":" + ifieldId, "");
            }
            if (groupId.Contains(":"))
            {
                groupId = groupId.Split(':')[0];
            }

            // Nothing is forwarded while DataContext is null, which is the case between Unloaded
            // and the next Loaded.
            GroupFileViewModel vm = this.DataContext as GroupFileViewModel;
            if (vm != null)
            {
                vm.InitData(groupId, ifieldId, iMemberType);
            }
        }

        /// <summary>
        /// Restores the view model if Unloaded cleared it, then reloads the first page every time
        /// the control is loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null)
            {
                this.DataContext = fileVm;
            }
            GroupFileViewModel vm = this.DataContext as GroupFileViewModel;
            if (vm != null)
            {
                vm.InitGroupFile();
            }
        }

        /// <summary>
        /// Setting DataContext to null detaches the bindings while the control is off screen. The
        /// view model itself survives in fileVm.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = null;
        }

        private void searchTxt_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Opens the download-list popup from the control's resources above grdOption. Marking the
        /// event handled stops the click from going any further.
        /// </summary>
        private void bdDownlist_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Popup pop = this.FindResource("downlistPop") as Popup;
            if (pop != null)
            {
                pop.PlacementTarget = grdOption;
                pop.Placement = PlacementMode.Top;
                pop.IsOpen = true;
            }
            e.Handled = true;
        }

        private void bdDownlist_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover colour for the download-list button. MouseLeave sets the resting colour back.
            this.bdDownlist.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF3185E3"));
        }

        private void bdDownlist_MouseLeave(object sender, MouseEventArgs e)
        {
            this.bdDownlist.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF479AFA"));
        }

        /// <summary>
        /// Reloads only the first page, so any extra pages loaded through "more" are dropped.
        /// </summary>
        private void bdRefresh_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GroupFileViewModel vm = this.DataContext as GroupFileViewModel;
            if (vm != null)
            {
                vm.InitGroupFile();
            }
        }

        /// <summary>
        /// Public form of the refresh button for callers outside the control.
        /// </summary>
        public void RefreshFiles()
        {
            GroupFileViewModel vm = this.DataContext as GroupFileViewModel;
            if (vm != null)
            {
                vm.InitGroupFile();
            }
        }

        private void bdRefresh_MouseEnter(object sender, MouseEventArgs e)
        {
            this.bdRefresh.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF3185E3"));
        }

        private void bdRefresh_MouseLeave(object sender, MouseEventArgs e)
        {
            this.bdRefresh.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF479AFA"));
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            // The button sits in a download-list row, so its DataContext is the HttpDownloadModel
            // for that row.
            Button button = sender as Button;
            if (button != null)
            {
                HttpDownloadModel model = button.DataContext as HttpDownloadModel;
                model.OpenFolder();
            }
        }

        /// <summary>
        /// Removes an upload row from UploadLists. The handler calls nothing on the model itself.
        /// </summary>
        private void imgDelUp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ThreeStateButton tBtn = (sender as ThreeStateButton);
            if(tBtn==null)
            {
                return;
            }
            HttpUploadModel model = tBtn.DataContext as HttpUploadModel;
            if (model == null)
            {
                return;
            }
            GroupFileViewModel vm = this.DataContext as GroupFileViewModel;
            if (vm == null)
            {
                return;
            }
            if (vm.UploadLists != null)
            {
                if (vm.UploadLists.Contains(model))
                {
                    vm.UploadLists.Remove(model);
                }
            }
        }

        /// <summary>
        /// Asks where to save a file row and then starts the download through the view model.
        /// </summary>
        private void tbnDown_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ThreeStateButton tBtn = sender as ThreeStateButton;
            if (tBtn == null)
            {
                return;
            }
            GroupFileItemModel model = tBtn.DataContext as GroupFileItemModel;
            if (model == null)
            {
                return;
            }
            GroupFileViewModel vm = this.DataContext as GroupFileViewModel;
            if(vm==null)
            {
                return;
            }
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = model.ResName;
            // The filter is built from the record's suffix, with or without a leading dot. Suffix
            // "pdf" gives "文件类型(*.pdf)|*.pdf". Suffix ".pdf" gives the same filter without a
            // doubled dot. With no suffix, no filter is set.
            if (model.Record != null && !string.IsNullOrWhiteSpace(model.Record.suffix))
            {
                if (model.Record.suffix.Contains("."))
                {
                    sfd.Filter = "文件类型(*" + model.Record.suffix + ")|*" + model.Record.suffix;
                }
                else
                {
                    sfd.Filter = "文件类型(*." + model.Record.suffix + ")|*." + model.Record.suffix;
                }
            }
            if (sfd.ShowDialog() == true)
            {
                vm.DownLoadFile(model, sfd.FileName);
            }
        }

        /// <summary>
        /// Deletes a file row after the user confirms.
        /// </summary>
        private void tbnDel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ThreeStateButton tBtn = sender as ThreeStateButton;
            if (tBtn == null)
            {
                return;
            }
            GroupFileItemModel model = tBtn.DataContext as GroupFileItemModel;
            if (model == null)
            {
                return;
            }
            GroupFileViewModel vm = this.DataContext as GroupFileViewModel;
            if (vm == null)
            {
                return;
            }
            TipAlert tw = new TipAlert(MessageBoxState.Ask, "您确定要删除该文件吗?", System.Windows.Application.Current.MainWindow);
            if (tw.ShowDialog() == true)
            {
                // DeleteFile calls the server on the UI thread, and its bool result is not used
                // here.
                vm.DeleteFile(model);
            }    
        }

        private void bdUpFile_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GroupFileViewModel vm = this.DataContext as GroupFileViewModel;
            if(vm==null)
            {
                return;
            }
            // Only one file can be picked. The count and size limits are checked in UploadFile.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            if (dialog.ShowDialog() == true)
            {
                vm.UploadFile(dialog.FileName);
            }
        }

        private void bdUpFile_MouseEnter(object sender, MouseEventArgs e)
        {
            // On hover, swaps the upload icon and the link colour. MouseLeave builds the resting
            // image and colour again.
            BitmapImage upimgBit = new BitmapImage();
            upimgBit.BeginInit();
            upimgBit.UriSource = new Uri("/DrariBex.Common;component/CustomResources/GroupNotice/ablum_upload_blue.png", UriKind.RelativeOrAbsolute);
            upimgBit.EndInit();
            imgUpfile.Source = upimgBit;
            hypkUpload.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4E9DFA"));
        }

        private void bdUpFile_MouseLeave(object sender, MouseEventArgs e)
        {
            BitmapImage upimgBit = new BitmapImage();
            upimgBit.BeginInit();
            upimgBit.UriSource = new Uri("/DrariBex.Common;component/CustomResources/GroupNotice/ablum_upload_black.png", UriKind.RelativeOrAbsolute);
            upimgBit.EndInit();
            imgUpfile.Source = upimgBit;
            hypkUpload.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff333333"));
        }

        /// <summary>
        /// Calls GetNewGroupFile with its default false, so the next page is appended after the
        /// last item in the list.
        /// </summary>
        private void hypkGetMore_Click(object sender, RoutedEventArgs e)
        {
            GroupFileViewModel vm = this.DataContext as GroupFileViewModel;
            if (vm != null)
            {
                vm.GetNewGroupFile();
            }
        }
    }

    /// <summary>
    /// A bindable row for one file record, with display strings worked out once from the record.
    /// </summary>
    public class GroupFileItemModel : ViewModelBase
    {
        public GroupFileItemModel()
        {
        }

        /// <summary>
        /// record must not be null, since its fields are read straight away. When the current user
        /// is the uploader, the member type becomes 1, the value the member type comments give for
        /// 管理员.
        /// </summary>
        public GroupFileItemModel(GroupFileRecord record,int imembertype,bool isObneza,string realUserId)
        {
            this.iMemberType = imembertype;
            if(realUserId==record.uid)
            {
                iMemberType = 1;
            }
            this.Record = record;
            // Joins name and suffix: "report" and "pdf" give "report.pdf". This full name is also
            // used for the file-type icon and as the default save name.
            this.ResName = record.resName + "." + record.suffix;
            this.Upper = record.name;
            // dateline is in seconds and is turned into milliseconds as a long before formatting,
            // so the product cannot overflow int. For example, 60 gives "60000".
            this.DateLine = DateTimeConverterHelper.GroupNoticeDtFormat(((long)record.dateline * (long)1000).ToString());
            this.Size = WebChartLibrary.Template.HtmlTextHelper.GetFileSize(record.size);
            this.ImgURL = FileTypeUrlHelper.GetFileTypeURL(this.ResName, true);
        }

        private GroupFileRecord record;
        public GroupFileRecord Record
        {
            get
            {
                return record;
            }
            set
            {
                this.record = value;
                this.RaisePropertyChanged("Record");
            }
        }

        private string resName;
        /// <summary>
        /// 文件名（resName+"."+suffix）
        /// </summary>
        public string ResName
        {
            get
            {
                return resName;
            }
            set
            {
                this.resName = value;
                this.RaisePropertyChanged("ResName");
            }
        }

        private string upper;
        /// <summary>
        /// 上传者
        /// </summary>
        public string Upper
        {
            get
            {
                return upper;
            }
            set
            {
                this.upper = value;
                this.RaisePropertyChanged("Upper");
            }
        }

        private string dateline;
        /// <summary>
        /// 上传时间
        /// </summary>
        public string DateLine
        {
            get
            {
                return dateline;
            }
            set
            {
                this.dateline = value;
                this.RaisePropertyChanged("DateLine");
            }
        }

        private string size;
        /// <summary>
        /// 文件大小
        /// </summary>
        public string Size
        {
            get
            {
                return size;
            }
            set
            {
                this.size = value;
                this.RaisePropertyChanged("Size");
            }
        }

        private string imgURL;
        /// <summary>
        /// 文件类型图片
        /// </summary>
        public string ImgURL
        {
            get
            {
                return imgURL;
            }
            set
            {
                this.imgURL = value;
                this.RaisePropertyChanged("ImgURL");
            }
        }

        private int iMemberType;
        /// <summary>
        /// Starts from the member type given to the constructor, or 1 for files the current user
        /// uploaded.
        /// </summary>
        public int MemberType
        {
            get
            {
                return iMemberType;
            }
            set
            {
                this.iMemberType = value;
                this.RaisePropertyChanged("MemberType");
            }
        }
    }

    /// <summary>
    /// Holds the state for one group's file panel: the file list, the download and upload lists,
    /// and the paging flag.
    /// </summary>
    public class GroupFileViewModel : ViewModelBase
    {
        public GroupFileViewModel(string realUserId)
        {
            this.realUserId = realUserId;
        }

        private string realUserId;

        private string groupId;

        /// <summary>
        /// Stays 3 until InitData supplies the real field id.
        /// </summary>
        private int ifieldId = 3;

        private int iMemberType;
        /// <summary>
        /// 0：访客 ；1、管理员；2、成员
        /// </summary>
        public int MemberType
        {
            get
            {
                return iMemberType;
            }
            set
            {
                this.iMemberType = value;
                RaisePropertyChanged("MemberType");
            }
        }

        /// <summary>
        /// Set by InitData to the group's local cache folder.
        /// </summary>
        public string GroupCache_GroupFileDir
        {
            get;
            set;
        }

        /// <summary>
        /// Set to true before each background fetch and back to false when it ends.
        /// </summary>
        private bool isBusy;

        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                this.isBusy = value;
                this.RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Each fetch replaces this with a new collection. DeleteFile is the only place that
        /// changes it in place.
        /// </summary>
        private ObservableCollection<GroupFileItemModel> fileList = new ObservableCollection<GroupFileItemModel>();
        public ObservableCollection<GroupFileItemModel> FileList
        {
            get
            {
                return fileList;
            }
            set
            {
                this.fileList = value;
                this.RaisePropertyChanged("FileList");
            }
        }

        /// <summary>
        /// Download rows. History rows are added once in Init, and new downloads are put at index
        /// 0.
        /// </summary>
        private ObservableCollection<HttpDownloadModel> list = new ObservableCollection<HttpDownloadModel>();
        public ObservableCollection<HttpDownloadModel> Lists
        {
            get
            {
                return list;
            }
            set
            {
                this.list = value;
                this.RaisePropertyChanged("Lists");
            }
        }

        /// <summary>
        /// Upload rows. UploadFile refuses a new upload when five are already in the list.
        /// </summary>
        private ObservableCollection<HttpUploadModel> uploadlist = new ObservableCollection<HttpUploadModel>();

        public ObservableCollection<HttpUploadModel> UploadLists
        {
            get
            {
                return uploadlist;
            }
            set
            {
                this.uploadlist = value;
                this.RaisePropertyChanged("UploadLists");
            }
        }

        /// <summary>
        /// True only when the list holds a positive multiple of 20 items, the page size.
        /// </summary>
        private bool isHaveMore;
        /// <summary>
        /// 是否显示更多
        /// </summary>
        public bool IsHaveMore
        {
            get
            {
                return isHaveMore;
            }
            set
            {
                this.isHaveMore = value;
                this.RaisePropertyChanged("IsHaveMore");
            }
        }

        /// <summary>
        /// 文件下载管理列表显示viewmodel
        /// </summary>
        private WebDownloadViewModel downlistVM = new WebDownloadViewModel();

        /// <summary>
        /// Bare jid of the group, set once in Init. It keys the download history and the new
        /// download models.
        /// </summary>
        private string strGroupBare = "";

        public void InitData(string groupId, int ifieldId, int iMemberType)
        {
            this.groupId = groupId;
            this.ifieldId = ifieldId;
            this.iMemberType = iMemberType;

            // Builds the cache path, for example GroupCacheDir\g123_3\GroupFile, and creates it if
            // it does not exist yet.
            this.GroupCache_GroupFileDir = ApplicationDataCacheDir.GroupCacheDir + "\\" + groupId + "_" + ifieldId.ToString() + "\\GroupFile";

            if (!Directory.Exists(this.GroupCache_GroupFileDir))
            {
                Directory.CreateDirectory(this.GroupCache_GroupFileDir);
            }

            Init(groupId, ifieldId);
        }

        /// <summary>
        /// Because of this flag, a later InitData call does not recompute strGroupBare and does not
        /// add the history rows again.
        /// </summary>
        private bool isInit;
        private void Init(string strGroupId, int ifieldId)
        {
            if (!isInit)
            {
                isInit = true;
                this.strGroupBare = DrariBex.Core.FensaVio.Config.XFMainConfig.GetJid(strGroupId).Bare;
                History.Data.XMLGroupFileHistory xml = null;
                History.GroupFileHistory history = new History.GroupFileHistory(this.strGroupBare, false);
                // Reads the stored download history for this group, passing 100, and turns each
                // record row into a download entry.
                history.GetMsgHistoryRecord(ref xml, 100);
                if (xml != null && xml.record != null)
                {
                    foreach (History.Data.GroupFileDownloadRecordRow record in xml.record)
                    {
                        Lists.Add(new HttpDownloadModel(record));
                    }
                }
            }
        }

        /// <summary>
        /// Loads the first page of 20 files. It returns quietly when the login info is missing, and
        /// otherwise fetches on the thread pool.
        /// </summary>
        public void InitGroupFile()
        {
            if (GardaViaUserManager.GardaViaMnger == null || GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo == null || GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo == null)
            {
                return;
            }

            IsBusy=true;
            ThreadPool.QueueUserWorkItem((e) =>
                {
                    try
                    {
                        GroupFileRecord[] records = null;
                        // Page 1 and size 20 with no anchor ids ask for the newest files.
                        if (new DrariBex.Core.FensaVio.Proxy.FensaVioProxy(DrariBex.Core.FensaVio.Proxy.FensaVioProxy.ZenreRenHttpItem).GetGroupFileList(this.realUserId, groupId, ifieldId, 1, 20, null, null, out records))
                        {
                            if (records != null && records.Length > 0)
                            {
                                List<GroupFileItemModel> list = new List<GroupFileItemModel>();
                                foreach (GroupFileRecord record in records)
                                {
                                    list.Add(new GroupFileItemModel(record, iMemberType, false, realUserId));
                                }
                                FileList = new ObservableCollection<GroupFileItemModel>(list);
                                // The page size sets the paging flag: 20 records give IsHaveMore
                                // true, and 13 give false.
                                if (FileList.Count == 0 || FileList.Count % 20 > 0)
                                {
                                    IsHaveMore = false;
                                }
                                else
                                {
                                    IsHaveMore = true;   
                                }
                            }
                            else
                            {
                                // An empty result clears the list and leaves IsHaveMore as it was.
                                // When the proxy returns false, the list is left untouched as
                                // well.
                                FileList = new ObservableCollection<GroupFileItemModel>();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure is logged and IsBusy is reset, so the panel does not stay
                        // busy.
                        Common.NewLog.Instance.WriteCommon_log("GetNewNotices:", ex);
                        IsBusy = false;
                    }
                    IsBusy = false;
                });
        }

        /// <summary>
        /// //有则获取更多，无则获取最新
        /// </summary>
        public void GetNewGroupFile(bool isUpOrDown=false)
        {
            // Fetches one more page and merges it into the list. With isUpOrDown true, the first
            // item's id is sent as upid and the results go in front. With false, the last item's
            // id is sent as downid and the results go at the end.
            if (GardaViaUserManager.GardaViaMnger == null ||
                GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo == null ||
                GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo == null)
            {
                return;
            }
            IsBusy = true;
            ThreadPool.QueueUserWorkItem((e) =>
            {
                try
                {
                    string upid = null;
                    string downid = null;

                    if (isUpOrDown)
                    {
                        if (fileList != null && fileList.Count > 0)
                        {
                            upid = fileList[0].Record.id;
                        }
                    }
                    else
                    {
                        if (fileList != null && fileList.Count > 0)
                        {
                            downid = fileList[fileList.Count - 1].Record.id;
                        }
                    }

                    GroupFileRecord[] records = null;
                    if (new DrariBex.Core.FensaVio.Proxy.FensaVioProxy(DrariBex.Core.FensaVio.Proxy.FensaVioProxy.ZenreRenHttpItem).GetGroupFileList(this.realUserId, groupId, ifieldId, 1, 20, upid, downid, out records))
                    {
                        if (records != null && records.Length > 0)
                        {
                            List<GroupFileItemModel> list = new List<GroupFileItemModel>();
                            foreach (GroupFileRecord record in records)
                            {
                                list.Add(new GroupFileItemModel(record, iMemberType, false, realUserId));
                            }

                            // Copies the current rows so the merged list can be assigned as a new
                            // collection in one step.
                            List<GroupFileItemModel> listnew = new List<GroupFileItemModel>(fileList);
                            if (isUpOrDown)
                            {
                                listnew.InsertRange(0, list);
                            }
                            else
                            {
                                listnew.InsertRange(listnew.Count, list);
                            }

                            FileList = new ObservableCollection<GroupFileItemModel>(listnew);
                            // The flag is worked out from the merged total. With 20 items already
                            // shown, another 20 give 40 and true, while 7 give 27 and false. When
                            // no records come back, the list and IsHaveMore are left as they were.
                            if (FileList.Count == 0 || FileList.Count % 20 > 0)
                            {
                                IsHaveMore = false;
                            }
                            else
                            {
                                IsHaveMore = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Common.NewLog.Instance.WriteCommon_log("GetNewNotices:", ex);
                    IsBusy = false;
                }
                IsBusy = false;
            });
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="fileItem">文件信息</param>
        /// <param name="strSavePath">下载目录</param>
        public void DownLoadFile(GroupFileItemModel fileItem, string strSavePath)
        {
            // Does nothing when the row has no record. Otherwise it builds the download URL from
            // the record id, adds the entry to the top of Lists and starts the download.
            if (fileItem.Record != null)
            {
                HttpDownloadModel model = new HttpDownloadModel(DrariBex.Core.FensaVio.Config.XFMainConfig.GetZenrerenResDownLoadUrl(fileItem.Record.id, false, true), strSavePath, this.strGroupBare, GroupPageType.File);
                model.DownloadError+=new Action<HttpDownloadModel>(httpmodel_DownloadError);
                Lists.Insert(0, model);
                model.StartDownload1();
            }
        }

        /// <summary>
        /// Runs on the UI dispatcher because it shows an alert and changes a bound collection. The
        /// entry is removed only after the user closes the modal alert.
        /// </summary>
        private void httpmodel_DownloadError(HttpDownloadModel model)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                TipAlert tw = new TipAlert(MessageBoxState.ShowInfo, "网络异常,请重新下载!", System.Windows.Application.Current.MainWindow);
                tw.ShowDialog();
                if (Lists != null)
                {
                    if (Lists.Contains(model))
                    {
                        Lists.Remove(model);
                    }
                }
            }));
        }

        /// <summary>
        /// A path that does not exist is ignored without any message.
        /// </summary>
        public void UploadFile(string localFilePath)
        {
            if (File.Exists(localFilePath))
            {
                // The count limit is checked before the size limit. A sixth upload is refused
                // while five rows are still in UploadLists.
                if (UploadLists.Count >= 5)
                {
                    TipAlert tw = new TipAlert(MessageBoxState.ShowInfo, "最多同时上传5个文件!", System.Windows.Application.Current.MainWindow);
                    tw.ShowDialog();
                    return;
                }

                FileInfo info = new FileInfo(localFilePath);
                // The limit is 209715200 bytes. A file of exactly that size is still accepted.
                if (info.Length > 200*1024*1024)
                {
                    TipAlert tw = new TipAlert(MessageBoxState.ShowInfo, "暂不支持大于200M的文件上传!", System.Windows.Application.Current.MainWindow);
                    tw.ShowDialog();
                    return;
                }

                // Handlers are attached before the upload starts, and the row is added to
                // UploadLists only after StartUpload.
                HttpUploadModel model = new HttpUploadModel(DrariBex.Core.FensaVio.Config.XFMainConfig.uploadOssGroupFile(this.realUserId, this.groupId, this.ifieldId.ToString()), localFilePath);
                model.UploadComplate += new Action<HttpUploadModel>(httpmodel_UploadComplate);
                model.UploadError += new Action<HttpUploadModel>(httpmodel_UploadError);
                model.StartUpload();
                UploadLists.Add(model);
            }
        }

        /// <summary>
        /// After a successful upload, sends a group notice and then, on the UI thread, removes the
        /// row and reloads the first page.
        /// </summary>
        private void httpmodel_UploadComplate(HttpUploadModel model)
        {
            GardaViaGroupNoticeRecord record = new GardaViaGroupNoticeRecord();
            // Field ids 1 and 2 add the suffix to the notice's group id, so "g123" becomes
            // "g123:2". Any other field id sends the plain id.
            if (ifieldId == 1 || ifieldId == 2)
            {
                record.groupId = this.groupId + ":" + ifieldId;
            }
            else
            {
                record.groupId = this.groupId;
            }
            Core.Node.NodeBase node = GardaViaUserManager.GardaViaMnger.GetGroup(DrariBex.Core.FensaVio.Config.XFMainConfig.GetJid(groupId).Bare);
            // When the group node is not found, the notice carries the literal text "null" as the
            // group name.
            record.groupName = node != null ? node.Name : "null";
            record.sysType = "newGroupFile";
            record.msg = "您上传了一个群组文件";
            record.sys = 1;
            record.fromUid = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId;
            // The notice is sent on the thread that raised the event, before the dispatcher step
            // below.
            DrariBex.Core.XMessage.XMessageManager.MessageMnger.SendMsg_SendGroupNotice(record);

            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (UploadLists != null)
                    {
                        // The list is reloaded only if this row was still in UploadLists, so a row
                        // already removed by the user does not cause a reload.
                        if (UploadLists.Contains(model))
                        {
                            UploadLists.Remove(model);
                            this.InitGroupFile();
                        }
                    }
                }));
        }

        /// <summary>
        /// Shows a retry message on the UI thread, removes the failed row and reloads the list if
        /// the row was still present.
        /// </summary>
        private void httpmodel_UploadError(HttpUploadModel model)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                TipAlert tw = new TipAlert(MessageBoxState.ShowInfo, "网络异常,请重新上传!", System.Windows.Application.Current.MainWindow);
                tw.ShowDialog();
                if (UploadLists != null)
                {
                    if (UploadLists.Contains(model))
                    {
                        UploadLists.Remove(model);
                        this.InitGroupFile();
                    }
                }
            }));
        }

        /// <summary>
        /// 删除群文件
        /// </summary>
        public bool DeleteFile(GroupFileItemModel model)
        {
            // Calls the server on the caller's thread. A false reply or an exception returns false
            // and leaves FileList unchanged. The row is removed from FileList only after the
            // server confirms.
            try
            {
                if (!new DrariBex.Core.FensaVio.Proxy.FensaVioProxy(DrariBex.Core.FensaVio.Proxy.FensaVioProxy.ZenreRenHttpItem).RemoveGroupFile(this.realUserId, groupId, ifieldId, model.Record.id))
                {
                    return false;
                }
                if (FileList != null)
                {
                    if (FileList.Contains(model))
                    {
                        FileList.Remove(model);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.NewLog.Instance.WriteCommon_log("", ex);
                return false;
            }
            return true;
        }
    }
}
