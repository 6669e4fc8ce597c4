/*
 * Converts stored message history records into GardaViaMessageItemViewModel objects for display,
 * and builds such records from synced server messages and from receipts. The collection overloads
 * feed each record, or each DataTable row mapped by DataBaseManager.ToRecord, through the
 * single-record conversion and drop null results. The two record builders fill
 * DT_MessageHistoryRecord fields directly and convert times through DateTimeConverterHelper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using DrariBex.Common.Helper;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;

namespace DrariBex.Core.Helpers
{
    /// <summary>
    /// 数据库记录与消息之间的转换
    /// </summary>
    public class RecordConvertHelper
    {
        /// <summary>
        /// 数据库记录转为界面上的消息（Msg 为消息json）
        /// </summary>
        public static GardaViaMessageItemViewModel DTRecordToSycmi(DT_MessageHistoryRecord record, bool isGroup)
        {
            if (record == null)
            {
                return null;
            }
            GardaViaMsgRecord msg = null;
            try
            {
                // A blank Msg skips parsing. A parse failure is logged and msg stays null, so a
                // view model is still built from the record's columns.
                msg = string.IsNullOrWhiteSpace(record.Msg) ? null : JsonHelper.FromJson<GardaViaMsgRecord>(record.Msg);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "DTRecordToSycmi：消息json无法解析", record.UUID, false);
            }
            GardaViaMessageItemViewModel sycmi = new GardaViaMessageItemViewModel(msg, record.IsSend);
            sycmi.UUID = record.UUID;
            sycmi.DateTime = record.ReceivedTimestamp;
            sycmi.UserBare = record.UserBare;
            sycmi.ToUserBare = record.ToUserBare;
            sycmi.IsGroupMsg = isGroup;
            // For group records ToUserBare holds the group, so it also becomes GroupBare.
            sycmi.GroupBare = isGroup ? record.ToUserBare : null;
            sycmi.R = record.R;
            sycmi.IsDirectory = record.IsDirectory;
            sycmi.LocalFilePath = record.LocalPath;
            sycmi.WithdrawMsg = record.WithdrawMsg;
            sycmi.ShareResult = record.ShareResult;
            sycmi.MessageJson = record.Msg;
            // Message, Type and OfflineFileId are set only when the record has a value; a null or
            // empty column leaves whatever the constructor produced.
            if (record.Message != null)
            {
                sycmi.Message = record.Message;
            }
            if (!string.IsNullOrEmpty(record.MessageType))
            {
                sycmi.Type = record.MessageType;
            }
            if (!string.IsNullOrEmpty(record.OfflineFile))
            {
                sycmi.OfflineFileId = record.OfflineFile;
            }
            return sycmi;
        }

        public static ObservableCollection<GardaViaMessageItemViewModel> DTRecordToSycmi(List<DT_MessageHistoryRecord> records, bool isGroup)
        {
            ObservableCollection<GardaViaMessageItemViewModel> result = new ObservableCollection<GardaViaMessageItemViewModel>();
            // A null list gives an empty collection, and null records are skipped rather than
            // added.
            if (records != null)
            {
                foreach (DT_MessageHistoryRecord record in records)
                {
                    GardaViaMessageItemViewModel sycmi = DTRecordToSycmi(record, isGroup);
                    if (sycmi != null)
                    {
                        result.Add(sycmi);
                    }
                }
            }
            return result;
        }

        public static ObservableCollection<GardaViaMessageItemViewModel> DTRecordToSycmi(DataTable table, bool isGroup)
        {
            List<DT_MessageHistoryRecord> records = new List<DT_MessageHistoryRecord>();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    // A null table gives an empty collection.
                    records.Add(DataBaseManager.ToRecord(row));
                }
            }
            return DTRecordToSycmi(records, isGroup);
        }

        /// <summary>
        /// 服务器同步来的消息转为数据库记录
        /// </summary>
        public static DT_MessageHistoryRecord SycmrToDTRecord(GardaViaMsgRecord record, string scrq, bool isSelfMsg, string myJid, string myName,
            string msgId, bool isGroup, string contactBare, string recordJson, string contactName)
        {
            if (record == null)
            {
                return null;
            }
            DT_MessageHistoryRecord dt = new DT_MessageHistoryRecord();
            // msgId becomes the UUID, and the local user and the contact fill UserBare and
            // ToUserBare whichever way the message went; IsSend records the direction.
            dt.UUID = msgId;
            dt.UserBare = myJid;
            dt.ToUserBare = contactBare;
            // For group messages the contact bare also fills GroupId.
            dt.GroupId = isGroup ? contactBare : null;
            dt.IsSend = isSelfMsg;
            dt.IsDirectory = record.isDirectory;
            dt.Message = record.msg;
            dt.MessageType = GardaViaMsgTypeHelper.GetDetailMsgType(record);
            dt.Msg = recordJson;
            dt.OfflineFile = record.offlineFileId;
            dt.R = record.r;
            // The server time string scrq is converted through DateStringConvert.
            dt.ReceivedTimestamp = DateTimeConverterHelper.DateStringConvert(scrq);
            return dt;
        }

        /// <summary>
        /// 回执消息转为数据库记录
        /// </summary>
        public static DT_MessageHistoryRecord RecepitToDTRecord(string userid, bool isgroup, GardaViaMsgRecord msg, string uuid, bool isSync, DateTime receiveTime, string strJson)
        {
            // The same bare JID, derived from userid, is used for both ends. msg must not be null,
            // since msg.msg is read without a check.
            string bare = XFMainConfig.GetJid(userid).Bare;
            DT_MessageHistoryRecord dt = new DT_MessageHistoryRecord();
            dt.UUID = uuid;
            dt.UserBare = bare;
            dt.ToUserBare = bare;
            // GroupId keeps the raw userid, not its bare JID.
            dt.GroupId = isgroup ? userid : null;
            dt.Message = msg.msg;
            dt.MessageType = GardaViaMsgType.Receipt;
            dt.Msg = strJson;
            dt.R = 0;
            // receiveTime is stored in the database time format.
            dt.ReceivedTimestamp = DateTimeConverterHelper.DataBaseTimeFormate(receiveTime);
            return dt;
        }
    }
}
