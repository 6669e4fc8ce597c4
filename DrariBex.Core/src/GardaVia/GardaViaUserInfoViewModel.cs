/*
 * View model for a user's profile card, built from a GardaViaUserInfo record and the current
 * user's id. The constructor fills backing fields from the record and builds OtherName from the
 * identity list. Four setters (Department, JobName, StandByMobile, OfficePhone) collapse their row
 * and lower InfoCount when given an empty value, so InfoCount tracks how many optional rows
 * remain.
 */
using GalaSoft.MvvmLight;
using System;
using System.Linq;
using System.Windows;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Data;

namespace DrariBex.Core.GardaVia
{
    public class GardaViaUserInfoViewModel : ViewModelBase
    {
        private string className;

        public string ClassName
        {
            get { return className; }
            set
            {
                className = value;
                this.RaisePropertyChanged("ClassName");
            }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        private string schoolId;

        public string SchoolId
        {
            get { return schoolId; }
            set
            {
                schoolId = value;
                this.RaisePropertyChanged("SchoolId");
            }
        }

        private string success;

        public string Success
        {
            get { return success; }
            set
            {
                success = value;
                this.RaisePropertyChanged("Success");

            }
        }

        private string headerURI;

        public string HeaderURI
        {
            get { return headerURI; }
            set
            {
                headerURI = value;
                this.RaisePropertyChanged("HeaderURI");

            }
        }

        private string text;

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                this.RaisePropertyChanged("Text");

            }
        }
        private string otherName;

        public string OtherName
        {
            get { return otherName; }
            set
            {
                otherName = value;
                this.RaisePropertyChanged("OtherName");
            }
        }

        private string sex;

        public string Sex
        {
            get { return sex; }
            set
            {
                sex = value;
                this.RaisePropertyChanged("Sex");
            }
        }
        /// <summary>
        /// Starts at 8 and drops by one each time an optional-field setter gets an empty value;
        /// nothing raises it again. Example: building from a record with an empty depName gives 7,
        /// and later setting JobName to "" gives 6.
        /// </summary>
        private int infoCount = 8;
        public int InfoCount
        {
            get
            {
                return infoCount;
            }
            set
            {
                infoCount = value;
                this.RaisePropertyChanged("InfoCount");
            }
        }
        private string burn;
        public string Burn
        {
            get { return burn; }
            set
            {
                burn = value;
                this.RaisePropertyChanged("Burn");
            }
        }

        private string schoolName;
        public string SchoolName
        {
            get { return schoolName; }
            set
            {
                schoolName = value;
                this.RaisePropertyChanged("SchoolName");
            }
        }

        private string department;
        public string Department
        {
            get { return department; }
            set
            {
                department = value;

                // IsNullOrEmpty is used here, so a whitespace-only department stays visible,
                // unlike JobName; a later non-empty value does not restore Visible.
                if (string.IsNullOrEmpty(department))
                {
                    DepartmentVisibility = Visibility.Collapsed;
                    InfoCount--;
                }

                this.RaisePropertyChanged("Department");
            }
        }

