using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using DrariBex.Common.Helper;
using DrariBex.Core.Data;
using DrariBex.Core.GardaVia;
using SQLiteHelper;

[assembly: InternalsVisibleTo("DrariBex.Tests")]

namespace DrariBex.Core
{
    /// <summary>
    /// 本地消息数据库（SQLite）：聊天记录、设置、群成员、群回执。
    /// 写入经队列在后台线程中执行，读取直接执行
    /// </summary>
    public static class DataBaseManager
    {
        /// <summary>
        /// 数据库文件（为空时 Init 用 当前用户消息目录\MessageHistory.db）
        /// </summary>
        internal static string DataBaseFile;

        private static readonly object locker = new object();
        private static OperateHelper oh;
        private static BlockingCollection<DatabaseHandleBase> queue;

        private const string Columns = "UUID,UserBare,ToUserBare,GroupId,IsSend,IsDirectory,LocalPath,LocalTime,Message,MessageType,Msg,MsgType,OfflineFile,R,ReceivedTimestamp,ShareResult,WithdrawMsg,Extral";
        private static readonly string[] ColumnNames = (Columns + ",DataType,cDeleted").Split(',');
        private static readonly string[] FileTypes = { GardaViaMsgType.NormalFile, GardaViaMsgType.OfflineFile, GardaViaMsgType.Video, GardaViaMsgType.SVideo, GardaViaMsgType.SkyDriveFile };

        /// <summary>
        /// 打开（首次时建表）数据库并启动写入队列
        /// </summary>
        public static bool Init()
        {
            try
            {
                lock (locker)
                {
                    if (oh != null)
                    {
                        oh.Dispose();
                    }
                    string file = string.IsNullOrWhiteSpace(DataBaseFile) ? Path.Combine(ApplicationDataCacheDir.CurUserMessageDir, "MessageHistory.db") : DataBaseFile;
                    oh = new OperateHelper(file);
                    oh.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS MessageHistory(UUID TEXT PRIMARY KEY, UserBare TEXT, ToUserBare TEXT, GroupId TEXT, IsSend INTEGER, IsDirectory INTEGER, LocalPath TEXT, LocalTime TEXT, Message TEXT, MessageType TEXT, Msg TEXT, MsgType TEXT, OfflineFile TEXT, R INTEGER, ReceivedTimestamp TEXT, ShareResult TEXT, WithdrawMsg TEXT, Extral TEXT, DataType INTEGER, cDeleted INTEGER DEFAULT 0)");
                    oh.ExecuteNonQuery("CREATE INDEX IF NOT EXISTS IX_MessageHistory_ToUser ON MessageHistory(ToUserBare, ReceivedTimestamp)");
                    oh.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS Setting(Key TEXT PRIMARY KEY, Value TEXT)");
                    oh.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS GroupMember(GroupId TEXT PRIMARY KEY, Members TEXT)");
                    oh.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS GroupReceipt(UUID TEXT PRIMARY KEY, GroupId TEXT, ReadedList TEXT, NeedUpdate TEXT, UnreadCount INTEGER, MemberList TEXT)");
                }
                if (queue == null)
                {
                    queue = new BlockingCollection<DatabaseHandleBase>();
                    Thread worker = new Thread(HandleQueue);
                    worker.IsBackground = true;
                    worker.Start();
                }
                return true;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "DataBaseManager.Init失败");
                return false;
            }
        }

        #region 写入队列

        /// <summary>
        /// 聊天记录写入队列（callBack 在写完后调用，参数为空表示成功，否则为错误信息）
        /// </summary>
        public static void AddHistoryRecordToQueue(DataType type, DT_MessageHistoryRecord record, Action<string> callBack = null)
        {
            Enqueue(new DatabaseHandleModel<DT_MessageHistoryRecord>(record, (r, o) => HandleRecord(type, r, o), callBack));
        }

