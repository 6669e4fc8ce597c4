/*
 * Shows a group's stored chat history in an embedded web chart view, lets the user filter it by
 * day or by search text, and handles clicks on images, voice clips, files and links inside that
 * view. InitData must run before the window loads, because Window_Loaded and every handler read
 * vm. Window_Loaded creates the browser, but chartHelper and the rendering of CurrentMsgData are
 * set up only when the page's document completes. From then on, each message added to
 * vm.CurrentMsgData is rendered one at a time, with time markers tracked in vm.CurrentTime, which
 * is reset to the 1970-01-01 sentinel after every clear. Clicks in the page come back as strings
 * through jsObject_JsNotify, and transfer events from vm.GroupVM.ChartVM update the page through
 * the UI dispatcher.
 */
using Awesomium.Core;
using Awesomium.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Web.Script.Serialization;
using System.Diagnostics;
using System.IO;
using System.Threading;
using WebChartLibrary;
using WebChartLibrary.Template;
using DrariBex.Common.TipWindow;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core;
using DrariBex.Core.Helpers;
using DrariBex.Core.GardaVia;
using DrariBex.Core.XMessage;
using System.Windows.Interop;
using System.Diagnostics.Eventing.Reader;

namespace DrariBex.Contacts
{
    /// <summary>
    /// GardaViaGroupHistoryView.xaml 的交互逻辑
    /// </summary>
    public partial class GardaViaGroupHistoryView : Window
    {
        /// <summary>
        /// Only builds the XAML tree; vm stays null until InitData is called.
        /// </summary>
        public GardaViaGroupHistoryView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copy, save and forward entries of the image context menu; their Icon is swapped between
        /// the two images declared below by the MouseEnter and MouseLeave handlers.
        /// </summary>
        private MenuItem itemCopy;
        private MenuItem itemSave;
        private MenuItem itemForward;
        /// <summary>
        /// Icons for the menu entries: suffix 1 is the normal icon set in CreateContextMenu, suffix
        /// 2 the one shown while the mouse is over the entry.
        /// </summary>
        private System.Windows.Controls.Image imageCopy1;
        private System.Windows.Controls.Image imageCopy2;
        private System.Windows.Controls.Image imageSave1;
        private System.Windows.Controls.Image imageSave2;
        private System.Windows.Controls.Image imageForward1;
        private System.Windows.Controls.Image imageForward2;

        /// <summary>
        /// Menu opened over an image in the chart; jsObject_JsNotify sets its Tag to the
        /// right-clicked GardaViaMessageItemViewModel, and all three click handlers read the
        /// message from that Tag. CreateContextMenu replaces this initial instance with a new one.
        /// </summary>
        private ContextMenu Image_ContextMenu = new ContextMenu();
        /// <summary>
        /// Builds the three-entry menu from pack resources and is called from Window_Loaded. Each
        /// BitmapImage sets UriSource between BeginInit and EndInit, which is how BitmapImage
        /// applies the source before loading; every icon is fixed at 12 by 12.
        /// </summary>
        private void CreateContextMenu()
        {
            Image_ContextMenu = new ContextMenu();

            itemCopy = new MenuItem();
            itemCopy.Header = "复制";
            BitmapImage bitmip = new BitmapImage();
            bitmip.BeginInit();
            bitmip.UriSource = new Uri("pack://application:,,,/DrariBex.Common;component/CustomResources/ChartView/右键复制 (1).png", UriKind.RelativeOrAbsolute);
            bitmip.EndInit();

            imageCopy1 = new System.Windows.Controls.Image();
            imageCopy1.Source = bitmip;
            imageCopy1.Height = 12;
            imageCopy1.Width = 12;

            BitmapImage bitmip2 = new BitmapImage();
            bitmip2.BeginInit();
            bitmip2.UriSource = new Uri("pack://application:,,,/DrariBex.Common;component/CustomResources/ChartView/右键复制 (2).png", UriKind.RelativeOrAbsolute);
            bitmip2.EndInit();

            imageCopy2 = new System.Windows.Controls.Image();
            imageCopy2.Source = bitmip2;
            imageCopy2.Height = 12;
            imageCopy2.Width = 12;

            itemCopy.Icon = imageCopy1;
            Image_ContextMenu.Items.Add(itemCopy);
            itemCopy.Click += new RoutedEventHandler(itemCopy_Click);
            itemCopy.MouseEnter += new MouseEventHandler(itemCopy_MouseEnter);
            itemCopy.MouseLeave += new MouseEventHandler(itemCopy_MouseLeave);


            itemSave = new MenuItem();
            itemSave.Header = "保存";
            BitmapImage bitmip3 = new BitmapImage();
            bitmip3.BeginInit();
            bitmip3.UriSource = new Uri("pack://application:,,,/DrariBex.Common;component/CustomResources/ChartView/右键保存 (1).png", UriKind.RelativeOrAbsolute);
            bitmip3.EndInit();

            imageSave1 = new System.Windows.Controls.Image();
            imageSave1.Source = bitmip3;
            imageSave1.Height = 12;
            imageSave1.Width = 12;

            BitmapImage bitmip4 = new BitmapImage();
            bitmip4.BeginInit();
            bitmip4.UriSource = new Uri("pack://application:,,,/DrariBex.Common;component/CustomResources/ChartView/右键保存 (2).png", UriKind.RelativeOrAbsolute);
            bitmip4.EndInit();

            imageSave2 = new System.Windows.Controls.Image();
            imageSave2.Source = bitmip4;
            imageSave2.Height = 12;
            imageSave2.Width = 12;

            itemSave.Icon = imageSave1;
            Image_ContextMenu.Items.Add(itemSave);
            itemSave.Click += new RoutedEventHandler(itemSave_Click);
            itemSave.MouseEnter += new MouseEventHandler(itemSave_MouseEnter);
            itemSave.MouseLeave += new MouseEventHandler(itemSave_MouseLeave);

            itemForward = new MenuItem();
            itemForward.Header = "转发";
            BitmapImage bitmip5 = new BitmapImage();
            bitmip5.BeginInit();
            bitmip5.UriSource = new Uri("pack://application:,,,/WebChartLibrary;component/Images/右键转发_03.png", UriKind.RelativeOrAbsolute);
            bitmip5.EndInit();

            imageForward1 = new System.Windows.Controls.Image();
            imageForward1.Source = bitmip5;
            imageForward1.Height = 12;
            imageForward1.Width = 12;

            BitmapImage bitmip6 = new BitmapImage();
            bitmip6.BeginInit();
            bitmip6.UriSource = new Uri("pack://application:,,,/WebChartLibrary;component/Images/右键转发_05.png", UriKind.RelativeOrAbsolute);
            bitmip6.EndInit();

            imageForward2 = new System.Windows.Controls.Image();
            imageForward2.Source = bitmip6;
            imageForward2.Height = 12;
            imageForward2.Width = 12;

            itemForward.Icon = imageForward1;
            itemForward.Click += new RoutedEventHandler(itemForward_Click);
            itemForward.MouseEnter += new MouseEventHandler(itemForward_MouseEnter);
            itemForward.MouseLeave += new MouseEventHandler(itemForward_MouseLeave);
            Image_ContextMenu.Items.Add(itemForward);
        }

