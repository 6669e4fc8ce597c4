/*
 * Loads the files and folders the current user has shared with another user, one server page of
 * ilimit entries at a time. Each entry becomes an ItemModel, and each page is sorted locally and
 * handed to subscribers. RefreshMyShareFiles runs on the caller's thread: it loads page 1, stores
 * the page and item totals and raises RefreshList. GetMyShareFiles loads each later page on a
 * worker thread and raises AddNewItemsToList. Both methods share iRecvTotalPage and iTotalPage, so
 * a refresh has to come first. Shared entries are still read into RecvFileListInfo and built with
 * GetShareModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DrariBex.SkyDrive.Core;
using DrariBex.Core.Data;
using DrariBex.Core.XMessage;
using DrariBex.Core.FensaVio.Proxy;
using System.Windows;
using DrariBex.Core;
using DrariBex.Core.Helpers;
using DrariBex.Core.ViewModel;
using SortBy = DrariBex.SkyDrive.Core.SortBy;
using SortForward = DrariBex.SkyDrive.Core.SortForward;
namespace DrariBex.SkyDrive.ViewModel
{
    public class MyShareFileManager
    {
        /// <summary>
        /// The single instance; the private constructor blocks any other.
        /// </summary>
        public static readonly MyShareFileManager Mnger = new MyShareFileManager();

        /// <summary>
        /// Raised by RefreshMyShareFiles with the total count and the sorted first page, or with 0
        /// and null when no list came back.
        /// </summary>
        public event Action<int, IEnumerable<ItemModel>> RefreshList;

        /// <summary>
        /// Raised from the worker thread of GetMyShareFiles, so handlers run on that thread.
        /// </summary>
        public event Action<int, IEnumerable<ItemModel>> AddNewItemsToList;

        /// <summary>
        /// Page size sent as the limit for every request.
        /// </summary>
        public int ilimit = 50;

        /// <summary>
        /// Number of the last shared page requested, counting from 1; RefreshMyShareFiles sets it
        /// to 1 and each load-more pass adds one.
        /// </summary>
        public int iRecvTotalPage;
        /// <summary>
        /// Server's page count, taken from the last refresh that returned a list.
        /// </summary>
        public int iTotalPage;
        public int iTotalFilesCount;

        /// <summary>
        /// Current load-more worker, kept so that only one runs at a time.
        /// </summary>
        Thread th;

        private MyShareFileManager() { }

        /// <summary>
        /// Unlike the received-files variant, this one takes no filter, so the page counter is
        /// never reset here.
        /// </summary>
        public void GetMyShareFiles(SortBy sortby, SortForward sortforward, String strOtherUserId)
        {
            // A call made while the previous worker is alive is ignored.
            if (th != null && th.IsAlive)
                return;

            th = new Thread(() =>
            {
                try
                {
                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(true);
                    // A single page means the refresh has already delivered everything.
                    if (iTotalPage < 2)
                    {
                        XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                        return;
                    }

                    // Example: with 4 pages and the counter at 4, nothing more is fetched; at 2,
                    // the pass below requests page 3.
                    if (iRecvTotalPage >= iTotalPage)
                    {
                        XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                        return;
                    }

                    RecvFileListInfo rfi = null;
                    HttpResult result = null;
                    // Incremented first so the request names the next page.
                    iRecvTotalPage++;


                    // The server expects the other user's teacher id.
                    String strOtherUserTeacherId = DrariBexUserManager.Instence.GetTeacherId(strOtherUserId);
                    // Sort key and direction go to the server, which orders the whole result
                    // before paging.
                    new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).GetMySharedFiles(iRecvTotalPage, ilimit, SortConverter.GetSortBy(sortby), SortConverter.GetSortFor(sortforward), strOtherUserTeacherId, out rfi, out result);
                    
                    if (rfi != null)
                    {
                        // Folders are added with size 0, no type and the file flag false; files
                        // keep their own size and type.
                        List<ItemModel> receiverFiles = new List<ItemModel>();
                        if (rfi.folders != null && rfi.folders.Length != 0)
                        {
                            foreach (var dir in rfi.folders)
                            {
                                receiverFiles.Add(ItemModelFactory.GetShareModel(dir.id, dir.folderName, 0, null, dir.scrq, false, dir.username,dir.downloadedState));
                            }
                        }
                        if (rfi.files != null && rfi.files.Length != 0)
                        {
                            foreach (var file in rfi.files)
                            {
                                receiverFiles.Add(ItemModelFactory.GetShareModel(file.id, file.fileName, file.fileSize, file.fileType, file.scrq, true, file.username,file.downloadedState));
                                
                            }
                        }
                        // Reorders only this page; Sort can return null, and that null is passed
                        // to subscribers as is.
                        receiverFiles = Sort(sortby, sortforward, receiverFiles);

                        if (AddNewItemsToList != null)
                        {
                            AddNewItemsToList(rfi.totalCount, receiverFiles);
                        }

                        XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                    }
                    // Also reached when rfi is null, in which case no event is raised.
                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                }
                catch
                {
                    // Exceptions are swallowed and the busy state is cleared.
                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                }

            });
            th.Start();
        }

        /// <summary>
        /// Synchronous: the caller waits for the server's answer.
        /// </summary>
        public void RefreshMyShareFiles(SortBy sortby, SortForward sortforward,String strOtherUserId)
        {
            // Reset before the request, so a failed refresh still leaves paging at page 1.
            iRecvTotalPage = 1;
            try
            {
                XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(true);
                RecvFileListInfo rfi = null;
                HttpResult result = null;
                String strOtherUserTeacherId = DrariBexUserManager.Instence.GetTeacherId(strOtherUserId);

                new FensaVioProxy(FensaVioProxy.NorrolixHttpItem).GetMySharedFiles(iRecvTotalPage, ilimit, SortConverter.GetSortBy(sortby), SortConverter.GetSortFor(sortforward), strOtherUserTeacherId, out rfi, out result);

                if (rfi != null)
                {
                    // Totals change only when a list comes back.
                    iTotalPage = rfi.totalpages;
                    this.iTotalFilesCount = rfi.totalCount;
                  
                    List<ItemModel> receiverFiles = new List<ItemModel>();
                    if (rfi.folders != null && rfi.folders.Length != 0)
                    {
                        foreach (var dir in rfi.folders)
                        {
                            receiverFiles.Add(ItemModelFactory.GetShareModel(dir.id, dir.folderName, 0, null, dir.scrq, false, dir.username,dir.downloadedState));
                        }
                    }
                    if (rfi.files != null && rfi.files.Length != 0)
                    {
                        foreach (var file in rfi.files)
                        {
                            receiverFiles.Add(ItemModelFactory.GetShareModel(file.id, file.fileName, file.fileSize, file.fileType, file.scrq, true, file.username,file.downloadedState));

                        }
                    }
                    receiverFiles = Sort(sortby, sortforward, receiverFiles);
                    if (RefreshList != null)
                    {
                        RefreshList(rfi.totalCount, receiverFiles);
                    }
                    XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                    // Returns early on success, so the busy message below is sent only when the
                    // list was null.
                    return;
                }
                else
                {
                    if (RefreshList != null)
                    {
                        // A count of 0 with a null list tells subscribers that nothing was loaded.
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


        /// <summary>
        /// Builds a new list ordered by the chosen key and direction, with stable ties, so folders
        /// stay ahead of files. Returns null for null or empty input, or for an unmatched key and
        /// direction pair.
        /// </summary>
        List<ItemModel> Sort(SortBy sortby, SortForward sortforward, List<ItemModel> receiverFiles)
        {
            List<ItemModel> sortedReceiverFiles = null;
            if (receiverFiles != null && receiverFiles.Count != 0)
            {
                if (sortby == SortBy.Name && sortforward == SortForward.Down)
                {
                    sortedReceiverFiles = new List<ItemModel>(receiverFiles.OrderByDescending(item => item.Name));
                }
                else if (sortby == SortBy.Type && sortforward == SortForward.Down)
                {
                    sortedReceiverFiles = new List<ItemModel>(receiverFiles.OrderByDescending(item => item.FileType));
                }
                else if (sortby == SortBy.Time && sortforward == SortForward.Down)
                {
                    sortedReceiverFiles = new List<ItemModel>(receiverFiles.OrderByDescending(item => item.ModifyTime));
                }
                else if (sortby == SortBy.Size && sortforward == SortForward.Down)
                {
                    sortedReceiverFiles = new List<ItemModel>(receiverFiles.OrderByDescending(item => item.Size));
                }
                else if (sortby == SortBy.ShareUser && sortforward == SortForward.Down)
                {
                    // Both share-user branches drop items that are not ShareModel before ordering
                    // by user name, so the result can be shorter than the input.
                    sortedReceiverFiles = new List<ItemModel>(receiverFiles.Where(item => item is ShareModel).OrderByDescending(item => (item as ShareModel).ShareUserName));
                }
                else if (sortby == SortBy.Name && sortforward == SortForward.Up)
                {
                    sortedReceiverFiles = new List<ItemModel>(receiverFiles.OrderBy(item => item.Name));
                }
                else if (sortby == SortBy.Type && sortforward == SortForward.Up)
                {
                    sortedReceiverFiles = new List<ItemModel>(receiverFiles.OrderBy(item => item.FileType));
                }
                else if (sortby == SortBy.Time && sortforward == SortForward.Up)
                {
                    sortedReceiverFiles = new List<ItemModel>(receiverFiles.OrderBy(item => item.ModifyTime));
                }
                else if (sortby == SortBy.Size && sortforward == SortForward.Up)
                {
                    sortedReceiverFiles = new List<ItemModel>(receiverFiles.OrderBy(item => item.Size));
                }
                else if (sortby == SortBy.ShareUser && sortforward == SortForward.Up)
                {
                    sortedReceiverFiles = new List<ItemModel>(receiverFiles.Where(item => item is ShareModel).OrderBy(item => (item as ShareModel).ShareUserName));
                }
            }

            return sortedReceiverFiles;

        }
    }
}
