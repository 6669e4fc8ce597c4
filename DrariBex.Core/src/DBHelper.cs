/*
 * Static query wrappers that fetch message history rows for one user or group through
 * DataBaseManager and turn them into GardaViaMessageItemViewModel collections with
 * RecordConvertHelper. Each method passes its time range, page size, offset and sort order to a
 * matching DataBaseManager query. A null or empty row list gives an empty result; otherwise the
 * rows are converted using the isGroup flag. GetLastFiveMsgHistoryRecord is the exception: it
 * pages repeatedly until it has gathered enough counted messages.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;
using DrariBex.Core.GardaVia;

namespace DrariBex.Core
{
    public class DBHelper
    {
        /// <summary>
        /// 按天获取历史记录或者获取全部记录
        /// </summary>
        public static bool GetHistoryRecord(string userBare, bool isGroup, out ObservableCollection<GardaViaMessageItemViewModel> allhis, bool isSearchByDay, int limitCount, int offset = 0,
                                                           string startTime = "", string endTime = "", bool isDesc = true)
        {
            
            // allhis is set before any branch, so the out parameter holds an empty collection when
            // limitCount is zero or below or when no rows come back. Every path returns true, so
            // an empty result shows only in allhis.
            allhis = new ObservableCollection<GardaViaMessageItemViewModel>();
            if (limitCount > 0)
            {
                List<DT_MessageHistoryRecord> ohlist = new List<DT_MessageHistoryRecord>();
                // isSearchByDay picks the day query or the full history query; both get the same
                // range, page and order arguments.
                if (isSearchByDay)
                {
                    ohlist = DataBaseManager.GetMessageForDay(userBare, startTime, endTime, limitCount, offset, isDesc);
                }
                else
                {
                    ohlist = DataBaseManager.GetMessageForHistory(userBare, startTime, endTime, limitCount, offset, isDesc);
                }

                if (ohlist == null || ohlist.Count == 0)
                {
                    return true;
                }
                allhis = RecordConvertHelper.DTRecordToSycmi(ohlist, isGroup);
            }
            return true;
        }

        public static ObservableCollection<GardaViaMessageItemViewModel> GetLastFiveMsgHistoryRecord(string userBare, bool isGroup, int limitCount, int offset = 0,
                                                           string startTime = "", string endTime = "", bool isDesc = true)
        {
            int count = 0;//获取5条记录之外的数据
            ObservableCollection<GardaViaMessageItemViewModel> result = new ObservableCollection<GardaViaMessageItemViewModel>();
            if (limitCount > 0)
            {
                // Pages through history in steps of limitCount until more than five counted
                // messages are collected, or until a page comes back null or empty. The check runs
                // only after a whole page, so the result can hold more. For example, with
                // limitCount 4 and every row counted, the first page gives count 4, the second
                // gives 8, and the loop ends with 8 items.
                while (count <= 5)
                {
                    List<DT_MessageHistoryRecord> ohlist = DataBaseManager.GetMessageHistory(userBare, startTime, endTime, limitCount, offset, isDesc);

                    if (ohlist == null || ohlist.Count == 0)
                    {
                        return result;
                    }
                    foreach (var dtRecord in ohlist)
                    {
                        GardaViaMessageItemViewModel sycmi = RecordConvertHelper.DTRecordToSycmi(dtRecord, isGroup);
                        // Rows that convert to null are neither added nor counted.
                        if (sycmi != null)
                        {
                            //标记位指示是否收到了其他消息
                            if (dtRecord.MessageType != "9" && dtRecord.MessageType != "103")
                            {
                                // Only messages whose MessageType is neither "9" nor "103" raise
                                // count; those two types are still added to the result below.
                                count += 1;
                            }
                            result.Add(sycmi);
                        }
                    }
                    // offset moves forward one page so the next query starts after the rows just
                    // read.
                    offset += limitCount;
                }
            }
            else
            {
                // A non-positive limitCount is passed through in a single fetch with no paging; in
                // the loop above it would leave offset unchanged between passes.
                List<DT_MessageHistoryRecord> ohlist = DataBaseManager.GetMessageHistory(userBare, startTime, endTime, limitCount, offset, isDesc);

                if (ohlist == null || ohlist.Count == 0)
                {
                    return result;
                }
                foreach (var dtRecord in ohlist)
                {
                    GardaViaMessageItemViewModel sycmi = RecordConvertHelper.DTRecordToSycmi(dtRecord, isGroup);
                    if (sycmi != null)
                    {
                        //标记位指示是否收到了其他消息
                        if (dtRecord.MessageType != "9" && dtRecord.MessageType != "103")
                        {
                            count += 1;
                        }
                        result.Add(sycmi);
                    }
                }
            }
            return result;
        }

        public static ObservableCollection<GardaViaMessageItemViewModel> GetMsgHistoryRecordByType(string userBare, bool isGroup, string selectType, int limitCount, int offset = 0,
                                                           string startTime = "", string endTime = "", bool isDesc = true)
        {
            ObservableCollection<GardaViaMessageItemViewModel> sycmis = new ObservableCollection<GardaViaMessageItemViewModel>();
            List<DT_MessageHistoryRecord> ohlist = null;

            // selectType is compared exactly and case-sensitively against "file", "image" and
            // "link"; any other value leaves ohlist null and returns an empty collection.
            if (selectType == "file")
            {
                ohlist = DataBaseManager.GetFileMessage(userBare, startTime, endTime, limitCount, offset, isDesc);
            }
            else if (selectType == "image")
            {
                ohlist = DataBaseManager.GetImgMessage(userBare, startTime, endTime, limitCount, offset, isDesc);
            }
            else if (selectType == "link")
            {
                ohlist = DataBaseManager.GetLinkMessage(userBare, startTime, endTime, limitCount, offset, isDesc);
            }

            if (ohlist == null || ohlist.Count == 0)
            {
                return sycmis;
            }
            sycmis = RecordConvertHelper.DTRecordToSycmi(ohlist, isGroup);

            return sycmis;
        }

        public static ObservableCollection<GardaViaMessageItemViewModel> GetMoreMsgRecord(string userBare, bool isGroup, string selectType, int limitCount, int offset = 0,
                                                           string startTime = "", string endTime = "", bool isDesc = true, string keyText = "", bool isContainEqual = false, List<string>idList = null)
        {
            ObservableCollection<GardaViaMessageItemViewModel> sycmis = new ObservableCollection<GardaViaMessageItemViewModel>();
            List<DT_MessageHistoryRecord> ohlist = null;
            // Every filter, including keyText, isContainEqual and the optional idList, goes to one
            // DataBaseManager query; this method adds only the empty-result check and the
            // conversion.
            ohlist = DataBaseManager.GetMoreMessageHistory(userBare, selectType,startTime, endTime, limitCount, offset, isDesc,keyText,isContainEqual,idList);
            if (ohlist == null || ohlist.Count == 0)
            {
                return sycmis;
            }

            sycmis = RecordConvertHelper.DTRecordToSycmi(ohlist, isGroup);
            return sycmis;
        }
    }
}
