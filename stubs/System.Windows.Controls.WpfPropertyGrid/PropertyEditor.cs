// Stands in for the WPF property grid library's PropertyEditor and PropertyEditorCommands: an editor
// gives the template that edits a property in the grid, and the commands its buttons send call back
// into the editor.
using System.Windows.Input;

namespace System.Windows.Controls.WpfPropertyGrid
{
    public class PropertyEditor
    {
        /// <summary>Template shown in the grid; its DataContext is the PropertyItemValue.</summary>
        public DataTemplate InlineTemplate { get; set; }

        /// <summary>Runs when the template sends PropertyEditorCommands.ShowDialogEditor.</summary>
        public virtual void ShowDialog(PropertyItemValue propertyValue, IInputElement commandSource)
        {
        }

        /// <summary>Runs when the template sends PropertyEditorCommands.SwitchMajorMinorFlow.</summary>
        public virtual void SwitchMajorMinorFlow(PropertyItemValue propertyValue, IInputElement commandSource)
        {
        }
    }

    /// <summary>Commands that editor templates send with their PropertyItemValue as the parameter.</summary>
    public static class PropertyEditorCommands
    {
        public static readonly RoutedUICommand ShowDialogEditor = new RoutedUICommand("ShowDialogEditor", "ShowDialogEditor", typeof(PropertyEditorCommands));

        public static readonly RoutedUICommand SwitchMajorMinorFlow = new RoutedUICommand("SwitchMajorMinorFlow", "SwitchMajorMinorFlow", typeof(PropertyEditorCommands));
    }
}
