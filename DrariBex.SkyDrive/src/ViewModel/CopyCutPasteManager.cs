/*
 * Keeps an in-app clipboard of ItemModel entries and replays it on the server as a copy or a move
 * into a target folder. CopyFrom or CutFrom fill InsideResources and switch CCPState to CanPaste.
 * A cut also records its source node in PreCurrent and sets bCut. PasteTo hands off to
 * InsidePasteInside, which validates the items, posts each one through the proxy on a background
 * thread and shows errors through the WPF dispatcher. After a cut it removes the moved items from
 * the source node and resets the state to CanCopy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrariBex.Common;
using DrariBex.SkyDrive.Core;
using TipWindow = DrariBex.Common.TipWindow;

namespace DrariBex.SkyDrive.ViewModel
{
    public class CopyCutPasteManager
    {
        /// <summary>
        /// Raised with the paste target, from the background paste thread rather than the UI
        /// thread, once the posting loop finishes. It is not raised when a validation failure or a
        /// server failure with a result record ends the paste early.
        /// </summary>
        public event Action<ItemModel> PasteComplate;

        /// <summary>
        /// The constructor sets this to InSide, and PasteTo only does work for InSide, so
        /// OutToInside makes PasteTo do nothing.
        /// </summary>
        public PasteOperateType PasteOperateType { get; set; }
        /// <summary>
        /// Becomes CanPaste once CopyFrom or CutFrom receives a non-empty selection. It returns to
        /// CanCopy only after a cut finishes its paste, so copied items stay pasteable again and
        /// again.
        /// </summary>
        public CopyCutPasteState CCPState { get; set; }
        /// <summary>
        /// Items held for the next paste. InsidePasteInside works on a snapshot of this list, and
        /// the list is cleared after a completed cut.
        /// </summary>
        public List<ItemModel> InsideResources { get; set; }

        /// <summary>
        /// Node the cut items were taken from; their entries are removed from its Children after a
        /// completed cut-paste.
        /// </summary>
        public ItemModel PreCurrent { get; set; }

        /// <summary>
        /// Set by CutFrom and cleared after a completed cut. It makes the paste send "clip" instead
        /// of "copy" and turns on the cut-only checks against selitems.
        /// </summary>
        private bool bCut = false;
        public CopyCutPasteManager()
        {
            this.CCPState = CopyCutPasteState.CanCopy;
            this.PasteOperateType = PasteOperateType.InSide;
            InsideResources = new List<ItemModel>();
        }

        /// <summary>
        /// Does nothing unless the state is CanPaste, the mode is InSide and items are held, and
        /// isOutToInside always comes back false. The server calls run on another thread, so this
        /// returns before they finish.
        /// </summary>
        public void PasteTo(ItemModel current, List<ItemModel> selitems,out bool isOutToInside)
        {
            isOutToInside = false;
            if (this.CCPState == CopyCutPasteState.CanPaste)
            {
                if (PasteOperateType == PasteOperateType.InSide)
                {
                    if (this.InsideResources != null && this.InsideResources.Count != 0)
                    {
                        isOutToInside = false;
                        InsidePasteInside(current,selitems);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the held items with selitems. An empty selection empties the list but leaves
        /// CCPState untouched, so an earlier CanPaste remains.
        /// </summary>
        public void CopyFrom(List<ItemModel> selitems)
        {
            InsideResources.Clear();
            InsideResources.AddRange(selitems);
            if (InsideResources != null && InsideResources.Count != 0)
            {
                this.CCPState = CopyCutPasteState.CanPaste;
            }
        }

        /// <summary>
        /// Only a non-empty selection marks a cut and records current as its source; an empty one
        /// leaves bCut and PreCurrent as they were.
        /// </summary>
        public void CutFrom(ItemModel current,List<ItemModel> selitems)
        {
            InsideResources.Clear();
            InsideResources.AddRange(selitems);
            if (InsideResources != null && InsideResources.Count != 0)
            {
                this.CCPState = CopyCutPasteState.CanPaste;
                bCut = true;
                PreCurrent = current;
            }
        }


        /// <summary>
        /// Runs the paste on a background thread. Any rejection queues an alert on the dispatcher
        /// and returns from the thread. That skips the remaining items, the cut cleanup and
        /// PasteComplate, while items already posted stay pasted.
        /// </summary>
        void InsidePasteInside(ItemModel current,List<ItemModel> selitems)
        {
           if (this.InsideResources != null && InsideResources.Count != 0)
                {
                    // A node with that exact Name and a null Id is sent to the server as the
                    // parent id "document"; any other node sends its own Id.
                    string strParentid = null;
                    if (current.Name == "全部文件" && current.Id == null)
                    {
                        strParentid = "document";
                    }
                    else
                    {
                        strParentid = current.Id;
                    }
                    // Busy is switched on here on the calling thread. The thread's finally block
                    // switches it off, or the catch below does if the thread could not be started.
                    DrariBex.Core.XMessage.XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(true);
                    try
                    {
                        // The snapshot keeps the thread unaffected if CopyFrom or CutFrom clears
                        // or refills InsideResources while it runs.
                        var resources = InsideResources.ToList();
                        System.Threading.Thread ThreadGet = new System.Threading.Thread(() =>
                        {
                          try
                          {
                            // The first pass only validates, so a rejected item stops the paste
                            // before anything is posted.
                            foreach (var item in resources)
                            {
                                // Rejects pasting a folder into itself or into one of its loaded
                                // descendants. Example: folder A contains B and A is pasted into
                                // B. IsNotExistItem(A, B) recurses into B, matches the Id and
                                // returns false.
                                if (!IsNotExistItem(item, current))
                                {
                                    System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                    {
                                        var tipalert = new  TipWindow.TipAlert(TipWindow.MessageBoxState.OK, "当前项不能实现粘贴, 目标位置在源文件夹的子级中。",
                                            System.Windows.Application.Current.MainWindow); ;
                                        tipalert.ShowDialog();

                                    }));
                                    // Returns from the thread lambda, ending the whole paste
                                    // rather than skipping one item; the finally block still
                                    // clears busy.
                                    return;
                                }
                                if (bCut == true)
                                {
                                    // For a cut, the item must not be among selitems. Items are
                                    // compared with ==, not by Id. Files and folders are checked
                                    // in two passes with the same message.
                                    var isexistsamelist = selitems.Where<ItemModel>(
                                        cutitem =>
                                        {
                                            if (cutitem == item && cutitem.FileOrFolderType == FileOrFolderType.File)
                                            {
                                                return true;
                                            }
                                            return false;
                                        });
                                    if (isexistsamelist != null && isexistsamelist.Count() != 0)
                                    {
                                        System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                        {
                                            var tipalert = new TipWindow.TipAlert(TipWindow.MessageBoxState.OK, "当前\"剪切-粘贴\"操作不能执行, 粘贴项已存在于目标位置。",
                                            System.Windows.Application.Current.MainWindow); ;
                                            tipalert.ShowDialog();

                                        })); return;
                                    }
                                    var isexistsamelist2 = selitems.Where<ItemModel>(
                                      cutitem =>
                                      {
                                          if (cutitem == item && cutitem.FileOrFolderType == FileOrFolderType.Folder)
                                          {
                                              return true;
                                          }
                                          return false;
                                      });
                                    if (isexistsamelist2 != null && isexistsamelist2.Count() != 0)
                                    {


                                        System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                        {
                                            var tipalert = new TipWindow.TipAlert(TipWindow.MessageBoxState.OK, "当前\"剪切-粘贴\"操作不能执行, 粘贴项已存在于目标位置。",
                            System.Windows.Application.Current.MainWindow);
                                            tipalert.ShowDialog();

                                        })); return;
                                    }


                                }

                            }

                            // Items the server accepted; only these are removed from the cut
                            // source afterwards.
                            List<ItemModel> fileorfolders = new List<ItemModel>();
                            foreach (var item in resources)
                            {
                                // "clip" is sent for a cut and "copy" otherwise.
                                string opcmd = "copy";
                                if (bCut == true)
                                {
                                    opcmd = "clip";
                                }
                                if (item.FileOrFolderType == FileOrFolderType.File)
                                {
                                    DrariBex.Core.Data.HttpShareResultRecord hr1;
                                    // The proxy call blocks this background thread. A failure with
                                    // a result record stops the paste, with the record's msg
                                    // appended to the alert. A failure with a null record skips
                                    // the item silently and the loop goes on.
                                    if (new DrariBex.Core.FensaVio.Proxy.FensaVioProxy(DrariBex.Core.FensaVio.Proxy.FensaVioProxy.NorrolixHttpItem).NetPostFileOrFolder(opcmd, "file", item.Id, strParentid, out hr1))
                                    {
                                        fileorfolders.Add(item);
                                    }
                                    else if (hr1 != null)
                                    {
                                        string errStr = "粘贴失败";
                                        if (hr1 != null && string.IsNullOrWhiteSpace(hr1.msg) == false)
                                        {
                                            errStr += "(" + hr1.msg + ")";
                                        }
                                        System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                        {
                                            var tipalert = new TipWindow.TipAlert(TipWindow.MessageBoxState.OK, errStr,
                                                System.Windows.Application.Current.MainWindow); ;
                                            tipalert.ShowDialog();

                                        }));
                                        return;
                                    }
                                }
                                else if (item.FileOrFolderType == FileOrFolderType.Folder)
                                {
                                    // Folders, copied or cut, are refused when selitems already
                                    // holds a folder of the same name; files get no such name
                                    // check.
                                    var samefolderlist = selitems.Where<ItemModel>(
                                        folderitem =>
                                        {
                                            if (folderitem.FileOrFolderType == FileOrFolderType.Folder && folderitem.Name == item.Name)
                                            {
                                                return true;

                                            }
                                            return false;
                                        });
                                    if (samefolderlist != null && samefolderlist.Count() != 0)
                                    {
                                        System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                        {
                                            var tipalert = new TipWindow.TipAlert(TipWindow.MessageBoxState.OK, "粘贴失败, 当前文件夹已存在同名文件夹。",
                                                System.Windows.Application.Current.MainWindow); ;
                                            tipalert.ShowDialog();

                                        }));
                                        return;

                                    }

                                    DrariBex.Core.Data.HttpShareResultRecord hr1;
                                    if (new DrariBex.Core.FensaVio.Proxy.FensaVioProxy(DrariBex.Core.FensaVio.Proxy.FensaVioProxy.NorrolixHttpItem).NetPostFileOrFolder(opcmd, "folder", item.Id, strParentid, out hr1))
                                    {
                                        fileorfolders.Add(item);
                                    }
                                    else if (hr1 != null)
                                    {
                                        string errStr = "粘贴失败";
                                        if (hr1 != null && string.IsNullOrWhiteSpace(hr1.msg) == false)
                                        {
                                            errStr += "(" + hr1.msg + ")";
                                        }
                                        System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                        {
                                            var tipalert = new TipWindow.TipAlert(TipWindow.MessageBoxState.OK, errStr,
                                                System.Windows.Application.Current.MainWindow); ;
                                            tipalert.ShowDialog();

                                        }));
                                        return;
                                    }
                                }

                            }
                            // Cleanup runs only for a cut and is queued on the dispatcher, so
                            // Children is changed on the UI thread. After a copy the state stays
                            // CanPaste, and the same items can be pasted again.
                            if (bCut == true && PreCurrent != null)
                            {
                                System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    foreach (var item in fileorfolders)
                                    {
                                        if (PreCurrent.Children != null && PreCurrent.Children.Contains(item))
                                        {
                                            PreCurrent.Children.Remove(item);
                                        }
                                    }
                                    bCut = false;
                                    CCPState = CopyCutPasteState.CanCopy;
                                    InsideResources.Clear();
                                    PreCurrent = null;
                                }));
                            }


                            DrariBex.Core.XMessage.XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false);
                            // Raised here on the background thread, possibly before the queued cut
                            // cleanup has run on the UI thread.
                            if (PasteComplate != null)
                            {
                                PasteComplate(current);
                            }
                          }
                          finally { DrariBex.Core.XMessage.XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false); }

                        });
                        // As a background thread, an unfinished paste does not keep the process
                        // alive at exit.
                        ThreadGet.IsBackground = true;
                        ThreadGet.Start();
                    }
                    catch
                    { DrariBex.Core.XMessage.XMessageManager.MessageMnger.SendMsg_SetSkyDriveBusy(false); }


                }
        }

        /// <summary>
        /// Returns false when sub's Id equals the Id of current or of any node reached through
        /// Children, and true otherwise. A File node returns true at once, even with a matching Id.
        /// Only Children already loaded in memory are searched.
        /// </summary>
        private bool IsNotExistItem(ItemModel current,ItemModel sub)
        {
            if (current.FileOrFolderType == FileOrFolderType.File)
            {
                return true;
            }
            else if (current.Id == sub.Id)
            {
                return false;
            }
            else if (current.Children != null && current.Children.Count != 0)
            {
                foreach (var item in current.Children)
                {
                    if (!IsNotExistItem(item, sub))
                    {
                        return false;
                    }
                }
                return true;
            }else
            {
                return true;
            }
        }

    }

   /// <summary>
   /// PasteTo acts only on InSide; OutToInside is never handled.
   /// </summary>
   public enum PasteOperateType
    {
        InSide=0,
        OutToInside=1
    }
}
