/*
 * Wraps a remote cloud-drive API as synchronous methods that return bool. Each method takes the
 * request settings from the _httpitem template and gets a URL from a static ObnezaURLConfig
 * builder. It sends the request through HttpHelper and parses the JSON reply with
 * JavaScriptSerializer into a record type. FileIndexUpload sends a POST and every other method
 * sends a GET. Login stores Access_Token and OpenId as static members of ObnezaURLConfig, so those
 * values stay shared by every later request in the process. A failure shows up as false, every
 * method except Login logs the exception through ObneZaSkyDrive_Log, and typed results come back
 * through out parameters.
 */
using System;
using DrariBex.Core.Helpers;
using System.Collections;
using DrariBex.Records;
using DrariBex.CrossCutting.Helpers;
using System.Web.Script.Serialization;
using DrariBex.Core.Obneza.Data;
using System.Threading;

namespace DrariBex.Core.Obneza
{
    /// <summary>
    /// The shared Proxy instance is the usual entry point, but the constructor is public, so other
    /// instances with their own template and login fields can exist. No method takes a lock. After
    /// construction, the only instance fields written are logintoken and loginresult, and only the
    /// two login methods write them.
    /// </summary>
    public class ObnezaProxy
    {
        /// <summary>
        /// Token reply from the most recent Login call. Each call overwrites it, with null when the
        /// reply is JSON null.
        /// </summary>
        TokenRecord logintoken;

        /// <summary>
        /// Created when the class is first used. The constructor runs for it then, which sets the
        /// template timeout once for all requests made through Proxy.
        /// </summary>
        public static readonly ObnezaProxy Proxy = new ObnezaProxy();

        /// <summary>
        /// Parsed user lookup reply from Login or Login1. Its data.id is what ends up in
        /// ObnezaURLConfig.OpenId.
        /// </summary>
        private loginResult loginresult;
        /// <summary>
        /// Template that every method clones before setting its own request fields. It is public,
        /// so a change a caller makes here carries into every request cloned after that change.
        /// </summary>
        public HttpItem _httpitem = new HttpItem();

        public ObnezaProxy()
        {
            // Set once per instance. Every method starts from a clone of _httpitem, so all
            // requests use this timeout unless a caller changes the template.
            _httpitem.Timeout = 200000;
        }

        #region 登录获取openid

