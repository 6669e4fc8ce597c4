// Stand-in for MVVM Light Toolkit (GalaSoft.MvvmLight), which no registry serves.
// Does the real work: raises PropertyChanged by name or by property expression; Cleanup unregisters from the Messenger.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using GalaSoft.MvvmLight.Messaging;

namespace GalaSoft.MvvmLight
{
    /// <summary>
    /// 视图模型基类：属性变更通知
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 按属性名发出变更通知
        /// </summary>
        public virtual void RaisePropertyChanged(string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 按属性表达式（() => Name）发出变更通知
        /// </summary>
        public virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            MemberExpression body = propertyExpression == null ? null : propertyExpression.Body as MemberExpression;
            if (body != null)
            {
                RaisePropertyChanged(body.Member.Name);
            }
        }

        /// <summary>
        /// 清理：取消本对象在 Messenger 上的全部注册
        /// </summary>
        public virtual void Cleanup()
        {
            Messenger.Default.Unregister(this);
        }
    }
}
