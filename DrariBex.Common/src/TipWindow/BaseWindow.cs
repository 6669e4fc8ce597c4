using System.Windows;

namespace DrariBex.Common.TipWindow
{
    /// <summary>
    /// 程序弹出窗口的基类（提示框 TipAlert 由此派生）
    /// </summary>
    public class BaseWindow : Window
    {
    }
}
