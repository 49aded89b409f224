namespace ThirdParty.Controls
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Command bound where there is none: it cannot execute and does nothing.
    /// </summary>
    public class NullCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return false;
        }

        public void Execute(object parameter)
        {
        }
    }
}
