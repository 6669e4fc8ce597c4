/*
 * Lets the user pick friends or groups and forwards the chosen messages to each of them. The
 * constructors store the messages and fill the list; SetPacketForward must be called before
 * sending to switch from one record per message to a single merged record. On send, the records
 * are built once on the UI thread and then sent to every target from a background thread, while
 * the window closes at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DrariBex.Common.Helper;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;
using DrariBex.Core.Node;

namespace DrariBex.Contacts
{
    /// <summary>
    /// 选择转发对象并发送：单条转发、逐条转发，或合并转发（SetPacketForward）
    /// </summary>
    public partial class ForwardSelectWindow : Window
    {
        private readonly List<GardaViaMessageItemViewModel> messages;
        private readonly bool isGroup;
        private readonly string contactName;
        /// <summary>
        /// False by default, so messages go one by one unless SetPacketForward was called.
        /// </summary>
        private bool isPacketForward;

        /// <summary>
        /// 转发完成后关闭多选面板
        /// </summary>
        public Action CloseMultipleOperations;

        /// <summary>
        /// 转发一条消息
        /// </summary>
        public ForwardSelectWindow(GardaViaMessageItemViewModel msgItem)
            : this(new List<GardaViaMessageItemViewModel> { msgItem }, false, null)
        {
        }

        /// <summary>
        /// 转发多条消息
        /// </summary>
        /// <param name="listVm">选中的消息</param>
        /// <param name="isGroup">消息是否来自群聊</param>
        /// <param name="name">消息来自的联系人（或群）名称</param>
        public ForwardSelectWindow(List<GardaViaMessageItemViewModel> listVm, bool isGroup, string name)
        {
            InitializeComponent();
            messages = listVm ?? new List<GardaViaMessageItemViewModel>();
            this.isGroup = isGroup;
            contactName = name;
            ShowContacts("");
        }

        /// <summary>
        /// 合并为一条聊天记录转发
        /// </summary>
        public void SetPacketForward()
        {
            isPacketForward = true;
            Title = "合并转发";
        }

        private void ShowContacts(string text)
        {
            List<NodeBase> contacts = new List<NodeBase>();
            if (GardaViaUserManager.GardaViaMnger.GardaViaFriends != null)
            {
                contacts.AddRange(GardaViaUserManager.GardaViaMnger.GardaViaFriends);
            }
            if (GardaViaUserManager.GardaViaMnger.Groups != null)
            {
                contacts.AddRange(GardaViaUserManager.GardaViaMnger.Groups);
            }
            // Setting ItemsSource resets the selection, so the selected items are captured first
            // and re-selected afterwards when still shown; those hidden by the filter lose their
            // selection.
            List<NodeBase> selected = lstContacts.SelectedItems.Cast<NodeBase>().ToList();
            // The filter is a case-sensitive substring match on Name; an empty text shows all
            // contacts.
            List<NodeBase> shown = contacts.Where(p => p != null && (string.IsNullOrEmpty(text) || (p.Name != null && p.Name.Contains(text)))).ToList();
            lstContacts.ItemsSource = shown;
            foreach (NodeBase node in selected.Where(p => shown.Contains(p)))
            {
                lstContacts.SelectedItems.Add(node);
            }
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            ShowContacts(txtSearch.Text.Trim());
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            List<NodeBase> targets = lstContacts.SelectedItems.Cast<NodeBase>().ToList();
            if (targets.Count == 0 || messages.Count == 0)
            {
                return;
            }
            // The same record list is sent to every target.
            List<GardaViaMsgRecord> records = isPacketForward ? new List<GardaViaMsgRecord> { CreatePacketForwardRecord() } : CreateForwardRecords();
            Thread th = new Thread(() =>
            {
                foreach (NodeBase target in targets)
                {
                    // Targets without a chat view are skipped silently.
                    if (target.GetChartView() == null)
                    {
                        continue;
                    }
                    // The timestamp is taken from server time for each target separately.
                    string dateTime = DateTimeConverterHelper.DtWithMillSecs(ServerTimer.Timer.CurrentTime);
                    target.GetChartView().SendMessage(records, XFMainConfig.GetJid(target.ImUserId).Bare, dateTime, target.GetGroupBody(), false, false);
                }
            });
            th.IsBackground = true;
            th.Start();
            // The window closes without waiting for the background send to finish.
            CloseMultipleOperations?.Invoke();
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// 逐条转发：每条消息以自己的名义原样发出
        /// </summary>
        private List<GardaViaMsgRecord> CreateForwardRecords()
        {
            List<GardaViaMsgRecord> records = new List<GardaViaMsgRecord>();
            // Messages are sent in chronological order regardless of the order they were selected
            // in.
            foreach (GardaViaMessageItemViewModel item in messages.OrderBy(p => p.DateTime))
            {
                // Messages whose JSON does not parse are left out.
                GardaViaMsgRecord record = JsonHelper.FromJson<GardaViaMsgRecord>(item.MessageJson);
                if (record == null)
                {
                    continue;
                }
                // Each record is re-sent under the current login's user name with r set to -1, the
                // same value new outgoing records get in the rich text box.
                record.userName = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName;
                record.r = -1;
                records.Add(record);
            }
            return records;
        }

        /// <summary>
        /// 合并转发：选中的消息打包成一条"聊天记录"消息（extras.type = mergeForward）
        /// </summary>
        private GardaViaMsgRecord CreatePacketForwardRecord()
        {
            GardaViaMessageItemViewModel item = ContactCharBase.CreatePacketForwardMessageItem(messages.OrderBy(p => p.DateTime).ToList());
            GardaViaMsgRecord sycm = JsonHelper.FromJson<GardaViaMsgRecord>(item.MessageJson);
            // A group gets a fixed group-record title; otherwise the title joins the contact name
            // and the current user name.
            sycm.extras.title = isGroup ? "群聊的聊天记录" : contactName + "和" + GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName + "的聊天记录";
            return sycm;
        }
    }
}
