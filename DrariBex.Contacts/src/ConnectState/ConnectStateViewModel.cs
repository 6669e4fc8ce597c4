/*
 * One shared view model holds the connection flag and status text for binding. It starts
 * disconnected with a no-connection message. Both setters raise change notifications on every
 * assignment, even when the value is unchanged.
 */
using GalaSoft.MvvmLight;

namespace DrariBex.Contacts.ConnectState
{
   public class ConnectStateViewModel:ViewModelBase
    {
       private bool isConnected = false;
       private string state = "无法连接消息服务或本地网络已断开";

       public string State
       {
           get { return state; }
           set 
           {
               state = value;
               RaisePropertyChanged("State");
           }
       }

       public bool IsConnected
       {
           get { return isConnected; }
           set 
           {
               isConnected = value;
               RaisePropertyChanged("IsConnected");
           }
       }

       /// <summary>
       /// The private constructor leaves this field as the only instance, so every bound view shows
       /// the same state.
       /// </summary>
       public static readonly ConnectStateViewModel ConnectState = new ConnectStateViewModel();
       private ConnectStateViewModel(){}
        
    }
}
