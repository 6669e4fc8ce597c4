/*
 * Wraps one pending verification message, either a friend request or a group request, as bindable
 * properties for a view. Each constructor fills the fields from one message kind and leaves the
 * other kind's wrapper null. Most setters raise change notification through the MvvmLight base
 * class, but the constructors mostly assign fields directly and raise nothing. TextVisibility and
 * OperateButtonVisibility are kept opposite: setting either one rewrites the other and notifies
 * both. MsgDate compares the parsed message time with the current server time.
 */
using System;
using GalaSoft.MvvmLight;
using System.Windows;
using System.Threading;
using DrariBex.Core.Data;

namespace DrariBex.Core.ViewModel
{
    public class CheckMsgViewModel : ViewModelBase
    {
        /// <summary>
        /// Exactly one of these two wrappers is non-null, depending on which constructor built the
        /// instance.
        /// </summary>
        private FriendCheckMsgData friendmsgData;
        private GroupAuthenticationInfo groupmsgData;
        /// <summary>
        /// Stays at the default DateTime value unless the group constructor parses a time; the
        /// friend constructor never sets it.
        /// </summary>
        public DateTime dt = new DateTime();
        
        public string personName;
        public string personUserName;
        protected string schoolName;
        protected string groupName;
        protected string id;
        protected string groupID;
        protected string msgDescription;
        protected string additionalMsg;
        protected string requestResult;
        /// <summary>
        /// Its default enum value is Visible (zero), so it starts as the complement of
        /// textVisibility, which is Collapsed.
        /// </summary>
        protected Visibility operateButtonVisibility;
        private Visibility timeVisibility = Visibility.Collapsed;
        protected Visibility textVisibility = Visibility.Collapsed;
        protected Visibility groupNameVisibility = Visibility.Collapsed;
        private string _headerURI;

        /// <summary>
        /// Leaves schoolName null, so PersonName reads as "name()", because string concatenation
        /// treats null as empty.
        /// </summary>
        public CheckMsgViewModel( FriendCheckMsgData msgData)
        {
            this.personName = msgData.name;
            this.id = msgData.id;
            this.additionalMsg = msgData.message;
            this.friendmsgData = msgData;
        }
        /// <summary>
        /// The composed group name joins name and id, for example name "Math" and id "42" give
        /// "Math(42)"; schoolName also receives the bare group name.
        /// </summary>
        public CheckMsgViewModel(GroupAuthenticationInfo msgData)
        {
            this.personName = msgData.addressName;
            this.schoolName = msgData.groupName;
            this.groupName = msgData.groupName + "(" + msgData.groupId + ")";
            this.groupID = msgData.groupId;
            this.AdditionalMsg = msgData.message;
            // If parsing fails, TryParse writes DateTime.MinValue into dt, so MsgDate then shows
            // that year-one date.
            DateTime.TryParse(msgData.time, out dt);
            this.personUserName = msgData.address;
            this.groupmsgData = msgData;
        }
        public FriendCheckMsgData FriendCheckMsgData
        {
            get { return friendmsgData; }
        }
        public GroupAuthenticationInfo GroupCheckMsgData
        {
            get { return groupmsgData; }
        }

