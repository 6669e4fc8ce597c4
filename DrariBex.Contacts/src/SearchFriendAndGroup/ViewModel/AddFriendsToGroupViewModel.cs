/*
 * View model set as the add-friend window's DataContext. It keeps only the owning window passed to
 * its constructor and exposes no bindable members.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using DrariBex.Contacts.SearchFriendAndGroup.View;
using DrariBex.Contacts.SearchFriendAndGroup.Model;
using DrariBex.Core;
using DrariBex.Core.FensaVio.Proxy;
using DrariBex.Core.Data;

namespace DrariBex.Contacts.SearchFriendAndGroup.ViewModel
{
    public class AddFriendsToGroupViewModel : ViewModelBase
    {
        private Window owner;

        public AddFriendsToGroupViewModel(Window owner)
        {
            this.owner = owner;
        }
    }
}
