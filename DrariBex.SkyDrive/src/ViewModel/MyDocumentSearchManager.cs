/*
 * Pages through search results for the shared instance. RefreshMyDocumentFiles fetches page 1 from
 * FensaVioProxy on the calling thread, stores the total page and file counts and raises
 * RefreshList. GetMyDocumentFiles then fetches each later page on a background thread and raises
 * AddNewItemsToList. Until a refresh stores a page count, iTotalPage stays 0 and no further page
 * is loaded. Both methods send busy messages through XMessageManager around their work. The paging
 * counters are shared fields that the caller's thread and the worker thread both read and write.
 */
using System;
using System.Collections.Generic;
using DrariBex.Core.Data;
using DrariBex.SkyDrive.Core;
using DrariBex.Core.Helpers;
using System.Threading;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.XMessage;

namespace DrariBex.SkyDrive.ViewModel
{
    public class MyDocumentSearchManager
    {
        /// <summary>
        /// Single shared instance, which the private constructor enforces, so the paging fields
        /// below are common to every caller.
        /// </summary>
        public static readonly MyDocumentSearchManager Mnger = new MyDocumentSearchManager();
        public string strSearchtxt;
        /// <summary>
        /// 接收的当前分页数
        /// </summary>
        public int iRecvTotalPage;
        /// <summary>
        /// 收到的文件列表的总共页数
        /// </summary>
        public int iTotalPage;
        public int iTotalFilesCount;
        /// <summary>
        /// 刷新我的文件，一般是开始搜索时触发
        /// </summary>
        public event Action<int, IEnumerable<ItemModel>> RefreshList;
        /// <summary>
        /// 下载新文件列表
        /// </summary>
        public event Action<int, IEnumerable<ItemModel>> AddNewItemsToList;

        private Thread th;

        /// <summary>
        /// 默认为50
        /// </summary>
        public int ilimit = 50;
        private MyDocumentSearchManager()
        {
        }
        public void GetMyDocumentFiles(string strSearchtxt, SortBy sortby, SortForward sortforward)
        {
            // A search text that differs from the last refreshed one resets paging to zero. The
            // field itself is assigned only in RefreshMyDocumentFiles, and the worker below sends
            // the parameter value.
            if (this.strSearchtxt != strSearchtxt)
            {
                iRecvTotalPage = 0;
            }
            // Only one page load runs at a time. A call made while the previous worker is still
            // alive is dropped, not queued.
            if (th != null && th.IsAlive)
            {
                return;
            }
            th = new Thread(new ThreadStart(() =>
            {
                try
                {
                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(true);
                    // With fewer than two pages, the refresh has already delivered every result,
                    // so nothing more is requested.
                    if (iTotalPage < 2)
                    {
                        XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                        return;
                    }
                    // Stops after the last page. Example: with iTotalPage 3, an iRecvTotalPage of
                    // 3 returns here, while 2 advances to 3 and fetches page 3.
                    if (iRecvTotalPage >= iTotalPage)//避免无穷补刷
                    {
                        XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                        return;
                    }
                    RecvFileListInfo recvinfo;
                    // The counter advances before the request, so a page whose request throws or
                    // returns nothing still counts as received.
                    iRecvTotalPage++;

                    FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                    proxy.SearchFiles(strSearchtxt, iRecvTotalPage, ilimit, SortConverter.GetSortBy(sortby),
                                    SortConverter.GetSortFor(sortforward), out recvinfo);

                    // Results are appended with the server's total count. When the reply or its
                    // file list is null, no event is raised.
                    if (recvinfo != null && recvinfo.files != null)
                    {
                        //加入列表
                        List<ItemModel> files = new List<ItemModel>();
                        foreach (FileInfoRecord file in recvinfo.files)
                        {
                            files.Add(ItemModelFactory.GetFileModel(file.id, file.fileName, file.fileSize, file.fileType, file.scrq));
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
                    // Any exception from the proxy, the factory or a handler is swallowed here,
                    // and the busy state is only cleared.
                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                }
            }));
            // AddNewItemsToList handlers run on this worker thread, not on the caller's thread.
            th.Start();

        }
        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="strSearchtxt"></param>
        /// <param name="sortby"></param>
        /// <param name="sortforward"></param>
        public void RefreshMyDocumentFiles(string strSearchtxt, SortBy sortby, SortForward sortforward)
        {
            // A refresh always restarts at page 1 and blocks the calling thread until the reply
            // arrives.
            iRecvTotalPage = 1;
            this.strSearchtxt = strSearchtxt;
            try
            {
                XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(true);
                RecvFileListInfo recvInfo;
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                proxy.SearchFiles(strSearchtxt, iRecvTotalPage, ilimit, SortConverter.GetSortBy(sortby),
                                    SortConverter.GetSortFor(sortforward), out recvInfo);

                if (recvInfo != null)
                {
                    // Totals change only when a reply arrives. With a null reply, the previous
                    // iTotalPage remains and still governs GetMyDocumentFiles.
                    iTotalPage = recvInfo.totalpages;
                    iTotalFilesCount = recvInfo.totalCount;
                }
                List<ItemModel> files = new List<ItemModel>();
                if (recvInfo != null && recvInfo.files != null)
                {
                    //加入列表

                    foreach (FileInfoRecord file in recvInfo.files)
                    {
                        files.Add(ItemModelFactory.GetFileModel(file.id, file.fileName, file.fileSize, file.fileType, file.scrq));
                    }
                }
                if (RefreshList != null)
                {
                    // RefreshList is raised even without a reply, then with count 0 and an empty
                    // list, so subscribers can clear their view.
                    RefreshList(recvInfo != null ? recvInfo.totalCount : 0, files);
                }
                XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
            }
            catch
            {
                XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
            }
        }
    }
}
