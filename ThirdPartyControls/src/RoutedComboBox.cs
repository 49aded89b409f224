namespace ThirdParty.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// ComboBox whose SelectionChanged the windows handle (and mark handled) themselves, so it
    /// does not reach an enclosing selector.
    /// </summary>
    public class RoutedComboBox : ComboBox
    {
    }
}
