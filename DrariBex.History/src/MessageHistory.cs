/*
 * Gives one conversation, keyed by UserBare, access to its message history. Most reads query
 * DataBaseManager with paging, time range and sort options, and copy each DT_MessageHistoryRecord
 * into a RecordRow inside a new XMLHistory. The remaining members work on the XML files in
 * MessageDir: they read and merge them, delete by UUID, drop duplicate UUIDs, choose the file to
 * append to, save it, and move the folder to its old location. The constructor sets UserBare and
 * both folder paths, which the later calls depend on. SetCurMessageHistoryRecordFile sets
 * MessgeFile, which Save writes to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using DrariBex.History.Data;
using DrariBex.Core;
using DrariBex.Common.Helpers;
using DrariBex.Core.Data;
using DrariBex.Common;

namespace DrariBex.History
{
    /// <summary>
    /// Being abstract, it is used through subclasses such as UnReadChartMessageHistory; the two
    /// protected virtual methods are their override points.
    /// </summary>
    public abstract class MessageHistory
    {
        /// <summary>
        /// MoveMessageHistoryRecordToOld moves MessageDir to this folder. It is built from the same
        /// UserBare under the matching old-cache root.
        /// </summary>
        private string oldMessageDir;

        /// <summary>
        /// The conversation key: database queries filter by it, and it is the last part of both
        /// folder paths.
        /// </summary>
        protected string UserBare;

        /// <summary>
        /// 当前对话历史消息文件夹  文件夹名
        /// </summary>
        public string MessageDir { get; protected set; }

        /// <summary>
        /// 当前对话历史消息文件全名 包含文件夹路径和文件后缀
        /// </summary>
        public string MessgeFile { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="strUserBare">强调当前唯一用户名</param>
        /// <param name="isDatabaseSave">是否是数据库存储</param>
        public MessageHistory(string strUserBare, bool isDatabaseSave,bool bUnRead = false)
        {
            // A null user falls back to the fixed name "tempData", so paths and queries still have
            // a key.
            if (strUserBare == null)
                strUserBare = "tempData";

            try
            {
                UserBare = strUserBare;

                // For file storage, every character that Windows forbids in file names is replaced
                // by "@_t" so the name can serve as a folder name. Example: "a:b/c" becomes
                // "a@_tb@_tc". With database storage the name is kept as given.
                if (!isDatabaseSave)
                {
                    if (UserBare.Contains(":")
                    || UserBare.Contains(@"\")
                    || UserBare.Contains("/")
                    || UserBare.Contains("*")
                    || UserBare.Contains("?")
                    || UserBare.Contains("\"")
                    || UserBare.Contains("<")
                    || UserBare.Contains(">")
                    || UserBare.Contains("|"))
                    {
                        UserBare = UserBare.Replace(":", "@_t").Replace(@"\", "@_t").Replace("/", "@_t").Replace("*", "@_t").Replace("?", "@_t").Replace("\"", "@_t").Replace("<", "@_t").Replace(">", "@_t").Replace("|", "@_t");
                    }
                }

                // bUnRead picks the unread-message roots instead of the normal ones, for both the
                // current folder and the old folder.
                if (bUnRead)
                {
                    MessageDir = ApplicationDataCacheDir.CurUserUnReadMessageDir + "\\" + UserBare;
                    oldMessageDir = ApplicationDataCacheDir.OldCurUserUnReadMessageDir + "\\" + UserBare;
                }
                else
                {
                    MessageDir = ApplicationDataCacheDir.CurUserMessageDir + "\\" + UserBare;
                    oldMessageDir = ApplicationDataCacheDir.OldCurUserMessageDir + "\\" + UserBare;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 获取历史记录 
        /// </summary>
        /// <param name="allhis"></param>
        /// <returns></returns>
        public bool GetMsgHistoryRecord(out XMLHistory allhis)
        {
            // The query has no time bounds, a limit of -1 and offset 0. A null result returns true
            // with allhis null, unlike the paged readers below, which hand back an empty
            // XMLHistory.
            List<DT_MessageHistoryRecord> dt_messageHisories = DataBaseManager.GetMessageHistory(UserBare, "", "", -1, 0);
            if (dt_messageHisories == null)
            {
                allhis = null;
                return true;
            }

            allhis = new XMLHistory();
            foreach (DT_MessageHistoryRecord r in dt_messageHisories)
            {
                RecordRow tmpRecord = new RecordRow();
                tmpRecord.IsSend = r.IsSend;
                tmpRecord.IsDirectory = r.IsDirectory;
                tmpRecord.LocalPath = r.LocalPath;
                tmpRecord.LocalTime = r.LocalTime;
                tmpRecord.Msg = r.Msg;
                tmpRecord.MsgType = r.MsgType;
                tmpRecord.OfflineFile = r.OfflineFile;
                tmpRecord.R = r.R;
                // Converts to milliseconds since 1970-01-01 00:00: ticks are 100 ns, so dividing
                // by 10000 gives ms. Example: "1970-01-01 00:00:01" is 10,000,000 ticks and is
                // stored as "1000". The parsed time is used without time-zone conversion. A string
                // that DateTime.Parse cannot read throws out of the method, since there is no
                // catch here.
                tmpRecord.receivedTimestamp = ((long)(DateTime.Parse(r.ReceivedTimestamp) - new System.DateTime(1970, 1, 1, 0, 0, 0)).Ticks / (long)10000).ToString();
                tmpRecord.ShareResult = r.ShareResult;
                // Uid is filled from the record's GroupId.
                tmpRecord.Uid = r.GroupId;
                tmpRecord.UserBare = r.UserBare;
                tmpRecord.UUID = r.UUID;
                tmpRecord.WithdrawMsg = r.WithdrawMsg;

                allhis.record.Add(tmpRecord);
            }
            return true;
        }
        /// <summary>
        /// Reads the XML file storage: each *.xml file in MessageDir is deserialized and merged.
        /// The first file that deserializes becomes allhis itself, and later files append their
        /// records in the order GetFiles returns them. Returns false with allhis null when the
        /// folder is missing or an exception is caught and logged. With no readable files, allhis
        /// is an empty XMLHistory.
        /// </summary>
        public bool GetOldMsgHistoryRecord(out XMLHistory allhis)
        {
            allhis = null;
            try
            {
                DirectoryInfo directory = new DirectoryInfo(this.MessageDir);
                if (!directory.Exists)
                {
                    return false;
                }
                FileInfo[] hisFiles = directory.GetFiles("*.xml");
                if (hisFiles != null)
                {
                    allhis = new XMLHistory();
                    bool bFirstfile = true;
                    FileInfo[] array = hisFiles;
                    for (int i = 0; i < array.Length; i++)
                    {
                        FileInfo hisFile = array[i];
                        XMLHistory currenthis = null;
                        XmlSerializerHelper<XMLHistory>.DeSerialize(hisFile.FullName, out currenthis);
                        if (currenthis != null)
                        {
                            if (bFirstfile)
                            {
                                allhis = currenthis;
                                bFirstfile = false;
                            }
                            else
                            {
                                allhis.record.AddRange(currenthis.record);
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
        /// Paged database read. A limitCount of zero or less skips the query and returns true with
        /// an empty history. isSearchByDay selects GetMessageForDay instead of
        /// GetMessageForHistory, and both get the same range, paging and order.
        /// </summary>
        public bool GetHistoryRecord(out XMLHistory allhis, bool isSearchByDay, int limitCount, int offset = 0, string startTime = "", string endTime = "", bool isDesc = true)
        {
            allhis = new Data.XMLHistory();
            if (limitCount > 0)
            {
                List<DT_MessageHistoryRecord> dt_messageHisories = new List<DT_MessageHistoryRecord>();

                if (isSearchByDay)
                {
                    dt_messageHisories = DataBaseManager.GetMessageForDay(UserBare, startTime, endTime, limitCount, offset,isDesc);
                }
                else
                {
                    dt_messageHisories = DataBaseManager.GetMessageForHistory(UserBare, startTime, endTime, limitCount, offset, isDesc);
                }

                if (dt_messageHisories == null || dt_messageHisories.Count == 0)
                {
                    return true;
                }

                foreach (DT_MessageHistoryRecord r in dt_messageHisories)
                {
                    RecordRow tmpRecord = new RecordRow();
                    tmpRecord.IsSend = r.IsSend;
                    tmpRecord.IsDirectory = r.IsDirectory;
                    tmpRecord.LocalPath = r.LocalPath;
                    tmpRecord.LocalTime = r.LocalTime;
                    tmpRecord.Msg = r.Msg;
                    tmpRecord.MsgType = r.MsgType;
                    tmpRecord.OfflineFile = r.OfflineFile;
                    tmpRecord.R = r.R;
                    tmpRecord.receivedTimestamp = ((long)(DateTime.Parse(r.ReceivedTimestamp) - new System.DateTime(1970, 1, 1, 0, 0, 0)).Ticks / (long)10000).ToString();
                    tmpRecord.ShareResult = r.ShareResult;
                    tmpRecord.Uid = r.GroupId;
                    tmpRecord.UserBare = r.UserBare;
                    tmpRecord.UUID = r.UUID;
                    tmpRecord.WithdrawMsg = r.WithdrawMsg;

                    allhis.record.Add(tmpRecord);
                }
            }
            return true;
        }

        /// <summary>
        /// Fetches pages of limitCount records, starting at offset, until enough records whose
        /// MessageType is not "9" have been collected or a page comes back empty. With limitCount
        /// zero or less, a single query is made with that limit instead.
        /// </summary>
        public bool GetLastFiveMsgHistoryRecord(out XMLHistory allhis,int limitCount, int offset = 0, string startTime = "", string endTime = "", bool isDesc = true)
        {
            int minValidConversationCount = 0;

            allhis = new Data.XMLHistory();
            if (limitCount > 0)
            {
                // The counter is checked only between pages and must pass 5, so the result can
                // hold more records than that. Example: limitCount 3 with no "9" records gives two
                // pages, which stop the loop at 6 records.
                while(minValidConversationCount <= 5)
                {
                    List<DT_MessageHistoryRecord> dt_messageHisories = DataBaseManager.GetMessageHistory(UserBare, startTime, endTime, limitCount, offset, isDesc);

                    if (dt_messageHisories == null || dt_messageHisories.Count == 0)
                    {
                        return true;
                    }

                    foreach (DT_MessageHistoryRecord r in dt_messageHisories)
                    {
                        RecordRow tmpRecord = new RecordRow();
                        tmpRecord.IsSend = r.IsSend;
                        tmpRecord.IsDirectory = r.IsDirectory;
                        tmpRecord.LocalPath = r.LocalPath;
                        tmpRecord.LocalTime = r.LocalTime;
                        tmpRecord.Msg = r.Msg;
                        tmpRecord.MsgType = r.MsgType;
                        tmpRecord.OfflineFile = r.OfflineFile;
                        tmpRecord.R = r.R;
                        tmpRecord.receivedTimestamp = ((long)(DateTime.Parse(r.ReceivedTimestamp) - new System.DateTime(1970, 1, 1, 0, 0, 0)).Ticks / (long)10000).ToString();
                        tmpRecord.ShareResult = r.ShareResult;
                        tmpRecord.Uid = r.GroupId;
                        tmpRecord.UserBare = r.UserBare;
                        tmpRecord.UUID = r.UUID;
                        tmpRecord.WithdrawMsg = r.WithdrawMsg;

                        if(r.MessageType != "9")
                        {
                            minValidConversationCount ++;
                        }

                        allhis.record.Add(tmpRecord);
                    }

                    // offset is a local copy, so advancing it only moves this loop to the next
                    // page.
                    offset += limitCount;
                }
                
            }
            else
            {
                List<DT_MessageHistoryRecord> dt_messageHisories = DataBaseManager.GetMessageHistory(UserBare, startTime, endTime, limitCount, offset, isDesc);

                if (dt_messageHisories == null || dt_messageHisories.Count == 0)
                {
                    return true;
                }

                foreach (DT_MessageHistoryRecord r in dt_messageHisories)
                {
                    RecordRow tmpRecord = new RecordRow();
                    tmpRecord.IsSend = r.IsSend;
                    tmpRecord.IsDirectory = r.IsDirectory;
                    tmpRecord.LocalPath = r.LocalPath;
                    tmpRecord.LocalTime = r.LocalTime;
                    tmpRecord.Msg = r.Msg;
                    tmpRecord.MsgType = r.MsgType;
                    tmpRecord.OfflineFile = r.OfflineFile;
                    tmpRecord.R = r.R;
                    tmpRecord.receivedTimestamp = ((long)(DateTime.Parse(r.ReceivedTimestamp) - new System.DateTime(1970, 1, 1, 0, 0, 0)).Ticks / (long)10000).ToString();
                    tmpRecord.ShareResult = r.ShareResult;
                    tmpRecord.Uid = r.GroupId;
                    tmpRecord.UserBare = r.UserBare;
                    tmpRecord.UUID = r.UUID;
                    tmpRecord.WithdrawMsg = r.WithdrawMsg;

                    if (r.WithdrawMsg != "excute")
                    {
                        minValidConversationCount++;
                    }

                    allhis.record.Add(tmpRecord);
                }
            }

            return true;
        }

        /// <summary>
        /// Single query filtered by selectType and keyText, with isContainEqual passed through to
        /// GetMoreMessageHistory. Returns true with an empty history when nothing comes back.
        /// </summary>
        public bool GetMoreMsgRecord(out XMLHistory allhis, string selectType, int limitCount, int offset = 0, string startTime = "",
            string endTime = "",bool isDesc = true, string keyText = "", bool isContainEqual = false)
        {
            allhis = new Data.XMLHistory();

            List<DT_MessageHistoryRecord> dt_messageHisories = DataBaseManager.GetMoreMessageHistory(UserBare, selectType, startTime, endTime, limitCount, offset, isDesc, keyText, isContainEqual);

            if (dt_messageHisories == null || dt_messageHisories.Count == 0)
            {
                return true;
            }

            foreach (DT_MessageHistoryRecord r in dt_messageHisories)
            {
                RecordRow tmpRecord = new RecordRow();
                tmpRecord.IsSend = r.IsSend;
                tmpRecord.IsDirectory = r.IsDirectory;
                tmpRecord.LocalPath = r.LocalPath;
                tmpRecord.LocalTime = r.LocalTime;
                tmpRecord.Msg = r.Msg;
                tmpRecord.MsgType = r.MsgType;
                tmpRecord.OfflineFile = r.OfflineFile;
                tmpRecord.R = r.R;
                tmpRecord.receivedTimestamp = ((long)(DateTime.Parse(r.ReceivedTimestamp) - new System.DateTime(1970, 1, 1, 0, 0, 0)).Ticks / (long)10000).ToString();
                tmpRecord.ShareResult = r.ShareResult;
                tmpRecord.Uid = r.GroupId;
                tmpRecord.UserBare = r.UserBare;
                tmpRecord.UUID = r.UUID;
                tmpRecord.WithdrawMsg = r.WithdrawMsg;

                allhis.record.Add(tmpRecord);
            }

            offset += limitCount;

            return true;
        }

        /// <summary>
        /// This method and the file and link methods below share one shape: a single paged query
        /// for the category and the usual record copy. A null or empty result gives an empty
        /// XMLHistory and true.
        /// </summary>
        public bool GetImgMsgHistoryRecord(out XMLHistory allhis, int limitCount, int offset = 0, string startTime = "", string endTime = "", bool isDesc = true)
        {
            allhis = new Data.XMLHistory();

            List<DT_MessageHistoryRecord> dt_messageHisories = DataBaseManager.GetImgMessage(UserBare, startTime, endTime, limitCount, offset, isDesc);

            if (dt_messageHisories == null || dt_messageHisories.Count == 0)
            {
                return true;
            }

            foreach (DT_MessageHistoryRecord r in dt_messageHisories)
            {
                RecordRow tmpRecord = new RecordRow();
                tmpRecord.IsSend = r.IsSend;
                tmpRecord.IsDirectory = r.IsDirectory;
                tmpRecord.LocalPath = r.LocalPath;
                tmpRecord.LocalTime = r.LocalTime;
                tmpRecord.Msg = r.Msg;
                tmpRecord.MsgType = r.MsgType;
                tmpRecord.OfflineFile = r.OfflineFile;
                tmpRecord.R = r.R;
                tmpRecord.receivedTimestamp = ((long)(DateTime.Parse(r.ReceivedTimestamp) - new System.DateTime(1970, 1, 1, 0, 0, 0)).Ticks / (long)10000).ToString();
                tmpRecord.ShareResult = r.ShareResult;
                tmpRecord.Uid = r.GroupId;
                tmpRecord.UserBare = r.UserBare;
                tmpRecord.UUID = r.UUID;
                tmpRecord.WithdrawMsg = r.WithdrawMsg;

                allhis.record.Add(tmpRecord);
            }

            return true;
        }

        public bool GetFileMsgHistoryRecord(out XMLHistory allhis, int limitCount, int offset = 0, string startTime = "", string endTime = "", bool isDesc = true)
        {
            allhis = new Data.XMLHistory();

            List<DT_MessageHistoryRecord> dt_messageHisories = DataBaseManager.GetFileMessage(UserBare, startTime, endTime, limitCount, offset, isDesc);

            if (dt_messageHisories == null || dt_messageHisories.Count == 0)
            {
                return true;
            }
            foreach (DT_MessageHistoryRecord r in dt_messageHisories)
            {
                RecordRow tmpRecord = new RecordRow();
                tmpRecord.IsSend = r.IsSend;
                tmpRecord.IsDirectory = r.IsDirectory;
                tmpRecord.LocalPath = r.LocalPath;
                tmpRecord.LocalTime = r.LocalTime;
                tmpRecord.Msg = r.Msg;
                tmpRecord.MsgType = r.MsgType;
                tmpRecord.OfflineFile = r.OfflineFile;
                tmpRecord.R = r.R;
                tmpRecord.receivedTimestamp = ((long)(DateTime.Parse(r.ReceivedTimestamp) - new System.DateTime(1970, 1, 1, 0, 0, 0)).Ticks / (long)10000).ToString();
                tmpRecord.ShareResult = r.ShareResult;
                tmpRecord.Uid = r.GroupId;
                tmpRecord.UserBare = r.UserBare;
                tmpRecord.UUID = r.UUID;
                tmpRecord.WithdrawMsg = r.WithdrawMsg;

                allhis.record.Add(tmpRecord);
            }
            return true;
        }

        public bool GetLinkMsgHistoryRecord(out XMLHistory allhis, int limitCount, int offset = 0, string startTime = "", string endTime = "", bool isDesc = true)
        {
            allhis = new Data.XMLHistory();

            List<DT_MessageHistoryRecord> dt_messageHisories = DataBaseManager.GetLinkMessage(UserBare, startTime, endTime, limitCount, offset, isDesc);

            if (dt_messageHisories == null || dt_messageHisories.Count == 0)
            {
                return true;
            }
            foreach (DT_MessageHistoryRecord r in dt_messageHisories)
            {
                RecordRow tmpRecord = new RecordRow();
                tmpRecord.IsSend = r.IsSend;
                tmpRecord.IsDirectory = r.IsDirectory;
                tmpRecord.LocalPath = r.LocalPath;
                tmpRecord.LocalTime = r.LocalTime;
                tmpRecord.Msg = r.Msg;
                tmpRecord.MsgType = r.MsgType;
                tmpRecord.OfflineFile = r.OfflineFile;
                tmpRecord.R = r.R;
                tmpRecord.receivedTimestamp = ((long)(DateTime.Parse(r.ReceivedTimestamp) - new System.DateTime(1970, 1, 1, 0, 0, 0)).Ticks / (long)10000).ToString();
                tmpRecord.ShareResult = r.ShareResult;
                tmpRecord.Uid = r.GroupId;
                tmpRecord.UserBare = r.UserBare;
                tmpRecord.UUID = r.UUID;
                tmpRecord.WithdrawMsg = r.WithdrawMsg;

                allhis.record.Add(tmpRecord);
            }
            return true;
        }

        /// <summary>
        /// Removes each record element whose UUID child matches, from every *.xml file in
        /// MessageDir. Each file is saved again even when nothing matched. Returns true when at
        /// least one file was found and all were processed, and false when there were none or an
        /// exception was caught.
        /// </summary>
        public bool DeleteHistory(string UUID)
        {
            // 当是"未读消息"messageHistory时， 不删除历史记录的xml
            if (this is UnReadChartMessageHistory) return true;

            
            try
            {
                DirectoryInfo directory = new DirectoryInfo(this.MessageDir);
                FileInfo[] hisfiles = directory.GetFiles("*.xml");// 获取目标文件夹下所有的文件

                if (hisfiles != null) // 如果有文件
                {
                    foreach (FileInfo hisfile in hisfiles) // 遍历文件
                    {
                        XDocument doc = XDocument.Load(hisfile.FullName);  // 加载这个xml

                        // 渠道书所有的UUID节点值相等的节点UUID,然后取得该节点的父节点(select r:UUID == UUID ).Parent , 删除该父节点  .Remove();
                        doc.Descendants("UUID").Where(element => element.Value == UUID).Select(element => element.Parent).Remove();
                        doc.Save(hisfile.FullName);// 保存这个xml文件
                    }
                    return hisfiles.Length > 0;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// 删除所有记录
        /// </summary>
        public void DeleteAllHistoryRecord()
        {
            // Deletes only the database rows for UserBare; the XML files in MessageDir stay.
            DataBaseManager.DeleteMessageHistory(UserBare);
        }

        /// <summary>
        /// 清理记录
        /// </summary>
        public void CleanUp()
        {
            // Removes duplicate UUIDs across all XML files in MessageDir. There is no exception
            // handling here, so a missing folder throws from GetFiles.
            DirectoryInfo directory = new DirectoryInfo(this.MessageDir);// 获取目标文件夹
            FileInfo[] hisfiles = directory.GetFiles("*.xml");// 获取目标文件夹下所有的文件

            if (hisfiles != null) // 如果有文件
            {
                // The list is shared across files, so a UUID already seen in a file processed
                // earlier removes its copies in later files. Which file keeps the copy depends on
                // the order GetFiles returns.
                List<string> uuidList = new List<string>();

                foreach (FileInfo hisfile in hisfiles) // 遍历文件
                {
                    XMLHistory xh = null;
                    XmlSerializerHelper<XMLHistory>.DeSerialize(hisfile.FullName,out xh);

                    if (xh != null)  // 如果xml内容不为空
                    {
                        if (xh.record != null && xh.record.Count > 0) // 如果这个xml有RecordRow
                        {
                            bool isExistDelete = false;

                            // 清除RecordRow节点的    UUID值相等的节点
                            for (int i = xh.record.Count - 1; i >= 0; i--)
                            {
                                // Walking backwards means RemoveAt never shifts an index still to
                                // be visited, and within one file the last copy survives. Example:
                                // [A, B, A] keeps A at index 2 and B at index 1, then drops A at
                                // index 0, leaving [B, A].
                                string uuid = xh.record[i].UUID;

                                if (uuidList.Contains(uuid))
                                {
                                    xh.record.RemoveAt(i);
                                    isExistDelete = true;
                                }
                                else
                                {
                                    uuidList.Add(uuid);
                                }
                            }

                            // 如果有重复的 那么重新写入xml文件
                            if (isExistDelete)
                            {
                                XmlSerializerHelper<XMLHistory>.Serialize(hisfile.FullName, xh);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the file that new records go to. The most recently created *.xml file is reused
        /// while it holds fewer than 100 records. Otherwise a new file named with the local time in
        /// milliseconds since 1970 is written with an empty XMLHistory. Example: a newest file with
        /// 100 records leads to a new &lt;MessageDir&gt;\&lt;ms&gt;.xml. MessageDir must exist,
        /// since GetFiles throws otherwise.
        /// </summary>
        protected virtual void SetCurMessageHistoryRecordFile()
        {
            DirectoryInfo directory = new DirectoryInfo(this.MessageDir);
            FileInfo[] hisFiles = directory.GetFiles("*.xml");
            if (hisFiles != null && hisFiles.Length != 0)
            {
                string hisFile = (from item in hisFiles
                                  orderby item.CreationTime descending
                                  select item).ElementAt(0).FullName;
                XMLHistory hisObj = null;
                XmlSerializerHelper<XMLHistory>.DeSerialize(hisFile, out hisObj);
                if (hisObj != null && hisObj.record.Count < 100)
                {
                    this.MessgeFile = hisFile;
                    return;
                }
            }
            this.MessgeFile = this.MessageDir + "\\" + (DateTime.Now - new System.DateTime(1970, 1, 1)).Ticks / 10000L + ".xml";
            XmlSerializerHelper<XMLHistory>.Serialize(this.MessgeFile, new XMLHistory());
        }

        /// <summary>
        /// Empty in the base class; a subclass may override it.
        /// </summary>
        protected virtual void AddUnReadMessageHistoryRecord(bool bOutput, string strMsg, int iMsgType, string strSub = null)
        {

        }

        /// <summary>
        /// 用XMLHistory类序列化出 xml 文件 覆盖保存
        /// </summary>
        /// <param name="his"></param>
        public void Save(XMLHistory his)
        {
            // Overwrites MessgeFile with the whole history, so his must hold every record meant
            // for that file. A null history, or one with no records, writes nothing and leaves the
            // file as it was. MessgeFile must be set first, for example by
            // SetCurMessageHistoryRecordFile.
            if (his != null)   
            {
                if (his.record != null && his.record.Count != 0) 
                {
                    XmlSerializerHelper<XMLHistory>.Serialize(this.MessgeFile, his);
                }
            }
        }

        public void MoveMessageHistoryRecordToOld()
        {

            // Moves the whole folder to the old path chosen in the constructor; nothing happens
            // when MessageDir does not exist.
            if (Directory.Exists(MessageDir))
            {
                //执行移动
                DirectoryMoveHelper.MoveDirectory(MessageDir, oldMessageDir);
            }

        }

    }
}
