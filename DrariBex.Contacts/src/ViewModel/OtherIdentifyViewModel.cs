/*
 * Keeps the signed-in teacher's identities for the identity switcher. InitData asks the server for
 * every identity of the logged-in user Id and restores unread counts saved under the setting
 * "Identity_Count". It then publishes the new collection and updates IdentifyDataList and
 * CurrentIdentity on the user manager. Any exception is logged and leaves the previous list in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using DrariBex.Common.Helper;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Data;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.GardaVia;

namespace DrariBex.Contacts.ViewModel
{
    /// <summary>
    /// 其他身份列表（多身份教师切换身份）
    /// </summary>
    public class OtherIdentifyViewModel : ViewModelBase
    {
        /// <summary>
        /// Single shared instance; the private constructor prevents others.
        /// </summary>
        public static readonly OtherIdentifyViewModel OtherIdentifyVM = new OtherIdentifyViewModel();

        private OtherIdentifyViewModel()
        {
        }

        private ObservableCollection<IdentifyViewModel> identifyMsgList = new ObservableCollection<IdentifyViewModel>();
        /// <summary>
        /// 所有身份
        /// </summary>
        public ObservableCollection<IdentifyViewModel> IdentifyMsgList
        {
            get { return identifyMsgList; }
            set { identifyMsgList = value; RaisePropertyChanged("IdentifyMsgList"); }
        }

        /// <summary>
        /// 初始化：取当前用户的所有身份，并恢复各身份保存的未读消息数
        /// </summary>
        public void InitData()
        {
            try
            {
                string userId = GardaViaUserManager.GardaViaMnger.GardaViaLoginInfo.userId;
                IdentityReturnData data = null;
                // A failed call or a missing list returns without changing the list or the user
                // manager.
                if (!new FensaVioProxy(FensaVioProxy.ZenreRenHttpItem).GetIdentitiesList(userId, out data) || data == null || data.list == null)
                {
                    return;
                }

                List<IdentifyViewModel> savedList = null;
                string saved = DataBaseManager.GetSettingByKey("Identity_Count");
                if (!string.IsNullOrWhiteSpace(saved))
                {
                    // The setting holds a JSON list of identity models; only UserId and MsgCount
                    // are read from it.
                    savedList = JsonHelper.FromJson<List<IdentifyViewModel>>(saved);
                }

                ObservableCollection<IdentifyViewModel> list = new ObservableCollection<IdentifyViewModel>();
                foreach (IdentifyData item in data.list)
                {
                    IdentifyViewModel model = new IdentifyViewModel();
                    model.UserId = item.userId;
                    model.Name = item.name;
                    model.Role = item.role;
                    model.SchoolName = item.schoolName;
                    model.SchoolId = item.schoolId;
                    // The identity whose userId equals the login user Id is marked current.
                    model.IsSelected = item.userId == userId;
                    // Saved counts are restored only for the other identities; the current one
                    // starts at 0.
                    if (savedList != null && !model.IsSelected)
                    {
                        // Null entries are skipped, and when several saved entries share a userId
                        // the first wins.
                        IdentifyViewModel savedItem = savedList.FirstOrDefault(s => s != null && s.UserId == item.userId);
                        if (savedItem != null)
                        {
                            model.MsgCount = savedItem.MsgCount;
                        }
                    }
                    list.Add(model);
                }
                GardaViaUserManager.GardaViaMnger.IdentifyDataList = data.list.ToList();
                // Null when no returned identity matches the login user Id.
                GardaViaUserManager.GardaViaMnger.CurrentIdentity = data.list.FirstOrDefault(item => item.userId == userId);
                // Assigned last, so bindings receive one complete collection instead of items
                // added one by one.
                IdentifyMsgList = list;
            }
            catch (Exception ex)
            {
                DrariBex.Common.NewLog.Instance.WriteCommon_log("获取其他身份失败：", ex);
            }
        }
    }
}
