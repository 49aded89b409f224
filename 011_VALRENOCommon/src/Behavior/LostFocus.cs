/*
 * Runs a bound ICommand each time a Control loses focus, using the same attach pattern as the
 * Return-key behavior. CommandChanged subscribes to LostFocus when a command is first set and
 * unsubscribes when it is cleared. OnLostFocus fetches the current Command and CommandParameter
 * from the sender when the event fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Input;

namespace VALRENO.Common.Behavior
{
    public class LostFocus
    {
        public static DependencyProperty CommandProperty =
        DependencyProperty.RegisterAttached("Command", typeof(ICommand),
        typeof(LostFocus),
        new UIPropertyMetadata(CommandChanged));



        public static DependencyProperty CommandParameterProperty =
        DependencyProperty.RegisterAttached("CommandParameter",
        typeof(Object), typeof(LostFocus), new UIPropertyMetadata(null));

        public static void SetCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(LostFocus.CommandProperty, value);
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
            Control control = target as Control;
            if (control != null)
            {
                // Swapping one non-null command for another leaves the subscription as it is,
                // because the handler always reads the current value.
                if (e.NewValue != null && e.OldValue == null)
                {
                    control.LostFocus += OnLostFocus;
                }
                else if (e.NewValue == null && e.OldValue != null)
                {
                    control.LostFocus -= OnLostFocus;
                }
            }
        }

        private static void OnLostFocus(object sender, RoutedEventArgs e)
        {
            Control control = sender as Control;
            ICommand command = (ICommand)control.GetValue(LostFocus.CommandProperty);
            object commandParameter = control.GetValue(LostFocus.CommandParameterProperty);

            command.Execute(commandParameter);
            // Setting Handled stops the routed LostFocus event from bubbling on to ancestor
            // elements, so their ordinary LostFocus handlers never see it.
            e.Handled = true; 
        }
    }
}