        private bool isBusy = true;
        public bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; this.RaisePropertyChanged("IsBusy"); }
        }

        private string email;
        public string Email
        {
            get { return email; }
            set { email = value; this.RaisePropertyChanged("Email"); }
        }

        private string jobName;
        public string JobName
        {
            get { return jobName; }
            set
            {
                jobName = value;

                // IsNullOrWhiteSpace, so a value such as "  " also collapses the row.
                if (string.IsNullOrWhiteSpace(jobName))
                {
                    JobNameVisibility = Visibility.Collapsed;
                    InfoCount--;
                }
                this.RaisePropertyChanged("JobName");
            }
        }

        private string classes;
        public string Classes
        {
            get { return classes; }
            set { classes = value; this.RaisePropertyChanged("Classes"); }
        }

        private string mobile;
        public string Mobile
        {
            get { return mobile; }
            set { mobile = value; this.RaisePropertyChanged("Mobile"); }
        }

        private string tips;
        public string Tips
        {
            get { return tips; }
            set { tips = value; this.RaisePropertyChanged("Tips"); }
        }

        private string standByMobile;
        public string StandByMobile
        {
            get { return standByMobile; }
            set
            {
                standByMobile = value;

                if (string.IsNullOrEmpty(standByMobile))
                {
                    StandByMobileVisibility = Visibility.Collapsed;
                    InfoCount--;
                }
                this.RaisePropertyChanged("StandByMobile");
            }
        }

        private string officePhone;
        public string OfficePhone
        {
            get { return officePhone; }
            set
            {
                officePhone = value;

                if (string.IsNullOrEmpty(officePhone))
                {
                    OfficePhoneVisibility = Visibility.Collapsed;
                    InfoCount--;
                }

                this.RaisePropertyChanged("OfficePhone");
            }
        }
        /// <summary>
        /// A plain public field, so assigning it raises no notification and WPF bindings cannot
        /// target it.
        /// </summary>
        public string Platuserid;

        private string spaceStatus;

        public string SpaceStatus
        {
            get { return spaceStatus; }
            set { spaceStatus = value; this.RaisePropertyChanged("SpaceStatus"); }
        }

        private string spaceStatusShort;

        public string SpaceStatusShort
        {
            get { return spaceStatusShort; }
            set { spaceStatusShort = value; this.RaisePropertyChanged("SpaceStatusShort"); }
        }

        private string id;

        public string Id
        {
            get { return id; }
            // Unlike the other setters, this one raises no PropertyChanged.
            set { id = value; }
        }

        /// <summary>
        /// The default Visibility value is Visible, so each row shows until a setter collapses it.
        /// </summary>
        private Visibility departmentVisibility;
        public Visibility DepartmentVisibility
        {
            get { return departmentVisibility; }
            set
            {
                departmentVisibility = value;
                this.RaisePropertyChanged("DepartmentVisibility");
            }
        }

        private Visibility jobNameVisibility;
        public Visibility JobNameVisibility
        {
            get { return jobNameVisibility; }
            set
            {
                jobNameVisibility = value;
                this.RaisePropertyChanged("JobNameVisibility");
            }
        }

        private Visibility standByMobileVisibility;
        public Visibility StandByMobileVisibility
        {
            get { return standByMobileVisibility; }
            set
            {
                standByMobileVisibility = value;
                this.RaisePropertyChanged("StandByMobileVisibility");
            }
        }

        private Visibility officePhoneVisibility;
        public Visibility OfficePhoneVisibility
        {
            get { return officePhoneVisibility; }
            set
            {
                officePhoneVisibility = value;
                this.RaisePropertyChanged("OfficePhoneVisibility");
            }
        }

        /// <summary>
        /// Nothing in this class changes it, so it stays Visible unless assigned.
        /// </summary>
        private Visibility mobileVisibility;
        public Visibility MobileVisibility
        {
            get { return mobileVisibility; }
            set
            {
                mobileVisibility = value;
                this.RaisePropertyChanged("MobileVisibility");
            }
        }

        public GardaViaUserInfoViewModel(GardaViaUserInfo Data,string curUserId)
        {
            className = Data.classNames;
            // classNames is preferred; className is used when classNames is null, empty or
            // whitespace.
            if (string.IsNullOrWhiteSpace(className))
            {
                className = Data.className;
            }
            mobile = Data.Mobile;
            tips = Data.tips;
            // Assigned to the field, so an empty standby mobile leaves its row visible and
            // InfoCount unchanged; officePhone below works the same way.
            standByMobile = Data.StandByMobile;

            name = Data.Name;
            schoolId = Data.SchoolId;
            schoolName = Data.SchoolName;
            spaceStatus = Data.SpaceStatus;

            success = Data.Success;
            Platuserid = Data.Platuserid;

            // jobName bypasses its setter, so an empty job name does not collapse its row;
            // Department uses its setter and does apply the empty-value rule.
            jobName = Data.JobName;
            Department = Data.depName;
            email = Data.email;

            officePhone = Data.officePhone;

            // A null or empty identity list leaves OtherName null.
            if (Data.identitiesList != null && Data.identitiesList.Count() > 0)
            {
                string temp = "(";

                foreach (IdentifyData item in Data.identitiesList)
                {
                    // Identities whose userId equals curUserId are skipped, so only the user's
                    // other identities are listed.
                    if (curUserId != item.userId)
                    {
                        temp += item.name;
                        temp += ",";
                    }
                }

                // Removes the trailing comma; the leading "(" keeps the start untouched. Example:
                // identities A (the current user), B and C give "(B,C," then "(B,C" and finally
                // "(B,C)". If every identity is the current user's, the result is "()".
                temp = temp.Trim(',');

                temp += ")";

                // Set through the property, unlike the fields above, so a bound view is notified.
                this.OtherName = temp;
            }
        }

        /// <summary>
        /// Leaves the defaults in place: InfoCount 8, IsBusy true, all rows visible.
        /// </summary>
        public GardaViaUserInfoViewModel()
        {

        }
    }
}
