// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls), which no registry serves.
// Does the real work of its callers: the current manager answers the strings it is asked for.
namespace Telerik.Windows.Controls
{
    /// <summary>
    /// 控件文字的本地化：当前管理器按键给出文字
    /// </summary>
    public class LocalizationManager
    {
        public static LocalizationManager Manager { get; set; }

        public virtual string GetStringOverride(string key)
        {
            return null;
        }
    }
}
