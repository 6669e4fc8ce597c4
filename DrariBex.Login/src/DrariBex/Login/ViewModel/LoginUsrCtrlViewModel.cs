/*
 * View model for the username/password login form, kept as one static instance (LoginVM) that the
 * form and other code share. InitData loads the saved credentials and the school choice, and may
 * call Login straight away. Login and AsyncLogin each run the platform login on a background
 * thread and both end in LoginEnd. LoginEnd stores the login data, works out the Norrolix server
 * address, logs in there, and announces success through SendMsg_XNTHttpLoginOK. IsBusy stays true
 * for the whole background run, and ErrorCode holds the text shown for every failure, including
 * load failures reported later by message.
 */
using System;
using System.Threading;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DrariBex.Common.Helper;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using DrariBex.Core.XMessage;
using DrariBex.CustomizationReourses;
using DrariBex.History;

namespace DrariBex.Login.ViewModel
{
    /// <summary>
    /// 登录界面的视图模型
    /// </summary>
    public class LoginUsrCtrlViewModel : ViewModelBase
    {
        /// <summary>
        /// The constructor is private, so this field is the only instance; its state stays in place
        /// from one use of the form to the next.
        /// </summary>
        public static readonly LoginUsrCtrlViewModel LoginVM = new LoginUsrCtrlViewModel();

        private XFMessageManager MessageManager = new XFMessageManager();

        /// <summary>
        /// The ChangedMainView handler ignores its int value, so any view change hides the school
        /// list.
        /// </summary>
        private LoginUsrCtrlViewModel()
        {
            //选好学校后回到登录界面
            MessageManager.AddMessage<int>(this, XMessageType.ChangedMainView, (view) => { IsSchoolListShow = false; });
            //登录后加载数据失败（如学生、家长账号）时显示原因
            MessageManager.AddMessage<NotificationMessage>(this, XMessageType.GET_XNT_ORGCHART_FAILED, On_LoginFailed);
        }

        private string strCurSchoolName;
        /// <summary>
        /// 当前选择的学校名称
        /// </summary>
        public string CurSchoolName
        {
            get { return strCurSchoolName; }
            set
            {
                strCurSchoolName = value;
                RaisePropertyChanged("CurSchoolName");
            }
        }

        private string strUserName;
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get { return strUserName; }
            set
            {
                strUserName = value;
                RaisePropertyChanged("UserName");
            }
        }

