/*
 * Tracks the message subscriptions one object makes, so they can be dropped by type or all at
 * once. Each XFMessgae<T> stores an owner, a message type and a handler, and passes the same three
 * to XMessageManager.MessageMnger for both register and unregister. Because the same values are
 * passed, unregistering matches the original registration.
 */
using System;
using System.Collections.Generic;
using DrariBex.Core.XMessage;

namespace DrariBex.Core
{
    public class XFMessageManager
    {
        public XFMessageManager()
        {
        }


        /// <summary>
        /// 添加处理
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="type"></param>
        /// <param name="action"></param>
        public void AddMessage<T>(object owner, XMessageType type, Action<T> action)
        {

            XFMessgae<T> xFMessgae = new XFMessgae<T>();
            xFMessgae.Owner = owner;
            xFMessgae.MessageType = type;
            xFMessgae.Handle = action;
            AllXMessage.Add(xFMessgae);
            xFMessgae.RegisterXMessage();

        }

        /// <summary>
        /// Removes every entry of the given type, whatever its T. The i-- rechecks the element that
        /// shifts into slot i: with two matching entries, removing the first at index 0 moves the
        /// second to 0, where it is then checked.
        /// </summary>
        public void DeleMessage<T>(XMessageType type)
        {
            for (int i = 0; i < AllXMessage.Count; i++)
            {
                if (AllXMessage[i].MessageType == type)
                {
                    AllXMessage[i].UnRegisterXMessage();
                    AllXMessage.RemoveAt(i);
                    i--;
                }
            }

       


        }

        /// <summary>
        /// 移除这里面所有的监听
        /// </summary>
        public void UnRegisterXMessage()
        {
            foreach (IXFMessage ixFMessage in AllXMessage)
            {
                ixFMessage.UnRegisterXMessage();
            }
            // Clearing after unregistering keeps a later call from unregistering the same entries
            // a second time.
            AllXMessage.Clear();
        }






        List<IXFMessage> AllXMessage = new List<IXFMessage>();

    }


    public class XFMessgae<T> : IXFMessage
    {

        public object Owner { get; set; }
        public XMessageType MessageType { get; set; }
        public Action<T> Handle { get; set; }

        public void RegisterXMessage()
        {
            XMessageManager.MessageMnger.XRegister<T>(Owner, MessageType, Handle);

        }
        public void UnRegisterXMessage()
        {
            XMessageManager.MessageMnger.XUnregister<T>(Owner, MessageType, Handle);
         
        }
    }
}
