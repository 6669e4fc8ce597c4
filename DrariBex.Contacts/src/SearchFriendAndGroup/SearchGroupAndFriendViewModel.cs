/*
 * Holds the two search view models that a combined friend-and-group search view binds to, and
 * creates one of each when constructed.
 */
using DrariBex.Common;
using DrariBex.Core;
using System.Windows;
using DrariBex.Common.TipWindow;
using GalaSoft.MvvmLight;
using DrariBex.Contacts.SearchFriendAndGroup.ViewModel;

namespace DrariBex.Contacts.SearchFriendAndGroup
{
    public class SearchGroupAndFriendViewModel : ViewModelBase
    {
        /// <summary>
        /// 搜索好友的VM
        /// </summary>
        public SearchFriendsViewModel SearchFriendVM { get; set; }
        /// <summary>
        /// 搜索群组的VM
        /// </summary>
        public SearchGroupViewModel SearchGroupVM { get; set; }

        /// <summary>
        /// Both properties are filled here, so they are non-null right after construction unless a
        /// caller replaces them.
        /// </summary>
        public SearchGroupAndFriendViewModel()
        {
            SearchFriendVM = new SearchFriendsViewModel();
            SearchGroupVM = new SearchGroupViewModel();
        }
    }
}
