/*
 * Pages through the files of one file type for the shared instance. RefreshMyFilesForType requests
 * page 1 from FensaVioProxy.GetFilesForType on the calling thread, stores the total page and file
 * counts and raises RefreshList. GetMyFilesForType fetches each later page on a background thread
 * and raises AddNewItemsToList. No later page is requested until a refresh stores a page count of
 * at least 2. The caller passes the file type and sort settings to each call, and both methods
 * send busy messages through XMessageManager around their work.
 */
using System;
using System.Collections.Generic;
using DrariBex.SkyDrive.Core;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.Helpers;
using System.Threading;
using DrariBex.Core.Data;
using DrariBex.Core.XMessage;

namespace DrariBex.SkyDrive.ViewModel
{
    public class MyFilesForTypeManager
    {
        /// <summary>
        /// Single shared instance, which the private constructor enforces, so iRecvTotalPage and
        /// iTotalPage are common to all callers.
        /// </summary>
        public static readonly MyFilesForTypeManager Mnger = new MyFilesForTypeManager();

        /// <summary>
        /// 接收的当前分页数
        /// </summary>
        public int iRecvTotalPage;
        /// <summary>
        /// 收到的文件列表的总共页数
        /// </summary>
        public int iTotalPage;
        /// <summary>
        /// 收到的总记录数
        /// </summary>
        public int iTotalFilesCount;

        /// <summary>
        /// 启动刷新列表
        /// </summary>
        public event Action<int, IEnumerable<ItemModel>> RefreshList;
        /// <summary>
        /// 加多新项目到当前列表中
        /// </summary>
        public event Action<int, IEnumerable<ItemModel> > AddNewItemsToList;

        private Thread th;


        /// <summary>
        /// 默认为50
        /// </summary>
        public int ilimit = 50;
        private MyFilesForTypeManager()
        {
        }

        public void GetMyFilesForType(SortBy sortby, SortForward sortforward, string strFileType)
        {
            // Only one page load runs at a time. A call made while the worker is alive returns at
            // once without queuing.
            if (th != null && th.IsAlive)
            {
                return;
            }
            th = new Thread(new ThreadStart(() =>
            {
                try
                {
                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(true);
                    // iTotalPage is 0 until a refresh returns files, and with a single page the
                    // refresh already delivered everything.
                    if (iTotalPage < 2)
                    {
                        XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                        return;
                    }
                    // Stops once the last page is received. Example: with iTotalPage 4 and
                    // iRecvTotalPage 2, the counter becomes 3 and page 3 is fetched.
                    if (iRecvTotalPage >= iTotalPage)
                    {
                        XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                        return;
                    }
                    RecvFileListInfo recvinfo;
                    HttpResult result;
                    // The counter advances before the request, so a request that throws or returns
                    // nothing still counts that page.
                    iRecvTotalPage++;
                    FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);

                    // The file type comes from this call, not from the refresh. Passing a
                    // different type here continues the counter of the last refresh.
                    proxy.GetFilesForType(iRecvTotalPage, ilimit, SortConverter.GetSortBy(sortby),
                        SortConverter.GetSortFor(sortforward), strFileType, out recvinfo, out result);
                    // Results are appended with the server's total count. A null reply or null
                    // file list raises no event.
                    if (recvinfo != null && recvinfo.files != null)
                    {
                        //加入列表
                        List<ItemModel> files = new List<ItemModel>();
                        foreach (FileInfoRecord file in recvinfo.files)
                        {
                            files.Add(ItemModelFactory.GetFileModel(file.id, file.fileName, file.fileSize, file.fileType,file.scrq));
                        }
                        if (AddNewItemsToList != null)
                        {



                            AddNewItemsToList(recvinfo.totalCount, files);
                        }
                        XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                    }
                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                }
                catch
                {
                    // Exceptions from the proxy, the factory or a handler are swallowed, and only
                    // the busy state is cleared.
                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                }
            }));
            // AddNewItemsToList handlers run on this worker thread.
            th.Start();
        }

        /// <summary>
        /// 刷新某类的文件列表
        /// </summary>
        /// <param name="sortby"></param>
        /// <param name="sortforward"></param>
        /// <param name="strFileType"></param>
        public void RefreshMyFilesForType(SortBy sortby, SortForward sortforward, string strFileType)
        {
            // A refresh always restarts at page 1 and runs synchronously on the calling thread.
            iRecvTotalPage = 1;
            try
            {
                XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(true);
                RecvFileListInfo recvInfo;
                HttpResult result;
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);

                proxy.GetFilesForType(iRecvTotalPage, ilimit, SortConverter.GetSortBy(sortby),
                    SortConverter.GetSortFor(sortforward), strFileType, out recvInfo, out result);

                // Totals are updated only when both the reply and its file list are present.
                // Otherwise iTotalPage keeps its previous value.
                if (recvInfo!=null&&recvInfo.files != null)
                {
                    iTotalPage=recvInfo.totalpages;
                    iTotalFilesCount = recvInfo.totalCount;
                    //加入列表
                    List<ItemModel> files = new List<ItemModel>();
                    foreach (FileInfoRecord file in recvInfo.files)
                    {
                        files.Add(ItemModelFactory.GetFileModel(file.id, file.fileName, file.fileSize, file.fileType,file.scrq));
                    }
                    if (RefreshList != null)
                    {
                        RefreshList(recvInfo.totalCount, files);
                    }
                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                }
                else
                {
                    if (RefreshList != null)
                    {
                        // With no reply or no file list, RefreshList gets a count of 0 and a null
                        // list, not an empty one, so handlers must accept null.
                        RefreshList(0,null);
                    }
                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                }
            }
            catch
            {
                XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
            }
        }
    }
}
