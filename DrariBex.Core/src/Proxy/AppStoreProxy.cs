/*
 * Sends the user's app-store requests through HttpHelper.PostHtml and reads the JSON replies with
 * JavaScriptSerializer: listing all apps, listing the user's own apps, adding and removing apps,
 * and creating, renaming, deleting and reordering app groups. Each request method re-clones the
 * shared template HttpHelper.httpItem into _httpitem and builds a Hashtable of form fields
 * starting with the logged-in userId. Most methods also add versionIdentifier when SchoolNo is one
 * of two listed values. Success comes back as a bool, with data returned through out parameters; a
 * non-OK status, a non-success result or an exception yields false.
 */
using System;
using DrariBex.Core.Data;
using DrariBex.Core.Config;
using DrariBex.Core.Helpers;
using System.Collections;
using System.Windows;
using System.Net;
using System.Collections.Generic;
using DrariBex.Core.GardaVia;

namespace DrariBex.Core.Proxy
{
    /// <summary>
    /// The constructor is private, so callers reach these methods only through the static Proxy
    /// instance, and every call made on it shares the single _httpitem field.
    /// </summary>
    public class AppStoreProxy
    {
        /// <summary>
        /// Created once when the class is first used; its constructor runs InitData.
        /// </summary>
        public static readonly AppStoreProxy Proxy = new AppStoreProxy();

        /// <summary>
        /// Per-request copy of HttpHelper.httpItem. Each request method replaces it at the start,
        /// so changes made to it last only until the next call.
        /// </summary>
        HttpItem _httpitem;

        /// <summary>
        /// Private, so Proxy is the only instance.
        /// </summary>
        private AppStoreProxy()
        {
            // Gives _httpitem a value before any request method runs.
            this.InitData();
        }
        public void InitData()
        {
            // Clones instead of referencing HttpHelper.httpItem, so changes made to _httpitem do
            // not reach the shared template; the as-cast gives null if Clone returns some other
            // type.
            this._httpitem = HttpHelper.httpItem.Clone() as HttpItem;
        }

