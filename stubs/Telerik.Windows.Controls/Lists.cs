// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls), which no registry serves.
// Does the real work as the nearest WPF controls (ListBox, ComboBox).
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// 列表框
    /// </summary>
    public class RadListBox : ListBox
    {
    }

    /// <summary>
    /// 下拉框
    /// </summary>
    public class RadComboBox : ComboBox
    {
    }
}
