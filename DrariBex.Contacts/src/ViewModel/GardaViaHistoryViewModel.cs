/*
 * Backs a chat-history view for one contact or group, whose bare id is the key to every database
 * query. Its date-based, page-based, type-filtered and text-search loaders all fetch rows through
 * DBHelper or DataBaseManager. They fill the public message lists or return new collections.
 * PageState and MessageFilter set each other's visibility flags, so the return button and the date
 * list depend on the pair of values and not on either one alone. ContactBare and IsGroup must be
 * set, normally by the three-argument constructor, before any loader is called. DeleteAll wipes
 * the in-memory lists, the stored history and the per-contact media cache folders.
 */
using GalaSoft.MvvmLight;
using LoggerHelper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using DrariBex.Common.Helper;
using DrariBex.Core;
using DrariBex.Core.Node;
using DrariBex.Core.GardaVia;

namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// The per-category lists below are plain public fields. Code that replaces one of them raises
    /// no change notification, and only the properties with setters notify bound views.
    /// </summary>
    public class GardaViaHistoryViewModel : ViewModelBase
    {
        public DateTime CurrentTime = new DateTime(1970, 1, 1);
        private ContactViewType contactViewType;
        private Visibility retButtonVisibility = Visibility.Collapsed;
        private string selfUserName;
        private string contactBare;
        private ContactNodeBase contactVM;
        private PageStateType pageState;
        private MessageFilterType messageFilter;
        private Visibility dateListVisibility;
        private ObservableCollection<GardaViaMessageItemViewModel> currentMsgData
            = new ObservableCollection<GardaViaMessageItemViewModel>();
        public string ScrollPosition = "";

        private ObservableCollection<string> dateList = new ObservableCollection<string>();

        /// <summary>
        /// Only the two person view types and the two group view types resolve contactVM, through
        /// GetImUser or GetGroup. Any other type leaves contactVM null and IsGroup false, which
        /// later breaks SearchText's cast of ContactVM to read its Id.
        /// </summary>
        public GardaViaHistoryViewModel(string selfUserName, string otherUserBare, ContactViewType type)
        {
            SelfUserName = selfUserName;
            ContactBare = otherUserBare;
            this.contactViewType = type;
            if (contactViewType == ContactViewType.PersonHisHuiHua ||
                contactViewType == ContactViewType.PersonHuiHua)
            {
                IsGroup = false;
                contactVM = GardaViaUserManager.GardaViaMnger.GetImUser(otherUserBare, "");
                return;
            }
            if (contactViewType == ContactViewType.GroupHisHuiHua ||
                contactViewType == ContactViewType.GroupHuiHua)
            {
                IsGroup = true;
                contactVM = GardaViaUserManager.GardaViaMnger.GetGroup(otherUserBare);
            }
        }

        public GardaViaHistoryViewModel()
        {
        }

        public string SelfUserName
        {
            get { return selfUserName; }
            set
            {
                selfUserName = value;
                RaisePropertyChanged("SelfUserName");
            }
        }

        public bool IsGroup { get; set; }

        public string ContactBare
        {
            get { return contactBare; }
            set
            {
                contactBare = value;
                RaisePropertyChanged("ContactBare");
            }
        }

        public ContactNodeBase ContactVM
        {
            get { return contactVM; }
            set
            {
                contactVM = value;
                RaisePropertyChanged("ContactVM");
            }
        }

        /// <summary>
        /// In Bottom or Top the return button is hidden, and the date list is shown only when the
        /// filter is All; otherwise the date list keeps its current value. Every other state shows
        /// the return button and hides the date list. For example, with filter Image, setting
        /// Search gives a visible return button and a hidden date list.
        /// </summary>
        public PageStateType PageState
        {
            get { return pageState; }
            set
            {
                pageState = value;
                RaisePropertyChanged("PageState");
                if (pageState == PageStateType.Bottom ||
                    PageState == PageStateType.Top)
                {
                    RetButtonVisibility = Visibility.Collapsed;
                    if (MessageFilter == MessageFilterType.All)
                    {
                        DateListVisibility = Visibility.Visible;
                    }
                }
                else
                {
                    RetButtonVisibility = Visibility.Visible;
                    DateListVisibility = Visibility.Collapsed;
                }
            }
        }

        public Visibility RetButtonVisibility
        {
            get { return retButtonVisibility; }
            set
            {
                retButtonVisibility = value;
                RaisePropertyChanged("RetButtonVisibility");
            }
        }

        /// <summary>
        /// With All, the page state decides: Bottom or Top shows the date list and leaves the
        /// return button alone, while any other state hides the date list and shows the return
        /// button. Any other filter hides both, whatever the page state is.
        /// </summary>
        public MessageFilterType MessageFilter
        {
            get { return messageFilter; }
            set
            {
                messageFilter = value;
                RaisePropertyChanged("MessageFilter");
                if (messageFilter == MessageFilterType.All)
                {
                    if (PageState == PageStateType.Bottom ||
                        pageState == PageStateType.Top)
                    {
                        DateListVisibility = Visibility.Visible;
                    }
                    else
                    {
                        DateListVisibility = Visibility.Collapsed;
                        RetButtonVisibility = Visibility.Visible;
                    }
                }
                else
                {
                    DateListVisibility = Visibility.Collapsed;
                    RetButtonVisibility = Visibility.Collapsed;
                }
            }
        }

        public Visibility DateListVisibility
        {
            get { return dateListVisibility; }
            set
            {
                dateListVisibility = value;
                RaisePropertyChanged("DateListVisibility");
            }
        }

        public ObservableCollection<GardaViaMessageItemViewModel> CurrentMsgData
        {
            get { return currentMsgData; }
            set
            {
                currentMsgData = value;
                RaisePropertyChanged("CurrentMsgData");
            }
        }

        public ObservableCollection<GardaViaMessageItemViewModel> MsgDataList =
            new ObservableCollection<GardaViaMessageItemViewModel>();

        public ObservableCollection<GardaViaMessageItemViewModel> ImageDataList =
            new ObservableCollection<GardaViaMessageItemViewModel>();

        public ObservableCollection<GardaViaMessageItemViewModel> FileDataList =
            new ObservableCollection<GardaViaMessageItemViewModel>();

        public ObservableCollection<GardaViaMessageItemViewModel> LinkDataList =
            new ObservableCollection<GardaViaMessageItemViewModel>();

        public ObservableCollection<GardaViaMessageItemViewModel> SearchDataList =
            new ObservableCollection<GardaViaMessageItemViewModel>();

        public ObservableCollection<GardaViaMessageItemViewModel> BeforeAfterDataList =
            new ObservableCollection<GardaViaMessageItemViewModel>();

        public ObservableCollection<string> DateList
        {
            get { return dateList; }
            set
            {
                dateList = value;
                RaisePropertyChanged("DateList");
            }
        }

        /// <summary>
        /// Each list is null-checked because the public fields can be set to null from outside.
        /// Only the collections are emptied: CurrentMsgData, KeyText and the visibility flags keep
        /// their values.
        /// </summary>
        public void ClearData()
        {
            if (MsgDataList != null)
            {
                MsgDataList.Clear();
            }
            if (ImageDataList != null)
            {
                ImageDataList.Clear();
            }
            if (FileDataList != null)
            {
                FileDataList.Clear();
            }
            if (LinkDataList != null)
            {
                LinkDataList.Clear();
            }
            if (SearchDataList != null)
            {
                SearchDataList.Clear();
            }
            if (BeforeAfterDataList != null)
            {
                BeforeAfterDataList.Clear();
            }
            if (DateList != null)
            {
                DateList.Clear();
            }
        }

        /// <summary>
        /// Holds the last search key that SearchText received.
        /// </summary>
        public string KeyText = "";

        /// <summary>
        /// With a start item, that item's timestamp becomes the end bound and the limit is -1 over
        /// a descending query. Without one, the query has no bounds and a limit of 20.
        /// </summary>
        public ObservableCollection<GardaViaMessageItemViewModel> InitChartData
            (GardaViaMessageItemViewModel startSycmi)
        {
            if (startSycmi != null)
            {
                var endTime = DateTimeConverterHelper.DateStringConvert((startSycmi.DateTime));
                return InitChartData(endTime, "", true, -1);
            }
            return InitChartData("", "", true, 20);
        }

        /// <summary>
        /// The range spans exactly one day from the parsed start. If startTime parses to day D at
        /// 00:00, the query runs from D to D plus one day and is ascending with a limit of -1.
        /// Convert.ToDateTime throws on text it cannot parse.
        /// </summary>
        public ObservableCollection<GardaViaMessageItemViewModel> InitCurrentDayChartData(string startTime)
        {
            var cur = Convert.ToDateTime(startTime);
            var next = cur.AddDays(1);
            startTime = DateTimeConverterHelper.DataBaseTimeFormate(cur);
            var endTime = DateTimeConverterHelper.DataBaseTimeFormate(next);
            return InitChartData(startTime, endTime, false, -1);
        }

        /// <summary>
        /// Each non-empty bound is parsed and reformatted into the database time format before the
        /// query. Empty bounds are passed through unchanged. The result collection comes back
        /// through DBHelper's out parameter.
        /// </summary>
        public ObservableCollection<GardaViaMessageItemViewModel>
            GetHistoryData
            (string startTime,
            string endTime,
            int limit,
            int offset,
            bool isDesc, bool isSearchByDay)
        {
            if (!string.IsNullOrEmpty(startTime))
            {
                startTime = DateTimeConverterHelper.DataBaseTimeFormate(Convert.ToDateTime(startTime));
            }
            if (!string.IsNullOrEmpty(endTime))
            {
                endTime = DateTimeConverterHelper.DataBaseTimeFormate(Convert.ToDateTime(endTime));
            }
            ObservableCollection<GardaViaMessageItemViewModel> ret = null;
            DBHelper.GetHistoryRecord(ContactBare, IsGroup, out ret, isSearchByDay, limit, 0, startTime, endTime, isDesc);
            return ret;
        }

        /// <summary>
        /// Uses the same bound normalisation as GetHistoryData, then asks DataBaseManager about the
        /// contact's deleted messages in that range.
        /// </summary>
        public bool IsMsgDeleted(string startTime, string endTime, int limit, int offset, bool isDesc)
        {
            if (!string.IsNullOrEmpty(startTime))
            {
                startTime = DateTimeConverterHelper.DataBaseTimeFormate(Convert.ToDateTime(startTime));
            }
            if (!string.IsNullOrEmpty(endTime))
            {
                endTime = DateTimeConverterHelper.DataBaseTimeFormate(Convert.ToDateTime(endTime));
            }
            return DataBaseManager.IsMsgDeleted(ContactBare, startTime, endTime, limit, offset, isDesc);
        }

        /// <summary>
        /// Every public day and latest-page loader ends here, and DBHelper receives this view's
        /// ContactBare and IsGroup.
        /// </summary>
        private ObservableCollection<GardaViaMessageItemViewModel> InitChartData(string startTime, string endTime,
            bool isDesc, int limit)
        {
            return DBHelper.GetLastFiveMsgHistoryRecord(ContactBare, IsGroup, limit, 0, startTime, endTime,
                isDesc);

        }
        /// <summary>
        /// Only Image, File and Link map to a list. The enum name in lower case becomes the type
        /// string for the query, for example Image becomes "image". The same list instance is
        /// refilled and returned, so views bound to it see the new rows.
        /// </summary>
        internal ObservableCollection<GardaViaMessageItemViewModel> GetSelectTypeRecord(MessageFilterType type)
        {
            ObservableCollection<GardaViaMessageItemViewModel> dataList = null;
            switch (type)
            {
                case MessageFilterType.Image:
                    dataList = ImageDataList;
                    break;
                case MessageFilterType.File:
                    dataList = FileDataList;
                    break;
                case MessageFilterType.Link:
                    dataList = LinkDataList;
                    break;
            }
            InitTypeMsg(dataList, Enum.GetName(typeof(MessageFilterType), type).ToLower());
            return dataList;
        }

        /// <summary>
        /// Loads up to 10 rows of one type with no time bounds and a descending flag. Inserting
        /// each row at index 0 reverses the returned order, so a newest-first result ends up
        /// oldest-first. For example, rows c, b, a become a, b, c.
        /// </summary>
        private void InitTypeMsg(ObservableCollection<GardaViaMessageItemViewModel> dataList, string type)
        {
            var sycmiList = DBHelper.GetMsgHistoryRecordByType(contactBare, IsGroup, type, 10, 0, "", "", true);
            dataList.Clear();
            foreach (var sycmi in sycmiList)
            {
                dataList.Insert(0, sycmi);
            }
        }

        /// <summary>
        /// A new collection is assigned through the DateList setter so that bound views are
        /// notified, rather than the old collection being refilled in place.
        /// </summary>
        public void InitDateList()
        {
            List<string> dateList = DataBaseManager.GetAllMessageDay(ContactBare);
            DateList = new ObservableCollection<string>(dateList);
        }

        /// <summary>
        /// The start bound comes from the given item's timestamp, or stays empty when there is no
        /// item or its DateTime is empty. Up to 10 matching rows are fetched descending from there,
        /// optionally filtered by type, search text and ids; isContainEqual is passed on unchanged.
        /// </summary>
        public ObservableCollection<GardaViaMessageItemViewModel> GetMoreDBDate(GardaViaMessageItemViewModel startSycmi, string selectType, string searchText, bool isContainEqual, List<string> idList = null)
        {
            var startTime = "";
            if (startSycmi != null && !String.IsNullOrEmpty(startSycmi.DateTime))
            {
                startTime = DateTimeConverterHelper.DateStringConvert((startSycmi.DateTime));
            }
            return DBHelper.GetMoreMsgRecord(contactBare, IsGroup, selectType, 10, 0, startTime, "", true, searchText, isContainEqual, idList);
        }

        /// <summary>
        /// The database and contact-history entries are removed before the cache folders. Each
        /// folder is deleted recursively and recreated empty, so later writers find it present.
        /// </summary>
        public void DeleteAll()
        {
            ClearData();
            DataBaseManager.DeleteMessageHistory(ContactBare, null);
            DrariBex.History.ContactHistory.Proxy.DeleteCurrentContactContent(ContactBare);
            // Each try block swallows its own exceptions, so a failure in the image folders does
            // not stop the sound and file folders being reset. Within one block, a failure on its
            // first folder skips the second folder of that block.
            try
            {
                string strImageDir = ApplicationDataCacheDir.GetGardaViaImageStoreDir(ContactBare, null, null);
                if (System.IO.Directory.Exists(strImageDir))
                {
                    System.IO.Directory.Delete(strImageDir, true);
                }
                if (!System.IO.Directory.Exists(strImageDir))
                {
                    System.IO.Directory.CreateDirectory(strImageDir);
                }
                strImageDir = ApplicationDataCacheDir.GetGardaViaIMImageStoreDir(ContactBare, null, null);
                if (System.IO.Directory.Exists(strImageDir))
                {
                    System.IO.Directory.Delete(strImageDir, true);
                }
                if (!System.IO.Directory.Exists(strImageDir))
                {
                    System.IO.Directory.CreateDirectory(strImageDir);
                }
            }
            catch
            {
            }

            try
            {
                string strSoundDir = ApplicationDataCacheDir.GetGardaViaSoundStoreDir(ContactBare, null, null);
                if (System.IO.Directory.Exists(strSoundDir))
                {
                    System.IO.Directory.Delete(strSoundDir, true);
                }
                if (!System.IO.Directory.Exists(strSoundDir))
                {
                    System.IO.Directory.CreateDirectory(strSoundDir);
                }
                strSoundDir = ApplicationDataCacheDir.GetGardaViaIMSoundStoreDir(ContactBare, null, null);
                if (System.IO.Directory.Exists(strSoundDir))
                {
                    System.IO.Directory.Delete(strSoundDir, true);
                }
                if (!System.IO.Directory.Exists(strSoundDir))
                {
                    System.IO.Directory.CreateDirectory(strSoundDir);
                }
            }
            catch
            {
            }

            try
            {
                string strFileDir = ApplicationDataCacheDir.GetGardaViaFileStoreDir(ContactBare, null, null, null);
                if (System.IO.Directory.Exists(strFileDir))
                {
                    System.IO.Directory.Delete(strFileDir, true);
                }
                if (!System.IO.Directory.Exists(strFileDir))
                {
                    System.IO.Directory.CreateDirectory(strFileDir);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The usage event is logged only when the logger asks for it, and it takes its id from
        /// ContactVM cast to NodeBase. Setting PageState to Search shows the return button and
        /// hides the date list before the results arrive.
        /// </summary>
        public void SearchText(string keyText)
        {
            if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.SearchHistory))
            {
                string data = BigDataLogger.LoggerInstance.GetSearchData(keyText);
                BigDataLogger.LoggerInstance.DoLog(EventIds.SearchHistory,
                    ModuleIds.MessageModule, data, ((NodeBase)ContactVM).Id,
                    ObjectTypes.UserId, "", "");
            }
            PageState = PageStateType.Search;
            KeyText = keyText;
            // Up to 10 matching rows are fetched with no type and no time bounds, then reversed
            // into SearchDataList by inserting each row at index 0.
            var data1 = DBHelper.GetMoreMsgRecord
                (contactBare, IsGroup, "", 10, 0, "", "", true, KeyText, false);
            SearchDataList.Clear();
            foreach (var sycmi in data1)
            {
                // A lone bracket would match every face token, so for "[" or "]" a row is kept
                // only if the bracket is still present after face tokens are stripped. A message
                // whose only "[" belongs to a face token is skipped.
                if ((keyText == "[" || keyText == "]") &&
                    !IgnoreFaceUrl(sycmi.Msg).Contains(keyText))
                {
                    continue;
                }
                SearchDataList.Insert(0, sycmi);
            }
        }

        /// <summary>
        /// Removes the fixed set of bracketed face tokens in the pattern, leaving other text as it
        /// was. The lookbehind excludes tokens that directly follow alt=' from the match list.
        /// </summary>
        public string IgnoreFaceUrl(string msg)
        {
            const string pattern =
                @"(?<!(alt='|alt='))(\[微笑\]|\[撇嘴\]|\[色\]|\[发呆\]|\[得意\]|\[流泪\]|\[害羞\]|\[闭嘴\]|\[睡\]|\[大哭\]|\[尴尬\]|\[发怒\]|\[调皮\]|\[呲牙\]|\[惊讶\]|\[难过\]|\[酷\]|\[冷汗\]|\[抓狂\]|\[吐\]|\[偷笑\]|\[愉快\]|\[白眼\]|\[傲慢\]|\[饿\]|\[困\]|\[惊恐\]|\[流汗\]|\[憨笑\]|\[大兵\]|\[奋斗\]|\[咒骂\]|\[疑问\]|\[安静\]|\[晕\]|\[疯了\]|\[衰\]|\[骷髅\]|\[敲头\]|\[再见\]|\[擦汗\]|\[抠鼻\]|\[鼓掌\]|\[糗大了\]|\[坏笑\]|\[左哼哼\]|\[右哼哼\]|\[哈欠\]|\[鄙视\]|\[委屈\]|\[快哭了\]|\[奸笑\]|\[亲亲\]|\[吓\]|\[可怜\]|\[菜刀\]|\[西瓜\]|\[啤酒\]|\[篮球\]|\[乒乓球\]|\[咖啡\]|\[饭\]|\[猪\]|\[鲜花\]|\[枯萎\]|\[爱心\]|\[心碎\]|\[蛋糕\]|\[闪电\]|\[地雷\]|\[刀\]|\[足球\]|\[瓢虫\]|\[便便\]|\[月亮\]|\[太阳\]|\[礼物\]|\[抱抱\]|\[强\]|\[弱\]|\[握手\]|\[胜利\]|\[抱拳\]|\[勾引\]|\[握拳\]|\[差劲\]|\[爱你\]|\[NO\]|\[OK\])";
            // When nothing matches, the message is returned as it was and no match collection is
            // built.
            if (!System.Text.RegularExpressions.Regex.IsMatch(msg, pattern))
            {
                return msg;
            }

            System.Text.RegularExpressions.MatchCollection mc = System.Text.RegularExpressions.Regex.Matches(msg, pattern);
            foreach (System.Text.RegularExpressions.Match m in mc)
            {
                // Replace removes every occurrence of the matched text, so a token repeated in the
                // message is gone after its first match. Any later identical matches then replace
                // nothing.
                msg = msg.Replace(m.Value, "");
            }

            return msg;
        }
    }
}
