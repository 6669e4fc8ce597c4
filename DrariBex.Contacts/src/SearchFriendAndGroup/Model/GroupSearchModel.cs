/*
 * Bindable group search result built from a GroupSearchItem, with a status string that defaults to
 * "0" and a group avatar path that starts at a default image under the application's startup
 * folder. LoadHeader and LoadSearchHeader ask a GardaViaUserHeaderManager keyed by the bare
 * XFMainConfig.GetJid(id) for a local image. They swap GroupHeader only when the returned path is
 * non-blank and the file exists. Exceptions in the request and in its callback are swallowed,
 * leaving the current header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Windows;
using DrariBex.Common;
using System.Windows.Controls;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;
using System.Windows.Forms;
using DrariBex.Core.FensaVio.Config;
using System.IO;

namespace DrariBex.Contacts.SearchFriendAndGroup.Model
{
    public class GroupSearchModel : ViewModelBase
    {
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; RaisePropertyChanged("Name"); }
        }

        private string id;

        public string Id
        {
            get { return id; }
            set { id = value; RaisePropertyChanged("Id"); }
        }

        private string strSchoolName;

        public string SchoolName
        {
            get { return strSchoolName; }
            set { strSchoolName = value; RaisePropertyChanged("SchoolName"); }
        }

        /// <summary>
        /// Public field as well as a property, so writes to the field skip change notification.
        /// SearchGroupViewModel sets it to "1" when an application is sent and back to "0" if the
        /// request fails.
        /// </summary>
        public string status = "0";
        public string Status
        {
            get { return status; }
            set { status = value; RaisePropertyChanged("Status"); }
        }

        private string groupHeader = System.Windows.Forms.Application.StartupPath + "\\Images\\defaultheader\\普通群.png";
        /// <summary>
        /// 本地群头像
        /// </summary>
        public string GroupHeader
        {
            get { return groupHeader; }
            set { groupHeader = value; RaisePropertyChanged("GroupHeader"); }
        }

        /// <summary>
        /// Name and Id are written to fields directly; SchoolName and Status use their setters.
        /// </summary>
        public GroupSearchModel(GroupSearchItem item)
        {
            this.name = item.name;
            this.id = item.id;
            this.SchoolName = item.schoolName;
            this.Status = item.status;
        }

        /// <summary>
        /// 获取群头像
        /// </summary>
        public void LoadHeader()
        {
            try
            {
                //获取群头像
                new GardaViaUserHeaderManager(XFMainConfig.GetJid(id).Bare, false).LoadGroupHeader(id, (strLocalImageUrl) =>
                {
                    try
                    {
                        //移除请求标识
                        if (GardaViaUserHeaderManager.dicTask.Contains(id))
                        {
                            GardaViaUserHeaderManager.dicTask.Remove(id);
                        }

                        if (!string.IsNullOrWhiteSpace(strLocalImageUrl))
                        {
                            if (File.Exists(strLocalImageUrl))
                            {
                                this.GroupHeader = strLocalImageUrl;
                            }
                        }
                    }
                    catch { }
                });
            }
            catch { }
        }

        public void LoadSearchHeader(bool isGroup)
        {
            try
            {
                //获取头像
                new GardaViaUserHeaderManager(XFMainConfig.GetJid(id).Bare, true).LoadSearchHeader(id, isGroup, (strLocalImageUrl) =>
                {
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(strLocalImageUrl))
                        {
                            if (File.Exists(strLocalImageUrl))
                            {
                                this.GroupHeader = strLocalImageUrl;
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
