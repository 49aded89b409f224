// Stand-in for System.Windows.Interactivity (Blend's behaviors library), which is not served here.
// Only Behavior<T>, as 011's behaviors derive from it: attached to an object, it keeps it and runs
// OnAttached; detached, it runs OnDetaching and lets it go.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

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
