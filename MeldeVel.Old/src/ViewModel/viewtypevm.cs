/*
 * Two enumerations: the application's top-level views, and the functional areas such as org chart,
 * groups, work apps and contacts.
 */
namespace MeldeVel.ViewModel
{
    using DrariBex.Core.Com.WPF;

    public enum MainViewType
    {
        LoginView,
        MainView,
        SchoolListView
    }

    public enum MainFunctionalAreaViewType
    {
        OrgChart,       // 组织图
        GroupChart,     // 群组图
        AppList,         // 工作
        CurrentContact, // 当前联系人窗口
        Friend,
        GardaVia
    }
}
