/*
 * Runs a login screen and the settings that come out of a successful login. Login checks that both
 * fields are filled in, then runs AsyncLogin on a new thread. AsyncLogin logs in through one
 * FensaVioProxy and fetches a Norrolix user record through a second one. Both results are stored
 * on the shared GardaViaUserManager.GardaViaMnger instance, and SetBaseSetting and ReadBaseSetting
 * later read from it, so the order of those steps matters. On success the school settings are
 * built, applied and saved, and then the UI dispatcher saves the remember and auto-login choices
 * and opens the main window. Failures are shown only through the bindable ErrorCode text, and
 * IsBusy is true while an attempt runs.
 */
using System;
using DrariBex.Core.Helpers;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.Data;
using DrariBex.Core.GardaVia;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Telerik.Windows.Controls;
using System.Threading;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Login.ViewModel;
using DrariBex.History;
using DrariBex.Common;
using DrariBex.Common.Helper;
using DrariBex.CustomizationReourses;
using Microsoft.Win32;
using System.Windows;
using System.Text.RegularExpressions;
namespace DrariBex.SkyDrive.ViewModel
{
    public class LoginViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region 属性

        public string LoginURL { get; set; }

        private string strUserName;
        /// <summary>
        /// Bound to the view through RaisePropertyChanged. AsyncLogin reads this value from the
        /// worker thread and sends it to both proxies.
        /// </summary>
        public string UserName
        {
            get
            {
                return strUserName;
            }
            set
            {
                strUserName = value;
                RaisePropertyChanged("UserName");
            }
        }
        private string strPassword;
        /// <summary>
        /// Sent to both logins, and also kept on the stored Norrolix record after a successful
        /// login.
        /// </summary>
        public string Password
        {
            get
            {
                return strPassword;
            }
            set
            {
                strPassword = value;
                RaisePropertyChanged("Password");
            }
        }

        /// <summary>
        /// Stays false until CheckedAutoLogin loads the saved value. SetRemPasswordAndAutoLogin
        /// saves it after a successful login.
        /// </summary>
        private bool isRememberPassword = false;

        public bool RememberPassword
        {
            get
            {
                return isRememberPassword;
            }
            set
            {
                isRememberPassword = value;
                RaisePropertyChanged("RememberPassword");
            }
        }
        /// <summary>
        /// If this is true after CheckedAutoLogin loads the saved values, a login starts without
        /// any user action.
        /// </summary>
        private bool isAutoLogin = false;

        public bool AutoLogin
        {
            get
            {
                return isAutoLogin;
            }
            set
            {
                isAutoLogin = value;
                RaisePropertyChanged("AutoLogin");
            }
        }

        private ICommand _LoginCommand = null;
        /// <summary>
        /// Lets the view bind to Login. The command has no can-execute condition, so the
        /// empty-field check happens inside Login itself.
        /// </summary>
        public ICommand LoginCommand
        {
            get
            {
                return (this._LoginCommand ?? new RelayCommand(this.Login));
            }
        }

        private bool isBusy;
        /// <summary>
        /// AsyncLogin sets this to true at the start of an attempt, and its finally block sets it
        /// back to false. Both writes happen on the worker thread, not the UI thread.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        private string strErrorCode;
        /// <summary>
        /// Holds the message text shown to the user, not a numeric code. An empty string means
        /// there is no error, and Login clears it before each attempt.
        /// </summary>
        public string ErrorCode
        {
            get
            {
                return strErrorCode;
            }
            set
            {
                strErrorCode = value;
                RaisePropertyChanged("ErrorCode");
            }
        }
        #endregion 属性

        #region 构造函数
        public LoginViewModel()
        {
            Init();
        }

        #endregion 构造函数

        #region 初始化
        /// <summary>
        /// Runs the update check once when the view model is built, before any login.
        /// </summary>
        private void Init()
        {
            UpdataManager.StartUpUpdateApp(false,true);
        }

        #endregion 初始化

        #region 登录
        /// <summary>
        /// 登录
        /// </summary>
        public void Login()
        {
            // Clears the previous attempt's message so an old error does not stay on screen.
            ErrorCode = "";
            // The check runs on the calling thread and sets its own message, so a blank field
            // never starts a network call.
            if (!CheckedUserNameAndPassword())
            {
                return;
            }

            // Runs the blocking proxy calls on a separate thread so the UI stays responsive. A new
            // Thread is a foreground thread by default, so it keeps running even if the window
            // closes.
            Thread th = new Thread(new ThreadStart(AsyncLogin));
            th.Start();
        }

