using System;
using System.Windows.Input;

namespace VALRENO.Common
{
    /// <summary>
    /// A command that relays its work to delegates: execute runs the action, can-execute asks the
    /// predicate (always true without one). WPF asks again whenever the command manager suggests it.
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Private Members

        private readonly Action<object> _execute;

        private readonly Predicate<object> _canExecute;

        #endregion

        #region Constructors

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        #endregion

        #region ICommand Members

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        #endregion
    }
}
