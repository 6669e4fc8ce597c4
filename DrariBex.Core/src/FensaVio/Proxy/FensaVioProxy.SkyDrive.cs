/*
 * Wraps the cloud drive service's HTTP endpoints as boolean-returning calls on the partial proxy
 * class. Methods that send fields put them in a Hashtable, take the endpoint URL from
 * XFMainConfig, and post through a new HttpHelper with the class's shared request settings; the
 * rest issue a GET with no fields. Most methods treat a non-200 status as failure. Otherwise they
 * parse the body with JsonHelper into a record handed back through out parameters. Every method
 * catches any exception raised while requesting or parsing, logs it through DrariBex_Core_Log
 * under a method name, and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Collections;
using DrariBex.Core.Data;

using DrariBex.Core.FensaVio.Config;
using DrariBex.Common.Helper;
using DrariBex.Core.Helpers;
using System.Web;
using DrariBex.CustomizationReourses;
using static DrariBex.Core.GardaVia.GardaViaUserManager;
namespace DrariBex.Core.FensaVio.Proxy
{
    public partial class FensaVioProxy
    {
        /// <summary>
        /// 转换成网盘文件或者文件夹
        /// </summary>
        /// <param name="FileIds"></param>
        /// <param name="folderids"></param>
        /// <param name="folderId"></param>
        /// <param name="result"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool TransferToSkyDirve(List<string> FileIds, List<string> folderids, string folderId, out HttpResult result, out HttpShareResultRecord data)
        {
            // Both out values are cleared first, so every early return leaves them defined. When
            // the method stops before sending a request, result stays null.
            data = null;
            result = null;
            try
            {
                // Joins the file ids with commas and no trailing separator. For ["a","b","c"] the
                // loop yields "a,b,c". A null or empty list leaves the string null.
                string strFileIds = null;
                if (FileIds != null && FileIds.Count > 0)
                {
                    int iindex = 0;
                    foreach (string strFileId in FileIds)
                    {
                        if (iindex > 0)
                        {
                            strFileIds += ",";
                        }
                        strFileIds += strFileId;
                        iindex++;
                    }
                }

                // Runs the same join for folder ids, kept apart so that files and folders travel
                // in separate form fields.
                string strFolderIds = null;
                if (folderids != null && folderids.Count > 0)
                {
                    int iindex = 0;
                    foreach (string strFolderId in folderids)
                    {
                        if (iindex > 0)
                        {
                            strFolderIds += ",";
                        }
                        strFolderIds += strFolderId;
                        iindex++;
                    }
                }

                // Both keys are always present in the form, as empty strings when a list gave
                // nothing. So a file-only or folder-only transfer still posts fileIds and
                // folderIds.
                Hashtable ht = new Hashtable();
                if (!string.IsNullOrWhiteSpace(strFileIds))
                {
                    ht.Add("fileIds", strFileIds);
                }
                else
                {
                    ht.Add("fileIds", "");
                }

                if (!string.IsNullOrWhiteSpace(strFolderIds))
                {
                    ht.Add("folderIds", strFolderIds);
                }
                else
                {
                    ht.Add("folderIds", "");
                }

                // If neither join produced text, there is nothing to move and false is returned
                // before any request, with result and data still null. A list holding only
                // whitespace ids, such as [" "], also ends here.
                if (string.IsNullOrWhiteSpace(strFileIds) && string.IsNullOrWhiteSpace(strFolderIds))
                {
                    return false;
                }

                // The destination folderId is added as given, without any check.
                ht.Add("folderId", folderId);

                string url = XFMainConfig.ShiftFileFolderUrl;
                HttpHelper hh = new HttpHelper();
                // result is assigned before the status check, so a caller can read the raw
                // response even when false comes back.
                result = hh.PostHtml(url, HttpItem, ht);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // Success needs HTTP 200 and a JSON status of "1". Any other status falls through
                // to the final false while data keeps the parsed record. A null parse makes the
                // status read throw, and the catch turns that into false.
                data = JsonHelper.FromJson<HttpShareResultRecord>(result.Html);
                if (!string.IsNullOrWhiteSpace(data.status) && data.status == "1")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "TransferToSkyDirve方法执行失败, 原因如下：", "");

                return false;
            }

            return false;
        }

        /// <summary>
        /// 获取网盘容量
        /// </summary>
        /// <param name="totalSize"></param>
        /// <param name="currentSize"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetSkyDirveSize(out double totalSize, out double currentSize, out HttpResult result)
        {
            result = null;
            // Both sizes start at -1. They stay -1 when the request throws or answers with a
            // non-200 status, so callers can tell a failed read from a real zero.
            totalSize = -1;
            currentSize = -1;
            try
            {
                string url = XFMainConfig.GetSpace;
                HttpHelper hh = new HttpHelper();
                // Plain GET with no form fields. Only the shared request settings go with it.
                result = hh.GetHtml(url, HttpItem);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // maxSpace and useSpace are copied into totalSize and currentSize in the units the
                // service reports. A null parse throws on the field access and the catch returns
                // false.
                SkyDriveSize data = JsonHelper.FromJson<SkyDriveSize>(result.Html);
                totalSize = data.maxSpace;
                currentSize = data.useSpace;
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetSkyDirveSize方法执行失败, 原因如下：", "");

                return false;
            }

            return true;
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="strFolderName"></param>
        /// <param name="strfatherFolderId"></param>
        /// <param name="strFolderId"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool CreateFolder(string strFolderName,string strfatherFolderId ,out string strFolderId, out HttpResult result)
        {
            // strFolderId stays null on every false return except when the service sent an id that
            // is blank.
            strFolderId = null;
            result = null;
            try
            {
                // UTF-8 is the encoding passed to UrlEncode for the folder name below.
                Encoding encode = Encoding.UTF8;

                Hashtable ht = new Hashtable();
                ht.Add("parentId",strfatherFolderId);
                // The name is URL-encoded before it goes into the form, so a space becomes "+" and
                // non-ASCII characters become percent escapes. ReNameFolder sends its name without
                // this step.
                ht.Add("folderName", HttpUtility.UrlEncode(strFolderName, encode));

                string url = XFMainConfig.UploadFolderUrl;
                HttpHelper hh = new HttpHelper();
                // result is kept for the caller before the status is examined.
                result = hh.PostHtml(url, HttpItem, ht);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // Takes the new id from data.id whether or not status is "1". With status "1" it
                // is copied directly. With any other status a non-blank id is still copied, so
                // status "0" with id "42" yields "42" and true.
                HttpResultRecord data = JsonHelper.FromJson<HttpResultRecord>(result.Html);
                if (!string.IsNullOrWhiteSpace(data.status) && data.status == "1")
                {
                    strFolderId = data.id;
                }
                else if (!string.IsNullOrWhiteSpace(data.id))
                {
                    strFolderId = data.id;
                }

                // The id, not the status, decides the outcome. A blank id gives false even when
                // status was "1".
                if (string.IsNullOrWhiteSpace(strFolderId))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {

                DrariBex_Core_Log.WriteLog(ex, "CreateFolder方法执行失败, 原因如下：", "");

                return false;
            }
        }

        /// <summary>
        /// 获取文件信息
        /// </summary>
        /// <param name="strFileId"></param>
        /// <param name="data"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetFileInfo(string strFileId, out FileInfoRecord data, out HttpResult result)
        {
            data = null;
            result = null;
            try
            {
                Hashtable ht = new Hashtable();
                // The file id is sent as given, with no blank check.
                ht.Add("fileId", strFileId);

                string url = XFMainConfig.GetFileInfoUrl;
                HttpHelper hh = new HttpHelper();
                result = hh.PostHtml(url, HttpItem, ht);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // The body is parsed as an array and only its first element is kept. An empty or
                // null array leaves data null, yet the method still returns true, so callers must
                // test data before use.
                FileInfoRecord[] datas = JsonHelper.FromJson<FileInfoRecord[]>(result.Html);
                if (datas != null && datas.Length > 0)
                {
                    data = datas[0];
                }
            }
            catch (Exception ex)
            {
                // This log call passes the file id as its third argument, where the other methods
                // here pass an empty string.
                DrariBex_Core_Log.WriteLog(ex, "GetFileInfo方法执行失败, 原因如下：", strFileId);

                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取文件夹信息
        /// </summary>
        /// <param name="strFolderId"></param>
        /// <param name="data"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetFolderInfo(string strFolderId, out FloderInfoRecord data, out HttpResult result)
        {
            result = null;
            data = null;
            try
            {
                Hashtable ht = new Hashtable();
                // The folder id is sent unchecked, in the same single-field form as GetFileInfo.
                ht.Add("folderId", strFolderId);

                string url = XFMainConfig.GetFolderInfoUrl;
                HttpHelper hh = new HttpHelper();
                result = hh.PostHtml(url, HttpItem, ht);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }


                // Follows the same first-element rule as GetFileInfo: an empty array returns true
                // with data null.
                FloderInfoRecord[] datas = JsonHelper.FromJson<FloderInfoRecord[]>(result.Html);
                if (datas != null && datas.Length > 0)
                {
                    data = datas[0];
                }
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetFolderInfo方法执行失败, 原因如下：", "");

                return false;
            }

            return true;
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="folderIds"></param>
        /// <returns></returns>
        public bool RemoveFolder(List<string> folderIds)
        {
            try
            {
                string strFolderIds = null;

                // Joins the ids as "a,b,c". A null or empty list counts as nothing to delete and
                // returns true without any request.
                if (folderIds != null && folderIds.Count > 0)
                {
                    int iindex = 0;
                    foreach (string strFolderId in folderIds)
                    {
                        if (iindex > 0)
                        {
                            strFolderIds += ",";
                        }
                        strFolderIds += strFolderId;
                        iindex++;
                    }
                }
                else
                {
                    return true;
                }

                Hashtable ht = new Hashtable();
                // All ids go in one comma-separated folderIds field, so one request deletes the
                // whole set.
                ht.Add("folderIds", strFolderIds);

                string url = XFMainConfig.DeleteFolderUrl;
                var helper = new HttpHelper();
                // Passes the _httpitem field rather than the HttpItem member used by most other
                // methods; ReNameFolder does the same.
                var result = helper.PostHtml(url, _httpitem, ht);
                // The response body is not read. HTTP 200 alone makes the method return true.
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }



            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "RemoveFolder方法执行失败, 原因如下：", "");

                return false;
            }

            return true;
        }

        /// <summary>
        /// 重命名文件夹
        /// </summary>
        /// <param name="strFolderId"></param>
        /// <param name="strNewFolderName"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool ReNameFolder(string strFolderId, string strNewFolderName, out HttpResult result)
        {
            // result is the only out value here. It stays null if the request throws before
            // returning.
            result = null;
            try
            {
                Hashtable ht = new Hashtable();
                ht.Add("folderId", strFolderId);
                // The new name is put in the form as is, without the UrlEncode step CreateFolder
                // applies.
                ht.Add("folderName", strNewFolderName);

                string url = XFMainConfig.RenameFolderUrl;
                var helper = new HttpHelper();
                result = helper.PostHtml(url, _httpitem, ht);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }


                // Needs status "1" in the parsed record. Any other value reaches the final false,
                // and a null parse throws on the status read and is caught as false.
                HttpResultRecord datas = JsonHelper.FromJson<HttpResultRecord>(result.Html);
                if (!string.IsNullOrWhiteSpace(datas.status) && datas.status == "1")
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "ReNameFolder方法执行失败, 原因如下：", "");

                return false;
            }

            return false;
        }

        /// <summary>
        /// 重命名文件
        /// </summary>
        /// <param name="strFileId"></param>
        /// <param name="strNewFileName"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool ReNameFile(string strFileId, string strNewFileName, out HttpResult result)
        {
            result = null;

            try
            {
                Hashtable ht = new Hashtable();
                ht.Add("fileId", strFileId);
                // The file's new name is sent as given, with no encoding.
                ht.Add("fileName", strNewFileName);

                string url = XFMainConfig.RenameFileUrl;
                var helper = new HttpHelper();
                // The response is handed to the caller through result. The outcome here rests only
                // on the parsed status field that follows.
                result = helper.PostHtml(url, HttpItem, ht);



                // Status "1" means renamed. Any other status falls through to false, and a body
                // that does not parse into a record ends in the catch.
                HttpResultRecord datas = JsonHelper.FromJson<HttpResultRecord>(result.Html);
                if (!string.IsNullOrWhiteSpace(datas.status) && datas.status == "1")
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "ReNameFile方法执行失败, 原因如下：", "");

                return false;
            }

            return false;
        }

        /// <summary>
        /// 剪切或复制文件夹和文件
        /// </summary>
        /// <param name="strFileId">0 剪切，1 复制</param>
        /// <param name="objectType"></param>
        /// <param name="srcId">一个或多个id,带逗号分割</param>
        /// <param name="targetId"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool NetPostFileOrFolder(string strFileId, string objectType, string srcId, string targetId, out HttpShareResultRecord data)
        {
            // data stays null when the request or parse throws.
            data = null;

            try
            {
                Hashtable ht = new Hashtable();
                // The value passed as strFileId is sent as operateType, so it carries the
                // operation code, not a file id. objectType goes through unchanged.
                ht.Add("operateType", strFileId);
                ht.Add("objectType", objectType);
                // srcId is sent exactly as given, so callers build any comma-separated list
                // themselves. TransferToSkyDirve, by contrast, joins a List.
                ht.Add("srcId", srcId);
                ht.Add("targetId", targetId);

                string url = XFMainConfig.CutCopyOperateUrl;
                var helper = new HttpHelper();
                // The response is kept in a local only. The outcome is decided by the parsed
                // status below, not by the HTTP status.
                HttpResult result = helper.PostHtml(url, HttpItem, ht);

                // data keeps the parsed record even when its status is not "1", so callers can
                // read the service's reply after a false return.
                data = JsonHelper.FromJson<HttpShareResultRecord>(result.Html);
                if (!string.IsNullOrWhiteSpace(data.status) && data.status == "1")
                {
                    return true;
                }
            }
            catch (Exception ex)
            {

                DrariBex_Core_Log.WriteLog(ex, "NetPostFileOrFolder方法执行失败, 原因如下：", "");

                return false;
            }
            return false;
        }

        /// <summary>
        /// 清空回收站
        /// </summary>
        /// <returns></returns>
        public bool ClearRecycle()
        {
            try
            {
                string url = XFMainConfig.ClearRecycleUrl;
                var helper = new HttpHelper();
                // A GET with no fields that only checks for HTTP 200. The body is ignored, so true
                // means the request was answered with 200.
                HttpResult result = helper.GetHtml(url, HttpItem);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }


            }

            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "ClearRecycle方法执行失败, 原因如下：", "");

                return false;
            }


            return true;
        }

        /// <summary>
        /// 恢复回收站
        /// </summary>
        /// <param name="FileIds"></param>
        /// <returns></returns>
        public bool RestoreRecycle(List<string> FileIds)
        {
            try
            {
                string strFileIds = null;

                // Joins ids as "a,b,c". A null or empty list returns true without a request, as in
                // RemoveFolder.
                if (FileIds != null && FileIds.Count > 0)
                {
                    int iindex = 0;
                    foreach (string strFileId in FileIds)
                    {
                        if (iindex > 0)
                        {
                            strFileIds += ",";
                        }
                        strFileIds += strFileId;
                        iindex++;
                    }
                }
                else
                {
                    return true;
                }

                Hashtable ht = new Hashtable();
                ht.Add("fileIds", strFileIds);

                string url = XFMainConfig.RestoreRecycleUrl;
                var helper = new HttpHelper();
                // The joined ids are posted in the single fileIds field.
                HttpResult result = helper.PostHtml(url, HttpItem, ht);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // state is tested for null before its status is read. A null parse therefore
                // reaches the final false instead of throwing, and only status "1" counts as
                // restored.
                RecycleStateRecord state = JsonHelper.FromJson<RecycleStateRecord>(result.Html);
                if (state != null)
                {
                    if (state.status == "1")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "RestoreRecycle方法执行失败, 原因如下：", "");

                return false;
            }

            return false;
        }

        /// <summary>
        /// 返回上传文件夹目录树
        /// </summary>
        /// <param name="result"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool GetDocumentFolderTree(out HttpResult result, out UploadFolderRecord[] data)
        {
            // Both out values start null. result is filled once the GET returns, before its status
            // is checked.
            data = null;
            result = null;
            try
            {
                string url = XFMainConfig.GetDocumentFolderTreeUrl;
                var helper = new HttpHelper();
                result = helper.GetHtml(url, HttpItem);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // The parsed array is passed on with no length check, so an empty array still
                // returns true.
                data = JsonHelper.FromJson<UploadFolderRecord[]>(result.Html);

                return true;

            }
            catch (Exception ex)
            {
                // Failures are logged under the name GetUploadDocumentTree, so search the log for
                // that text rather than this method's name.
                DrariBex_Core_Log.WriteLog(ex, "GetUploadDocumentTree方法执行失败, 原因如下：", "");

                return false;
            }

        }

        /// <summary>
        /// 获取我共享的文件分页数据
        /// </summary>
        /// <param name="icurrentPage"></param>
        /// <param name="ilimit"></param>
        /// <param name="strOrderby"></param>
        /// <param name="strSequence"></param>
        /// <param name="strOppositeUserId"></param>
        /// <param name="data"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetMySharedFiles(int icurrentPage, int ilimit, string strOrderby, string strSequence, string strOppositeUserId, out RecvFileListInfo data, out HttpResult result)
        {
            // In this method result is never assigned and is always null on return. The response
            // is only held in the local httpResult.
            result = null;
            data = null;
            try
            {
                Hashtable ht = new Hashtable();
                // Page, limit, orderby and sequence are always sent exactly as passed, with no
                // range check on page or limit.
                ht.Add("page", icurrentPage);
                ht.Add("limit", ilimit);
                ht.Add("orderby", strOrderby);
                ht.Add("sequence", strSequence);
                // oppositeUserId is left out entirely when blank, so no key is sent rather than an
                // empty one.
                if (!string.IsNullOrWhiteSpace(strOppositeUserId))
                {
                    ht.Add("oppositeUserId", strOppositeUserId);
                }

                string url = XFMainConfig.GetMySharedFilesForPageUrl;
                var helper = new HttpHelper();
                HttpResult httpResult = helper.PostHtml(url, HttpItem, ht);
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // data holds whatever page was parsed. True only means HTTP 200, not that any
                // items came back.
                data = JsonHelper.FromJson<RecvFileListInfo>(httpResult.Html);

            }
            catch (Exception ex)
            {

                DrariBex_Core_Log.WriteLog(ex, "GetMySharedFiles方法执行失败, 原因如下：", "");

                return false;
            }

            return true;

        }

        /// <summary>
        /// 获取我收到的文件分页数据
        /// </summary>
        /// <param name="icurrentPage"></param>
        /// <param name="ilimit"></param>
        /// <param name="strOrderby"></param>
        /// <param name="strSequence"></param>
        /// <param name="strFilterType"></param>
        /// <param name="strOppositeUserId"></param>
        /// <param name="data"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetMyReceivedFiles(int icurrentPage, int ilimit, string strOrderby, string strSequence, string strFilterType, string strOppositeUserId, out RecvFileListInfo data, out HttpResult result)
        {
            // As in GetMySharedFiles, result is never assigned here and stays null.
            result = null;
            data = null;
            try
            {
                Hashtable ht = new Hashtable();
                ht.Add("page", icurrentPage);
                ht.Add("limit", ilimit);
                ht.Add("orderby", strOrderby);
                ht.Add("sequence", strSequence);
                // filterType and oppositeUserId are each omitted when blank, while the four paging
                // fields are always sent.
                if (!string.IsNullOrWhiteSpace(strFilterType))
                {
                    ht.Add("filterType", strFilterType);
                }

                if (!string.IsNullOrWhiteSpace(strOppositeUserId))
                {
                    ht.Add("oppositeUserId", strOppositeUserId);
                }

                string url = XFMainConfig.GetMyRecvivedFilesForPageUrl;
                var helper = new HttpHelper();
                HttpResult httpResult = helper.PostHtml(url, HttpItem, ht);
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // Gives true after any 200 response, with data possibly null or empty.
                data = JsonHelper.FromJson<RecvFileListInfo>(httpResult.Html);


            }
            catch (Exception ex)
            {

                DrariBex_Core_Log.WriteLog(ex, "GetMyReceivedFiles方法执行失败, 原因如下：", "");

                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取回收站文件分页数据
        /// </summary>
        /// <param name="icurrentPage"></param>
        /// <param name="ilimit"></param>
        /// <param name="strOrderby"></param>
        /// <param name="strSequence"></param>
        /// <param name="data"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetRecycleFiles(int icurrentPage, int ilimit, string strOrderby, string strSequence, out RecvFileListInfo data, out HttpResult result)
        {
            // result is never assigned in this method either. Only the local httpResult holds the
            // response.
            result = null;
            data = null;
            try
            {
                // Only the four paging fields are sent, with no filter or folder field.
                Hashtable ht = new Hashtable();
                ht.Add("page", icurrentPage);
                ht.Add("limit", ilimit);
                ht.Add("orderby", strOrderby);
                ht.Add("sequence", strSequence);

                string url = XFMainConfig.GetRecycleFileListForPageUrl;
                var helper = new HttpHelper();
                HttpResult httpResult = helper.PostHtml(url, HttpItem, ht);
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // Parsed into the same RecvFileListInfo page type used by the shared and received
                // lists.
                data = JsonHelper.FromJson<RecvFileListInfo>(httpResult.Html);


            }
            catch (Exception ex)
            {

                DrariBex_Core_Log.WriteLog(ex, "GetRecycleFiles方法执行失败, 原因如下：", "");

                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取我的文档分页数据
        /// </summary>
        /// <param name="strfolderId"></param>
        /// <param name="icurrentPage"></param>
        /// <param name="ilimit"></param>
        /// <param name="strOrderby"></param>
        /// <param name="strSequence"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool GetMyDocumentFiles(string strfolderId, int icurrentPage, int ilimit, string strOrderby, string strSequence, out RecvFileListInfo data)
        {
            // This overload has no HttpResult out parameter, so callers see only true or false and
            // the parsed page.
            data = null;
            try
            {
                Hashtable ht = new Hashtable();
                // Any value other than the literal "document" is sent as folderId, including null,
                // which does not equal "document".
                if (strfolderId != "document")//传入document 表示取根目录数据
                {
                    ht.Add("folderId", strfolderId);
                }
                ht.Add("page", icurrentPage);
                ht.Add("limit", ilimit);
                ht.Add("orderby", strOrderby);
                ht.Add("sequence", strSequence);

                string url = XFMainConfig.GetMyDocumentFileFoldersForPageUrl;
                var helper = new HttpHelper();
                HttpResult result = helper.PostHtml(url, HttpItem, ht);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // The page is parsed as a RecvFileListInfo, the same shape as the other listing
                // calls.
                data = JsonHelper.FromJson<RecvFileListInfo>(result.Html);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetMyDocumentFiles方法执行失败, 原因如下：", "");

                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取不同类型的我的文档分页数据
        /// </summary>
        /// <param name="icurrentPage"></param>
        /// <param name="ilimit"></param>
        /// <param name="strOrderby"></param>
        /// <param name="strSequence"></param>
        /// <param name="strType"></param>
        /// <param name="data"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetFilesForType(int icurrentPage, int ilimit, string strOrderby, string strSequence, string strType, out RecvFileListInfo data, out HttpResult result)
        {
            // result is never assigned here and stays null on return.
            result = null;
            data = null;
            try
            {
                Hashtable ht = new Hashtable();
                ht.Add("page", icurrentPage);
                ht.Add("limit", ilimit);
                ht.Add("orderby", strOrderby);
                ht.Add("sequence", strSequence);

                // strType picks the endpoint through XFMainConfig.GetFilesForTypeUrl. It never
                // appears as a form field.
                string url = XFMainConfig.GetFilesForTypeUrl(strType);
                var helper = new HttpHelper();
                HttpResult httpResult = helper.PostHtml(url, HttpItem, ht);
                if (httpResult.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                data = JsonHelper.FromJson<RecvFileListInfo>(httpResult.Html);
            }
            catch (Exception ex)
            {


                // Failures are logged as GetFilesForPage, not under this method's name.
                DrariBex_Core_Log.WriteLog(ex, "GetFilesForPage方法执行失败, 原因如下：", "");

                return false;
            }

            return true;
        }

        /// <summary>
        /// 清除未传输成功的文件
        /// </summary>
        /// <returns></returns>
        public bool ClearUnfinishedFiles()
        {
            try
            {
                string url = XFMainConfig.ClearUnfinishedUrl;
                var helper = new HttpHelper();
                // A GET with no fields. Only HTTP 200 is checked and the body is not read.
                HttpResult result = helper.GetHtml(url, HttpItem);
                if (result.StatusCode != HttpStatusCode.OK)
                {

                    return false;
                }


            }

            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "ClearUnfinishedFiles方法执行失败, 原因如下：", "");

                return false;
            }

            return true;
        }

        /// <summary>
        /// 搜索文件
        /// </summary>
        /// <param name="strSearchtxt"></param>
        /// <param name="icurrentPage"></param>
        /// <param name="ilimit"></param>
        /// <param name="strOrderby"></param>
        /// <param name="strSequence"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool SearchFiles(string strSearchtxt, int icurrentPage, int ilimit, string strOrderby, string strSequence, out RecvFileListInfo data)
        {
            data = null;
            try
            {
                Hashtable ht = new Hashtable();
                // searchParam is left out when blank, so an empty search posts only the paging
                // fields.
                if (!string.IsNullOrWhiteSpace(strSearchtxt))
                {
                    ht.Add("searchParam", strSearchtxt);
                }
                ht.Add("page", icurrentPage);
                ht.Add("limit", ilimit);
                ht.Add("orderby", strOrderby);
                ht.Add("sequence", strSequence);


                string url = XFMainConfig.SearchFilesUrl;
                var helper = new HttpHelper();
                HttpResult result = helper.PostHtml(url, HttpItem, ht);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // Returns true after any 200 response, with data holding the parsed result page.
                data = JsonHelper.FromJson<RecvFileListInfo>(result.Html);


            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "SearchFiles方法执行失败, 原因如下：", "");

                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取快速过滤条件
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool GetFilterFiles(out FilterRecord[] data)
        {
            data = null;
            try
            {
                // A GET with no form fields. The response body holds a wrapper object around the
                // filter list.
                string url = XFMainConfig.GetFiltersFilesUrl;
                var helper = new HttpHelper();
                HttpResult result = helper.GetHtml(url, HttpItem);
                if (result.StatusCode != HttpStatusCode.OK)
                {

                    return false;
                }
                // Only the wrapper's filters array is handed out. A null wrapper leaves data null
                // and the method still returns true.
                FilterRecordJson data1 = JsonHelper.FromJson<FilterRecordJson>(result.Html);
                if (data1 != null)
                {
                    data = data1.filters;
                }


            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetFilterFiles方法执行失败, 原因如下：", "");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取下载文件信息
        /// </summary>
        /// <param name="folderIds"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool GetFileInfoList(List<string> folderIds, out DownLoadFileInfoResult data)
        {
            data = null;
            // Checked before the try: a null or empty list returns false at once. The join below
            // therefore always sees at least one id, and TrimEnd never runs on null.
            if (folderIds == null || folderIds.Count == 0)
            {
                return false;
            }

            try
            {
                Hashtable ht = new Hashtable();


                string strFolderIds = null;

                foreach (string strFolderId in folderIds)
                {
                    // Each id gets a trailing comma and TrimEnd strips the end, so ["x","y"] gives
                    // "x,y," and then "x,y". TrimEnd removes every trailing comma, so a trailing
                    // empty id vanishes: ["x",""] ends as "x".
                    strFolderIds += strFolderId + ",";

                }

                strFolderIds = strFolderIds.TrimEnd(',');


                // fileIds is always posted empty, so only the given folders are queried. ds and
                // limit are fixed at 0 and 1000 and cannot be set by callers.
                ht.Add("fileIds", "");
                ht.Add("folderIds", strFolderIds);
                ht.Add("ds", 0);
                ht.Add("limit", 1000);


                string url = XFMainConfig.GetDownloadFileInfoUrl;
                var helper = new HttpHelper();
                HttpResult result = helper.PostHtml(url, HttpItem, ht);
                if (result.StatusCode != HttpStatusCode.OK)
                {

                    return false;
                }

                data = JsonHelper.FromJson<DownLoadFileInfoResult>(result.Html);

                // Only a null parse or status "0" counts as failure. Any other status, blank
                // included, returns true.
                if (data == null || data.status == "0")
                {
                    return false;
                }


            }
            catch (Exception ex)
            {


                DrariBex_Core_Log.WriteLog(ex, "GetFileInfoList方法执行失败, 原因如下：", "");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 生产公开链接和分享链接
        /// </summary>
        /// <param name="strFileId"></param>
        /// <param name="bPublic"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool CreatePublicPrivateShare(string strFileId, bool bPublic, out HttpShareResultRecord result)
        {
            result = null;
            // A blank id returns false before any request, leaving result null.
            if (string.IsNullOrWhiteSpace(strFileId))
            {
                return false;
            }
            try
            {
                Hashtable ht = new Hashtable();
                ht.Add("fileId", strFileId);

                // bPublic true sends encrypt "0" and false sends "1". A public link is requested
                // unencrypted and a private one encrypted.
                if (bPublic)
                {
                    ht.Add("encrypt", "0");
                }
                else
                {
                    ht.Add("encrypt", "1");
                }

                string url = XFMainConfig.CreatePublicShareUrl;
                var helper = new HttpHelper();
                // The HTTP response stays local. The out parameter result receives the parsed
                // share record instead.
                HttpResult result1 = helper.PostHtml(url, HttpItem, ht);
                if (result1.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }


                result = JsonHelper.FromJson<HttpShareResultRecord>(result1.Html);

                if (result != null)
                {
                    // All four conditions must hold before the link is rewritten. The url contains
                    // HttpServerIP, SkyDrivePTContext equals "/lexueserver", SchoolNo is not "dx",
                    // and the login info has a non-blank schoolNorrolixUrl.
                    if (result.url != null &&
                        result.url.Contains(SettingsFactory.CurrentSettings.HttpServerIP) &&
                        SettingsFactory.CurrentSettings.SkyDrivePTContext == "/lexueserver"
                        && SettingsFactory.CurrentSettings.SchoolNo !="dx"&& !string.IsNullOrWhiteSpace(GardaViaMnger.NorrolixLoginInfo.schoolNorrolixUrl))//官方域名替换成乐学域名
                    {
                        // Replace swaps every occurrence of the server string. If HttpServerIP is
                        // S and schoolNorrolixUrl is T, a url reading "S/share/1" becomes
                        // "T/share/1".
                        result.url = result.url.Replace(SettingsFactory.CurrentSettings.HttpServerIP, GardaViaMnger.NorrolixLoginInfo.schoolNorrolixUrl);
                    }
                }


            }

            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "CreatePublicShare方法执行失败, 原因如下：", "");

                return false;
            }

            // Returns true after any 200 response, even when the parse gave a null record, so
            // callers check result.
            return true;
        }

        /// <summary>
        /// 获取文件转换状态
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool GetTransformInfo(string fileId, out TransformStatusData data)
        {
            data = null;
            // A blank id returns false without a request, leaving data null.
            if (string.IsNullOrWhiteSpace(fileId))
            {
                return false;
            }
            try
            {
                Hashtable ht = new Hashtable();
                ht.Add("fileId", fileId);

                string url = XFMainConfig.GetTransformInfoUrl;
                HttpHelper hh = new HttpHelper();
                HttpResult result = hh.PostHtml(url, HttpItem, ht);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // True means the status request succeeded, not that conversion finished. The
                // caller reads the state from data.
                data = JsonHelper.FromJson<TransformStatusData>(result.Html);
            }
            catch (Exception ex)
            {
                DrariBex_Core_Log.WriteLog(ex, "GetTransformInfo方法执行失败, 原因如下：", "");

                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取资源库文件夹
        /// </summary>
        /// <param name="strParentId"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool GetResLibFolder(string strParentId, out ResLibFolderRecord data)
        {
            data = null;
            try
            {
                HttpHelper hh = new HttpHelper();
                HttpResult result = null;
                // Both branches post to the same URL. A null, empty or whitespace parentId is sent
                // as an empty string; any other id is sent as given.
                if (!string.IsNullOrWhiteSpace(strParentId))
                {
                    Hashtable ht = new Hashtable();
                    ht.Add("parentId", strParentId);
                    result = hh.PostHtml(XFMainConfig.GetResLibFolderTreeUrl, HttpItem, ht);
                }
                else
                {
                    Hashtable ht = new Hashtable();
                    ht.Add("parentId", "");
                    result = hh.PostHtml(XFMainConfig.GetResLibFolderTreeUrl, HttpItem, ht);
                }
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // The parsed folder record is returned as is. True after HTTP 200 even if it is
                // null.
                data = JsonHelper.FromJson<ResLibFolderRecord>(result.Html);

            }
            catch (Exception ex)
            {

                DrariBex_Core_Log.WriteLog(ex, "GetResLibFolder方法执行失败, 原因如下：", "");

                return false;
            }

            return true;
        }

        /// <summary>
        /// 上传文件类型过滤
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool GetUploadFilterTypes(out ResLibFilterType data)
        {
            data = null;
            try
            {

                HttpHelper hh = new HttpHelper();
                // A GET with no fields to the upload filter-type endpoint.
                HttpResult result = hh.GetHtml(XFMainConfig.GetUploadFilterTypesUrl, HttpItem);
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                // data receives the parsed filter types. A 200 response returns true whatever it
                // contains.
                data = JsonHelper.FromJson<ResLibFilterType>(result.Html);

            }
            catch (Exception ex)
            {

                DrariBex_Core_Log.WriteLog(ex, "GetUploadFilterTypes方法执行失败, 原因如下：", "");

                return false;
            }

            return true;
        }



    }
}