        /// <summary>
        /// Saves the current four field values through LoginManager. AsyncLogin calls this only on
        /// the success path, so a failed attempt leaves the saved config as it was.
        /// </summary>
        public void SetRemPasswordAndAutoLogin()
        {
            new LoginManager().SaveLoginConfig(UserName, Password, RememberPassword, AutoLogin);
        }

        string strOtherName;
        string strOtherUserId;

        # region 登录
        private void AsyncLogin()
        {
            // The finally block below resets this on every exit, including the early returns for a
            // non-teacher user or a failed login.
            IsBusy = true;
           
            // Two separate proxy instances are used: the first handles the GardaVia login, and the
            // second fetches the Norrolix user info.
            FensaVioProxy proxy = new FensaVioProxy();
            FensaVioProxy norrolixHttpProxy = new FensaVioProxy();
            GardaViaLoginData loginInfo = null;

            NorrolixLoginData lxueLoginInfo = null;
            string strError = "";
            string strNick = "";
            try
            {
                // When this returns false, strError holds the server's reason, which is used below
                // if it is not empty.
                if (proxy.Login(UserName, Password, out loginInfo, out strError, out strNick, true))
                {

                    proxy.GetNewToken(GardaViaUserManager.GardaViaMnger.CurrentUserSign);
                    // Must come before GetRealInfo and ReadBaseSetting, because ReadBaseSetting
                    // parses pcXxConfig from this stored object, not from the local variable.
                    GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = loginInfo;

                    proxy.GetRealInfo(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId); //根据返回的账号获取真实姓名，乐学头像

                    bool boolIsObnezaLogin = false;
                    // The school's own settings can replace cloudNorrolixUrl only when the server
                    // returned a pcXxConfig.
                    if (!string.IsNullOrWhiteSpace(loginInfo.configs.pcXxConfig))
                    {
                        SchoolSaveSetting setting = null;
                        // 获取该用户所属学校信息
                        if (ReadBaseSetting(out setting))
                        {
                            // The check ignores case. For a custom school, the URL becomes the
                            // prefix that GetPrefixe builds from the scheme, host and port, with
                            // DrariBexPTContext appended to it.
                            if (setting.XXConfig.ToLower() == "custom")
                            {
                                loginInfo.configs.cloudNorrolixUrl = RequestConnecter.GetPrefixe(setting.RequestPrefixes, setting.HttpServerIP, setting.HttpServerPort);
                                loginInfo.configs.cloudNorrolixUrl += setting.DrariBexPTContext;

                            }
                        }
                    }

                    // The comparison is exact and case-sensitive. The flag and the config's tgt
                    // value change how GetNorrolixUserInfo logs in.
                    if(loginInfo.authType == "obneza")
                    {
                        boolIsObnezaLogin = true;
                    }

                    // The second login uses the school user name and school id returned by the
                    // first login, together with the password the user typed.
                    if (norrolixHttpProxy.GetNorrolixUserInfo(loginInfo.configs.cloudNorrolixUrl, loginInfo.schoolUsername, loginInfo.fleafSchoolId, Password, out lxueLoginInfo,boolIsObnezaLogin,loginInfo.configs.tgt))
                    {
                        // Only a userType of "2" is accepted. Any other type stops here with a
                        // message, and the Norrolix record is not stored and the main window is
                        // not opened.
                        if (lxueLoginInfo.userType != "2")
                        {
                            ErrorCode = "该用户不是教师，无法登录！";
                            return;
                        }

                        lxueLoginInfo.password = Password;
                        GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo = lxueLoginInfo;


                        // When the Norrolix record has a non-blank user name, it replaces the
                        // GardaVia user name.
                        if (!string.IsNullOrWhiteSpace(GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.username))
                        {
                            GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.username = GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.username;
                        }

                        // Must come after NorrolixLoginInfo is stored, because SetBaseSetting
                        // reads isSingleSchoolCloudDisk, schoolId and schoolNorrolixUrl from it.
                        SetBaseSetting(loginInfo.configs.cloudNorrolixUrl);
                        // Sends the window work to the UI thread, which WPF windows require.
                        // BeginInvoke does not wait, so the worker thread goes on to the finally
                        // block and clears IsBusy right away.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            SetRemPasswordAndAutoLogin();
                            LoginAndMainWindowMnger.ShowMainWindow(MainViewModel.MainVM);
                        }));
                    }
                    else
                    {
                        // The server's own errorMsg is shown when the proxy filled the record.
                        // Otherwise a fixed message is shown.
                        if (lxueLoginInfo != null && !string.IsNullOrWhiteSpace(lxueLoginInfo.errorMsg))
                        {
                            ErrorCode = lxueLoginInfo.errorMsg;
                        }
                        else
                        {
                            ErrorCode = "用户名或密码错误！";
                        }

                        return;
                    }

                }
                else
                {
                    // An empty error string from the first login is replaced by the fixed message.
                    ErrorCode = strError == "" ? "用户名或密码错误！" : strError;
                    return;
                }
            }
            catch (Exception ex)
            {
                // An exception from either proxy or from building the settings ends up here. The
                // user sees a fixed message, and the exception details go to the common log.
                IsBusy = false;
                ErrorCode = "登录失败,服务器端未返回任何数据!";
                NewLog.Instance.WriteCommon_log("", ex);
            }
            finally
            {
                IsBusy = false;
            }

            IsBusy = false;

        }
        
        #endregion 登录

        #endregion 登录

        #region 获取本地设置信息
        /// <summary>
        /// 获取本地设置信息
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public bool ReadBaseSetting(out SchoolSaveSetting setting)
        {
            // A new instance is always assigned, so the out value is never null, even when the
            // method returns false.
            setting = new SchoolSaveSetting();
            try
            {
                #region
                // pcXxConfig is a JSON array of PcConfig entries. Each entry's id picks which
                // setting its value fills; unknown ids are ignored, and if an id repeats, the
                // later entry wins.
                PcConfig[] pcConfigData = JsonHelper.FromJson<PcConfig[]>(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.configs.pcXxConfig);

                if (pcConfigData != null)
                {
                    foreach (PcConfig config in pcConfigData)
                    {
                        if (config.id == "SkyDrivePTContext")
                        {
                            setting.SkyDrivePTContext = config.value;
                        }
                        else if (config.id == "DrariBexPTContext")
                        {
                            setting.DrariBexPTContext = config.value;
                        }
                        else if (config.id == "HttpServerIP")
                        {
                            setting.HttpServerIP = config.value;
                        }
                        else if (config.id == "HttpServerPort")
                        {
                            setting.HttpServerPort = config.value;
                        }
                        else if (config.id == "P2pServer")
                        {
                            setting.P2pServer = config.value;
                        }
                        else if (config.id == "OfflineFileServer")
                        {
                            setting.OfflineFileServer = config.value;
                        }
                        else if (config.id == "UpDownloadFileIP")
                        {
                            setting.UpDownloadFileIP = config.value;
                        }
                        else if (config.id == "PortList")
                        {
                            setting.PortList = config.value;
                        }
                        else if (config.id == "ClientResourceName")
                        {
                            setting.ClientResourceName = config.value;
                        }
                        else if (config.id == "CustomizationSchoolNo")
                        {
                            setting.CustomizationSchoolNo = config.value;
                        }
                        else if (config.id == "XXConfig")
                        {
                            setting.XXConfig = config.value;
                        }
                        else if (config.id == "ShowSaveToSkyAction")
                        {
                            setting.ShowSaveToSkyAction = config.value;
                        }
                        else if (config.id == "IsSaveToSkyDrive")
                        {
                            setting.IsSaveToSkyDrive = config.value;
                        }
                        else if (config.id == "ShowResUploadTool")
                        {
                            setting.ShowResUploadTool = config.value;
                        }
                        else if (config.id == "ResServerContextPath")
                        {
                            setting.ResServerContextPath = config.value;
                        }
                        else if (config.id == "AppName")
                        {
                            setting.AppName = config.value;
                        }
                        else if (config.id == "MainTtile")
                        {
                            setting.MainTtile = config.value;
                        }
                        else if (config.id == "NotifyTip")
                        {
                            setting.NotifyTip = config.value;
                        }
                        else if (config.id == "SchoolName")
                        {
                            setting.SchoolName = config.value;
                        }
                        else if (config.id == "RequestPrefixes")
                        {
                            setting.RequestPrefixes = config.value;
                        }
                        else if (config.id == "CheckVersionHost")
                        {
                            setting.CheckVersionHost = config.value;
                        }
                        else if (config.id == "SkyDriveName")
                        {
                            setting.SkyDriveName = config.value;
                        }
                        else if (config.id == "TransferBySocket")
                        {
                            setting.TransferBySocket = config.value;
                        }
                        else if (config.id == "ObnezaUrl")
                        {
                            setting.ObnezaUrl = config.value;
                        }
                      
                        else if (config.id == "FileCountInFolder")
                        {
                            // The config ids FileCountInFolder, FileSize and FileCount fill the
                            // Max-prefixed settings.
                            setting.MaxFileCountInFolder  = config.value;
                        }
                        else if (config.id == "FileSize")
                        {
                            setting.MaxFileSize = config.value;
                        }
                        else if (config.id == "FileCount")
                        {
                            setting.MaxFileCount = config.value;
                        }

                    }
                }
                else
                {
                    // If the JSON parses to null, the method returns false, and AsyncLogin then
                    // keeps the server's cloudNorrolixUrl unchanged.
                    return false;
                }
                return true;
                #endregion
                
            }

            catch
            {
                // Any exception, such as malformed JSON or a missing login info object, returns
                // false instead of throwing.
                return false;
            }
        }

        #endregion 获取本地设置信息

        #region 设置本地设置信息
        /// <summary>
        /// Builds the settings in layers. First it derives defaults from the resolved URL, then it
        /// overlays the server's pcXxConfig entries, then it forces the cloud-disk context from the
        /// Norrolix record, and finally it applies and saves the result.
        /// </summary>
        public void SetBaseSetting(string norrolixUrl)
        {
            // This method has no try block, so a parse failure here goes up to the catch in
            // AsyncLogin.
            PcConfig[] pcConfigData = JsonHelper.FromJson<PcConfig[]>(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.configs.pcXxConfig);
            SchoolSaveSetting setting = new SchoolSaveSetting();

            norrolixUrl = norrolixUrl.TrimEnd('/');
            // The test ignores case. Any other ending falls back to the cloudlexueserver context
            // with the area config.
            if (norrolixUrl.ToLower().EndsWith("/lexueserver"))
            {
                setting.DrariBexPTContext = "/lexueserver";
                setting.XXConfig = "custom";
            }
            else
            {
                setting.DrariBexPTContext = "/cloudlexueserver";
                setting.XXConfig = "area";
            }

            if (norrolixUrl.ToLower().StartsWith("https://"))
            {
                setting.RequestPrefixes = "https";
            }
            else
            {
                setting.RequestPrefixes = "http";
            }


            //这个正则表达式匹配学校域名，从而获取hostname和端口
            Regex r1 = new Regex(@"(\S+)://([^/:]+)(:(\d*))?/");
            Match m1 = r1.Match(norrolixUrl);
            if (m1.Groups.Count >= 5)
            {
                // The host from the URL is used as the default for the HTTP, offline-file and
                // upload/download servers.
                setting.HttpServerIP = m1.Groups[2].Value;
                setting.OfflineFileServer = m1.Groups[2].Value;
                setting.UpDownloadFileIP = m1.Groups[2].Value;

                string strPort = m1.Groups[4].Value;
                // When the URL has no port, HttpServerPort keeps its default from
                // SchoolSaveSetting.
                if (!string.IsNullOrWhiteSpace(strPort))
                {
                    setting.HttpServerPort = strPort;
                }
            }
          
          

            // Entries from the server override the values taken from the URL, including the
            // context, XXConfig, host, port and RequestPrefixes.
            if (pcConfigData != null)
            {
                foreach (PcConfig config in pcConfigData)
                {
                    if (config.id == "SkyDrivePTContext")
                    {
                        setting.SkyDrivePTContext = config.value;
                    }
                    else if (config.id == "DrariBexPTContext")
                    {
                        setting.DrariBexPTContext = config.value;
                    }
                    else if (config.id == "HttpServerIP")
                    {
                        setting.HttpServerIP = config.value;
                    }
                    else if (config.id == "HttpServerPort")
                    {
                        setting.HttpServerPort = config.value;
                    }
                    else if (config.id == "P2pServer")
                    {
                        setting.P2pServer = config.value;
                    }
                    else if (config.id == "OfflineFileServer")
                    {
                        setting.OfflineFileServer = config.value;
                    }
                    else if (config.id == "UpDownloadFileIP")
                    {
                        setting.UpDownloadFileIP = config.value;
                    }
                    else if (config.id == "PortList")
                    {
                        setting.PortList = config.value;
                    }
                    else if (config.id == "ClientResourceName")
                    {
                        setting.ClientResourceName = config.value;
                    }
                    else if (config.id == "CustomizationSchoolNo")
                    {
                        // For this id, the entry's text is used instead of its value.
                        setting.CustomizationSchoolNo = config.text;
                    }
                    else if (config.id == "XXConfig")
                    {
                        setting.XXConfig = config.value;
                    }

                    else if (config.id == "ShowSaveToSkyAction")
                    {
                        setting.ShowSaveToSkyAction = config.value;
                    }
                    else if (config.id == "IsSaveToSkyDrive")
                    {
                        setting.IsSaveToSkyDrive = config.value;
                    }
                    else if (config.id == "ShowResUploadTool")
                    {
                        setting.ShowResUploadTool = config.value;
                    }
                    else if (config.id == "ResServerContextPath")
                    {
                        setting.ResServerContextPath = config.value;
                    }
                    else if(config.id == "TransferBySocket")
                    {
                       
                        setting.TransferBySocket = config.value;
                        
                    }
                    else if (config.id == "ObnezaUrl")
                    {
                        setting.ObnezaUrl = config.value;
                    }
                    else if (config.id == "AppName")
                    {
                        setting.AppName = config.value;
                    }
                    else if (config.id == "MainTtile")
                    {
                        setting.MainTtile = config.value;
                    }
                    else if (config.id == "NotifyTip")
                    {
                        setting.NotifyTip = config.value;
                    }
                    else if (config.id == "SchoolName")
                    {
                        setting.SchoolName = config.value;
                    }
                    else if (config.id == "RequestPrefixes")
                    {
                        setting.RequestPrefixes = config.value;
                    }
                    else if (config.id == "CheckVersionHost")
                    {
                        setting.CheckVersionHost = config.value;
                    }
                    else if (config.id == "SkyDriveName")
                    {
                        setting.SkyDriveName = config.value;
                    }
                    else if (config.id == "FileCountInFolder")
                    {
                        setting.MaxFileCountInFolder = config.value;
                    }
                    else if (config.id == "FileSize")
                    {
                        setting.MaxFileSize = config.value;
                    }
                    else if (config.id == "FileCount")
                    {
                        setting.MaxFileCount = config.value;
                    }

                }
            }



            // A custom XXConfig, whether it came from the URL or from the server, turns on the
            // single-school flag. For any other value, the flag keeps what the server returned.
            if (setting.XXConfig.ToLower() == "custom")
            {
                GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.isSingleSchoolCloudDisk = true;
            }

            // This overwrites any SkyDrivePTContext that the server config supplied. The value
            // depends only on the single-school flag.
            if (!GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.isSingleSchoolCloudDisk)
            {
                setting.SkyDrivePTContext = "/cloudlexueserver";

            }
            else
            {
                setting.SkyDrivePTContext = "/lexueserver";

            }


            // Stores the last-used school ids and school URL so they are kept with the saved
            // settings.
            setting.LastLoginSchoolId = GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.schoolId;
            setting.LastLoginGardaViaSchoolId = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolId;
            setting.SchoolNorrolixUrl = GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.schoolNorrolixUrl;


            // The settings are applied to the current in-memory settings first, and then saved
            // locally.
            SettingsFactory.CurrentSettings.ReadFromSetting(setting);
            SettingsFactory.CurrentSettings.SaveToLocalSetting(setting);

        }
        #endregion 设置本地设置信息

        #region 检查用户名和密码是否有效
        /// <summary>
        /// 检查用户名和密码是否有效
        /// </summary>
        /// <returns></returns>
        private bool CheckedUserNameAndPassword()
        {
            // A user name that is null, empty or only whitespace fails the check.
            if (string.IsNullOrWhiteSpace(UserName))
            {
                ErrorCode = "请输入用户名或密码";
                return false;
            }

            // The password gives the same message as the user name, so the user is not told which
            // field is missing.
            if (string.IsNullOrWhiteSpace(Password))
            {
                ErrorCode = "请输入用户名或密码";
                return false;
            }
            return true;
        }
        #endregion 检查用户名和密码是否有效

        #region 检查是否为自动登录
        /// <summary>
        /// Loads the saved login config into the bound properties, which also fills the form.
        /// </summary>
        public void CheckedAutoLogin()
        {
            bool bremPassword = false;
            bool bAutoLogin = false;
            string username = null;
            string pwd = null;
            new LoginManager().GetLoginConfig(out username, out pwd, out bremPassword, out bAutoLogin);

            RememberPassword = bremPassword;
            AutoLogin = bAutoLogin;
            UserName = username;
            Password = pwd;
            // With auto-login saved, AsyncLogin starts directly, without the blank-field check
            // that Login runs and without clearing ErrorCode first.
            if (AutoLogin)
            {
                Thread th = new Thread(new ThreadStart(AsyncLogin));
                th.Start();
            }

        }
        #endregion 检查是否为自动登录
    }
}
