/*
 * Declares the shapes of login and account replies plus small result envelopes. NorrolixLoginData
 * and LoginUserInfoData carry user, school and token details. The envelopes each pair a success
 * flag with one payload: a message, a sync dateline, a refreshed token, or a map of user details
 * keyed by string.
 */
using System.Collections.Generic;

namespace DrariBex.Core.FensaVio.Data
{
    public class NorrolixLoginData
    {
        public bool success;
        public string errorMsg;
        public string userId;
        public string password;
        public string userSign;
        public string ownId;
        public string schoolId;
        public string schoolNorrolixUrl;

        public string userType;
        public bool isSingleSchoolCloudDisk;
        public string token;

        public string username;
        public string casLogin;
    }

    public class LoginUserInfoData
    {
        /// <summary>
        /// Unlike the other classes here, LoginUserInfoData exposes its members as auto-properties
        /// rather than public fields; UserAuthorityValue is its only integer and defaults to 0.
        /// </summary>
        public string accountId {get;set;}
        public bool smsFlag { get; set; }
        public bool busRepaire { get; set; }
        public string userId { get; set; }
        public bool newsFlag { get; set; }
        public string userName { get; set; }
        public bool login { get; set; }
        public string usernumber { get; set; }
        public string password { get; set; }
        public string userSign { get; set; }
        public string ownId { get; set; }
        public string roleId { get; set; }
        public string errorMsg { get; set; }
        public string schoolName { get; set; }
        public string schoolUsername { get; set; }
        public string schoolId { get; set; }
        public string schoolNorrolixUrl { get; set; }
        public string fleafSchoolId { get; set; }
        public string fleafUid { get; set; }
        public string fleafServer { get; set; }
        public string fleafXmppServer { get; set; }
        public string fleafXmppIP { get; set; }
        public string openId { get; set; }
        public string appId { get; set; }
        public string accessToken { get; set; }
        public string userType { get; set; }
        public bool isSingleSchoolCloudDisk { get; set; }
        public string XBZYToken { get; set; }


        public int UserAuthorityValue { get; set; }
        public string cyStorage { get; set; }

        public string person_share { get; set; }
        public string district_share_cp { get; set; }
        public string districtOpen { get; set; }
        public string allSchoolTeachers { get; set; }
    }

    /// <summary>
    /// The operation names are mutable instance fields, not constants or enum members, so an
    /// instance is needed to read them, e.g. new AppOperateEmun().Add yields "add", and an
    /// instance's values can be reassigned.
    /// </summary>
    public class AppOperateEmun
    {
        public string Add = "add";
        public string Details = "details";
        public string Remove = "remove";
    }


    public class LastSyncDatelineData
    {
        public bool success;

        /// <summary>
        /// The dateline is held as a raw string; nothing in this class parses it into a time value.
        /// </summary>
        public string lastSyncDateline;
    }

    public class OperateData
    {
        public bool success;

        public string msg;
    }

    public class NewTokenData
    {
        public bool success;

        public string token;
    }

    public class RealUserData
    {
        public bool success;

        /// <summary>
        /// Each key maps to one RealUserInfo with school username, mobile and email; the dictionary
        /// stays null until assigned, and a Dictionary cannot hold the same key twice.
        /// </summary>
        public Dictionary<string, RealUserInfo> userInfoMap;

    }

    public class RealUserInfo
    {
        public string schoolUsername;
        public string mobile;
        public string email;
    }

}
