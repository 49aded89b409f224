namespace ThirdParty.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// TreeView whose root items the expand/collapse-all commands open and close.
    /// </summary>
    public class MultipleSelectionTreeView : TreeView
    {
    }
}