        private string strPassword;
        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return strPassword; }
            set
            {
                strPassword = value;
                RaisePropertyChanged("Password");
            }
        }

        private bool bRememberPassword;
        /// <summary>
        /// 记住密码
        /// </summary>
        public bool RememberPassword
        {
            get { return bRememberPassword; }
            set
            {
                bRememberPassword = value;
                RaisePropertyChanged("RememberPassword");
            }
        }

        private bool bAutoLogin;
        /// <summary>
        /// 自动登录
        /// </summary>
        public bool AutoLogin
        {
            get { return bAutoLogin; }
            set
            {
                bAutoLogin = value;
                RaisePropertyChanged("AutoLogin");
            }
        }

        private bool bIsBusy;
        /// <summary>
        /// 正在登录
        /// </summary>
        public bool IsBusy
        {
            get { return bIsBusy; }
            set
            {
                bIsBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        private string strErrorCode;
        /// <summary>
        /// 登录失败的提示
        /// </summary>
        public string ErrorCode
        {
            get { return strErrorCode; }
            set
            {
                strErrorCode = value;
                RaisePropertyChanged("ErrorCode");
            }
        }

        private bool bIsSchoolListShow;
        /// <summary>
        /// 是否显示学校选择界面
        /// </summary>
        public bool IsSchoolListShow
        {
            get { return bIsSchoolListShow; }
            set
            {
                bIsSchoolListShow = value;
                RaisePropertyChanged("IsSchoolListShow");
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        public ICommand LoginCommand
        {
            // Each read of this property creates a new RelayCommand that wraps Login and has no
            // CanExecute check.
            get { return new RelayCommand(Login); }
        }

        /// <summary>
        /// 选择学校
        /// </summary>
        public ICommand SelectSchoolCommand
        {
            // This only shows the school list; it is hidden again by the ChangedMainView message
            // handled in the constructor.
            get { return new RelayCommand(() => { IsSchoolListShow = true; }); }
        }

        /// <summary>
        /// 打开登录窗口时：读取保存的账号与学校，设置了自动登录则登录
        /// </summary>
        public void InitData()
        {
            string username, pwd;
            bool bRemember, bAuto;
            // Saved values overwrite whatever the form held. The password reaches the PasswordBox
            // only when the view's InitData copies it there afterwards.
            new LoginManager().GetLoginConfig(out username, out pwd, out bRemember, out bAuto);
            UserName = username;
            Password = pwd;
            RememberPassword = bRemember;
            AutoLogin = bAuto;

            // The school view model is initialized here, and its current school's name is copied
            // out for display.
            SchoolListViewModel.SchoolVM.InitData();
            CurSchoolName = SchoolListViewModel.SchoolVM.CusSchool.SchoolName;

            // Auto-login uses the credentials just read, so with an empty saved password Login
            // stops at its empty-field check.
            if (AutoLogin)
            {
                Login();
            }
        }

        /// <summary>
        /// 用户名、密码登录
        /// </summary>
        public void Login()
        {
            // Clearing first removes the previous error as soon as a new attempt starts.
            ErrorCode = "";
            // Whitespace-only values count as empty. In that case no thread starts and IsBusy
            // stays false.
            if (string.IsNullOrWhiteSpace(UserName) || string.IsNullOrWhiteSpace(Password))
            {
                ErrorCode = "请输入用户名或密码";
                return;
            }
            IsBusy = true;
            // The values are captured before the thread starts. The username is trimmed, but the
            // password is used exactly as typed.
            string username = UserName.Trim();
            string pwd = Password;
            // The network calls run on a background thread. IsBackground means this thread does
            // not keep the process alive.
            new Thread(() =>
            {
                try
                {
                    FensaVioProxy proxy = new FensaVioProxy(null);
                    GardaViaLoginData data;
                    string errorTip, encryptedString;
                    bool isOk = proxy.Login(username, pwd, out data, out errorTip, out encryptedString);
                    if (isOk)
                    {
                        // The encrypted string returned by the platform login is kept on the
                        // shared user manager only when that login succeeded.
                        GardaViaUserManager.GardaViaMnger.EncryptedString = encryptedString;
                    }
                    // Settings are saved only when LoginEnd reports full success, so a failed
                    // attempt leaves the stored account unchanged. RememberPassword and AutoLogin
                    // are read at that moment.
                    if (LoginEnd(proxy, isOk, data, errorTip, pwd))
                    {
                        new LoginManager().SaveLoginConfig(username, pwd, RememberPassword, AutoLogin);
                    }
                }
                finally
                {
                    // finally clears IsBusy on every path, including when the proxy throws.
                    IsBusy = false;
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 扫码登录：isEncryptedString 为 true 时用手机端确认后的加密串登录，否则用 ftoken 登录
        /// </summary>
        public void AsyncLogin(string strLogin, bool isEncryptedString = false)
        {
            // Unlike Login, this method has no empty-input check; strLogin goes straight to the
            // proxy.
            ErrorCode = "";
            IsBusy = true;
            new Thread(() =>
            {
                try
                {
                    FensaVioProxy proxy = new FensaVioProxy(null);
                    GardaViaLoginData data;
                    string errorTip;
                    // isEncryptedString picks the proxy call: EncryptedStringLogin for the string
                    // confirmed on the phone, otherwise the token overload of Login.
                    bool isOk = isEncryptedString
                        ? proxy.EncryptedStringLogin(strLogin, out data, out errorTip)
                        : proxy.Login(strLogin, out data, out errorTip);
                    // Only the encrypted-string path stores strLogin as the user's
                    // EncryptedString; a token login leaves the stored value as it was.
                    if (isOk && isEncryptedString)
                    {
                        GardaViaUserManager.GardaViaMnger.EncryptedString = strLogin;
                    }
                    // An empty password is passed on, so the Norrolix login in LoginEnd gets no
                    // password. Its result is not used to save settings.
                    LoginEnd(proxy, isOk, data, errorTip, "");
                }
                finally
                {
                    IsBusy = false;
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 平台登录之后：取令牌、实名，登录云平台，成功则通知主程序加载数据（HttpLoginOK）
        /// </summary>
        private bool LoginEnd(FensaVioProxy proxy, bool isOk, GardaViaLoginData data, string errorTip, string password)
        {
            try
            {
                // A failed platform login shows the proxy's tip, or a default
                // wrong-username-or-password text when the tip is null or empty.
                if (!isOk)
                {
                    ErrorCode = string.IsNullOrEmpty(errorTip) ? "用户名或密码错误！" : errorTip;
                    return false;
                }
                // A new token is requested with the current user sign before this login's data is
                // stored on the shared manager. The real-name lookup then uses data.userId.
                proxy.GetNewToken(GardaViaUserManager.GardaViaMnger.CurrentUserSign);
                GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = data;
                proxy.GetRealInfo(data.userId);
                // Only an exact, case-sensitive "obneza" authType sets the flag. The flag is
                // stored in the global settings and also passed to the Norrolix login below.
                bool isObneza = data.authType == "obneza";
                SettingsFactory.CurrentSettings.IsObneza = isObneza;

                //学校自建加载服务器时，云平台地址由学校配置给出
                string norrolixUrl = data.configs.cloudNorrolixUrl;
                // pcXxConfig is parsed as a JSON array of id/value entries. When it is blank,
                // nothing is parsed and cloudNorrolixUrl is used as it is.
                PcConfig[] configArr = string.IsNullOrWhiteSpace(data.configs.pcXxConfig) ? null : JsonHelper.FromJson<PcConfig[]>(data.configs.pcXxConfig);
                // Only an XXConfig value of "custom", in any letter case, replaces the address. A
                // missing XXConfig reads as "" and keeps cloudNorrolixUrl.
                if (configArr != null && GetConfig(configArr, "XXConfig").ToLower() == "custom")
                {
                    // The address is RequestConnecter.GetPrefixe applied to the prefix, IP and
                    // port entries, with the context entry appended. Any missing entry contributes
                    // an empty string.
                    norrolixUrl = RequestConnecter.GetPrefixe(GetConfig(configArr, "RequestPrefixes"), GetConfig(configArr, "HttpServerIP"), GetConfig(configArr, "HttpServerPort"))
                        + GetConfig(configArr, "DrariBexPTContext");
                }

                NorrolixLoginData norrolixInfo = null;
                // With no server address there is no remote call. A successful login record is
                // built locally from the platform data, with userType "2" and userId also used as
                // ownId.
                if (string.IsNullOrWhiteSpace(norrolixUrl))
                {
                    //没有加载服务器地址，直接无密码登录
                    norrolixInfo = new NorrolixLoginData()
                    {
                        success = true,
                        password = password,
                        schoolId = data.schoolId,
                        userType = "2",
                        isSingleSchoolCloudDisk = false,
                        userId = data.userId,
                        ownId = data.userId
                    };
                }
                else if (new FensaVioProxy(null).GetNorrolixUserInfo(norrolixUrl, data.schoolUsername, data.fleafSchoolId, password, out norrolixInfo, isObneza, data.configs.tgt))
                {
                    // The password passed into this method is written onto the returned info,
                    // replacing whatever the server sent.
                    norrolixInfo.password = password;
                }
                else
                {
                    // The server's errorMsg is shown when present; otherwise the default
                    // wrong-credentials text is used.
                    ErrorCode = norrolixInfo != null && !string.IsNullOrWhiteSpace(norrolixInfo.errorMsg) ? norrolixInfo.errorMsg : "用户名或密码错误！";
                    return false;
                }
                // Both success paths reach this line. The info is stored before the success
                // message is sent.
                GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo = norrolixInfo;

                // Listeners receive the resolved address, which is empty when the no-server path
                // was taken.
                XMessageManager.MessageMnger.SendMsg_XNTHttpLoginOK(norrolixUrl);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception in the steps above, JSON parsing included, becomes a generic
                // no-data message plus a core log entry, and the login counts as failed.
                ErrorCode = "登录失败,服务器端未返回任何数据!";
                DrariBex_Core_Log.WriteLog(ex, "登录失败：");
                return false;
            }
        }

        /// <summary>
        /// 学校配置项的值
        /// </summary>
        private static string GetConfig(PcConfig[] configArr, string id)
        {
            // Linear search where the first entry with an exactly matching id wins. A missing id
            // and a null value both give "", never null.
            foreach (PcConfig config in configArr)
            {
                if (config.id == id)
                {
                    return config.value ?? "";
                }
            }
            return "";
        }

        /// <summary>
        /// 登录后加载数据失败，回到登录界面显示原因
        /// </summary>
        private void On_LoginFailed(NotificationMessage msg)
        {
            // Messages with blank text are ignored. Otherwise the text replaces ErrorCode and the
            // busy state ends.
            if (msg != null && !string.IsNullOrWhiteSpace(msg.Notification))
            {
                ErrorCode = msg.Notification;
                IsBusy = false;
            }
        }
    }
}