        /// <summary>
        /// Puts the right-clicked image on the Windows Forms clipboard. The file comes from the
        /// group's image cache folder for the message's DateTime, or from Images\loading.png under
        /// the startup folder when the message has no Source. There is no catch, so a missing file
        /// or a Source with no '?' lets the exception leave the handler after the finally block
        /// runs.
        /// </summary>
        private void itemCopy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Image_ContextMenu.Tag != null)
                {
                    var tag = Image_ContextMenu.Tag as GardaViaMessageItemViewModel;
                    if (tag != null)
                    {
                        string imgStoreDir = ApplicationDataCacheDir.GetGardaViaImageStoreDir(vm.GroupBare, tag.DateTime, null);
                        string path = "";
                        if (tag.Source == null)
                        {
                            path = System.Windows.Forms.Application.StartupPath + "\\Images\\loading.png";
                        }
                        else
                        {
                            // The cache file name is the last path segment of Source cut before
                            // the query: for a/b/pic.png?t=1, first is 4 (just after the last
                            // '/'), end is 11 and name is pic.png.
                            int first = tag.Source.LastIndexOf('/') + 1;
                            int end = tag.Source.LastIndexOf('?');
                            string name = tag.Source.Substring(first, end - first);
                            path = imgStoreDir + "\\" + name;
                        }

                        // Image.FromFile keeps the file locked until Dispose, which releases it
                        // right after SetImage.
                        System.Drawing.Image image = System.Drawing.Image.FromFile(path);
                        System.Windows.Forms.Clipboard.SetImage(image);
                        image.Dispose();
                    }
                }
            }
            finally
            {
                itemCopy.Tag = null;
            }
        }
        /// <summary>
        /// Shows the hover icon; MouseLeave restores the normal one. The save and forward entries
        /// use the same pair of handlers.
        /// </summary>
        private void itemCopy_MouseEnter(object sender, MouseEventArgs e)
        {
            this.itemCopy.Icon = this.imageCopy2;
        }
        private void itemCopy_MouseLeave(object sender, MouseEventArgs e)
        {
            this.itemCopy.Icon = this.imageCopy1;
        }
        /// <summary>
        /// Copies the cached image of the right-clicked message to a .png path the user picks. The
        /// source path is resolved as in itemCopy_Click, and the suggested name is the current
        /// DateTime.Now.Ticks value, so each save proposes a new name. File.Copy overwrites an
        /// existing target; nothing is written when the dialog is cancelled or the cached file does
        /// not exist.
        /// </summary>
        private void itemSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Image_ContextMenu.Tag != null)
                {
                    var tag = Image_ContextMenu.Tag as GardaViaMessageItemViewModel;
                    if (tag != null)
                    {
                        string imgStoreDir = ApplicationDataCacheDir.GetGardaViaImageStoreDir(vm.GroupBare, tag.DateTime, null);
                        string path = "";
                        if (tag.Source == null)
                        {
                            path = System.Windows.Forms.Application.StartupPath + "\\Images\\loading.png";
                        }
                        else
                        {
                            int first = tag.Source.LastIndexOf('/') + 1;
                            int end = tag.Source.LastIndexOf('?');
                            string name = tag.Source.Substring(first, end - first);
                            path = imgStoreDir + "\\" + name;
                        }

                        Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                        sfd.Title = "保存";
                        sfd.Filter = "png|*.png";
                        sfd.FileName = string.Format("{0}.png", DateTime.Now.Ticks);
                        // ShowDialog returns bool?, so only an explicit true counts as
                        // confirmation; false and null both skip the copy.
                        bool? dialog = sfd.ShowDialog();
                        if (dialog == true)
                        {
                            if (File.Exists(path))
                                File.Copy(path, sfd.FileName, true);
                        }
                    }
                }
            }
            finally
            {
                itemSave.Tag = null;
            }
        }
        private void itemSave_MouseEnter(object sender, MouseEventArgs e)
        {
            this.itemSave.Icon = this.imageSave2;
        }
        private void itemSave_MouseLeave(object sender, MouseEventArgs e)
        {
            this.itemSave.Icon = this.imageSave1;
        }

        /// <summary>
        /// Wraps the right-clicked image in a one-element SerializableClass list with ClassType
        /// img, the local cache path as ClassContent and the message's Source, Name and Thumb, then
        /// opens ForwardSelectWindow modally over the main window. Any exception, such as from a
        /// null Source or one without '?', is swallowed and no window opens.
        /// </summary>
        private void itemForward_Click(object sender, RoutedEventArgs e)
        {
            GardaViaMessageItemViewModel obj = Image_ContextMenu.Tag as GardaViaMessageItemViewModel;
            if (obj != null)
            {
                try
                {
                    List<SerializableClass> serializableClasses = new List<SerializableClass>();
                    SerializableClass serializableClass = new SerializableClass();
                    serializableClass.ClassType = "img";
                    int first = obj.Source.LastIndexOf('/') + 1;
                    int end = obj.Source.LastIndexOf('?');
                    string name = obj.Source.Substring(first, end - first);
                    // Here the name is passed to GetGardaViaImageStoreDir and the result is used
                    // as the file path itself, while the copy and save handlers pass null and
                    // append the name themselves.
                    string path = ApplicationDataCacheDir.GetGardaViaImageStoreDir(vm.GroupBare, obj.DateTime, name);

                    serializableClass.ClassContent = path;
                    serializableClass.Source = obj.Source;
                    serializableClass.Name = obj.Name;
                    serializableClass.Thumb = obj.Thumb;
                    serializableClasses.Add(serializableClass);
                    ForwardSelectWindow forwardSelectWindow = new ForwardSelectWindow(serializableClasses);
                    forwardSelectWindow.Owner = Application.Current.MainWindow;
                    forwardSelectWindow.ShowDialog();
                }
                catch
                { }
            }
        }
        private void itemForward_MouseEnter(object sender, MouseEventArgs e)
        {
            this.itemForward.Icon = this.imageForward2;
        }
        private void itemForward_MouseLeave(object sender, MouseEventArgs e)
        {
            this.itemForward.Icon = this.imageForward1;
        }

        /// <summary>
        /// Set by InitData and bound as DataContext; every handler below reads it without a null
        /// check except DownLoadImage, CheckScroll and Mnger_PlayComplate.
        /// </summary>
        public GardaViaGroupHistoryViewModel vm;
        #region   搜索
        /// <summary>
        /// Runs a search when Enter is pressed; other keys pass through untouched. The view,
        /// CurrentMsgData and the time sentinel are reset first. With blank text, the full day list
        /// is restored from msgDatelstbak and the selected day is reloaded; otherwise vm.SearchText
        /// fills in the results. e.Handled is set only on the search path, so an Enter with blank
        /// text still reaches other handlers.
        /// </summary>
        private void search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.vm.CurrentMsgData.Clear();
                this.chartHelper.ClearDocument();
                // 1970-01-01 is the value CurrentMsgData_CollectionChanged compares against, so
                // the next rendered message starts with a time marker.
                this.vm.CurrentTime = new DateTime(1970, 01, 01);
                if (string.IsNullOrWhiteSpace(search.Text))
                {
                    // Detached while MsgDateLst is replaced, so that a selection change raised by
                    // the rebinding does not reload messages through lstbox_SelectionChanged; it
                    // is reattached before the explicit reload below.
                    this.lstbox.SelectionChanged -= new SelectionChangedEventHandler(lstbox_SelectionChanged);
                    vm.MsgDateLst = new ObservableCollection<GardaViaHistoryMessageViewModel>(vm.msgDatelstbak);
                    this.lstbox.SelectionChanged += new SelectionChangedEventHandler(lstbox_SelectionChanged);
                    var select = this.lstbox.SelectedItem as GardaViaHistoryMessageViewModel;
                    if (select != null)
                    {
                        var selectData = select.MessageData;
                        this.vm.CurrentMsgData.Clear();
                        this.chartHelper.ClearDocument();
                        this.vm.CurrentTime = new DateTime(1970, 01, 01);
                        if (selectData != null)
                        {
                            // Messages are added one by one because
                            // CurrentMsgData_CollectionChanged renders only the first of NewItems
                            // in each event.
                            foreach (var item in selectData.ToList())
                            {
                                this.vm.CurrentMsgData.Add(item);
                            }
                        }
                    }
                    return;
                }
                this.vm.SearchText(search.Text);
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// Looks the group up through GardaViaUserManager. When it is unknown, shows a modal alert
        /// over the main window and returns false, so the window should not be shown. On success,
        /// creates the view model and binds it; the data itself is loaded later by vm.InitData in
        /// Window_Loaded.
        /// </summary>
        public bool InitData(string selfUserName, string groupBare)
        {
            var group = GardaViaUserManager.GardaViaMnger.GetGroup(groupBare);
            if (group == null)
            {
                TipAlert tip = new TipAlert(MessageBoxState.Alert2, "无法找到该群组的聊天记录", Application.Current.MainWindow);
                tip.ShowDialog();
                return false;
            }
            this.vm = new GardaViaGroupHistoryViewModel(selfUserName, groupBare);
            this.DataContext = this.vm;
            return true;
        }

        #region 视图聊天
        /// <summary>
        /// Browser host, its inner web control, the helper that writes into the page and the script
        /// bridge whose JsNotify reports clicks. webChartBrowser is set in Window_Loaded and the
        /// other three in webChartBrowser_DocumentComplete, so they are null before those run.
        /// </summary>
        WebChartBrowser webChartBrowser;
        WebControl browserChart;
        WebChartHelper chartHelper;
        UserJSObject jsObject;
        /// <summary>
        /// Renders each message added to CurrentMsgData into the chart page. Only NewItems[0] is
        /// handled, which matches the one-Add-per-message loops in this window; Clear raises an
        /// event with no NewItems and is ignored, and nothing is drawn before chartHelper exists. A
        /// time marker comes first when needed, then item.Type selects notice, text 0, image 1,
        /// sound 2, or file 3 and offlineFile; other types get only the marker.
        /// </summary>
        private void CurrentMsgData_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                var item = e.NewItems[0] as GardaViaMessageItemViewModel;
                if (item != null && chartHelper != null)
                {
                    // A marker is inserted for the first message after a reset, for a message more
                    // than 60 seconds after the last marker, and for one earlier than it.
                    // CurrentTime changes only when a marker is inserted, so gaps are measured
                    // from the last marker. Example: with a marker at 10:00:00, a message at
                    // 10:00:50 gets none; one at 10:01:05 is 65 s later, gets a marker and sets
                    // CurrentTime to 10:01:05. An unparsable DateTime becomes DateTime.MinValue,
                    // counts as earlier and forces a marker.
                    if (vm.CurrentTime == new DateTime(1970, 01, 01))
                    {
                        DateTime time;
                        DateTime.TryParse(item.DateTime, out time);
                        vm.CurrentTime = time;
                        chartHelper.InsertTime(Guid.NewGuid().ToString(), vm.CurrentTime);
                    }
                    else
                    {
                        DateTime time;
                        DateTime.TryParse(item.DateTime, out time);
                        if (time >= vm.CurrentTime)
                        {
                            if (time.Subtract(vm.CurrentTime) > TimeSpan.FromSeconds(60))
                            {
                                vm.CurrentTime = time;
                                chartHelper.InsertTime(Guid.NewGuid().ToString(), vm.CurrentTime);
                            }
                        }
                        else
                        {
                            vm.CurrentTime = time;
                            chartHelper.InsertTime(Guid.NewGuid().ToString(), vm.CurrentTime);
                        }
                    }

                    // Notices are inserted from item.Msg without any avatar lookup.
                    if (item.Type == "notice")
                    {
                        chartHelper.InsertNotice(item.UUID, item.Msg, HrefType.None);
                    }
                    else
                    {
                        // Sent messages use the logged-in user's avatar, received ones the
                        // sender's, identified by UserBare up to its last '@' (u1@server gives
                        // u1). UserBare must contain '@', and the header string must be accepted
                        // by new Uri(string), or the exception leaves the handler.
                        string strHeaderUrl = null;
                        if (item.IsSend)
                        {
                            GardaViaUserHeaderManager headerMgr = new GardaViaUserHeaderManager(GardaViaURLConfig.GetJid(GardaViaUserManager.GardaViaMnger.LoginInfo.fleafUid).Bare);
                            strHeaderUrl = new Uri(headerMgr.GetRelativeHeader(GardaViaUserManager.GardaViaMnger.LoginInfo.fleafUid)).ToString();
                        }
                        else
                        {
                            var heafMgr = new GardaViaUserHeaderManager(item.UserBare);
                            strHeaderUrl = new Uri(heafMgr.GetRelativeHeader(item.UserBare.Substring(0, item.UserBare.LastIndexOf('@')))).ToString();
                        }
                        if (item.Type == "0")
                        {
                            // GetFaceUrl produces the HTML for the text; when it yields null, the
                            // message is skipped, though its time marker has already been
                            // inserted.
                            string html = null;
                            vm.GroupVM.GetFaceUrl(item.Msg, out html, item.UUID);
                            if (html != null)
                            {
                                if (item.IsSend)
                                {
                                    chartHelper.InsertSendText(strHeaderUrl, html, item.UUID, item.R, true);
                                }
                                else
                                {
                                    chartHelper.InsertRecvText(strHeaderUrl, html, item.UUID, item.UserName, HrefType.None, true);
                                }
                            }
                        }
                        else if (item.Type == "1")
                        {
                            if (item.IsSend)
                            {
                                // Sent images are shown from item.Source with the cache folder
                                // passed along, and item.Msg is checked as a local file path. A
                                // background download starts only when item.Msg is not an existing
                                // file and the cache has no copy either.
                                string imgStoreDir = ApplicationDataCacheDir.GetGardaViaImageStoreDir(vm.GroupBare, item.DateTime, null);
                                chartHelper.InsertSendImage(strHeaderUrl, item.Source, item.UUID, imgStoreDir, item.R, true, item.Msg);

                                if (!File.Exists(item.Msg))
                                {
                                    int first = item.Source.LastIndexOf('/') + 1;
                                    int end = item.Source.LastIndexOf('?');
                                    string name = item.Source.Substring(first, end - first);
                                    string imgPath = ApplicationDataCacheDir.GetGardaViaImageStoreDir(vm.GroupBare, item.DateTime, name);

                                    if (!File.Exists(imgPath))
                                    {
                                        // Each download gets its own thread; DownLoadImage updates
                                        // the element when it finishes.
                                        System.Threading.Thread downimg = new System.Threading.Thread(DownLoadImage);
                                        downimg.Start(item);
                                    }
                                }
                            }
                            else
                            {
                                // Received images are inserted with the cache path even before the
                                // file exists, and a background download fills the cache when it
                                // is missing.
                                int first2 = item.Source.LastIndexOf('/') + 1;
                                int end2 = item.Source.LastIndexOf('?');
                                string name2 = item.Source.Substring(first2, end2 - first2);
                                string imgPath = ApplicationDataCacheDir.GetGardaViaImageStoreDir(vm.GroupBare, item.DateTime, name2);
                                chartHelper.InsertRecvImage(strHeaderUrl, imgPath, item.UUID, item.UserName, HrefType.None, true);

                                if (!File.Exists(imgPath))
                                {
                                    System.Threading.Thread downimg = new System.Threading.Thread(DownLoadImage);
                                    downimg.Start(item);
                                }
                            }
                        }
                        else if (item.Type == "2")
                        {
                            // The local mp3 path is derived from Source: /transfile is inserted
                            // before the last '/', and the text after the last filename= (9
                            // characters long) becomes the file name. Example: s/get?filename=v1
                            // becomes s/transfile/get?filename=v1, and the file is v1.mp3 in the
                            // sound folder for the sender's UserBare and the message date.
                            string name = item.Source;
                            name = name.Insert(name.LastIndexOf('/'), @"/transfile");
                            item.LocalFilePath = ApplicationDataCacheDir.GetGardaViaSoundStoreDir(item.UserBare, item.DateTime, name.Substring(name.LastIndexOf("filename=") + 9) + ".mp3");
                            if (!string.IsNullOrWhiteSpace(item.LocalFilePath) && File.Exists(item.LocalFilePath))
                            {
                                // The fifth argument tells the page whether the clip is already on
                                // disk; when it is not, DownloadSound fetches it on a new thread.
                                chartHelper.InsertRecvSound(strHeaderUrl, item.UUID, item.Length, item.UserName, true, HrefType.None, true, item.IsSend);
                            }
                            else
                            {
                                chartHelper.InsertRecvSound(strHeaderUrl, item.UUID, item.Length, item.UserName, false, HrefType.None, true, item.IsSend);
                                if (!File.Exists(item.LocalFilePath))
                                {
                                    System.Threading.Thread downsound = new System.Threading.Thread(DownloadSound);
                                    downsound.Start(item);
                                }
                            }
                        }
                        else if (item.Type == "3" || item.Type == "offlineFile")
                        {
                            // For sent files with a Source, and for every received file,
                            // LocalFilePath is recomputed from the file store, and an existing
                            // file (or directory, for received folders) marks the item Succeeded.
                            // A missing one resets only Succeeded or Failed to Unstart, so other
                            // states are kept. Sent items without a Source keep their path and
                            // state.
                            if (item.IsSend)
                            {
                                if (item.Source != null)
                                {
                                    item.LocalFilePath = ApplicationDataCacheDir.GetGardaViaFileStoreDir(vm.GroupBare, item.DateTime, item.Name, item.Source);
                                    if (item.LocalFilePath != null && File.Exists(item.LocalFilePath))
                                    {
                                        item.FileUpDownState = FileState.Succeeded;
                                    }
                                    else
                                    {
                                        if (item.FileUpDownState == FileState.Succeeded || item.FileUpDownState == FileState.Failed)
                                        {
                                            item.FileUpDownState = FileState.Unstart;
                                        }
                                    }
                                }
                                chartHelper.InsertFileSendElement(strHeaderUrl, item.UUID, item.Name, item.Size, item.R, true, item.IsDirectory, item.FileUpDownState);
                            }
                            else
                            {
                                item.LocalFilePath = ApplicationDataCacheDir.GetGardaViaFileStoreDir(vm.GroupBare, item.DateTime, item.Name, item.Source);
                                if ((!item.IsDirectory && File.Exists(item.LocalFilePath)) || (item.IsDirectory && Directory.Exists(item.LocalFilePath)))
                                {
                                    item.FileUpDownState = FileState.Succeeded;
                                }
                                else
                                {
                                    if (item.FileUpDownState == FileState.Succeeded || item.FileUpDownState == FileState.Failed)
                                    {
                                        item.FileUpDownState = FileState.Unstart;
                                    }
                                }
                                chartHelper.InsertFileRecvElement(strHeaderUrl, item.UUID, item.Name, item.Size, item.UserName, item.IsDirectory, HrefType.None, true, item.FileUpDownState);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Thread entry that fetches an image into the group cache, then switches the page element
        /// to the loaded picture or to the failed state. It runs off the UI thread and calls
        /// chartHelper from there. HrefType.Scroll is passed when CheckScroll returns true. Every
        /// exception, including one from an unusable Source, is swallowed, so the element may be
        /// left unchanged.
        /// </summary>
        public void DownLoadImage(object obj)
        {
            try
            {
                var item = obj as GardaViaMessageItemViewModel;
                if (item != null && vm != null)
                {
                    int first = item.Source.LastIndexOf('/') + 1;
                    int end = item.Source.LastIndexOf('?');
                    string name = item.Source.Substring(first, end - first);
                    string imgStoreDir = ApplicationDataCacheDir.GetGardaViaImageStoreDir(vm.GroupBare, item.DateTime, name);
                    HrefType href = HrefType.None;
                    if (CheckScroll())
                    {
                        href = HrefType.Scroll;
                    }
                    if (GardaViaMessageItemViewModel.DownImage(item.Source, imgStoreDir))
                    {
                        chartHelper.SetImageSuccess(item.UUID, imgStoreDir, href, item.IsSend, item.R, true);
                    }
                    else chartHelper.SetImageFailed(item.UUID);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// True only when more than 20 messages are shown and chartHelper.CheckScrool(650) returns
        /// true; with 20 or fewer messages, scrolling is never requested.
        /// </summary>
        private bool CheckScroll()
        {
            return vm != null && vm.CurrentMsgData != null && vm.CurrentMsgData.Count > 20 && chartHelper.CheckScrool(650);
        }

        /// <summary>
        /// Thread entry for voice clips. It recomputes LocalFilePath in the same way as the
        /// rendering code, reports completion at once when the mp3 already exists, and otherwise
        /// downloads Source to that path through GardaViaHttpProxy and reports completion or
        /// failure. Unlike DownLoadImage, it catches no exceptions.
        /// </summary>
        public void DownloadSound(object obj)
        {
            var item = obj as GardaViaMessageItemViewModel;
            if (item != null)
            {
                var client = new GardaViaHttpProxy();
                string name = item.Source;
                name = name.Insert(name.LastIndexOf('/'), @"/transfile");
                item.LocalFilePath = ApplicationDataCacheDir.GetGardaViaSoundStoreDir(item.UserBare, item.DateTime, name.Substring(name.LastIndexOf("filename=") + 9) + ".mp3");
                if (File.Exists(item.LocalFilePath))
                {
                    // The last argument is true when the file was already present and false after
                    // a fresh download.
                    chartHelper.ReceiveSoundComplate(item.UUID, item.Length, item.IsSend, item.R, true);
                    return;
                }

                if (client.DownLoadFile(item.Source, item.LocalFilePath))
                {
                    chartHelper.ReceiveSoundComplate(item.UUID, item.Length, item.IsSend, item.R, false);
                }
                else
                {
                    chartHelper.ReceiveSoundFailed(item.UUID);
                }
            }
        }

        /// <summary>
        /// Loads the view model data, creates the chart browser and adds it to griWebChart,
        /// subscribes to the browser and to the transfer events of vm.GroupVM.ChartVM, and builds
        /// the image context menu. Messages are not shown yet; that waits for DocumentComplete.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.vm.InitData();
            this.webChartBrowser = new WebChartBrowser();
            this.webChartBrowser.Loaded += new RoutedEventHandler(webChartBrowser_Loaded);
            this.webChartBrowser.DocumentComplete += new Action(webChartBrowser_DocumentComplete);
            this.webChartBrowser.ForwardMethod += new Action<string>(webChartBrowser_ForwardMethod);
            this.vm.GroupVM.ChartVM.UpDownloadFileMsgComplate += new Action<GardaViaMessageItemViewModel>(ChartVM_UpDownloadFileMsgComplate);
            this.vm.GroupVM.ChartVM.UploadFileFailed += new Action<GardaViaMessageItemViewModel>(ChartVM_UploadFileFailed);
            this.vm.GroupVM.ChartVM.DownloadFileFailed += new Action<GardaViaMessageItemViewModel>(ChartVM_DownloadFileFailed);

            this.griWebChart.Children.Add(webChartBrowser);

            this.CreateContextMenu();
        }

        void webChartBrowser_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Completes setup once the page is ready: takes the helper and web control from the
        /// browser, registers the script bridge, scales the page to the screen DPI, hooks rendering
        /// of CurrentMsgData and loads the first day. SelectionChanged is attached only after the
        /// first day has been selected in code, so that selection does not load the messages a
        /// second time.
        /// </summary>
        void webChartBrowser_DocumentComplete()
        {
            if (this.webChartBrowser != null)
            {
                browserChart = webChartBrowser.browser;
                this.jsObject = new UserJSObject();
                chartHelper = this.webChartBrowser.vmHelper;
                //jsobject
                this.jsObject.JsNotify += new Action<string>(jsObject_JsNotify);
                //load js
                this.webChartBrowser.LoadJs(jsObject);

                // DPI is read from a Graphics for the desktop (window handle zero); the zoom is
                // DpiX over 96, so 96 gives 1 and 144 gives 1.5.
                float dpiX = 96f;
                using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    dpiX = g.DpiX;
                }
                //handle dpi change
                chartHelper.ChangeZoom((dpiX / 96).ToString());

                // Must follow the assignment of chartHelper, because the handler renders through
                // it.
                vm.CurrentMsgData.CollectionChanged += CurrentMsgData_CollectionChanged;

                if (vm.MsgDateLst.Count != 0)
                {
                    LoadMessage(vm.MsgDateLst[0].MessageData);
                    this.lstbox.SelectedItem = this.vm.MsgDateLst[0];
                }
                this.lstbox.SelectionChanged += new SelectionChangedEventHandler(lstbox_SelectionChanged);
            }
        }

        /// <summary>
        /// Called by the page with a JSON array of SerializableClass objects, which
        /// JavaScriptSerializer turns into the list passed to a modal ForwardSelectWindow. Null or
        /// empty input does nothing, and errors from parsing or the window are swallowed.
        /// </summary>
        void webChartBrowser_ForwardMethod(string tag)
        {
            if (!string.IsNullOrEmpty(tag))
            {
                try
                {
                    JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
                    List<SerializableClass> serializableClasses = javaScriptSerializer.Deserialize<List<SerializableClass>>(tag);
                    ForwardSelectWindow forwardSelectWindow = new ForwardSelectWindow(serializableClasses);
                    forwardSelectWindow.Owner = Application.Current.MainWindow;
                    forwardSelectWindow.ShowDialog();
                }
                catch { }
            }
        }

        /// <summary>
        /// Adds a day's messages one at a time, so each Add renders one message; a null collection
        /// adds nothing.
        /// </summary>
        private void LoadMessage(ObservableCollection<GardaViaMessageItemViewModel> selectData)
        {
            if (selectData != null)
                foreach (var item in selectData.ToList())
                {
                    vm.CurrentMsgData.Add(item);
                }
        }

        /// <summary>
        /// Routes notifications from the page, each a message UUID with a marker appended, for
        /// example abc_sound or abc_sound_Timeout. Markers are tested with Contains in a fixed
        /// order and the first match wins. The marker text is removed to get the UUID, which is
        /// looked up in CurrentMsgData, using the first match; unknown UUIDs are ignored. Every
        /// branch except _RightImage and _Url also requires vm.GroupVM.ChartVM to be set.
        /// </summary>
        void jsObject_JsNotify(string obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj.Contains("_RightImage"))
            {
                string uuid = obj.Replace("_RightImage", "");
                var images = from item in vm.CurrentMsgData
                             where item.UUID == uuid
                             select item;
                // Tag is set whether or not the menu opens; the menu opens only when the cached
                // image exists, and an unusable Source is swallowed by the catch.
                if (images != null && images.Count() != 0)
                {
                    var tag = images.ElementAt(0);
                    Image_ContextMenu.Tag = tag;
                    try
                    {
                        int first = tag.Source.LastIndexOf('/') + 1;
                        int end = tag.Source.LastIndexOf('?');
                        string name = tag.Source.Substring(first, end - first);
                        string path = ApplicationDataCacheDir.GetGardaViaImageStoreDir(vm.GroupBare, tag.DateTime, name);
                        if (path != null && File.Exists(path))
                            Image_ContextMenu.IsOpen = true;
                    }
                    catch
                    {
                    }
                }
            }
            else if (obj.Contains("_sound"))
            {
                string uuid = obj.Replace("_sound", "");
                // With _Timeout, the element is reset through ReDownSound and DownloadSound
                // restarts when the file is still missing; without it, an existing clip is played.
                if (uuid.Contains("_Timeout"))
                {
                    uuid = uuid.Replace("_Timeout", "");
                    if (vm.GroupVM.ChartVM != null)
                    {
                        var results = from item in vm.CurrentMsgData
                                      where item.UUID == uuid
                                      select item;
                        if (results != null && results.Count() != 0)
                        {
                            var tag = results.ElementAt(0);
                            this.chartHelper.ReDownSound(uuid);

                            if (!File.Exists(tag.LocalFilePath))
                            {
                                System.Threading.Thread downsound = new System.Threading.Thread(DownloadSound);
                                downsound.Start(tag);
                            }
                        }
                    }
                }
                else
                {
                    if (vm.GroupVM.ChartVM != null)
                    {
                        var results = from item in vm.CurrentMsgData
                                      where item.UUID == uuid
                                      select item;
                        if (results != null && results.Count() != 0)
                        {
                            var tag = results.ElementAt(0);
                            if (File.Exists(tag.LocalFilePath))
                            {
                                // Both play handlers are subscribed on every play; Mnger_PlayNew
                                // and Mnger_PlayComplate unsubscribe themselves when raised.
                                GardaViaPlaySoundMnger.Mnger.PlayComplate += new Action<string>(Mnger_PlayComplate);
                                GardaViaPlaySoundMnger.Mnger.PlayNew += new Action<string>(Mnger_PlayNew);
                                GardaViaPlaySoundMnger.Mnger.Play(tag.LocalFilePath, uuid);
                                this.chartHelper.PalySound(uuid, tag.Length, tag.IsSend);
                            }
                        }
                    }
                }
            }
            else if (obj.Contains("_downloadfile"))
            {
                string uuid = obj.Replace("_downloadfile", "");
                if (vm.GroupVM.ChartVM != null)
                {
                    var results = from item in vm.CurrentMsgData
                                  where item.UUID == uuid
                                  select item;
                    if (results != null && results.Count() != 0)
                    {
                        var item = results.ElementAt(0);

                        // Recomputes the local path. A missing file or folder sets Ready,
                        // refreshes the element and hands the item to ChartVM.DownloadFileOrImage;
                        // an existing one only refreshes the element as Succeeded.
                        item.LocalFilePath = ApplicationDataCacheDir.GetGardaViaFileStoreDir(vm.GroupBare, item.DateTime, item.Name, item.Source);
                        if ((item.IsDirectory && !Directory.Exists(item.LocalFilePath)) || (!item.IsDirectory && !File.Exists(item.LocalFilePath)))
                        {
                            item.FileUpDownState = FileState.Ready;
                            this.chartHelper.ReviseFileElement(uuid, item.Name, item.Size, item.IsDirectory, item.FileUpDownState);
                            vm.GroupVM.ChartVM.DownloadFileOrImage(item);
                        }
                        else
                        {
                            item.FileUpDownState = FileState.Succeeded;
                            this.chartHelper.ReviseFileElement(uuid, item.Name, item.Size, item.IsDirectory, item.FileUpDownState);
                        }
                    }
                }
            }
            else if (obj.Contains("_opfile"))
            {
                string uuid = obj.Replace("_opfile", "");
                if (vm.GroupVM.ChartVM != null)
                {
                    var results = from item in vm.CurrentMsgData
                                  where item.UUID == uuid
                                  select item;
                    if (results != null && results.Count() != 0)
                    {
                        // LocalFilePath is recomputed from the file store before OpenFile, which
                        // shows an alert when the file is gone.
                        results.ElementAt(0).LocalFilePath = ApplicationDataCacheDir.GetGardaViaFileStoreDir(vm.GroupBare, results.ElementAt(0).DateTime, results.ElementAt(0).Name, results.ElementAt(0).Source);

                        OpenFile(results.ElementAt(0).LocalFilePath);
                    }
                }
            }
            else if (obj.Contains("_opfolder"))
            {
                string uuid = obj.Replace("_opfolder", "");
                if (vm.GroupVM.ChartVM != null)
                {
                    var results = from item in vm.CurrentMsgData
                                  where item.UUID == uuid
                                  select item;
                    if (results != null && results.Count() != 0)
                    {
                        results.ElementAt(0).LocalFilePath = ApplicationDataCacheDir.GetGardaViaFileStoreDir(vm.GroupBare, results.ElementAt(0).DateTime, results.ElementAt(0).Name, results.ElementAt(0).Source);

                        OpenFolder(results.ElementAt(0).LocalFilePath);
                    }
                }
            }
            else if (obj.Contains("_Image"))
            {
                // _Image with _Timeout restarts DownLoadImage on a new thread. Otherwise, the
                // cached picture opens in the shared SearchImageWindow instance when the file
                // exists, with its path built from the bare JID of vm.GroupVM.TreeItem.id instead
                // of vm.GroupBare.
                if (obj.Contains("_Timeout"))
                {
                    string uuid = obj.Replace("_Image", "").Replace("_Timeout", "");
                    if (vm.GroupVM.ChartVM != null)
                    {
                        var results = from item in vm.CurrentMsgData
                                      where item.UUID == uuid
                                      select item;
                        if (results != null && results.Count() != 0)
                        {
                            var tag = results.ElementAt(0);
                            System.Threading.Thread downimg = new System.Threading.Thread(DownLoadImage);
                            downimg.Start(tag);
                        }
                    }
                }
                else
                {
                    string uuid = obj.Replace("_Image", "").Replace("_Timeout", "");
                    if (vm.GroupVM.ChartVM != null)
                    {
                        var results = from item in vm.CurrentMsgData
                                      where item.UUID == uuid
                                      select item;
                        if (results != null && results.Count() != 0)
                        {
                            var tag = results.ElementAt(0);
                            int first = tag.Source.LastIndexOf('/') + 1;
                            int end = tag.Source.LastIndexOf('?');
                            string name = tag.Source.Substring(first, end - first);
                            string path = ApplicationDataCacheDir.GetGardaViaImageStoreDir(GardaViaURLConfig.GetJid(vm.GroupVM.TreeItem.id).Bare, tag.DateTime, name);
                            if (File.Exists(path))
                            {
                                SearchImageWindow.SearchImageWin.InitImage(path);
                                SearchImageWindow.SearchImageWin.Show();
                            }
                        }
                    }
                }
            }
            else if (obj.Contains("_forward"))
            {
                string uuid = obj.Replace("_forward", "");
                if (vm.GroupVM.ChartVM != null)
                {
                    var results = from item in vm.CurrentMsgData
                                  where item.UUID == uuid
                                  select item;
                    if (results != null && results.Count() != 0)
                    {
                        var tag = results.ElementAt(0);
                        tag.Tag = ApplicationDataCacheDir.GetGardaViaFileStoreDir(vm.GroupBare, tag.DateTime, tag.Name, tag.Source);
                        // The message item itself is forwarded, with its Tag set beforehand to the
                        // item's file store path.
                        ForwardSelectWindow forwardSelectWindow = new ForwardSelectWindow(tag);
                        forwardSelectWindow.Owner = Application.Current.MainWindow;
                        forwardSelectWindow.ShowDialog();
                    }
                }
            }
            else if (obj.Contains("_Url"))
            {
                string[] arr = obj.Split('_');
                if (arr.Length == 3)
                {
                    Uri url = null;
                    Uri.TryCreate(arr[2], UriKind.RelativeOrAbsolute, out url);
                    try
                    {
                        if (url.IsAbsoluteUri && (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps))
                            Process.Start(url.ToString());
                        else
                            Process.Start("http://" + url.ToString());
                    }
                    catch (Exception e)
                    {
                        DrariBex_Core_Log.WriteLog(e.ToString());
                    }


                }
            }
        }

        /// <summary>
        /// Runs on the UI dispatcher through BeginInvoke, passing the item as the single argument.
        /// Type 3 files show Succeeded, and type 1 images are completed with a cache path built
        /// from the item's UserBare. offlineFile shows Succeeded on either side, and a received one
        /// is also passed to XMessageManager.SendMsg_SaveGardaViaHistory. Other types are ignored.
        /// </summary>
        void ChartVM_UpDownloadFileMsgComplate(GardaViaMessageItemViewModel obj)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action<object>(
                e =>
                {
                    var item = e as GardaViaMessageItemViewModel;
                    if (item.Type == "3")
                    {
                        chartHelper.ReviseFileElement(item.UUID, item.Name, item.Size, item.IsDirectory, FileState.Succeeded);
                    }
                    else if (item.Type == "1")
                    {
                        int first = item.Source.LastIndexOf('/') + 1;
                        int end = item.Source.LastIndexOf('?');
                        string name = item.Source.Substring(first, end - first);
                        string filepath = ApplicationDataCacheDir.GetGardaViaImageStoreDir(item.UserBare, item.DateTime, name);
                        chartHelper.ImageSendComplete(item.UUID, filepath, item.LocalFilePath);
                    }
                    else if (item.Type == "offlineFile")
                    {
                        if (item.IsSend)
                            chartHelper.ReviseFileElement(item.UUID, item.Name, item.Size, item.IsDirectory, FileState.Succeeded);
                        else
                        {
                            chartHelper.ReviseOfflineFileElement(item.UUID, item.Name, item.Size, item.IsDirectory, FileState.Succeeded);
                            XMessageManager.MessageMnger.SendMsg_SaveGardaViaHistory(item);
                        }
                    }
                }), new object[] { obj });
        }

        /// <summary>
        /// Refreshes the element on the UI dispatcher with the item's current FileUpDownState,
        /// using the offline-file variant for received items.
        /// </summary>
        void ChartVM_DownloadFileFailed(GardaViaMessageItemViewModel obj)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action<object>(
                e =>
                {
                    var item = e as GardaViaMessageItemViewModel;
                    if (obj.IsSend)
                        chartHelper.ReviseFileElement(item.UUID, item.Name, item.Size, item.IsDirectory, item.FileUpDownState);
                    else
                        chartHelper.ReviseOfflineFileElement(item.UUID, item.Name, item.Size, item.IsDirectory, item.FileUpDownState);
                }), new object[] { obj });
        }
        /// <summary>
        /// On the UI dispatcher, sets R to 3. For sent items, reports showType 1 when cancelled, 2
        /// for an uncancelled offlineFile and 0 otherwise; received items show UploadFailed through
        /// the offline-file variant.
        /// </summary>
        void ChartVM_UploadFileFailed(GardaViaMessageItemViewModel obj)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action<object>(
                e =>
                {
                    var item = e as GardaViaMessageItemViewModel;
                    item.R = 3;
                    int showType = 0;
                    if (obj.IsSend)
                    {
                        if (obj.Cancel)
                        {
                            showType = 1;
                        }
                        else
                            if (obj.Type == "offlineFile")
                            {
                                showType = 2;
                            }
                        chartHelper.UploadFileFailed(item.UUID, showType);
                    }
                    else
                        chartHelper.ReviseOfflineFileElement(item.UUID, item.Name, item.Size, item.IsDirectory, FileState.UploadFailed);
                }), new object[] { obj });
        }
        /// <summary>
        /// Unsubscribes itself first, so one subscription is consumed per call, then calls
        /// ReceiveSoundComplate for the message with this UUID; a blank id only unsubscribes.
        /// </summary>
        void Mnger_PlayNew(string obj)
        {
            GardaViaPlaySoundMnger.Mnger.PlayNew -= new Action<string>(Mnger_PlayNew);
            if (String.IsNullOrWhiteSpace(obj)) return;
            string uuid = obj;
            var results = from item in vm.CurrentMsgData
                          where item.UUID == uuid
                          select item;
            if (results != null && results.Count() != 0)
            {
                this.chartHelper.ReceiveSoundComplate(uuid, results.ElementAt(0).Length, results.ElementAt(0).IsSend, results.ElementAt(0).R, true);
            }
        }
        /// <summary>
        /// Removes both play handlers, then calls ReceiveSoundComplate for the clip, but only while
        /// the view model, its list and chartHelper still exist.
        /// </summary>
        void Mnger_PlayComplate(string obj)
        {
            GardaViaPlaySoundMnger.Mnger.PlayNew -= new Action<string>(Mnger_PlayNew);
            GardaViaPlaySoundMnger.Mnger.PlayComplate -= new Action<string>(Mnger_PlayComplate);
            string uuid = obj;
            if (vm != null && vm.CurrentMsgData != null && this.chartHelper != null)
            {
                var results = from item in vm.CurrentMsgData
                              where item.UUID == uuid
                              select item;
                if (results != null && results.Count() != 0)
                {
                    this.chartHelper.ReceiveSoundComplate(uuid, results.ElementAt(0).Length, results.ElementAt(0).IsSend, results.ElementAt(0).R, true);
                }
            }
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="strLoaclFilePath"></param>
        private void OpenFile(string strLoaclFilePath)
        {
            // Passes the quoted path to explorer.exe, which opens a file with its associated
            // program or shows a directory. A missing path shows an alert, and any exception is
            // swallowed.
            try
            {
                if (File.Exists(strLoaclFilePath) || Directory.Exists(strLoaclFilePath))
                {
                    Process.Start("explorer.exe ", "\"" + strLoaclFilePath + "\"");
                }
                else
                {
                    TipAlert tip = new TipAlert(MessageBoxState.Alert2, "文件已被移除!", Application.Current.MainWindow);
                    tip.ShowDialog();
                }
            }
            catch { }
        }

        /// <summary>
        /// 打开文件所在文件夹
        /// </summary>
        /// <param name="strLoaclFilePath"></param>
        private void OpenFolder(string strLoaclFilePath)
        {
            // new FileInfo throws on a null or malformed path, and the catch swallows that. When
            // the parent folder exists, explorer opens it with the item selected through /select,
            // or opens just the folder when the item is gone; a missing folder shows an alert.
            try
            {
                string folder = new FileInfo(strLoaclFilePath).DirectoryName;
                //文件夹存在
                if (Directory.Exists(folder))
                {
                    //文件或文件目录存在
                    if (File.Exists(strLoaclFilePath) || Directory.Exists(strLoaclFilePath))
                    {
                        Process.Start("explorer.exe", @"/select, " + "\"" + strLoaclFilePath + "\"");
                    }
                    //文件或目录都不存在
                    else
                    {
                        Process.Start("explorer.exe", "\"" + folder + "\"");
                    }
                }
                else
                {
                    TipAlert tip = new TipAlert(MessageBoxState.Alert2, "目录已被移除!", Application.Current.MainWindow);
                    tip.ShowDialog();
                }
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Detaches the list handler so that selection changes while the window is unloading do not
        /// reload messages.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            this.lstbox.SelectionChanged -= new SelectionChangedEventHandler(lstbox_SelectionChanged);
        }

        /// <summary>
        /// Same steps as the Enter path of search_KeyDown, triggered by the button.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            this.vm.CurrentMsgData.Clear();
            this.chartHelper.ClearDocument();
            this.vm.CurrentTime = new DateTime(1970, 01, 01);
            if (string.IsNullOrWhiteSpace(search.Text))
            {
                this.lstbox.SelectionChanged -= new SelectionChangedEventHandler(lstbox_SelectionChanged);
                vm.MsgDateLst = new ObservableCollection<GardaViaHistoryMessageViewModel>(vm.msgDatelstbak);
                this.lstbox.SelectionChanged += new SelectionChangedEventHandler(lstbox_SelectionChanged);
                var select = this.lstbox.SelectedItem as GardaViaHistoryMessageViewModel;
                if (select != null)
                {
                    var selectData = select.MessageData;
                    this.vm.CurrentMsgData.Clear();
                    this.chartHelper.ClearDocument();
                    this.vm.CurrentTime = new DateTime(1970, 01, 01);
                    if (selectData != null)
                    {
                        foreach (var item in selectData.ToList())
                        {
                            this.vm.CurrentMsgData.Add(item);
                        }
                    }
                }
                return;
            }

            this.vm.SearchText(search.Text);
        }

        /// <summary>
        /// Empties the search box and always restores the full day list, then reloads the selected
        /// day with the same detach, replace and reattach order as the search handlers.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            this.search.Text = "";
            this.vm.CurrentMsgData.Clear();
            this.chartHelper.ClearDocument();
            this.vm.CurrentTime = new DateTime(1970, 01, 01);
            this.lstbox.SelectionChanged -= new SelectionChangedEventHandler(lstbox_SelectionChanged);
            vm.MsgDateLst = new ObservableCollection<GardaViaHistoryMessageViewModel>(vm.msgDatelstbak);
            this.lstbox.SelectionChanged += new SelectionChangedEventHandler(lstbox_SelectionChanged);

            var select = this.lstbox.SelectedItem as GardaViaHistoryMessageViewModel;
            if (select != null)
            {
                var selectData = select.MessageData;
                this.vm.CurrentMsgData.Clear();
                this.chartHelper.ClearDocument();
                this.vm.CurrentTime = new DateTime(1970, 01, 01);
                if (selectData != null)
                {
                    foreach (var item in selectData.ToList())
                    {
                        this.vm.CurrentMsgData.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the chosen day: resets CurrentMsgData, the page and the time sentinel, then adds
        /// that day's messages one by one. The IsLoaded check skips changes raised before the
        /// window has loaded.
        /// </summary>
        private void lstbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                var select = this.lstbox.SelectedItem as GardaViaHistoryMessageViewModel;
                if (select != null)
                {
                    var selectData = select.MessageData;

                    this.vm.CurrentMsgData.Clear();
                    this.chartHelper.ClearDocument();
                    this.vm.CurrentTime = new DateTime(1970, 01, 01);
                    if (selectData != null)
                    {
                        foreach (var item in selectData.ToList())
                        {
                            this.vm.CurrentMsgData.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the messages currently shown into a standalone HTML file. It applies the same
        /// time marker rule as CurrentMsgData_CollectionChanged, updating vm.CurrentTime as it
        /// goes, and builds each message with chartHelper's string getters instead of inserting it
        /// into the page. Only notice and types 0 to 3 produce content; offlineFile and other types
        /// add at most a time marker. Text goes through GetFaceUrlExport, and images are referenced
        /// by their Source.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.Title = "导出到";
            sfd.Filter = "html|*.html";
            sfd.FileName = vm.GroupVM.TreeItem.text + ".html";

            bool? dialogResult = sfd.ShowDialog();
            if (dialogResult == true)
            {
                StringBuilder htmlText = new StringBuilder();
                foreach (var item in this.vm.CurrentMsgData.ToList())
                {
                    if (item != null && chartHelper != null)
                    {
                        //时间
                        if (vm.CurrentTime == new DateTime(1970, 01, 01))
                        {
                            DateTime time;
                            DateTime.TryParse(item.DateTime, out time);
                            vm.CurrentTime = time;
                            htmlText.Append(chartHelper.GetReceiveTimeMsgString(Guid.NewGuid().ToString(), vm.CurrentTime));
                        }
                        else
                        {
                            DateTime time;
                            DateTime.TryParse(item.DateTime, out time);
                            if (time >= vm.CurrentTime)
                            {
                                if (time.Subtract(vm.CurrentTime) > TimeSpan.FromSeconds(60))
                                {
                                    vm.CurrentTime = time;
                                    htmlText.Append(chartHelper.GetReceiveTimeMsgString(Guid.NewGuid().ToString(), vm.CurrentTime));
                                }
                            }
                            else
                            {
                                vm.CurrentTime = time;
                                htmlText.Append(chartHelper.GetReceiveTimeMsgString(Guid.NewGuid().ToString(), vm.CurrentTime));
                            }
                        }

                        //内容
                        if (item.Type == "notice")
                        {
                            htmlText.Append(chartHelper.GetReceiveNoticeString(item.UUID, item.Msg));
                        }
                        else
                        {
                            string strHeaderUrl = null;
                            if (item.IsSend)
                            {
                                GardaViaUserHeaderManager headerMgr = new GardaViaUserHeaderManager(GardaViaURLConfig.GetJid(GardaViaUserManager.GardaViaMnger.LoginInfo.fleafUid).Bare);
                                strHeaderUrl = new Uri(headerMgr.GetRelativeHeader(GardaViaUserManager.GardaViaMnger.LoginInfo.fleafUid)).ToString();
                            }
                            else
                            {
                                var heafMgr = new GardaViaUserHeaderManager(item.UserBare);
                                strHeaderUrl = new Uri(heafMgr.GetRelativeHeader(item.UserBare.Substring(0, item.UserBare.LastIndexOf('@')))).ToString();
                            }
                            if (item.Type == "0")
                            {
                                string html = null;
                                vm.GroupVM.GetFaceUrlExport(item.Msg, out html, item.UUID);
                                if (item.IsSend)
                                {
                                    htmlText.Append(chartHelper.GetSendTextString(strHeaderUrl, html, item.UUID, item.R, true));
                                }
                                else
                                {
                                    htmlText.Append(chartHelper.GetReceiveTextString(strHeaderUrl, html, item.UUID, item.UserName, true));
                                }
                            }
                            else if (item.Type == "1")
                            {
                                if (item.IsSend)
                                {
                                    htmlText.Append(chartHelper.GetSendImageString(strHeaderUrl, item.Source, item.UUID));
                                }
                                else
                                {
                                    htmlText.Append(chartHelper.GetReceiveImageString(strHeaderUrl, item.Source, item.UUID, item.UserName, true));
                                }
                            }
                            else if (item.Type == "2")
                            {
                                htmlText.Append(chartHelper.GetReceiveSoundString(strHeaderUrl, item.UUID, item.Length, item.UserName, true));
                            }
                            else if (item.Type == "3")
                            {
                                if (item.IsSend)
                                {
                                    htmlText.Append(chartHelper.GetGroupSendFileString(strHeaderUrl, item.UUID, item.Name, item.Size, item.IsDirectory));
                                }
                                else
                                {
                                    htmlText.Append(chartHelper.GetGroupRecvFileString(strHeaderUrl, item.UUID, item.Name, item.Size, item.UserName, item.IsDirectory, true));
                                }
                            }
                        }
                    }
                }
                // The export template is a composite format string: {0} receives the title and
                // inline CSS, {1} the message HTML, so literal braces in it must be doubled or
                // AppendFormat throws.
                StringBuilder strLastHtml = new StringBuilder();
                string exportHtmlTemplText = File.ReadAllText(HtmlTextHelper.ExportHtmlTemplatePath);
                string cssStyleText = File.ReadAllText(HtmlTextHelper.CssStylePath);
                StringBuilder styleHead = new StringBuilder();
                styleHead.AppendFormat(@"<title>群组{0}的聊天记录</title>", vm.GroupVM.TreeItem.text);
                styleHead.AppendFormat(@"<style type=""text/css"">{0}</style>", cssStyleText);
                strLastHtml.AppendFormat(exportHtmlTemplText, styleHead, htmlText);

                // FileMode.Create truncates an existing file. The UTF-8 byte order mark is written
                // ahead of the content so readers detect the encoding.
                FileStream fs = File.Open(sfd.FileName, FileMode.Create);
                try
                {
                    var by = System.Text.Encoding.UTF8.GetBytes(strLastHtml.ToString());
                    byte[] preamble = { 0xEF, 0xBB, 0xBF };
                    fs.Write(preamble, 0, preamble.Length);
                    fs.Write(by, 0, by.Length);
                    fs.Close();
                }
                finally
                {
                    fs.Dispose();
                }

                TipAlert alert = new TipAlert(MessageBoxState.Success, "导出成功", this);
                alert.ShowDialog();
            }
        }

        /// <summary>
        /// Asks for confirmation; only a true DialogResult clears the view and calls vm.DeleteAll.
        /// </summary>
        private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            TipAlert tip = new TipAlert(MessageBoxState.Select, "确定要删除所有历史记录吗", this);
            tip.ShowDialog();
            var dialogResult = tip.DialogResult;
            if (dialogResult == true)
            {
                this.vm.CurrentMsgData.Clear();
                this.chartHelper.ClearDocument();
                this.vm.CurrentTime = new DateTime(1970, 01, 01);
                this.vm.DeleteAll();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lets the title area move the window; DragMove is valid only while the left button is
        /// down, so the state is checked first.
        /// </summary>
        private void grdTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Same steps as btnSearch_Click, triggered by clicking the search image.
        /// </summary>
        private void imgSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.vm.CurrentMsgData.Clear();
            this.chartHelper.ClearDocument();
            this.vm.CurrentTime = new DateTime(1970, 01, 01);
            if (string.IsNullOrWhiteSpace(search.Text))
            {
                this.lstbox.SelectionChanged -= new SelectionChangedEventHandler(lstbox_SelectionChanged);
                vm.MsgDateLst = new ObservableCollection<GardaViaHistoryMessageViewModel>(vm.msgDatelstbak);
                this.lstbox.SelectionChanged += new SelectionChangedEventHandler(lstbox_SelectionChanged);
                var select = this.lstbox.SelectedItem as GardaViaHistoryMessageViewModel;
                if (select != null)
                {
                    var selectData = select.MessageData;
                    this.vm.CurrentMsgData.Clear();
                    this.chartHelper.ClearDocument();
                    this.vm.CurrentTime = new DateTime(1970, 01, 01);
                    if (selectData != null)
                    {
                        foreach (var item in selectData.ToList())
                        {
                            this.vm.CurrentMsgData.Add(item);
                        }
                    }
                }
                return;
            }
            this.vm.SearchText(search.Text);
        }
    }
}
