/*
 * Holds plain data classes for group, org-chart, upload, search and result payloads, plus one
 * static registry of open TCP sockets. The data classes carry only fields or auto-properties and
 * have no behaviour. OssBean with its OssData is produced by the proxy's GetOssConfig call and
 * read by OssServiceUtil to set up uploads. OssGardaVia is filled there and turned into JSON.
 * FileUpDownloadSocketManager is separate: callers register TcpClient instances with Add and later
 * close them one at a time or all together, with every list access serialized through a single
 * lock.
 */
using System.Collections.Generic;
using DrariBex.Common.Helper;
using GalaSoft.MvvmLight.Messaging;
using DrariBex.Core.ViewModel;
using DrariBex.Core.Helpers;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Common;


namespace DrariBex.Core.GardaVia
{
    /// <summary>
    /// Property initializers make a fresh record start with empty strings, NeedUpdate as the text
    /// "0" and an unread count of zero, never nulls.
    /// </summary>
    public class GardaViaGroupReceiptRecord
    {
        public string GroupId { get; set; } = "";
        public string UUID { get; set; } = "";
        public string ReadedList { get; set; } = "";
        public string NeedUpdate { get; set; } = "0";
        public int UnreadCount { get; set; } = 0;
        public string MemberList { get; set; } = "";
    }

    /// <summary>
    /// The student and parent arrays hold class entries that each nest their own person list, while
    /// friend holds people directly with no class level.
    /// </summary>
    public class GardaViaOrgChartRecordMT
    {
        public GardaViaStudents_MT[] fcbStudent;
        public GardaViaStudents_MT[] student;
        public GardaViaSchool_MT[] schools;
        public GardaViaParent_MT[] parent;
        public GardaViaParent_MT[] fcbparent;
        public object[] groups;
        public GardaViaFriend_MT[] friend;
    }

    public class OssBean
    {
        public bool success;
        public string msg;
        public OssData data;
    }
    public class OssGardaVia
    {
        public string md5;
        public string filepath;
        public string size;
        public string suffix;
        public string duration;
        public string filename;
    }

    public class GroupNotice
    {
        public bool success;
        public string id;
    }
    /// <summary>
    /// OssServiceUtil reads durationMillisecond as a lifetime in milliseconds and adds it to the
    /// current time; it does not read the date strings here.
    /// </summary>
    public class OssData
    {
        public string SecurityToken;
        public string bucket;
        public string endpoint;
        public string AccessKeyId;
        public string AccessKeySecret;
        public string utcExpirationDate;
        public string status;
        public long durationMillisecond;
        public string localExpirationDate;
    }
    public class CommonClass
    {
        public string classId;
        public string className;
    }

    public class GardaViaStudents_MT : CommonClass
    {
        public GardaViaStudent_MT[] student;
    }

    /// <summary>
    /// Inherits classId and className, so each entry is one class with its parent list, and the
    /// list reuses the student record type.
    /// </summary>
    public class GardaViaParent_MT : CommonClass
    {
        public GardaViaStudent_MT[] parent;
    }
    public class GardaViaStudent_MT
    {
        public string name;
        public string userId;

        public string role;
        public string mobile;
        public string imUserId;
    }
    public class GardaViaSchool_MT
    {
        public string schoolName;
        public string schoolId;
        public GardaViaOrgChartList allianceTeacherOrg;
    }
    public class GardaViaFriend_MT{
        public string name;
        public string userId;

        public string role;
        public string imUserId;
    }

    public class CommonResult
    {
        public bool success;
        public string msg;
    }
    /// <summary>
    /// The private constructor leaves only static members; the list and its lock are shared
    /// process-wide, so sockets registered from any thread land in one list.
    /// </summary>
    public class FileUpDownloadSocketManager
    {
        static object objLock = new object();
        static List<System.Net.Sockets.TcpClient> socketList = new List<System.Net.Sockets.TcpClient>();
        private FileUpDownloadSocketManager()
        {
        }
        /// <summary>
        /// Closes the socket only if it is non-null and still connected, then removes it either
        /// way; returns true only if it was registered, and passing null removes a null entry if
        /// one was added.
        /// </summary>
        static public bool CloseRemove(System.Net.Sockets.TcpClient socket)
        {
            lock (objLock)
            {
                if (socket != null && socket.Connected)
                {
                    socket.Close();
                }

                return socketList.Remove(socket);
            }
        }
        static public void Add(System.Net.Sockets.TcpClient socket)
        {
            lock (objLock)
            {
                socketList.Add(socket);
            }
        }
        /// <summary>
        /// Closes every connected socket and then empties the list, so nothing stays registered
        /// even when some entries were already disconnected or null.
        /// </summary>
        static public void CloseAndClearAll()
        {
            lock (objLock)
            {
                foreach (System.Net.Sockets.TcpClient socket in socketList)
                {
                    if (socket != null && socket.Connected)
                    {
                        socket.Close();
                    }
                }
                socketList.Clear();
            }
        }
    }

    public class GroupDspJson
    {

        public bool success;
        public GroupDspRecord[] list;
    }
    public class GroupDspRecord
    {
        public string content;
        public string uid;
        public string id;
        public string title;
        public string name;
        public GroupDspResRecord[] attachmentList;
        public long dateline;
    }
    public class GroupDspResRecord
    {
        public string id;
        public long resModuleId;
        public string name;
        public string type;//1音频 2视频 3图片 5文件
        public string duration;
        public long size;
        public string clicks;
        public string resPath;
        public string bg;
        public string resName;
        public string resSuffix;
        public string thumbSuffix;
        public string authorName;
        public string uid;
    }
    public class GroupSearchResult
    {
        public bool success;
        public string msg;
        public int total;
        public GroupSearchItem[] list;
    }
    public class GroupSearchItem
    {
        public string id;
        public string name;
        public string status;
        public string schoolName;
    }
    public class OperateGroupResult
    {
        public string msg;
        public bool success;
    }

    public class GardaViaGroupRecord
    {
        public int total;
        public long id;
        public int set;
        public string name;
        public int memberType;
        public int fieldId;
    }
    public class CreateGroupComplateRecord
    {
        public bool success;
        public string name;
        public long forumId;
        public int fieldId;
        public string msg;
    }


}
