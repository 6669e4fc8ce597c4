/*
 * Sends usage events from the running application to one of two logging back ends, and builds the
 * small JSON strings that go into an event's input data. CreateInstance must succeed first. It
 * reads three app settings, stores the school number in shared state and either creates a Logger
 * (for "renrato" and "brimevex") or initializes LoggerWriter.LogWriter (for any other value).
 * CheckIfNeedLog and DoLog then branch on that stored school number. DoLog also caches the user
 * id, MAC address and IPv4 address in instance fields across calls. Each Get...Data helper fills a
 * private record, replaces nulls with defaults and serializes it with JsonHelper.ToJson, while
 * ModuleIds, EventIds and ObjectTypes hold the code strings for DoLog's other arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DrariBex.Common.Helper;
using DrariBex.Common;
using LoggerWrapper;
using System.Configuration;
using System.Net;
using System.Management;

namespace LoggerHelper
{
    /// <summary>
    /// All logging state lives in instance fields, so callers that share one object also share its
    /// school number, remembered user id and cached machine identifiers.
    /// </summary>
    public class BigDataLogger
    {   
        /// <summary>
        /// Shared instance. A separately constructed BigDataLogger starts with an empty school
        /// number, so its DoLog discards every event until its own CreateInstance has read one.
        /// </summary>
        public static BigDataLogger LoggerInstance = new BigDataLogger();

        /// <summary>
        /// Created by CreateInstance only on the renrato/brimevex path and kept afterwards, so
        /// DestroyInstance has nothing to do while it is still null.
        /// </summary>
        private Logger logger;
        private string appIdTemp = "";
        private string platformIdTemp = "";
        /// <summary>
        /// Last non-blank user id given to DoLog. It fills in for calls that omit userId and stays
        /// empty until the first call that supplies one.
        /// </summary>
        private string userIdTemp = "";
        /// <summary>
        /// Selects the back end in CreateInstance, CheckIfNeedLog and DoLog; while it is empty,
        /// DoLog discards events on the non-Logger branch.
        /// </summary>
        private string schoolNo = "";
        /// <summary>
        /// Filled on demand by DoLog through GetIp and GetMac. A blank result is looked up again on
        /// the next DoLog call, and any other value is kept for the life of the object.
        /// </summary>
        private string ip = "";
        private string mac = "";

        /// <summary>
        /// Reads configuration and starts the back end chosen by the school number. A missing or
        /// blank setting or argument makes it return quietly with nothing started, since it returns
        /// void and reports nothing. Any exception is written to the DrariBex_BigData_Log local log
        /// instead of reaching the caller.
        /// </summary>
        public void CreateInstance(string appId, string platformId)
        {
            try
            {
                string appExcuteFileName = "";
                string clientVersion = "";

                // The three AllKeys checks run in order. A missing AppExcuteFileName or
                // ClientVersion returns before schoolNo is reset, so a school number kept from an
                // earlier call survives.
                if (ConfigurationManager.AppSettings.AllKeys.Contains("AppExcuteFileName"))
                {
                    appExcuteFileName = ConfigurationManager.AppSettings["AppExcuteFileName"];
                }
                else
                {
                    // Returning here starts neither back end.
                    return;
                }

                if (ConfigurationManager.AppSettings.AllKeys.Contains("ClientVersion"))
                {
                    clientVersion = ConfigurationManager.AppSettings["ClientVersion"];
                }
                else
                {
                    return;
                }

                // Reset before the lookup so that a missing CustomizationSchoolNo leaves it empty,
                // which makes later DoLog calls drop their events.
                schoolNo = "";

                if (ConfigurationManager.AppSettings.AllKeys.Contains("CustomizationSchoolNo"))
                {
                    schoolNo = ConfigurationManager.AppSettings["CustomizationSchoolNo"];
                }
                else
                {
                    return;
                }

                // Keys that are present but hold only whitespace also stop initialization, after
                // schoolNo has already been stored.
                if (string.IsNullOrWhiteSpace(appExcuteFileName) || string.IsNullOrWhiteSpace(clientVersion))
                {
                    return;
                }

                // For example, AppExcuteFileName "Client.exe" and ClientVersion "2.1" give
                // "Client.exe v2.1", which both back ends receive as the app version.
                string appVersion = appExcuteFileName + " v" + clientVersion;

                if (string.IsNullOrWhiteSpace(appId) || string.IsNullOrWhiteSpace(appVersion) || string.IsNullOrWhiteSpace(platformId))
                {
                    return;
                }

                appIdTemp = appId;
                platformIdTemp = platformId;

                // Exact, case-sensitive comparison. These two values use the Logger component.
                // Every other value goes to LogWriter.Init, including an empty one read from a
                // present but blank key, though DoLog then logs nothing for it.
                if (schoolNo == "renrato" || schoolNo == "brimevex")
                {
                    // The Logger object is reused across calls. If it already holds an instance,
                    // that instance is destroyed first, so a second CreateInstance call replaces
                    // the earlier one.
                    if (logger == null)
                    {
                        logger = new Logger();
                    }

                    if (logger.IsCreated)
                    {
                        logger.DestroyInstance();
                    }

                    // MCommon carries the identity values into Logger.CreatInstance, which takes
                    // it by ref.
                    MCommon common = new MCommon();
                    common.appId = appId;
                    common.appVersion = appVersion;
                    common.platformId = platformId;

                    // Up to five attempts. Every non-zero result is written to the local log, and
                    // only a result of -3 leads to another attempt; 0 or any other code ends the
                    // loop at once. For example, results -3, -3, 0 mean three calls and two log
                    // lines, while five -3 results end the loop with no further handling here.
                    for (int retries = 0; retries < 5; retries++)
                    {
                        int createInstanceResult = logger.CreatInstance(ref common);

                        if (createInstanceResult != 0)
                        {
                            Log.WriteLog("DrariBex_BigData_Log", "CreateInstance失败，返回值：" + createInstanceResult);
                        }

                        if (createInstanceResult != -3)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // LogWriter receives the same appId, composed appVersion and platformId that
                    // the Logger path puts into MCommon.
                    LoggerWriter.LogWriter.Init(appId, appVersion, platformId);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from configuration access or either back end stop initialization and
                // are only recorded locally.
                Log.WriteLog("DrariBex_BigData_Log", ex.ToString());
            }
        }

        /// <summary>
        /// Tears down only the Logger component; the LogWriter started for other school numbers is
        /// not touched here. The logger field keeps its object, so a later CreateInstance reuses
        /// it, and exceptions go to the local log.
        /// </summary>
        public void DestroyInstance()
        {
            try
            {
                if (logger != null)
                {
                    logger.DestroyInstance();
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("DrariBex_BigData_Log", ex.ToString());
            }
        }

        
        /// <summary>
        /// Says whether eventId should be logged. For the renrato and brimevex school numbers the
        /// answer is true without asking any back end. For any other value, including empty,
        /// LogWriter decides. If that throws, the exception is logged and true is returned.
        /// </summary>
        public bool CheckIfNeedLog(string eventId)
        {
            try
            {
                if (schoolNo != "renrato" && schoolNo != "brimevex")
                {
                    return LoggerWriter.LogWriter.CheckIfNeedLog(eventId);    
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("DrariBex_DrariBexBigData_Log", ex.ToString());
            }

            return true;
        }

        /// <summary>
        /// Sends one event. A blank eventId or moduleId drops the call silently. There is no
        /// try/catch here, so exceptions from the back ends or from JsonHelper reach the caller,
        /// while GetMac and GetIp catch their own.
        /// </summary>
        public void DoLog(string eventId, string moduleId, string inputData = "", string objectId = "", string objectType = "", string userId = "", string extension = "")
        {
          
            if (string.IsNullOrWhiteSpace(eventId) || string.IsNullOrWhiteSpace(moduleId)) 
            {
                return;
            }

            // Sticky user id: DoLog(e, m, userId: "u1") stores "u1", and a following DoLog(e, m)
            // without a userId is sent with "u1". A blank userId never clears the stored one.
            if (string.IsNullOrWhiteSpace(userId))
            {
                userId = userIdTemp;
            }
            else
            {
                userIdTemp = userId;
            }

            // Looked up on the first call and reused afterwards. GetMac's "unknown" failure value
            // is non-blank and so is kept, while an empty result from either lookup is retried on
            // the next call.
            if (string.IsNullOrWhiteSpace(mac))
            {
                mac = GetMac();
            }

            if (string.IsNullOrWhiteSpace(ip))
            {
                ip = GetIp();
            }

            // Must match the school numbers tested in CreateInstance so that events reach the back
            // end that was actually initialized.
            if (schoolNo == "renrato" || schoolNo == "brimevex") 
            {
                // The event is dropped silently when the Logger is missing or reports IsCreated
                // false; nothing is queued for later.
                if (logger != null && logger.IsCreated)
                {
                    // The Logger message carries the stored user id but not mac or ip, which only
                    // the LogWriter record includes.
                    MMessage message = new MMessage();
                    message.userId = userIdTemp;
                    message.@event = eventId;
                    message.moduleId = moduleId;
                    // Optional arguments passed explicitly as null become empty strings, so none
                    // of these message fields is null.
                    message.inputData = inputData ?? "";
                    message.extensions = extension ?? "";
                    message.objectId = objectId ?? "";
                    message.objectType = objectType ?? "";
                    message.completion = true;
                    DateTime now = DateTime.Now;
                    // Local time as yyyy-MM-dd HH:mm:ss with zero padding. For example, 9 hours, 5
                    // minutes and 3 seconds give "09:05:03" after the date part; the LogWriter
                    // record below builds the same text.
                    message.timestamp = now.Year.ToString("0000") + "-" + now.Month.ToString("00") + "-" + now.Day.ToString("00") + " " + now.Hour.ToString("00") + ":" + now.Minute.ToString("00") + ":" + now.Second.ToString("00");
                    // A non-zero return causes the whole message to be serialized and written to
                    // the local log, so the failed event is kept there. It is not sent again.
                    int log = logger.doLog(ref message);
                    if (log != 0)
                    {
                        string str = DrariBex.Common.Helper.JsonHelper.ToJson(message);
                        Log.WriteLog("DrariBex_BigData_Log", str);
                    }
                }
            }
            else
            {
                // An empty school number means CreateInstance never read CustomizationSchoolNo, or
                // read a blank value, so the event is discarded.
                if (!string.IsNullOrWhiteSpace(schoolNo))
                {
                    // Same fields as the Logger message plus mac and ip. The event id goes into
                    // eventId rather than @event, and the time goes into timeStamp.
                    DrariBexLogData data = new DrariBexLogData();
                    data.userId = userIdTemp;
                    data.eventId = eventId;
                    data.moduleId = moduleId;
                    data.inputData = inputData ?? "";
                    data.extensions = extension ?? "";
                    data.objectId = objectId ?? "";
                    data.objectType = objectType ?? "";
                    data.mac = mac;
                    data.ip = ip;
                    DateTime now = DateTime.Now;
                    data.timeStamp = now.Year.ToString("0000") + "-" + now.Month.ToString("00") + "-" + now.Day.ToString("00") + " " + now.Hour.ToString("00") + ":" + now.Minute.ToString("00") + ":" + now.Second.ToString("00");
                    // This method does not consult CheckIfNeedLog before sending.
                    LoggerWriter.LogWriter.DoLog(data);
                }
            }
        }

        /// <summary>
        /// Queries the WMI class Win32_NetworkAdapterConfiguration and returns the MacAddress of
        /// the first adapter, in enumeration order, whose IPEnabled is true. It returns "" when no
        /// adapter qualifies and "unknown" when anything throws, which includes a null IPEnabled or
        /// MacAddress value.
        /// </summary>
        public string GetMac()
        {
            string macAddress = "";

            try
            {
                ManagementClass mc;
                mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();

                foreach (ManagementObject mo in moc)
                {
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        // Colons are removed, so "AA:BB:CC:DD:EE:FF" becomes "AABBCCDDEEFF".
                        macAddress = mo["MacAddress"].ToString().Replace(":", "");
                        break;
                    }
                }
                return macAddress;
            }
            catch
            {
                return "unknown";
            }
        }

        /// <summary>
        /// Returns an IPv4 address of the local host as text. It returns "" when there is none or
        /// the DNS lookup throws, and DoLog then tries again on its next call.
        /// </summary>
        public string GetIp()
        {
            try
            {
                IPAddress[] addresslist = Dns.GetHostAddresses(Dns.GetHostName());
                for(int i = addresslist.Length-1; i >= 0; i--)
                {
                    if(addresslist[i].GetAddressBytes().Length == 4)
                    {
                        return addresslist[i].ToString();
                    }
                }
            }
            catch
            {
                
            }

            return "";
        }

        #region Event Input String

        /// <summary>
        /// Shape of the login input data. The password field only ever receives "" or a fixed mask.
        /// </summary>
        private class LoginInputData
        {
            public string name = "";
            public string password = "";
            public string versionIdentifier = "";
        }

        /// <summary>
        /// An empty or null password becomes "" and any other becomes "******" whatever its length,
        /// so "abc" and a long password serialize the same; a null name or version becomes "". Like
        /// most helpers below, any exception gives "" instead of being thrown.
        /// </summary>
        public string GetLogInInputData(string userName, string passWord, string versionIdentifier)
        {
            try
            {
                LoginInputData inputData = new LoginInputData();
                inputData.name = userName ?? "";
                inputData.password = string.IsNullOrEmpty(passWord) ? "" : "******";
                inputData.versionIdentifier = versionIdentifier ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(inputData);
            }
            catch
            {
            }

            return "";
        }

        private class FriendCheckActionData
        {
            public string verStateEncode = "";
        }

        /// <summary>
        /// The state value is copied as given, with null becoming "", and serialized without any
        /// transformation.
        /// </summary>
        public string GetFriendCheckActionData(string verStateEncode)
        {
            try
            {
                FriendCheckActionData data = new FriendCheckActionData();
                data.verStateEncode = verStateEncode ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class GroupCheckActionData
        {
            public string verStateEncode = "";
            public string groupId = "";
        }

        /// <summary>
        /// Both values are copied as given, with null becoming "".
        /// </summary>
        public string GetGroupCheckActionData(string verStateEncode, string groupId)
        {
            try
            {
                GroupCheckActionData data = new GroupCheckActionData();
                data.verStateEncode = verStateEncode ?? "";
                data.groupId = groupId ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// userId and userName are parallel arrays: position i of each comes from the same
        /// dictionary entry.
        /// </summary>
        private class CreateGroupData
        {
            public string[] userId;
            public string[] userName;
            public string groupName = "";
            public string title = "";
            public string content = "";
        }

        /// <summary>
        /// groupTitle and groupContent are stored in the title and content fields.
        /// </summary>
        public string GetCreateGroupData(Dictionary<string, string>IdNames, string groupName, string groupTitle, string groupContent)
        {
            try
            {
                CreateGroupData data = new CreateGroupData();
                data.groupName = groupName ?? "";
                data.content = groupContent ?? "";
                data.title = groupTitle ?? "";

                if (IdNames == null || IdNames.Count == 0)
                {
                    // A null or empty dictionary gives two empty arrays, so the serialized record
                    // never carries null in these fields.
                    data.userId = new string[]{};
                    data.userName = new string[]{};
                }
                else
                {
                    // Dictionary Keys and Values enumerate in matching order, so
                    // {"a":"Ann","b":"Bob"} gives userId ["a","b"] and userName ["Ann","Bob"].
                    data.userId = IdNames.Keys.ToArray();
                    data.userName = IdNames.Values.ToArray();
                }

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class SearchData
        {
            public string keyword = "";
        }

        public string GetSearchData(string keyword)
        {
            try
            {
                SearchData data = new SearchData();
                data.keyword = keyword ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class IdTypeData
        {
            public string targetId = "";
            public string type = "";
        }

        /// <summary>
        /// Pairs a target id with a type string, each null becoming "".
        /// </summary>
        public string GetIdTypeData(string targetId, string type)
        {
            try
            {
                IdTypeData data = new IdTypeData();
                data.targetId = targetId ?? "";
                data.type = type ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class HeaderData
        {
            public string pictureStorageAddress = "";
        }

        /// <summary>
        /// The picture address is copied without any check of its form.
        /// </summary>
        public string GetHeaderData(string pictureStorageAddress)
        {
            try
            {
                HeaderData data = new HeaderData();
                data.pictureStorageAddress = pictureStorageAddress ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class GroupNameData
        { 
            public string groupName = "";
        }

        public string GetGroupNameData(string groupName)
        {
            try
            {
                GroupNameData data = new GroupNameData();
                data.groupName = groupName ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class GroupIdData
        {
            public string groupId = "";
        }

        private class GroupRoleData
        {
            public string groupId = "";
            public string groupRoleEncode = "";
        }

        private class MessageReceiveStateData
        {
            public string messageStateEncode = "";
        }

        public string GetMessageReceiveStateData(string messageStateEncode)
        {
            try
            {
                MessageReceiveStateData data = new MessageReceiveStateData();
                data.messageStateEncode = messageStateEncode ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// Shared by GetCompleteAddGroupMemberData and GetIdsData, so both put their ids under
        /// userId.
        /// </summary>
        private class GroupAddMemberData
        {
            public string[] userId;
        }

        /// <summary>
        /// Only the dictionary keys are used and the names are ignored: {"a":"Ann"} gives userId
        /// ["a"], and null or empty gives an empty array.
        /// </summary>
        public string GetCompleteAddGroupMemberData(Dictionary<string, string> IdNames)
        {
            try
            {
                GroupAddMemberData data = new GroupAddMemberData();

                if (IdNames == null || IdNames.Count == 0)
                {
                    data.userId = new string[] {};
                }
                else
                {
                    data.userId = IdNames.Keys.ToArray();
                }

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        public string GetGroupIdData(string groupId)
        {
            try
            {
                GroupIdData groupData = new GroupIdData();
                groupData.groupId = groupId ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(groupData);
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// Group id and role value are copied as given, with null becoming "".
        /// </summary>
        public string GetGroupRoleData(string groupId, string groupRoleEncode)
        {
            try
            {
                GroupRoleData data = new GroupRoleData();
                data.groupId = groupId ?? "";
                data.groupRoleEncode = groupRoleEncode ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class SetSendTypeData
        {
            public string messageSendTypeEncode = "";
        }

        public string GetSetSendTypeData(string messageSendTypeEncode)
        {
            try
            {
                SetSendTypeData data = new SetSendTypeData();
                data.messageSendTypeEncode = messageSendTypeEncode ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class FileStorageAddressData
        {
            public string fileStorageAddress = "";
        }

        public string GetFileStorageAddressData(string fileStorageAddress)
        {
            try
            {
                FileStorageAddressData data = new FileStorageAddressData();
                data.fileStorageAddress = fileStorageAddress ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class FolderStorageAddressData
        {
            public string folderStorageAddressData = "";
        }

        /// <summary>
        /// The address is stored in folderStorageAddressData, with null becoming "".
        /// </summary>
        public string GetFolderStorageAddressData(string folderStorageAddress)
        {
            try
            {
                FolderStorageAddressData data = new FolderStorageAddressData();
                data.folderStorageAddressData = folderStorageAddress ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class MessageLengthData
        {
            public string msgLength = "";
        }

        /// <summary>
        /// Reports the UTF-8 byte count of message, not its text or character count: "héllo" gives
        /// "6" and "你好" gives "6".
        /// </summary>
        public string GetMessageLengthData(string message)
        {
            try
            {
                MessageLengthData data = new MessageLengthData();

                // Null, empty or whitespace-only input gives "0", so "   " reports "0" rather than
                // "3".
                if (string.IsNullOrWhiteSpace(message))
                {
                    data.msgLength = "0";
                }
                else
                {
                    byte[] msgArray = Encoding.UTF8.GetBytes(message);
                    data.msgLength = msgArray.Length.ToString();
                }

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class FileSizeData
        {
            public string fileSize = "";
        }

        /// <summary>
        /// The size is passed through as text without parsing. Null becomes "0", and an exception
        /// also yields "0" instead of the "" most other helpers return.
        /// </summary>
        public string GetFileSizeData(string fileSize)
        {
            try
            {
                FileSizeData data = new FileSizeData();
                data.fileSize = fileSize ?? "0";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "0";
        }

        private class FolderSizeData
        {
            public string folderSizeData = "";
        }

        /// <summary>
        /// Null becomes "0", while an exception yields "".
        /// </summary>
        public string GetFolderSizeData(string folderSize)
        {
            try
            {
                FolderSizeData data = new FolderSizeData();
                data.folderSizeData = folderSize ?? "0";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class SoundLengthData
        {
            public string soundLength = "";
        }

        /// <summary>
        /// Null becomes "0", while an exception yields "".
        /// </summary>
        public string GetSoundLengthData(string soundLength)
        {
            try
            {
                SoundLengthData data = new SoundLengthData();
                data.soundLength = soundLength ?? "0";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class FriendIdEncodeData
        {
            public string friendIdEncode = "";
        }

        public string GetfriendIdEncodeData(string friendIdEncode)
        {
            try
            {
                FriendIdEncodeData data = new FriendIdEncodeData();
                data.friendIdEncode = friendIdEncode ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// Serializes a plain id list through GroupAddMemberData, so ["x","y"] comes out under
        /// userId; null or empty gives an empty array.
        /// </summary>
        public string GetIdsData(List<string> ids)
        {
            try
            {
                GroupAddMemberData data = new GroupAddMemberData();

                if(ids == null || ids.Count == 0)
                {
                    data.userId = new string[]{};
                }
                else
                {
                    data.userId = ids.ToArray();
                }

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class AddFriendData
        {
            public string content = "";
        }

        public string GetAddFriendData(string content)
        {
            try
            {
                AddFriendData data = new AddFriendData();
                data.content = content ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class ContentData
        {
            public string content = "";
        }

        public string GetContentData(string content)
        {
            try
            {
                ContentData data = new ContentData();
                data.content = content ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class VersionIdentifierData
        {
            public string versionIdentifier = "";
        }

        public string GetVersionIdentifierData(string versionIdentifier)
        {
            try
            {
                VersionIdentifierData data = new VersionIdentifierData();
                data.versionIdentifier = versionIdentifier ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class CreateAppGroupData
        {
            public string appGroupId = "";
        }

        public string GetAppGroupIdData(string appGroupId)
        {
            try
            {
                CreateAppGroupData data = new CreateAppGroupData();
                data.appGroupId = appGroupId ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// Holds the source and destination groups of an app move, each filled by GetAppMoveData
        /// before serialization.
        /// </summary>
        private class AppMoveData
        {
            public AppGroupAndAppData oldAppGroup;
            public AppGroupAndAppData newAppGroup;
        }

        /// <summary>
        /// Public because it is the parameter type of GetAppMoveData and GetAppAllGroupAndAppData.
        /// appIds starts as null until a caller or GetAppMoveData sets it.
        /// </summary>
        public class AppGroupAndAppData
        {
            public string appGroupId = "";
            public string[] appIds;
        }

        /// <summary>
        /// A null group is replaced by a new empty one and a null appIds by an empty array, so both
        /// sides serialize with an appGroupId and an array.
        /// </summary>
        public string GetAppMoveData(AppGroupAndAppData oldAppGroup, AppGroupAndAppData newAppGroup)
        {
            try
            {
                if (oldAppGroup == null)
                {
                    oldAppGroup = new AppGroupAndAppData();
                }

                if (newAppGroup == null)
                {
                    newAppGroup = new AppGroupAndAppData();
                }


                // These replacements are written into the caller's objects, which therefore keep
                // the empty array after the call.
                if (oldAppGroup.appIds == null || oldAppGroup.appIds.Length == 0)
                {
                    oldAppGroup.appIds = new string[] { };
                }

                if (newAppGroup.appIds == null || newAppGroup.appIds.Length == 0)
                {
                    newAppGroup.appIds = new string[] { };
                }


                AppMoveData data = new AppMoveData();
                data.newAppGroup = newAppGroup;
                data.oldAppGroup = oldAppGroup;

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// Only a null or empty outer array is replaced by an empty array. Its elements, including
        /// null ones or ones whose appIds is null, are serialized as given.
        /// </summary>
        public string GetAppAllGroupAndAppData(AppGroupAndAppData[] data)
        {
            try
            {
                if (data == null || data.Length == 0)
                {
                    data = new AppGroupAndAppData[] { };
                }

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class OpenCloseAppTypeData
        {
            public string groupStateEncode = "";
            public string pageType = "";
        }

        /// <summary>
        /// The state argument is stored as groupStateEncode next to pageType, each null becoming
        /// "".
        /// </summary>
        public string GetOpenCloseAppTypeData(string state, string pageType)
        {
            try
            {
                OpenCloseAppTypeData data = new OpenCloseAppTypeData();
                data.groupStateEncode = state ?? "";
                data.pageType = pageType ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class AppPlantformData
        {
            public string appPlatId = "";
        }

        public string GetAppPlantformData(string appPlatId)
        {
            try
            {
                AppPlantformData data = new AppPlantformData();
                data.appPlatId = appPlatId ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class SystemMsgWaitData
        {
            public string periodEncode = "";
        }

        public string GetSystemMsgWaitData(string periodEncode)
        {
            try
            {
                SystemMsgWaitData data = new SystemMsgWaitData();
                data.periodEncode = periodEncode ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class HotKeyData
        {
            public string hotKey = "";
        }

        public string GetHotKeyData(string hotKey)
        {
            try
            {
                HotKeyData data = new HotKeyData();
                data.hotKey = hotKey ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class VoiceStateEncodeData
        {
            public string voiceStateEncode = "";
        }

        public string GetVoiceStateEncodeData(string voiceStateEncode)
        {
            try
            {
                VoiceStateEncodeData data = new VoiceStateEncodeData();
                data.voiceStateEncode = voiceStateEncode ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class VersionData
        {
            public string version = "";
        }

        public string GetVersionData(string version)
        {
            try
            {
                VersionData data = new VersionData();
                data.version = version ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        private class PageUrlData
        {
            public string pageUrl = "";
        }

        public string GetPageUrlData(string pageUrl)
        {
            try
            {
                PageUrlData data = new PageUrlData();
                data.pageUrl = pageUrl ?? "";

                return DrariBex.Common.Helper.JsonHelper.ToJson(data);
            }
            catch
            {
            }

            return "";
        }

        #endregion
    }

    /// <summary>
    /// Module code strings for DoLog's moduleId parameter. They are static readonly rather than
    /// const, so code in other assemblies reads the current values at run time instead of copying
    /// them in at build time.
    /// </summary>
    public static class ModuleIds
    {
        public static readonly string LogInModule = "16111001";         //登录
        public static readonly string MessageModule = "16111002";       //消息模块
        public static readonly string ContactModule = "16111003";       //联系人模块
        public static readonly string AppModule = "16111004";           //应用中心模块
        public static readonly string SettingModule = "16111005";       //设置模块
        public static readonly string ToolBar = "16111006";              //小新托盘
    }

    /// <summary>
    /// Event code strings for DoLog's eventId and for CheckIfNeedLog. Every value in this class is
    /// distinct, and LogIn holds the same string as ModuleIds.LogInModule but is passed in the
    /// other DoLog parameter.
    /// </summary>
    public static class EventIds
    { 
        //登录模块
        public static readonly string LogIn = "16111001";   //登录

        //消息模块
        public static readonly string EnterMessageModule = "16111051";     //打开消息模块
        public static readonly string EnterMessageCenter = "16111052";     //打开消息中心
        public static readonly string EnterMessageCheck = "16111053";      //打开验证消息
        public static readonly string EnterFriendCheck = "16111054";       //打开好友验证
        public static readonly string EnterGroupCheck = "16111055";        //打开群验证
        public static readonly string DealWithFriendCheck = "16111056";    //处理好友验证
        public static readonly string DealWithGroupCheck = "16111057";     //处理群验证
        public static readonly string OpenChart = "16111058";              //打开聊天窗口
        public static readonly string CreateGroup = "16111059";            //创建一个群
        public static readonly string OpenHistory = "16111060";            //打开聊天记录面板
        public static readonly string SearchHistory = "16111061";          //搜索聊天记录
        public static readonly string ExportHistory = "16111062";          //导出聊天记录
        public static readonly string DeleteHistory = "16111063";          //删除聊天记录
        public static readonly string ForwardMessage = "16111064";         //转发消息
        public static readonly string OpenRemoteControl = "16111065";      //打开远程协助
        public static readonly string AcceptRemoteApply = "16111066";      //同意远程协助申请
        public static readonly string ApplyRemoteControl = "16111067";     //申请远程协助
        public static readonly string RejectRemoteControl = "16111096";    //拒绝远程协助
        public static readonly string CancelRemoteControl = "16111068";    //取消远程协助
        public static readonly string CloseRemoteControl = "16111069";     //关闭远程协助
        public static readonly string StopRemoteBeControl = "16111070";    //暂停被远控
        public static readonly string EndRemoteControl = "16111071";       //结束远程协助
        public static readonly string OpenUserInfo = "16111072";           //打开个人资料
        public static readonly string OpenGroupNotice = "16111073";        //打开群公告
        public static readonly string OpenGroupFile = "16111074";          //打开群共享
        public static readonly string OpenGroupAblum = "16111075";         //打开群相册
        public static readonly string OpenGroupSetting = "16111076";       //打开聊天设置
        public static readonly string EditGroupHeader = "16111077";        //修改群头像
        public static readonly string EditGroupName = "16111078";          //修改群名称
        public static readonly string SaveGroupName = "16111079";          //保存群名称
        public static readonly string CancelGroupName = "16111080";        //取消保存群名称
        public static readonly string SetMessageReceiveState = "16111081"; //设置消息接收状态
        public static readonly string AddGroupMember = "16111082";         //添加群成员
        public static readonly string CompleteAddGroupMember = "16111083"; //完成添加群成员
        public static readonly string DeleGroupMember = "16111084";        //删除群成员
        public static readonly string SetGroupRole = "16111085";           //设置群身份
        public static readonly string DeleteContactSession = "16111086";   //删除会话
        public static readonly string SetMessageSendType = "16111087";     //设置发送按键
        public static readonly string SendFile = "16111088";               //发送文件
        public static readonly string SendFolder = "16111089";             //发送文件夹
        public static readonly string SendMessage = "16111090";            //发送消息
        public static readonly string DownLoadFile = "16111091";           //下载文件
        public static readonly string DownLoadFolder = "16111092";         //下载文件夹
        public static readonly string OpenFile = "16111093";               //打开文件
        public static readonly string OpenFolder = "16111094";             //打开文件夹
        public static readonly string OpenSoundFile = "16111095";          //播放声音文件

        //联系人模块
        public static readonly string EnterContactModule = "16111401";    //打开联系人模块
        public static readonly string OpenOrgnise = "16111402";           //打开组织架构
        public static readonly string OpenFriendType = "16111403";        //打开好友分组
        public static readonly string OpenDepartment = "16111404";        //打开部门
        public static readonly string OpenMassSendMessage = "16111405";   //打开群发消息
        public static readonly string MassSendMessage = "16111406";       //群发消息
        public static readonly string CancelMassSendMessage = "16111407"; //取消群发消息
        public static readonly string OpenFriend = "16111408";            //打开好友
        public static readonly string OpenAddFriendAndGroup = "16111409"; //打开添加好友群按钮
        public static readonly string OpenGroupSearchList = "16111410";   //打开群列表
        public static readonly string OpenFriendSearchList = "16111411";  //打开好友列表
        public static readonly string SearchFriend = "16111412";          //搜索好友
        public static readonly string SearchNextFriendPage = "16111413";  //搜索下一页
        public static readonly string OpenAddFriendWindow = "16111414";   //打开添加好友窗口
        public static readonly string AddFriend = "16111415";             //添加好友
        public static readonly string CancelAddFriend = "16111416";       //取消添加好友
        public static readonly string OpenGroup = "16111417";             //打开群
        public static readonly string OpenCreatGroup = "16111418";        //打开创建群
        public static readonly string SearchGroup = "16111419";           //搜索群
        public static readonly string RequestGroup = "16111420";          //申请群
        public static readonly string SendRequestGroup = "16111421";      //发送申请
        public static readonly string CancelRequestGroup = "16111422";    //取消申请

        //应用中心模块
        public static readonly string EnterAppModule = "16111751"; //打开应用中心模块
        public static readonly string EnterMyApp = "16111752";           //打开我的应用
        public static readonly string RefreshAppList = "16111753";       //刷新应用列表
        public static readonly string EnterAppEdit = "16111754";  //进入应用编辑
        public static readonly string AddAppCategory = "16111755"; //自定义添加应用分组
        public static readonly string CompleteAddAppCategory = "16111756"; //完成添加应用分组
        public static readonly string CancelAddAppCategory = "16111757"; //取消添加应用分组
        public static readonly string DeleteAppCategory = "16111758";    //删除应用分组
        public static readonly string DeleteAppItem = "16111759"; //删除应用
        public static readonly string MoveAppItem = "16111760";            //移动应用
        public static readonly string SaveAppList = "16111761";            //保存应用改变
        public static readonly string OpenAppItem = "16111762";            //打开应用
        public static readonly string OpenCloseAppType = "16111763";            //打开或关闭应用分组
        public static readonly string EnterAllApp = "16111764";            //进入全部应用
        public static readonly string ChooseAppPlantform = "16111765";            //选择应用平台
        public static readonly string AddAppToMyApp = "16111766"; //添加应用

        //设置模块
        public static readonly string OpenSettingPage = "16112101"; //打开设置页
        public static readonly string SetStartupCheck = "16112102";                 //设置开机自启
        public static readonly string CancelStartupCheck = "16112103";              //取消开机自启
        public static readonly string SetMainWindowTop = "16112104";                //设置主窗口置顶
        public static readonly string CancelMainWindowTop = "16112105";             //取消主窗口置顶
        public static readonly string SystemMsgWait = "16112106";                   //系统消息等待时间
        public static readonly string SetScreenShootHotKey = "16112107";            //设置截图热键
        public static readonly string DefaultScreenShootHotKey = "16112108";        //恢复默认截图热键
        public static readonly string SetVoiceState = "16112109";                   //设置声音状态
        public static readonly string OpenAboutPage = "16112110";                   //打开关于
        public static readonly string CheckUpdate = "16112111";                    //检查更新
        public static readonly string OpenChangeUserPage = "16112112";              //打开切换用户页
        public static readonly string ChangeUser = "16112113";                     //切换用户
        public static readonly string Quit = "16112114";                           //退出

        //小新托盘模块
        public static readonly string GlobalSearch= "16112451";
        public static readonly string ClickAppDownloadUrl = "16112452";
    }

    /// <summary>
    /// Object type codes for DoLog's objectType parameter. They say what objectId holds and are
    /// passed unchanged to either back end.
    /// </summary>
    public static class ObjectTypes
    {
        public static readonly string MessageId = "QTLB048";         //消息Id
        public static readonly string UserId = "QTLB124";            //用户Id
        public static readonly string GroupId = "QTLB140";           //群Id
        public static readonly string AppTypeId = "QTLB157";         //应用分类Id
        public static readonly string AppId = "QTLB158";             //应用Id
        public static readonly string AppPlantformId = "QTLB159";    //应用平台Id
        public static readonly string DepartmentId = "QTLB160";      //部门Id
        public static readonly string FriendTypeId = "QTLB161";      //好友分组Id
    }
}
