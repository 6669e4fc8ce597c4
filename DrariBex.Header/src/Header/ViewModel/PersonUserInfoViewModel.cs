/*
 * Loads the logged-in user's profile for the personal-centre edit page and exposes it as bindable
 * properties. Init looks up the current user and hands it to InitData, which fetches profile
 * details on a new thread, copies them into the properties and then asks the shared header view
 * model to load the avatar. Each property setter raises PropertyChanged so bound views refresh.
 * Some getters substitute placeholder text for blank values, while other fields instead drive
 * integer visibility values. IsBusy starts true and is cleared when the loading thread ends.
 */
using GalaSoft.MvvmLight;
using DrariBex.Core.Node;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;
using System.Threading;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.Data;

namespace DrariBex.Header.ViewModel
{
    /// <summary>
    /// 个人中心修改个人资料
    /// </summary>
    public class PersonUserInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// Replaced in Init by the user found for the current login; the SpaceStatus setter writes
        /// through to this object's GardaViaUserInfoVM.
        /// </summary>
        private UserNode self = new UserNode();
        /// <summary>
        /// Plain field with no change notification, so bindings to it are not refreshed when
        /// InitData fills it.
        /// </summary>
        public string Platuserid;

        /// <summary>
        /// Call once the login info is available: the lookup uses the login's userId (converted to
        /// a bare Jid) and userName. If no user is found, nothing is loaded.
        /// </summary>
        public void Init()
        {           
            self = GardaViaUserManager.GardaViaMnger.GetUser(XFMainConfig.GetJid(GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId).Bare, GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userName);
            if (self != null)
            {
                InitData(self);
            } 
        }
        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="model"></param>
        private void InitData(UserNode model)
        {
            // Runs on a new foreground thread so the remote fetch does not block the caller. All
            // property setters below therefore raise PropertyChanged from this thread.
            Thread thread = new Thread((obj) =>
            {
                // Any exception is swallowed, so a failed fetch leaves the properties at their
                // defaults. The finally block still clears IsBusy.
                try
                {
                    IsBusy = true;
                    // The UserNode arrives through thread.Start's argument. It is the same object
                    // as self, because Init passes self.
                    var model1 = obj as UserNode;
                    GardaViaUserInfo info = null;
                    // Only a true return together with a non-null info fills the fields.
                    // Otherwise, execution skips straight to the header reload.
                    if (new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetSelfUserInfo(model1.Id, out info)
                    && info != null)
                    {
                        // Attached to the user node before SpaceStatus is assigned, because the
                        // SpaceStatus setter writes into self.GardaViaUserInfoVM.
                        model1.GardaViaUserInfoVM = new GardaViaUserInfoViewModel(info, model1.Id);
                        SchoolName = model1.GardaViaUserInfoVM.SchoolName;
                        ClassName = model1.GardaViaUserInfoVM.ClassName;
                        Mobile = model1.GardaViaUserInfoVM.Mobile;
                        SpaceStatus = self.GardaViaUserInfoVM.SpaceStatus;
                        Platuserid = model1.GardaViaUserInfoVM.Platuserid;
                        Department = model1.GardaViaUserInfoVM.Department;
                        Email = model1.GardaViaUserInfoVM.Email;
                        // Department's getter returns the raw value, so this blank check sees the
                        // real data. An empty department sets its visibility to 0, replacing the
                        // default 46.
                        if (string.IsNullOrWhiteSpace(Department))
                        {
                            DepartmentVisibility = 0;
                        }
                        JobName = model1.GardaViaUserInfoVM.JobName;
                        if (string.IsNullOrWhiteSpace(JobName))
                        {
                            // JobName, StandByMobile and OfficePhone follow the same pattern. A
                            // null or whitespace value sets the matching visibility to 0, while a
                            // filled value keeps 46.
                            JobNameVisibility = 0;
                        }
                        StandByMobile = model1.GardaViaUserInfoVM.StandByMobile;
                        if (string.IsNullOrWhiteSpace(StandByMobile))
                        {
                            StandByMobileVisibility = 0;
                        }
                        OfficePhone = model1.GardaViaUserInfoVM.OfficePhone;
                        if (string.IsNullOrWhiteSpace(OfficePhone))
                        {
                            OfficePhoneVisibility = 0;
                        }
                    }
                    // Runs whether or not the profile fetch succeeded. ChangeURI is passed as a
                    // delegate, so each time it is invoked, the header's current avatar URI is
                    // copied into CurrentURI.
                    PerHeaderViewModel.UserHeader.InitData(ChangeURI);
                }
                catch
                { }
                finally
                {
                    // Cleared in finally so the busy indicator ends even when the fetch throws.
                    IsBusy = false;
                }
            });
            thread.Start(model);

        }      

        /// <summary>
        /// Pulls the avatar URI from the shared header view model and raises CurrentURI's change
        /// notification.
        /// </summary>
        public void ChangeURI()
        {
            CurrentURI = PerHeaderViewModel.UserHeader.CurrentURI;
        }

        /// <summary>
        /// 头像url
        /// </summary>
        private string currentURI=PerHeaderViewModel.UserHeader.CurrentURI;
        /// <summary>
        /// The backing field is seeded from the header's URI when this object is constructed.
        /// ChangeURI updates it later.
        /// </summary>
        public string CurrentURI
        {
            get { return currentURI; }
            set
            {
                currentURI = value;
                RaisePropertyChanged("CurrentURI");
            }
        }