        /// <summary>
        /// 群回执写入队列
        /// </summary>
        public static void AddGroupReceiptListToQueue(List<GardaViaGroupReceiptRecord> list)
        {
            if (list != null && list.Count > 0)
            {
                Enqueue(new DatabaseHandleModel<GardaViaGroupReceiptRecord>(list, (r, o) =>
                    o.ExecuteNonQuery("INSERT OR REPLACE INTO GroupReceipt(UUID,GroupId,ReadedList,NeedUpdate,UnreadCount,MemberList) VALUES(@UUID,@GroupId,@ReadedList,@NeedUpdate,@UnreadCount,@MemberList)",
                        new Dictionary<string, object> { { "UUID", r.UUID }, { "GroupId", r.GroupId }, { "ReadedList", r.ReadedList }, { "NeedUpdate", r.NeedUpdate }, { "UnreadCount", r.UnreadCount }, { "MemberList", r.MemberList } })));
            }
        }

        private static void Enqueue(DatabaseHandleBase handle)
        {
            if (queue == null)
            {
                Init();
            }
            queue.Add(handle);
        }

        private static void HandleQueue()
        {
            foreach (DatabaseHandleBase handle in queue.GetConsumingEnumerable())
            {
                string error = null;
                try
                {
                    lock (locker)
                    {
                        handle.Oh = oh;
                        handle.HandleData();
                    }
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                    DrariBex_Core_Log.WriteLog(ex, "数据库写入失败");
                }
                if (handle.CallBackHandle != null)
                {
                    handle.CallBackHandle(error);
                }
            }
        }

