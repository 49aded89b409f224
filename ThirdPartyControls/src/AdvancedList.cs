namespace ThirdParty.Controls
{
    using System.ComponentModel;

    /// <summary>
    /// List for data binding; wrappers derive from it and describe their columns themselves.
    /// </summary>
    public class AdvancedList<T> : BindingList<T>
    {
    }
}
