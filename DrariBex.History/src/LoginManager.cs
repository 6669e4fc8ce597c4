/*
 * Keeps the saved login list in LoginSetting.xml under the application data cache folder, with
 * each user name and password passed through XFCryptUtil's ThreeDes HEX calls using a fixed key.
 * GetLoginConfigList reads and decrypts every usable entry. SaveLoginConfig merges one login into
 * that list, puts it first, and writes it back through SaveLoginConfigList, which re-encrypts each
 * entry and applies the remember and auto-login rules. GetLoginConfig reads only the first entry,
 * so the list order decides which account is offered. Each public method catches its exceptions,
 * logs them and returns false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Helper;
using DrariBex.Common;
using DrariBex.Common.Helpers;

namespace DrariBex.History
{
    public class LoginManager
    {
        /// <summary>
        /// Last LoginSetting read from disk by GetLoginConfig or GetLoginConfigList.
        /// SaveLoginConfigList reuses it when set and replaces only its Users list; when it is
        /// null, it starts from a new LoginSetting.
        /// </summary>
        private LoginSetting loginSet;
        private string strLoginSettingFilePath;
        public LoginSetting LoginSet
        {
            get
            {
                return this.loginSet;
            }
        }
        public LoginManager()
        {
            // The path is built once per instance, and every method reads or writes this same
            // file.
            this.strLoginSettingFilePath = ApplicationDataCacheDir.AppDataCacheDir + "\\LoginSetting.xml";
        }

        /// <summary>
        /// Fills the out values from the first stored user only. Returns false when the file is
        /// missing or an exception is caught and logged. Otherwise it returns true, even when it
        /// stops early and leaves later outputs at their defaults.
        /// </summary>
        public bool GetLoginConfig(out string strUserName, out string strPassword, out bool bRememberPassword, out bool bAutoLogin)
        {
            // These are the defaults the caller sees on any early return: no name, no password,
            // remember on, auto-login off.
            strUserName = null;
            strPassword = null;
            bRememberPassword = true;
            bAutoLogin = false;
            try
            {
                if (!File.Exists(this.strLoginSettingFilePath))
                {
                    return false;
                }
                XFCryptUtil xFCryptUtil = new XFCryptUtil("CRYPT_KEY_PLACEHOLDER");

                XmlSerializerHelper<LoginSetting>.DeSerialize(strLoginSettingFilePath, out loginSet);
                if (this.loginSet != null)
                {
                    // A blank stored name, or one that decrypts to empty, ends the read with true
                    // and only the defaults. An empty Users list throws here and is reported as
                    // false through the catch.
                    if (!string.IsNullOrWhiteSpace(this.loginSet.Users[0].UserName))
                    {
                        string userBare = this.loginSet.Users[0].UserName;
                        strUserName = xFCryptUtil.ThreeDesDecryptHEX(userBare);
                        if (string.IsNullOrEmpty(strUserName))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                    // Remember is set before the password check. A user without a stored password
                    // therefore returns with this flag, but with auto-login still false.
                    bRememberPassword = this.loginSet.Users[0].RememberPassword;
                    if (!string.IsNullOrWhiteSpace(this.loginSet.Users[0].Password))
                    {
                        string password = this.loginSet.Users[0].Password;
                        strPassword = xFCryptUtil.ThreeDesDecryptHEX(password);
                    }
                    else
                    {
                        return true;
                    }
                    bAutoLogin = this.loginSet.Users[0].AutoLogin;
                }
            }
            catch (Exception ex)
            {
                NewLog.Instance.WriteCommon_log("", ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Merges one login into the saved list and writes it. The list is read back decrypted, and
        /// the entry for this name is updated or created and then placed at index 0, which is the
        /// entry GetLoginConfig reads. Example: with [alice, bob] stored, saving bob gives [bob,
        /// alice].
        /// </summary>
        public bool SaveLoginConfig(string strUserName, string strPassword, bool bRememberPassword, bool bAutoLogin)
        {
            try
            {
                ObservableCollection<LoginUserItem> users = null;
                // Entries that GetLoginConfigList skips (blank name or empty decryption) are not
                // in this list, so they disappear from the file when it is rewritten.
                GetLoginConfigList(out users);
                if (users != null && users.Count > 0)
                {
                    // The write goes through a new LoginManager whose loginSet is null, so
                    // SaveLoginConfigList serializes a fresh LoginSetting that holds just this
                    // user list.
                    LoginManager manager = new LoginManager();
                    // Stored names are trimmed before the comparison but strUserName is not, so a
                    // caller's " bob" does not match a stored "bob".
                    IEnumerable<LoginUserItem> queryResults = from item in users
                                                              where item.UserName.Trim() == strUserName
                                                              select item;
                    if (queryResults != null && queryResults.Count<LoginUserItem>() > 0)
                    {
                        // Only the first match is moved and updated. Its NorrolixUserName is kept,
                        // and any further entries with the same trimmed name stay where they are.
                        LoginUserItem userItem = queryResults.ElementAt<LoginUserItem>(0);

                        users.Remove(userItem);

                        userItem.Password = strPassword;
                        userItem.RememberPassword = bRememberPassword;
                        userItem.AutoLogin = bAutoLogin;

                        users.Insert(0, userItem);
                    }
                    else
                    {
                        LoginUserItem userItem = new LoginUserItem();
                        userItem.UserName = strUserName;
                        userItem.Password = strPassword;
                        userItem.RememberPassword = bRememberPassword;
                        userItem.AutoLogin = bAutoLogin;
                        userItem.NorrolixUserName = DrariBex.Core.FensaVio.Config.XFMainConfig.NorrolixUserName;
                        users.Insert(0, userItem);
                    }
                    manager.SaveLoginConfigList(users);
                }
                else
                {
                    // When there are no readable saved users, the file is written with this single
                    // login.
                    LoginManager manager = new LoginManager();

                    users = new ObservableCollection<LoginUserItem>();
                    LoginUserItem userItem = new LoginUserItem();
                    userItem.UserName = strUserName;
                    userItem.Password = strPassword;
                    userItem.RememberPassword = bRememberPassword;
                    userItem.AutoLogin = bAutoLogin;
                    userItem.NorrolixUserName = DrariBex.Core.FensaVio.Config.XFMainConfig.NorrolixUserName;

                    users.Insert(0, userItem);

                    manager.SaveLoginConfigList(users);
                }
            }
            catch (Exception ex)
            {
                NewLog.Instance.WriteCommon_log("", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads every stored user into a new collection and decrypts name and password. users is
        /// never null on return, even when false is returned for a missing file or a caught
        /// exception.
        /// </summary>
        public bool GetLoginConfigList(out ObservableCollection<LoginUserItem> users)
        {
            users = new ObservableCollection<LoginUserItem>();
            try
            {
                if (!File.Exists(this.strLoginSettingFilePath))
                {
                    return false;
                }

                XFCryptUtil xFCryptUtil = new XFCryptUtil("CRYPT_KEY_PLACEHOLDER");
                
                XmlSerializerHelper<LoginSetting>.DeSerialize(strLoginSettingFilePath, out loginSet);
                if (this.loginSet != null && this.loginSet.Users != null)
                {
                    foreach (UserCfg userData in this.loginSet.Users)
                    {
                        LoginUserItem userItem = new LoginUserItem();
                        // Entries with a blank name, or a name that decrypts to empty, are
                        // skipped.
                        if (!string.IsNullOrWhiteSpace(userData.UserName))
                        {
                            userItem.UserName = xFCryptUtil.ThreeDesDecryptHEX(userData.UserName);
                            if (!string.IsNullOrEmpty(userItem.UserName))
                            {
                                userItem.RememberPassword = userData.RememberPassword;

                                if (!string.IsNullOrWhiteSpace(userData.Password))
                                {
                                    userItem.Password = xFCryptUtil.ThreeDesDecryptHEX(userData.Password);
                                }
                                else
                                {
                                    // A blank stored password becomes an empty string, never null.
                                    userItem.Password = "";
                                }
                                userItem.AutoLogin = userData.AutoLogin;
                                userItem.NorrolixUserName = userData.NorrolixUserName;
                                users.Add(userItem);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NewLog.Instance.WriteCommon_log("", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the given list in its order, so index 0 becomes the entry GetLoginConfig reads. A
        /// missing file is first created empty, and Serialize then fills it.
        /// </summary>
        public bool SaveLoginConfigList(ObservableCollection<LoginUserItem> users)
        {
            try
            {
                if (!File.Exists(this.strLoginSettingFilePath))
                {
                    FileStream fileStream = File.Create(this.strLoginSettingFilePath);
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }
                if (this.loginSet == null)
                {
                    this.loginSet = new LoginSetting();
                }
                // Users is replaced, not appended to, so the file holds exactly the passed list.
                this.loginSet.Users = new List<UserCfg>();

                //强制使用加密方式运行记住密码
                foreach (var loginUserItem in users)
                {
                    XFCryptUtil xFCryptUtil = new XFCryptUtil("CRYPT_KEY_PLACEHOLDER");
                    string userName = xFCryptUtil.ThreeDesEncryptHEX(loginUserItem.UserName);
                    string password = xFCryptUtil.ThreeDesEncryptHEX(loginUserItem.Password);

                    UserCfg userCfg = new UserCfg();
                    userCfg.UserName = userName;
                    userCfg.Password = password;
                    userCfg.RememberPassword = false;
                    userCfg.AutoLogin = false;
                    userCfg.NorrolixUserName = loginUserItem.NorrolixUserName;

                    // Auto-login forces remember on, and remember alone keeps the encrypted
                    // password. With neither flag the password is cleared to an empty string,
                    // which GetLoginConfigList reads back as "".
                    if (loginUserItem.AutoLogin)
                    {
                        userCfg.RememberPassword = true;
                        userCfg.AutoLogin = true;
                    }
                    else if (loginUserItem.RememberPassword)
                    {
                        userCfg.RememberPassword = true;
                    }
                    else
                    {
                        userCfg.Password = "";
                    }
                    this.loginSet.Users.Add(userCfg);
                }

                XmlSerializerHelper<LoginSetting>.Serialize(strLoginSettingFilePath, loginSet);
            }
            catch (Exception ex)
            {
                NewLog.Instance.WriteCommon_log("", ex);
                return false;
            }
            return true;
        }
    }
}
