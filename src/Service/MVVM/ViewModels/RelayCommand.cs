/*
 * Wraps delegates as WPF commands: one version takes no parameter, the other casts the command
 * parameter to T. When no predicate is given, the command can always execute.
 */
using System;
using System.Windows.Input;

namespace Resto.Front.Api.DalneNex.Service.MVVM.ViewModels
{
    public sealed class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool>? _canExecute;

        public RelayCommand(Action execute, Func<bool>? canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler? CanExecuteChanged
        {
            // Forwarding to CommandManager.RequerySuggested lets WPF re-ask CanExecute on its own
            // triggers, so no manual raise is needed.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object? parameter)
        {
            return _canExecute?.Invoke() ?? true;
        }

        public void Execute(object? parameter)
        {
            // The parameter is ignored.
            _execute();
        }
    }
    
    public sealed class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool>? canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool>? canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler? CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object? parameter)
        {
            if (canExecute == null)
                return true;
            // A parameter that is not a T throws InvalidCastException, and null for a non-nullable
            // value type T throws as well.
            return canExecute((T)parameter);
        }

        public void Execute(object? parameter)
        {
            execute(((T)parameter));
        }
    }
}