        /// <summary>
        /// 获取所有的应用
        /// </summary>
        /// <returns></returns>
        public bool GetAllAppList(out AppStoreList applist)
        {
            // Starts null, so the caller sees null when the request fails before deserialization.
            applist = null;
            try
            {
                // Re-cloned on every call, so a request starts from the shared template rather
                // than from whatever an earlier call left in _httpitem.
                _httpitem = HttpHelper.httpItem.Clone() as HttpItem;

                // Form fields for the POST; each key is added once, since Hashtable.Add throws on
                // a duplicate key.
                Hashtable postValue = new Hashtable();
                // Reads userId through GardaViaUserManager.GardaViaMnger.LoginInfo, so a user must
                // be logged in. If any link in that chain is null, the exception is caught below
                // and the method returns false.
                postValue.Add("userId", GardaViaUserManager.GardaViaMnger.LoginInfo.userId);
                // Asks for the apps of both the web and pc terminals as one comma-separated value.
                postValue.Add("appTerminalType", "web,pc");

                HttpHelper httpHelper = new HttpHelper();
                // This overload never sends versionIdentifier, whatever SchoolNo is.
                HttpResult rlt = httpHelper.PostHtml(AppStoreCongfig.GetAllAppList, _httpitem, postValue);

                // Any status other than 200 OK returns false without logging and leaves applist
                // null.
                if (rlt.StatusCode != HttpStatusCode.OK)
                    return false;

                // A new serializer is created per call; nothing is kept between requests.
                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                // The body becomes an AppStoreList, whose Data.Categorys holds the categories.
                applist = serializer.Deserialize<AppStoreList>(rlt.Html);
                if (applist != null)
                {
                    // The "success" check is case-sensitive, while the error check lowercases
                    // Result. So "Success" matches neither and falls through to false without
                    // logging. A null Result throws in ToLower and is logged by the catch.
                    if (applist.Result == "success")
                        return true;
                    else if (applist.Result.ToLower() == "error")
                    {
                        // Only the Result value itself is written to the log here.
                        DrariBex_Core_Log.WriteLog("GetAllAppList方法执行失败, 原因如下：" + applist.Result);
                        return false;
                    }
                }
                else
                    DrariBex_Core_Log.WriteLog("GetAllAppList方法序列化数据失败, 返回数据如下：" + rlt.Html);
            }
            catch (Exception ex)
            {
                // Catches failures from the request, the login lookup and deserialization. applist
                // keeps whatever value it had when the exception occurred, so it can be non-null
                // after a false return.
                DrariBex_Core_Log.WriteLog("GetAllAppList方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            // Reached when Result is neither "success" nor any casing of "error", or after a
            // failed deserialization has been logged.
            return false;
        }


        /// <summary>
        /// 获取所有的应用（带平台分类信息）
        /// </summary>
        /// <returns></returns>
        public bool GetAllAppList(out AppStorePlatformList appPlatformlist)
        {
            // Unlike the other overload, the out value starts as an empty AppStorePlatformList. A
            // non-OK status therefore returns false with a non-null object, while after
            // deserialization it holds whatever the serializer returned, which may be null.
            appPlatformlist = new AppStorePlatformList();
            try
            {
                // Same re-clone as in every other request method, for the same reason.
                _httpitem = HttpHelper.httpItem.Clone() as HttpItem;

                Hashtable postValue = new Hashtable();
                postValue.Add("userId", GardaViaUserManager.GardaViaMnger.LoginInfo.userId);
                postValue.Add("appTerminalType", "web,pc");
                // versionIdentifier is sent only for the two SchoolNo values listed and takes
                // AppSign from the same current settings; other schools send only userId and
                // appTerminalType.
                if (CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "cyjxt" || CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "szjxt")
                {
                    postValue.Add("versionIdentifier", CustomizationReourses.SettingsFactory.CurrentSettings.AppSign);
                }

                HttpHelper httpHelper = new HttpHelper();
                // Posts to the same endpoint as the other overload; only the extra field and the
                // target type of deserialization differ.
                HttpResult rlt = httpHelper.PostHtml(AppStoreCongfig.GetAllAppList, _httpitem, postValue);

                if (rlt.StatusCode != HttpStatusCode.OK)
                    return false;

                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                // Deserializing into AppStorePlatformList is what brings the platform grouping;
                // the Result handling after it matches the other overload.
                appPlatformlist = serializer.Deserialize<AppStorePlatformList>(rlt.Html);
                if (appPlatformlist != null)
                {
                    if (appPlatformlist.Result == "success")
                        return true;
                    else if (appPlatformlist.Result.ToLower() == "error")
                    {
                        DrariBex_Core_Log.WriteLog("GetAllAppList方法执行失败, 原因如下：" + appPlatformlist.Result);
                        return false;
                    }
                }
                else
                    DrariBex_Core_Log.WriteLog("GetAllAppList方法序列化数据失败, 返回数据如下：" + rlt.Html);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetAllAppList方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return false;
        }

        /// <summary>网络请求
        /// 获取我的应用
        /// </summary>
        /// <returns></returns>
        public bool GetMyAppList(out AppMyStoreList applist)
        {
            // Starts null and is replaced only by the deserialized AppMyStoreList, which reaches
            // the caller even when its Result is an error.
            applist = null;
            try
            {
                _httpitem = HttpHelper.httpItem.Clone() as HttpItem;

                Hashtable postValue = new Hashtable();
                postValue.Add("userId",GardaViaUserManager.GardaViaMnger.LoginInfo.userId);
                postValue.Add("appTerminalType", "web,pc");
                if (CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "cyjxt" || CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "szjxt")
                {
                    postValue.Add("versionIdentifier", CustomizationReourses.SettingsFactory.CurrentSettings.AppSign);
                }

                HttpHelper httpHelper = new HttpHelper();
                // Same request fields as the platform variant of GetAllAppList, sent to the user's
                // own list endpoint instead.
                HttpResult rlt = httpHelper.PostHtml(AppStoreCongfig.GetMyAppList, _httpitem, postValue);

                // A non-OK status leaves applist null and logs nothing.
                if (rlt.StatusCode != HttpStatusCode.OK)
                    return false;

                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                applist = serializer.Deserialize<AppMyStoreList>(rlt.Html);
                if (applist != null)
                {
                    // Only an exact "success" returns true; other Result values end up as
                    // described for GetAllAppList.
                    if (applist.Result == "success")
                        return true;
                    else if (applist.Result.ToLower() == "error")
                    {
                        DrariBex_Core_Log.WriteLog("GetMyAppList方法执行失败, 原因如下：" + applist.Result);
                        return false;
                    }
                }
                else
                    DrariBex_Core_Log.WriteLog("GetMyAppList方法序列化数据失败, 返回数据如下：" + rlt.Html);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetMyAppList方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return false;
        }

       /// <summary>
        /// 添加应用到我的应用
        /// </summary>
        /// <param name="appId">应用Id</param>
        /// <param name="IsDefault">是不是默认组（最近应用）</param>
        /// <param name="categoryId">自定义组 id（如果添加的时候选择了自定义组，则需要传自定义组id）</param>
        /// <returns></returns>
        public bool AddItemToMyAppList(string appId,bool IsDefault,string categoryId,List<string> appIdList,out string finalParentId)
        {
            // Set only when the server answers success; every other path leaves it null.
            finalParentId = null;

            try
            {
                _httpitem = HttpHelper.httpItem.Clone() as HttpItem;
                Hashtable postValue = new Hashtable();
                postValue.Add("userId", GardaViaUserManager.GardaViaMnger.LoginInfo.userId);
                postValue.Add("appId",appId);
                // Added even when null, since Hashtable accepts null values; what PostHtml sends
                // for a null value depends on HttpHelper.
                postValue.Add("categoryId",categoryId);
                // isDefault is stored as a bool; its text form in the request depends on how
                // PostHtml formats values.
                postValue.Add("isDefault", IsDefault);
                if (CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "cyjxt" || CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "szjxt")
                {
                    postValue.Add("versionIdentifier", CustomizationReourses.SettingsFactory.CurrentSettings.AppSign);
                }

                // appIds is sent only for a non-empty list; a null or empty list leaves the key
                // out.
                if (appIdList != null && appIdList.Count > 0)
                {
                    // Joins the ids with commas, so ["a","b","c"] gives "a,b,c". No comma is added
                    // while the running string is still empty, so ["","b"] gives just "b".
                    string appIds = "";
                    foreach (string id in appIdList)
                    {
                        if (appIds != "")
                        {
                            appIds += ",";
                        }
                        appIds += id;
                    }
                    postValue.Add("appIds", appIds);
                }

                HttpHelper httpHelper = new HttpHelper();
                // Posts to the AddToMyApp path.
                HttpResult rlt = httpHelper.PostHtml(AppStoreCongfig.AddToMyApp, _httpitem, postValue);
                if (rlt.StatusCode != HttpStatusCode.OK)
                    return false;

                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                // The reply is read as AppStoreRet, whose Data is taken here as a string id.
                AppStoreRet ret = serializer.Deserialize<AppStoreRet>(rlt.Html);
                // A reply that parses but carries any Result other than "success" falls through to
                // false without logging.
                if (ret != null && ret.Result == "success")
                {
                    // Takes ret.Data as returned, so it can be null even on success.
                    finalParentId = ret.Data;
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("AddItemToMyAppList方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return false;
        }
        /// <summary>
        /// 添加/重命名组
        /// </summary>
        /// <param name="name"></param>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        public bool AddOrRenameGroup(string name, string categoryId, out string groupId, string isDefaultFolder)
        {
            // Stays null unless the reply is a success with a non-null Data.
            groupId = null;

             try
            {
                // This method never sends versionIdentifier, whatever SchoolNo is.
                _httpitem = HttpHelper.httpItem.Clone() as HttpItem;
                Hashtable postValue = new Hashtable();
                postValue.Add("userId",GardaViaUserManager.GardaViaMnger.LoginInfo.userId);
                postValue.Add("name",name);
                postValue.Add("categoryId", categoryId);
                // Passed through as the caller's string, not converted to a bool.
                postValue.Add("isDefaultFolder", isDefaultFolder);
                HttpHelper httpHelper = new HttpHelper();
                // One endpoint serves both adding and renaming, so the same fields go out in
                // either case.
                HttpResult rlt = httpHelper.PostHtml(AppStoreCongfig.AddOrRenameGroup, _httpitem, postValue);

                if (rlt.StatusCode != HttpStatusCode.OK)
                    return false;

                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                // The reply is read as AppStoreAddRet, whose Data is an object with an Id rather
                // than a plain string.
                AppStoreAddRet ret = serializer.Deserialize<AppStoreAddRet>(rlt.Html);
                if (ret != null && ret.Result == "success")
                {
                    // A success without Data still returns true with groupId left null, so callers
                    // must check groupId separately.
                    if (ret.Data != null)
                        groupId = ret.Data.Id;
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("AddOrRenameGroup方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return false;
        }
        /// <summary>
        /// 删除组
        /// </summary>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        public bool RemoveAppGroup(string categoryId,string newCategoryId,string newDefaultFolder,List<string> appIdList)
        {
             try
            {
                _httpitem = HttpHelper.httpItem.Clone() as HttpItem;
                Hashtable postValue = new Hashtable();
                postValue.Add("userId",GardaViaUserManager.GardaViaMnger.LoginInfo.userId);
                postValue.Add("categoryId", categoryId);
                // deleteApp is true when no target category is given. A newCategoryId of null, ""
                // or "  " sends true; "12" sends false along with newCategoryId.
                postValue.Add("deleteApp", string.IsNullOrWhiteSpace(newCategoryId));
                postValue.Add("newCategoryId", newCategoryId);
                // newCategoryId and newDefaultFolder are added even when null or blank.
                postValue.Add("newDefaultFolder", newDefaultFolder);
                if (CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "cyjxt" || CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "szjxt")
                {
                    postValue.Add("versionIdentifier", CustomizationReourses.SettingsFactory.CurrentSettings.AppSign);
                }
                // Same comma join as in AddItemToMyAppList, sent only for a non-empty list.
                if (appIdList != null && appIdList.Count > 0)
                {
                    string appIds = "";
                    foreach (string id in appIdList)
                    {
                        if (appIds != "")
                        {
                            appIds += ",";
                        }
                        appIds += id;
                    }
                    postValue.Add("appIds", appIds);
                }

                HttpHelper httpHelper = new HttpHelper();
                HttpResult rlt = httpHelper.PostHtml(AppStoreCongfig.RemoveGroup, _httpitem, postValue);

                if (rlt.StatusCode != HttpStatusCode.OK)
                    return false;

                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                AppStoreRet ret = serializer.Deserialize<AppStoreRet>(rlt.Html);
                // Only Result is checked; any Data in the reply is ignored.
                if (ret != null && ret.Result == "success")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("RemoveAppGroup方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return false;
        }
        /// <summary>
        /// 修改应用所属组
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        public bool ChangeAppGroup(string appId, string categoryId,bool IsDefault,string oldDefaultFolder,string newDefaultFolder,List<string> appIdList,string oldCategoryId)
        {
             try
            {
                _httpitem = HttpHelper.httpItem.Clone() as HttpItem;
                Hashtable postValue = new Hashtable();
                postValue.Add("userId",GardaViaUserManager.GardaViaMnger.LoginInfo.userId);
                // Sends the new categoryId and, further down, oldCategoryId, together with the old
                // and new default-folder values.
                postValue.Add("categoryId",categoryId);
                postValue.Add("appId", appId);
                postValue.Add("isDefault", IsDefault);
                postValue.Add("oldDefaultFolder", oldDefaultFolder);
                postValue.Add("newDefaultFolder", newDefaultFolder);
                // The joined list goes under oldAppIds, not appIds as in the other methods; a null
                // or empty list leaves that key out.
                if (appIdList != null && appIdList.Count > 0)
                {
                    string appIds = "";
                    foreach (string id in appIdList)
                    {
                        if (appIds != "")
                        {
                            appIds += ",";
                        }
                        appIds += id;
                    }
                    postValue.Add("oldAppIds", appIds);
                }
                // Added outside the list check, so it is sent on every call, even when null.
                postValue.Add("oldCategoryId", oldCategoryId);
                if (CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "cyjxt" || CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "szjxt")
                {
                    postValue.Add("versionIdentifier", CustomizationReourses.SettingsFactory.CurrentSettings.AppSign);
                }

                HttpHelper httpHelper = new HttpHelper();
                // Posts to the ChangeGroup path.
                HttpResult rlt = httpHelper.PostHtml(AppStoreCongfig.ChangeGroup, _httpitem, postValue);

                if (rlt.StatusCode != HttpStatusCode.OK)
                    return false;

                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                AppStoreRet ret = serializer.Deserialize<AppStoreRet>(rlt.Html);
                if (ret != null && ret.Result == "success")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("ChangeAppGroup方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return false;
        }

        /// <summary>
        /// 组内移动方法
        /// </summary>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        public bool ChangeGroupInside(string categoryId,string isDefaultFolder,List<string> appIdList)
        {
             try
            {
                _httpitem = HttpHelper.httpItem.Clone() as HttpItem;
                Hashtable postValue = new Hashtable();
                postValue.Add("userId", GardaViaUserManager.GardaViaMnger.LoginInfo.userId);
                postValue.Add("categoryId", categoryId);
                postValue.Add("isDefaultFolder", isDefaultFolder);
                // Only null is checked here. An empty list still sends appIds as an empty string,
                // while the other methods leave the key out for an empty list.
                if (appIdList != null)
                {
                    string appIds = "";
                    foreach (string id in appIdList)
                    {
                        if (appIds != "")
                        {
                            appIds += ",";
                        }
                        appIds += id;
                    }
                    postValue.Add("appIds", appIds);
                }
                if (CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "cyjxt" || CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "szjxt")
                {
                    postValue.Add("versionIdentifier", CustomizationReourses.SettingsFactory.CurrentSettings.AppSign);
                }

                HttpHelper httpHelper = new HttpHelper();
                // Posts to the InGroupChange path.
                HttpResult rlt = httpHelper.PostHtml(AppStoreCongfig.InGroupChange, _httpitem, postValue);

                if (rlt.StatusCode != HttpStatusCode.OK)
                    return false;

                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                AppStoreRet ret = serializer.Deserialize<AppStoreRet>(rlt.Html);
                if (ret != null && ret.Result == "success")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // This catch has no return of its own; control falls to the return false below,
                // giving the same result as the other methods.
                DrariBex_Core_Log.WriteLog("ChangeAppGroup方法执行失败, 原因如下：" + ex.ToString());                
            }
            return false;
        }

        /// <summary>
        /// 解除应用绑定
        /// </summary>
        /// <param name="appId">应用Id</param>
        /// <param name="IsDefault">是不是默认组（最近应用）</param>
        /// <param name="categoryId">自定义组 id（如果添加的时候选择了自定义组，则需要传自定义组id）</param>
        /// <returns></returns>
        public bool RemoveItemFromMyAppList(string appId, bool IsDefault, string categoryId, string IsDefaultFolder,List<string> appIdList)
        {
            try
            {
                _httpitem = HttpHelper.httpItem.Clone() as HttpItem;
                Hashtable postValue = new Hashtable();
                postValue.Add("userId", GardaViaUserManager.GardaViaMnger.LoginInfo.userId);
                postValue.Add("appId", appId);
                // Sends isDefault as a bool and isDefaultFolder as the caller's string, as two
                // separate fields.
                postValue.Add("isDefault", IsDefault);
                postValue.Add("categoryId", categoryId);
                postValue.Add("isDefaultFolder", IsDefaultFolder);
                if (CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "cyjxt" || CustomizationReourses.SettingsFactory.CurrentSettings.SchoolNo == "szjxt")
                {
                    postValue.Add("versionIdentifier", CustomizationReourses.SettingsFactory.CurrentSettings.AppSign);
                }
                // Comma-joined appIds, left out for a null or empty list.
                if (appIdList != null && appIdList.Count > 0)
                {
                    string appIds = "";
                    foreach (string id in appIdList)
                    {
                        if (appIds != "")
                        {
                            appIds += ",";
                        }
                        appIds += id;
                    }
                    postValue.Add("appIds", appIds);
                }

                HttpHelper httpHelper = new HttpHelper();
                // Posts to the RemoveMyApp path.
                HttpResult rlt = httpHelper.PostHtml(AppStoreCongfig.RemoveMyApp, _httpitem, postValue);

                if (rlt.StatusCode != HttpStatusCode.OK)
                    return false;

                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                AppStoreRet ret = serializer.Deserialize<AppStoreRet>(rlt.Html);
                // Only an exact "success" counts; a reply with any other Result returns false
                // without logging.
                if (ret != null && ret.Result == "success")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("RemoveItemFromMyAppList方法执行失败, 原因如下：" + ex.ToString());
                return false;
            }
            return false;
        }
    }
}
