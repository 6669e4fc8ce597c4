/*
 * Creating an instance applies the shared theme setup to the running application through
 * ThemeSetting.SetTheme.
 */
using System.Windows;

namespace DrariBex.ResourceDictionary
{
    /// <summary>
    /// 客户端主题：创建时把 Telerik 主题、字体与资源字典应用到当前程序
    /// </summary>
    public class DrariBexTheme
    {
        public DrariBexTheme()
        {
            ThemeSetting.SetTheme(Application.Current);
        }
    }
}
