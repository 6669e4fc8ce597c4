/*
 * An empty MVVM Light view model; ViewTypeContentTemplateSelecter uses only its type to pick the
 * "dtMsgCenter" template.
 */
namespace MeldeVel.Huihua
{
    using System.Windows;
    using System.Windows.Controls;
    using GalaSoft.MvvmLight;
    using DrariBex.Contacts.Conversation;
    using DrariBex.Core;
    using DrariBex.Core.GardaVia;
    using DrariBex.Core.Helpers;
    using DrariBex.Contacts;
    using DrariBex.Contacts.ViewModel;
    using System.Windows.Threading;

    public class MsgCenterViewModel : ViewModelBase
    {
        public MsgCenterViewModel()
        {

        }
    }
}
