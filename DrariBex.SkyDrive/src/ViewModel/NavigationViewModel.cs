/*
 * Keeps the folder-navigation state for the drive view: a breadcrumb path from the root folder to
 * the current folder, a back/forward history with a cursor, a list of recently visited folders,
 * and a flattened list of file filters. InitData must run first, because every later lookup
 * searches the tree from the first breadcrumb entry. NavigateTo is the single place that changes
 * CurrentFolder and raises NavigateComplate. GoUp, GoBack and GoAhead all route through it.
 * AddHistory records the current folder afterwards. GetModelFromTree and GetFullPathFromTree walk
 * the ItemModel.Children tree depth-first to resolve ids into nodes, breadcrumb chains or
 * slash-joined name paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DrariBex.Common;
using DrariBex.Core;
using DrariBex.Core.Data;
using DrariBex.Core.Helpers;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.SkyDrive.Core;

namespace DrariBex.SkyDrive.ViewModel
{
    public class NavigationViewModel : ViewModelBase
    {
        /// <summary>
        /// Breadcrumb chain. Index 0 is the root passed to InitData, and after any successful
        /// navigation the last entry is CurrentFolder.
        /// </summary>
        private ObservableCollection<ItemModel> horFolderTree = new ObservableCollection<ItemModel>();
        /// <summary>
        /// Back/forward history, indexed by curPos and capped at 10 entries in AddHistory. Entries
        /// are new models built from id and name, not the tree nodes themselves, so GoBack and
        /// GoAhead look the node up again by Id.
        /// </summary>
        private ObservableCollection<ItemModel> historys = new ObservableCollection<ItemModel>();
        /// <summary>
        /// Recently visited folders, with the newest at the end and at most one entry per folder
        /// Id. There is no size cap.
        /// </summary>
        private ObservableCollection<ItemModel> historys1 = new ObservableCollection<ItemModel>();

        public ObservableCollection<ItemModel> HorFolderTree
        {
            get
            {
                return horFolderTree;
            }

            set
            {
                horFolderTree = value;
                RaisePropertyChanged("HorFolderTree");
            }
        }

        public ObservableCollection<ItemModel> Historys
        {
            get
            {
                return historys;
            }

            set
            {
                historys = value;
                RaisePropertyChanged("Historys");
            }
        }

        public ObservableCollection<ItemModel> Historys1
        {
            get
            {
                return historys1;
            }

            set
            {
                historys1 = value;
                RaisePropertyChanged("Historys1");
            }
        }

        /// <summary>
        /// Set only by InitData and NavigateTo. It is always the node object from the tree, so
        /// Children is available for the direct-child check in NavigateTo.
        /// </summary>
        public ItemModel CurrentFolder { get; private set; }

        private string strCuttentFilterType;
        public string CuttentFilterType
        {
            get
            {
                return strCuttentFilterType;
            }
            set
            {
                strCuttentFilterType = value;
                RaisePropertyChanged("CuttentFilterType");
            }
        }

        /// <summary>
        /// Index into historys of the entry that matches the current folder. It is -1 until the
        /// first AddHistory, and GoBack and GoAhead move it without adding entries.
        /// </summary>
        private int curPos = -1;
        private string strfilterTitle = "全部";
        public string FilterTitle
        {
            get
            {
                return strfilterTitle;
            }
            set
            {
                strfilterTitle = value;
                RaisePropertyChanged("FilterTitle");
            }
        }

        private ObservableCollection<FileterItem> filters = new ObservableCollection<FileterItem>();
        public ObservableCollection<FileterItem> Filters
        {
            get
            {
                return filters;
            }
            set
            {
                filters = value;
                RaisePropertyChanged("Filters");
            }
        }

        private string strSearchTxt;
        public string SearchText
        {
            get
            {
                return strSearchTxt;
            }
            set
            {
                strSearchTxt = value;
                RaisePropertyChanged("SearchText");
            }
        }


        public NavigationViewModel()
        {
            
        }

        /// <summary>
        /// Fetches filter records through the proxy on the calling thread, wraps each one in a
        /// FileterItem, and flattens the nested filter tree into Filters.
        /// </summary>
        public void RefreshFilterData()
        {
            FilterRecord[] filters = null;
            FensaVioProxy xproxy = new FensaVioProxy(FensaVioProxy.NorrolixHttpItem);
            xproxy.GetFilterFiles(out filters);

            // When the proxy returns null or an empty array, Filters keeps its previous contents
            // instead of being cleared.
            if (filters != null && filters.Length > 0)
            {
                List<FileterItem> tempfilters = new List<FileterItem>();
                foreach (var item in filters)
                {
                    tempfilters.Add(new FileterItem(item));
                }
                List<FileterItem> allfilters = null;
                GetSub(tempfilters, ref allfilters);

                if (allfilters != null)
                {
                    this.Filters = new ObservableCollection<FileterItem>(allfilters);
                }
            }
        }

        /// <summary>
        /// Depth-first pre-order flattening. Each item is added before its descendants, so A with
        /// children B (which holds C) and D becomes A, B, C, D. Each recursion level builds its own
        /// list and appends it to the caller's list.
        /// </summary>
        private void GetSub(List<FileterItem> filters,ref List<FileterItem> allfilters)
        {
            if (allfilters == null)
            {
                allfilters = new List<FileterItem>();
            }
            if (filters == null || filters.Count == 0)
            {
                return;
            }
            foreach (var item in filters)
            {
                allfilters.Add(item);
                if (item.Items != null && item.Items.Count > 0)
                {
                    List<FileterItem> suballfilters = null;
                    GetSub(item.Items, ref suballfilters);
                    if (suballfilters != null && suballfilters.Count > 0)
                    {
                        allfilters.AddRange(suballfilters);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the breadcrumb to just the root and makes the root current. It must be called
        /// before NavigateTo, GoBack, GoAhead or InitHistoryPath, which all index horFolderTree[0].
        /// It does not raise NavigateComplate.
        /// </summary>
        public void InitData(ItemModel root)
        {
            List<ItemModel> models = new List<ItemModel>();
            models.Add(root);

            this.HorFolderTree = new ObservableCollection<ItemModel>(models);
            CurrentFolder = root;
        }

        /// <summary>
        /// Raised with the new CurrentFolder after each successful NavigateTo. It is not raised
        /// when the target is null or cannot be found in the tree.
        /// </summary>
        public event Action<ItemModel> NavigateComplate;

        /// <summary>
        /// Handles three cases in order: stepping into a direct child of the current folder,
        /// jumping back to a folder already on the breadcrumb, or jumping anywhere else by
        /// rebuilding the breadcrumb from a tree search. Null input or an unfound id leaves all
        /// state unchanged.
        /// </summary>
        public void NavigateTo(ItemModel model)
        {
            if (model == null)
            {
                return;
            }

            // Contains uses the Children list's equality, so the model must be a member of the
            // current folder's children, not just a folder with the same Id, for this fast append
            // path.
            if (this.CurrentFolder != null &&
                this.CurrentFolder.Children != null &&
                this.CurrentFolder.Children.Contains(model))
            {
                this.HorFolderTree.Add(model);

                CurrentFolder = model;
                if (NavigateComplate != null)
                {
                    NavigateComplate(this.CurrentFolder);
                }
                return;
            }

            // Jumping to a folder already on the breadcrumb trims everything after it. With the
            // breadcrumb [R, A, B, C] and a target of A, entries B and C are removed and A becomes
            // current.
            if (this.HorFolderTree.Contains(model))
            {
                int idx = this.HorFolderTree.IndexOf(model);
                List<ItemModel> moveItems = new List<ItemModel>();
                // The items after idx are copied into a list first, so the removals below do not
                // modify the collection while it is being enumerated.
                moveItems = this.HorFolderTree.Skip(idx + 1).ToList();

                if (moveItems != null)
                {
                    foreach (var item in moveItems)
                    {
                        this.HorFolderTree.Remove(item);
                    }
                }
                CurrentFolder = model;
                if (NavigateComplate != null)
                {
                    NavigateComplate(this.CurrentFolder);
                }
                return;
            }

            // Fallback search from the root. For a target X under R/A/B, the ref overload returns
            // [A, B, X], and R is inserted in front to give the new breadcrumb [R, A, B, X].
            List<ItemModel> horItems1 = new List<ItemModel>();
            GetModelFromTree(model.Id, this.horFolderTree[0], ref horItems1);
            if (horItems1 != null && horItems1.Count > 0)
            {
                horItems1.Insert(0, this.horFolderTree[0]);
                this.HorFolderTree = new ObservableCollection<ItemModel>(horItems1);
                CurrentFolder = this.HorFolderTree[this.HorFolderTree.Count - 1];
                if (NavigateComplate != null)
                {
                    NavigateComplate(this.CurrentFolder);
                }
            }
        }

        /// <summary>
        /// Moves to the breadcrumb entry before CurrentFolder and then records it in history. It
        /// also resets the main view's selected-text label.
        /// </summary>
        public void GoUp()
        {
            MainViewModel.MainVM.CurrentSelectedText = "全部文件";
            ItemModel up = null;

            for (int i = 0; i < horFolderTree.Count; i++)
            {
                if (CurrentFolder == horFolderTree[i])
                {
                    if (i > 0)
                    {
                        up = horFolderTree[i - 1];
                        break;
                    }
                }
            }


            // When CurrentFolder is the root, no earlier entry exists and up stays null.
            // NavigateTo then returns without changing anything, but AddHistory still runs.
            NavigateTo(up);
            AddHistory();
        }

        /// <summary>
        /// Records CurrentFolder in both history lists. Historys behaves like a browser stack:
        /// forward entries past curPos are discarded before the new entry is appended.
        /// </summary>
        public void AddHistory()
        {
            if (Historys != null && this.CurrentFolder != null)
            {
                // If the entry at the cursor already is the current folder, the method returns
                // here, so Historys1 is not updated on this call either.
                if (historys.Count>0 && historys[curPos].Id == this.CurrentFolder.Id)
                {
                    return;
                }

                // Truncation example: with historys [a, b, c] and curPos 1 after a GoBack, the
                // loop runs once and removes c. curPos is then set to 1, and after the new entry d
                // is added the list is [a, b, d] with curPos 2.
                int temp = historys.Count();
                if (curPos != -1)
                {
                    for (int i = curPos; i < temp - 1; i++)
                    {
                        historys.RemoveAt(historys.Count - 1);
                    }
                    curPos = historys.Count - 1;
                }

                Historys.Add(ItemModelFactory.GetFolderModel(this.CurrentFolder.Id, this.CurrentFolder.Name, null));
                curPos++;
                
                // Once an 11th entry is added, the oldest entry is dropped and curPos is shifted
                // down so it still points at the same entry.
                if (Historys.Count > 10)
                {
                    historys.RemoveAt(0);
                    curPos--;
                }
            }


            //历史目录
            if (historys1 != null && this.CurrentFolder != null)
            {
                // Revisiting the folder that is already newest is a no-op.
                if (historys1.Count > 0 && historys1[historys1.Count - 1].Id == this.CurrentFolder.Id)
                {
                    return;
                }
                // An older entry for the same folder is removed before re-adding, so the folder
                // moves to the end instead of appearing twice.
                var repeatitems = Historys1.Where(item => item.Id == this.CurrentFolder.Id);
                if (repeatitems != null && repeatitems.Count() > 0)
                {
                    var repeat = repeatitems.ElementAt(0);
                    Historys1.Remove(repeat);
                }

                Historys1.Add(ItemModelFactory.GetFolderModel(this.CurrentFolder.Id, this.CurrentFolder.Name, null));
            }
        }

        /// <summary>
        /// Returns the node with the given id. It checks the node itself, then all of its direct
        /// children, then recurses into each child in order, and returns the first match or null.
        /// </summary>
        public ItemModel GetModelFromTree(string id, ItemModel treeNode)
        {
            if (treeNode == null)
            {
                return null;
            }
            if (id == treeNode.Id)
            {
                return treeNode;
            }
            if (treeNode.Children != null && treeNode.Children.Count > 0)
            {
                var returnNodes = treeNode.Children.Where(item => item.Id == id);
                if (returnNodes != null && returnNodes.Count() > 0)
                {
                    return returnNodes.ElementAt(0);
                }
                else
                {
                    foreach (var item in treeNode.Children)
                    {
                        var re = this.GetModelFromTree(id, item);
                        if (re != null)
                        {
                            return re;
                        }
                    }

                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search order as the other overload, but it fills horItems with the chain of nodes
        /// below treeNode leading to the match, built by inserting at the front as the recursion
        /// unwinds. treeNode itself is only included when it is the match. A null list makes the
        /// method return false.
        /// </summary>
        public bool GetModelFromTree(string id, ItemModel treeNode, ref List<ItemModel> horItems)
        {
            if (horItems == null)
            {
                return false;
            }
            if (treeNode == null)
            {
                return false;
            }
            if (id == treeNode.Id)
            {
                // This case only applies when the starting node itself matches. Deeper matches are
                // reported through the direct-children check below.
                horItems.Insert(0,treeNode);
                return true;
            }
            if (treeNode.Children != null && treeNode.Children.Count > 0)
            {
                var returnNodes = treeNode.Children.Where(item => item.Id == id);
                if (returnNodes != null && returnNodes.Count() > 0)
                {
                    horItems.Insert(0,returnNodes.ElementAt(0));
                    return true;
                }
                else
                {
                    foreach (var item in treeNode.Children)
                    {
                        if (this.GetModelFromTree(id, item, ref horItems))
                        {
                            horItems.Insert(0, item);
                            return true;

                        }
                    }

                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a slash-joined name path from just below treeNode down to the match. For X under
        /// R/A/B, starting at R, the result is "A/B/X". treeNode itself is never compared, so
        /// asking for its own id returns false with path null.
        /// </summary>
        public bool GetFullPathFromTree(string id, ItemModel treeNode,out string path)
        {
            path = null;
            if (treeNode == null)
            {
                return false;
            }
            
            if (treeNode.Children != null && treeNode.Children.Count > 0)
            {
                var returnNodes = treeNode.Children.Where(item => item.Id == id);
                if (returnNodes != null && returnNodes.Count() > 0)
                {
                    path = returnNodes.ElementAt(0).Name;
                    return true;
                }
                else
                {
                    foreach (var item in treeNode.Children)
                    {
                        if (this.GetFullPathFromTree(id, item,out path))
                        {
                            path = item.Name + "/" + path;
                            return true;

                        }
                    }
                    
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the history cursor forward one step and navigates to that folder, looked up by Id
        /// in the tree. It does not call AddHistory, so the history list is not modified.
        /// </summary>
        public void GoAhead()
        {
            MainViewModel.MainVM.CurrentSelectedText = "全部文件";
            
            ItemModel up = null;
            // When the cursor is already at the newest entry, there is nothing ahead of it.
            if (curPos >= historys.Count - 1)
            {
                return;
            }

            curPos++;

            up = GetModelFromTree(historys[curPos].Id, this.horFolderTree[0]);
            NavigateTo(up);
        }

        /// <summary>
        /// Mirror of GoAhead. It stops at index 0, and at -1 before any history exists.
        /// </summary>
        public void GoBack()
        {
            
            MainViewModel.MainVM.CurrentSelectedText = "全部文件";
            ItemModel up = null;
            
            if (curPos <= 0)
            {
                return;
            }
            curPos--;

            up = GetModelFromTree(historys[curPos].Id, this.horFolderTree[0]);
            NavigateTo(up);
        }

        /// <summary>
        /// Fills FullPath for each recent folder as root name plus the path from
        /// GetFullPathFromTree, for example "R/A/B/X". A folder that is not found under the root,
        /// or the root itself, gets just the root's name.
        /// </summary>
        public void InitHistoryPath()
        {
            if (historys1 != null && historys1.Count > 0)
            {
                foreach (var item in historys1)
                {
                    string path;
                    GetFullPathFromTree(item.Id, this.horFolderTree[0], out path);
                    if (path != null)
                    {
                        item.FullPath = this.horFolderTree[0].Name + "/" + path;
                    }
                    else
                    {
                        item.FullPath = this.horFolderTree[0].Name;
                    }

                }
            }
        }
    }
}
