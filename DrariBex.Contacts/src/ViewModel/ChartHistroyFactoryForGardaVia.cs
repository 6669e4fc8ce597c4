/*
 * Two static entry points build a ChartHistoryCtrl, initialise it from a source and a base string,
 * and show it inside a HostPopup. The popup is shown only when InitData returns true. The chart
 * opener passes no node and false as InitData's last argument, and the group opener passes the
 * optional node and true.
 */
using System.Windows.Controls;

namespace DrariBex.Contacts.ViewModel
{
    public class ChartHistroyFactoryForGardaVia
    {
        public static void OpenChartHistory(string strSource,
            string strTargetBase, bool isFileHistory)
        {
            var childView = new ChartHistoryCtrl(null);
            // On a false result nothing is hosted or shown, so the caller gets no popup and no
            // error.
            if (!childView.InitData(strSource, strTargetBase, false))
            {
                return;
            }
            var hostPopup = new DrariBex.Common.HostPopup();
            hostPopup.InitChild(childView);
            DrariBex.Common.FrameworkElementEx.ShowHost(hostPopup);
        }

        public static void OpenGroupHistory(string strSource,
            string strGroupBase, bool isFileHistory, Core.Node.NodeBase groupNode = null)
        {
            var childView = new ChartHistoryCtrl(groupNode);
            if (!childView.InitData(strSource, strGroupBase, true))
            {
                return;
            }
            var hostPopup = new DrariBex.Common.HostPopup();
            hostPopup.InitChild(childView);
            DrariBex.Common.FrameworkElementEx.ShowHost(hostPopup);
        }
    }
}
