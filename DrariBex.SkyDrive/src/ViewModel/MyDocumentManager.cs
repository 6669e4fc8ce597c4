/*
 * Loads a paged document listing through the proxy and hands it to listeners as folder and file
 * item models, through one shared instance. RefreshMyDocumentFiles runs on the calling thread,
 * fetches the first page, records the total page and item counts, and raises RefreshList.
 * GetMyDocumentFiles then fetches each following page on a worker thread, uses those counts to
 * decide whether more pages remain, and raises AddNewItemsToList. Both set the busy state first,
 * clear it when done, and swallow exceptions after clearing it.
 */
using System;
using System.Collections.Generic;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.SkyDrive.Core;
using DrariBex.Core.Data;
using System.Threading;
using DrariBex.Core.XMessage;


namespace DrariBex.SkyDrive.ViewModel
{
    public class MyDocumentManager
    {
        #region 事件

        /// <summary>
        /// Raised on the caller's thread by RefreshMyDocumentFiles with the total item count and
        /// the first page's folders followed by its files.
        /// </summary>
        public event Action<int, IEnumerable<ItemModel>> RefreshList;

        /// <summary>
        /// Raised by GetMyDocumentFiles with the response's total count and one further page of
        /// folders followed by files.
        /// </summary>
        public event Action<int, IEnumerable<ItemModel>> AddNewItemsToList;
        #endregion


        #region 属性
        /// <summary>
        /// Page size sent with every request.
        /// </summary>
        public int ilimit = 50;
        /// <summary>
        /// Number of the last page requested; a refresh sets it to 1, and it advances before each
        /// further request.
        /// </summary>
        public int iRecvTotalPage = 0;
        /// <summary>
        /// Total pages reported by the last refresh; 0 when that refresh got no response, which
        /// blocks further paging.
        /// </summary>
        public int iTotalPage = 0;
        public int iTotalFilesCount = 0;
        #endregion 属性

        #region 变量
       
      

        /// <summary>
        /// Worker of the latest page load; while it is alive, further page requests are ignored.
        /// </summary>
        Thread th = null;
        #endregion 变量

        #region 安单例调用
        private MyDocumentManager()
        { }
        #endregion 安单例调用

        #region 获取文件数据--滚动滑轮获取
        /// <summary>
        /// 获取文件数据--滚动滑轮获取
        /// </summary>
        /// <param name="strDocId"></param>
        public void GetMyDocumentFiles(string strDocId, SortBy sortby, SortForward sortforward)
        {
            // Drops the call rather than queueing it, so only one page load runs at a time.
            if (th != null && th.IsAlive)
                return;

            th = new Thread(() =>
            {
                try
                {
                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(true);

                    //页数从第二页开始才有效
                    if (this.iTotalPage < 2)
                    {
                        XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                        return;
                    }

                    // Example: with 3 total pages after a refresh, scrolling requests pages 2 and
                    // 3, then this check stops at 3 >= 3.
                    if (this.iRecvTotalPage >= iTotalPage)
                    {
                        XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                        return;
                    }

                    RecvFileListInfo files = null;
                    // Advanced before the request, so a failed or empty response still counts that
                    // page as received.
                    iRecvTotalPage++;
                    new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).GetMyDocumentFiles(strDocId, iRecvTotalPage, this.ilimit,
                         SortConverter.GetSortBy(sortby), SortConverter.GetSortFor(sortforward), out files);
                    // Nothing is added when the response or its file list is null.
                    if (files != null && files.files != null)
                    {
                        List<ItemModel> infos = new List<ItemModel>();

                        if (files.folders != null)
                        {
                            foreach (FloderInfoRecord folder in files.folders)
                            {
                                infos.Add(ItemModelFactory.GetFolderModel(folder.id, folder.folderName, folder.scrq)); ;
                            }
                        }

                        foreach (FileInfoRecord file in files.files)
                        {
                            infos.Add(ItemModelFactory.GetFileModel(file.id, file.fileName, file.fileSize, file.fileType, file.scrq));
                        }

                        if (this.AddNewItemsToList != null)
                        {
                            // Handlers run on this worker thread, not on the thread that called
                            // GetMyDocumentFiles.
                            this.AddNewItemsToList(files.totalCount, infos);
                        }


                        XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                    }

                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                }
                catch
                {
                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                }
            });
            th.Start();
        }

        /// <summary>
        /// 获取文件数据--新获取
        /// </summary>
        /// <param name="strDocId"></param>
        public void RefreshMyDocumentFiles(string strDocId, SortBy sortby, SortForward sortforward)
        {
            // Resets paging so the next scroll load asks for page 2.
            iRecvTotalPage = 1;

            try
            {
                XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(true);

                RecvFileListInfo files = null;
                new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).GetMyDocumentFiles(strDocId, iRecvTotalPage, this.ilimit,
                    SortConverter.GetSortBy(sortby), SortConverter.GetSortFor(sortforward), out files);

                // A missing response sets both counts to 0, which stops scroll loads until a later
                // refresh gets a response.
                iTotalPage = files != null ? files.totalpages : 0;
                iTotalFilesCount = files != null ? files.totalCount : 0;
                List<ItemModel> infos = new List<ItemModel>();
                if (files != null && files.folders != null)
                {
                    foreach (FloderInfoRecord folder in files.folders)
                    {
                        infos.Add(ItemModelFactory.GetFolderModel(folder.id, folder.folderName, folder.scrq)); ;
                    }
                }

                if (files != null && files.files != null)
                {
                    foreach (FileInfoRecord file in files.files)
                    {
                        infos.Add(ItemModelFactory.GetFileModel(file.id, file.fileName, file.fileSize, file.fileType, file.scrq));
                    }
                }

                // Unlike the scroll path, this is raised even when the response is null, with an
                // empty list and a count of 0.
                if (this.RefreshList != null)
                {
                    this.RefreshList(iTotalFilesCount, infos);
                }

                XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
            }
            catch
            {
                XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
            }
        }
        #endregion 获取文件数据--滚动滑轮获取

        #region 存储单例
        /// <summary>
        /// The only instance, since the constructor is private; its paging fields are shared by all
        /// callers.
        /// </summary>
        public static readonly MyDocumentManager Mnger = new MyDocumentManager();
        #endregion 存储单例

    }
}
