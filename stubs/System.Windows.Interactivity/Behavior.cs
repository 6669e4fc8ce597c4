// Stand-in for System.Windows.Interactivity (Blend SDK), which no registry serves here
// (nor Microsoft.Xaml.Behaviors.Wpf). Does the real work: Attach sets AssociatedObject and calls
// OnAttached, Detach calls OnDetaching and clears it. Interaction.Behaviors is left out: nothing uses it.
namespace System.Windows.Interactivity
{
    /// <summary>
    /// 附加到某个元素上的行为
    /// </summary>
    /// <typeparam name="T">可附加的元素类型</typeparam>
    public abstract class Behavior<T> where T : DependencyObject
    {
        /// <summary>
        /// 行为所附加的元素
        /// </summary>
        protected T AssociatedObject { get; private set; }

        /// <summary>
        /// 把行为附加到元素上
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        /// <summary>
        /// 把行为从元素上取下
        /// </summary>
        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
