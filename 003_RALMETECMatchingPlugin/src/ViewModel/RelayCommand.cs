/*
 * Two ICommand implementations that wrap delegates. One calls a parameterless action, with an
 * optional CanExecute test. The other passes the command parameter to an action taking T. Both tie
 * CanExecuteChanged to CommandManager.RequerySuggested, so WPF re-checks CanExecute on its own
 * input triggers; no call here forces a re-check.
 */
using System;
using System.Windows.Input;

namespace RALMETEC.Matching.Plugin.ViewModel
{
    /// <summary>
    /// 命令：执行一个动作，可选的可执行判断
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // When no test is given, the command is always executable.
            return canExecute == null || canExecute();
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }

    /// <summary>
    /// 带参数的命令，参数为绑定的 CommandParameter
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        public RelayCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Always executable; this type takes no test.
            return true;
        }

        public void Execute(object parameter)
        {
            // A parameter of another type, or null, reaches the action as default(T), for example
            // null for a class or 0 for int, instead of throwing.
            execute(parameter is T t ? t : default(T));
        }
    }
}
