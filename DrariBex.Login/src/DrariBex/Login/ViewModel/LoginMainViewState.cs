namespace DrariBex.Login.ViewModel
{
    /// <summary>
    /// 登录窗口当前显示的界面（随 SendMsg_ChangedMainView 发出）
    /// </summary>
    public enum LoginMainViewState
    {
        /// <summary>
        /// 登录界面
        /// </summary>
        CVS_LOGIN
    }
}
