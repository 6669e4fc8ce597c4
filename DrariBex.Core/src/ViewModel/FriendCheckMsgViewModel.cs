/*
 * Turns one friend-request record into a bindable row for a message list. The constructor copies
 * the record's fields, converts its timestamp and picks a CheckDataType from the school id, the
 * friend status and the My flag. Assigning MsgType fills in the description and result text. It
 * also chooses between showing that text or the operate buttons, and the two visibility properties
 * are kept opposite to each other. GetHeader then asks a header manager for a local avatar file
 * and swaps it in for the default image when the file exists.
 */
using GalaSoft.MvvmLight;
using System;
using System.Windows;
using System.IO;
using DrariBex.Core.Data;
using DrariBex.Core.FensaVio.Config;
using DrariBex.Core.GardaVia;

namespace DrariBex.Core.ViewModel
{
    /// <summary>
    /// Every public property raises PropertyChanged with its own name on set, so bound views
    /// refresh; the MsgType setter also drives the text and visibility properties.
    /// </summary>
    public class FriendCheckMsgViewModel : ViewModelBase
    {
        private DateTime messageTime;

        private string friend_id;

        private string my;

        private string name;

        private string post_script;

        private string role;

        private string friend_status;

        private string school_id;

        private string uid;

        /// <summary>
        /// Starts as Error, but this initializer bypasses the MsgType setter, so no description,
        /// result or visibility is set from it; only the constructor's later assignment does that.
        /// </summary>
        private CheckDataType msgType = CheckDataType.Error;
        //头像
        private string headerURI = System.Windows.Forms.Application.StartupPath + @"\Images\defaultheader\userheader.png";

        private string msgDescription = "";

        /// <summary>
        /// Derived classes can write these three fields directly, which skips both the change
        /// notifications and the rule that keeps the two visibilities opposite.
        /// </summary>
        protected string requestResult;

        protected Visibility textVisibility = Visibility.Collapsed;

        /// <summary>
        /// Left at the enum default, which is Visible, so a row shows buttons rather than text
        /// until MsgType is assigned.
        /// </summary>
        protected Visibility operateButtonVisibility;
        /// <summary>
        /// Only records with a non-null school id get a status-based type and a header lookup; the
        /// early return below skips GetHeader, so those rows keep the default avatar.
        /// </summary>
        public FriendCheckMsgViewModel(AuthorDataItem adItem)
        {
            DateTime newtime = new DateTime(1970, 1, 1);
            // Dateline is read as seconds since 1970-01-01, shifted by 8 hours (28800 seconds),
            // scaled by 10,000,000 ticks per second and added to the epoch's ticks; for example
            // Dateline 86400 gives 1970-01-02 08:00.
            long lTime = (((long)adItem.Dateline) + 8 * 3600) * 10000000 + newtime.Ticks;
            messageTime = new DateTime(lTime);
            friend_id = adItem.Friend_id;
            my = adItem.My;
            name = adItem.Name;
            post_script = adItem.Post_script;
            role = adItem.Role;
            friend_status = adItem.Friend_status;
            school_id = adItem.School_id;
            uid = adItem.Uid;
            if (school_id == null)//双方都通过或拒绝申请后，SchoolId就变成null了
            {
                MsgType = CheckDataType.None;
                return;
            }
            // friend_status must be non-null on this path because ToLower is called on it. Status
            // "0" gives None when My is "1", otherwise NewApply; status "1" gives AgreeApply when
            // My is "1", otherwise NewApply; any other value gives DisAgreeApply.
            if (friend_status.ToLower() == "0")
            {
                if (My == "1")
                {
                    MsgType = CheckDataType.None;
                }
                else
                {
                    MsgType = CheckDataType.NewApply;
                }
            }
            else if (friend_status.ToLower() == "1")
            {
                if (My == "1")
                {
                    MsgType = CheckDataType.AgreeApply;
                }
                else
                {
                    MsgType = CheckDataType.NewApply;
                }
            }
            else
            {
                MsgType = CheckDataType.DisAgreeApply;
            }
            // Reached for every record with a non-null school id, whichever type was chosen above.
            GetHeader();
        }
        public DateTime MessageTime
        {
            get
            {
                return messageTime;
            }
            set
            {
                messageTime = value;
                RaisePropertyChanged("MessageTime");
            }
        }

        public string Friend_id
        {
            get
            {
                return friend_id;
            }
            set
            {
                friend_id = value;
                RaisePropertyChanged("Friend_id");
            }
        }