        private static void HandleRecord(DataType type, DT_MessageHistoryRecord r, OperateHelper o)
        {
            switch (type)
            {
                case DataType.UpdateRecepit:
                    //回执：Extral 为已读消息的id（逗号分隔）
                    foreach (string uuid in (r.Extral ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        o.ExecuteNonQuery("UPDATE MessageHistory SET R=0 WHERE UUID=@UUID", new Dictionary<string, object> { { "UUID", uuid.Trim() } });
                    }
                    break;
                case DataType.ModifyMessageRead:
                    o.ExecuteNonQuery("UPDATE MessageHistory SET R=0 WHERE UUID=@UUID", new Dictionary<string, object> { { "UUID", r.UUID } });
                    break;
                case DataType.AddToGroupReceipt:
                    //群回执：UserBare 已读了 Extral 中的消息（逗号分隔的id），未读人数起始为群成员数减去发送人
                    object members = o.ExecuteScalar("SELECT Members FROM GroupMember WHERE GroupId=@GroupId", new Dictionary<string, object> { { "GroupId", r.GroupId } });
                    GardaViaOrgChartRecord[] memberList = JsonHelper.FromJson<GardaViaOrgChartRecord[]>(members as string);
                    foreach (string uuid in (r.Extral ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        Dictionary<string, object> p = new Dictionary<string, object>
                        {
                            { "UUID", uuid.Trim() }, { "GroupId", r.GroupId }, { "Reader", r.UserBare + "," }, { "UnreadCount", memberList == null ? 0 : memberList.Length - 1 }
                        };
                        o.ExecuteNonQuery("INSERT OR IGNORE INTO GroupReceipt(UUID,GroupId,ReadedList,NeedUpdate,UnreadCount,MemberList) VALUES(@UUID,@GroupId,'','0',@UnreadCount,'')", p);
                        o.ExecuteNonQuery("UPDATE GroupReceipt SET ReadedList=ReadedList||@Reader, UnreadCount=max(UnreadCount-1,0), NeedUpdate='0' WHERE UUID=@UUID AND instr(','||ReadedList,','||@Reader)=0", p);
                    }
                    break;
                case DataType.RemoveContact:
                    o.ExecuteNonQuery("DELETE FROM MessageHistory WHERE ToUserBare=@ToUserBare", new Dictionary<string, object> { { "ToUserBare", r.ToUserBare } });
                    break;
                default:
                    InsertRecord(type, r, o);
                    break;
            }
        }

        private static void InsertRecord(DataType type, DT_MessageHistoryRecord r, OperateHelper o)
        {
            Dictionary<string, object> p = ToParameters(r);
            p["DataType"] = (int)type;
            //已有的记录保留其删除标记
            o.ExecuteNonQuery("INSERT OR REPLACE INTO MessageHistory(" + Columns + ",DataType,cDeleted) VALUES(@" + Columns.Replace(",", ",@") + ",@DataType,COALESCE((SELECT cDeleted FROM MessageHistory WHERE UUID=@UUID),0))", p);
        }

        #endregion

        #region 聊天记录

        /// <summary>
        /// 同步服务器某天的聊天记录：加入 addList，删除 deleteList（撤回的）
        /// </summary>
        public static void BatchInsertOrUpdateMessageHistory(List<DT_MessageHistoryRecord> addList, List<DT_MessageHistoryRecord> deleteList, string userBare, string updateTime)
        {
            Run(o => o.RunInTransaction(t =>
            {
                foreach (DT_MessageHistoryRecord r in addList ?? new List<DT_MessageHistoryRecord>())
                {
                    InsertRecord(DataType.AddSyncNormalMessage, r, t);
                }
                foreach (DT_MessageHistoryRecord r in deleteList ?? new List<DT_MessageHistoryRecord>())
                {
                    t.ExecuteNonQuery("DELETE FROM MessageHistory WHERE UUID=@UUID", new Dictionary<string, object> { { "UUID", r.UUID } });
                }
                t.ExecuteNonQuery("INSERT OR REPLACE INTO Setting(Key,Value) VALUES(@Key,@Value)", new Dictionary<string, object> { { "Key", "UpdateTime_" + userBare }, { "Value", updateTime } });
            }));
        }

        public static List<DT_MessageHistoryRecord> GetMessageHistory(string userBare, string startTime, string endTime, int limitCount, int offset, bool isDesc = true)
        {
            return Query(userBare, null, startTime, endTime, limitCount, offset, isDesc, null, true, null);
        }

        public static List<DT_MessageHistoryRecord> GetMessageForDay(string userBare, string startTime, string endTime, int limitCount, int offset, bool isDesc = true)
        {
            return Query(userBare, null, startTime, endTime, limitCount, offset, isDesc, null, true, null);
        }

        public static List<DT_MessageHistoryRecord> GetMessageForHistory(string userBare, string startTime, string endTime, int limitCount, int offset, bool isDesc = true)
        {
            return Query(userBare, null, startTime, endTime, limitCount, offset, isDesc, null, true, null);
        }

        /// <summary>
        /// 最近的聊天记录
        /// </summary>
        public static List<DT_MessageHistoryRecord> GetLastMessageHistory(string userBare, string startTime, string endTime, int limitCount, int offset, bool isDesc, bool isContainEqual, bool isFile, bool isImage)
        {
            return Query(userBare, isFile ? "file" : isImage ? "image" : null, startTime, endTime, limitCount, offset, isDesc, null, isContainEqual, null);
        }

        public static List<DT_MessageHistoryRecord> GetFileMessage(string userBare, string startTime, string endTime, int limitCount, int offset, bool isDesc = true)
        {
            return Query(userBare, "file", startTime, endTime, limitCount, offset, isDesc, null, true, null);
        }

        public static List<DT_MessageHistoryRecord> GetImgMessage(string userBare, string startTime, string endTime, int limitCount, int offset, bool isDesc = true)
        {
            return Query(userBare, "image", startTime, endTime, limitCount, offset, isDesc, null, true, null);
        }

        public static List<DT_MessageHistoryRecord> GetLinkMessage(string userBare, string startTime, string endTime, int limitCount, int offset, bool isDesc = true)
        {
            return Query(userBare, "link", startTime, endTime, limitCount, offset, isDesc, null, true, null);
        }

        /// <summary>
        /// 按类型（file/image/link）、关键字、发送人筛选的聊天记录
        /// </summary>
        public static List<DT_MessageHistoryRecord> GetMoreMessageHistory(string userBare, string selectType, string startTime, string endTime, int limitCount, int offset, bool isDesc = true,
            string keyText = "", bool isContainEqual = false, List<string> idList = null)
        {
            return Query(userBare, selectType, startTime, endTime, limitCount, offset, isDesc, keyText, isContainEqual, idList);
        }

        /// <summary>
        /// 是否还有比 dateTime 更早的记录
        /// </summary>
        public static bool IsHasMoreMessage(string userBare, string dateTime, string selectType, string searchText)
        {
            List<DT_MessageHistoryRecord> list = Query(userBare, selectType, null, dateTime, 1, 0, true, searchText, false, null);
            return list != null && list.Count > 0;
        }

        /// <summary>
        /// 时间段内的记录是否已被删除
        /// </summary>
        public static bool IsMsgDeleted(string userBare, string startTime, string endTime, int limitCount, int offset, bool isDesc)
        {
            object count = Run(o => o.ExecuteScalar("SELECT COUNT(*) FROM MessageHistory WHERE ToUserBare=@ToUserBare AND cDeleted=1" + TimeFilter(startTime, endTime, true),
                new Dictionary<string, object> { { "ToUserBare", userBare }, { "StartTime", startTime }, { "EndTime", endTime } }));
            return count != null && Convert.ToInt32(count) > 0;
        }

        /// <summary>
        /// 有聊天记录的日期（yyyy-MM-dd）
        /// </summary>
        public static List<string> GetAllMessageDay(string userBare, string startTime = "", string endTime = "")
        {
            DataTable dt = Run(o => o.ExecuteDataTable("SELECT DISTINCT substr(ReceivedTimestamp,1,10) AS Day FROM MessageHistory WHERE ToUserBare=@ToUserBare AND cDeleted=0" + TimeFilter(startTime, endTime, true) + " ORDER BY Day",
                new Dictionary<string, object> { { "ToUserBare", userBare }, { "StartTime", startTime }, { "EndTime", endTime } }));
            return dt == null ? new List<string>() : dt.Rows.Cast<DataRow>().Select(row => row["Day"].ToString()).ToList();
        }

        public static DT_MessageHistoryRecord GetHistoryMessageByID(string uuid)
        {
            DataTable dt = Run(o => o.ExecuteDataTable("SELECT * FROM MessageHistory WHERE UUID=@UUID", new Dictionary<string, object> { { "UUID", uuid } }));
            return dt == null || dt.Rows.Count == 0 ? null : ToRecord(dt.Rows[0]);
        }

        /// <summary>
        /// 多个身份（逗号分隔的id）中最新的一条验证消息
        /// </summary>
        public static DT_MessageHistoryRecord GetIdentifyMsgByID(string ids)
        {
            Dictionary<string, object> p = new Dictionary<string, object> { { "DataType", (int)DataType.FriendSystem } };
            string inList = InList("Id", (ids ?? "").Split(','), p);
            DataTable dt = Run(o => o.ExecuteDataTable("SELECT * FROM MessageHistory WHERE DataType=@DataType AND ToUserBare IN (" + inList + ") ORDER BY ReceivedTimestamp DESC LIMIT 1", p));
            return dt == null || dt.Rows.Count == 0 ? null : ToRecord(dt.Rows[0]);
        }

        /// <summary>
        /// 未处理的验证消息数
        /// </summary>
        public static int GetUnReadCheckMessageCount(string userId)
        {
            object count = Run(o => o.ExecuteScalar("SELECT COUNT(*) FROM MessageHistory WHERE DataType=@DataType AND ToUserBare=@ToUserBare AND R=-1",
                new Dictionary<string, object> { { "DataType", (int)DataType.FriendSystem }, { "ToUserBare", userId } }));
            return count == null ? 0 : Convert.ToInt32(count);
        }

        /// <summary>
        /// 离 dateTime 最近的 count 张图片消息（按时间先后）
        /// </summary>
        public static DataTable GetImageMessageForHistory(string userBare, string dateTime, int count)
        {
            return Run(o => o.ExecuteDataTable("SELECT * FROM (SELECT * FROM MessageHistory WHERE ToUserBare=@ToUserBare AND cDeleted=0 AND MessageType=@MessageType ORDER BY abs(julianday(ReceivedTimestamp)-julianday(@Time)) LIMIT @Count) ORDER BY ReceivedTimestamp",
                new Dictionary<string, object> { { "ToUserBare", userBare }, { "MessageType", GardaViaMsgType.Image }, { "Time", DateTimeConverterHelper.DateStringConvert(dateTime) }, { "Count", count } }));
        }

        /// <summary>
        /// 收到的未读消息：消息id -> 发送人id
        /// </summary>
        public static Dictionary<string, string> GetUnReadReceiveHistroy(string userBare, int limitCount)
        {
            DataTable dt = Run(o => o.ExecuteDataTable("SELECT UUID, UserBare FROM MessageHistory WHERE ToUserBare=@ToUserBare AND IsSend=0 AND R=1 AND cDeleted=0 LIMIT @Limit",
                new Dictionary<string, object> { { "ToUserBare", userBare }, { "Limit", limitCount } }));
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    result[row["UUID"].ToString()] = row["UserBare"].ToString().Split('@')[0];
                }
            }
            return result;
        }

