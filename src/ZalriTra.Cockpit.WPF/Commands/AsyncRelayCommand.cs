/*
 * Runs an asynchronous callback as a WPF ICommand; the untyped parameter goes through
 * RelayCommand<T>.Parameter, and enablement is re-queried whenever CommandManager raises
 * RequerySuggested.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ZalriTra.Cockpit.WPF.Commands
{
    /// <summary>
    /// Starts an asynchronous callback with the command parameter; a null canExecute means always
    /// enabled.
    /// </summary>
    public class AsyncRelayCommand<T> : ICommand
    {
        private readonly Func<T, Task> execute;
        private readonly Predicate<T> canExecute;

        public AsyncRelayCommand(Func<T, Task> execute, Predicate<T> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute(RelayCommand<T>.Parameter(parameter));

        /// <summary>
        /// Because Execute is async void, it returns to the command source at the callback's first
        /// await, and an exception from the task is rethrown on the captured synchronization
        /// context rather than handed back to the caller.
        /// </summary>
        public async void Execute(object parameter) => await execute(RelayCommand<T>.Parameter(parameter));
    }
}
