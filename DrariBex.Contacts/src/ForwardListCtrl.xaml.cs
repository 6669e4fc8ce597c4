/*
 * Viewer for a merged-forward chat record: the title and the JSON list of contained messages come
 * from the message's extras, and the messages are shown in a chat browser set up on first load.
 */
using System.Collections.Generic;
using System.Windows;
using DrariBex.Common.Helper;
using DrariBex.Core.GardaVia;

namespace DrariBex.Contacts
{
    /// <summary>
    /// 合并转发的聊天记录：点开后逐条显示其中的消息
    /// </summary>
    public partial class ForwardListCtrl : ForwardListBase
    {
        public ForwardListCtrl(GardaViaMessageItemViewModel msgItem)
        {
            InitializeComponent();
            txtTitle.Text = msgItem.extras == null ? "" : msgItem.extras.title;
            if (msgItem.extras != null && !string.IsNullOrEmpty(msgItem.extras.msgList))
            {
                // A null result leaves extrasMsgList as it was.
                ExtrasMsgList[] list = JsonHelper.FromJson<ExtrasMsgList[]>(msgItem.extras.msgList);
                if (list != null)
                {
                    extrasMsgList = new List<ExtrasMsgList>(list);
                }
            }
            Messagelist.CollectionChanged += MsgCollectionChanged;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once; the null check keeps the browser from being set up
            // twice.
            if (webChartBrowser == null)
            {
                InitCharBase(griWebChart);
                InitBrowser();
            }
        }
    }
}
