/*
 * Lets the user find and choose a school server for login, and remembers the choice in an XML file
 * under the app data cache directory. The view binds to the single shared instance SchoolVM.
 * InitData loads the saved SchoolItem into CusSchool. SearchSchoolList and RefreshSchoolList each
 * fetch one page of results on a background thread into SchoolLst and mark the entry whose IP
 * matches CusSchool. SelectSchool applies the chosen server address, sets the login view's school
 * name, saves the item and asks for the login view. The field th holds the running fetch thread,
 * which each new search or page request aborts before starting its own.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DrariBex.Common;
using DrariBex.Common.Helpers;
using DrariBex.Core;
using DrariBex.Core.Config;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;
using DrariBex.Core.Proxy;
using DrariBex.Core.XMessage;
using DrariBex.CustomizationReourses;


namespace DrariBex.Login.ViewModel
{
    public class SchoolListViewModel : ViewModelBase
    {
        /// <summary>
        /// The constructor is private, so every caller uses this one object and shares its state,
        /// including the fetch thread in th.
        /// </summary>
        public static readonly SchoolListViewModel SchoolVM = new SchoolListViewModel();

        private SchoolListViewModel()
        {
            // The path is fixed once here, and InitData, SelectSchool and SaveCurSchool all read
            // or write this same file.
            strFilePath = ApplicationDataCacheDir.AppDataCacheDir + "\\SchoolConfig.xml";
        }

        /// <summary>
        /// 当前学校显示列表
        /// </summary>
        private ObservableCollection<SchoolItem> schoolLst = new ObservableCollection<SchoolItem>();
        /// <summary>
        /// The fetch methods replace the whole collection instead of editing it, so this setter's
        /// change notification is what makes a bound list show new results.
        /// </summary>
        public ObservableCollection<SchoolItem> SchoolLst
        {
            get { return schoolLst; }
            set
            {
                schoolLst = value;
                RaisePropertyChanged("SchoolLst");
            }
        }

        private DataPageViewModel dataPageVM = new DataPageViewModel();
        /// <summary>
        /// Holds the paging state of the results: AsyncSearchSchool sets the page totals and
        /// visibility, while RefreshSchoolList leaves them unchanged.
        /// </summary>
        public DataPageViewModel DataPageVM
        {
            get
            {
                return dataPageVM;
            }
            set {
                dataPageVM = value;
                RaisePropertyChanged("DataPageVM");
            }
        }

        private string searchtxt = null;
        /// <summary>
        /// The fetch threads read the backing field searchtxt, so every page request reuses the
        /// text of the last search.
        /// </summary>
        public string Searchtxt
        {
            get
            {
                return searchtxt;
            }
            set {
                searchtxt = value;
                RaisePropertyChanged("Searchtxt");
            }
        }

        private SchoolItem cusSchool = null;
        /// <summary>
        /// After InitData returns, this always holds a non-null item, which the fetch code needs
        /// because it compares CusSchool.IP against every result.
        /// </summary>
        public SchoolItem CusSchool
        {
            get { return cusSchool; }
            set
            {
                cusSchool = value;
                RaisePropertyChanged("CusSchool");
            }
        }

        private string strTip = null;
        public string Tip
        {
            get
            {
                return strTip;
            }

            set
            {
                strTip = value;
                RaisePropertyChanged("Tip");
            }
        }

        private bool isBusy = false;

        /// <summary>
        /// The calling thread sets it, and the worker clears it on both success and exception.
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

        private string strFilePath = null;

        /// <summary>
        /// Keeps the latest search or page worker so that a newer request can abort it before
        /// starting its own.
        /// </summary>
        private Thread th = null;
        
        /// <summary>
        /// 初始化指定学校列表
        /// </summary>
        public void InitData() {

            //当前选择的学校保存在本地，直接加载本地学校
            if (File.Exists(strFilePath))
            {
                SchoolItem csitem = null;
                // DeSerialize reports its result through the out parameter, and a null result
                // falls back to a default SchoolItem.
                XmlSerializerHelper<SchoolItem>.DeSerialize(strFilePath, out csitem);
                if (csitem != null)
                {
                    // The saved server address replaces the configured one only when the settings
                    // school number is "common"; otherwise the saved item is only shown as the
                    // current choice.
                    if (SettingsFactory.CurrentSettings.SchoolNo == "common")
                    {
                        MainConstantConfig.SetIP(csitem.IP, csitem.Port, csitem.PTVersion);
                    }
                    
                    CusSchool = csitem;
                }
                else
                {
                    CusSchool = new SchoolItem();
                }
            }
            else {
                // With no saved file, CusSchool becomes a default item with an empty IP and Port
                // "80", so the IP match in the fetch code selects only a result whose IP is also
                // empty.
                CusSchool = new SchoolItem();
                return;
            }
        }

        /// <summary>
        /// 搜索一个指定名称的学校列表
        /// </summary>
        /// <param name="searchTxt"></param>
        public void SearchSchoolList(string searchTxt) {
            // The text is stored before the blank check, so the bound search text is kept even
            // when nothing is fetched.
            Searchtxt = searchTxt;

            // Blank or whitespace text starts no request and leaves the previous results and
            // IsBusy unchanged.
            if (string.IsNullOrWhiteSpace(searchTxt))
            {
                return;
            }

            IsBusy = true;
            //如果按下查询后，立即终止之前的请求，发送新的请求
            if (th != null && th.IsAlive)
            {
                // Stops the earlier fetch so that its late result cannot overwrite the list of
                // this newer search.
                th.Abort();
            }

            // The worker takes no argument and reads searchtxt, so a new search always starts at
            // page 1.
            th = new Thread(AsyncSearchSchool);
            th.Start();
        }

        private void AsyncSearchSchool() {
            IsBusy = true;
            try
            {
                HttpDrariBexLoginProxy proxy = new HttpDrariBexLoginProxy(null);
                SchoolSearchResult schSchool = null;

                // Requests page 1 with PageCount 7, and RefreshSchoolList passes the same 7 with
                // other page numbers, so the two values must change together.
                int PageCount = 7;
                proxy.GetCommonSchoolList(searchtxt, 1, PageCount, out schSchool);

                // A null result, a null list or an empty array counts as no match: the pager is
                // hidden and the old SchoolLst stays on screen.
                if (schSchool != null && schSchool.schoolList != null && schSchool.schoolList.Length > 0)
                {
                    var tmpSchLst = new ObservableCollection<SchoolItem>();

                    foreach (var school in schSchool.schoolList)
                    {
                        // Copies each server record into a row field by field, with IsSelected
                        // starting false.
                        SchoolItem schitem = new SchoolItem(school.platformName, school.schoolname, school.id, school.ip, school.port, school.version);

                        tmpSchLst.Add(schitem);
                    }

                    SchoolLst = tmpSchLst;

                    // Marks only the first result whose IP equals CusSchool.IP: if two results
                    // share that IP, only the first one is selected.
                    var schlst = SchoolLst.Where(schitem => schitem.IP == CusSchool.IP);
                    if (schlst != null && schlst.Count() > 0)
                    {
                        schlst.ElementAt(0).IsSelected = true;
                    }

                    // Gives the pager the total record and page counts from the server, so it can
                    // offer later pages, which arrive through RefreshSchoolList.
                    DataPageVM.InitPageList(schSchool.recordsCount, schSchool.pageCount);
                    DataPageVM.PageVisible = Visibility.Visible;
                }
                else
                {
                    DataPageVM.PageVisible = Visibility.Hidden;
                    DrariBex_Login_Log.WriteLog("学校列表为空");
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                // Any failure, including a failed request, is only logged, and IsBusy is reset so
                // the busy state does not stay set.
                DrariBex_Login_Log.WriteLog("初始化学校列表异常， 原因如下："+ex.ToString());
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads page iPageNo of the last search into SchoolLst, and leaves the pager totals and
        /// visibility as AsyncSearchSchool set them.
        /// </summary>
        public void RefreshSchoolList(int iPageNo) {
            //如果之前的线程没有结束。马上终止
            if (th != null && th.IsAlive)
            {
                th.Abort();
            }

            // The page number arrives as the object argument of Thread.Start and is parsed back
            // from its string form: for example, 3 is boxed, becomes "3" and parses back to 3.
            th = new Thread((object e) =>
           {
               int skipcount = int.Parse(e.ToString());
               try
               {
                   IsBusy = true;
                   HttpDrariBexLoginProxy proxy = new HttpDrariBexLoginProxy(null);
                   SchoolSearchResult schSchool = null;

                   int PageCount = 7;
                   // Passes the requested page number where AsyncSearchSchool passes 1.
                   proxy.GetCommonSchoolList(searchtxt, skipcount, PageCount, out schSchool);

                   if (schSchool != null && schSchool.schoolList != null && schSchool.schoolList.Length > 0)
                   {
                       var tmpSchLst = new ObservableCollection<SchoolItem>();
                       foreach (var school in schSchool.schoolList)
                       {
                           SchoolItem schitem = new SchoolItem(school.platformName, school.schoolname, school.id, school.ip, school.port, school.version);

                           tmpSchLst.Add(schitem);
                       }

                       SchoolLst = tmpSchLst;

                       var schlst = SchoolLst.Where(schitem => schitem.IP == CusSchool.IP);
                       if (schlst != null && schlst.Count() > 0)
                       {
                           schlst.ElementAt(0).IsSelected = true;
                       }
                   }
                   else
                   {
                       // For an empty page the previous page's rows stay in SchoolLst and the
                       // pager stays visible; the event is only logged.
                       DrariBex_Login_Log.WriteLog("学校列表为空");
                   }
                   IsBusy = false;
               }
               catch (Exception ex)
               {
                   DrariBex_Login_Log.WriteLog("初始化学校列表异常， 原因如下：" + ex.ToString());
                   IsBusy = false;
               }
           });

            th.Start(iPageNo);
        }

        /// <summary>
        /// The server address and school name are set before the save and the view-switch message,
        /// so both are in place when the login view is requested.
        /// </summary>
        public void SelectSchool(SchoolItem item) {

            CusSchool = item;
            
            MainConstantConfig.SetIP(CusSchool.IP, CusSchool.Port, CusSchool.PTVersion);
            LoginUsrCtrlViewModel.LoginVM.CurSchoolName = CusSchool.SchoolName;

            //保存指定学校
            XmlSerializerHelper<SchoolItem>.Serialize(strFilePath, CusSchool);

            XMessageManager.MessageMnger.SendMsg_ChangedMainView((int)LoginMainViewState.CVS_LOGIN);
        }

        /// <summary>
        /// Writes item to the same file without changing CusSchool or the server address; a failed
        /// write is logged and swallowed.
        /// </summary>
        public void SaveCurSchool(SchoolItem item) {
            //保存指定学校
            try
            {
                XmlSerializerHelper<SchoolItem>.Serialize(strFilePath, item);
            }
            catch (Exception ex)
            {
                DrariBex_Login_Log.WriteLog("保存学校失败， 原因如下："+ex.ToString());
            }
            
        }
    }

    /// <summary>
    /// One school server entry, which serves both as a row bound to the list and as the XML record
    /// under the root element "School". Because XmlSerializer starts from the parameterless
    /// constructor, any element missing from the file keeps its field default, such as Port "80".
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlRoot("School")]
    public class SchoolItem : ViewModelBase
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to build the object during
        /// deserialization.
        /// </summary>
        public SchoolItem() { }
        private string serverName;
        public string ServerName
        {
            get
            {
                return serverName;
            }
            set
            {
                serverName = value;
                RaisePropertyChanged("ServerName");
            }
        }

        private string strSchoolName = "畅言教学通";
        [System.Xml.Serialization.XmlElement("SchoolName")]
        public string SchoolName
        {
            get
            {
                return strSchoolName;
            }
            set
            {
                strSchoolName = value;
                RaisePropertyChanged("SchoolName");
            }
        }
        private string strSchoolId = null;
        [System.Xml.Serialization.XmlElement("SchoolId")]
        public string SchoolId
        {
            get
            {
                return strSchoolId;
            }

            set
            {
                strSchoolId = value;
                RaisePropertyChanged("SchoolId");
            }
        }
        private string strIP = "";
        [System.Xml.Serialization.XmlElement("IP")]
        public string IP
        {
            get
            {
                return strIP;
            }
            set
            {
                strIP = value;
                RaisePropertyChanged("IP");
            }
        }

        private string strPort = "80";
        [System.Xml.Serialization.XmlElement("Port")]
        public string Port
        {
            get
            {
                return strPort;
            }
            // Unlike SchoolName or IP, this setter raises no change notification, so a bound view
            // does not see later changes; PTVersion and IsSchoolSkyDrive behave the same way.
            set {
                strPort = value;
            }
        }


        private string strPTVersion = "cloudlexueserver";
        [System.Xml.Serialization.XmlElement("PTVersion")]
        public string PTVersion
        {
            get
            {
                return strPTVersion;
            }
            set
            {
                strPTVersion = value;
            }
        }
        
        private bool isSchoolSkyDrive = false;
        [System.Xml.Serialization.XmlElement("IsSchoolSkyDrive")]
        public bool IsSchoolSkyDrive {
            get {
                return isSchoolSkyDrive;
            }
            set {
                isSchoolSkyDrive = value;
            }
        }
        private bool isSelected = false;

        /// <summary>
        /// This flag is serialized too, so the saved file records the selection state the item had
        /// when it was written.
        /// </summary>
        [System.Xml.Serialization.XmlElement("IsSelected")]
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Builds an entry from search-result fields or from a typed address; omitted Port and
        /// PTVersion take the same defaults as the fields, and IsSchoolSkyDrive stays false.
        /// </summary>
        public SchoolItem(string strserverName, string strSchoolName, string strSchoolId, string strIP, string strPort = "80", string strptver = "cloudlexueserver") {
            this.ServerName = strserverName;
            this.SchoolName = strSchoolName;
            this.SchoolId = strSchoolId;
            this.IP = strIP;
            this.Port = strPort;
            this.PTVersion = strptver;
        }
    }

}
