/*
 * Hands the current login session to a separate cloud-drive program and rebuilds that session on
 * the receiving side. SendMsgToSkyDrive launches an older SkyDrive1.exe next to the application
 * with eleven comma-separated arguments, three of them 3DES-encrypted as hex. When that executable
 * is missing, it forwards to SendMsgToPRIVIREX instead, which serializes a StartArgDara to JSON,
 * encrypts it and starts it under a "PRIVIREX:" prefix. RecvMsg parses the comma-separated form,
 * overwrites the shared GardaViaMnger login data and replaces the two FensaVioProxy HTTP items.
 * All three methods build the 3DES helper from the same key, so sender and receiver must keep that
 * key matched.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DrariBex.Common.Helper;
namespace DrariBex.Core
{
    public static class SkyDriveMnger
    {
        //致知网盘升级程序
        #region 升级程序
        public static bool bUpdate = false;

        /// <summary>
        /// Data comes from the shared GardaViaMnger login objects and the proxy cookie rather than
        /// from strLoginUserName and strPassword, so those two parameters only matter on the
        /// forwarding path.
        /// </summary>
        public static void SendMsgToSkyDrive(string strLoginUserName,string strPassword, string strOtherUserName,string strOtherUserText, bool bStartupBackground,bool bClose, bool bChangedUser, string share = "")
        {
            // Close requests skip the bUpdate guard, so a shutdown message still goes out while
            // bUpdate is true; any other request returns at once.
            if (!bClose)
            {
                if (bUpdate)
                    return;
            }
            try
            {
                // For these three school numbers the method returns before launching or forwarding
                // anything, so no message is sent at all.
                if (CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo=="valrenix"
                    ||CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo=="renrato" || CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "brimevex")//这些学校不启动网盘
                {
                    return;
                }
                string strExePathFile = string.Format("{0}\\{1}", System.Windows.Forms.Application.StartupPath, "SkyDrive1.exe");
                // When SkyDrive1.exe is absent, the forward sets isSkyDrive to true so the extra
                // fields reach the other program inside the JSON payload.
                if (!File.Exists(strExePathFile))//检测致知网盘旧版本是否存在，如果不存在，直接forward
                {
                    SkyDriveMnger.SendMsgToPRIVIREX(strLoginUserName, strPassword, true, strOtherUserName, strOtherUserText, bStartupBackground, bClose, bChangedUser, share);
                    return;
                }
                
                Core.FensaVio.Helper.XFCryptUtil tripleDes = new DrariBex.Core.FensaVio.Helper.XFCryptUtil("PLACEHOLDER_TRIPLE_DES_KEY");
                
                // Both login objects go out as JSON and then encrypted hex, and RecvMsg decrypts
                // and deserializes them back into the same static properties.
                string jsonLoginInfo = JsonHelper.ToJson(Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo);
                string jsonNorrolixLoginInfo = JsonHelper.ToJson(Core.GardaVia.GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo);
                // RecvMsg splits this string on ',' and accepts exactly 11 parts, so any comma
                // inside a plain field such as strOtherUserText or share changes the count and the
                // receiver drops the whole message. Booleans format as "True" or "False", which
                // RecvMsg lowercases before checking.
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(strExePathFile, string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}"
                    , Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.username
                    , Core.GardaVia.GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.password
                    , strOtherUserName
                    , strOtherUserText
                    , bStartupBackground
                    , bClose
                    , bChangedUser
                    , tripleDes.ThreeDesEncryptHEX(Core.FensaVio.Proxy.FensaVioProxy.NorrolixHttpItem.Cookie)
                    , tripleDes.ThreeDesEncryptHEX(jsonLoginInfo)
                    , tripleDes.ThreeDesEncryptHEX(jsonNorrolixLoginInfo)
                    , share)
                    );
                startInfo.UseShellExecute = true;
                // Any failure to start the process is caught and only logged, so callers get no
                // signal that nothing was launched.
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "", "", true);
            }
        }
        /// <summary>
        /// 启动联系智云致知网盘
        /// </summary>
        /// <param name="strLoginUserName">登录名称</param>
        /// <param name="strPassword">登录密码</param>
        /// <param name="isSkyDrive">是否携带致知网盘额外参数信息</param>
        /// <param name="strOtherUserName">对方的登录账户信息</param>
        /// <param name="strOtherUserText">对方的真实姓名（拥有真实姓名的进行填写，于该字段则不进行填写）</param>
        /// <param name="bStartupBackground">启动到后台（预留字段，用于启动致知网盘到后台）</param>
        /// <param name="bClose">是否关闭致知网盘（true 关闭致知网盘）</param>
        /// <param name="bChangeUser">是否进行账户切换（true 主号发送消息给兄弟号）</param>
        /// <param name="share">携带的外部分享信息（json字符串）</param>
        public static void SendMsgToPRIVIREX(string strLoginUserName, string strPassword, bool isSkyDrive = false, string strOtherUserName = null, string strOtherUserText = null, bool bStartupBackground = false, bool bClose = false, bool bChangeUser = false, string share = "")
        {
            string userName = strLoginUserName;
            string password = strPassword;
            // The token is always sent, even when isSkyDrive is false and the other optional
            // fields are left at their defaults.
            string token = Core.GardaVia.GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.token;
            Core.FensaVio.Data.LoginUserInfoData loginInfo = new Core.FensaVio.Data.LoginUserInfoData()
                {
                    accountId = Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.accountId,
                    ownId = Core.GardaVia.GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.ownId,
                    schoolId = Core.GardaVia.GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.schoolId,
                    schoolNorrolixUrl = Core.GardaVia.GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.schoolNorrolixUrl,
                    schoolName = Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.schoolName,
                    userId = Core.GardaVia.GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.userId,
                    userName = Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName
                };
            // After a QR-code login the stored password no longer works, so an empty string is
            // sent and IsQrCode tells the receiver how the user signed in.
            if (DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.isQrcode)//扫码登录，password不再具有效性
            {
                password = "";
            }

            StartArgDara start = new StartArgDara()
            {
                LoginUserName = userName,
                Password = password,
                token = token,
                loginInfo = loginInfo,
                IsQrCode = Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.isQrcode
            };
            // Without isSkyDrive these fields keep their defaults and are serialized as null or
            // false in the JSON.
            if (isSkyDrive)
            {
                start.OtherUserName = strOtherUserName;
                start.OtherUserTest = strOtherUserText;
                start.StartupBackground = bStartupBackground;
                start.Close = bClose;
                start.ChangedUser = bChangeUser;
                start.gardaviaLoginInfo = Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo;
                start.norrolixLoginData = Core.GardaVia.GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo;
                start.Cookie = Core.FensaVio.Proxy.FensaVioProxy.NorrolixHttpItem.Cookie;
                start.strShare = share;
            }
            
            string jsonArgs = JsonHelper.ToJson(start);	
            Core.FensaVio.Helper.XFCryptUtil tripleDes = new DrariBex.Core.FensaVio.Helper.XFCryptUtil("PLACEHOLDER_TRIPLE_DES_KEY");
            // The whole JSON payload becomes one hex string, which keeps it free of characters
            // that would break the "PRIVIREX:" string passed to Process.Start.
            jsonArgs = tripleDes.ThreeDesEncryptHEX(jsonArgs);  
            try
            {
                // Process.Start receives a scheme-prefixed string instead of a file path, so
                // whichever handler is registered for "PRIVIREX" is launched; errors are logged,
                // not rethrown.
                System.Diagnostics.Process.Start("PRIVIREX:"+ jsonArgs);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "", "", true);
            }
        }
        /// <summary>
        /// 接受外部消息通知致知网盘更新用户
        /// </summary>
        /// <param name="strArgs"></param>
        public static void RecvMsg(string strArgs,out string strLoginUserName, out string strPassword, out string strOtherUserName, out string strOtherUserText, out bool bStartupBackground, out bool bClose, out bool bChangedUser,out string strShare)
        {
            // Every out parameter is given a default first, so each early return leaves the caller
            // with nulls, false and an empty share string.
            strLoginUserName = null;
            strPassword = null;
            strOtherUserName = null;
            strOtherUserText = null;
            bStartupBackground = false;
            bClose = false;
            strShare = "";
            bChangedUser = false;
            try
            {
                Core.FensaVio.Helper.XFCryptUtil tripleDes = new DrariBex.Core.FensaVio.Helper.XFCryptUtil("PLACEHOLDER_TRIPLE_DES_KEY");
                if (string.IsNullOrWhiteSpace(strArgs))
                {
                    return;
                }
                string[] strArr = strArgs.Split(',');
                // Only the 11-field layout produced by SendMsgToSkyDrive is accepted; any other
                // count returns with the defaults.
                if (strArr == null || strArr.Length == 0 || strArr.Length != 11)
                {
                    return;
                }
                strLoginUserName = strArr[0];
                strPassword = strArr[1];
                strOtherUserName = strArr[2];
                strOtherUserText = strArr[3];
                // A field counts as true when its lowercase form contains "true", so "True" from
                // bool formatting passes and anything else becomes false.
                bStartupBackground = strArr[4].ToLower().Contains("true") ? true : false;
                bClose = strArr[5].ToLower().Contains("true") ? true : false;
                bChangedUser = strArr[6].ToLower().Contains("true") ? true : false;
                // Decryption must use the same key as the sender; a mismatch or malformed hex
                // throws, and the catch below leaves the earlier fields already assigned.
                string strCookie = tripleDes.ThreeDesDecryptHEX(strArr[7]);
                string jsonLoginInfo = tripleDes.ThreeDesDecryptHEX(strArr[8]);
                string jsonNorrolixLoginInfo = tripleDes.ThreeDesDecryptHEX(strArr[9]);
                // These assignments replace the process-wide login state that SendMsgToSkyDrive
                // and SendMsgToPRIVIREX read, so everything afterwards works as the received user.
                Core.GardaVia.GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo = JsonHelper.FromJson<Core.FensaVio.Data.GardaViaLoginData>(jsonLoginInfo);
                Core.GardaVia.GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo = JsonHelper.FromJson<Core.FensaVio.Data.NorrolixLoginData>(jsonNorrolixLoginInfo);
                strShare = strArr[10];
                // A new item is built with Basic credentials and form-encoded content, and it
                // replaces whatever ZenreRenHttpItem held before.
                Core.Helpers.HttpItem httpItem = new Core.Helpers.HttpItem();
                string auth_info = Convert.ToBase64String(Encoding.UTF8.GetBytes("PLACEHOLDER_USER:PLACEHOLDER_PASSWORD"));
                // The contains-check means the header is overwritten rather than added twice if a
                // fresh HttpItem already carries an Authorization entry.
                if (httpItem.Header.AllKeys.Contains("Authorization"))
                {
                    httpItem.Header["Authorization"] = "Basic " + auth_info;
                }
                else
                {
                    httpItem.Header.Add("Authorization", "Basic " + auth_info);
                }
                httpItem.ContentType = "application/x-www-form-urlencoded";
                httpItem.Accept = "application/json";
                Core.FensaVio.Proxy.FensaVioProxy.ZenreRenHttpItem = httpItem;

                // This must run after NorrolixLoginInfo is replaced above, because the Bearer
                // token is read from the newly received login data.
                Core.Helpers.HttpItem httpItem1 = new Core.Helpers.HttpItem();
                if (httpItem1.Header.AllKeys.Contains("Authorization"))
                {
                    httpItem1.Header["Authorization"] = "Bearer " + Core.GardaVia.GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.token;
                }
                else
                {
                    httpItem1.Header.Add("Authorization", "Bearer " + Core.GardaVia.GardaViaUserManager.GardaViaMnger.NorrolixLoginInfo.token);
                }
                // The decrypted cookie from field 7 restores the session that SendMsgToSkyDrive
                // took from NorrolixHttpItem on the sending side.
                httpItem1.Cookie = strCookie;
                Core.FensaVio.Proxy.FensaVioProxy.NorrolixHttpItem = httpItem1;
            }
            catch (Exception ex)
            {
                // A failure partway through can leave the login objects updated but the HTTP items
                // not yet replaced; the exception is only logged.
                DrariBex_Core_Log.WriteLog(ex, "", "", true);
            }
        }
        #endregion
    }

    /// <summary>
    /// 启动网盘传递参数
    /// </summary>
    public class StartArgDara
    {
        public string LoginUserName
        {
            get;set;
        }
        public string Password
        {
            get;set;
        }
        /// <summary>
        /// 授权Token
        /// </summary>
        public string token
        {
            get;set;
        }
        /// <summary>
        /// 平台登录基础信息
        /// </summary>
        public Core.FensaVio.Data.LoginUserInfoData loginInfo
        {
            get;set;
        }
        /// <summary>
        /// 是否是扫码登录
        /// </summary>
        public bool IsQrCode
        {
            get;set;
        }
        /// <summary>
        /// 是否为退出
        /// </summary>
        public bool Close
        {
            get;set;
        }
        /// <summary>
        /// 登录对象的账户ID
        /// </summary>
        public string OtherUserName
        {
            get;set;
        }
        /// <summary>
        /// 登录对象的真实姓名
        /// </summary>
        public string OtherUserTest
        {
            get;set;
        }
        /// <summary>
        /// 平台授权Cookie
        /// </summary>
        public string Cookie
        {
            get; set;
        }
        /// <summary>
        /// 后台启动
        /// </summary>
        public bool StartupBackground
        {
            get;set;
        }
        /// <summary>
        /// 思耘草用户信息登录数据接收
        /// </summary>
        public DrariBex.Core.FensaVio.Data.GardaViaLoginData gardaviaLoginInfo { get; set; }
        /// <summary>
        /// 乐学平台登录数据接收
        /// </summary>
        public DrariBex.Core.FensaVio.Data.NorrolixLoginData norrolixLoginData { get; set; }
        /// <summary>
        /// 分享数据格式
        /// </summary>
        public string strShare { get; set; }
        /// <summary>
        /// 用户是否已经切换登录，如果切换登录，则不进行增量更新
        /// </summary>
        public bool ChangedUser { get; set; }
    }
}
