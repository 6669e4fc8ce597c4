// Stand-in for MVVM Light Toolkit (GalaSoft.MvvmLight.Messaging), which no registry serves.
// Does the real work: a recipient registered for a message type and token receives what is sent with that token.
// As in the real library, recipients are held weakly: a collected recipient drops out.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GalaSoft.MvvmLight.Messaging
{
    /// <summary>
    /// 消息中心：按消息类型和令牌投递
    /// </summary>
    public class Messenger
    {
        private static readonly Messenger _default = new Messenger();

        private readonly List<Registration> _registrations = new List<Registration>();

        /// <summary>
        /// Default is one fixed instance created with the class in this stub. The library instead
        /// creates it lazily and lets OverrideDefault or Reset replace it, which cannot be done
        /// here.
        /// </summary>
        public static Messenger Default
        {
            get { return _default; }
        }

        public void Register<TMessage>(object recipient, object token, Action<TMessage> action)
        {
            lock (_registrations)
            {
                _registrations.Add(new Registration(typeof(TMessage), recipient, token, action));
            }
        }

        public void Send<TMessage>(TMessage message, object token)
        {
            List<Registration> targets = new List<Registration>();
            lock (_registrations)
            {
                _registrations.RemoveAll(r => !r.IsAlive);
                foreach (Registration r in _registrations)
                {
                    if (r.MessageType == typeof(TMessage) && Equals(r.Token, token))
                    {
                        targets.Add(r);
                    }
                }
            }
            foreach (Registration r in targets)
            {
                r.Invoke(message);
            }
        }

        public void Unregister<TMessage>(object recipient, object token, Action<TMessage> action)
        {
            lock (_registrations)
            {
                _registrations.RemoveAll(r => r.MessageType == typeof(TMessage) && r.Recipient == recipient
                    && Equals(r.Token, token) && (action == null || r.Matches(action)));
            }
        }

        /// <summary>
        /// 取消该接收者的全部注册
        /// </summary>
        public void Unregister(object recipient)
        {
            lock (_registrations)
            {
                _registrations.RemoveAll(r => r.Recipient == recipient);
            }
        }

        private class Registration
        {
            private readonly WeakReference _recipient;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Delegate _staticAction;

            public Registration(Type messageType, object recipient, object token, Delegate action)
            {
                MessageType = messageType;
                Token = token;
                _recipient = new WeakReference(recipient);
                _method = action.Method;
                if (action.Target == null)
                {
                    _staticAction = action;
                }
                else
                {
                    _target = new WeakReference(action.Target);
                }
            }

            public Type MessageType { get; private set; }

            public object Token { get; private set; }

            public object Recipient
            {
                get { return _recipient.Target; }
            }

            public bool IsAlive
            {
                get { return _recipient.IsAlive && (_staticAction != null || _target.IsAlive); }
            }

            public bool Matches(Delegate action)
            {
                return _method == action.Method && (_staticAction != null ? action.Target == null : _target.Target == action.Target);
            }

            public void Invoke(object message)
            {
                if (_staticAction != null)
                {
                    _staticAction.DynamicInvoke(message);
                    return;
                }
                object target = _target.Target;
                if (target != null)
                {
                    _method.Invoke(target, new object[] { message });
                }
            }
        }
    }
}
