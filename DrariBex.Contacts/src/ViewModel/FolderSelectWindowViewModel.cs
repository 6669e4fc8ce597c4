/*
 * Singleton view model that loads the document folder tree from the remote service and exposes it
 * as FolderTree, with IsBusy for a busy indicator. RefreshData does its work on a new thread: it
 * fetches the tree, converts it with the recursive GetFolderInfo and replaces FolderTree. Around
 * that work it sends busy on and off messages through XMessageManager. IsBusy changes only through
 * the SetUploadBusy handler that the constructor registers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using GalaSoft.MvvmLight;
using DrariBex.Core;
using DrariBex.Core.ViewModel;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.Helpers;
using DrariBex.Core.Data;
using DrariBex.Core.XMessage;
using GalaSoft.MvvmLight.Messaging;

namespace DrariBex.Contacts.ViewModel
{
    public class FolderSelectWindowViewModel:ViewModelBase
    {
        #region data member
        private ObservableCollection<FolderModel> _FolederTree = new ObservableCollection<FolderModel>();

        /// <summary>
        /// The setter replaces the whole collection and raises the change for FolderTree, so
        /// bindings receive a new tree rather than item-level changes.
        /// </summary>
        public ObservableCollection<FolderModel> FolderTree
        {
            get
            {
                return _FolederTree;
            }

            set
            {
                this._FolederTree = value;
                RaisePropertyChanged("FolderTree");
            }
        }

        private bool isBusy;

        public bool IsBusy
        {
            get { return isBusy; }
            set 
            { 
                isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        XFMessageManager MessageManager = new XFMessageManager();
        #endregion

        /// <summary>
        /// The constructor is private, so every view binds to this one instance, which holds the
        /// one message registration.
        /// </summary>
        public static readonly FolderSelectWindowViewModel folderSelectWindowVM = new FolderSelectWindowViewModel();    //单例

        private FolderSelectWindowViewModel()
        {
            MessageManager.AddMessage<NotificationMessage>(this, Core.XMessage.XMessageType.SetUploadBusy, SetUploadBusy);
        }

        private void SetUploadBusy(NotificationMessage notifymsg)
        {
            if (notifymsg != null && notifymsg.Notification != null)
            {
                // Only the text "true", in any letter case, sets busy; any other text, a null
                // message or a null notification clears it.
                if (notifymsg.Notification.ToLower() == "true")
                {
                    IsBusy = true;
                }
                else
                {
                    IsBusy = false;
                }
            }
            else
            {
                IsBusy = false;
            }
        }

        #region Method
        public void RefreshData()
        {
            Thread th = new Thread(() =>
                {
                    try
                    {
                        XMessageManager.MessageMnger.SendMsg_SetUploadBusy(true);

                        //获取文件夹树结构
                        HttpResult getTreeResult = null;
                        UploadFolderRecord[] folderTreeResult = null;
                        FensaVioProxy proxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
                        proxy.GetDocumentFolderTree(out getTreeResult, out folderTreeResult);
                        // When no tree comes back, FolderTree is left unchanged.
                        if (folderTreeResult != null)
                        {
                            FolderModel folderlist;
                            // Only the first top-level record becomes the root; it is renamed,
                            // expanded and selected so the tree opens on it.
                            GetFolderInfo(null, folderTreeResult[0], out folderlist);
                            folderlist.Name = "全部文件";
                            folderlist.IsExpanded = true;
                            folderlist.IsSelected = true;

                            List<FolderModel> newList = new List<FolderModel>();
                            newList.Add(folderlist);

                            // This assignment happens on the worker thread, so the setter's change
                            // notification is raised on that thread.
                            this.FolderTree = new ObservableCollection<FolderModel>(newList);
                        }
                    }
                    catch
                    {
                        XMessageManager.MessageMnger.SendMsg_SetUploadBusy(false);
                    }
                    finally
                    {
                        XMessageManager.MessageMnger.SendMsg_SetUploadBusy(false);
                    }

                });
            th.Start();

        }

        private void GetFolderInfo(string strParentId, UploadFolderRecord folder, out FolderModel folderlist)
        {
            folderlist = null;
            try
            {
                DateTime nowTime = DateTime.Now;
                // Every node gets the current local time in a format without zero padding, so
                // month 8 and minute 5 appear as 8 and 5, not 08 and 05.
                string time = string.Format("{0}/{1}/{2} {3}:{4}:{5}", nowTime.Year, nowTime.Month, nowTime.Day, nowTime.Hour, nowTime.Minute, nowTime.Second);

                // Each folder becomes a FolderModel with size 0.0 and a fixed folder type label.
                folderlist = new FolderModel(folder.id, folder.folderName, 0.0, "文件夹", time, false);

                if (folder.children != null && folder.children.Length > 0)
                {//有子文件夹
                    // A Children collection is created only when the record has children, so leaf
                    // nodes get no collection here.
                    folderlist.Children = new ObservableCollection<FolderModel>();

                    foreach (UploadFolderRecord item in folder.children)
                    {
                        FolderModel listChild = null;

                        // Recursion depth follows the folder nesting; a child whose FolderModel
                        // could not be created comes back null and is skipped.
                        GetFolderInfo(folder.id, item, out listChild);
                        if (listChild != null)
                        {
                            folderlist.Children.Add(listChild);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A failure stops the walk for this node and clears busy; folderlist keeps what
                // was built so far, or stays null if its construction failed.
                XMessageManager.MessageMnger.SendMsg_SetUploadBusy(false);
            }
        }

        public void CreateNewFolder()
        {

        }

        #endregion

    }
}
