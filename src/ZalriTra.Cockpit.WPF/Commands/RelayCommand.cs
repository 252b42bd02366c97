/*
 * Runs a synchronous action as a WPF ICommand, gated by an optional predicate and re-queried
 * whenever CommandManager raises RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace ZalriTra.Cockpit.WPF.Commands
{
    /// <summary>
    /// Runs an action with the command parameter; a null canExecute means always enabled.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute(Parameter(parameter));

        public void Execute(object parameter) => execute(Parameter(parameter));

        /// <summary>
        /// AsyncRelayCommand also converts through this method. A parameter that is not a T,
        /// including null, becomes default(T), so neither delegate ever meets a cast exception. For
        /// example, a string given to RelayCommand&lt;int&gt; reaches execute as 0.
        /// </summary>
        internal static T Parameter(object parameter) => parameter is T value ? value : default;
    }
}
