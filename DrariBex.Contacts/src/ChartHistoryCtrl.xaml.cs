/*
 * Shows the stored chat history with one contact or group in an embedded chart view, and lets the
 * user page, filter, search, export, delete and sync it. InitData must run before the control
 * loads, because the Loaded handler reads the view model and view type that InitData sets. Loading
 * then wires up the date picker. A date selection first tries local records; only when that fails
 * does it pull that day's records from the server, store them and reload. Export writes the
 * currently shown messages into an HTML page, alongside copied avatar and icon files. For groups,
 * the unread-count and who-missed features run on worker threads behind a teacher-role check, and
 * they send chart updates back through the Dispatcher.
 */
using System.Windows.Controls;
using System.Windows.Input;


using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Telerik.Windows.Controls;
using WebChartLibrary;
using WebChartLibrary.Template;
using DrariBex.Common;
using DrariBex.Common.Helper;
using DrariBex.Common.TipWindow;
using DrariBex.Contacts.ChatMessageHandle;
using DrariBex.Contacts.ViewModel;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;
using DrariBex.Core.Node;
using DrariBex.Core.GardaVia;
using DrariBex.Core.FensaVio.Proxy;
using LoggerHelper;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.XMessage;
using DrariBex.Core.FensaVio.Config;
using IMServer_SDK;


namespace DrariBex.Contacts
{
    public partial class ChartHistoryCtrl : ContactHistoryBase
    {
        /// <summary>
        /// Created by InitData and set as DataContext; it stays null until InitData succeeds, yet
        /// Window_Loaded, RefreshShowData and the button handlers all dereference it.
        /// </summary>
        public GardaViaHistoryViewModel vm;

        /// <summary>
        /// Replaced in the constructor by the passed node cast to GroupNode, so it ends up null for
        /// person chats or when no node is given; the group-only receipt and unread methods return
        /// early when it is null.
        /// </summary>
        GroupNode groupNode = new GroupNode();

        #region CTor
        public ChartHistoryCtrl(NodeBase node = null)
        {
            InitializeComponent();
            this.Loaded += Window_Loaded;
            this.Unloaded += Window_Unloaded;

            // The as-cast gives null instead of throwing when node is not a GroupNode.
            groupNode = node as GroupNode;
        }

