/*
 * Base for chat-capable nodes. Each node lazily owns one ChartModel and tracks an unread count
 * that notifies on every set.
 */
using DrariBex.Core.Chart;

namespace DrariBex.Core.Node
{
    /// <summary>
    /// 可聊天的联系人节点（用户、群组）
    /// </summary>
    public abstract class ContactNodeBase : NodeBase
    {
        private ChartModel chartVM;
        private int unreadNewMessage;

        /// <summary>
        /// 与该联系人的聊天数据
        /// </summary>
        public ChartModel ChartVM
        {
            get
            {
                // Created on first access from the node's Id and whether GetNodeType() returns
                // "group". Later changes to either do not rebuild it, so both must be settled
                // before first access.
                if (chartVM == null)
                {
                    chartVM = new ChartModel(Id, GetNodeType() == "group");
                }
                return chartVM;
            }
        }

        /// <summary>
        /// 未读的新消息数
        /// </summary>
        public int UnreadNewMessage
        {
            get { return unreadNewMessage; }
            set { unreadNewMessage = value; RaisePropertyChanged("UnreadNewMessage"); }
        }

        public override ChartModel GetChartView()
        {
            // Returns the same lazily created instance as ChartVM.
            return ChartVM;
        }
    }
}
