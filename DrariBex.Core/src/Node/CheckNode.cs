/*
 * A single shared view model instance holds the "online only" filter flag and notifies bindings
 * when it is set.
 */
using GalaSoft.MvvmLight;

namespace DrariBex.Core.Node
{
    /// <summary>
    /// 组织架构“只看在线人员”的筛选状态
    /// </summary>
    public class CheckNode : ViewModelBase
    {
        public static readonly CheckNode CheckNodeIns = new CheckNode();

        private bool isCheckOnline;

        /// <summary>
        /// 是否只显示在线人员
        /// </summary>
        public bool IsCheckOnline
        {
            get { return isCheckOnline; }
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set { isCheckOnline = value; RaisePropertyChanged("IsCheckOnline"); }
        }
    }
}
