/*
 * Fetches the logged-in user's groups and one group's member list with HTTP GETs through
 * HttpHelper, reading the JSON bodies with JavaScriptSerializer. Each instance works on its own
 * clone of an HttpItem. Both methods switch that copy to string results and return data only
 * through out parameters, which stay null when the request or parsing fails.
 */
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;
using DrariBex.Core.Config;
using System.Web.Script.Serialization;
using System;


namespace DrariBex.Core.Proxy
{
    public class HttpDrariBexGroupProxy
    {
        HttpItem _httpitem;

        /// <summary>
        /// Clones the given item, or the shared HttpHelper.httpItem when none is given, so later
        /// ResultType changes never reach the caller's object.
        /// </summary>
        public HttpDrariBexGroupProxy(HttpItem httpitem)
        {
            if (httpitem != null)
            {
                _httpitem = httpitem.Clone() as HttpItem;
            }
            else
            {
                _httpitem = HttpHelper.httpItem.Clone() as HttpItem;
            }
        }

        /// <summary>
        /// 获取当前用户所在的群组
        /// </summary>
        /// <param name="groupInfos"></param>
        public void GetGroupInfos(out GroupInfoRecord[] groupInfos)
        {
            groupInfos = null;
            try
            {
                _httpitem.ResultType = ResultType.String;
                // Identifies the user by DrariBexUserManager.Instence.LoginInfo.accountId, sent in
                // the username query parameter.
                string url = string.Format("{0}?username={1}", MainConstantConfig.FINDGROUPURL, DrariBexUserManager.Instence.LoginInfo.accountId);
                HttpResult Rlt = new HttpHelper().GetHtml(url, _httpitem);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // No status check is made. A body that is not valid JSON makes Deserialize throw,
                // which is logged and leaves groupInfos null.
                groupInfos = serializer.Deserialize<GroupInfoRecord[]>(Rlt.Html);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetGroupInfos方法执行失败, 原因如下：" + ex.ToString());
            }
        }

        /// <summary>
        /// 获取群成员
        /// </summary>
        /// <param name="strGroupid"></param>
        /// <param name="groupmembers"></param>
        public void GetGroupMembersInfo(int strGroupid, out GroupMemberRecord[] groupmembers)
        {
            groupmembers = null;
            GroupMemberJson memberJson = null;
            try
            {
                _httpitem.ResultType = ResultType.String;
                // The int id goes straight into the query, so 42 gives ?groupId=42.
                string url = string.Format("{0}?groupId={1}", MainConstantConfig.FINDGROUPMEMBERURL, strGroupid);
                HttpHelper HttpHelper = new HttpHelper();
                HttpResult Rlt = HttpHelper.GetHtml(url, _httpitem);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                memberJson = serializer.Deserialize<GroupMemberJson>(Rlt.Html);
                if (memberJson != null)
                {
                    // Members come from the wrapper's members field; a null wrapper leaves
                    // groupmembers null.
                    groupmembers = memberJson.members;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog("GetFriendList方法执行失败, 原因如下：" + ex.ToString());
            }
        }
    }
}
