/*
 * Bindable search-result entry for a person, with display fields copied from a
 * FriendSearchItemData or taken from a bare uid and name, plus an add-state label and an avatar
 * path that starts at a packaged default image. LoadHeader and LoadSearchHeader each create a
 * GardaViaUserHeaderManager keyed by the bare form of XFMainConfig.GetJid(uid) and hand it a
 * callback. The callback replaces FriendsHeader only when the returned local path is non-blank and
 * the file exists, so the default stays on any other outcome. Exceptions from the request and from
 * the callback are swallowed.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using DrariBex.Core.Data;
using DrariBex.Core.GardaVia;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Messaging;
using System.IO;
using DrariBex.Core.FensaVio.Config;

namespace DrariBex.Contacts.SearchFriendAndGroup.Model
{
    public class FriendSearchItem : ViewModelBase
    {
        /// <summary>
        /// Label for the add action; nothing in this class changes it after construction.
        /// </summary>
        private string friendsAddState = "+好友";
        /// <summary>
        /// 好友添加状态
        /// </summary>
        public string FriendsAddState
        {
            get { return friendsAddState; }
            set { friendsAddState = value; RaisePropertyChanged("FriendsAddState"); }
        }

        private FriendSearchItemData baseData;

        public FriendSearchItemData BaseData
        {
            get { return baseData; }
            set { baseData = value; RaisePropertyChanged("BaseData"); }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; RaisePropertyChanged("Name"); }
        }

        private string role;

        public string Role
        {
            get { return role; }
            set { role = value; RaisePropertyChanged("Role"); }
        }

        private string uid;

        public string Uid
        {
            get { return uid; }
            set { uid = value; RaisePropertyChanged("Uid"); }
        }

        private string strSchoolName;

        public string SchoolName
        {
            get { return strSchoolName; }
            set { strSchoolName = value; RaisePropertyChanged("SchoolName"); }
        }

        private string strClassName;

        public string ClassName
        {
            get { return strClassName; }
            set { strClassName = value; RaisePropertyChanged("ClassName"); }
        }

        /// <summary>
        /// Pack URI into the DrariBex.Common assembly; it stays in place until a header load finds
        /// an existing local file.
        /// </summary>
        private string friendsHeader = "/DrariBex.Common;component/CustomResources/lianxiren/defaultheader.png";
        /// <summary>
        /// 本地好友头像
        /// </summary>
        public string FriendsHeader
        {
            get { return friendsHeader; }
            set { friendsHeader = value; RaisePropertyChanged("FriendsHeader"); }
        }

        /// <summary>
        /// Throws on a null baseData, since its members are read at once. Name, Role and Uid go
        /// straight to the fields without notification, while SchoolName and ClassName pass through
        /// their setters; a blank or whitespace class name is stored as null.
        /// </summary>
        public FriendSearchItem(FriendSearchItemData baseData)
        {
            this.baseData = baseData;
            this.name = baseData.Name;
            this.role = baseData.Role;
            this.uid = baseData.Uid;
            this.SchoolName = baseData.school_name;
            if (!string.IsNullOrWhiteSpace(baseData.className))
            {
                this.ClassName = baseData.className;
            }
            else
            {
                this.ClassName = null;
            }
        }

        /// <summary>
        /// Lighter entry with only uid and name; BaseData, Role, SchoolName and ClassName stay
        /// null.
        /// </summary>
        public FriendSearchItem(string uid, string name)
        {
            this.name = name;
            this.uid = uid;
        }

        /// <summary>
        /// 获取好友头像
        /// </summary>
        public void LoadHeader()
        {
            try
            {
                //获取用户头像
                new GardaViaUserHeaderManager(XFMainConfig.GetJid(uid).Bare, false).LoadHeader(uid, (strLocalImageUrl) =>
                {
                    try
                    {
                        //移除请求标识
                        if (GardaViaUserHeaderManager.dicTask.Contains(uid))
                        {
                            GardaViaUserHeaderManager.dicTask.Remove(uid);
                        }

                        if (!string.IsNullOrWhiteSpace(strLocalImageUrl))
                        {
                            if (System.IO.File.Exists(strLocalImageUrl))
                            {
                                this.FriendsHeader = strLocalImageUrl;
                            }
                        }
                    }
                    catch { }
                }, false);
            }
            catch { }
        }

        public void LoadSearchHeader(bool isGroup)
        {
            try
            {
                //获取用户头像
                new GardaViaUserHeaderManager(XFMainConfig.GetJid(uid).Bare, true).LoadSearchHeader(uid, isGroup, (strLocalImageUrl) =>
                {
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(strLocalImageUrl))
                        {
                            if (System.IO.File.Exists(strLocalImageUrl))
                            {
                                this.FriendsHeader = strLocalImageUrl;
                            }
                        }
                    }
                    catch { }
                });
            }
            catch { }
        }
    }
}