        /// <summary>
        /// 班级名
        /// </summary>
        private string className;
        public string ClassName
        {
            // Never returns blank: a null, empty or whitespace class name yields a fixed
            // placeholder text instead.
            get 
            {
                if (string.IsNullOrWhiteSpace(className))
                {
                    return "暂无班级";
                }
                else
                {
                    return className;
                }
            }
            set
            { 
                className=value;
                RaisePropertyChanged("ClassName");
            }
        }
        /// <summary>
        /// 手机号
        /// </summary>
        private string mobile;
        public string Mobile
        {
            // Same placeholder rule as ClassName. Because of it, a caller can't tell an absent
            // mobile number from the placeholder by reading this property.
            get 
            {
                if (string.IsNullOrWhiteSpace(mobile))
                {
                    return "暂无手机号";
                }
                else
                {
                    return mobile;
                }
            }
            set
            {
                mobile = value;
                RaisePropertyChanged("Mobile");
            }
        }
        /// <summary>
        /// 名字
        /// </summary>
        private string name;
        public string Name
        {
            get { return name; }
            set 
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// 学校Id
        /// </summary>
        private string schoolId;
        public string SchoolId
        {
            get { return schoolId; }
            set
            {
                schoolId = value;
                RaisePropertyChanged("SchoolId");
            }
        }
        /// <summary>
        /// 学校名
        /// </summary>
        private string schoolName;
        public string SchoolName
        {
            get { return schoolName; }
            set 
            {
                schoolName = value;
                RaisePropertyChanged("SchoolName");
            }
        }
        /// <summary>
        /// 个性签名
        /// </summary>
        private string spaceStatus;
        public string SpaceStatus
        {
            // Blank signatures read back as a placeholder, but the raw value is what gets stored.
            get 
            {
                if (string.IsNullOrWhiteSpace(spaceStatus))
                {
                    return "暂无签名";
                }
                else
                {
                    return spaceStatus;
                }
            }
            // Writes the value both here and into self's GardaViaUserInfoVM, keeping the user node
            // in step. Setting it before that view model exists on self would dereference a null.
            set
            { 
                spaceStatus = value;
                self.GardaViaUserInfoVM.SpaceStatus = value;
                RaisePropertyChanged("SpaceStatus");
            }
        }
        /// <summary>
        /// 部门
        /// </summary>
        private string department;
        public string Department
        {
            get { return department; }
            set
            {
                department = value;
                RaisePropertyChanged("Department");
            }
        }
        /// <summary>
        /// Email
        /// </summary>
        private string email;
        public string Email
        {
            // Same placeholder rule as ClassName and Mobile, applied to the email address.
            get
            {
                if (string.IsNullOrWhiteSpace(email))
                {
                    return "暂无邮箱";
                }
                else
                {
                    return email;
                }
            }
            set
            {
                email = value;
                RaisePropertyChanged("Email");
            }
        }
        /// <summary>
        /// 职位
        /// </summary>
        private string jobName;
        public string JobName
        {
            // No placeholder here. Emptiness is signalled through JobNameVisibility, which
            // InitData sets.
            get { return jobName; }
            set
            {
                jobName = value;
                RaisePropertyChanged("JobName");
            }
        }

        /// <summary>
        /// 备用手机号
        /// </summary>
        private string standByMobile;
        public string StandByMobile
        {
            get { return standByMobile; }
            set
            {
                standByMobile = value;
                RaisePropertyChanged("StandByMobile");
            }
        }

        /// <summary>
        /// 办公电话
        /// </summary>
        private string officePhone;
        public string OfficePhone
        {
            get { return officePhone; }
            set 
            {
                officePhone = value;
                RaisePropertyChanged("OfficePhone");
            }
        }
        /// <summary>
        /// 备用手机号是否有值
        /// </summary>
        private int standByMobileVisibility = 46;
        /// <summary>
        /// Starts at 46 and is set to 0 by InitData only when the fetched standby mobile is blank.
        /// Nothing in this class sets it back to 46.
        /// </summary>
        public int StandByMobileVisibility
        {
            get { return standByMobileVisibility; }
            set 
            { 
                standByMobileVisibility = value;
                RaisePropertyChanged("StandByMobileVisibility");
            }
        }
        /// <summary>
        /// 办公电话是否有值
        /// </summary>
        private int officePhoneVisibility = 46;
        /// <summary>
        /// Starts at 46 and is set to 0 by InitData only when the fetched office phone is blank.
        /// </summary>
        public int OfficePhoneVisibility
        {
            get { return officePhoneVisibility; }
            set 
            {
                officePhoneVisibility = value;
                RaisePropertyChanged("OfficePhoneVisibility");
            }
        }
        /// <summary>
        /// 职位是否有值
        /// </summary>
        private int jobNameVisibility = 46;
        /// <summary>
        /// Starts at 46 and is set to 0 by InitData only when the fetched job name is blank.
        /// </summary>
        public int JobNameVisibility
        {
            get { return jobNameVisibility; }
            set 
            {
                jobNameVisibility = value;
                RaisePropertyChanged("JobNameVisibility");
            }
        }
        /// <summary>
        /// 部门是否有值
        /// </summary>
        private int departmentVisibility = 46;
        /// <summary>
        /// Starts at 46 and is set to 0 by InitData only when the fetched department is blank.
        /// </summary>
        public int DepartmentVisibility
        {
            get { return departmentVisibility; }
            set 
            {
                departmentVisibility = value;
                RaisePropertyChanged("DepartmentVisibility");
            }
        }

        /// <summary>
        /// 修改成功
        /// </summary>
        private string success;
        public string Success
        {
            get { return success; }
            set
            {
                success = value;
                RaisePropertyChanged("Success");
            }
        }

        /// <summary>
        /// Starts true, so the view shows as busy from construction until InitData's thread
        /// finishes. If Init finds no user, it stays true.
        /// </summary>
        private bool isBusy=true;
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

    }
}
