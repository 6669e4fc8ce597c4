/*
 * A contract for items with a checked flag that raise IsCheckedChanged with the new value.
 */
using System;
using DrariBex.Core.ViewModel;

namespace DrariBex.Core.Node
{
    public interface ICheckedAble
    {
        /// <summary>
        /// 是否被选中
        /// </summary>
        bool IsChecked { get; set; }

        /// <summary>
        /// 选中状态已经改变
        /// </summary>
        event Action<bool> IsCheckedChanged;
    }
}
