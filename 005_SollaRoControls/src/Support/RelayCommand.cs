/*
 * Wraps delegates as WPF commands so view models can expose actions to bindings. The generic form
 * casts the command parameter to T; the non-generic form takes either parameterless delegates or
 * delegates that take an object parameter. Neither class raises CanExecuteChanged itself:
 * subscribers are handed to CommandManager.RequerySuggested, so WPF calls CanExecute again
 * whenever it suggests a requery, for example after input.
 */
using System;
using System.Windows.Input;
using System.Diagnostics;

namespace SollaRo.Controls.Support
{
    public class RelayCommand<T> : ICommand
    {
        readonly Action<T> _execute;
        readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute) : this(execute, null) { }
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null) throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        #region ICommand Members

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled. The parameter must cast to T; for a
            // value-type T, a null parameter throws when it is unboxed.
            return _canExecute == null ? true : _canExecute((T)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }

        #endregion
    }

    /// <summary>
    /// Only one pair of delegates is set, depending on which constructor was used.
    /// </summary>
    public class RelayCommand : ICommand
    {
        readonly Action _execute;
        readonly Func<bool> _canExecute;
        readonly Action<object> _executeParameter;
        readonly Func<object, bool> _canExecuteParameter;

        public RelayCommand(Action execute) : this(execute, null) { }
        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null) throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        public RelayCommand(Action<object> execute) : this(execute, null) { }
        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            if (execute == null) throw new ArgumentNullException("execute");

            _executeParameter = execute;
            _canExecuteParameter = canExecute;
        }

        #region ICommand Members

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // The object-parameter predicate takes precedence; a parameterless command ignores the
            // parameter entirely.
            if(_canExecuteParameter != null)
            {
                return _canExecuteParameter(parameter);
            }
            return _canExecute == null ? true : _canExecute();
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            if (_executeParameter != null)
            {
                _executeParameter(parameter);
                return;
            }

            _execute();
        }

        #endregion
    }
}