        public string My
        {
            get
            {
                return my;
            }
            set
            {
                my = value;
                RaisePropertyChanged("My");
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string Post_script
        {
            get
            {
                return post_script;
            }
            set
            {
                post_script = value;
                RaisePropertyChanged("Post_script");
            }
        }

        public string Role
        {
            get
            {
                return role;
            }
            set
            {
                role = value;
                RaisePropertyChanged("Role");
            }
        }

        public string Friend_status
        {
            get
            {
                return friend_status;
            }
            set
            {
                friend_status = value;
                RaisePropertyChanged("Friend_status");
            }
        }

        public string School_id
        {
            get
            {
                return school_id;
            }
            set
            {
                school_id = value;
                RaisePropertyChanged("School_id");
            }
        }

        public string Uid
        {
            get
            {
                return uid;
            }
            set
            {
                uid = value;
                RaisePropertyChanged("Uid");
            }
        }

        public CheckDataType MsgType
        {
            get
            {
                return msgType;
            }
            set
            {
                msgType = value;
                RaisePropertyChanged("MsgType");
                // Each listed case sets MsgDescription and RequestResult, then sets one
                // visibility. Because the visibility setters keep the pair opposite, NewApply ends
                // with buttons visible and text hidden, and every other listed case ends with text
                // visible and buttons hidden. The constructor never picks ApplyFail, ApplySuccess
                // or Error, so those arrive only through an outside assignment. Unlisted values
                // leave the text and visibilities unchanged.
                switch (value)
                {
                    case CheckDataType.None:
                        MsgDescription = "邀请对方为好友";
                        RequestResult = "等待回应";
                        TextVisibility = Visibility.Visible;
                        break;
                    case CheckDataType.NewApply:
                        MsgDescription = "请求添加您为好友";
                        // Cleared so that no result text from an earlier type remains on a row
                        // that now shows buttons.
                        RequestResult = "";
                        OperateButtonVisibility = Visibility.Visible;
                        break;
                    case CheckDataType.ApplyFail:
                        MsgDescription = "好友请求结果";
                        RequestResult = "对方已拒绝";
                        TextVisibility = Visibility.Visible;
                        break;
                    case CheckDataType.ApplySuccess:
                        MsgDescription = "好友请求结果";
                        RequestResult = "对方已同意";
                        TextVisibility = Visibility.Visible;
                        break;
                    case CheckDataType.AgreeApply:
                        MsgDescription = "好友操作结果";
                        RequestResult = "已同意";
                        TextVisibility = Visibility.Visible;
                        break;
                    case CheckDataType.DisAgreeApply:
                        MsgDescription = "好友操作结果";
                        RequestResult = "已拒绝";
                        TextVisibility = Visibility.Visible;
                        break;
                    case CheckDataType.Error:
                        MsgDescription = "好友请求结果";
                        RequestResult = "请求过程出现错误";
                        TextVisibility = Visibility.Visible;
                        break;
                    default:
                        break;
                }
            }
        }

        public string HeaderURI
        {
            get
            {
                return headerURI;
            }
            set
            {
                headerURI = value;
                RaisePropertyChanged("HeaderURI");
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
                // Only Collapsed counts as hidden here, so passing Hidden or Visible makes the
                // buttons Collapsed. The other property's backing field is written directly
                // instead of through its setter, which stops the two setters from calling each
                // other without end. Both names are raised afterwards so the view sees the pair
                // change together.
                if (value == Visibility.Collapsed)
                {
                    operateButtonVisibility = Visibility.Visible;
                }
                else
                {
                    operateButtonVisibility = Visibility.Collapsed;
                }
                textVisibility = value;
                RaisePropertyChanged("TextVisibility");
                RaisePropertyChanged("OperateButtonVisibility");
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
                // Mirror of TextVisibility: collapsing the buttons shows the text, and any other
                // value hides it.
                if (value == Visibility.Collapsed)
                {
                    textVisibility = Visibility.Visible;
                }
                else
                {
                    textVisibility = Visibility.Collapsed;
                }
                operateButtonVisibility = value;
                RaisePropertyChanged("OperateButtonVisibility");
                RaisePropertyChanged("TextVisibility");
            }
        }

        //获取头像
        public void GetHeader()
        {
            // Any exception while creating the manager or starting the load is swallowed, leaving
            // the current header in place.
            try
            {
                // The manager is keyed by the bare JID built from uid, and the same uid is passed
                // again to the load call.
                GardaViaUserHeaderManager Sycmanager = new GardaViaUserHeaderManager(XFMainConfig.GetJid(uid).Bare, true);
                Sycmanager.LoadSearchHeader(uid, false, (strLocalImageUrl) =>
                {
                    try
                    {
                        // The path is used only if it is non-blank and the file exists on disk;
                        // otherwise HeaderURI keeps its current value. Errors inside this callback
                        // are also swallowed.
                        if (!string.IsNullOrWhiteSpace(strLocalImageUrl) && File.Exists(strLocalImageUrl))
                        {
                            HeaderURI = strLocalImageUrl;
                        }
                    }
                    catch
                    {
                    }
                });
            }
            catch
            {

            }
            

        }
    }
}
