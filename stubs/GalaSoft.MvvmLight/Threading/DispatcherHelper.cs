// Stand-in for MVVM Light Toolkit (GalaSoft.MvvmLight.Threading), which no registry serves.
// Plain stand-in: the tree only names this namespace in a using and calls nothing from it.
namespace GalaSoft.MvvmLight.Threading
{
    /// <summary>
    /// UI 线程调度帮助（本程序未调用其成员）
    /// </summary>
    public static class DispatcherHelper
    {
    }
}
