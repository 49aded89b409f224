using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VO3.Templates
{
    /// <summary>
    /// This class is event code behind the PaneTemplates
    /// </summary>
    public partial class PaneTemplates : ResourceDictionary
    {
        public PaneTemplates()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A double click runs the command the control carries in its Tag: the project tree's edit
        /// command on its selected item, or a list pane's double-click command.
        /// </summary>
        private void RunTagCommand_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ICommand command = ((FrameworkElement)sender).Tag as ICommand;
            object parameter = sender is TreeView ? ((TreeView)sender).SelectedItem : null;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        /// <summary>
        /// Enter sets the typed name before ConfirmRenameItemCommand ends the editing.
        /// </summary>
        private void NameEditor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        /// <summary>
        /// The name editor takes the focus when Rename shows it.
        /// </summary>
        private void NameEditor_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            if (textBox.IsVisible)
            {
                textBox.Focus();
                textBox.SelectAll();
            }
        }
    }
}
