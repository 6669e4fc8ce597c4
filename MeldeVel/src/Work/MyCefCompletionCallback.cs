/*
 * CEF completion callback that raises CreatComplete when CEF reports the operation done;
 * ClearEvent drops every subscriber.
 */
using System;
using Xilium.CefGlue;

namespace MeldeVel.Work
{
    public class MyCefCompletionCallback :CefCompletionCallback
    {
        public event Action CreatComplete;

        public void ClearEvent()
        {
            CreatComplete = null;
        }

        protected override void OnComplete()
        {
            if (CreatComplete != null)
            {
                CreatComplete();
            }
        }
    }
}
