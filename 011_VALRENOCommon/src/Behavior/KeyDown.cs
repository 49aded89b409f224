/*
 * Lets markup bind an ICommand to a Control so that pressing Return runs it. Setting Command hooks
 * the control's KeyDown event through CommandChanged. OnKeyDown then reads Command and
 * CommandParameter from the control at the moment of the key press, so the parameter may be set
 * before or after the command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Input;

 
namespace VALRENO.Common.Behavior
{
    public class KeyDown
    {
        public static DependencyProperty CommandProperty =
        DependencyProperty.RegisterAttached("Command", typeof(ICommand),
        typeof(KeyDown),
        new UIPropertyMetadata(CommandChanged));

        public static DependencyProperty CommandParameterProperty =
        DependencyProperty.RegisterAttached("CommandParameter",
        typeof(Object), typeof(KeyDown), new UIPropertyMetadata(null));

        public static void SetCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(KeyDown.CommandProperty, value);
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
                // The subscription changes only when the command goes from null to set or from set
                // to null. Replacing one command with another keeps the existing handler, which
                // picks up the new value because it reads the property on each press.
                if (e.NewValue != null && e.OldValue == null)
                {
                    control.KeyDown += OnKeyDown;
                }
                else if (e.NewValue == null && e.OldValue != null)
                {
                    control.KeyDown -= OnKeyDown;
                }
            }
        }

        private static void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Every key other than Return passes through untouched.
            if(e.Key== Key.Return){
                Control control = sender as Control;
                ICommand command = (ICommand)control.GetValue(KeyDown.CommandProperty);
                object commandParameter = control.GetValue(KeyDown.CommandParameterProperty);

                command.Execute(commandParameter);
                // Marking the event handled keeps the Return press from reaching later KeyDown
                // handlers on the route.
                e.Handled=true;
            }
        }
    }
}
