/*
 * Runs a bound ICommand whenever a TreeView's selected item changes. CommandChanged attaches
 * OnSelectedItemChanged only when the target is a TreeView, so setting Command on any other
 * element does nothing. The handler reads Command and CommandParameter from the tree each time the
 * event fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Input;

namespace VALRENO.Common.Behavior
{
    public class SelectItemChanged
    {
        public static DependencyProperty CommandProperty =
        DependencyProperty.RegisterAttached("Command", typeof(ICommand),
        typeof(SelectItemChanged),
        new UIPropertyMetadata(CommandChanged));

        public static DependencyProperty CommandParameterProperty =
        DependencyProperty.RegisterAttached("CommandParameter",
        typeof(Object), typeof(SelectItemChanged), new UIPropertyMetadata(null));

        public static void SetCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(SelectItemChanged.CommandProperty, value);
        }

        public static void SetCommandParameter(DependencyObject target, Object value)
        {
            target.SetValue(CommandParameterProperty, value);
        }

        public static object GetCommandParameter(DependencyObject target)
        {
            return target.GetValue(CommandParameterProperty);
        }

        private static void CommandChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            TreeView control = target as TreeView;
            if (control != null)
            {
                // The subscription toggles only between null and non-null, so a new command
                // replacing an old one needs no resubscription.
                if (e.NewValue != null && e.OldValue == null)
                {
                    control.SelectedItemChanged += OnSelectedItemChanged;
                }
                else if (e.NewValue == null && e.OldValue != null)
                {
                    control.SelectedItemChanged -= OnSelectedItemChanged;
                }
            }
        }

        private static void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Control control = sender as Control;
            ICommand command = (ICommand)control.GetValue(SelectItemChanged.CommandProperty);
            object commandParameter = control.GetValue(SelectItemChanged.CommandParameterProperty);

            // An explicit CommandParameter wins. When none is set, the newly selected item from
            // the event is passed instead; for example, selecting a node bound to a data object
            // hands that object to the command.
            command.Execute(commandParameter ?? e.NewValue);
            // Handled stops the change event from bubbling on to ancestor elements.
            e.Handled = true; 
        }
    }
}
