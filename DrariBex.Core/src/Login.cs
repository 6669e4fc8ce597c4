/*
 * Defines the saved login settings that are serialized to XML as a LoginSetting root. The root
 * holds a Users element of User entries, each with a name, a password, remember-password and
 * auto-login flags, and a NorrolixUserName. LoginUserItem carries the same fields without any XML
 * mapping.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DrariBex.Core
{
    /// <summary>
    /// XmlSerializer writes the Users list as a Users element with one User child per entry; the
    /// list is null until it is set or deserialized.
    /// </summary>
    [Serializable]
    [XmlRoot("LoginSetting")]
    public class LoginSetting
    {
        private List<UserCfg> users;

        [XmlArray("Users"), XmlArrayItem("User")]
        public List<UserCfg> Users
        {
            get { return users; }
            set { users = value; }
        }
    }

    [Serializable]
    public class UserCfg
    {
        /// <summary>
        /// Each backing field is written as the element named on its property; XmlSerializer omits
        /// a string element when its value is null.
        /// </summary>
        private string strUserName;
        private string strPassword;
        private bool bRememberPassword;
        private bool bAutoLogin;
        private string strNorrolixUserName;// 添加账号

        [XmlElement("UserName")]
        public string UserName
        {
            get { return strUserName; }
            set { strUserName = value; }
        }

        [XmlElement("Password")]
        public string Password
        {
            get { return strPassword; }
            set { strPassword = value; }
        }

        [XmlElement("RememberPassword")]
        public bool RememberPassword
        {
            get { return bRememberPassword; }
            set { bRememberPassword = value; }
        }

        [XmlElement("AutoLogin")]
        public bool AutoLogin
        {
            get { return bAutoLogin; }
            set { bAutoLogin = value; }
        }
        [XmlElement("NorrolixUserName")]
        public string NorrolixUserName
        {
            get { return strNorrolixUserName; }
            set { strNorrolixUserName = value; }
        }
    }

    /// <summary>
    /// Same fields as UserCfg, but with no XML attributes.
    /// </summary>
    public class LoginUserItem
    {
        private string strUserName;
        private string strPassword;
        private bool bRememberPassword;
        private bool bAutoLogin;
      

        public string UserName
        {
            get { return strUserName; }
            set { strUserName = value; }
        }

        public string Password
        {
            get { return strPassword; }
            set { strPassword = value; }
        }

        public bool RememberPassword
        {
            get { return bRememberPassword; }
            set { bRememberPassword = value; }
        }

        public bool AutoLogin
        {
            get { return bAutoLogin; }
            set { bAutoLogin = value; }
        }
        public string NorrolixUserName
        {
            get { return norrolixUserName; }
            set { norrolixUserName = value; }

        }
        /// <summary>
        /// Starts as an empty string, unlike UserCfg.NorrolixUserName, which stays null until set.
        /// </summary>
        private string norrolixUserName = "";
    }
}
