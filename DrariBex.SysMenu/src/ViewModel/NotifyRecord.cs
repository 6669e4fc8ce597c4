/*
 * View models for a pop-up that pages through queued items one at a time. SystemMsgViewModel holds
 * system messages and SystemDriveMsgViewModel holds file or folder entries. Each keeps a list, a
 * 1-based CurrentIndex and the CurrentMessage shown at that index. AddMessage jumps to the newest
 * entry, PrePage and NextPage move one step, and Ingore drops the shown entry and picks a
 * neighbour. LinkClick acts on the shown entry, by sending a request through SkyDriveMnger,
 * opening a URL or revealing a path in Explorer, and then dismisses it through Ingore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrariBex.Core;
using System.Diagnostics;
using System.Windows;
using System.IO;
using System.Windows.Forms;
using static DrariBex.Core.GardaVia.GardaViaUserManager;

namespace DrariBex.SysMenu.ViewModel
{
    /// <summary>
    /// Pairs an identifier with a message text; the public constructor sets both properties.
    /// </summary>
    public class NotifyRecord
    {
        public string UUID { get; set; }
        public string MsgContent { get; set; }
        /// <summary>
        /// The parameterless constructor is private, so other classes constructing a record
        /// directly must supply both values.
        /// </summary>
        private NotifyRecord()
        {
        }
        public NotifyRecord(string uuid, string msgContent)
        {
            UUID = uuid;
            MsgContent = msgContent;
        }
    }
    /// <summary>
    /// One file or folder entry for the drive message list; IsFile decides whether LinkClick checks
    /// Path with File.Exists or Directory.Exists.
    /// </summary>
    public class SkyDriveItemViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private string name = "";
        private string path = "";
        /// <summary>
        /// Defaults to true, so a new entry is treated as a file until set otherwise.
        /// </summary>
        private bool isFile = true;
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                this.RaisePropertyChanged("Name");
            }
        }
        public string Path
        {
            get
            {
                return this.path;
            }
            set
            {
                this.path = value;
                // Raises with an empty property name, which under INotifyPropertyChanged tells
                // bindings that every property of the object may have changed, not only Path.
                this.RaisePropertyChanged("");
            }
        }
        public bool IsFile
        {
            get
            {
                return this.isFile;
            }
            set
            {
                this.isFile = value;
                this.RaisePropertyChanged("IsFile");
            }
        }
        public SkyDriveItemViewModel()
        {

        }
    }

    public class SystemMsgViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// A plain List raises no collection events on add or remove, so the methods below raise
        /// TotalCount by hand.
        /// </summary>
        private List<MessageItemViewModel> messageList = new List<MessageItemViewModel>();

        private MessageItemViewModel currentMessage;
        public MessageItemViewModel CurrentMessage
        {
            get { return currentMessage; }
            set { currentMessage = value; RaisePropertyChanged("CurrentMessage"); }
        }
        public List<MessageItemViewModel> MessageList
        {
            get { return messageList; }
            // Replacing the list raises nothing and leaves CurrentIndex and CurrentMessage
            // unchanged.
            set { messageList = value; }
        }
        public int TotalCount
        {
            get { return MessageList.Count; }
        }
        /// <summary>
        /// 1-based position of CurrentMessage, so the shown item is always read as
        /// MessageList[CurrentIndex - 1].
        /// </summary>
        private int currentIndex = 1;
        public int CurrentIndex
        {
            get { return currentIndex; }
            set { currentIndex = value; RaisePropertyChanged("CurrentIndex"); }
        }
        /// <summary>
        /// Appends and shows the newest item: with two items queued, adding a third sets
        /// CurrentMessage to it and CurrentIndex to 3.
        /// </summary>
        public void AddMessage(MessageItemViewModel item)
        {
            MessageList.Add(item);
            CurrentMessage = item;
            RaisePropertyChanged("TotalCount");
            CurrentIndex = MessageList.Count;
        }
        public void PrePage()
        {
            // Does nothing at position 1. Otherwise the index is lowered first, so the lookup
            // below uses the new position.
            if (this.CurrentIndex > 1)
            {
                this.CurrentIndex--;
                this.CurrentMessage = MessageList[this.CurrentIndex - 1];
            }

        }
        public void NextPage()
        {
            // Stops at the last item; from index 2 of 3 it moves to index 3 and shows
            // MessageList[2].
            if (this.CurrentIndex < this.MessageList.Count)
            {
                this.CurrentIndex++;
                this.CurrentMessage = MessageList[this.CurrentIndex - 1];
            }
        }
        /// <summary>
        /// 忽略
        /// </summary>
        public void Ingore()
        {
            // Ingore removes the shown message and chooses the next one to show, assuming
            // CurrentMessage sits at CurrentIndex - 1.
            if (this.CurrentMessage == null)
            {
                return;
            }

            // The shown item is not the last: after removal the later items shift down, so the
            // same index now holds the following message. With 3 items at index 2, 2 items remain
            // and the former third is shown at index 2.
            if (this.CurrentIndex < this.MessageList.Count)
            {
                if (this.MessageList.Contains(this.CurrentMessage))
                {
                    this.MessageList.Remove(this.CurrentMessage);
                }
                this.CurrentMessage = MessageList[this.CurrentIndex - 1];
                this.RaisePropertyChanged("TotalCount");
            }
            else if (this.CurrentIndex == 1)
            {
                // The shown item is the only one left: the list becomes empty, nothing is shown
                // and the index stays at 1.
                if (this.MessageList.Contains(this.CurrentMessage))
                {
                    this.MessageList.Remove(this.CurrentMessage);
                }
                this.CurrentMessage = null;
            }
            else
            {
                // The shown item is the last of several: the index drops by one and the previous
                // message is shown. With 3 items at index 3, 2 remain and index 2 is shown.
                if (this.MessageList.Contains(this.CurrentMessage))
                {
                    this.MessageList.Remove(this.CurrentMessage);
                    this.CurrentIndex--;
                }

                this.CurrentMessage = MessageList[this.CurrentIndex - 1];
                this.RaisePropertyChanged("TotalCount");
            }
        }
        /// <summary>
        /// 处理分享的url
        /// </summary>
        public void LinkClick()
        {
            if (this.CurrentMessage == null)
            {
                return;
            }
            // Each menu id is matched bare or with a "4;" or "5;" prefix. Any of these six values
            // sends the request below instead of opening a URL.
            string NORROLIX_MENUID = "44ebc2c78f6f4d2f9cfa7dc09624dbd4";
            string SECOND_MENUID = "c7c400a4b37b48ec89fbb2641be5ade4";
            if ((NORROLIX_MENUID == this.CurrentMessage.SysMsgMenuId)
                     || (("4;" + NORROLIX_MENUID) == this.CurrentMessage.SysMsgMenuId)
                     || (("5;" + NORROLIX_MENUID) == this.CurrentMessage.SysMsgMenuId))
            {
                // The arguments are read from the static GardaViaMnger login state at the moment
                // of the click.
                SkyDriveMnger.SendMsgToSkyDrive(
                    GardaViaMnger.GardaViaLoginInfo.username,
                    GardaViaMnger.NorrolixLoginInfo.password,
                    null, null, false, false, false, "ToMe");
            }
            else if ((SECOND_MENUID == this.CurrentMessage.SysMsgMenuId)
                     || (("4;" + SECOND_MENUID) == this.CurrentMessage.SysMsgMenuId)
                     || (("5;" + SECOND_MENUID) == this.CurrentMessage.SysMsgMenuId))
            {
                SkyDriveMnger.SendMsgToSkyDrive(
                    GardaViaMnger.GardaViaLoginInfo.username,
                    GardaViaMnger.NorrolixLoginInfo.password,
                    null, null, false, false, false, "ToMe");
            }
            else
            {
                try
                {
                    // Trim is applied only when the URL is not null, so a null URL is passed on
                    // unchanged.
                    ServiceUtils.openBrowseByUrl(
                        (this.CurrentMessage.SysMsgURL == null) == true
                        ? this.CurrentMessage.SysMsgURL
                        : this.CurrentMessage.SysMsgURL.Trim(), "查看系统消息", false);
                }
                catch (Exception ex)
                {
                    // Errors from opening the browser are logged and swallowed, so the message is
                    // still dismissed below.
                    Common.NewLog.Instance.WriteCommon_log("", ex);
                }
            }
            // Every branch reaches this point, so the message leaves the queue once its link has
            // been handled.
            this.Ingore();
        }
    }

    /// <summary>
    /// Same queue and paging logic as SystemMsgViewModel, applied to file and folder entries.
    /// </summary>
    public class SystemDriveMsgViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private List<SkyDriveItemViewModel> messageList = new List<SkyDriveItemViewModel>();

        private SkyDriveItemViewModel currentMessage;
        public SkyDriveItemViewModel CurrentMessage
        {
            get { return currentMessage; }
            set { currentMessage = value; RaisePropertyChanged("CurrentMessage"); }
        }
        public List<SkyDriveItemViewModel> MessageList
        {
            get { return messageList; }
            set { messageList = value; }
        }
        public int TotalCount
        {
            get { return MessageList.Count; }
        }
        private int currentIndex = 1;
        public int CurrentIndex
        {
            get { return currentIndex; }
            set { currentIndex = value; RaisePropertyChanged("CurrentIndex"); }
        }
        public void AddMessage(SkyDriveItemViewModel item)
        {
            MessageList.Add(item);
            CurrentMessage = item;
            RaisePropertyChanged("TotalCount");
            CurrentIndex = MessageList.Count;
        }
        public void PrePage()
        {
            if (this.CurrentIndex > 1)
            {
                this.CurrentIndex--;
                this.CurrentMessage = MessageList[this.CurrentIndex - 1];
            }

        }
        public void NextPage()
        {
            if (this.CurrentIndex < this.MessageList.Count)
            {
                this.CurrentIndex++;
                this.CurrentMessage = MessageList[this.CurrentIndex - 1];
            }
        }
        /// <summary>
        /// 忽略
        /// </summary>
        public void Ingore()
        {
            if (this.CurrentMessage == null)
            {
                return;
            }

            if (this.CurrentIndex < this.MessageList.Count)
            {
                if (this.MessageList.Contains(this.CurrentMessage))
                {
                    this.MessageList.Remove(this.CurrentMessage);
                }
                this.CurrentMessage = MessageList[this.CurrentIndex - 1];
                this.RaisePropertyChanged("TotalCount");
            }
            else if (this.CurrentIndex == 1)
            {
                if (this.MessageList.Contains(this.CurrentMessage))
                {
                    this.MessageList.Remove(this.CurrentMessage);
                }
                this.CurrentMessage = null;
            }
            else
            {
                if (this.MessageList.Contains(this.CurrentMessage))
                {
                    this.MessageList.Remove(this.CurrentMessage);
                    this.CurrentIndex--;
                }

                this.CurrentMessage = MessageList[this.CurrentIndex - 1];
                this.RaisePropertyChanged("TotalCount");
            }

        }
        /// <summary>
        /// 处理分享的url
        /// </summary>
        public void LinkClick()
        {
            if (this.CurrentMessage == null)
            {
                return;
            }
            // Chooses the existence check by entry type. A missing path skips Explorer, but the
            // entry is still dismissed below.
            if (this.CurrentMessage.IsFile)
            {
                if (System.IO.File.Exists(this.CurrentMessage.Path))
                {
                    // The "/select," switch opens Explorer at the parent folder with the item
                    // highlighted. The quotes keep a path with spaces as one argument.
                    Process.Start("explorer.exe ", "/select, \"" + this.CurrentMessage.Path + "\"");
                }
            }
            else
            {
                if (System.IO.Directory.Exists(this.CurrentMessage.Path))
                {
                    Process.Start("explorer.exe ", "/select, \"" + this.CurrentMessage.Path + "\"");
                }
            }
            // Dismisses the entry whether or not Explorer was opened.
            this.Ingore();
        }
    }
}
