using GalaSoft.MvvmLight;

namespace DrariBex.Login.ViewModel
{
    /// <summary>
    /// 登录界面的视图模型
    /// </summary>
    public class LoginUsrCtrlViewModel : ViewModelBase
    {
        public static readonly LoginUsrCtrlViewModel LoginVM = new LoginUsrCtrlViewModel();

        private string strCurSchoolName;
        /// <summary>
        /// 当前选择的学校名称
        /// </summary>
        public string CurSchoolName
        {
            get { return strCurSchoolName; }
            set
            {
                strCurSchoolName = value;
                RaisePropertyChanged("CurSchoolName");
            }
        }
    }
}
