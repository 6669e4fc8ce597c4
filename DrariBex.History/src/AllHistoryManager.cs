/*
 * Moves chat history that was saved in xml files into the local database, one contact or group at
 * a time. A locked set remembers which bare addresses have already been handled for the current
 * login, and InitData clears it so the next user's conversations convert again. Each conversion
 * reads the xml records, copies them field by field onto database rows queued for insertion, and
 * then moves the xml directory to the old-messages folder.
 */
using System;
using System.Collections.Generic;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.History.Data;

namespace DrariBex.History
{
    /// <summary>
    /// 历史记录管理：把旧版本保存在 xml 文件中的聊天记录转入本地数据库
    /// </summary>
    public static class AllHistoryManager
    {
        private static readonly object locker = new object();

        /// <summary>
        /// 当前用户已转换过的会话
        /// </summary>
        private static readonly HashSet<string> convertedBares = new HashSet<string>();

        /// <summary>
        /// 登录后初始化（换用户后重新转换）
        /// </summary>
        public static void InitData()
        {
            lock (locker)
            {
                convertedBares.Clear();
            }
        }

        /// <summary>
        /// 把与该联系人（或群）的 xml 聊天记录写入数据库，再把 xml 目录移到旧目录
        /// </summary>
        /// <param name="bare">联系人（或群）地址</param>
        public static void ConvertMessageHistory(string bare)
        {
            lock (locker)
            {
                // HashSet.Add returns false for a repeat, so each bare address is tried at most
                // once per login. The address stays marked even when there is no xml or the
                // conversion fails.
                if (string.IsNullOrWhiteSpace(bare) || !convertedBares.Add(bare))
                {
                    return;
                }
            }
            // Only the set check is locked; the file work runs outside the lock, so different
            // conversations can convert at the same time.
            ChartMessageHistory history = new ChartMessageHistory(bare, false);
            XMLHistory xmlHistory;
            // When there is no xml history, nothing is queued and no directory is moved.
            if (!history.GetOldMsgHistoryRecord(out xmlHistory) || xmlHistory == null)
            {
                return;
            }
            foreach (RecordRow row in xmlHistory.record)
            {
                DT_MessageHistoryRecord record = new DT_MessageHistoryRecord();
                record.UUID = row.UUID;
                record.UserBare = row.UserBare;
                // ToUserBare is always the conversation address passed in, while UserBare keeps
                // the stored sender.
                record.ToUserBare = bare;
                record.GroupId = row.Uid;
                record.IsSend = row.IsSend;
                record.IsDirectory = row.IsDirectory;
                record.LocalPath = row.LocalPath;
                record.LocalTime = row.LocalTime;
                record.Msg = row.Msg;
                record.MsgType = row.MsgType;
                record.OfflineFile = row.OfflineFile;
                record.R = row.R;
                long ms;
                if (long.TryParse(row.receivedTimestamp, out ms))
                {
                    // receivedTimestamp counts milliseconds from 1970-01-01, so 90000 lands 1.5
                    // minutes after that point. A value that doesn't parse leaves
                    // ReceivedTimestamp unset.
                    record.ReceivedTimestamp = DateTimeConverterHelper.DataBaseTimeFormate(new DateTime(1970, 1, 1).AddMilliseconds(ms));
                }
                record.ShareResult = row.ShareResult;
                record.WithdrawMsg = row.WithdrawMsg;
                DataBaseManager.AddHistoryRecordToQueue(DataType.AddToNormalMessage, record);
            }
            // The xml directory is moved once every row has been queued, not once the rows have
            // been written.
            history.MoveMessageHistoryRecordToOld();
        }
    }
}
