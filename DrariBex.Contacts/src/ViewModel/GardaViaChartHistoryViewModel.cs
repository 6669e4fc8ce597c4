/*
 * Loads the stored chat history of one conversation, which is either a person or a group. It
 * groups the records into day buckets shown newest day first and lets the view search, export and
 * delete them. InitData must run first: it creates His, fills MsgDateLst and takes the
 * msgDatelstbak snapshot that ReSetList, Search and DeleteAll rely on. Search rebuilds MsgDateLst
 * from that snapshot, so filtering never loses records. Export walks whatever MsgDateLst currently
 * holds, so a filtered view exports only the matches. Message bodies are JSON records, and a
 * trailing marker section is stripped before parsing.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Windows.Input;
using DrariBex.Common.Helper;
using DrariBex.Common.TipWindow;
using DrariBex.Core;
using DrariBex.Core.Node;
using DrariBex.Core.GardaVia;
using DrariBex.Core.FensaVio.Config;
using DrariBex.History;

namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 思业草聊天历史记录ViewModel
    /// </summary>
    public class GardaViaChartHistoryViewModel : ViewModelBase
    {
        #region field
        /// <summary>
        /// 消息历史
        /// </summary>
        private ObservableCollection<SystemMessageDate> msgDateLst = new ObservableCollection<SystemMessageDate>();

        /// <summary>
        /// 状态
        /// </summary>
        private bool isBusy;

        /// <summary>
        /// 导出命令
        /// </summary>
        private ICommand exportCommand;

        /// <summary>
        /// 全部删除命令
        /// </summary>
        private ICommand deleteAllCommand;

        /// <summary>
        /// 搜索关键词
        /// </summary>
        private string strSearchText;

        /// <summary>
        /// 搜索命令
        /// </summary>
        private ICommand searchCommand;

        /// <summary>
        /// Unfiltered snapshot of the day groups, taken at the end of InitData. ReSetList and
        /// Search rebuild the shown list from it, and DeleteAll clears it. It is a separate list
        /// that holds the same SystemMessageDate objects as the initial view.
        /// </summary>
        private List<SystemMessageDate> msgDatelstbak;

        /// <summary>
        /// Group members that Export searches for the sender whose bare jid matches a received
        /// row's UserBare. Only the group constructor sets it, and only when it is given a non-null
        /// list.
        /// </summary>
        private List<NodeBase> groupmembers = null;

        #region 11-22 兼容 TTalk 和 IM
        /// <summary>
        /// True only when the group constructor received a non-null member list. Export then labels
        /// each received message with its sender instead of with OtherUserOrGroupName.
        /// </summary>
        private bool isGroup = false;
        /// <summary>
        /// Window passed as owner to the export-success and delete-confirmation TipAlert dialogs.
        /// </summary>
        private System.Windows.Window Owner;
        #endregion
        #endregion

        #region property
        /// <summary>
        /// 是否忙碌
        /// </summary>
        public bool IsBusy
        {
            get { return this.isBusy; }
            set
            {
                this.isBusy = value;
                this.RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// 导出命令
        /// </summary>
        public ICommand ExportCommand
        {
            get
            {
                // Returns the field when it is set, otherwise a new RelayCommand whose CanExecute
                // is CanDelete, so export is offered only while MsgDateLst has at least one day
                // group.
                return this.exportCommand ??
                    new RelayCommand(this.Export, this.CanDelete);
            }
        }

        /// <summary>
        /// 删除所有命令
        /// </summary>
        public ICommand DeleteAllCommand
        {
            get
            {
                // Uses the same CanDelete predicate as ExportCommand, so it is enabled under the
                // same non-empty condition; executing it calls Delete.
                return this.deleteAllCommand ??
                    new RelayCommand(this.Delete, this.CanDelete);
            }
        }

        /// <summary>
        /// 搜索文本
        /// </summary>
        public string SearchText
        {
            get { return this.strSearchText; }
            set
            {
                this.strSearchText = value;
                this.RaisePropertyChanged("SearchText");
            }
        }

        /// <summary>
        /// 搜索命令
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                // Has no CanExecute predicate, so searching is always allowed; an empty SearchText
                // just restores the full list.
                return this.searchCommand ??
                    new RelayCommand(this.Search);
            }
        }

        /// <summary>
        /// 消息历史集合
        /// </summary>
        public ObservableCollection<SystemMessageDate> MsgDateLst
        {
            get { return this.msgDateLst; }
            set
            {
                // InitData and Search replace the whole collection instead of editing it, so this
                // notification is what makes the view switch to the new list.
                this.msgDateLst = value;
                this.RaisePropertyChanged("MsgDateLst");
            }
        }

        /// <summary>
        /// 聊天记录
        /// </summary>
        public ChartMessageHistory His { get; private set; }
        /// <summary>
        /// Name of the other user or the group. Export uses it as the default file name and as the
        /// sender label for received one-to-one messages.
        /// </summary>
        private string otherUserOrGroupName = null;

        public string OtherUserOrGroupName
        {
            get { return otherUserOrGroupName; }
            set { otherUserOrGroupName = value; }
        }

        /// <summary>
        /// Bare jid of the other user or the group, passed to ChartMessageHistory in InitData to
        /// choose which history is loaded.
        /// </summary>
        private string strUserBare = null;

        #endregion

        #region constructor
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="strGroupBare">群jid</param>
        /// <param name="strGroupName">群名</param>
        public GardaViaChartHistoryViewModel(string strGroupBare, string strGroupName, System.Windows.Window owner, List<NodeBase> groupMembers)
        {

            // With a null groupMembers, isGroup stays false. The group is then exported like a
            // one-to-one chat, and every received message is labelled with strGroupName.
            this.Owner = owner;
            this.OtherUserOrGroupName = strGroupName;
            this.strUserBare = strGroupBare;
            if (groupMembers != null)
            {
                groupmembers = groupMembers;
                isGroup = true;
            }
        }

        /// <summary>
        /// One-to-one constructor: isGroup stays false and groupmembers stays null.
        /// </summary>
        public GardaViaChartHistoryViewModel(string strUserBare, string strOtherUserText, System.Windows.Window owner)
        {
            this.Owner = owner;

            this.OtherUserOrGroupName = strOtherUserText;
            this.strUserBare = strUserBare;

        }
        #endregion

        #region 成员方法
        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData()
        {
            // His is created only here, so DeleteAll needs InitData to have run first.
            this.His = new ChartMessageHistory(strUserBare, true);
            DrariBex.History.Data.XMLHistory xmlHistory;
            this.His.GetMsgHistoryRecord(out xmlHistory);
            // Clearing the existing collection lets InitData be called again without duplicating
            // days.
            if (MsgDateLst != null)
            {
                MsgDateLst.Clear();
            }

            if (xmlHistory != null)
            {
                foreach (DrariBex.History.Data.RecordRow row in xmlHistory.record)
                {
                    DateTime _time;

                    // Rows with a blank receivedTimestamp are skipped; any other non-numeric value
                    // makes long.Parse throw.
                    if (!string.IsNullOrWhiteSpace(row.receivedTimestamp))
                    {
                        DateTime dTime = new DateTime(1970, 1, 1);
                        // The timestamp counts milliseconds from the base date, and one
                        // millisecond is 10000 ticks; .Date keeps only the day. For example
                        // "90000000" is 25 hours, which lands on the day after the base date with
                        // the time dropped. No time-zone conversion is applied.
                        _time = dTime.AddTicks(long.Parse(row.receivedTimestamp) * 10000).Date;

                        // A linear search finds an existing group for the same day, so records
                        // keep their stored order within each day.
                        var item = MsgDateLst.Where(msgitem => msgitem.Datetime.Date == _time.Date);
                        if (item != null && item.Count() != 0)
                        {
                            item.ElementAt(0).MsgLst.Add(new SystemMessageItem(row));
                        }
                        else
                        {
                            SystemMessageDate date = new SystemMessageDate();
                            date.Datetime = _time;
                            date.MsgLst.Add(new SystemMessageItem(row));
                            MsgDateLst.Add(date);
                        }
                    }
                }
            }

            // Days were created in record order. Sorting them newest first and assigning through
            // the property raises the MsgDateLst notification for the new collection.
            ObservableCollection<SystemMessageDate> reverseLst =
          new ObservableCollection<SystemMessageDate>(
              MsgDateLst.OrderByDescending(msgdateitem => msgdateitem.Datetime));
            this.MsgDateLst = reverseLst;

            // The snapshot is taken after sorting, so ReSetList restores, and Search starts from,
            // a newest-first list.
            msgDatelstbak = new List<SystemMessageDate>(MsgDateLst);
        }

        /// <summary>
        /// 导出聊天历史
        /// </summary>
        private void Export()
        {
            // After a search, MsgDateLst holds only the matching messages, and those are all that
            // get exported.
            if (this.MsgDateLst == null || this.MsgDateLst.Count == 0)
            {
                return;
            }

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Title = "导出到";
            dlg.Filter = "html|*.html|所有文件|*.*";
            dlg.FileName = this.otherUserOrGroupName + ".html";
            bool? result = dlg.ShowDialog();

            if (result == true)
            {
                string toFilesContent = null;

                string bodys = null;
                foreach (SystemMessageDate date in this.MsgDateLst)
                {
                    foreach (SystemMessageItem item in date.MsgLst)
                    {
                        DateTime dtTime = item.Datetime;
                        // Fields are not zero-padded: 9 hours, 5 minutes, 3 seconds and 7 ms print
                        // as 9:5:3.7.
                        string time = String.Format("{0}/{1}/{2} {3}:{4}:{5}.{6}", dtTime.Year, dtTime.Month, dtTime.Day, dtTime.Hour, dtTime.Minute, dtTime.Second, dtTime.Millisecond);

                        // Each message starts with a header line. Received messages get a blue
                        // label and sent ones a green label with the logged-in user's name, both
                        // followed by the time.
                        if (item.Row.IsSend == false)
                        {
                            //群聊
                            if (this.isGroup)
                            {
                                if (groupmembers != null)
                                {
                                    NodeBase node = null;
                                    // Looks for the member whose Id, turned into a jid, has the
                                    // row sender's bare jid. The first match supplies the label;
                                    // no match gives the unknown-user label.
                                    var queryitem = groupmembers.Where(useritem => XFMainConfig.GetJid(useritem.Id).Bare == item.Row.UserBare);
                                    if (queryitem != null)
                                    {
                                        node = queryitem.FirstOrDefault();
                                    }

                                    if (node != null)
                                    {
                                        // The label is the member's Id, HTML-encoded, not a
                                        // display name.
                                        bodys += string.Format("<font face='微软雅黑' size='2' color='#0000FF'>{0} {1}</font><BR />", WebUtility.HtmlEncode(node.Id), time);
                                    }
                                    else
                                    {
                                        bodys += string.Format("<font face='微软雅黑' size='2' color='#0000FF'>{0} {1}</font><BR />", "未知用户", time);
                                    }
                                }
                                else
                                {
                                    bodys += string.Format("<font face='微软雅黑' size='2' color='#0000FF'>{0} {1}</font><BR />", "未知用户", time);
                                }

                            }
                            else
                            {
                                bodys += string.Format("<font face='微软雅黑' size='2' color='#0000FF'>{0} {1}</font><BR />", WebUtility.HtmlEncode(otherUserOrGroupName), time);
                            }
                        }
                        else
                        {
                            bodys += string.Format("<font face='微软雅黑' size='2' color='#54BB82'>{0} {1}</font><BR />", WebUtility.HtmlEncode(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName), time);
                        }

                        string msgstr = null;

                        // Only when all three markers appear is the body cut just after the '}' of
                        // the last "}[$#", keeping the JSON object and dropping the tail. For
                        // example, "{...}[$#x[#$#]y#$]true" becomes "{...}". IsContainsSearchText
                        // applies the same trim.
                        if (item.MsgBody != null && item.MsgBody.Contains("}[$#") && item.MsgBody.Contains("[#$#]") && item.MsgBody.Contains("#$]true"))
                        {
                            int removenum = item.MsgBody.LastIndexOf("}[$#") + 1;
                            msgstr = item.MsgBody.Substring(0, removenum);
                        }
                        else
                        {
                            msgstr = item.MsgBody;
                        }




                        // A body that does not parse into a record contributes only its header
                        // line.
                        GardaViaMsgRecord msg = JsonHelper.FromJson<GardaViaMsgRecord>(msgstr);

                        if (msg != null)
                        {
                            // t selects the layout: 0 is text, 1 an image, 2 voice with length and
                            // link, and 3 a file with size and link. Any other value adds nothing
                            // after the header.
                            if (msg.t == 0)
                            {
                                string body = string.Format("<font >{0}</font>", WebUtility.HtmlEncode(msg.msg));
                                // Encoding runs before ConvertGardaViaFaceToHtml, so whatever that
                                // helper inserts is not escaped.
                                bodys += HtmlToStringHelper.ConvertGardaViaFaceToHtml(body + "<BR />");
                            }
                            else if (msg.t == 1)
                            {
                                string body = string.Format("<img src=\"{0}\"></img><BR />", WebUtility.HtmlEncode(msg.source));
                                bodys += body;
                            }
                            else if (msg.t == 2)
                            {
                                string body = string.Format("<font>语音:{0}</font><BR /><font>长度:{1}秒</font><BR /><A href=\"{2}\">下载</A><BR />", WebUtility.HtmlEncode(msg.name), WebUtility.HtmlEncode(Convert.ToString(msg.length)), WebUtility.HtmlEncode(msg.source));
                                bodys += body;
                            }
                            else if (msg.t == 3)
                            {
                                double size = 0;
                                // An unparsable size drops the whole file entry and leaves only
                                // its header line.
                                if (double.TryParse(msg.size, out size))
                                {
                                    // Converts bytes to KB rounded to one decimal, with a floor of
                                    // 1: 512 gives 0.5 and then 1, 1536 gives 1.5, and 2048 gives
                                    // 2.
                                    size = Math.Round((double)(size / 1024), 1);
                                    if (size < 1)
                                    {
                                        size = 1;
                                    }

                                    string body = string.Format("<font>文件名:{0}</font><BR /><font>大小:{1}KB</font><BR /><A href=\"{2}\">下载</A><BR />", WebUtility.HtmlEncode(msg.name), size.ToString(), WebUtility.HtmlEncode(msg.source));
                                    bodys += body;
                                }
                            }
                        }
                    }
                }

                // If no item produced output, bodys is still null and string.Format inserts an
                // empty body.
                toFilesContent = string.Format("<html><title>聊天记录</title><body>{0}</body></html>", bodys);

                // FileMode.Create overwrites any existing file at the chosen path.
                using (System.IO.FileStream fs = System.IO.File.Open(dlg.FileName, System.IO.FileMode.Create))
                {
                    byte[] b = System.Text.Encoding.GetEncoding("gb2312").GetBytes(toFilesContent);
                    fs.Write(b, 0, b.Length);
                    fs.Close();
                }

                #region 弹出导出成功提示
                TipAlert alert = new TipAlert(MessageBoxState.Success, "导出成功!", Owner);
                alert.ShowDialog();
                #endregion
            }
        }

        /// <summary>
        /// 提示框中请我聊天记录按钮点击
        /// </summary>
        public void Delete()
        {

        }

        /// <summary>
        /// 删除点击
        /// </summary>
        /// <returns>执行成功与否</returns>
        public bool DeleteAll()
        {
            // Asks for confirmation first; only a true DialogResult clears anything.
            TipAlert alert = new TipAlert(MessageBoxState.Delete, "确定要删除所有历史记录吗?", Owner);
            alert.ShowDialog();
            if (alert.DialogResult == true)
            {
                // Clears the shown list, then the snapshot, then the stored history through His,
                // so a later reset or Search also finds nothing. Returns true only when the user
                // confirmed.
                this.MsgDateLst.Clear();
                if (this.msgDatelstbak != null)
                {
                    msgDatelstbak.Clear();
                }
                this.His.DeleteAllHistoryRecord();

                return true;
            }

            return false;
        }

        /// <summary>
        /// 能否删除或导出
        /// </summary>
        /// <returns>能与否的布尔值</returns>
        private bool CanDelete()
        {
            // CanExecute for both the export and delete-all commands: true only when MsgDateLst is
            // non-null and holds at least one day group.
            if (this.MsgDateLst != null && this.MsgDateLst.Count != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 重置
        /// </summary>
        private void ReSetList()
        {
            // Puts the unfiltered day groups back into the current collection. msgDatelstbak must
            // already exist, so InitData has to run first.
            MsgDateLst.Clear();

            foreach (SystemMessageDate date in msgDatelstbak)
            {
                MsgDateLst.Add(date);
            }
        }

        public void Search()
        {
            // Resetting first means an empty or whitespace SearchText leaves the full history
            // shown.
            ReSetList();
            if (string.IsNullOrWhiteSpace(this.strSearchText))
            {
                return;
            }

            // Filtering works on a fresh copy of the snapshot, so clearing it when nothing matches
            // never empties msgDatelstbak.
            MsgDateLst = new ObservableCollection<SystemMessageDate>(msgDatelstbak);
            // Flattens every day into its messages in snapshot order and keeps those whose text
            // record contains the search text.
            var items = this.msgDateLst.SelectMany(date => date.MsgLst, (date, msg) => new { date = date, msg = msg }).Where(e => IsContainsSearchText(e.msg.MsgBody)).Select(e => e.msg);

            if (items != null && items.Count() != 0)
            {
                ObservableCollection<SystemMessageDate> searchResult = new ObservableCollection<SystemMessageDate>();

                foreach (SystemMessageItem item in items)
                {
                    // Regroups the matches by calendar day in first-seen order, which keeps days
                    // newest first. The result groups are new objects holding the same message
                    // items.
                    var msgItem = searchResult.Where(itm => itm.Datetime.Date == item.Datetime.Date);
                    if (msgItem != null && msgItem.Count() != 0)
                    {
                        msgItem.ElementAt(0).MsgLst.Add(item);
                    }
                    else
                    {
                        SystemMessageDate date = new SystemMessageDate();
                        date.Datetime = item.Datetime.Date;
                        date.MsgLst.Add(item);
                        searchResult.Add(date);
                    }
                }

                this.MsgDateLst = searchResult;

                return;
            }

            // No match leaves an empty list shown.
            this.MsgDateLst.Clear();
        }

        /// <summary>
        /// Splits text at emoticon codes of the form "[em:...]", dropping each code and keeping the
        /// text around it; "a[em:1]b" gives "a" and "b". A "[em:" with no later ']' ends the loop
        /// and stays in the last piece. Pieces are tested separately, so searching "ab" does not
        /// match that example.
        /// </summary>
        private List<string> GetFontBodys(string bodyStr)
        {
            List<string> bodys = new List<string>();

            while (bodyStr.Contains("[em:") && bodyStr.Remove(0, bodyStr.IndexOf("[em:")).Contains("]"))
            {
                int first = bodyStr.IndexOf("[em:");
                int senond = bodyStr.IndexOf("]", bodyStr.IndexOf("[em:"));

                var text = bodyStr.Remove(first);
                bodys.Add(text);

                bodyStr = bodyStr.Remove(0, senond + 1);
            }

            bodys.Add(bodyStr);

            return bodys;
        }

        /// <summary>
        /// 搜索关键词是否包含
        /// </summary>
        /// <param name="bodyStr">消息体</param>
        /// <returns>包含性</returns>
        private bool IsContainsSearchText(string bodyStr)
        {
            if (bodyStr != null && bodyStr.Contains("}[$#") && bodyStr.Contains("[#$#]") && bodyStr.Contains("#$]true"))
            {
                bodyStr = bodyStr.Substring(0, bodyStr.LastIndexOf("}[$#") + 1);
            }

            GardaViaMsgRecord msg = JsonHelper.FromJson<GardaViaMsgRecord>(bodyStr);

            // Only plain-text records (t 0) are searched, so images, voice and files never match.
            // Contains is an ordinal, case-sensitive substring test.
            if (msg != null && msg.t == 0 && msg.msg != null)
            {
                foreach (string str in GetFontBodys(msg.msg))
                {
                    if (str.Contains(this.strSearchText))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
    }
}
