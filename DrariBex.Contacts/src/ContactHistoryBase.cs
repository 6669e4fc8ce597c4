/*
 * Drives a chat-history view that loads stored messages into a history view model and renders them
 * into a web chart browser through chartHelper and per-message handles. SetContactNodeBase must
 * run first, because every other method reads vmGardaViaHistory and vmContactNode. After
 * LoadBrowserContent, each item added to CurrentMsgData is rendered by MsgCollectionChanged. Bulk
 * rebuilds that render items themselves unhook that handler around the loop and then hook it back.
 * PageState (Bottom, Search, BeforeAfter) and MessageFilter decide which cached list (MsgDataList,
 * SearchDataList, BeforeAfterDataList or a filtered list) refills the view. Before each refill,
 * the view is cleared and CurrentTime is reset to 1970-01-01.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using LoggerHelper;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.Node;
using DrariBex.Core.Helpers;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;
using DrariBex.Common.Helper;
using DrariBex.Contacts.ChatMessageHandle;
using DrariBex.Contacts.ViewModel;
using DrariBex.Common.TipWindow;

namespace DrariBex.Contacts
{
    public class ContactHistoryBase : ContactWindowBase
    {
        /// <summary>
        /// Page size passed to GetHistoryData as the row limit for each history load.
        /// </summary>
        protected int limit = 50;
        /// <summary>
        /// UUID of the search hit whose surrounding day is being shown, passed to every AddMessage
        /// call; cleared on return and at the start of each before/after lookup, so it stays empty
        /// when no search result matches.
        /// </summary>
        public string searchUUID = "";
        /// <summary>
        /// True only when the view model exists and the page is in Search state; the value is
        /// handed to each message handle through SetHandle.
        /// </summary>
        private bool isCheckBeforeAfter
        {
            get
            {
                if (vmGardaViaHistory != null && vmGardaViaHistory.PageState == PageStateType.Search)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Host grid for the chart browser; it must be set through InitCharBase before the
        /// dispatched add in InitOwnerBrowser runs.
        /// </summary>
        public System.Windows.Controls.Grid GriWebChart { get; set; }

        public void InitCharBase(Grid grid)
        {
            GriWebChart = grid;
        }

        /// <summary>
        /// Group history switches contactID to GroupId and sets isGroup, which later decides
        /// whether ShowWhoMissedMsg is wired and is passed to every message handle.
        /// </summary>
        public void SetContactNodeBase(GardaViaHistoryViewModel vmTemp, ContactViewType type)
        {
            vmGardaViaHistory = vmTemp;
            vmContactNode = vmGardaViaHistory.ContactVM;
            contactViewType = type;
            contactID = ObjectTypes.UserId;

            if (contactViewType == ContactViewType.GroupHisHuiHua)
            {
                contactID = ObjectTypes.GroupId;
                isGroup = true;
            }

            InitData(vmGardaViaHistory.ContactBare);
        }
        /// <summary>
        /// Removes the record from the rendered history first, then sends the delete notice for the
        /// same uuid through the message manager.
        /// </summary>
        public override void DeleteMsgMethod(string uuid)
        {
            RemoveRecordWithTime(uuid);
            DrariBex.Core.XMessage.XMessageManager.MessageMnger.SendMsg_HistoryDeleteRecord(uuid);
        }

        /// <summary>
        /// Only the grid insertion is queued on the dispatcher; the browser callbacks below are
        /// assigned at once, so they are in place before the browser becomes visible.
        /// </summary>
        public override void InitOwnerBrowser()
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    GriWebChart.Children.Add(webChartBrowser);
                }));
            // The string the browser passes is ignored; any "more" request loads the next older
            // page through GetMoreMessage.
            webChartBrowser.GetMoreMessage = str =>
            {
                GetMoreMessage();
            };

            webChartBrowser.His_BeforeAfter = ShowBeforeAfterMsgList;
            webChartBrowser.His_ScrollPos = ScrollPos;

            if (isGroup)
            {
                webChartBrowser.ShowWhoMissedMsg = ShowWhoMissedMsg;
            }
        }

        public override void LoadBrowserContent()
        {
            base.LoadBrowserContent();

            // From here on, every Add or Insert into CurrentMsgData renders itself, so code that
            // renders items directly must unhook this handler first to avoid drawing them twice.
            vmGardaViaHistory.CurrentMsgData.CollectionChanged += MsgCollectionChanged;
        }

        public override void InitMessageThread()
        {
            // Initial load: no time bounds, newest rows first, and the page starts in Bottom
            // state.
            GetHistoryMessage(null, null, true, PageStateType.Bottom);
        }

        /// <summary>
        /// MsgDataList and PageState are replaced even when the fetch returns nothing, but the
        /// displayed messages are only cleared and refilled when at least one row came back.
        /// </summary>
        public void GetHistoryMessage(string startTime, string endTime, bool isDesc, PageStateType pst)
        {
            // CurrentTime is the running time marker that AddHistoryMessage feeds through
            // SetCurrentTime; resetting it starts the marker over for the new document.
            vmGardaViaHistory.CurrentTime = new DateTime(1970, 1, 1);

            vmGardaViaHistory.MsgDataList = vmGardaViaHistory.GetHistoryData(startTime, endTime, limit, 0, isDesc, false);

            vmGardaViaHistory.PageState = pst;

            if (vmGardaViaHistory.MsgDataList != null && vmGardaViaHistory.MsgDataList.Count > 0)
            {
                vmGardaViaHistory.CurrentMsgData.Clear();
                chartHelper.ClearDocument();

                // Descending rows are re-added in reverse so the view reads oldest to newest, e.g.
                // fetched [t3, t2, t1] are added t1, t2, t3, each rendered by
                // MsgCollectionChanged.
                if (isDesc)
                {
                    //降序
                    for (int i = vmGardaViaHistory.MsgDataList.Count - 1; i >= 0; i--)
                    {
                        vmGardaViaHistory.CurrentMsgData.Add(vmGardaViaHistory.MsgDataList[i]);
                    }
                }
                else
                {
                    foreach (var item in vmGardaViaHistory.MsgDataList)
                    {
                        vmGardaViaHistory.CurrentMsgData.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 加载本地查看更多聊天记录
        /// </summary>
        public override void GetMoreMessage()
        {
            // The oldest displayed item, CurrentMsgData[0], is the anchor for the older-page
            // query, so nothing happens on an empty view.
            if (vmGardaViaHistory.CurrentMsgData != null && vmGardaViaHistory.CurrentMsgData.Count > 0)
            {
                // Unhooked because the prepended items are rendered below with isAddMore true; the
                // handler would otherwise render them again as plain appends.
                vmGardaViaHistory.CurrentMsgData.CollectionChanged -= MsgCollectionChanged;

                //搜索已经存在的UUID
                var existItemList = new List<string>();
                // UUIDs of chart messages whose DateTime equals the anchor's exact DateTime,
                // passed to GetMoreDBMessage as the list of already-present items.
                existItemList = vmContactNode.ChartVM.Messagelist.Where(item => item.DateTime == vmGardaViaHistory.CurrentMsgData[0].DateTime).Select(item => item.UUID).ToList();

                // Current filter name in lower case, e.g. MessageFilterType.Image gives "image";
                // the same string later selects the branch in isHasMoreMessage.
                var selectType = System.Enum.GetName(typeof(MessageFilterType), (int)vmGardaViaHistory.MessageFilter).ToLower();
                var list = GetMoreDBMessage(vmGardaViaHistory.CurrentMsgData[0], selectType, searchText, true, existItemList);
                if (list != null)
                {
                    var currentTime = new DateTime(1970, 1, 1);
                    var dataList = GetAddMoreList(vmGardaViaHistory.MessageFilter);

                    // Each kept item is inserted at index 0, so for a returned list [a, b, c] the
                    // view starts c, b, a, followed by what was already shown.
                    foreach (var msg in list)
                    {
                        // An item is dropped only when the filter is All and the search text is
                        // exactly "[" or "]", and that bracket is not left in the message after
                        // face tokens are stripped.
                        if (vmGardaViaHistory.MessageFilter != MessageFilterType.All
                        || (searchText != "[" && searchText != "]") || IgnoreFaceUrl(msg.Msg).Contains(searchText))
                        {
                            dataList.Insert(0, msg);
                            vmGardaViaHistory.CurrentMsgData.Insert(0, msg);
                            // The local currentTime, starting at 1970-01-01, threads a separate
                            // time marker through this prepended batch and leaves
                            // vmGardaViaHistory.CurrentTime untouched.
                            AddHistoryMessage(msg, true, ref currentTime);
                        }
                    }
                }

                vmGardaViaHistory.CurrentMsgData.CollectionChanged += MsgCollectionChanged;
                chartHelper.ScrollViewToMoreMessage();

                // The last item of the returned list is the anchor for the next "more" check; for
                // the "all" filter isHasMoreMessage always returns false, so the marker is
                // removed.
                if (list != null && list.Count > 0 && isHasMoreMessage(list[list.Count - 1], selectType))
                {
                    chartHelper.AddMoreMessage();
                }
                else
                {
                    chartHelper.RemoveMoreMessage();
                }
            }
        }

        /// <summary>
        /// Maps the filter to the cached list that receives prepended items; any value other than
        /// the four listed yields null.
        /// </summary>
        private ObservableCollection<GardaViaMessageItemViewModel> GetAddMoreList(MessageFilterType messageFilter)
        {
            ObservableCollection<GardaViaMessageItemViewModel> list = null;
            switch (messageFilter)
            {
                case MessageFilterType.All:
                    return list = vmGardaViaHistory.SearchDataList;
                case MessageFilterType.Image:
                    return list = this.vmGardaViaHistory.ImageDataList;
                case MessageFilterType.File:
                    return list = this.vmGardaViaHistory.FileDataList;
                case MessageFilterType.Link:
                    return list = this.vmGardaViaHistory.LinkDataList;
                default:
                    return list;
            }
        }

        /// <summary>
        /// Strips every bracketed face token listed in the pattern, except one directly preceded by
        /// alt=' (the lookbehind), so a token inside an image alt attribute stays.
        /// </summary>
        public string IgnoreFaceUrl(string msg)
        {
            var reg = @"(?<!(alt='|alt='))(\[微笑\]|\[撇嘴\]|\[色\]|\[发呆\]|\[得意\]|\[流泪\]|\[害羞\]|\[闭嘴\]|\[睡\]|\[大哭\]|\[尴尬\]|\[发怒\]|\[调皮\]|\[呲牙\]|\[惊讶\]|\[难过\]|\[酷\]|\[冷汗\]|\[抓狂\]|\[吐\]|\[偷笑\]|\[愉快\]|\[白眼\]|\[傲慢\]|\[饿\]|\[困\]|\[惊恐\]|\[流汗\]|\[憨笑\]|\[大兵\]|\[奋斗\]|\[咒骂\]|\[疑问\]|\[安静\]|\[晕\]|\[疯了\]|\[衰\]|\[骷髅\]|\[敲头\]|\[再见\]|\[擦汗\]|\[抠鼻\]|\[鼓掌\]|\[糗大了\]|\[坏笑\]|\[左哼哼\]|\[右哼哼\]|\[哈欠\]|\[鄙视\]|\[委屈\]|\[快哭了\]|\[奸笑\]|\[亲亲\]|\[吓\]|\[可怜\]|\[菜刀\]|\[西瓜\]|\[啤酒\]|\[篮球\]|\[乒乓球\]|\[咖啡\]|\[饭\]|\[猪\]|\[鲜花\]|\[枯萎\]|\[爱心\]|\[心碎\]|\[蛋糕\]|\[闪电\]|\[地雷\]|\[刀\]|\[足球\]|\[瓢虫\]|\[便便\]|\[月亮\]|\[太阳\]|\[礼物\]|\[抱抱\]|\[强\]|\[弱\]|\[握手\]|\[胜利\]|\[抱拳\]|\[勾引\]|\[握拳\]|\[差劲\]|\[爱你\]|\[NO\]|\[OK\]){1}";
            if (Regex.IsMatch(msg, reg))
            {
                // Matches are taken from the original string, and Replace removes every occurrence
                // of the matched text, so a repeated token is gone after its first match.
                foreach (var match in Regex.Matches(msg, reg))
                {
                    msg = msg.Replace(match.ToString(), "");
                }
            }
            return msg;
        }

        /// <summary>
        /// Rebuilds the view from the search results. The items render through the collection
        /// handler, and an empty result leaves the view cleared and shows a dialog.
        /// </summary>
        public void SearchRecord()
        {
            vmGardaViaHistory.CurrentMsgData.Clear();
            chartHelper.ClearDocument();
            vmGardaViaHistory.CurrentTime = new DateTime(1970, 1, 1);

            vmGardaViaHistory.SearchText(searchText);
            if (vmGardaViaHistory.SearchDataList != null && vmGardaViaHistory.SearchDataList.Count > 0)
            {
                vmGardaViaHistory.CurrentTime = new DateTime(1970, 1, 1);
                foreach (var item in vmGardaViaHistory.SearchDataList)
                {
                    vmGardaViaHistory.CurrentMsgData.Add(item);
                }

                // 是否有更多查询记录
                if (isHasMoreSearch(vmGardaViaHistory.SearchDataList[0]))
                {
                    chartHelper.AddMoreMessage();
                }
            }
            else
            {
                TipAlert alert = new TipAlert(MessageBoxState.OK, "搜索不到结果!", Application.Current.MainWindow, "消息");
                alert.ShowDialog();
            }
        }

        /// <summary>
        /// 是否有更多搜索记录
        /// </summary>
        /// <param name="sycmi"></param>
        /// <returns></returns>
        public bool isHasMoreMessage(GardaViaMessageItemViewModel sycmi, string selectType)
        {
            // Only the types "search", "image", "file" and "link" query the database; any other
            // type, including "all", returns false, and only "search" sends the search text.
            var isMore = false;
            if (selectType == "search")
            {
                isMore = DataBaseManager.IsHasMoreMessage(XFMainConfig.GetJid(vmContactNode.ImUserId).Bare, DateTimeConverterHelper.DateStringConvert(sycmi.DateTime), selectType, searchText);
            }
            else if (selectType == "image" || selectType == "file" || selectType == "link")
            {
                isMore = DataBaseManager.IsHasMoreMessage(XFMainConfig.GetJid(vmContactNode.ImUserId).Bare, DateTimeConverterHelper.DateStringConvert(sycmi.DateTime), selectType, "");
            }
            return isMore;
        }

        /// <summary>
        /// 是否有更多图片记录
        /// </summary>
        /// <param name="sycmi"></param>
        /// <returns></returns>
        public bool isHasMoreImage(GardaViaMessageItemViewModel sycmi)
        {
            // Asks the database, by the contact's bare JID and the item's converted time, whether
            // more image rows exist; the file and link checks below work the same way.
            var selectType = MessageFilterType.Image.ToString().ToLower();
            var isMore = DataBaseManager.IsHasMoreMessage(XFMainConfig.GetJid(vmContactNode.ImUserId).Bare, DateTimeConverterHelper.DateStringConvert(sycmi.DateTime), selectType, "");
            return isMore;
        }

        /// <summary>
        /// 是否有更多文件记录
        /// </summary>
        /// <param name="sycmi"></param>
        /// <returns></returns>
        public bool isHasMoreFile(GardaViaMessageItemViewModel sycmi)
        {
            var selectType = MessageFilterType.File.ToString().ToLower();
            var isMore = DataBaseManager.IsHasMoreMessage(XFMainConfig.GetJid(vmContactNode.ImUserId).Bare, DateTimeConverterHelper.DateStringConvert(sycmi.DateTime), selectType, "");
            return isMore;
        }

        /// <summary>
        /// 是否有更多链接记录
        /// </summary>
        /// <param name="sycmi"></param>
        /// <returns></returns>
        public bool isHasMoreLink(GardaViaMessageItemViewModel sycmi)
        {
            var selectType = MessageFilterType.Link.ToString().ToLower();
            var isMore = DataBaseManager.IsHasMoreMessage(XFMainConfig.GetJid(vmContactNode.ImUserId).Bare, DateTimeConverterHelper.DateStringConvert(sycmi.DateTime), selectType, "");
            return isMore;
        }

        /// <summary>
        /// 是否有更多搜索记录
        /// </summary>
        /// <param name="sycmi"></param>
        /// <returns></returns>
        public bool isHasMoreSearch(GardaViaMessageItemViewModel sycmi)
        {
            // Search check uses the type string "select" together with the current search text.
            var selectType = "select";
            var isMore = DataBaseManager.IsHasMoreMessage(XFMainConfig.GetJid(vmContactNode.ImUserId).Bare, DateTimeConverterHelper.DateStringConvert(sycmi.DateTime), selectType, searchText);
            return isMore;
        }

        public void GetAllRecord()
        {
            // Filter value 0 is treated as All, so calling this while already unfiltered does
            // nothing.
            if ((int)vmGardaViaHistory.MessageFilter != 0)
            {
                vmGardaViaHistory.MessageFilter = MessageFilterType.All;

                //从向前向谁返回有选择返回一部分，重新加载记录
                if (vmGardaViaHistory.PageState == PageStateType.BeforeAfter)
                {
                    // BeforeAfter state: re-adds the saved day list, lets the collection handler
                    // render it, then scrolls to the ToWhat element.
                    vmGardaViaHistory.CurrentMsgData.Clear();
                    chartHelper.ClearDocument();
                    if (vmGardaViaHistory.BeforeAfterDataList != null)
                    {
                        vmGardaViaHistory.CurrentTime = new DateTime(1970, 1, 1);

                        foreach (var item in vmGardaViaHistory.BeforeAfterDataList)
                        {
                            vmGardaViaHistory.CurrentMsgData.Add(item);
                        }
                        chartHelper.ScrollViewToElement(HrefType.ToWhat);
                    }
                }
                else if (vmGardaViaHistory.PageState == PageStateType.Search)
                {
                    //有选择的按搜索返回部分，重新加载搜索结果
                    vmGardaViaHistory.CurrentMsgData.Clear();
                    chartHelper.ClearDocument();
                    vmGardaViaHistory.CurrentTime = new DateTime(1970, 1, 1);
                    // Search state: renders the stored results directly with the handler unhooked,
                    // then restores the scroll position last reported by the browser through
                    // ScrollPos.
                    var currentTime = new DateTime(1970, 1, 1);
                    vmGardaViaHistory.CurrentMsgData.CollectionChanged -= MsgCollectionChanged;
                    foreach (var item in vmGardaViaHistory.SearchDataList)
                    {
                        vmGardaViaHistory.CurrentMsgData.Add(item);
                        AddHistoryMessage(item, false, ref currentTime);
                    }
                    vmGardaViaHistory.CurrentMsgData.CollectionChanged += MsgCollectionChanged;

                    //是否有更多查询记录
                    if (vmGardaViaHistory.SearchDataList.Count > 0 && isHasMoreSearch(vmGardaViaHistory.SearchDataList[0]))
                    {
                        chartHelper.AddMoreMessage();
                    }

                    chartHelper.SetScrollPosition(vmGardaViaHistory.ScrollPosition);
                }
                else
                {
                    // Any other state falls back to Bottom and re-adds the last history page in
                    // reverse, oldest first.
                    vmGardaViaHistory.PageState = PageStateType.Bottom;
                    vmGardaViaHistory.CurrentMsgData.Clear();
                    chartHelper.ClearDocument();
                    vmGardaViaHistory.CurrentTime = new DateTime(1970, 1, 1);

                    //降序
                    for (int i = vmGardaViaHistory.MsgDataList.Count - 1; i >= 0; i--)
                    {
                        vmGardaViaHistory.CurrentMsgData.Add(vmGardaViaHistory.MsgDataList[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Choosing the filter already active is ignored; otherwise the view is cleared even if the
        /// new type has no records, leaving it empty.
        /// </summary>
        public void GetSelectTypeRecord(MessageFilterType type)
        {
            if (vmGardaViaHistory.MessageFilter != type)
            {
                vmGardaViaHistory.MessageFilter = type;
                vmGardaViaHistory.CurrentMsgData.Clear();
                chartHelper.ClearDocument();

                var list = vmGardaViaHistory.GetSelectTypeRecord(type);
                if (list != null && list.Count > 0)
                {
                    vmGardaViaHistory.CurrentTime = new DateTime(1970, 1, 1);

                    foreach (var item in list)
                    {
                        vmGardaViaHistory.CurrentMsgData.Add(item);
                    }

                    //是否有更多查询记录
                    if (isHasMoreMessage(list[0], type.ToString().ToLower()))
                    {
                        chartHelper.AddMoreMessage();
                    }
                }
            }
        }

        /// <summary>
        /// Leaves before/after mode back to the search results, or leaves search back to the plain
        /// bottom history with the keyword cleared.
        /// </summary>
        public void GetReturnRecord()
        {
            searchUUID = "";

            //判断是从向前向后记录返回到向前俩个按钮之前状态
            if (vmGardaViaHistory.PageState == PageStateType.BeforeAfter)
            {
                // Returns to Search state and rebuilds the search results exactly as GetAllRecord
                // does, including the more-marker and the saved scroll position.
                vmGardaViaHistory.PageState = PageStateType.Search;
                vmGardaViaHistory.CurrentMsgData.Clear();
                chartHelper.ClearDocument();
                vmGardaViaHistory.CurrentTime = new DateTime(1970, 1, 1);
                var currentTime = new DateTime(1970, 1, 1);
                vmGardaViaHistory.CurrentMsgData.CollectionChanged -= MsgCollectionChanged;
                foreach (var item in vmGardaViaHistory.SearchDataList)
                {
                    vmGardaViaHistory.CurrentMsgData.Add(item);
                    AddHistoryMessage(item, false, ref currentTime);
                }
                vmGardaViaHistory.CurrentMsgData.CollectionChanged += MsgCollectionChanged;

                //是否有更多查询记录
                if (vmGardaViaHistory.SearchDataList.Count > 0 && isHasMoreSearch(vmGardaViaHistory.SearchDataList[0]))
                {
                    chartHelper.AddMoreMessage();
                }

                chartHelper.SetScrollPosition(vmGardaViaHistory.ScrollPosition);
            }
            else
            {
                vmGardaViaHistory.KeyText = "";
                vmGardaViaHistory.PageState = PageStateType.Bottom;
                vmGardaViaHistory.CurrentMsgData.Clear();
                chartHelper.ClearDocument();
                vmGardaViaHistory.CurrentTime = new DateTime(1970, 1, 1);

                if (vmGardaViaHistory.MsgDataList != null)
                {
                    //降序
                    for (int i = vmGardaViaHistory.MsgDataList.Count; i > 0; i--)
                    {
                        vmGardaViaHistory.CurrentMsgData.Add(vmGardaViaHistory.MsgDataList[i - 1]);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first new item of a change is rendered, and items with a blank ToUserBare are
        /// skipped.
        /// </summary>
        public override void MsgCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                GardaViaMessageItemViewModel msg = e.NewItems[0] as GardaViaMessageItemViewModel;
                // The local time value is a throwaway, since the non-add-more path of
                // AddHistoryMessage uses the view model's CurrentTime instead.
                var currentTime = new DateTime(1970, 1, 1);
                if (msg != null && string.IsNullOrWhiteSpace(msg.ToUserBare) == false)
                {
                    AddHistoryMessage(msg, false, ref currentTime);
                }
            }
        }

        /// <summary>
        /// A handle for the message is built from the factory with a snapshot of the contact's
        /// children (null when it has none) and the current KeyText. Hidden messages are skipped
        /// without touching any time marker.
        /// </summary>
        public void AddHistoryMessage(GardaViaMessageItemViewModel sycmi, bool isAddMore, ref DateTime dt)
        {
            if (chartHelper != null)
            {
                List<NodeBase> list = null;
                if (vmContactNode.Children != null)
                {
                    list = vmContactNode.Children.ToList();
                }

                var messageHandle = ChatMessageFactory.GetChatMessageHandle(sycmi, chartHelper, list, vmGardaViaHistory.KeyText);
                messageHandle.SetHandle(isGroup, isAddMore, true, isCheckBeforeAfter);

                if (messageHandle.isHidden != true)
                {
                    // For plain appends the view model's time marker is advanced before the
                    // message is added. For prepends the caller's dt is advanced only after
                    // AddMessage.
                    if (!isAddMore)
                    {
                        // Copied to a local because a property cannot be passed by ref, then
                        // written back.
                        var currentTime = vmGardaViaHistory.CurrentTime;
                        SetCurrentTime(isAddMore, sycmi, ref currentTime);
                        vmGardaViaHistory.CurrentTime = currentTime;
                    }
                    messageHandle.AddMessage(true, searchUUID);
                    if (isAddMore)
                    {
                        SetCurrentTime(isAddMore, sycmi, ref dt);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the browser-reported scroll position so returning to search results can restore
        /// it.
        /// </summary>
        private void ScrollPos(string pos)
        {
            vmGardaViaHistory.ScrollPosition = pos;
        }

        /// <summary>
        /// The uuid is looked up only among search results. On a match, that message's day is built
        /// as year-month-day without leading zeros, that day's messages are loaded, and drawing is
        /// queued on the dispatcher.
        /// </summary>
        private void ShowBeforeAfterMsgList(string uuid)
        {
            searchUUID = "";

            foreach (var msg in vmGardaViaHistory.SearchDataList)
            {
                if (msg.UUID == uuid)
                {
                    searchUUID = uuid;
                    //话单记录，根据时间点，查询聊天记录
                    DateTime dt = DateTime.Parse(msg.DateTime);
                    string currentDayString = dt.Year + "-" + dt.Month + "-" + dt.Day;
                    if (currentDayString != null)
                    {
                        vmGardaViaHistory.BeforeAfterDataList = vmGardaViaHistory.InitCurrentDayChartData(currentDayString);
                        Dispatcher.BeginInvoke(new Action<ObservableCollection<GardaViaMessageItemViewModel>>((list) =>
                        {
                            ShowBeforeAfterMsgMethod(list);
                        }), vmGardaViaHistory.BeforeAfterDataList);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the chart's scroll position before the document is cleared, and sets BeforeAfter
        /// state even when no day data came back.
        /// </summary>
        private void ShowBeforeAfterMsgMethod(ObservableCollection<GardaViaMessageItemViewModel> messageDatas)
        {
            chartHelper.SaveScrollPosition();
            vmGardaViaHistory.CurrentMsgData.Clear();
            chartHelper.ClearDocument();
            vmGardaViaHistory.CurrentTime = new DateTime(1970, 1, 1);

            //向前向后状态
            vmGardaViaHistory.PageState = PageStateType.BeforeAfter;
            if (messageDatas != null)
            {
                // Unhooked so each item is rendered once, by the direct AddHistoryMessage call in
                // the loop.
                vmGardaViaHistory.CurrentMsgData.CollectionChanged -= MsgCollectionChanged;
                var currentTime = new DateTime(1970, 1, 1);
                foreach (var item in messageDatas)
                {
                    vmGardaViaHistory.CurrentMsgData.Add(item);
                    AddHistoryMessage(item, false, ref currentTime);
                }

                vmGardaViaHistory.CurrentMsgData.CollectionChanged += MsgCollectionChanged;

                chartHelper.ScrollViewToElement(HrefType.ToWhat);
            }
        }

        /// <summary>
        /// Searches only the messages currently displayed; returns null when the uuid is not among
        /// them.
        /// </summary>
        protected override GardaViaMessageItemViewModel GetMsgByUUID(string uuid)
        {
            return vmGardaViaHistory.CurrentMsgData.FirstOrDefault(p => p.UUID == uuid);
        }
    }
}