        /// <summary>
        /// 删除暂存的未读消息
        /// </summary>
        public static void DeleteAllUnReadMessage(string userBare)
        {
            Run(o => o.ExecuteNonQuery("DELETE FROM MessageHistory WHERE ToUserBare=@ToUserBare AND DataType=@DataType",
                new Dictionary<string, object> { { "ToUserBare", userBare }, { "DataType", (int)DataType.AddToUnread } }));
        }

        /// <summary>
        /// 删除与某人的聊天记录（uuid 为空时全部删除）
        /// </summary>
        public static void DeleteMessageHistory(string userBare, string uuid = null)
        {
            Run(o => o.ExecuteNonQuery("DELETE FROM MessageHistory WHERE ToUserBare=@ToUserBare" + (uuid == null ? "" : " AND UUID=@UUID"),
                new Dictionary<string, object> { { "ToUserBare", userBare }, { "UUID", uuid } }));
        }

        /// <summary>
        /// 把撤回命令所指的消息（extras.uuid）标为已撤回（管理员撤回与本人撤回的提示不同）
        /// </summary>
        public static void MarkMessageWithdrawn(string userBare, GardaViaSysMsgExtras extras)
        {
            UpdateMessageistoryColumns(userBare, extras.uuid, new Dictionary<string, object>
            {
                { "WithdrawMsg", extras.sysType == GardaViaSysType.ManagerWithdraw ? WithdrawInfo.ManagerWithdrawInfo : WithdrawInfo.withdrawInfo }
            });
        }