        /// <summary>
        /// 登录获取openid
        /// </summary>
        /// <param name="strUserName"></param>
        /// <returns></returns>
        public bool Login(string strUserName)
        {
            // Makes two round trips in order: first the token endpoint, then the user lookup by
            // name. Any exception in either step ends in false with nothing logged, so a failed
            // Login, unlike the other methods, leaves no reason in the log.
            try
            {
                HttpHelper httphelper = new HttpHelper();
                // Clone returns object, so the as-cast yields null if the result is not an
                // HttpItem. The next property assignment would then throw, and the catch turns
                // that into false.
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;
                httpitem.URL = ObnezaURLConfig.LoginURL();
                HttpResult result = httphelper.GetHtml(httpitem.URL, httpitem);
                string str = result.ToString();
                JavaScriptSerializer js = new JavaScriptSerializer();
                // By default JavaScriptSerializer throws on input longer than 2,097,152
                // characters. Raising the cap to Int32.MaxValue lets large replies parse, and
                // every method here repeats this on its own serializer.
                js.MaxJsonLength = System.Int32.MaxValue;
                // Maps the JSON fields onto TokenRecord properties by name. A body of JSON null
                // gives null, which the check below turns into false before any token is stored.
                logintoken = js.Deserialize<TokenRecord>(result.Html);

                if (logintoken != null)
                {
                    // Written to a static member before the lookup URL is built, so the token is
                    // in place for the second request. It stays stored even if the lookup below
                    // fails.
                    ObnezaURLConfig.Access_Token = logintoken.access_token;

                    string url2 = ObnezaURLConfig.Core_user_get(strUserName);

                    // Reuses the same clone and the same serializer for the second GET; only the
                    // URL argument changes.
                    result = httphelper.GetHtml(url2, httpitem);
                    str = result.ToString();
                    // If the reply has no data object, loginresult.data is null and the next line
                    // throws NullReferenceException. The catch returns false, and OpenId keeps
                    // whatever value it had before.
                    loginresult = js.Deserialize<loginResult>(result.Html);
                    ObnezaURLConfig.OpenId = loginresult.data.id;
                }
                else
                {
                    // A null token record returns false directly, so neither Access_Token nor
                    // OpenId is touched in this case.
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The exception is dropped without logging, so callers get false with no recorded
                // cause.
                return false;
            }
            return true;
        }
        #region 新的登录代码块

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="strUserName"></param>
        /// <returns></returns>
        public bool Login1(string strUserName)
        {
            // Performs only the user lookup step. No token request is sent and Access_Token is
            // left exactly as it was, so the lookup uses whatever token an earlier Login stored.
            HttpHelper httphelper = new HttpHelper();
            HttpItem httpitem = _httpitem.Clone() as HttpItem;
            httpitem.Method = "get";
            httpitem.ResultType = ResultType.String;

            string url2 = ObnezaURLConfig.Core_user_get(strUserName);

            HttpResult result = httphelper.GetHtml(url2, httpitem);
            string str = result.ToString();
            JavaScriptSerializer js = new JavaScriptSerializer();
            js.MaxJsonLength = System.Int32.MaxValue;
            // The try covers only the parse and the OpenId assignment. A missing data object
            // throws here, is logged with the failure message, and returns false.
            try
            {
                loginresult = js.Deserialize<loginResult>(result.Html);
                // OpenId changes only when both the parse and the data access succeed. On any
                // failure the previous open id stays in ObnezaURLConfig.
                ObnezaURLConfig.OpenId = loginresult.data.id;
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }

        #endregion

        #endregion

        #region 获取存储空间

        /// <summary>
        /// 获取存储空间
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetSpaceSize(out Pan_capacity_get_record result)
        {
            // C# requires an out parameter to be assigned on every path, and assigning it first
            // means a caller that gets false always sees null. A caller that gets true can still
            // see null if the reply body was JSON null.
            result = null;
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;
                httpitem.URL = ObnezaURLConfig.Pan_capacity_get();

                HttpResult httpresult = httphelper.GetHtml(httpitem.URL, httpitem);

                JavaScriptSerializer js = new JavaScriptSerializer();
                js.MaxJsonLength = System.Int32.MaxValue;
                // A true result means the GET and the parse finished without throwing. Any status
                // the capacity record carries has to be checked by the caller.
                result = js.Deserialize<Pan_capacity_get_record>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }

        #endregion

        #region 获取文件(夹)列表

        /// <summary>
        /// 获取文件(夹)列表
        /// </summary>
        public bool GetFileFolders(string strDirId, int ipage, int ilimit, string order, out FileFolderRecordResult record)
        {
            // Same steps as GetFolders. The only difference is the third argument to
            // Pan_children_directly: true here and false there, which the inline notes describe as
            // the whole folder versus folders only.
            record = null;
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;
                //获取整个文件夹
                string strUrl = ObnezaURLConfig.Pan_children_directly(strDirId, true, true, ipage, ilimit, order);

                // ipage, ilimit and order go to the URL builder unchanged. No range or null checks
                // are made here, so paging values such as 0 or negative numbers are sent as given.
                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer js = new JavaScriptSerializer();
                js.MaxJsonLength = System.Int32.MaxValue;
                // The listing parses into FileFolderRecordResult, the same type that the searches
                // and GetFolders fill, so callers read every listing the same way.
                record = js.Deserialize<FileFolderRecordResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取文件夹列表
        /// </summary>
        public bool GetFolders(string strDirId, int ipage, int ilimit, string order, out FileFolderRecordResult record)
        {
            // Mirrors GetFileFolders step for step, including nulling the out record first so a
            // false return always comes with null.
            record = null;
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;
                //只获取文件夹
                string strUrl = ObnezaURLConfig.Pan_children_directly(strDirId, true, false, ipage, ilimit, order);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer js = new JavaScriptSerializer();
                js.MaxJsonLength = System.Int32.MaxValue;
                // Returns true with a null record when the body is JSON null, so callers should
                // check the record as well as the bool.
                record = js.Deserialize<FileFolderRecordResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 获取一个文件的下载链接

        /// <summary>
        /// 获取一个文件的下载链接
        /// </summary>
        /// <param name="strFileId"></param>
        /// <param name="strDownloadurl"></param>
        public bool GetFileDownloadUrl(string strFileId, out string strDownloadurl)
        {
            // Set to null first, so the out value is null on every failure path.
            strDownloadurl = null;
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                string strUrl = ObnezaURLConfig.Pan_file_download_get(strFileId);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // A reply of JSON null leaves strDownloadurl null while the method still returns
                // true. Callers should treat a null URL as no link.
                DownloadFileUrlResult record = jsd.Deserialize<DownloadFileUrlResult>(httpresult.Html);

                if (record != null)
                {
                    // record.data is read directly as the download URL string. No field other than
                    // data is consulted.
                    strDownloadurl = record.data;
                }
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 分享一个文件

        /// <summary>
        /// 分享一个文件
        /// </summary>
        /// <param name="strFileId">文件Id</param>
        /// <param name="userids">分享对象上云号</param>
        public bool ShareFile(string strFileId, string userids)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // The second and third arguments are fixed at null and 1 for every share. userids
                // is a single string, so sharing with several receivers depends on the caller
                // encoding them in the form the URL builder accepts.
                string strUrl = ObnezaURLConfig.Pan_file_share(strFileId, null, 1, userids);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // true is returned whenever the request and the parse complete without an
                // exception. The parsed StringResult does not change the outcome.
                StringResult record = jsd.Deserialize<StringResult>(httpresult.Html);


            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 取消分享一个文件

        /// <summary>
        /// 取消分享一个文件
        /// </summary>
        /// <param name="strShareId">分享Id</param>
        /// <param name="recverIds">接受分享对象</param>
        public bool CancelShareFile(string strShareId, string recverIds)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // strShareId names the share and recverIds the receivers to remove. Both go to
                // Pan_file_unshare unchanged, with no null or empty checks here.
                string strUrl = ObnezaURLConfig.Pan_file_unshare(strShareId, recverIds);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // As with ShareFile, the bool reports only whether the request and the parse
                // threw. A reply body of JSON null still gives true.
                CommonResult record = jsd.Deserialize<CommonResult>(httpresult.Html);


            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 删除one或者many收到的分享

        /// <summary>
        /// 删除one或者many收到的分享
        /// </summary>
        /// <param name="recvids">接收文件Id</param>
        public bool DeleteRecvFile(string recvids)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // recvids is one string, so removing several received shares in one call relies on
                // the caller joining the ids as the URL builder expects. Nothing here splits or
                // validates them.
                string strUrl = ObnezaURLConfig.Pan_file_receive_delete(recvids);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                CommonResult record = jsd.Deserialize<CommonResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 分享的列表

        /// <summary>
        /// 分享的列表
        /// </summary>
        /// <param name="ipage"></param>
        /// <param name="ilimit"></param>
        /// <param name="order"></param>
        /// <param name="withRecver"></param>
        /// <param name="record"></param>
        public bool ShareFileList(int ipage, int ilimit, string order, bool isDesc, bool withRecver, out ShareFileRecordResult record)
        {
            record = null;
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // All five paging and sorting inputs are forwarded in the same order the URL
                // builder takes them, with no checks here.
                string strUrl = ObnezaURLConfig.Pan_file_share_list(ipage, ilimit, order, isDesc, withRecver);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // The record is nulled first and assigned last in the try, so an exception at any
                // earlier step leaves it null and returns false.
                record = jsd.Deserialize<ShareFileRecordResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 接收文件 列表

        /// <summary>
        /// 接收文件列表
        /// </summary>
        /// <param name="ipage"></param>
        /// <param name="ilimit"></param>
        /// <param name="order"></param>
        /// <param name="isDesc"></param>
        /// <param name="record"></param>
        /// <returns></returns>
        public bool RecvFileList(int ipage, int ilimit, string order, bool isDesc, out RecvFileRecordResult record)
        {
            record = null;
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // Same paging inputs as ShareFileList except withRecver. Values are forwarded
                // untouched.
                string strUrl = ObnezaURLConfig.Pan_file_receive_list(ipage, ilimit, order, isDesc);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // true with a null record is possible when the reply body is JSON null.
                record = jsd.Deserialize<RecvFileRecordResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 新建一个文件夹

        /// <summary>
        /// 新建一个文件夹
        /// </summary>
        /// <param name="goalDirId"></param>
        /// <param name="dirName"></param>
        /// <param name="strNewFolderId"></param>
        public bool CreateFolder(string goalDirId, string dirName, out string strNewFolderId)
        {
            strNewFolderId = null;
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // goalDirId is the parent under which the folder is created. dirName is sent as
                // given, with no trimming or empty check here.
                string strUrl = ObnezaURLConfig.Pan_dir_create(goalDirId, dirName);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // Unlike most methods here, the reply decides the result. For example, a reply of
                // {"code":0,"data":"abc"} returns true with strNewFolderId "abc", while {"code":5}
                // returns false with the id still null.
                StringResult record = jsd.Deserialize<StringResult>(httpresult.Html);

                //判断正确错误
                if (record != null && record.code == 0)
                {
                    strNewFolderId = record.data;
                }
                else
                {
                    // A null reply or a nonzero code returns false without logging, so only
                    // exceptions reach the log for this method.
                    return false;
                }
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 删除一个文件夹

        /// <summary>
        /// 删除一个文件夹
        /// </summary>
        /// <param name="dirId">文件夹id</param>
        /// <param name="isDirectly">是否放到回收站true：是 false：否 移动至回收站，若为空，则强行删除不留</param>
        public bool DeleteFolder(string dirId, bool isDirectly)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // Sends a single dirId to Pan_dir_delete. DeleteFolders below differs only in
                // sending one batch string to Pan_dirs_delete.
                string strUrl = ObnezaURLConfig.Pan_dir_delete(dirId, isDirectly);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // The outcome depends only on whether the request and the parse threw. The
                // CommonResult is not consulted.
                CommonResult record = jsd.Deserialize<CommonResult>(httpresult.Html);

                //判断正确错误：成功不需要去记录了.... 失败也不怎么需要去记录了... 因为会移动到回收站去...
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }

        #endregion

        #region 批量删除文件夹

        /// <summary>
        /// 批量删除文件夹
        /// </summary>
        /// <param name="dirIds">文件夹Ids</param>
        /// <param name="isDirectly">是否放到回收站true：是 false：否 移动至回收站，若为空，则强行删除不留</param>
        /// <returns></returns>
        public bool DeleteFolders(string dirIds, bool isDirectly)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // How the ids inside dirIds are separated is up to the caller and the URL builder.
                // Nothing here splits, counts or validates them, so an empty string is sent as is.
                string strUrl = ObnezaURLConfig.Pan_dirs_delete(dirIds, isDirectly);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                CommonResult record = jsd.Deserialize<CommonResult>(httpresult.Html);

                //判断正确错误：成功不需要去记录了.... 失败也不怎么需要去记录了... 因为会移动到回收站去...
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 重命名文件夹

        /// <summary>
        /// 重命名文件夹
        /// </summary>
        /// <param name="dirId">文件夹Id</param>
        /// <param name="dirName">文件夹名称</param>
        /// <returns></returns>
        public bool ReNameFolder(string dirId, string dirName)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                string strUrl = ObnezaURLConfig.Pan_dir_rename(dirId, dirName);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // The result comes from the reply. For example, {"data":true} returns true, while
                // {"data":false} or a body of JSON null returns false, and that false is not
                // logged.
                BoolResult record = jsd.Deserialize<BoolResult>(httpresult.Html);

                if (record != null && record.data == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Only an exception takes this path. A rejected rename returns false from the
                // check above without any log entry.
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
        }

        #endregion

        #region 移动文件夹

        /// <summary>
        /// 移动文件夹
        /// </summary>
        /// <param name="dirId">文件夹Id</param>
        /// <param name="goalDirId">目标文件夹Id</param>
        /// <param name="overwrite">是否覆盖true：覆盖 false：否</param>
        public bool MoveFolder(string dirId, string goalDirId, bool overwrite)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // dirId, goalDirId and overwrite are passed through in this order. CopyFolder
                // takes the same three inputs and differs only in calling Pan_dir_copy.
                string strUrl = ObnezaURLConfig.Pan_dir_move(dirId, goalDirId, overwrite);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                CommonResult record = jsd.Deserialize<CommonResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 拷贝文件夹

        /// <summary>
        /// 拷贝文件夹
        /// </summary>
        /// <param name="dirId">文件夹Id</param>
        /// <param name="goalDirId">目标文件夹Id</param>
        /// <param name="overwrite">是否覆盖true：覆盖 false：否</param>
        public bool CopyFolder(string dirId, string goalDirId, bool overwrite)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // Same inputs and flow as MoveFolder. The bool reflects only whether the request
                // and the parse threw.
                string strUrl = ObnezaURLConfig.Pan_dir_copy(dirId, goalDirId, overwrite);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                CommonResult record = jsd.Deserialize<CommonResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 获取文件夹大小

        /// <summary>
        /// 获取文件夹大小
        /// </summary>
        /// <param name="dirId">文件夹Id</param>
        public bool GetFolderSize(string dirId)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // The signature has no out parameter, so callers receive only the bool. true means
                // the size request and its parse completed without an exception.
                string strUrl = ObnezaURLConfig.Pan_dir_size(dirId);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                CommonResult record = jsd.Deserialize<CommonResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 根据父文件夹和文件夹名称获取文件夹Id

        /// <summary>
        /// 根据父文件夹和文件夹名称获取文件夹Id
        /// </summary>
        /// <param name="parentId">父文件夹Id</param>
        /// <param name="folderName">文件夹名称</param>
        public bool GetFolderId(string parentId, string folderName)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // parentId and folderName together identify the folder. As with GetFolderSize, the
                // bool is the only value handed back to the caller.
                string strUrl = ObnezaURLConfig.Pan_dir_id_get(parentId, folderName);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                CommonResult record = jsd.Deserialize<CommonResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 恢复文件夹

        /// <summary>
        /// 恢复文件夹到上次删除前的路径
        /// </summary>
        /// <param name="dirId">文件夹Id</param>
        /// <returns></returns>
        public bool RecoveryFolder(string dirId)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // Asks the server to restore the folder given by dirId. The reply is parsed as a
                // CommonResult and the method returns true unless something throws.
                string strUrl = ObnezaURLConfig.Pan_dir_recovery(dirId);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                CommonResult record = jsd.Deserialize<CommonResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 清空回收站

        /// <summary>
        /// 清空回收站
        /// </summary>
        public bool ClearRecycle()
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // Takes no arguments, so the request comes entirely from the URL builder with no
                // per-call input.
                string strUrl = ObnezaURLConfig.Pan_dir_recycle_clear();

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                CommonResult record = jsd.Deserialize<CommonResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 删除一个文件

        /// <summary>
        /// 删除一个文件
        /// </summary>
        /// <param name="fileId">文件Id</param>
        /// <param name="isDirectly">是否放到回收站 true：是 false：否 移动至回收站，若为空，则强行删除不留</param>
        public bool DeleteFile(string fileId, bool isDirectly)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // Single-file counterpart of DeleteFiles. Its flow matches DeleteFolder, with
                // isDirectly forwarded as given.
                string strUrl = ObnezaURLConfig.Pan_file_delete(fileId, isDirectly);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                CommonResult record = jsd.Deserialize<CommonResult>(httpresult.Html);

                //判断正确错误：成功不需要去记录了.... 失败也不怎么需要去记录了... 因为会移动到回收站去...
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }

        #endregion

        #region 批量删除文件

        /// <summary>
        /// 批量删除文件
        /// </summary>
        /// <param name="fileIds">文件Ids</param>
        /// <param name="isDirectly">是否删除到回收站 true：是 false：否 移动至回收站，若为空，则强行删除不留</param>
        /// <returns></returns>
        public bool DeleteFiles(string fileIds, bool isDirectly)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // fileIds is one string holding several ids. Any joining format is the caller's
                // job, since nothing here splits or checks it.
                string strUrl = ObnezaURLConfig.Pan_files_delete(fileIds, isDirectly);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                CommonResult record = jsd.Deserialize<CommonResult>(httpresult.Html);

                //判断正确错误：成功不需要去记录了.... 失败也不怎么需要去记录了... 因为会移动到回收站去...
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 重命名文件

        /// <summary>
        /// 重命名文件
        /// </summary>
        /// <param name="fileId">文件Id</param>
        /// <param name="fileName">文件夹名称</param>
        /// <returns></returns>
        public bool ReNameFile(string fileId, string fileName)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                string strUrl = ObnezaURLConfig.Pan_file_rename(fileId, fileName);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // Same decision as ReNameFolder: true only when the parsed data is true. A null
                // reply or data false returns false without logging.
                BoolResult record = jsd.Deserialize<BoolResult>(httpresult.Html);

                if (record != null && record.data == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
        }

        #endregion

        #region 移动文件

        /// <summary>
        /// 移动文件
        /// </summary>
        /// <param name="fileId">文件Id</param>
        /// <param name="goalDirId">目标文件夹Id</param>
        public bool MoveFile(string fileId, string goalDirId)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // Unlike MoveFolder, no overwrite flag is sent. Only the file id and the target
                // folder go to Pan_file_move.
                string strUrl = ObnezaURLConfig.Pan_file_move(fileId, goalDirId);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                CommonResult record = jsd.Deserialize<CommonResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 批量拷贝文件

        /// <summary>
        /// 批量拷贝文件
        /// </summary>
        /// <param name="fileIds">文件Ids</param>
        /// <param name="goalDirId">目标文件夹Id</param>
        public bool CopyFiles(string fileIds, string goalDirId)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // Batch copy with no overwrite flag, unlike CopyFolder. fileIds is passed as one
                // string.
                string strUrl = ObnezaURLConfig.Pan_files_copy(fileIds, goalDirId);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                CommonResult record = jsd.Deserialize<CommonResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 获取一个文件的详细信息

        /// <summary>
        /// 获取一个文件的详细信息
        /// </summary>
        public bool GetFileDetails(string fileid, out FolderDetailsResult record)
        {
            record = null;
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // File details parse into FolderDetailsResult, the same record type
                // GetFolderDetails uses, so files and folders share one detail shape.
                string strUrl = ObnezaURLConfig.Pan_file_detail(fileid);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // Assigned last in the try, so an exception leaves the record null alongside the
                // false return.
                record = jsd.Deserialize<FolderDetailsResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 获取一个文件夹的详细信息

        /// <summary>
        /// 获取一个文件夹的详细信息
        /// </summary>
        public bool GetFolderDetails(string folderid, out FolderDetailsResult record)
        {
            record = null;
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;
                // Same flow as GetFileDetails except for the URL builder, Pan_dir_detail.
                string strUrl = ObnezaURLConfig.Pan_dir_detail(folderid);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // A true return can carry a null record when the body is JSON null.
                record = jsd.Deserialize<FolderDetailsResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 批量获取文件下载链接

        /// <summary>
        /// 批量获取文件下载链接 strFileIds:文件id数组 eg id1,id2,id3,id4
        /// </summary>
        public bool GetFileDownloadUrls(string strFileIds)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // Ids arrive as one comma-joined string, as the summary shows with
                // "id1,id2,id3,id4". They are passed to Pan_files_download_get without splitting.
                string strUrl = ObnezaURLConfig.Pan_files_download_get(strFileIds);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // The links are parsed as DownloadFileUrlResult, but the signature returns only
                // the bool, so callers get no URLs from this method.
                DownloadFileUrlResult record = jsd.Deserialize<DownloadFileUrlResult>(httpresult.Html);


            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 恢复文件到回收站上次路径

        /// <summary>
        /// 恢复文件到回收站上次路径
        /// </summary>
        /// <param name="strFileId">文件Id</param>
        /// <returns></returns>
        public bool RecoveryFile(string strFileId)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // Restores the file given by strFileId. The id goes to the URL builder unchanged.
                string strUrl = ObnezaURLConfig.Pan_file_recovery(strFileId);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // The reply is read with the DownloadFileUrlResult shape. Only an exception
                // changes the outcome to false.
                DownloadFileUrlResult record = jsd.Deserialize<DownloadFileUrlResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 查询文件

        /// <summary>
        /// 查询文件
        /// </summary>
        /// <param name="name">部分或者全部文件名</param>
        public bool SearchFiles(string name, int ipage, int ilimit, string order, bool isDesc, out FileFolderRecordResult record)
        {
            record = null;
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // The search text and paging go to Pan_children_search. Results use
                // FileFolderRecordResult, the same type as the folder listings, so callers read
                // both the same way.
                string strUrl = ObnezaURLConfig.Pan_children_search(name, ipage, ilimit, order, isDesc);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                record = jsd.Deserialize<FileFolderRecordResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 查询文件，根据格式(挂载)

        /// <summary>
        /// 查询文件，根据格式(挂载)
        /// </summary>
        /// <param name="extensions">部分或者全部文件名</param>
        public bool SearchFilesForFileType(string extensions, int ipage, int ilimit, string order, bool isDesc, out FileFolderRecordResult record)
        {
            record = null;
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // Same paging inputs and result type as SearchFiles. Only the first argument and
                // the URL builder differ, with extensions forwarded as one string.
                string strUrl = ObnezaURLConfig.Pan_children_search_forextensions(extensions, ipage, ilimit, order, isDesc);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                record = jsd.Deserialize<FileFolderRecordResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 获取一个分享收到的列表

        /// <summary>
        /// 获取一个分享收到的列表
        /// </summary>
        /// <param name="shareId"></param>
        public bool GetShareFileRecver(string shareId)
        {
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // shareId goes straight into the URL. The receiver list is parsed as
                // DownloadFileUrlResult and not returned, so only the bool reaches the caller.
                string strUrl = ObnezaURLConfig.Pan_share_receiver_list(shareId);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                DownloadFileUrlResult record = jsd.Deserialize<DownloadFileUrlResult>(httpresult.Html);


            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 上传文件信息

        /// <summary>
        /// 上传文件信息
        /// </summary>
        /// <param name="extension">文件扩展名</param>
        /// <param name="chucks">书目，调用者根据(文件大小SIZE/20MB),使用向上取整得到大概书目 </param>
        public bool GetFileUploadInfo(string extension, int chucks, out FileUploadInfoResult record)
        {
            record = null;
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // Following the chucks note, a 45 MB file gives 45 / 20 = 2.25, which rounds up to
                // 3, and a 40 MB file gives exactly 2. No check here keeps chucks positive.
                string strUrl = ObnezaURLConfig.Pan_file_resouce_prepare(extension, chucks);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // The prepared upload details come back in FileUploadInfoResult. The record stays
                // null on any exception.
                record = jsd.Deserialize<FileUploadInfoResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 完结文件上传

        /// <summary>
        /// 完结文件上传
        /// </summary>
        /// <param name="platForm">平台字段 默认为py</param>
        /// <param name="contextId">完结文件上传的服务器返回</param>
        public bool FileUploadComplate(string platForm, string contextId, out FileUploadComplateResult record)
        {
            record = null;
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                httpitem.Method = "get";
                httpitem.ResultType = ResultType.String;

                // platForm is forwarded as given, and the default named in its parameter note is
                // not applied here, so callers must pass it. contextId is the value the server
                // returned for the upload being completed.
                string strUrl = ObnezaURLConfig.Pan_file_upload_complete(platForm, contextId);

                HttpResult httpresult = httphelper.GetHtml(strUrl, httpitem);

                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // true with a null record is possible if the reply body is JSON null, so callers
                // should check both.
                record = jsd.Deserialize<FileUploadComplateResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion

        #region 上传索引文件

        /// <summary>
        /// 上传索引文件
        /// </summary>
        /// <param name="goalDirId">目标文件夹Id</param>
        /// <param name="fileName">文件名</param>
        /// <param name="url">web存储路径</param>
        /// <param name="md5">文件md5</param>
        /// <param name="length">文件大小</param>
        public bool FileIndexUpload(string goalDirId, string fileName, string url, string md5, string length, out FileIndexUploadResult record)
        {
            record = null;
            try
            {
                HttpHelper httphelper = new HttpHelper();
                HttpItem httpitem = _httpitem.Clone() as HttpItem;
                // The only POST in the class. The method is set to post on the clone, and the
                // fields travel in the request body rather than in the URL.
                httpitem.Method = "post";
                httpitem.ResultType = ResultType.String;

                string strUrl = ObnezaURLConfig.Pan_file_uploadafter();

                // Hashtable.Add throws on a repeated key, and the five names here are distinct.
                // Hashtable keeps no insertion order, so the order the fields are written depends
                // on how PostHtml enumerates the table.
                Hashtable parameters = new Hashtable();
                parameters.Add("goalDirId", goalDirId);
                parameters.Add("fileName", fileName);
                parameters.Add("url", url);
                parameters.Add("md5", md5);
                // length travels as a string, so the caller formats the size, e.g. a size of
                // 1048576 is sent as "1048576".
                parameters.Add("length", length);

                // PostHtml receives the URL, the cloned settings and the field table together.
                HttpResult httpresult = httphelper.PostHtml(strUrl, httpitem, parameters);


                JavaScriptSerializer jsd = new JavaScriptSerializer();
                jsd.MaxJsonLength = System.Int32.MaxValue;
                // Parsed like the GET replies. An exception anywhere leaves the record null, logs
                // the failure and returns false.
                record = jsd.Deserialize<FileIndexUploadResult>(httpresult.Html);
            }
            catch (Exception ex)
            {
                ObneZaSkyDrive_Log.WriteLog("接口调用失败, 原因如下：" + ex.ToString());
                return false;
            }
            return true;
        }
        #endregion
    }
}
