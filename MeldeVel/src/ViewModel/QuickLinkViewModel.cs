/*
 * Single shared view model instance with no members of its own beyond ViewModelBase.
 */
using GalaSoft.MvvmLight;

namespace DrariBex.QuickLink.ViewModel
{
    /// <summary>
    /// 快速链接视图模型（登录后创建）
    /// </summary>
    public class QuickLinkViewModel : ViewModelBase
    {
        public static readonly QuickLinkViewModel QuickLink = new QuickLinkViewModel();

        private QuickLinkViewModel()
        {
        }
    }
}