        /// <summary>
        /// The getter appends the school in parentheses, but the setter stores only the raw name,
        /// so a value read back differs from the value written, for example "Li" reads as
        /// "Li(Math)".
        /// </summary>
        public string PersonName
        {
            get
            {
                return personName + "(" + schoolName + ")";
            }
            set
            {
                personName = value;
                RaisePropertyChanged("PersonName");
            }
        }
        public string PersonUserName
        {
            get
            {
                return personUserName;
            }
            set
            {
                personUserName = value;
                RaisePropertyChanged("PersonUserName");
            }
        }
        public string SchoolName
        {
            get
            {
                return schoolName;
            }
            set
            {
                schoolName = value;
                RaisePropertyChanged("SchoolName");
            }
        }
        public string GroupName
        {
            get
            {
                return groupName;
            }
            set
            {
                groupName = value;
                RaisePropertyChanged("GroupName");
            }
        }
        public string ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                RaisePropertyChanged("ID");
            }
        }

        public string GroupID
        {
            get
            {
                return groupID;
            }
            set
            {
                groupID = value;
                RaisePropertyChanged("GroupID");
            }
        }
        public string MsgDescription
        {
            get
            {
                return msgDescription;
            }
            set
            {
                msgDescription = value;
                RaisePropertyChanged("MsgDescription");
            }
        }
        public string AdditionalMsg
        {
            get
            {
                return additionalMsg;
            }

            set
            {
                additionalMsg = value;
                RaisePropertyChanged("AdditionalMsg");
            }
        }
        public string MsgDate
        {
            get
            {
                // This is the message time minus the current server time, so messages in the past
                // give a negative span.
                TimeSpan timeSpan = dt.Subtract(ServerTimer.Timer.CurrentTime);

                // TimeSpan.Days truncates toward zero, so any gap under 24 hours in either
                // direction counts as today, whatever the calendar dates. A gap of 30 hours gives
                // Days of -1 and a zero-padded year, month and day string.
                if (timeSpan.Days == 0)
                    return "今天";
                else
                    return dt.Year.ToString("0000") + "年" + dt.Month.ToString("00") + "月" + dt.Day.ToString("00") + "日";
            }
            // The assigned value is discarded; setting the property only prompts bindings to
            // re-read the computed date.
            set
            {
                RaisePropertyChanged("MsgDate");
            }
        }
        public Visibility TimeVisibility
        {
            get
            {
                return timeVisibility;
            }
            set
            {
                timeVisibility = value;
                RaisePropertyChanged("TimeVisibility");
            }
        }

        public string RequestResult
        {
            get
            {
                return requestResult;
            }
            set
            {
                requestResult = value;
                RaisePropertyChanged("RequestResult");
            }
        }



        public Visibility TextVisibility
        {
            get
            {
                return textVisibility;
            }
            set
            {
                // The operate button is shown exactly when the text is hidden, and the reverse;
                // both notifications are raised because both values change.
                if (value == Visibility.Visible)
                    operateButtonVisibility = Visibility.Collapsed;
                else
                    operateButtonVisibility = Visibility.Visible;
                textVisibility = value;
                RaisePropertyChanged("TextVisibility");
                RaisePropertyChanged("OperateButtonVisibility");
            }
        }
        public Visibility GroupNameVisibility
        {
            get
            {
                return groupNameVisibility;
            }
            set
            {
                groupNameVisibility = value;
                RaisePropertyChanged("GroupNameVisibility");
            }
        }



        public Visibility OperateButtonVisibility
        {
            get
            {
                return operateButtonVisibility;
            }
            set
            {
                // This mirrors TextVisibility so that the two properties stay complementary
                // whichever one is set.
                if (value == Visibility.Visible)
                    textVisibility = Visibility.Collapsed;
                else
                    textVisibility = Visibility.Visible;
                operateButtonVisibility = value;
                RaisePropertyChanged("OperateButtonVisibility");
                RaisePropertyChanged("TextVisibility");
            }
        }

        /// <summary>
        /// Neither constructor fills this, so it stays null until a caller assigns it.
        /// </summary>
        public string HeaderURI
        {
            get { return _headerURI; }
            set
            {
                _headerURI = value;
                RaisePropertyChanged("HeaderURI");
            }
        }
    }

    /// <summary>
    /// Kinds of group verification events; without explicit values, the members take integers from
    /// zero in declaration order, so reordering them changes their numbers.
    /// </summary>
    public enum GroupCheckDataType
    {
        original_invite,
        apply_add_group,
        agree_add_group,
        manager_reject_add_group,
        leave_group,
        invite_add_group,
        accept_add_group,
        user_reject_add_group,
        manager_remove_user,
        othermngerdealwith
    }
}
