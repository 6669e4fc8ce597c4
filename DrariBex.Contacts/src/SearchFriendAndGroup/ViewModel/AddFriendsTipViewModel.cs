/*
 * MVVM Light view model with no properties or commands, only a constructor that does nothing.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;

namespace DrariBex.Contacts.SearchFriendAndGroup.ViewModel
{
    public class AddFriendsTipViewModel: ViewModelBase
    {
        public AddFriendsTipViewModel()
        {
        }
    }
}
