/*
 * Holds one organisation node for display. InitOrgData builds a backslash-joined path from the
 * node's parent text and own text, asks the GardaVia user manager for the users under the node,
 * and publishes them as a new Users collection. Each setter raises PropertyChanged, so bound views
 * refresh when InitOrgData replaces a value.
 */
namespace MeldeVel.Lianxiren
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using AutoLoginDemo.Core;
    using GalaSoft.MvvmLight;
    using DrariBex.Contacts.Group;
    using DrariBex.Core.GardaVia;
    using System.Windows;
    using System.Collections.Concurrent;
    using DrariBex.Core.Helpers;
    using DrariBex.Core;

    public class OrgNodeViewModel : ViewModelBase
    {
        private bool isBusy;
        public bool IsBusy
        {
            get { return this.isBusy; }
            set
            {
                this.isBusy = value;
                this.RaisePropertyChanged("IsBusy");
            }
        }

        private string path;
        public string NodePath
        {
            get { return this.path; }
            set
            {
                this.path = value;
                this.RaisePropertyChanged("NodePath");
            }
        }
        private ObservableCollection<GardaViaOrgItemViewModel> users = new ObservableCollection<GardaViaOrgItemViewModel>();
        public ObservableCollection<GardaViaOrgItemViewModel> Users
        {
            get { return this.users; }
            set
            {
                this.users = value;
                this.RaisePropertyChanged("Users");
            }
        }

        public OrgNodeViewModel()
        {
        }
        /// <summary>
        /// A null node leaves the current path and users untouched.
        /// </summary>
        public void InitOrgData(GardaViaOrgItemViewModel OrgNode)
        {
            if (OrgNode != null)
            {
                this.NodePath = OrgNode.ParentText;
                if (string.IsNullOrWhiteSpace(this.NodePath))
                {
                    this.NodePath = OrgNode.Text;
                }
                else
                {
                    // Example: ParentText "School" and Text "Class 1" give School\Class 1; an
                    // empty or whitespace ParentText gives just "Class 1".
                    this.NodePath = this.NodePath + "\\" + OrgNode.Text;
                }

                List<GardaViaOrgItemViewModel> lsVM = new List<GardaViaOrgItemViewModel>();
                lsVM.Add(OrgNode);
                List<GardaViaOrgItemViewModel> ls = new List<GardaViaOrgItemViewModel>();
                // GetAllUser receives a one-element list holding the node and fills ls through the
                // ref parameter.
                GardaViaUserManager.GardaViaMnger.GetAllUser(lsVM, ref ls);

                if (ls != null)
                {
                    // Replacing the collection raises a single Users change instead of one
                    // collection notification per added user.
                    this.Users = new ObservableCollection<GardaViaOrgItemViewModel>(ls);
                }
            }
        }
    }
}
