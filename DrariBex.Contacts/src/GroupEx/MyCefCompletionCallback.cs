/*
 * A CEF completion callback that forwards completion to subscribers of CreatComplete. ClearEvent
 * lets owners drop every handler at once.
 */
namespace DrariBex.Contacts.GroupEx
{
    using Xilium.CefGlue;
    using System;
    using System.Threading;

    public class MyCefCompletionCallback : CefCompletionCallback
    {
        /// <summary>
        /// Backing delegate for CreatComplete.
        /// </summary>
        private Action eh;

        public event Action CreatComplete
        {
            // A compare-exchange loop retries until no other thread has changed the delegate in
            // between, so concurrent adds are not lost.
            add
            {
                Action handler2;
                Action creatComplete = this.eh;
                do
                {
                    handler2 = creatComplete;
                    Action handler3 = (Action) Delegate.Combine(handler2, value);
                    creatComplete = Interlocked.CompareExchange<Action>(ref this.eh, handler3, handler2);
                }
                while (creatComplete != handler2);
            }
            remove
            {
                Action handler2;
                Action creatComplete = this.eh;
                do
                {
                    handler2 = creatComplete;
                    Action handler3 = (Action) Delegate.Remove(handler2, value);
                    creatComplete = Interlocked.CompareExchange<Action>(ref this.eh, handler3, handler2);
                }
                while (creatComplete != handler2);
            }
        }

        public void ClearEvent()
        {
            // Removes every subscriber, not just the caller's.
            this.eh = null;
        }

        protected override void OnComplete()
        {
            // Called by CEF on completion. It does nothing when no handler is subscribed.
            if (this.eh != null)
            {
                this.eh();
            }
        }
    }
}
