/*
 * Shows a read-only list of forwarded chat messages inside a caller-supplied grid. The records in
 * extrasMsgList are sorted by send time and turned into message view models that are appended to
 * Messagelist. MsgCollectionChanged then builds a handler for each newly added model and renders
 * it as a forwarded message. InitCharBase must run before InitOwnerBrowser, because the browser is
 * added to the grid that InitCharBase stores.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DrariBex.Core.GardaVia;
using Telerik.Windows.Controls;
using DrariBex.ScreenShot;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Config;
using agsXMPP.protocol.client;
using DrariBex.Common;
using System.Web;
using DrariBex.CustomizationReourses;
using DrariBex.Contacts.ChatMessageHandle;
using TencentIMSDK;

namespace DrariBex.Contacts
{
    public class ForwardListBase : ContactWindowBase
    {
        public Grid GriWebChart { get; set; }
        public void InitCharBase(Grid grid)
        {
            this.GriWebChart = grid;
            this.OnlyCopyMenu = true;
        }
        public override void InitOwnerBrowser()
        {
            // The browser is added through the grid's dispatcher, so the add is queued for that
            // grid's thread rather than done before this method returns.
            GriWebChart.Dispatcher.BeginInvoke(new Action(() =>
            {
                GriWebChart.Children.Add(webChartBrowser);
            }));
        }
        protected List<ExtrasMsgList> extrasMsgList = new List<ExtrasMsgList>();
        public override void InitMessageThread()
        {
            try
            {
                // Any exception while sorting is swallowed, and the records keep their current
                // order. sendTime is compared as text, so the order is chronological only if that
                // text sorts the same way.
                extrasMsgList = extrasMsgList.OrderBy(p => p.sendTime).ToList();
            }
            catch { }

            foreach (ExtrasMsgList record in extrasMsgList)
            {
                GardaViaMsgRecord msg = record.msg;
                GardaViaMessageItemViewModel Message = new GardaViaMessageItemViewModel(msg, false);
                Message.Type = GardaViaMsgTypeHelper.GetDetailMsgType(msg);
                Message.DateTime = record.sendTime;
                // A longer value is cut to its first 19 characters, so a 23-character value keeps
                // 19. Null or shorter values stay as they are.
                if (Message.DateTime != null && Message.DateTime.Length > 19)
                {
                    Message.DateTime = Message.DateTime.Substring(0, 19);
                }
                Message.UserName = record.name;
                Message.UUID = record.uuid;
                Message.UserBare = XFMainConfig.GetJid(record.uid).Bare;
                Messagelist.Add(Message);
            }

        }

        protected ObservableCollection<GardaViaMessageItemViewModel> Messagelist = new ObservableCollection<GardaViaMessageItemViewModel>();
        public override void MsgCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the first new item is rendered. Single Add calls arrive one at a time, so each
            // appended message still gets a handler.
            if (e.NewItems != null && e.NewItems.Count > 0)
            {

                GardaViaMessageItemViewModel vm = e.NewItems[0] as GardaViaMessageItemViewModel;
                if (vm != null)
                {
                    MessageHandleBase handle = ChatMessageFactory.GetChatMessageHandle(vm, chartHelper, null, null);

                    handle.InitHandle();
                    handle.AddPacketForwardMessage();
                }
            }
        }

        protected override GardaViaMessageItemViewModel GetMsgByUUID(string uuid)
        {
            // Returns null when no message has this UUID. If several share it, the first in list
            // order is returned.
            return Messagelist.FirstOrDefault(p => p.UUID == uuid);
        }

        protected string userBare = "";
    }
}
