/*
 * Holds the data for one org chart node's view: its display path, a busy flag and the users under
 * it. InitOrgData fills NodePath and replaces Users from the given node, and every setter raises
 * PropertyChanged so bound controls update.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using DrariBex.Core.Node;

namespace MeldeVel.Lianxiren
{
    public class OrgNodeViewModel : ViewModelBase
    {
        #region Properties
        ObservableCollection<NodeBase> users = new ObservableCollection<NodeBase>();

        private bool isBusy = false;

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        private string path;

        public string NodePath
        {
            get { return path; }
            set
            {
                path = value;
                RaisePropertyChanged(() => NodePath);
            }
        }

        public ObservableCollection<NodeBase> Users
        {
            get { return users; }
            set
            {
                users = value;
                RaisePropertyChanged(() => Users);
            }
        }
        #endregion

        #region ctor
        public OrgNodeViewModel()
        {

        }
        #endregion

        #region Method

        public void InitOrgData(NodeBase OrgNode)
        {
            // A null node leaves NodePath and Users unchanged.
            if (OrgNode != null)
            {
                // The parent name and the node's own name are joined by a backslash. With
                // ParentName "A" and Name "B" the path becomes "A\B"; with an empty or whitespace
                // parent it is just "B". Each assignment raises PropertyChanged, so the second
                // step raises it again.
                NodePath = OrgNode.ParentName;
                if (string.IsNullOrWhiteSpace(NodePath))
                {
                    NodePath = OrgNode.Name;
                }
                else
                {
                    NodePath += "\\" + OrgNode.Name;
                }
                List<NodeBase> templist = new List<NodeBase> { OrgNode };
                List<NodeBase> alluser = new List<NodeBase>();
                // GetAllUser fills alluser from a list that holds only this node. Users is then
                // replaced with a new collection rather than changed in place, which raises
                // PropertyChanged for Users.
                DrariBex.Core.GardaVia.GardaViaUserManager.GardaViaMnger.GetAllUser(templist, ref alluser);

                if (alluser != null)
                {
                    Users = new ObservableCollection<NodeBase>(alluser);
                }
            }
        }
        #endregion Method
    }
}
