// Stand-in for System.Windows.Interactivity (Blend's behaviors library), which is not served here.
// Only Behavior<T>, as 011's behaviors derive from it: the object it is attached to and the
// OnAttached and OnDetaching hooks (no part attaches a behavior).
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
