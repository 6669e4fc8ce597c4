/*
 * Wraps one group-join request record for display. The constructor copies the fields of an
 * AuthorDataItem, turns its Dateline seconds into a DateTime shifted eight hours, chooses the
 * description text from the My flag, and starts loading the group's avatar. HeaderURI starts as a
 * default image under the application's startup folder and is replaced only when the avatar loader
 * reports an existing local file. Every public setter raises PropertyChanged for bindings, while
 * the constructor writes most fields directly.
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
    public class GroupCheckMsgViewModel : ViewModelBase
    {

        private string forumId;
        private string forumName;

        private DateTime messageTime;

        private string my;

        private string name;

        private string post_script;

        private string role;

        private string friend_status;

        private string school_id;

        private string uid;

        //头像
        private string headerURI = System.Windows.Forms.Application.StartupPath + @"\Images\defaultheader\普通群.png";

        private string msgDescription = "";

        public GroupCheckMsgViewModel(AuthorDataItem adItem)
        {
            DateTime newtime = new DateTime(1970, 1, 1);
            // Dateline is taken as seconds since 1970-01-01. Eight hours are added, the total is
            // converted to 100-ns ticks (10,000,000 per second), and the epoch's ticks are added.
            // Example: Dateline 0 gives 28,800 s, which is 288,000,000,000 ticks past the epoch,
            // so the result is 1970-01-01 08:00:00. The result has DateTimeKind.Unspecified.
            long lTime = (((long)adItem.Dateline) + 8 * 3600) * 10000000 + newtime.Ticks;
            messageTime = new DateTime(lTime);
            my = adItem.My;
            name = adItem.Name;
            post_script = adItem.Post_script;
            role = adItem.Role;
            friend_status = adItem.Friend_status;
            school_id = adItem.School_id;
            forumId = adItem.forum_id;
            ForumName = adItem.forum_name;
            uid = adItem.Uid;
            // My is compared with the string "0". Only that value gives a description that starts
            // with the requester's name; any other value, null included, gives the fixed
            // second-person text.
            if (my == "0")
            {
                MsgDescription = name + "申请加入群组";
            }
            else
            {
                MsgDescription = "您申请加入群组";
            }
            // Runs last, after forumId is set, because both the loader and its callback are keyed
            // on forumId.
            GetHeader();
        }
        public string ForumId
        {
            get
            {
                return forumId;
            }
            set
            {
                forumId = value;
                RaisePropertyChanged("ForumId");
            }
        }

        public string ForumName
        {
            get
            {
                return forumName;
            }
            set
            {
                forumName = value;
                RaisePropertyChanged("ForumName");
            }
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

        /// <summary>
        /// Starts an avatar load for the group in forumId, using a manager built from the bare JID
        /// that XFMainConfig returns for that id. The image path arrives later through the
        /// callback, not as a return value. Any exception, whether raised while starting the load
        /// or inside the callback, is swallowed, which leaves the current HeaderURI in place.
        /// </summary>
        public void GetHeader()
        {
            try
            {
                GardaViaUserHeaderManager Sycmanager = new GardaViaUserHeaderManager(XFMainConfig.GetJid(forumId).Bare, false);
                Sycmanager.LoadGroupHeader(forumId,(strLocalImageUrl) =>
                {
                    try
                    {
                        // When the callback runs, this group's entry is cleared from the shared
                        // static dicTask. Contains is checked first, so Remove is only called for
                        // a key that is present.
                        if (GardaViaUserHeaderManager.dicTask.Contains(forumId))
                        {
                            GardaViaUserHeaderManager.dicTask.Remove(forumId);
                        }
                        // The local image is used only if the path is non-blank and the file
                        // exists on disk; otherwise the default header stays.
                        if (!string.IsNullOrWhiteSpace(strLocalImageUrl) && File.Exists(strLocalImageUrl))
                        {
                            // Assigned through the property so bound views receive PropertyChanged
                            // for the new image.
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