        /// <summary>
        /// 修改一条记录的列（如 cDeleted=1 标记删除）
        /// </summary>
        public static void UpdateMessageistoryColumns(string userBare, string uuid, Dictionary<string, object> columns)
        {
            Dictionary<string, object> p = new Dictionary<string, object> { { "UUID", uuid }, { "ToUserBare", userBare } };
            List<string> sets = new List<string>();
            foreach (KeyValuePair<string, object> c in columns)
            {
                if (!ColumnNames.Contains(c.Key))
                {
                    throw new ArgumentException("未知的列：" + c.Key);
                }
                sets.Add(c.Key + "=@c_" + c.Key);
                p["c_" + c.Key] = c.Value;
            }
            Run(o => o.ExecuteNonQuery("UPDATE MessageHistory SET " + string.Join(",", sets) + " WHERE UUID=@UUID" + (string.IsNullOrEmpty(userBare) ? "" : " AND ToUserBare=@ToUserBare"), p));
        }

        #endregion

        #region 设置、群成员、群回执

        public static string GetSettingByKey(string key)
        {
            object value = Run(o => o.ExecuteScalar("SELECT Value FROM Setting WHERE Key=@Key", new Dictionary<string, object> { { "Key", key } }));
            return value == null || value is DBNull ? null : value.ToString();
        }

