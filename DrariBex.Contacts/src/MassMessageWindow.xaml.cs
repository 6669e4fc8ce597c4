/*
 * Sends one composed rich-text message to every user under the TreeNode set as DataContext,
 * leaving out the signed-in user. btnSend_Click gathers recipients and message records and rejects
 * empty ones, then SendMessage disables the window and runs SendMessageSync on a new thread. That
 * thread sends through one GardaViaSendQueue per recipient and passes the outcome to StopSend via
 * Dispatcher.Invoke; StopSend re-enables the window and reports. Both close controls log a cancel
 * event when BigDataLogger asks for it, and pasting a file into the editor only brings up an error
 * alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using DrariBex.Common;
using DrariBex.Core.Node;
using LoggerHelper;
using DrariBex.Core.GardaVia;
using System.Collections.Concurrent;
using System.Threading;
using DrariBex.Core.ViewModel;
using DrariBex.Common.TipWindow;
using DrariBex.Core.FensaVio.Config;


namespace DrariBex.Contacts
{
    /// <summary>
    /// MassMessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MassMessageWindow : Window
    {
        public MassMessageWindow()
        {
            InitializeComponent();
        }

        private void btnCloce_Click(object sender, RoutedEventArgs e)
        {
            // The event is logged only when the logger's check says it is wanted.
            if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.CancelMassSendMessage))
            {
                BigDataLogger.LoggerInstance.DoLog(EventIds.CancelMassSendMessage, ModuleIds.ContactModule, "", "", "", "", "");
            }

            this.Close();
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            TreeNode treenode = this.DataContext as TreeNode;
            if (treenode != null)
            {
                Dictionary<string, NodeBase> allSubUsers = new Dictionary<string, NodeBase>();

                // The same dictionary is passed for both ref arguments. Its keys are compared with
                // the signed-in user's imUserId just below.
                treenode.GetUserCount(treenode.Children, ref allSubUsers, ref allSubUsers);

                string selfUuid = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.imUserId;
                // Removes the signed-in user, so they are not among the recipients.
                if (allSubUsers.ContainsKey(selfUuid))
                {
                    allSubUsers.Remove(selfUuid);
                }

                if (allSubUsers.Count == 0)
                {
                    TipAlert win = new TipAlert(MessageBoxState.MB_WARNING, "该部门中没有成员", this);
                    win.ShowDialog();
                    return;
                }

                // Converts the editor's blocks into send records; an empty result means there is
                // nothing to send.
                List<GardaViaMsgRecord> recordList = DrariBexRichTextBox.GetSendBlockCount(DrariBexRichTextBox.GetDocumentData(radRichTextBox2.Document.Blocks), false);

                if (recordList.Count == 0)
                {
                    TipAlert win = new TipAlert(MessageBoxState.MB_WARNING, "发送内容不能为空", this);
                    win.ShowDialog();
                    return;
                }

                // SendMessage returns at once after starting the worker thread, so the logging
                // below runs while sending is still under way.
                SendMessage(recordList, allSubUsers);

                List<string> userList = new List<string>();
                foreach (string key in allSubUsers.Keys)
                {
                    userList.Add(key);
                }

                if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.MassSendMessage))
                {
                    string userIdsStr = BigDataLogger.LoggerInstance.GetIdsData(userList);
                    BigDataLogger.LoggerInstance.DoLog(EventIds.MassSendMessage, ModuleIds.ContactModule, userIdsStr, treenode.Id,
                        ObjectTypes.DepartmentId, "", "");
                }
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        private void SendMessage(List<GardaViaMsgRecord> recordList, Dictionary<string, NodeBase> allSubUsers)
        {
            // The busy indicator and disabled hit testing block another send until StopSend undoes
            // them.
            rbiSend.IsBusy = true;
            this.IsHitTestVisible = false;

            // ParameterizedThreadStart takes one object, so both arguments are packed into an
            // array that SendMessageSync unpacks by position.
            Thread thread = new Thread(new ParameterizedThreadStart(SendMessageSync));
            thread.Start(new object[] { recordList, allSubUsers });
        }

        private delegate void StopSendDelegate(string errorMsg);
        /// <summary>
        /// Runs on the worker thread and takes one server-time timestamp shared by every send. Only
        /// the first recipient's result decides success: if it fails, nothing else is sent.
        /// Exceptions are logged and reported as a general failure, and finally always hands
        /// errorMsg back to the UI.
        /// </summary>
        private void SendMessageSync(object obj)
        {
            string errorMsg = "";
            try
            {
                object[] objList = obj as object[];
                if (
                     objList != null &&
                     objList.Length == 2)
                {
                    List<GardaViaMsgRecord> recordList = objList[0] as List<GardaViaMsgRecord>;

                    Dictionary<string, NodeBase> allSubUsers = objList[1] as Dictionary<string, NodeBase>;

                    DateTime now = DrariBex.Core.ServerTimer.Timer.CurrentTime;
                    // The fields are not zero-padded, so 5 minutes appears as 5, not 05.
                    string timeStr = string.Format("{0}/{1}/{2} {3}:{4}:{5}.{6}",
                         now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond);

                    if (recordList != null && allSubUsers != null)
                    {
                        // First() relies on btnSend_Click having returned when no recipients were
                        // left.
                        NodeBase nodeBase = allSubUsers.Values.First();
                        GardaViaSendQueue sendQueue = new GardaViaSendQueue(recordList,
                            XFMainConfig.GetJid(nodeBase.ImUserId).Bare, timeStr, null, nodeBase.GetChartView());

                        if (!sendQueue.SendListSync())
                        {
                            errorMsg = "消息发送失败";
                            return;
                        }

                        // Drops the first recipient, who was already sent to, so the loop below
                        // does not send to them again; this changes the caller's dictionary.
                        allSubUsers.Remove(allSubUsers.First().Key);

                        foreach (var item in allSubUsers)
                        {
                            GardaViaSendQueue itemQueue = new GardaViaSendQueue(recordList,
                            XFMainConfig.GetJid(item.Value.ImUserId).Bare, timeStr, null, item.Value.GetChartView());

                            itemQueue.SendListSync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NewLog.Instance.WriteCommon_log("", ex);
                errorMsg = "发送过程中出现错误，发送失败";
            }
            finally
            {
                // Dispatcher.Invoke blocks the worker until StopSend returns, including any modal
                // alert it shows.
                if (this.Dispatcher != null)
                {
                    StopSendDelegate Dele = new StopSendDelegate(StopSend);
                    this.Dispatcher.Invoke(Dele, new object[] { errorMsg });
                }
            }
        }

        /// <summary>
        /// An empty errorMsg means success: an alert is shown and the window closes. Otherwise an
        /// error alert is shown and the window stays open with its content.
        /// </summary>
        private void StopSend(string errorMsg)
        {
            rbiSend.IsBusy = false;
            this.IsHitTestVisible = true;

            if (string.IsNullOrWhiteSpace(errorMsg))
            {
                TipAlert win = new TipAlert(MessageBoxState.MB_WARNING, "消息发送成功", this);
                win.ShowDialog();
                this.Close();
                return;
            }
            else
            {
                TipAlert win = new TipAlert(MessageBoxState.MB_ERROR, errorMsg, this);
                win.ShowDialog();
            }
        }

        #region RichtextBox Event

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed on load and removed in Window_Unloaded, so the editor's event holds no
            // reference to a closed window.
            radRichTextBox2.FileCopyAction += new Action(radRichTextBox2_FileCopyAction);
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            radRichTextBox2.FileCopyAction -= new Action(radRichTextBox2_FileCopyAction);
        }

        private delegate void FileCopyAction();
        /// <summary>
        /// Invoke runs the alert on the window's dispatcher thread, whichever thread raises the
        /// event.
        /// </summary>
        private void radRichTextBox2_FileCopyAction()
        {
            FileCopyAction delegateAction = new FileCopyAction(FileCopyMethod);

            this.Dispatcher.Invoke(delegateAction, null);
        }

        private void FileCopyMethod()
        {
            TipAlert win = new TipAlert(MessageBoxState.MB_ERROR, "群发消息不支持传输文件", this);
            win.ShowDialog();
        }
        #endregion

        /// <summary>
        /// Logs the same cancel event as btnCloce_Click before closing.
        /// </summary>
        private void btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (BigDataLogger.LoggerInstance.CheckIfNeedLog(EventIds.CancelMassSendMessage))
            {
                BigDataLogger.LoggerInstance.DoLog(EventIds.CancelMassSendMessage, ModuleIds.ContactModule, "", "", "", "", "");
            }

            this.Close();
        }
    }
}