        /// <summary>
        /// Enter in the search box runs the same search as clicking the icon; that handler ignores
        /// its arguments, so passing nulls works, and marking the key handled keeps it from
        /// reaching other handlers.
        /// </summary>
        private void search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                imgSearch_MouseLeftButtonDown(null, null);
                e.Handled = true;
                
            }
        }
        #endregion

        #region  界面初始化数据

        /// <summary>
        /// Looks the peer up in the user manager first. If the group or user is unknown, it shows
        /// an error tip, returns false and leaves vm unset. On success it fixes contactViewType,
        /// which later decides between group and person handling.
        /// </summary>
        public bool InitData(string selfUserName, string otherUserBare, bool isGroup)
        {
            if (isGroup)
            {
                GroupNode group = GardaViaUserManager.GardaViaMnger.GetGroup(otherUserBare);
                if (group == null)
                {
                    DrariBex.Common.TipWindow.TipAlert tipAlertWindow =
                        new DrariBex.Common.TipWindow.TipAlert(DrariBex.Common.TipWindow.MessageBoxState.ERROR,
                            "无法找到该群组的聊天记录", Application.Current.MainWindow);
                    tipAlertWindow.ShowDialog();

                    return false;
                }
                contactViewType = ContactViewType.GroupHisHuiHua;
            }
            else
            {
                UserNode imUser = GardaViaUserManager.GardaViaMnger.GetImUser(otherUserBare, "");
                if (imUser == null)
                {
                   TipAlert tipAlertWindow =
                        new TipAlert(MessageBoxState.ERROR,
                            "无法找到与对方的聊天记录", Application.Current.MainWindow);
                    tipAlertWindow.ShowDialog();

                    return false;
                }

                contactViewType = ContactViewType.PersonHisHuiHua;
            }

            // Created only after the lookup succeeds, with the view type chosen above.
            vm = new GardaViaHistoryViewModel(selfUserName, otherUserBare, contactViewType);
            this.DataContext = vm;
            return true;
        }



        /// <summary>
        /// Relies on InitData having run, because vm and contactViewType are read here. Sets up the
        /// chart surface and contact node, works out the request type and user id for the date
        /// picker, then subscribes to its date changes.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Manual sync is offered only on the IM passway; other passways hide the button.
            if (IMSelector.Instance.isIM == DrariBex.Core.IMPassway.IM)
            {
                btnSyncMessage.Visibility = Visibility.Visible;
            }
            else
            {
                btnSyncMessage.Visibility = Visibility.Collapsed;
            }
            

            InitCharBase(griWebChart);

            SetContactNodeBase(vm, contactViewType);

            // A person chat queries as "friend" under the logged-in user's id. A group chat
            // queries as "group" and, when the group node is known, under the id that
            // GetRealUserId returns.
            string type = "friend";
            string userId = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId;
            if (contactViewType == ContactViewType.GroupHisHuiHua)
            {
                type = "group";
                if (groupNode !=null)
                {
                    userId = groupNode.GetRealUserId();
                }
            }
            InitBrowser();
            // Setting IsChecked raises the Checked event when the button was not already checked,
            // which loads all records through AllMessage_Checked.
            bdrAllMessage.IsChecked = true;
            myDatePickControl.SetTypeAndToid(type, vmContactNode.Id, userId);
            // Removed again in Window_Unloaded, so a control that loads twice does not get the
            // event twice.
            myDatePickControl.RefreshShowData += RefreshShowData;

        }

        /// <summary>
        /// Does nothing until the control is loaded. Local data is tried first. Only when
        /// RefrshCurrentMsgData reports no match for the date does it fetch that day from the
        /// server, write the results into the local database and reload from the database.
        /// </summary>
        private void RefreshShowData(DateTime selectCalendarDate)
        {
            if (this.IsLoaded)
            {
                string selectDate = DateTimeConverterHelper.DataBaseTimeFormate(selectCalendarDate);
                if (selectDate != null)
                {
                    if (!RefrshCurrentMsgData(selectDate))
                    {
                        //查询聊天记录
                        SyncChartRecordMsg chartRecord = null;
                        FensaVioProxy syncProxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);
                        List<DT_MessageHistoryRecord> addList = new List<DT_MessageHistoryRecord>();
                        List<DT_MessageHistoryRecord> deleteList = new List<DT_MessageHistoryRecord>();


                        DateTime serverTime;
                        // The query window covers the whole selected day: startTime is moved to
                        // the following midnight, and endTime is one tick before it. For a day D
                        // at 00:00, the window runs from D 00:00 to D 23:59:59.9999999.
                        DateTime startTime = DateTime.Parse(selectDate);
                        startTime = startTime.AddDays(1);
                        DateTime endTime = startTime.AddTicks(-1);

                        // Server time is read before the fetch and passed on as the update stamp
                        // for the batch write.
                        serverTime = DrariBex.Core.ServerTimer.Timer.CurrentTime;


                        long startTicks = DateTimeConverterHelper.GetDateTimeTicks(DateTime.Parse(selectDate));
                        long endTicks = DateTimeConverterHelper.GetDateTimeTicks(endTime);
                        long updateTime = DateTimeConverterHelper.GetDateTimeTicks(serverTime);

                        // Same type and user id rule as in Window_Loaded, but chosen from isGroup
                        // instead of contactViewType.
                        string type = "friend";
                        string userId = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId;
                        if (isGroup)
                        {
                            type = "group";
                            if (groupNode != null)
                            {
                                userId = groupNode.GetRealUserId();
                            }
                        }

                        //不进行本地差异化更新
                        if (syncProxy.GetCharRecordsByDate(userId, vmContactNode.Id, type, startTicks, endTicks, 1, 5000, out chartRecord))
                        {
                            // Each server record is parsed and converted. Withdraw system messages
                            // become deletions; everything else becomes an insert or update. Both
                            // lists then go to the database in a single batch call.
                            if (chartRecord != null)
                            {
                                foreach (var history_record in chartRecord.list)
                                {
                                    bool isSelfMsg = false;
                                    // The sender id is compared as text with the logged-in IM user
                                    // id to mark the user's own messages.
                                    if (history_record.fid.ToString() == GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId)
                                        isSelfMsg = true;
                                    GardaViaMsgRecord syMsgRecord = null;

                                    string recordJson = history_record.msg;
                                    if (isGroup)
                                    {
                                        // Group message text carries extra characters after the
                                        // JSON, so everything from the last "[$#" marker onward is
                                        // cut off before parsing; for {"a":1}[$#x only {"a":1} is
                                        // parsed.
                                        recordJson = history_record.msg.Substring(0, history_record.msg.LastIndexOf("[$#"));//json后面附带额外字串
                                    }
                                    history_record.record = JsonHelper.FromJson<GardaViaMsgRecord>(recordJson);
                                    syMsgRecord = history_record.record;

                                    // scrq is a count of seconds since the Unix epoch. Multiplying
                                    // by ten million turns it into ticks, and a fixed eight hours
                                    // is added. For scrq 60 the time part reads 8:1:0.0, because
                                    // the fields are not zero-padded.
                                    serverTime = new DateTime(1970, 1, 1);
                                    serverTime = serverTime.AddTicks(history_record.scrq * 10000000);
                                    DateTime scrqTime = serverTime.AddHours(8);
                                    string scrq =
                                        $"{scrqTime.Year}/{scrqTime.Month}/{scrqTime.Day} {scrqTime.Hour}:{scrqTime.Minute}:{scrqTime.Second}.{scrqTime.Millisecond}";
                                    string myName;
                                    string myJid;
                                    // In a group, the sender's name and jid come from the server
                                    // record. In a person chat, the name comes from the parsed
                                    // message and the jid is the contact's.
                                    if (isGroup)
                                    {
                                        myName = history_record.name;
                                        myJid = XFMainConfig.GetJid(history_record.fid.ToString()).Bare;
                                    }
                                    else
                                    {
                                        myName = syMsgRecord.userName;
                                        myJid = XFMainConfig.GetJid(vmContactNode.Id).Bare;
                                    }


                                    // A system message of type Withdraw is converted into an entry
                                    // for deleteList and skipped for adding. A null conversion
                                    // result is dropped in both branches.
                                    if (syMsgRecord.sys == 1)
                                    {
                                        //系统消息
                                        if (syMsgRecord.extras != null && syMsgRecord.extras.sysType ==
                                            GardaViaSysType.Withdraw)
                                        {
                                            DT_MessageHistoryRecord deleteRecord =
                                                RecordConvertHelper.SycmrToDTRecord(syMsgRecord, scrq, isSelfMsg, myJid,
                                                    myName,
                                                    history_record.msg_id, isGroup,
                                                    XFMainConfig.GetJid(vmContactNode.Id).Bare, recordJson, vm.ContactVM.Name);
                                            if (deleteRecord != null)
                                            {
                                                deleteList.Add(deleteRecord);
                                            }
                                            continue;
                                        }

                                    }

                                    DT_MessageHistoryRecord addRecord =
                                        RecordConvertHelper.SycmrToDTRecord(syMsgRecord, scrq, isSelfMsg, myJid, myName,
                                            history_record.msg_id, isGroup,
                                            XFMainConfig.GetJid(vmContactNode.Id).Bare, recordJson, vm.ContactVM.Name);
                                    if (addRecord != null)
                                    {
                                        addList.Add(addRecord);
                                    }

                                }

                                //添加聊天记录
                                DataBaseManager.BatchInsertOrUpdateMessageHistory(addList, deleteList, XFMainConfig.GetJid(vmContactNode.Id).Bare, updateTime.ToString());
                            }

                        }
                        // Runs whether or not the fetch succeeded, so the view is refreshed from
                        // whatever the database now holds.
                        RefrshCurrentMsgData(selectDate);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the first page for the date through the view model and rebuilds the view from it.
        /// Returns true when the first loaded message falls on the selected date, or when nothing
        /// loaded and IsMsgDeleted reports the conversation as cleared. A false result makes
        /// RefreshShowData fetch from the server.
        /// </summary>
        private bool RefrshCurrentMsgData(string selectDate)
        {
            bool success = false;
                vm.MsgDataList = vm.GetHistoryData(selectDate, null, limit, 0, false, true);
            vm.CurrentMsgData.Clear();
            chartHelper.ClearDocument();
            // Resetting CurrentTime to the epoch puts the reference time before any message, so
            // the first message passes the more-than-60-seconds divider test used in
            // btnExport_Click.
            vm.CurrentTime = new DateTime(1970, 1, 1);
            vmGardaViaHistory.PageState = PageStateType.Top;
            if (vm.MsgDataList != null && vm.MsgDataList.Count != 0)
            {
                // Only the first message's date is compared, as a short date string. If it
                // differs, the shown list stays empty even though MsgDataList was loaded.
                DateTime messageTime = DateTime.Parse(vm.MsgDataList[0].DateTime);
                DateTime selectDateTime = DateTime.Parse(selectDate);
                if (messageTime.ToShortDateString() == selectDateTime.ToShortDateString())
                {
                    success = true;
                    foreach (GardaViaMessageItemViewModel item in vm.MsgDataList)
                    {
                        vm.CurrentMsgData.Add(item);
                    }
                    chartHelper.ScrollToTop();
                }
            }
            else //服务器为空,清空了对话
            {
                if (vm.IsMsgDeleted(selectDate, null, limit, 0, false))
                {
                    success = true;
                }
            }
            return success;
        }

        /// <summary>
        /// Pairs with the subscription made in Window_Loaded.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            myDatePickControl.RefreshShowData -= RefreshShowData;
        }


        #endregion

        #region  Button Hanlder

        /// <summary>
        /// Exports only the messages currently in vm.CurrentMsgData, not the whole history. It
        /// creates a folder named after the contact under the chosen path, containing a picture
        /// subfolder for avatars and icons and an HTML page named after the contact. The export is
        /// logged first when the logger asks for it.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.ExportHistory))
            {
                BigDataLogger.LoggerInstance.DoLog(EventIds.ExportHistory, ModuleIds.MessageModule,
                    "", vm.ContactVM.Id, contactID, "", "");
            }
            System.Windows.Forms.FolderBrowserDialog saveFilePath = new System.Windows.Forms.FolderBrowserDialog();
            // Path.GetFileName keeps only the part after the last path separator, in case the
            // contact name contains one.
            string filename = Path.GetFileName(vm.ContactVM.Name + ".html");
            string strfolder = vm.ContactVM.Name + "_聊天记录";


            if (saveFilePath.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                StringBuilder bodyString = new StringBuilder();

                Directory.CreateDirectory(saveFilePath.SelectedPath + "\\" + strfolder);
                string folderpath = saveFilePath.SelectedPath + "\\" + strfolder + "\\picture";
                if (!Directory.Exists(folderpath))
                {
                    Directory.CreateDirectory(folderpath);
                }

                // Maps each source avatar URI to its relative path in the export, so each distinct
                // avatar is copied once and later messages reuse the mapping.
                Dictionary<string, string> imgUriDict = new Dictionary<string, string>();


                //文件类型文件夹
                if (!Directory.Exists(folderpath + "\\FileType"))
                {
                    Directory.CreateDirectory(folderpath + "\\FileType");
                }
                // Icons from the application's FileType folder are copied into picture\FileType,
                // overwriting existing copies; link.png is also copied into a FileType folder next
                // to the page.
                if (Directory.Exists(System.Windows.Forms.Application.StartupPath + "\\FileType"))
                {
                    var filepathes =
                        Directory.GetFiles(System.Windows.Forms.Application.StartupPath + "\\FileType");
                    foreach (var filepath in filepathes)
                    {
                        File.Copy(filepath, folderpath + "\\FileType\\" + Path.GetFileName(filepath), true);
                    }
                }

                //链接类型
                string anchorFileName =
                    System.Windows.Forms.Application.StartupPath + "\\FileType\\link.png";
                if (File.Exists(anchorFileName))
                {
                    var anchorDir = saveFilePath.SelectedPath + "\\" + strfolder + "\\FileType";
                    if (!Directory.Exists(anchorDir))
                    {
                        Directory.CreateDirectory(anchorDir);
                    }
                    File.Copy(anchorFileName,
                        saveFilePath.SelectedPath + "\\" + strfolder + "\\FileType\\link.png", true);
                }

                foreach (GardaViaMessageItemViewModel item in vm.CurrentMsgData)
                {
                    if (item != null && chartHelper != null)
                    {
                        // A time divider is added when the message is older than CurrentTime or
                        // more than 60 seconds after it, and CurrentTime then moves to the
                        // message. With CurrentTime at 10:00:00, a message at 10:00:45 gets no
                        // divider and one at 10:01:30 gets one. A time that fails to parse stays
                        // DateTime.MinValue and so counts as older.
                        DateTime sendTime;
                        DateTime.TryParse(item.DateTime, out sendTime);
                        //过去之后，或者时间超过了60秒，都添加时间分割线
                        if (sendTime < vm.CurrentTime || sendTime.Subtract(vm.CurrentTime) > TimeSpan.FromSeconds(60))
                        {
                            vm.CurrentTime = sendTime;
                            bodyString.Append(chartHelper.GetReceiveTimeMsgStringForExport(Guid.NewGuid().ToString(), vm.CurrentTime));
                        }

                        List<NodeBase> lstCollect = null;
                        if (vmContactNode.Children != null)
                        {
                            lstCollect = vmContactNode.Children.ToList();
                        }
                        MessageHandleBase messageHandle =
                            ChatMessageFactory.GetChatMessageHandle(item, chartHelper, lstCollect, vmGardaViaHistory.KeyText);

                        messageHandle.SetHandle(isGroup, false, true, false);

                        if (!imgUriDict.Keys.Contains(messageHandle.header))
                        {
                            string sourcePath = messageHandle.header.Replace("file:///", "");

                            string newFilename = Path.GetFileName(sourcePath);

                            string newPath = folderpath + "\\" + newFilename;
                            if (File.Exists(sourcePath))
                            {
                                File.Copy(sourcePath, newPath, true);
                            }


                            imgUriDict.Add(messageHandle.header, "./picture/" + newFilename);
                        }

                        // From here on the handler's header is the relative path, so the exported
                        // HTML refers to the copy.
                        messageHandle.header = imgUriDict[messageHandle.header];

                        bodyString.Append(messageHandle.GetExportMessage());
                    }
                }




                // The template is a composite format string: {0} receives the head (title, inlined
                // CSS, script) and {1} the collected body. Any other literal braces in the
                // template therefore have to be doubled for string.Format.
                StringBuilder htmlStringBuilder = new StringBuilder();
                string htmlContent = File.ReadAllText(HtmlTextHelper.ExportHtmlTemplatePath);
                string input = File.ReadAllText(HtmlTextHelper.ExporrtCssStylePath);
                StringBuilder headBuilder = new StringBuilder();
                // The contact name is HTML-encoded before it goes into the title tag.
                string titleName = System.Net.WebUtility.HtmlEncode(vm.ContactVM.Name);
                if (isGroup)
                {
                    headBuilder.AppendFormat("<title>群组{0}的聊天记录</title>", titleName);
                }
                else
                {
                    headBuilder.AppendFormat("<title>与{0}的聊天记录</title>", titleName);
                }


                headBuilder.AppendFormat("<style type=\"text/css\">{0}</style>", input);

                headBuilder.Append(HtmlTextHelper.JavaScriptString);


                htmlStringBuilder.AppendFormat(htmlContent, headBuilder, bodyString);



                using (FileStream streamWriter =
                    File.Open(saveFilePath.SelectedPath + "\\" + strfolder + "\\" + filename, FileMode.Create))
                {
                    var bytes = Encoding.UTF8.GetBytes(htmlStringBuilder.ToString());
                    //导出开头BOM编码，需要补上
                    var bomBytes = new byte[] { 0xEF, 0xBB, 0xBF };
                    // Encoding.UTF8.GetBytes emits no byte order mark, so the three BOM bytes are
                    // written first by hand.
                    streamWriter.Write(bomBytes, 0, bomBytes.Length);
                    streamWriter.Write(bytes, 0, bytes.Length);
                    streamWriter.Close();
                }
                TipAlert.ShowTipAlert(MessageBoxState.SUCCESS, "导出成功", this.GetOwner());
            }

        }



        /// <summary>
        /// After logging, asks for confirmation. Only a true dialog result clears the view, deletes
        /// the local history through the view model and sends a clear-message request for the
        /// contact.
        /// </summary>
        private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.DeleteHistory))
            {
                BigDataLogger.LoggerInstance.DoLog(EventIds.DeleteHistory, ModuleIds.MessageModule,
                    "", vm.ContactVM.Id,contactID, "", "");
            }

            Window owner = new TipAlert(
                DrariBex.Common.TipWindow.MessageBoxState.QUESTION,
                "确定要删除所有历史记录吗",this.GetOwner());
            owner.ShowDialog();
            if (owner.DialogResult == true)
            {
                vm.CurrentMsgData.Clear();
                chartHelper.ClearDocument();
                vm.CurrentTime = new DateTime(1970, 1, 1);
                vm.DeleteAll();
                XMessageManager.MessageMnger.SendMsg_ClearMessage(vmContactNode.Id);
            }

        }

        #endregion




        private void imgSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // searchText is overwritten even when the box is blank, but the search only runs for
            // non-blank text.
            searchText = search.Text;
            if (String.IsNullOrWhiteSpace(searchText))
            {
                return;
            }
            SearchRecord();
            
        }
        private void AllMessage_Checked(object sender, RoutedEventArgs e)
        {
            GetAllRecord();
        }

        private void ImageMessage_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectTypeRecord(MessageFilterType.Image);
        }

        private void FileMessage_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectTypeRecord(MessageFilterType.File);
        }

        private void LinkMessage_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectTypeRecord(MessageFilterType.Link);
        }

        private void btnReturn_Click(object sender, RoutedEventArgs e)
        {
            GetReturnRecord();
        }

        /// <summary>
        /// Detaches MsgCollectionChanged from the contact's chat view model before closing the host
        /// window.
        /// </summary>
        private void btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (vmContactNode != null && vmContactNode.ChartVM != null)
            {
                vmContactNode.ChartVM.MsgCollectionChanged -= MsgCollectionChanged;
            }
            this.CloseOwner();
        }


        #region 消息记录折叠
        
        /// <summary>
        /// Start and End call GetHistoryMessage with no time bound, differing only in the flag and
        /// page state, the same pair Pre and Next use.
        /// </summary>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            GetHistoryMessage(null, null, false, PageStateType.Top);           
        }

        /// <summary>
        /// Anchors the request on the time of the earliest message shown; nothing happens on an
        /// empty page.
        /// </summary>
        private void btnPre_Click(object sender, RoutedEventArgs e)
        {
            if (vm.CurrentMsgData.Count > 0)
            {
                GardaViaMessageItemViewModel msg = vm.CurrentMsgData[0];
                GetHistoryMessage(null, msg.DateTime, true, PageStateType.Bottom);
            }
        }

        /// <summary>
        /// Anchors the request on the time of the latest message shown, again only when the page
        /// has messages.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (vm.CurrentMsgData.Count > 0)
            {
                GardaViaMessageItemViewModel msg = vm.CurrentMsgData[vm.CurrentMsgData.Count - 1];
                GetHistoryMessage(msg.DateTime, null, false, PageStateType.Top);
            }
        }

        private void btnEnd_Click(object sender, RoutedEventArgs e)
        {
            GetHistoryMessage(null, null, true, PageStateType.Bottom);
        }
        #endregion


        //立即同步接口
        private void btnSyncMessage_Click(object sender, RoutedEventArgs e)
        {
            // The sync request is the contact id and a chat type joined by a comma: "1" for a
            // person, "2" for a group. A group with id g7 sends "g7,2".
            string chatType = "1";

            //发送1表示人聊天，需要传类型
            if (isGroup)
            {
                chatType = "2";
            }
            XMessageManager.MessageMnger.SendMsg_SyncMessage(vmContactNode.Id + "," + chatType);
        }

        /// <summary>
        /// Runs only for groups. The work, which may make network calls, goes to a new thread with
        /// the message uuid as its argument.
        /// </summary>
        public override void ShowWhoMissedMsg(string uuid)
        {
            if (groupNode != null)
            {
                System.Threading.Thread t = new System.Threading.Thread(ShowWhoMissedMsgMethod);
                t.Start(uuid);

            }
        }


        //未阅读人数需求 - 需要角色是老师
        private bool BNeedShowUnRead()
        {
            // Defaults to false and stays false without a group node. A single-identity user
            // always gets true. A multi-identity user gets whatever RoleHelper.BTeacherRole says
            // about the group role, which is fetched and stored on the group node when it is
            // blank.
            bool needShowUnReadCount = false;//默认不显示

            if (groupNode == null)
            {
                return needShowUnReadCount;
            }

            if (GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.isMultipleIdentities)
            {
                if (string.IsNullOrWhiteSpace(groupNode.Role))
                {
                    //如果没有本组的角色信息，马上获取
                    FensaVioProxy syncProxy = new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem);

                    // The part of the id before the first colon is sent to the identity query; an
                    // id of "c12:3" is sent as "c12". Role and identity are stored only when the
                    // reply carries an identity, so a failed call leaves Role blank and the query
                    // is repeated on the next check.
                    string explainId = groupNode.Id;
                    if (explainId != null && explainId.Contains(":"))
                    {
                        explainId = explainId.Split(':')[0];//当前用户可能教室和班级两个群          
                    }
                    GroupIdentifyReturnData groupIdentify = null;
                    if (syncProxy.GetGroupIdentity(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId, explainId, groupNode.FieldId.ToString(), out groupIdentify))
                    {
                        if (groupIdentify != null && groupIdentify.Identity != null)
                        {
                            groupNode.Role = groupIdentify.Identity.role;//真实角色
                            groupNode.RealIdentifyData = groupIdentify.Identity;
                        }
                    }
                }


                needShowUnReadCount = RoleHelper.BTeacherRole(groupNode.Role);
            }
            else //如果是单角色用户，可以认为内置为教师角色
            {
                needShowUnReadCount = true;
            }

            return needShowUnReadCount;
        }

        /// <summary>
        /// Gated on the role check. On the Tigase passway, counts come straight from the local
        /// receipt table, are pushed to the chart and are queued again with NeedUpdate set to "-1".
        /// Otherwise, the chat's message list is handed to updateUnReadCount on a new thread.
        /// </summary>
        public void UpdateGroupReadedMethod()
        {

            if (!BNeedShowUnRead()) //未阅读人数需求 - 需要角色是老师
                return;

            if (IMSelector.Instance.isIM == DrariBex.Core.IMPassway.Tigase)
            {

                List<GardaViaGroupReceiptRecord> groupInfo = DrariBex.Core.DataBaseManager.GetReceiptInfoByGroupID(groupNode.Id);
                if (groupInfo != null)
                {
                    foreach (var record in groupInfo)
                    {
                        chartHelper.UpdateGroupdMsgUnreadCount(record.UUID, record.UnreadCount, true);
                        record.NeedUpdate = "-1";
                    }
                    DrariBex.Core.DataBaseManager.AddGroupReceiptListToQueue(groupInfo);
                }


            }
            else if (vmContactNode != null && vmContactNode.ChartVM != null)
            {

                // Passes the chat view model's Messagelist collection itself to the worker thread.
                System.Threading.Thread t = new System.Threading.Thread(updateUnReadCount);
                t.Start(vmContactNode.ChartVM.Messagelist);

            }

        }



        /// <summary>
        /// Runs on a worker thread, so chart updates go through Dispatcher.Invoke. Any exception
        /// ends the method without further action.
        /// </summary>
        private void updateUnReadCount(object obj)
        {
            try
            {
                if (!BNeedShowUnRead()) //未阅读人数需求 - 需要角色是老师
                    return;

                ObservableCollection<GardaViaMessageItemViewModel> messageList = obj as ObservableCollection<GardaViaMessageItemViewModel>;
                if (messageList != null)
                {
                    IMServer_SDK.IMApiClass.GetGroupUnreadCountResponse groupUnreadInfo = null;

                    // Only sent messages that have a UUID are queried. They are joined with commas
                    // and no trailing comma, so UUIDs a and b give "a,b".
                    StringBuilder sb = new StringBuilder();
                    bool bFirst = true;

                    if (messageList != null)
                    {
                        //查询是发送的消息，服务器才会记录下群人
                        foreach (GardaViaMessageItemViewModel item in messageList)
                        {
                            if (!string.IsNullOrWhiteSpace(item.UUID) && item.IsSend)
                            {
                                if (!bFirst)
                                {
                                    sb.Append(",");
                                }

                                bFirst = false;
                                sb.Append(item.UUID);
                            }

                        }



                        // For each returned entry with a message id, the chart's count is updated
                        // on the UI thread and a receipt record is queued. The third argument is
                        // true except on the IM passway.
                        if (IMService.GetUnreadCount(groupNode.Id, sb.ToString(), ref groupUnreadInfo))//计算未读消息数
                        {
                            List<GardaViaGroupReceiptRecord> groupInfo = new List<GardaViaGroupReceiptRecord>();

                            foreach (var item in groupUnreadInfo.data)
                            {
                                if (!string.IsNullOrWhiteSpace(item.messageId))
                                {
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        bool bIsIm = DrariBex.Core.IMSelector.Instance.isIM == DrariBex.Core.IMPassway.IM;
                                        chartHelper.UpdateGroupdMsgUnreadCount(item.messageId, item.unReadCount, !bIsIm);
                                    }));


                                    GardaViaGroupReceiptRecord record = new GardaViaGroupReceiptRecord();
                                    record.GroupId = groupNode.Id;
                                    record.UnreadCount = item.unReadCount;
                                    record.UUID = item.messageId;
                                    groupInfo.Add(record);
                                }
                            }
                            DrariBex.Core.DataBaseManager.AddGroupReceiptListToQueue(groupInfo);
                        }
                    }
                }

            }
            catch (Exception)
            {
            }

        }


        /// <summary>
        /// Runs on the thread started by ShowWhoMissedMsg. On the IM passway it refreshes the
        /// counts, asks the server who read the message, queues the unread count and updates the
        /// chart. Otherwise it reads the stored receipt. The popup is then filled and opened on the
        /// UI thread.
        /// </summary>
        public void ShowWhoMissedMsgMethod(object obj)
        {
            if (!BNeedShowUnRead()) //未阅读人数需求 - 需要角色是老师
                return;
            
            string uuid = obj as string;
            if (string.IsNullOrWhiteSpace(uuid))
            {
                return;
            }
            GardaViaGroupReceiptRecord groupReceipt = null;
            if (IMSelector.Instance.isIM == DrariBex.Core.IMPassway.IM)
            {
                UpdateGroupReadedMethod();

                IMServer_SDK.IMApiClass.StatisticsListResponse data;
                if (IMService.StatisticsMessageRead(groupNode.Id, uuid, out data))
                {
                    groupReceipt = new GardaViaGroupReceiptRecord();
                    StringBuilder sb = new StringBuilder();
                    StringBuilder sbRead = new StringBuilder();                  

                    // MemberList lists readers and then non-readers, while ReadedList lists only
                    // readers, each id followed by a comma. Reader u1 and non-readers u2 and u3
                    // give "u1,u2,u3," and "u1," with UnreadCount 2.
                    foreach (var item in data.data.readList)
                    {
                        sb.Append(item.userId + ",");
                        sbRead.Append(item.userId + ",");
                    }
                    foreach (var item in data.data.unReadList)
                    {
                        sb.Append(item.userId + ",");
                    }
                    // With both lists empty, the group's member string is used instead, and the
                    // unread count is the child count minus one.
                    if (sb.Length == 0)
                    {
                        string currentType = "";
                        groupReceipt.MemberList = groupNode.GetMemberString(ref currentType);
                        groupReceipt.UnreadCount = groupNode.Children.Count - 1;
                    }
                    else
                    {
                        groupReceipt.ReadedList = sbRead != null ? sbRead.ToString() : null;
                        groupReceipt.MemberList = sb.ToString();
                        groupReceipt.UnreadCount = data.data.unReadList.Length;
                    }

                    //未读人数
                    int unReadCount = data.data.unReadList.Count();
                    if (unReadCount < 0)
                    {
                        unReadCount = 0;
                    }
                    // A separate record holding only uuid, group and unread count is queued;
                    // groupReceipt is kept for the popup.
                    List<GardaViaGroupReceiptRecord> groupInfo = new List<GardaViaGroupReceiptRecord>();
                    var qeceiptRecord = new GardaViaGroupReceiptRecord();
                    qeceiptRecord.UnreadCount = unReadCount;
                    qeceiptRecord.UUID = uuid;
                    qeceiptRecord.GroupId = groupNode.Id;
                    groupInfo.Add(qeceiptRecord);
                    DrariBex.Core.DataBaseManager.AddGroupReceiptListToQueue(groupInfo);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        //直接传回未读的数据
                        bool bIsIm = DrariBex.Core.IMSelector.Instance.isIM == DrariBex.Core.IMPassway.IM;
                        chartHelper.UpdateGroupdMsgUnreadCount(uuid, unReadCount,!bIsIm);
                    }));
                }

            }
            else
            {
                // A stored receipt without a member list falls back to the group's member string,
                // with the child count minus one as its unread count.
                groupReceipt = DataBaseManager.GetGroupReceiptInfo(uuid);

                string currentType = "";
                if (string.IsNullOrWhiteSpace(groupReceipt.MemberList))
                {
                    groupReceipt.MemberList = groupNode.GetMemberString(ref currentType);
                    groupReceipt.UnreadCount = groupNode.Children.Count - 1;
                }
            }
            if (groupReceipt == null)
            {
                return;
            }
            // The popup is a UI element, so it is filled and opened through the Dispatcher.
            this.Dispatcher.Invoke(new Action(() =>
            {
                WhoMissUC.PrepareToShow(groupReceipt, groupNode);
                MsgPopup.IsOpen = true;
            }));


        }
    }
}