        public static void SetSettingByKey(string key, string value)
        {
            Run(o => o.ExecuteNonQuery("INSERT OR REPLACE INTO Setting(Key,Value) VALUES(@Key,@Value)", new Dictionary<string, object> { { "Key", key }, { "Value", value } }));
        }

        public static string GetGroupMemberByGroupId(string groupId)
        {
            object value = Run(o => o.ExecuteScalar("SELECT Members FROM GroupMember WHERE GroupId=@GroupId", new Dictionary<string, object> { { "GroupId", groupId } }));
            return value == null || value is DBNull ? null : value.ToString();
        }

        public static void SetGroupMemberByGroupId(string groupId, string members)
        {
            Run(o => o.ExecuteNonQuery("INSERT OR REPLACE INTO GroupMember(GroupId,Members) VALUES(@GroupId,@Members)", new Dictionary<string, object> { { "GroupId", groupId }, { "Members", members } }));
        }

        /// <summary>
        /// 群消息回执（没有时返回只有id的空记录）
        /// </summary>
        public static GardaViaGroupReceiptRecord GetGroupReceiptInfo(string uuid)
        {
            DataTable dt = Run(o => o.ExecuteDataTable("SELECT * FROM GroupReceipt WHERE UUID=@UUID", new Dictionary<string, object> { { "UUID", uuid } }));
            return dt == null || dt.Rows.Count == 0 ? new GardaViaGroupReceiptRecord { UUID = uuid } : ToReceipt(dt.Rows[0]);
        }

        /// <summary>
        /// 群内待更新的回执
        /// </summary>
        public static List<GardaViaGroupReceiptRecord> GetReceiptInfoByGroupID(string groupId)
        {
            DataTable dt = Run(o => o.ExecuteDataTable("SELECT * FROM GroupReceipt WHERE GroupId=@GroupId AND NeedUpdate<>'-1'", new Dictionary<string, object> { { "GroupId", groupId } }));
            return dt == null ? null : dt.Rows.Cast<DataRow>().Select(ToReceipt).ToList();
        }

        #endregion

        #region 内部

        private static T Run<T>(Func<OperateHelper, T> action)
        {
            try
            {
                lock (locker)
                {
                    if (oh == null)
                    {
                        return default(T);
                    }
                    return action(oh);
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "数据库操作失败");
                return default(T);
            }
        }

        private static void Run(Action<OperateHelper> action)
        {
            Run<object>(o =>
            {
                action(o);
                return null;
            });
        }

        private static List<DT_MessageHistoryRecord> Query(string userBare, string selectType, string startTime, string endTime, int limitCount, int offset, bool isDesc,
            string keyText, bool isContainEqual, List<string> idList)
        {
            Dictionary<string, object> p = new Dictionary<string, object>
            {
                { "ToUserBare", userBare }, { "StartTime", startTime }, { "EndTime", endTime }, { "Limit", limitCount }, { "Offset", offset }, { "Key", "%" + keyText + "%" }
            };
            string sql = "SELECT * FROM MessageHistory WHERE ToUserBare=@ToUserBare AND cDeleted=0" + TimeFilter(startTime, endTime, isContainEqual);
            if (selectType == "file")
            {
                sql += " AND MessageType IN (" + InList("Type", FileTypes, p) + ")";
            }
            else if (selectType == "image")
            {
                sql += " AND MessageType='" + GardaViaMsgType.Image + "'";
            }
            else if (selectType == "link")
            {
                sql += " AND MessageType='" + GardaViaMsgType.Link + "'";
            }
            if (!string.IsNullOrEmpty(keyText))
            {
                sql += " AND Message LIKE @Key";
            }
            if (idList != null && idList.Count > 0)
            {
                sql += " AND UserBare IN (" + InList("Id", idList, p) + ")";
            }
            sql += " ORDER BY ReceivedTimestamp " + (isDesc ? "DESC" : "ASC") + " LIMIT @Limit OFFSET @Offset";
            DataTable dt = Run(o => o.ExecuteDataTable(sql, p));
            return dt == null ? null : dt.Rows.Cast<DataRow>().Select(ToRecord).ToList();
        }

