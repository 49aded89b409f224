namespace ThirdParty.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// ComboBox whose SelectionChanged the windows handle as a routed event: the plot windows
    /// redraw on it and mark it handled, so it goes no further up.
    /// </summary>
    public class RoutedComboBox : ComboBox
    {
    }
}
