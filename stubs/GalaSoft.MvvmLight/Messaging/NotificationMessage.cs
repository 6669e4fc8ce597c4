// Stand-in for MVVM Light Toolkit (GalaSoft.MvvmLight.Messaging), which no registry serves.
// Does the real work: carries a notification string and its sender.
namespace GalaSoft.MvvmLight.Messaging
{
    /// <summary>
    /// 带通知文字的消息
    /// </summary>
    public class NotificationMessage
    {
        public NotificationMessage(string notification)
        {
            Notification = notification;
        }

        public NotificationMessage(object sender, string notification)
        {
            Sender = sender;
            Notification = notification;
        }

        public object Sender { get; protected set; }

        public string Notification { get; private set; }
    }
}
