namespace ThirdParty.Controls
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using ThirdParty.Logger;

    #endregion

    /// <summary>
    /// Context help: SetHelpString gives an element its help topic, which F1
    /// (ApplicationCommands.Help) opens there; ShowHelp opens a topic directly. The topics are
    /// pages "[topic].htm" of the help file beside the program, named like it with ".chm".
    /// </summary>
    public static class HelpProvider
    {
        public static readonly DependencyProperty HelpStringProperty =
            DependencyProperty.RegisterAttached(
                "HelpString",
                typeof(string),
                typeof(HelpProvider),
                new PropertyMetadata(null, OnHelpStringChanged));

        public static string GetHelpString(DependencyObject obj)
        {
            return (string)obj.GetValue(HelpStringProperty);
        }

        public static void SetHelpString(DependencyObject obj, string value)
        {
            obj.SetValue(HelpStringProperty, value);
        }

        private static void OnHelpStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            // The command binding is added once, when the element first gets a topic; it reads
            // the topic current at the time F1 is pressed.
            if (element != null && e.OldValue == null && e.NewValue != null)
            {
                element.CommandBindings.Add(new CommandBinding(ApplicationCommands.Help,
                    (sender, args) => ShowHelp(GetHelpString((DependencyObject)sender))));
            }
        }

        public static void ShowHelp(string helpString)
        {
            try
            {
                Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                string helpFile = Path.ChangeExtension(program.Location, ".chm");
                if (!File.Exists(helpFile))
                {
                    Logger.Log.Debug(helpFile);
                    return;
                }
                System.Windows.Forms.Help.ShowHelp(null, helpFile, System.Windows.Forms.HelpNavigator.Topic, helpString + ".htm");
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
    }
}
