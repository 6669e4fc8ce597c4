/*
 * Loads the recycle-bin listing page by page from the server and hands the results to subscribers
 * through two events. RefreshRecycleFiles runs on the caller's thread, requests page 1, stores the
 * total page and item counts, and raises RefreshList. GetRecycleFiles then fetches one more page
 * per call on a background thread and raises AddNewItemsToList, relying on the counts set by the
 * refresh. Both methods bracket their work with busy-state messages and set the busy state back to
 * false when an exception occurs.
 */
using System;
using System.Collections.Generic;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.SkyDrive.Core;
using System.Threading;
using DrariBex.Core.XMessage;
using SortBy = DrariBex.SkyDrive.Core.SortBy;
using SortForward = DrariBex.SkyDrive.Core.SortForward;

namespace DrariBex.SkyDrive.ViewModel
{
    public class RecycleManager
    {
        /// <summary>
        /// Single shared instance. The private constructor prevents creating others.
        /// </summary>
        public static readonly RecycleManager Mnger = new RecycleManager();

        /// <summary>
        /// Paging state shared by both loaders. iRecvTotalPage is the last page requested, and
        /// iTotalPage and iTotalFilesCount come from the most recent refresh response.
        /// </summary>
        public int iRecvTotalPage;
        public int iTotalPage;
        public int iTotalFilesCount;

        public event Action<int, IEnumerable<ItemModel>> RefreshList;
        public event Action<int, IEnumerable<ItemModel>> AddNewItemsToList;

        private Thread th;
        /// <summary>
        /// Page size sent with every request.
        /// </summary>
        public int ilimit = 50;

        private RecycleManager()
        {
        }

        /// <summary>
        /// Requests the next page in the background. A call made while the previous worker thread
        /// is still running is dropped, not queued.
        /// </summary>
        public void GetRecycleFiles(SortBy sortby, SortForward sortforward)
        {
            if (th != null && th.IsAlive)
            {
                return;
            }
            th = new Thread(new ThreadStart(() =>
            {
                try
                {
                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(true);
                    // Until a refresh has set iTotalPage to 2 or more, there is no further page to
                    // load.
                    if (iTotalPage < 2)
                    {
                        XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                        return;
                    }
                    if (iRecvTotalPage >= iTotalPage)
                    {
                        XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                        return;
                    }

                    RecvFileListInfo recvFileInfo = null;
                    HttpResult httpresult = null;
                    // The counter is advanced before the request, so the requested page is the
                    // next one. With iTotalPage 3 after a refresh, successive calls fetch pages 2
                    // and 3, and the third call returns at the check above.
                    iRecvTotalPage++;
                    FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                    proxy.GetRecycleFiles(iRecvTotalPage, ilimit, SortConverter.GetSortBy(sortby), SortConverter.GetSortFor(sortforward), out recvFileInfo, out httpresult);
                    if (recvFileInfo != null)
                    {
                        List<ItemModel> files = new List<ItemModel>();
                        if (recvFileInfo.files != null && recvFileInfo.files.Length > 0)
                        {
                            foreach (var item in recvFileInfo.files)
                            {
                                files.Add(ItemModelFactory.GetFileModel(item.id, item.fileName, item.fileSize, item.fileType, item.scrq));
                            }
                        }
                        if (recvFileInfo.folders != null && recvFileInfo.folders.Length > 0)
                        {
                            foreach (var item in recvFileInfo.folders)
                            {
                                files.Add(ItemModelFactory.GetFolderModel(item.id, item.folderName, item.scrq));
                            }
                        }

                        // This event is raised on the worker thread, so handlers that touch
                        // UI-bound collections need to marshal back to the UI thread.
                        if (AddNewItemsToList != null)
                        {
                            AddNewItemsToList(recvFileInfo.totalCount, files);
                        }

                        XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                    }

                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                }
                catch
                {
                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                }
            }));
            th.Start();
        }

        /// <summary>
        /// Reloads page 1 synchronously and resets the paging counters from the response, so later
        /// GetRecycleFiles calls continue from page 2.
        /// </summary>
        public void RefreshRecycleFiles(SortBy sortby, SortForward sortforward)
        {
            this.iRecvTotalPage = 1;
            try
            {
                XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(true);
                RecvFileListInfo recvFileInfo = null;
                HttpResult httpresult = null;
                FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                proxy.GetRecycleFiles(this.iRecvTotalPage, ilimit, SortConverter.GetSortBy(sortby), SortConverter.GetSortFor(sortforward), out recvFileInfo, out httpresult);
                if (recvFileInfo != null)
                {
                    // These totals set the limits for GetRecycleFiles.
                    this.iTotalPage = recvFileInfo.totalpages;
                    this.iTotalFilesCount = recvFileInfo.totalCount;
                    List<ItemModel> files = new List<ItemModel>();
                    if (recvFileInfo.files != null && recvFileInfo.files.Length > 0)
                    {
                        foreach (var item in recvFileInfo.files)
                        {
                            // Files are listed first and folders after them, in the order the
                            // server returned each group.
                            files.Add(ItemModelFactory.GetFileModel(item.id, item.fileName, item.fileSize, item.fileType, item.scrq));
                        }
                    }
                    if (recvFileInfo.folders != null && recvFileInfo.folders.Length > 0)
                    {
                        foreach (var item in recvFileInfo.folders)
                        {
                            files.Add(ItemModelFactory.GetFolderModel(item.id, item.folderName, item.scrq));
                        }
                    }
                    if (RefreshList != null)
                    {
                        RefreshList(recvFileInfo.totalCount, files);
                    }

                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);

                    return;
                }
                else
                {
                    // A null response is reported as an empty list (count 0, null items), so
                    // subscribers should handle a null sequence.
                    if (RefreshList != null)
                    {
                        RefreshList(0, null);
                    }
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