        /// <summary>
        /// 时间段条件：开始时间按 isContainEqual 决定是否包含，结束时间不包含
        /// </summary>
        private static string TimeFilter(string startTime, string endTime, bool isContainEqual)
        {
            string sql = "";
            if (!string.IsNullOrEmpty(startTime))
            {
                sql += isContainEqual ? " AND ReceivedTimestamp>=@StartTime" : " AND ReceivedTimestamp>@StartTime";
            }
            if (!string.IsNullOrEmpty(endTime))
            {
                sql += " AND ReceivedTimestamp<@EndTime";
            }
            return sql;
        }

        private static string InList(string name, IEnumerable<string> values, Dictionary<string, object> p)
        {
            List<string> names = new List<string>();
            foreach (string v in values)
            {
                string n = name + names.Count;
                p[n] = v.Trim();
                names.Add("@" + n);
            }
            return names.Count == 0 ? "NULL" : string.Join(",", names);
        }

        private static Dictionary<string, object> ToParameters(DT_MessageHistoryRecord r)
        {
            return new Dictionary<string, object>
            {
                { "UUID", r.UUID }, { "UserBare", r.UserBare }, { "ToUserBare", r.ToUserBare }, { "GroupId", r.GroupId }, { "IsSend", r.IsSend ? 1 : 0 },
                { "IsDirectory", r.IsDirectory ? 1 : 0 }, { "LocalPath", r.LocalPath }, { "LocalTime", r.LocalTime }, { "Message", r.Message },
                { "MessageType", r.MessageType }, { "Msg", r.Msg }, { "MsgType", r.MsgType }, { "OfflineFile", r.OfflineFile }, { "R", r.R },
                { "ReceivedTimestamp", r.ReceivedTimestamp }, { "ShareResult", r.ShareResult }, { "WithdrawMsg", r.WithdrawMsg }, { "Extral", r.Extral }
            };
        }

        private static string Text(DataRow row, string column)
        {
            return row[column] is DBNull ? null : row[column].ToString();
        }

        internal static DT_MessageHistoryRecord ToRecord(DataRow row)
        {
            return new DT_MessageHistoryRecord
            {
                UUID = Text(row, "UUID"),
                UserBare = Text(row, "UserBare"),
                ToUserBare = Text(row, "ToUserBare"),
                GroupId = Text(row, "GroupId"),
                IsSend = Convert.ToInt32(row["IsSend"]) == 1,
                IsDirectory = Convert.ToInt32(row["IsDirectory"]) == 1,
                LocalPath = Text(row, "LocalPath"),
                LocalTime = Text(row, "LocalTime"),
                Message = Text(row, "Message"),
                MessageType = Text(row, "MessageType"),
                Msg = Text(row, "Msg"),
                MsgType = Text(row, "MsgType"),
                OfflineFile = Text(row, "OfflineFile"),
                R = Convert.ToInt32(row["R"]),
                ReceivedTimestamp = Text(row, "ReceivedTimestamp"),
                ShareResult = Text(row, "ShareResult"),
                WithdrawMsg = Text(row, "WithdrawMsg"),
                Extral = Text(row, "Extral")
            };
        }

        private static GardaViaGroupReceiptRecord ToReceipt(DataRow row)
        {
            return new GardaViaGroupReceiptRecord
            {
                UUID = Text(row, "UUID"),
                GroupId = Text(row, "GroupId"),
                ReadedList = Text(row, "ReadedList"),
                NeedUpdate = Text(row, "NeedUpdate"),
                UnreadCount = Convert.ToInt32(row["UnreadCount"]),
                MemberList = Text(row, "MemberList")
            };
        }

        #endregion
    }
}
